/*
 * Chooses which track module follows the current one and triggers the side effects of that choice:
 * difficulty increases, enemy spawns and item raffles. LoadNextModule follows a fixed priority:
 * tutorial modules, then T-corner branches, a zone change, an altitude change, a direction change,
 * and finally a rare or normal module. Each special case is gated by a counter compared against a
 * randomized MinMax threshold and by specialModulesSeparation. The zone counter and the item
 * probabilities are static, so they outlive this component.
 */
using UnityEngine;

public class GameDirector : MonoBehaviour {
	public ModulesManager modulesManager;
	public bool disableModuleGeneration;
	public MinMax modulesToChangeDirection;
	public MinMax modulesToChangeAltitude;
	[HideInInspector]
	public MinMax modulesToChangeZone;
	[HideInInspector]
	public static int totalModulesToChangeZone;
	[HideInInspector]
	public int totalModulesToChangeDirection;
	[HideInInspector]
	public int totalModulesToChangeAltitude;
	public int specialModulesSeparation;
	[HideInInspector]
	public int specialModulesSeparationCounter;

	public int[] modulesToChangeDifficulty;
	[HideInInspector]
	public int totalModulesToChangeDifficulty;

	public float delayBetweenSpecialItemSpawn = 10f;
	public MinMax minPowerItems;

	[HideInInspector]
	public ModulesManager.ZONE currentZone;

	public int difficultyToSpawnEnemies;

	public EnemyAbstract enemyToSpawn;
	[HideInInspector]
	public float accumulatedProbabilityToSpawnEnemy;
	public float probabilityCapToSpawnRareModule;
	[HideInInspector]
	public static float accumulatedProbabilityToSpawnASpecialItem;
	[HideInInspector]
	public static float accumulatedProbabilityToSpawnABravoCoin;
	[HideInInspector]
	public static float accumulatedProbabilityToSpawnAMultiplierXp;

	public float bravoCoinprobabilityIncreaseStep;
	public float multiplierXPowerUpProbabilityIncreaseStep;
	public float specialItemProbabilityIncreaseStep;
	public float specialItemBaseProbability;
	public float baseProbabilityToSpawnX3PowerItem;
	public MinMax probabilityAdditionFor3XpowerItems;
	public MinMax probabilityToAddToSpawnEnemies;

	public float probabilityToSpawnEnemy;

	/// <summary>
	/// Setting the zone also loads that zone's modulesToChangeZone range and calls
	/// SetWithRandomValueInt on it; its currentValue later serves as the zone threshold.
	/// </summary>
	public ModulesManager.ZONE CurrentZone
	{
		get
		{ 
			return currentZone;
		} 
		set
		{
			currentZone = value;
			modulesToChangeZone = ModulesManager.Instance.GetAllModulesFromZone(currentZone).modulesToChangeZone;
			modulesToChangeZone.SetWithRandomValueInt();
		}
	}

	[HideInInspector]
	public Module currentModule;
	[HideInInspector]
	public Module lastModule;

	float lastTimeSpecialItemSpawned;

	private static GameDirector instance;
	/// <summary>
	/// Outside play mode the getter searches the scene, so editor code can reach a director without
	/// Awake having assigned the field.
	/// </summary>
	public static GameDirector Instance
	{
		get
		{
			if (!Application.isPlaying)
			{
				return FindObjectOfType(typeof (GameDirector)) as GameDirector;
			}
			else
			{
				return instance;
			}
		}
		private set
		{
			instance = value;
		}
	}

	public bool FlyMode{ get; set;}
	/// <summary>
	/// One-shot flag: the next non-tutorial LoadNextModule call returns null and clears it.
	/// </summary>
	public bool SkipNextModule {get; set;}

	void OnDestroy()
	{
		instance = null;
	}
	void Awake () 
	{
		instance = this;
		modulesToChangeDirection.SetWithRandomValueInt();
		modulesToChangeAltitude.SetWithRandomValueInt();
		totalModulesToChangeAltitude = 0;
		totalModulesToChangeDifficulty = 0;
		totalModulesToChangeDirection = 0;
		if(LoadServerData.Instance != null && LoadServerData.Instance.serverDataSave != null && LoadServerData.Instance.serverDataSave.UseServerDataProperty)
		{
			bravoCoinprobabilityIncreaseStep *= LoadServerData.Instance.serverDataSave.PowerCoresProbabilityMultiplierProperty;
		}
	}


	bool firstTime = false;


