/*
 * Singleton component that owns the runtime missions. On Awake it loads a BravoMissionsDataModel
 * through DataStore, loads mission assets from Resources under path, and binds each one to its
 * saved entry. It subscribes to every loaded mission's unlock event and fills a fixed number of
 * mission slots. Progress comes in through IncreaseValue, which hands the value to the mission.
 * Unlocks come back through MissionCompletedHandler into latestCompletedMissions and the manager's
 * own MissionUnlockedEvent. Saved data is written on first creation, on first-time slot
 * assignment, on pause and on quit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// I decided to code my own mission system in order to create a fast
/// prototype with the required missions.
/// </summary>
public class BravoMissionManager : MonoBehaviour {
	#region PUBLIC_MEMBERS
	/// <summary>
	/// This must match the tag in the localised texts exactly, since the replacement is a plain
	/// string match.
	/// </summary>
	public string 	quantityLocalizationTag = "[QUANTITY]";										// Used to format quantities in descriptions
	public bool		debugMode;
	/// <summary>
	/// When true, every mission's IsCompleted reports true regardless of quantity; Awake clears it
	/// outside debug builds.
	/// </summary>
	public bool		allCompleted;
	[HideInInspector]
	public string missionsEditorPath;
	[HideInInspector]
	public string path;																			// Provided in the inspector
	[HideInInspector]
	public int 		selectedMissionIndex = -1;													// Index of the mission selected on the Missions window

	/// <summary>
	/// Runtime registry keyed by missionUniqueId, filled only by InitializeMission; Get reads from
	/// it while playing.
	/// </summary>
	public Dictionary<string, BravoMission> instantiatedMissions = new Dictionary<string, BravoMission>();

	#region MISSIONS / ACHIEVEMENTS
	[SerializeField]
	public List<string> missionsIds = new List<string>();
	/// <summary>
	/// Number of mission slots; Awake sizes SavedData.assignedMissions to this when it is above
	/// zero.
	/// </summary>
	public int missions;
	#endregion

	private static BravoMissionManager instance = null;
	public BravoMissionsDataModel SavedData { get; private set; }
	#endregion
	
	#region PRIVATE_MEMBERS
	/// <summary>
	/// The same name is passed to DataStore for every Retrieve and Store.
	/// </summary>
	readonly string FILE_NAME = "Missions";
	
	#region possible mission will be completed in this game.
	/// <summary>
	/// Missions that raised an unlock since the last InitializeOnPlayStart or
	/// ForceClearCompletedMissions, each listed once.
	/// </summary>
	List<BravoMission> latestCompletedMissions = new List<BravoMission>();
	#endregion
	#endregion

	#region ACCEDERS
	public delegate void MissionUnlockedHandler(BravoMission _mission);
	public event MissionUnlockedHandler MissionUnlockedEvent;

	// List of missions own by the manager
	public string this[int i] {
		get {
			return missionsIds[i];
		}
		private set {
			missionsIds[i] = value;
		}
	}

	//Singleton
	public static BravoMissionManager Instance {
		get {
			if (instance == null) {
				// Lookup order is an existing scene instance, then a prefab named
				// BravoMissionManager in Resources. If neither exists, this logs an error and
				// returns null.
				instance = FindObjectOfType(typeof(BravoMissionManager)) as BravoMissionManager;
				
				if (instance == null) {
					UnityEngine.Object missionManagerResource = (UnityEngine.Object) Resources.Load("BravoMissionManager");
					
					if (missionManagerResource == null) {
						Debug.LogError("[ERROR] BravoMissionManager must exist in a Resources folder");
					}else{
						instance = (Instantiate(missionManagerResource) as GameObject).GetComponent<BravoMissionManager>();
					}
				}
			}
			
			return instance;
		}
	}
	#endregion

	#region MONOBEHAVIOURS	
	void Awake() {
		// Claims the singleton even if the getter had already cached another instance.
		instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		DataStore<BravoMissionsDataModel> store = new DataStore<BravoMissionsDataModel>();
		
		SavedData = store.Retrieve(FILE_NAME);
        // A missing file, or one without assignedMissions, is replaced by a fresh model that is
        // written back at once.
        if (SavedData == null || SavedData.assignedMissions == null)
        {
			SavedData = new BravoMissionsDataModel();

			store.Store(SavedData, FILE_NAME);
		}

		//reset assigned array size
		if (missions > 0)
		{
			// A slot count that differs from the stored one discards all stored ids. For example,
			// 3 stored slots with missions set to 4 gives four null entries, so Initialize treats
			// the game as unassigned and picks new missions.
			if (SavedData.assignedMissions == null || (SavedData.assignedMissions != null && SavedData.assignedMissions.Length != missions))
			{
				SavedData.assignedMissions = new string[missions];
			}
		}

		// Keeps the all-completed override out of release builds.
		if (allCompleted && !Debug.isDebugBuild) {
			allCompleted = false;
		}
		
        // This has to run after SavedData is set, because InitializeMission reads and writes it.
        Initialize();

		if (Debug.isDebugBuild && debugMode) {				
			DebugMissionCount();
			DebugMissionRewardsQuantity();
		}
    }
	
	void OnDestroy() {
		instance = null;
		
		foreach (KeyValuePair<string, BravoMission> entry in instantiatedMissions)
		{
			// Destroyed Unity objects compare equal to null, so this drops dependencies whose
			// assets no longer exist.
			entry.Value.missionDependencies.RemoveAll(item => item == null);
		}
	}
	
	void OnApplicationQuit() {
		// Save missions data
		if (SavedData == null) {
			Debug.LogError("[MISSIONS] SavedData can not be null");
			return;
		}
		
		DataStore<BravoMissionsDataModel> dataStore = new DataStore<BravoMissionsDataModel>();
		dataStore.Store(SavedData, FILE_NAME);
	}
	
	void OnApplicationPause(bool _paused) {
		// Saves only when the application enters pause, not when it resumes.
		if (!_paused) {
			return;
		}
		
		// Save missions data
		if (SavedData == null) {
			Debug.LogError("[MISSIONS] SavedData can not be null");
			return;
		}
		
		DataStore<BravoMissionsDataModel> dataStore = new DataStore<BravoMissionsDataModel>();
		dataStore.Store(SavedData, FILE_NAME);
	}
	#endregion
	
	#region PUBLIC_METHODS
	
    /// <summary>
    /// Search for our saved missions, if not found try to load the missions from the BravoMissionManager.path variable.
    /// </summary>
    void Initialize() {

        // Assets are loaded only once; later calls only re-enable the slot missions.
        if (instantiatedMissions.Count == 0) {
			UnityEngine.Object[] missions = Resources.LoadAll(path);
			
			if (missions.Length == 0) {
				Debug.LogError("There are any missions deffined at path: " + path);
			}
			
			foreach (UnityEngine.Object missionObject in missions) {
				BravoMission mission = missionObject as BravoMission;
				InitializeMission(mission);
			}

			if (!HasAssignedMissions())
			{
				// Random first-time assignment from BASIC missions happens only when no slot holds
				// an id.
				InitializeMissionsByFirstTime();
			}
        }

		if (SavedData.assignedMissions.Length > 0)
		{
			foreach (string missionId in SavedData.assignedMissions)
			{
				// Slot missions are switched on even if their asset has enabled off, so for them
				// IsEnabled then depends only on dependencies.
				Get(missionId).enabled = true;
			}
		}
    }
	
	/// <summary>
	/// Call this the first time the user is playing the game, perhaps on the menu entermission overhead.
	/// </summary>
	public void InitializeOnPlayStart() {
		// Starts a fresh record of unlocks for this play session.
		latestCompletedMissions.Clear();
		
		if (SavedData != null)
        {
			foreach (string missionUID in SavedData.assignedMissions) {
				BravoMission mission = Get(missionUID);
				
				if (!mission.persistent) {
					// Non-persistent progress is rolled back at the start of each play; Reset
					// decides the quantity it returns to.
					Reset(mission.name);
				}
				
				if (!mission.isAchievement) {
					// Records progress now so GetProgressBeforePlaying can be compared with the
					// progress after play.
					mission.CacheValuesBeforePlaying();
				}
			}
		}
	}
	
	/// <summary>
	/// Adds the value to a mission and tries to unlock it.
	/// </summary>
	/// <param name="_id">Mission identifier (uniqueId)</param>
	/// <param name="_valueToAdd">Value quantity to add.</param>
	public bool IncreaseValue(string _id, float _valueToAdd) {
		bool valueAdded = false;
		BravoMission mission = Get(_id);
		
		if (mission != null )
        {
		    // The result is false for an unknown id, and also when the mission refuses the value
		    // because it is completed, disabled or locked, or because the value is not positive.
		    valueAdded = mission.IncreaseValue(_valueToAdd);
		}

		return valueAdded;
	}
	
	/// <summary>
	/// Creates a mission 
	/// </summary>
	/// <param name="_id">Unique identifier.</param>
	/// <param name="_titleKey">Title, It is used to search on localization subsystem.</param>
	/// <param name="_descriptionKey">Title, It is used to search on localization subsystem.</param>
	/// <param name="_category">Global Difficulty of the mission</param>
	/// <param name="_targetQuantities">Targets, one level of difficulty per target quantity</param>
	public BravoMission Create(string _id, string _titleKey, string _descriptionKey, BravoMission.GLOBAL_DIFFICULTY _category, params float[] _targetQuantities) {
		// A repeated id is rejected with an error and a null result.
		if (instantiatedMissions.ContainsKey(_id)) {
			Debug.LogError("You are creating an achievement that already exists: " + _id + " delete it before");
			return null;
		}
		
		BravoMission mission = BravoMission._Constructor(_id, _titleKey, _descriptionKey, _category, _targetQuantities);
		missionsIds.Add(mission.missionUniqueId);
		
		// Outside play mode the mission is only listed in missionsIds and is not bound to saved
		// data or registered.
		if (Application.isPlaying) {
			InitializeMission(mission);
		}
		
		if (debugMode) {
			Debug.Log("Mission added: " + mission);
		}
		
		return mission;
	}
	
	/// <summary>
	/// Gets the mission by identifier
	/// </summary>
	/// <returns>The mission by identifier</returns>
	/// <param name="_id">Mission identifier (uniqueId).</param>
	public BravoMission Get(string _id) {
		if (string.IsNullOrEmpty(_id)) {
			Debug.LogError("[ERROR] You can not seach an achievement with null or empty string _id");
			return null;
		}
		
		// In play mode lookups use the runtime registry; otherwise the asset is loaded from the
		// Resources path built by GetMissionResourcesPath.
		if (Application.isPlaying) {
			if (instantiatedMissions.Count == 0) {
				Debug.LogError("[ERROR] You must call Initialize() method before this and you need at least one Achievement added before calling this method");
				return null;
			}
			
			if (!instantiatedMissions.ContainsKey(_id)) {
				Debug.LogError("[ERROR] Achievement: " + _id + " not found in the collection of instantiated Missions");
				return null;
			}
			
			return instantiatedMissions[_id];
		}else{
			return Resources.Load(GetMissionResourcesPath(_id)) as BravoMission;
		}
	}
	
	public void Reset(string _mission) {
		BravoMission mission = Get(_mission);
		
		// Completed missions are left untouched. Example: with targets {10, 20}, non-accumulable,
		// a quantity of 15 is difficulty 1 (15-10 < 20), so it resets to 10, which leaves 0
		// progress in level 1. At difficulty 0 the quantity goes to 0.
		if (!mission.IsCompleted()) {
			int difficulty 		= mission.GetCurrentDifficulty();
			float newQuantity	= 0;
			
			if (difficulty >= 1) {
				difficulty--;
				newQuantity = mission.GetTargetQuantity(difficulty);
			}
			
			mission.SetCurrentQuantity(newQuantity);
		}
	}

    public List<BravoMission> GetListByCategory(BravoMission.GLOBAL_DIFFICULTY _category, params string[] _missionsToIgnore)
    {
        List<BravoMission> missionsInCategory = new List<BravoMission>();

        foreach (KeyValuePair<string, BravoMission> entry in instantiatedMissions)
        {
            BravoMission mission = entry.Value;
            bool ignoreBecauseOfIgnoreList = false;
            if (_missionsToIgnore != null && _missionsToIgnore.Length > 0)
            {
                for (int i = 0; i < _missionsToIgnore.Length; i++)
                {
                    if (_missionsToIgnore[i] == entry.Key)
                    {
                        ignoreBecauseOfIgnoreList = true;
                        break;
                    }
                }
            }


            // Categories compare by enum order BASIC < NORMAL < ADVANCED, so asking for NORMAL
            // returns both BASIC and NORMAL missions.
            if (mission.category <= _category && !ignoreBecauseOfIgnoreList)
            {
                missionsInCategory.Add(mission);
            }
        }

        return missionsInCategory;
    }

    public List<BravoMission> GetRandomListByCategory(BravoMission.GLOBAL_DIFFICULTY _category, params string[] _missionsToIgnore)
    {
        List<BravoMission> missionsInCategory = GetListByCategory(_category, _missionsToIgnore);

        System.Random rng = new System.Random();
        int n = missionsInCategory.Count;
        // Fisher-Yates shuffle: each step swaps position n with a random index from 0 to n, which
        // gives a uniformly random order.
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            BravoMission mission = missionsInCategory[k];
            missionsInCategory[k] = missionsInCategory[n];
            missionsInCategory[n] = mission;
        }

        return missionsInCategory;
    }
	
	public bool IsSomeMissionCompleted() {
		// True after any unlock since the list was last cleared.
		return latestCompletedMissions.Count > 0;
	}
	
	public void ForceClearCompletedMissions() {
		latestCompletedMissions.Clear();
	}
	
	public BravoMission [] GetLatestCompletedMissions() {
		return latestCompletedMissions.ToArray();
	}
	
	public bool MissionWasCompletedInLastGame(BravoMission _mission) {
		return latestCompletedMissions.Contains(_mission);
	}
	#endregion

	#region PRIVATE_METHODS
	void InitializeMissionsByFirstTime()
	{
		// Slots are filled in order from a shuffled BASIC list. Each assignment increments
		// timesAssigned, and the result is saved immediately.
		List<BravoMission> _missionsInCategory = GetRandomListByCategory(BravoMission.GLOBAL_DIFFICULTY.BASIC);
		if (_missionsInCategory.Count == 0)
		{
			Debug.LogError("No missions found for first time Initialization. Check if you have enough missions with a global difficulty: BASIC");
			return;
		}

		for (int i = 0; i < missions; i++)
		{
			AssignMission(_missionsInCategory[i], i);
		}

		DataStore<BravoMissionsDataModel> dataStore = new DataStore<BravoMissionsDataModel>();
		dataStore.Store(SavedData, FILE_NAME);  
	}

    /// <summary>
    /// Determines whether is game has mission stored already or not.
    /// </summary>
    /// <returns><c>true</c> if this instance has assigned missions; otherwise, <c>false</c>.</returns>
	public bool HasAssignedMissions()
	{
		bool result = false;

        if (SavedData.assignedMissions == null)
        {
            return result;
        }

		// Any non-empty slot counts as assigned; an array holding only null or empty strings does
		// not.
		for(int i=0; i< SavedData.assignedMissions.Length; i++)
		{
			if (!string.IsNullOrEmpty(SavedData.assignedMissions[i]))
			{
				result = true;
				break;
			}
		}
		
		return result;
	}

	public BravoMission GetAssignedMissions(int _index)
	{
		// Only the upper bound is checked; an empty slot id makes Get log an error and return
		// null.
		if (_index >= SavedData.assignedMissions.Length)
		{
			Debug.LogError("[ERROR] _index must be < than: "+ SavedData.assignedMissions.Length +" to get that mission");
			return null;
		}
		
		return Get(SavedData.assignedMissions[_index]);
	}

    public BravoMission GetNewAssignedMission(BravoMission.GLOBAL_DIFFICULTY _maxCategory, int _indexToReplace)
    {
        BravoMission missionToAssign = null;
        string[] missionsAlreadyAssigned = new string[0];

		// Achievements, current slot occupants and missions with unmet level-0 dependencies are
		// excluded before the shuffle.
		string[] missionsNotAssignable = GetNotAssignableMissions();

		List<BravoMission> _missionsInCategory = GetRandomListByCategory(_maxCategory, missionsNotAssignable);
        int minWeight = int.MaxValue;
        for (int i = 0; i < _missionsInCategory.Count; i++)
        {
            BravoMission candidateMission = _missionsInCategory[i];
			
			// Picks the lowest timesAssigned. Because the comparison is a strict <, ties keep the
			// earliest candidate in shuffled order; for example, C=0, A=2, B=0 in that order
			// selects C.
			if (GetMissionWeight(candidateMission.missionUniqueId) < minWeight){
            	minWeight = GetMissionWeight(candidateMission.missionUniqueId);
	            missionToAssign = candidateMission;
			}
	    }

        AssignMission(missionToAssign, _indexToReplace);
        
        return missionToAssign;
    }

    private int GetMissionWeight(string _id)
    {
        // Relies on InitializeMission having created a saved entry for the id; a missing key
        // throws KeyNotFoundException.
        return SavedData.missions[_id].timesAssigned;
    }

	private void AssignMission(BravoMission _mission, int _index)
	{
		// Overwrites whatever id the slot held; the mission previously in that slot is not changed
		// here.
		SavedData.assignedMissions[_index] = _mission.missionUniqueId;
		_mission.enabled = true;
		UpdateMissionHistory(_mission.missionUniqueId);
	}

	private string[] GetNotAssignableMissions()
	{
		List<string> missionsNotAssignable = new List<string>();

        foreach (KeyValuePair<string, BravoMission> entry in instantiatedMissions)
        {
			// Achievements, missions already in a slot and missions whose dependencies are not
			// complete are never assigned.
			if (entry.Value.isAchievement || Array.IndexOf(SavedData.assignedMissions, entry.Key) >= 0) {
				missionsNotAssignable.Add(entry.Key);
			}else{
				if (!entry.Value.AreDependenciesCompleted(0)) {
					missionsNotAssignable.Add(entry.Key);
				}
			}
        }
		
		return missionsNotAssignable.ToArray();
	}

	void InitializeMission(BravoMission _mission) {
		// Missions without a saved entry start at 0, so the lookup in the next step finds an
		// entry.
		if (!SavedData.missions.ContainsKey(_mission.missionUniqueId)) {
			// Update the missions savedData
			_mission.UpdateSavedValue(0);
		}
		
		// Initialize values with data stored
		_mission._Initialize(SavedData.missions[_mission.missionUniqueId]);
		
		// This subscription routes each unlock of this mission into latestCompletedMissions and
		// onward to MissionUnlockedEvent.
		_mission.MissionUnlockedEvent += MissionCompletedHandler;
	
		// Dictionary.Add throws ArgumentException on a repeated missionUniqueId.
		instantiatedMissions.Add(_mission.missionUniqueId, _mission);
	}

	void UpdateMissionHistory(string _id) {
		SavedData.missions[_id].timesAssigned ++;
	}
	
	void MissionCompletedHandler(BravoMission _mission) {
		// A mission that unlocks several levels is recorded once but forwarded on every unlock.
		if (!latestCompletedMissions.Contains(_mission)) {
			latestCompletedMissions.Add(_mission);
		}
		
		if (MissionUnlockedEvent != null) {
			MissionUnlockedEvent(_mission);
		}
	}

	public string GetMissionCompletePath(string _id) {
		//Ensure directory exists
		if (!Directory.Exists(missionsEditorPath)) {
			Directory.CreateDirectory(missionsEditorPath);
		}
		
		// No separator is inserted, so missionsEditorPath must end with one; for example,
		// Assets/Missions/ and m1 give Assets/Missions/m1.asset.
		string filePath = missionsEditorPath + _id + ".asset";
		
		return filePath;
	}
	
	public string GetMissionResourcesPath(string _id) {
		string filePath = "Missions/" + _id;
		
		return filePath;
	}
	
	void DebugMissionCount() {
		int n = 0;
		foreach (KeyValuePair<string, BravoMission> entry in instantiatedMissions) {
			// Totals difficulty levels across all registered missions rather than counting mission
			// objects.
			n += entry.Value.GetMaxDifficulty();
		}
		
		Debug.Log("[DEBUG] Number of missions:  " + n);
	}
	
	void DebugMissionRewardsQuantity() {
		Dictionary<string, int> manualList = new Dictionary<string, int>();
		
		foreach (KeyValuePair<string, BravoMission> entry in instantiatedMissions) {
			// Sums reward quantities per reward type name over every level except the last.
			for (int i= 0; i < entry.Value.GetMaxDifficulty() - 1;  i++) {
				string typeId = entry.Value.GetRewardAt(i).type.ToString();
				
				if (!manualList.ContainsKey(typeId)) {
					manualList.Add(typeId, 0);
				}
				
				manualList[typeId] += entry.Value.GetRewardAt(i).quantity;
			}
		}
		
		foreach (KeyValuePair<string, int> entry in manualList) {
			Debug.Log(entry.Key + "  " + entry.Value);
		}
	}
	#endregion
}
