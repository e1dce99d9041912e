/*
 * Central registry that builds the object pools for track modules, obstacles, pickups and
 * power-ups in Awake, caches module presets loaded from Resources, and hands out instances to
 * other game code. Selection methods pick modules by zone, weight, difficulty and transition zone.
 * EnableModule and EnableModulesForTCorners place a new instance at the attach point of the
 * current one. Most getters branch on Application.isPlaying: during play they take elements from
 * the PoolManager pools registered in Awake, while in the editor they Instantiate fresh copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModulesManager : MonoBehaviour {

	public enum ZONE{
		NONE,
		ROOFS,
		FLYING,
		HELICOPTER,
	}

	[System.Serializable]
	public class ZoneModulesCollection{
		public ZONE zone;
		public MinMax modulesToChangeZone;
		public bool spawnEnemies;
		public Module[] normalModules;
		public Module[] rareModules;
		public Module[] startModules;
		public Module[] finalModules;
		public Module[] cornerModules;
		public Module[] altitudeModules;
	}
	private static ModulesManager instance = null;
	public ZoneModulesCollection[] availibleModulesByZone;
	public AbstractTrackElement[] availibleObstacles;
	
	[System.Serializable]
	public class TutorialEntry{
		public Module module;
		public Preset preset;
	}
	public TutorialEntry[] tutorialModules;
	public int tracksNumber;
	public float tracksWidth;
	public float obstaclesRowSeparation;
	public float securityObstacleRadius;
	public float minDitanceBetweenObstacles;
	public GameObject fallKillTrigger;
	public GameObject powerItem;
	public GameObject powerItemX3;
	public GameObject bravoCoinItem;
	public PowerUp[] powerUps;
	public Module moduleToLandWithJetpack;
	public static Vector3 specialFinalModuleOrientation;
	/// <summary>
	/// Number of times each zone's module arrays are passed to RegisterModule in Awake; obstacles
	/// use the count below the same way.
	/// </summary>
	private readonly int NUMBER_OF_MODULE_COPIES = 2;
	private readonly int NUMBER_OF_OBSTACLE_COPIES = 2;
	/// <summary>
	/// Presets keyed by asset name, filled at most once per name in Awake and RegisterModule and
	/// read by GetLoadedPreset during play.
	/// </summary>
	private Dictionary<string, Preset> loadedPresets = new Dictionary<string, Preset>();
	private bool lastUserChangeDirectionWasRight = false;
    private void Awake()
    {
	   
		instance = this;
		foreach(ZoneModulesCollection collection in availibleModulesByZone)
		{
			
			// Each collection's six arrays are registered once per pass, so twice in all with
			// NUMBER_OF_MODULE_COPIES at 2.
			for(int i = 0; i < NUMBER_OF_MODULE_COPIES; i++)
			{
                ZONE zonezone = collection.zone;
				RegisterModule(collection.cornerModules, zonezone);
				RegisterModule(collection.normalModules, zonezone);
				RegisterModule(collection.startModules, zonezone);
				RegisterModule(collection.finalModules, zonezone);
				RegisterModule(collection.rareModules, zonezone);
				RegisterModule(collection.altitudeModules, zonezone);
			}
			
		}
		
		// The jetpack landing module sits outside the copy loop, so it is registered once.
		RegisterModule(new Module[]{moduleToLandWithJetpack}, ZONE.NONE);
		
		foreach(AbstractTrackElement obstacle in availibleObstacles)
		{
			for(int i = 0; i < NUMBER_OF_OBSTACLE_COPIES; i++)
			{
				RegisterObstacle(obstacle);
			}
		}
		
		PoolManager.Instance.Register(powerItem);
		PoolManager.Instance.Register(powerItemX3);
		PoolManager.Instance.Register(bravoCoinItem);
		
		foreach(PowerUp powerUp in powerUps)
		{
			PoolManager.Instance.Register(powerUp.gameObject);
		}
		
		// Entries without a preset are skipped; the others have their preset loaded from
		// Resources/ModulePresets by name unless that name is already cached.
		foreach(TutorialEntry tutorialModule in tutorialModules)
		{
			if(tutorialModule.preset == null)
			{
				continue;
			}
			if(!loadedPresets.ContainsKey(tutorialModule.preset.name))
			{
				loadedPresets.Add(tutorialModule.preset.name, Resources.Load("ModulePresets/" + tutorialModule.preset.name, typeof(Preset)) as Preset);
			}
		}
	}

	/// <summary>
	/// Registers each module's GameObject with PoolManager and loads every preset it names that is
	/// not yet cached; a name Resources cannot resolve is stored as null, which GetLoadedPreset
	/// later reports.
	/// </summary>
	public void RegisterModule(Module[] _modulesCollection, ZONE _zone)
	{
		foreach(Module module in _modulesCollection)
		{
			PoolManager.Instance.Register(module.gameObject);
			foreach(string presetName in module.presets){
				if(!loadedPresets.ContainsKey(presetName))
				{
					loadedPresets.Add(presetName, Resources.Load("ModulePresets/" + presetName, typeof(Preset)) as Preset);
				}
			}
		}
	}
	
	/// <summary>
	/// During play only the cache is read, and a missing or null entry is logged and returned as
	/// null; outside play mode the preset is loaded from Resources on every call without touching
	/// the cache.
	/// </summary>
	public Preset GetLoadedPreset(string _presetName){
		Preset preset = null;
		if(Application.isPlaying){
			if(loadedPresets.ContainsKey(_presetName)){
				preset = loadedPresets[_presetName];
			}
			if(preset == null)
			{
				Debug.LogError("[ERROR] The preset: " + _presetName + " does not exist");
			}
		}else{
			preset = Resources.Load("ModulePresets/" + _presetName, typeof(Preset)) as Preset;
		}
		return preset;
	}
	
	/// <summary>
	/// With a current module, the new one attaches at the current module's attach point for its
	/// corner type; without one, it stays at its own position with no corner. Either way it is then
	/// unparented to the scene root.
	/// </summary>
	public void EnableModule(Module _newInstancedModule, Module _currentModule, bool _generateObstacles = false, Preset _noRandomPreset = null)
	{
		if(_currentModule != null)
		{
			Debug.Log(_currentModule.name + " " + _currentModule.cornerType);
			_newInstancedModule.EnableModule(_currentModule, _currentModule.GetNextModuleAttachPosition(_currentModule.cornerType), _currentModule.cornerType, _generateObstacles, _noRandomPreset);
		}else{
			_newInstancedModule.EnableModule(null, _newInstancedModule.transform.position, Module.CORNER_TYPE.None, _generateObstacles, _noRandomPreset);
		}
		_newInstancedModule.transform.parent = null;
	}
	
	/// <summary>
	/// For T corners the left and right branches attach at the current module's left and right
	/// points with obstacles generated, and each keeps the other as extraPreviousModule. Either
	/// branch may be null, but _currentModule must not be.
	/// </summary>
	public void EnableModulesForTCorners(Module _newInstancedModule1, Module _newInstancedModule2, Module _currentModule)
	{
		if(_newInstancedModule1 != null)
		{
			_newInstancedModule1.EnableModule(_currentModule, _currentModule.GetNextModuleAttachPosition(Module.CORNER_TYPE.Left), Module.CORNER_TYPE.Left, true, null);
			_newInstancedModule1.transform.parent = null;
			_newInstancedModule1.extraPreviousModule = _newInstancedModule2;
		}
		
		if(_newInstancedModule2 != null)
		{
			_newInstancedModule2.EnableModule(_currentModule, _currentModule.GetNextModuleAttachPosition(Module.CORNER_TYPE.Right), Module.CORNER_TYPE.Right, true, null);
			_newInstancedModule2.transform.parent = null;
			_newInstancedModule2.extraPreviousModule = _newInstancedModule1;
		}
	}
	
	public void DisableModule(Module _module)
	{
	}
	
	/// <summary>
	/// Returns null for an empty array; otherwise retries weighted random picks until one differs
	/// from the current moduleId and passes the difficulty rules. After 100 tries it returns the
	/// last pick, which may be null or share the current id.
	/// </summary>
	public Module GetModule(Module[] _availbileModules, Module _currentModule, bool flyMode = false)
	{
		Module module = null;
		if(_availbileModules.Length == 0)
		{
			return null;	
		}
		int failSafeCounter = 100;
		int currentDifficulty = (int)GameMode.Instance.difficulty.currentValue;
		
		while(module == null || (_currentModule != null && module.moduleId == _currentModule.moduleId)){
			module = GetRandomCompatibleModule(_availbileModules);
			
			// With difficulty 2, a module needing 3 is dropped; in fly mode or passive tutorial
			// mode any module with a minimum above 0 is dropped.
			if((module.minimumDifficulty > currentDifficulty) || (flyMode && module.minimumDifficulty > 0) || (GameMode.Instance.IsPasiveTutorialMode() && module.minimumDifficulty > 0))
			{
				module = null;
			}
			failSafeCounter--;
			if(failSafeCounter == 0)
			{
				Debug.LogWarning("Avoiding infinite loop, no different module found to this one : " + (_currentModule != null ? _currentModule.gameObject.name : "null") + " Selecting another one to avoid a blocking error: " + module );
				foreach( Module m in _availbileModules)
				{
					Debug.LogWarning("Availible module: " + m.moduleId + " " + m.transform.name);
				}
				break;
			}
		}
		
		return module;
	}
	
	/// <summary>
	/// Returns the first module whose transitionZone matches, or null when none does.
	/// </summary>
	public Module GetModuleWithNextZone(Module[] _availbileModules, ZONE _nextZone)
	{
		Module module = null;
		foreach(Module m in _availbileModules)
		{
			if(m.transitionZone == _nextZone){
				module = m;
				break;
			}
		}
		
		return module;
	}
	public ZoneModulesCollection GetAllModulesFromZone(ZONE _zone)
	{
		foreach(ZoneModulesCollection collection in availibleModulesByZone){
			
			if(collection.zone == _zone){
				return collection;	
			}
		}
		return null;
	}
	
	/// <summary>
	/// One weight threshold in [0,1] is drawn per call, and random modules are picked until one has
	/// weight at or above it: with threshold 0.7 a module weighted 0.5 is skipped and one weighted
	/// 0.9 is taken. After 30 misses it logs and returns a random module regardless of weight.
	/// </summary>
	private Module GetRandomCompatibleModule(Module[] _modules)
	{
		float weight = Random.Range(0f,1f);
		Module moduleRandom = null;
		int failSafeCounter = 30;
		while(moduleRandom == null){
			moduleRandom = _modules[Random.Range(0, _modules.Length)];
			
			if(moduleRandom.weight >= weight)
			{
				break;
			}else{
				moduleRandom = null;
			}
			failSafeCounter--;
			if(failSafeCounter == 0)
			{
				Debug.LogError("No modules found, set modules weight");
				moduleRandom = _modules[Random.Range(0, _modules.Length)];
				break;
			}
		}
		
		if(_modules.Length == 0)
		{
			Debug.LogError("[ERROR] Modules array must have one module at least");
		}
		return moduleRandom;
	}
	
	/// <summary>
	/// During play the instance comes from the pool registered for that prefab, with an error and
	/// null if the pool yields nothing; outside play mode a new copy is instantiated.
	/// </summary>
	public Module GetInstantiatedModuleFromPool(Module _module)
	{
		Module module = null;
		if(Application.isPlaying)
		{
			if(_module == null){
				Debug.LogError("[ERROR] _module can not be null");
				return null;
			}
			Poolable p = (PoolManager.Instance.GetPool(_module.gameObject, false).GetElement());
			if(p != null)
			{
				
				module = p.GetComponent<Module>() as Module;
					
			}else
			{
				Debug.LogError("Module does not exist in the pool, be sure creating a pool for each module before using it");
			}
		}else{
			module = Instantiate(_module) as Module;
		}
		
		return module;
	}
	
	public void RegisterObstacle(AbstractTrackElement _obstacle)
	{
		
		if(_obstacle != null)
		{
			PoolManager.Instance.Register(_obstacle.gameObject );
			
		}
	}
	
	/// <summary>
	/// Same split as GetInstantiatedModuleFromPool, but a missing pool is reported and returns null
	/// before any element is requested.
	/// </summary>
	public AbstractTrackElement GetObstacleFromPool(AbstractTrackElement _obstacle){
		
		AbstractTrackElement module = null;
		if(_obstacle == null){
			Debug.LogError("[ERROR] Obstacle can not to be null");
			return null;
		}
		if(Application.isPlaying)
		{
			Pool pool = PoolManager.Instance.GetPool( _obstacle.gameObject, false) ;
			if(pool == null)
			{
				Debug.LogError("[ERROR] No pool found for obstacle: " + _obstacle.name + " add it to Availible Obstacles in ModulesManager");
				return null;
			}
			
			// An empty pool throws here.
			module = pool.GetElement().GetComponent<AbstractTrackElement>();
			if(module == null){ 
				Debug.LogError("No obstacles availibles in pool");
			}
		}else{
			module = Instantiate(_obstacle) as AbstractTrackElement;
			return module;
		}
		
		return module;
	}
	
	public void DisableObstacle(AbstractTrackElement _obstacle){
	}
	
	/// <summary>
	/// The start module is chosen by matching its transitionZone to the zone being left; a zone
	/// with no start modules falls back to a random normal module. Both the new and old zone need
	/// an entry in availibleModulesByZone, since both collections are dereferenced.
	/// </summary>
	public Module ChangeZone(ZONE _newZone, Module _currentModule, Vector3 _newGenerationPosition, Vector3 _newGameDirection)
	{
		ZONE oldZone = GameDirector.Instance.CurrentZone;
		GameDirector.Instance.CurrentZone = _newZone;
		ZoneModulesCollection collection = GetAllModulesFromZone(_newZone);
		Module newModule = null;
		
		if(collection.startModules.Length > 0)
		{
			newModule = GetModuleWithNextZone(collection.startModules, oldZone);
			
		}else{
			newModule = GetModule(collection.normalModules, null);
		}
		
		
		Module newInstancedModule = GetInstantiatedModuleFromPool(newModule);
		// _newGameDirection is in the current module's local space; TransformDirection turns it
		// into the world direction stored as GameDirection.
		GameDirection = _currentModule.transform.TransformDirection(_newGameDirection);
		// Each zone change counts as one module toward the difficulty step before the director
		// checks for a change.
		GameDirector.Instance.totalModulesToChangeDifficulty++;
		GameDirector.Instance.TestDifficultyChange();
		
		newInstancedModule.EnableModule(_currentModule, _newGenerationPosition, Module.CORNER_TYPE.None, true, null);
		
		// Enemies are cleared only when moving from a zone that spawns them into one that does
		// not.
		if(GetAllModulesFromZone(oldZone).spawnEnemies && !collection.spawnEnemies){
			EnemiesManager.Instance.RemoveEnemiesFromScreen();
		}
		
		
		return newInstancedModule;
		
	}
	
	/// <summary>
	/// Draws random ZONE values until one is neither NONE nor the current zone. With four values
	/// and two excluded, each draw succeeds half the time; after 10 retries it logs and returns the
	/// last draw, which may still be excluded.
	/// </summary>
	public ZONE GetRandomZone(ZONE _currentZone)
	{
		
		System.Array A =System.Enum.GetValues(typeof(ZONE));
		
		ZONE newZone = (ZONE)A.GetValue(Random.Range(0, A.Length)) ;
		int failSafeCounter = 10;
		while(newZone == _currentZone ||  newZone == ZONE.NONE)
		{
			newZone = (ZONE)A.GetValue(Random.Range(0, A.Length)) ;
			
			failSafeCounter--;
			if(failSafeCounter == 0)
			{
				Debug.LogError("[ERROR] No different zone found to: " + _currentZone);
				break;
			}
		}
		
		return newZone;
		
	}
	
	public ZoneModulesCollection GetCollectionFromZone(ZONE _zone)
	{
		ZoneModulesCollection collection = null;
		foreach(ZoneModulesCollection col in availibleModulesByZone)
		{
			if(col.zone == _zone)
			{
				collection = col;
				break;
			}
			
		}
		
		return collection;
	}
	
	/// <summary>
	/// Outside play mode the search runs on every access and is never cached; during play the found
	/// object is cached until OnDestroy clears it.
	/// </summary>
	public static ModulesManager Instance{
		get{
			if(!Application.isPlaying){
				return FindObjectOfType(typeof(ModulesManager)) as ModulesManager;
			}
			if(instance == null){
				instance = FindObjectOfType(typeof(ModulesManager)) as ModulesManager;
			}
			return instance;
			
		}
		private set{
			instance = value;
		}
	}
	
	
	public void SetGameDirection(Vector3 _direction)
	{
		GameDirection = _direction;
	}
	public Vector3 GameDirection{
		get;protected set;
	}
	
	/// <summary>
	/// Stores whether the player's last direction change was to the right, read back by
	/// GetLastUserChangeDirectionAction.
	/// </summary>
	public void SetLastUserChangeDirectionAction(bool _isRight)
	{
		lastUserChangeDirectionWasRight = _isRight;
	}
	
	public bool GetLastUserChangeDirectionAction()
	{
		return lastUserChangeDirectionWasRight;
	}
	
	/// <summary>
	/// During play the item comes from the pool registered in Awake; otherwise a new copy is
	/// instantiated. GetPowerItemX3 and GetBravoCoinItem follow the same pattern.
	/// </summary>
	public GameObject GetPowerItem()
	{
		GameObject go = null;
		if(Application.isPlaying)
		{
			go = (PoolManager.Instance.GetPool(powerItem).GetElement()).gameObject;
		}else{
			
			go = Instantiate(powerItem) as GameObject;
		}
		return go;
	}
	
	public GameObject GetPowerItemX3()
	{
		GameObject go = null;
		if(Application.isPlaying)
		{
			go = (PoolManager.Instance.GetPool(powerItemX3).GetElement()).gameObject;
		}else{
			
			go = Instantiate(powerItemX3) as GameObject;
		}
		return go;
	}
	
	public GameObject GetBravoCoinItem()
	{
		GameObject go = null;
		if(Application.isPlaying)
		{
			go = (PoolManager.Instance.GetPool(bravoCoinItem).GetElement()).gameObject;
		}else{
			
			go = Instantiate(bravoCoinItem) as GameObject;
		}
		return go;
	}
	
	/// <summary>
	/// Every power-up of the requested type takes an element from its pool, or a new copy outside
	/// play, and the last match is returned; no match logs an error and returns null.
	/// </summary>
	public PowerUp GetPowerUp(PowerUp.POWERUP_TYPE _type)
	{
		PowerUp powerUp = null;
		foreach(PowerUp pUp in powerUps){
			if(pUp.type == _type){
				if(Application.isPlaying){
					powerUp = PoolManager.Instance.GetPool(pUp.gameObject, false).GetElement().GetComponent<PowerUp>();
				}else{
					powerUp = Instantiate(pUp) as PowerUp;

				}
			}
		}
		if(powerUp == null){
			Debug.LogError("[ERROR] No poweUp found of type: " + _type);
		}
		return powerUp;
	}
	
	/// <summary>
	/// Clears the cached singleton so Instance searches again after this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
	}
}