	void Start()
	{
		CurrentZone = ModulesManager.ZONE.ROOFS;
		
		Debug.Log(totalModulesToChangeZone + "   " + modulesToChangeZone.currentValue);
		// Adjusts the zone counter carried over in the static field. With min 5 and currentValue
		// 12, a counter of 3 is reset to 0. A counter of 9 would leave only 3 modules, so it
		// becomes 7 and at least 5 modules still come before the zone change.
		if(totalModulesToChangeZone <= modulesToChangeZone.min)
		{
			totalModulesToChangeZone = 0;
		}
		else if((int)modulesToChangeZone.currentValue - totalModulesToChangeZone < (int)modulesToChangeZone.min) //if the zone module is placed to soon
		{
			totalModulesToChangeZone = (int)modulesToChangeZone.currentValue;
			totalModulesToChangeZone -= (int)modulesToChangeZone.min;
		}
		Debug.Log(totalModulesToChangeZone + " " + modulesToChangeZone.currentValue);
	}

	public Module[] LoadNextModule(Module _currentModule)
	{
		// Tutorial modules bypass every counter. firstTime is also set here, so the single
		// EnableModule call below is skipped once the tutorial has run.
		if(Blackboard.Instance.showTutorial)
		{
			if (firstTime==false) 
			{
				firstTime=true;
			}
			return LoadNextTutorialModule(_currentModule);
		}
		else if(disableModuleGeneration)
		{
			return null;
		}
		
		if(_currentModule == null)
		{
			Debug.LogError("[ERROR] _currentModule can not be null");
			return null;
		}
		if(SkipNextModule)
		{
			SkipNextModule = false;
			return null;
		}
		currentModule = _currentModule;

		if(firstTime == false)
		{
			firstTime = true;
			ModulesManager.Instance.EnableModule(_currentModule, null, true);
		}

		Module _newModule = null;
		
		ModulesManager.ZoneModulesCollection _modules = modulesManager.GetAllModulesFromZone(currentZone);

		// A T-corner branches into two normal modules at once. Only the difficulty and separation
		// counters advance, and both modules are returned.
		if(_currentModule.cornerType == Module.CORNER_TYPE.Both)
		{
			totalModulesToChangeDifficulty++;
			specialModulesSeparationCounter ++;
			TestDifficultyChange();
			Module _tmodule1 = modulesManager.GetModule(_modules.normalModules, _currentModule, false);
			Module _tmodule2 = modulesManager.GetModule(_modules.normalModules, _currentModule, false);
			Module _instantiatedModule1 = modulesManager.GetInstantiatedModuleFromPool(_tmodule1);
			Module _instantiatedModule2 = modulesManager.GetInstantiatedModuleFromPool(_tmodule2);

			modulesManager.EnableModulesForTCorners(_instantiatedModule1, _instantiatedModule2, _currentModule);

			return new [] {_instantiatedModule1, _instantiatedModule2};
		}

		if(!FlyMode && !GameMode.Instance.IsPasiveTutorialMode())
		{
			totalModulesToChangeZone ++;
		}

		// A zone change has top priority. It keeps drawing random zones until one has a module
		// collection, and it takes a module from the current zone's final modules for that zone.
		if(!FlyMode && !GameMode.Instance.IsPasiveTutorialMode() 
		   && totalModulesToChangeZone >= modulesToChangeZone.currentValue
		   && specialModulesSeparationCounter>=specialModulesSeparation)
		{
			ModulesManager.ZoneModulesCollection _nextZoneModules = null;
			while(_nextZoneModules == null)
			{
				ModulesManager.ZONE _newZone = modulesManager.GetRandomZone(currentZone);
				_newModule = modulesManager.GetModuleWithNextZone(_modules.finalModules, _newZone);
				totalModulesToChangeZone = 0;
				specialModulesSeparationCounter = 0;
				_nextZoneModules = ModulesManager.Instance.GetCollectionFromZone(_newZone);
				if(_nextZoneModules == null)
					Debug.LogWarning("[ERROR] No modules found for the new zone: " + _newZone + " add modules in ModulesManager to this new zone");
			}
		}

		// The altitude and direction counters advance only while nothing of higher priority was
		// chosen. When either fires, it resets itself and the separation counter and rolls a new
		// threshold, even if no matching module exists.
		if(!FlyMode && !GameMode.Instance.IsPasiveTutorialMode() && _newModule == null)
		{
			totalModulesToChangeAltitude ++;
			if(totalModulesToChangeAltitude >= modulesToChangeAltitude.currentValue
			   && specialModulesSeparationCounter>=specialModulesSeparation)
			{
				_newModule = modulesManager.GetModule(_modules.altitudeModules, _currentModule, false);
				if(_newModule==null)
				{
					Debug.LogWarning("No change altitude module found for the current zone: " + currentZone);
				}
				totalModulesToChangeAltitude = 0;
				specialModulesSeparationCounter = 0;
				modulesToChangeAltitude.SetWithRandomValueInt();
			}
		}

		if(!FlyMode && !GameMode.Instance.IsPasiveTutorialMode() && _newModule == null)
		{
			totalModulesToChangeDirection ++;
			if(totalModulesToChangeDirection >= modulesToChangeDirection.currentValue
			   && specialModulesSeparationCounter >= specialModulesSeparation)
			{
				_newModule =  modulesManager.GetModule(_modules.cornerModules, _currentModule, false);
				if(_newModule==null)
				{
					Debug.LogWarning("No corner module found for the current zone: " + currentZone);
				}
				totalModulesToChangeDirection = 0;
				specialModulesSeparationCounter = 0;
				modulesToChangeDirection.SetWithRandomValueInt();
			}
		}
			

		if(_newModule == null)
		{
			totalModulesToChangeDifficulty ++;
			specialModulesSeparationCounter ++;
			TestDifficultyChange();
			RunbotPlayer _player = GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();

			// A rare module is tried when a roll in 0..1 exceeds probabilityCapToSpawnRareModule,
			// so a cap of 0.9 gives about a 10% chance. A null result falls back to a normal
			// module.
			if(!FlyMode && _modules.rareModules.Length>0 && UnityEngine.Random.Range(0f,1f)>probabilityCapToSpawnRareModule)
			{
				_newModule = modulesManager.GetModule(_modules.rareModules, _currentModule, _player.currentState == RunbotPlayer.CHARACTER_STATES.Flying);
			}
			if(_newModule == null)
			{
				_newModule = modulesManager.GetModule(_modules.normalModules, _currentModule, _player.currentState == RunbotPlayer.CHARACTER_STATES.Flying);
			}
		}
		// Each module adds a random amount from probabilityToAddToSpawnEnemies. With 0.1 to 0.3
		// added per module and a threshold of 1, an enemy appears every 4 to 10 modules.
		if(!FlyMode && !GameMode.Instance.IsPasiveTutorialMode() && _modules.spawnEnemies && GameMode.Instance.difficulty.currentValue >= difficultyToSpawnEnemies)
		{
			accumulatedProbabilityToSpawnEnemy += Random.Range(probabilityToAddToSpawnEnemies.min, probabilityToAddToSpawnEnemies.max);
			if(accumulatedProbabilityToSpawnEnemy >= probabilityToSpawnEnemy && !FlyMode && !GameMode.Instance.IsPasiveTutorialMode())
			{
				accumulatedProbabilityToSpawnEnemy = 0;
				SpawnEnemy();
			}
		}

		// The returned array can hold null when no module was found; lastModule records that
		// result either way.
		Module _instantiatedModule = modulesManager.GetInstantiatedModuleFromPool(_newModule);
		if(_instantiatedModule != null)
		{
			modulesManager.EnableModule(_instantiatedModule, _currentModule, !FlyMode);
		}
		else
		{
			Debug.LogError("[ERROR] No next module found, currentModule: " + _currentModule + " in zone: " + currentZone);
		}

		lastModule = _instantiatedModule;
		return new [] {_instantiatedModule};
	}

	public void TestDifficultyChange()
	{
		if(totalModulesToChangeDifficulty >= GetModulesToChangeDifficulty())
		{
			GameMode.Instance.ChangeDifficulty((int)GameMode.Instance.difficulty.currentValue + 1);
			totalModulesToChangeDifficulty = 0;
		}
	}

	public void ResetCounters()
	{
		totalModulesToChangeDirection = 0;
		totalModulesToChangeDifficulty = 0; 
		totalModulesToChangeAltitude = 0;
		accumulatedProbabilityToSpawnEnemy = 0;
	}

	/// <summary>
	/// Places the enemy 4 to 6 units above the player along its up axis and 2 to 7 units ahead
	/// along its forward axis.
	/// </summary>
	public void SpawnEnemy()
	{
		if(Application.isPlaying)
		{
			float _randomY = Random.Range(0f, 2f);
			float _randomZ = Random.Range(2f, 7f);
			Transform _playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
			EnemiesManager.Instance.SpawnEnemy(enemyToSpawn, _playerTransform.position + _playerTransform.up.normalized*(4f + _randomY) + _playerTransform.forward.normalized * _randomZ);
		}
	}
	

	/// <summary>
	/// The chance is the base plus the steps accumulated so far plus the robot's own probability: a
	/// base of 0.05, three steps of 0.02 and a robot value of 0.04 give 0.15. A winning roll within
	/// delayBetweenSpecialItemSpawn seconds of the last spawn still returns false and keeps the
	/// accumulated steps. This raffle always returns false during the tutorial.
	/// </summary>
	public bool SpawnSpecialItemRaffle()
	{
		if(!Blackboard.Instance.showTutorial)
		{
			accumulatedProbabilityToSpawnASpecialItem += specialItemProbabilityIncreaseStep;
			
			float _cap = specialItemBaseProbability + accumulatedProbabilityToSpawnASpecialItem + GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>().robotSpecs.specialItemProbability;
			accumulatedProbabilityToSpawnASpecialItem = Mathf.Clamp(accumulatedProbabilityToSpawnASpecialItem, 0, _cap);
			float _val = UnityEngine.Random.Range(0f,1f);
			if(_cap >= _val)
			{
				if(Time.timeSinceLevelLoad - lastTimeSpecialItemSpawned > delayBetweenSpecialItemSpawn)
				{
					accumulatedProbabilityToSpawnASpecialItem = 0;
					lastTimeSpecialItemSpawned = Time.timeSinceLevelLoad;
					return true;
				}
				else
					return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The chance equals the accumulated steps, so a step of 0.1 gives 10% on the first call and
	/// 20% on the next, until a hit resets it. The tutorial always wins.
	/// </summary>
	public bool SpawnBravoCoinRaffle()
	{
		accumulatedProbabilityToSpawnABravoCoin += bravoCoinprobabilityIncreaseStep;
		float _val = UnityEngine.Random.Range(0f,1f);
		if(accumulatedProbabilityToSpawnABravoCoin >= _val || Blackboard.Instance.showTutorial)
		{
			accumulatedProbabilityToSpawnABravoCoin = 0;
			return true;
		}
		return false;
	}
	
	public bool SpawnMultiplierXpRaffle()
	{
		accumulatedProbabilityToSpawnAMultiplierXp += multiplierXPowerUpProbabilityIncreaseStep;
		float _val = UnityEngine.Random.Range(0f,1f);
		if(accumulatedProbabilityToSpawnAMultiplierXp >= _val || Blackboard.Instance.showTutorial)
		{
			accumulatedProbabilityToSpawnAMultiplierXp = 0;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Leaves the counter one short of the threshold, so the next counted module can trigger a zone
	/// change if the separation counter also allows it.
	/// </summary>
	public void ForceZoneChange()
	{
		totalModulesToChangeZone = (int)modulesToChangeZone.currentValue-1;
	}


	int tutorialIndex = 0;

	/// <summary>
	/// Hands out tutorialModules in order, one per call, and enables each with its preset.
	/// </summary>
	private Module[] LoadNextTutorialModule(Module _currentModule)
	{
		Module[] _modulesToEnable = new Module[1];
		ModulesManager.TutorialEntry _te = ModulesManager.Instance.tutorialModules[tutorialIndex];
		_modulesToEnable[0] = modulesManager.GetInstantiatedModuleFromPool(_te.module);
		modulesManager.EnableModule(_modulesToEnable[0], _currentModule, !FlyMode, _te.preset);
		tutorialIndex ++;
		return _modulesToEnable;
	}

	/// <summary>
	/// The current difficulty must be a valid index into modulesToChangeDifficulty. An entry of 5
	/// doubles to 10 when hardcoded difficulty is off, and becomes 12 in the flying zone.
	/// </summary>
	public int GetModulesToChangeDifficulty()
	{
		int _multiplier = 1;
		if(!Blackboard.Instance.hardcodeDifficultyEnabled)
		{
			_multiplier = 2;
		}
		int _flyExtraOffset = 0;
		if(CurrentZone == ModulesManager.ZONE.FLYING)
		{
			_flyExtraOffset = 2;
		}
		return modulesToChangeDifficulty[(int)GameMode.Instance.difficulty.currentValue]*_multiplier + _flyExtraOffset;
	}

	public void GetBravoCoinStats()
	{
	}

}
