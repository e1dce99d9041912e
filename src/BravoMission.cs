using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// I decided to code my own mission system in order to create a fast
/// prototype with the required missions.
/// </summary>
public class BravoMission : ScriptableObject {
	#region PUBLIC_MEMBERS
	public enum GLOBAL_DIFFICULTY {
		BASIC = 0,
		NORMAL,
        ADVANCED
	}

    [System.Serializable]
	public class Reward {
		public int quantity;                        // Number gold or trophies or whatever
		public BravoAbstractReward type;            // See class reward types
	}

    public delegate void MissionUnlockedHandler(BravoMission _mission);
    public event MissionUnlockedHandler MissionUnlockedEvent;

	public string 	missionUniqueId; 		    // Unique ID to retrieve the info of the mission (year, month, day , min , sec , msec)
	public string 	titleKey; 				    // Reference to a translation key text i.e: Collect 30 candies on arrol -> t.collectXCandies
	public string 	descriptionKey; 		    // Reference to a translation key text i.e: I am above you! -> t.congratsDescription_iAmAboveYou
    public float[]  targetQuantities;           // How many candies does the player need to collect.
    public Reward[] rewards;                    // See reward class.
    public int[]    skipCost;                   // Cost in case of skip the mission.
    public GLOBAL_DIFFICULTY category;          // Difficulty in general
	public bool    persistent  = true;          // Controls if the progress can be stored or if is temporal for a single play session
	public bool    enabled	   = true;          // Controls if a mission must be shown or not in a menu scene.
	public bool    accumulable;                 // Controls if a mission difficultys are accumulable, adding or not his targetQuantities
	
	/// <summary>
	/// If a mission is an achievements the difficulty of its missions must have the same quantity
	/// of diamonds or trophies and they are always 'persistent'
	/// </summary>
	public bool isAchievement;
	
	/// <summary>
	/// The missions that must be completed before executing this mission.
	/// </summary>
	[SerializeField]
	public List<BravoMission> missionDependencies = new List<BravoMission>();
	#endregion
	
	#region PRIVATE_MEMBERS
	float cachedProgress;
	float currentQuantity;
    string customTextValue;                     // overrides default mission quantity text for drawing UI purposes

	int lockedDifficulty = -1;
	#endregion
	
	#region PUBLIC_METHODS
    /// <summary>
    /// Builds a mission with one reward slot and one skip cost per target quantity, so all three
    /// arrays start the same length; rewards start as null entries. Progress starts from an empty
    /// MissionData, so quantity 0 and locked level -1.
    /// </summary>
    public static BravoMission _Constructor(string _id, string _titleKey, string _descriptionKey, GLOBAL_DIFFICULTY _category, params float[] _targetQuantities) {
        BravoMission instance = BravoMission.CreateInstance<BravoMission>();

        instance.missionUniqueId = _id;
        instance.titleKey = _titleKey;
        instance.descriptionKey = _descriptionKey;
        instance.targetQuantities = _targetQuantities;
        instance.rewards = new Reward[_targetQuantities.Length];
        instance.skipCost = new int[_targetQuantities.Length];
        instance.category = _category;

        instance._Initialize(new BravoMissionsDataModel.MissionData());

        return instance;
    }

    /// <summary>
    /// Keeps the first min(old, new) entries of targets, rewards and skip costs. Extra target and
    /// cost slots are 0, extra reward slots get a new Reward. Example: growing from 2 to 4 keeps
    /// targets[0..1] and adds two zero targets.
    /// </summary>
    public void ResizeArrays(int _size) {
        float[] tqs = new float[targetQuantities.Length];
        targetQuantities.CopyTo(tqs, 0);

        Reward[] rwds = new Reward[rewards.Length];
        rewards.CopyTo(rwds, 0);

        targetQuantities = new float[_size];
        rewards = new Reward[_size];

        for (int i = 0; i < Mathf.Min(tqs.Length, _size); i++) {
            targetQuantities[i] = tqs[i];
        }

        for (int i = 0; i < _size; i++) {
            if (i > (rwds.Length - 1)) {
                rewards[i] = new Reward();
            } else {
                rewards[i] = rwds[i];
            }
        }
        tqs = null;
        rwds = null;

        float[] sc = new float[skipCost.Length];
        skipCost.CopyTo(sc, 0);
        skipCost = new int[_size];

        for (int i = 0; i < Mathf.Min(sc.Length, _size); i++) {
            skipCost[i] = (int)sc[i];
            Debug.Log("current cost:" + skipCost[i]);
        }
        sc = null;
        tqs = null;
        rwds = null;
    }

	public void _Initialize(BravoMissionsDataModel.MissionData _missionData) {
		currentQuantity 	= _missionData.currentValue;
		lockedDifficulty 	= _missionData.lockedLevel;
    }

	/// <summary>
	/// Adds the specified amount to actual quantity of the mission
	/// I.E. set new monsterKilled to new value: T+existing value
	/// </summary>
	/// <param name="_value">Value.</param>
	public bool IncreaseValue(float _value) {
		if (IsCompleted() || !IsEnabled() || IsLocked() || _value <= 0) {
			return false;
		}
		
        SetCurrentQuantity(currentQuantity + _value);

		return true;
	}

	/// <summary>
	/// Instead of IncreaseValue(), method to give arcade values for compatible arcade missions
	/// </summary>
	/// <param name="_quantity">Value.</param>
	public void SetCurrentQuantity(float _quantity) {
		// The difficulty is read before the quantity changes, so the unlock check compares the old
		// level against its own target.
		int previousDifficulty 	= GetCurrentDifficulty();
	    currentQuantity 		= _quantity;

		// Only the saved value is clamped to 0; currentQuantity keeps the negative input.
		if (_quantity < 0) {
			_quantity = 0;
		}

		bool missionUnlocked = false;

		// Unlocking never fires on the last level, so finishing the top level raises no event and
		// locks nothing.
		if (GetCurrentQuantity(previousDifficulty) >= GetTargetQuantity(previousDifficulty) && previousDifficulty != (GetMaxDifficulty() - 1)) 
		{
        
			if (BravoMissionManager.Instance.debugMode) {
				Debug.Log("<color=green>---------Mission unlocked!: " + missionUniqueId +" Quantity: " + currentQuantity + " Next Level: " + GetCurrentDifficulty() + " Max Level: "+ GetMaxDifficulty() +"</color>");
			}

            if (MissionUnlockedEvent != null) {
				MissionUnlockedEvent(this);
			}

			missionUnlocked = true;

            // LockMission calls SetCurrentQuantity again with the target of the level just
            // reached; the nested call sees the next level and does not unlock again unless that
            // target is already met.
            LockMission(previousDifficulty);
            if (IsLocked()) {
                _quantity = currentQuantity;
            }
		}

        // Non-persistent missions are only written to saved data when they unlock a level.
        if (persistent || missionUnlocked) {
            UpdateSavedValue(_quantity);
	    }
    }
						
	/// <summary>
	/// The mission being added will be executed before executing this.
	/// </summary>
	/// <param name="_dependence">Dependence.</param>
	public void AddDependence(BravoMission _dependence)
	{
		if (!missionDependencies.Contains(_dependence))
			missionDependencies.Add(_dependence);
	}

    public void SetCustomTextValue(string _textValue)
    {
        customTextValue = _textValue;
    }

	/// <summary>
	/// Indicate whether or not the mission is completed
	/// </summary>
	/// <returns><c>true</c> if this instance is completed; otherwise, <c>false</c>.</returns>
	public bool IsCompleted() {
		// The allCompleted flag on the manager makes every mission report as completed, even
		// disabled ones.
		return ((GetCurrentQuantity() >= targetQuantities[GetCurrentDifficulty()]
			&& IsEnabled()) || BravoMissionManager.Instance.allCompleted);
	}
	
	/// <summary>
	/// Indicate whether or not the mission is completed in a given level
	/// </summary>
	/// <returns><c>true</c> if this instance is completed; otherwise, <c>false</c>.</returns>
	/// <param name="_difficulty">Difficulty.</param>
	public bool IsCompleted(int _difficulty) {
		_difficulty = ClampDifficulty(_difficulty);
		
		return ((GetCurrentQuantity(_difficulty) >= targetQuantities[_difficulty]
			&& IsEnabled()) || BravoMissionManager.Instance.allCompleted);
	}
	
	/// <summary>
	/// Indicate if mission was a cached mission and was completed in beginning of the game
	/// </summary>
	/// <returns><c>true</c> if this instance is completed; otherwise, <c>false</c>.</returns>
	public bool IsCompletedInLastGame() {
		return BravoMissionManager.Instance.MissionWasCompletedInLastGame(this);
	}

	/// <summary>
	/// Determines whether mission dependencies of this mission are completed or not
	/// </summary>
	/// <returns><c>true</c> if dependencies are completed; otherwise, <c>false</c>.</returns>
    public bool AreDependenciesCompleted(int _level)
	{
		bool areCompleted = true;
		
		foreach (BravoMission mission in missionDependencies)
        {
			if (mission == null)
				continue;
			
			// Dependencies are checked at the given level of each dependency; null entries are
			// skipped.
			if (!mission.IsCompleted(_level))
			{
				areCompleted = false;
				break;
			}
		}
		
		return areCompleted;
	}

    //Returns false if the mission dependencies are not accomplished
    public bool IsEnabled() {

		bool enabled = this.enabled;
		// A mission is enabled only when its flag is set and every dependency has completed its
		// first level.
		enabled &= AreDependenciesCompleted(0);
        return enabled;
    }

    void LockMission(int _difficulty)
    {
        // Achievements, and levels without a reward, are never locked; a lock blocks IncreaseValue
        // until ApplyReward clears it.
        if (!isAchievement && GetRewardAt(_difficulty) != null) {
            lockedDifficulty = _difficulty;
			BravoMissionManager.Instance.SavedData.missions[missionUniqueId].lockedLevel = lockedDifficulty;
			SetCurrentQuantity(accumulable ? GetTargetQuantity(_difficulty) : GetAccumulatedQuantity(_difficulty) + GetTargetQuantity(_difficulty));
        } else {
            lockedDifficulty = -1;
        }
    }

    public bool IsLocked() {
        return (lockedDifficulty != -1);
    }

	#region GETTERS AND SETTERS
	/// <summary>
	/// Returns the overall progress 0-1
	/// </summary>
	/// <returns>The progress.</returns>
	public float GetProgress() {
		// Not clamped to 0..1, unlike the overload that takes a difficulty; a target of 0 divides
		// by zero.
		return GetCurrentQuantity() /targetQuantities[GetCurrentDifficulty()];
	}
	
	/// <summary>
	/// Get progress in a given difficulty level
	/// </summary>
	/// <returns>The progress.</returns>
	/// <param name="_level">Level.</param>
	public float GetProgress(int _difficulty) {
		_difficulty = ClampDifficulty(_difficulty);
		
		return Mathf.Clamp01(GetCurrentQuantity(_difficulty) / targetQuantities[_difficulty]);
	}
	
	public float GetProgressBeforePlaying() {
		return cachedProgress;
	}
	
    public float GetOverallProgress() {
        float p = 0;
		
        for (int i=0; i<GetMaxDifficulty(); i++) {	
            p += GetProgress(i);
        }
		
        // Average of per-level progress. Example: three levels at 1, 0.5 and 0 give 0.5.
        return p / GetMaxDifficulty();
    }

    /// <summary>
    /// Sum of the targets below the given level. Example: targets {10, 20, 30} at level 2 give 30.
    /// </summary>
    public float GetAccumulatedQuantity(int _difficulty) {
        _difficulty = ClampDifficulty(_difficulty);

        float addedQuantity = 0;
        for (int i=0; i<_difficulty; i++) {
            addedQuantity += targetQuantities[i];
        }

        return addedQuantity;
    }
	
	/// <summary>
	/// Returns quantity of the actual mission
	/// </summary>
	/// <returns>The current quantity.</returns>
	public float GetCurrentQuantity() {
		return GetCurrentQuantity(GetCurrentDifficulty());
	}

    /// <summary>
    /// Non-accumulable missions measure progress per level: the running total minus the targets of
    /// lower levels. Example: total 25 with targets {10, 20} gives 15 at level 1.
    /// </summary>
    float GetCurrentQuantity(int _difficulty) {
        float q = 0;
        if (accumulable) {
            q = currentQuantity;
        } else {
            float accumulatedQuantity = GetAccumulatedQuantity(_difficulty);
            q = currentQuantity - accumulatedQuantity;
        }
        return q;
    }

	public float GetAccumulatedQuantity() {
		return currentQuantity;
	}
	
	/// <summary>
	/// Gets the target quantity
	/// </summary>
	/// <returns>The target quantity.</returns>
	public float GetTargetQuantity() {
		return targetQuantities[GetCurrentDifficulty()];
	}
	
	/// <summary>
	/// Gets the target quantity for given difficulty
	/// </summary>
	/// <returns>The target quantity.</returns>
	/// <param name="_level">Level.</param>
	public float GetTargetQuantity(int _difficulty) {
		_difficulty = ClampDifficulty(_difficulty);
		return targetQuantities[_difficulty];
	}

	/// <summary>
	/// Returns reward info corresponding to the current difficulty of the mission
	/// </summary>
	/// <returns>The reward.</returns>
	public Reward GetReward() {		
		int currentDifficulty = GetCurrentDifficulty();
		
		// Rewards belong to the level just finished, so the index steps back one, except at
		// difficulty 0, where an error is logged and reward 0 is returned.
		if (currentDifficulty == 0) {
			Debug.LogError ("[ERROR] You can not obtain reward for an mission that is in difficulty = 0. At least must be 1 for the mission: " + missionUniqueId);
		}else if(currentDifficulty != GetMaxDifficulty()){
			currentDifficulty--;
		}

        return GetRewardAt(currentDifficulty);
	}
	
	/// <summary>
	/// Gets the reward for a given difficulty level.
	/// </summary>
	/// <returns>The reward at.</returns>
	/// <param name="_index">Index.</param>
	public Reward GetRewardAt(int _index) {
		// The clamp allows index GetMaxDifficulty(), one past the last array slot.
		_index = Mathf.Clamp(_index, 0, GetMaxDifficulty());
		
		return rewards[_index];
	}
    
	public void ApplyReward() {
		// Gives the reward of the locked level and then unlocks; with no lock the index -1 is
		// clamped to 0.
		GetRewardAt(lockedDifficulty).type.GiveReward(this);
		lockedDifficulty =-1;
		BravoMissionManager.Instance.SavedData.missions[missionUniqueId].lockedLevel = lockedDifficulty;
	}

    /// <summary>
    /// Gets the coast of skiping the mission for a current difficulty
    /// </summary>
    /// <returns>The skip coast</returns>
    public float GetSkipCost() {
        int currentDifficulty = GetCurrentDifficulty();
        return GetSkipCostAt(currentDifficulty);
	}

    /// <summary>
    /// Gets the skip cost for a given difficulty level.
    /// </summary>
    /// <returns>The skip cost</returns>
    /// <param name="_index">difficulty</param>
    public float GetSkipCostAt(int _index)
    {
		_index = Mathf.Clamp(_index, 0, GetMaxDifficulty());
		
		return skipCost[_index];
    }

	/// <summary>
	/// Gets the max difficulty
	/// </summary>
	/// <returns>The max difficulty.</returns>
	public int GetMaxDifficulty() {
		return targetQuantities.Length;
	}
		
	/// <summary>
	/// Returns the first level whose target is not yet met, capped at the last level, so a finished
	/// mission stays on its last level.
	/// </summary>
	public int GetCurrentDifficulty() {
        int difficulty = 0;
        for ( ; difficulty < GetMaxDifficulty(); difficulty++) {
            
            if (!accumulable) {
                if (currentQuantity - GetAccumulatedQuantity(difficulty) < targetQuantities[difficulty]) {
                    break;
                }
            } else {
                if (currentQuantity < targetQuantities[difficulty]) {
                    break;
                }
            }
        }
        
        difficulty = Mathf.Clamp(difficulty, 0, GetMaxDifficulty() - 1);
        
        return difficulty;
	}
	
	/// <summary>
	/// Auxiliar method that clamps difficulty to max difficulty - 1
	/// </summary>
	/// <returns>The difficulty.</returns>
	/// <param name="_difficulty">Difficulty.</param>
	int ClampDifficulty(int _difficulty) {
		return Mathf.Clamp(_difficulty, 0, GetMaxDifficulty() - 1);
	}

    /// <summary>
    /// Formats a localised mission description, replacing the {n} tags with target quantities.
    /// </summary>
    /// <returns>The description.</returns>
    /// <param name="_localisedDescription">Localised description.</param>
    public string GetDescription(string _localisedDescription) {
		return GetDescription(_localisedDescription, GetCurrentDifficulty());
    }

    /// <summary>
    /// Formats a localised mission description, replacing the {n} tags with target quantities
    /// in an given difficulty.
    /// </summary>
    /// <returns>The description.</returns>
    /// <param name="_localisedDescription">Localised description.</param>
    /// <param name="_difficulty">Level of the target quantity for the description.</param>
    public string GetDescription(string _localisedDescription, int _difficulty) {
		_difficulty = ClampDifficulty(_difficulty);
    	float q = GetTargetQuantity(_difficulty);
    	
        // we need an if because mission config uses -1 as identifier for no accumulable missions if a local description is not empty it crashes
    	if (q <= 0) {
    		q = 0;
    	}
    	
    	string quantity = q.ToString();
    	
        // A custom text, when set, replaces the number in the description.
        if (!string.IsNullOrEmpty(customTextValue)) {
            quantity = customTextValue;
        }
		
		if (_localisedDescription.Contains(BravoMissionManager.Instance.quantityLocalizationTag)) {
			_localisedDescription = _localisedDescription.Replace(BravoMissionManager.Instance.quantityLocalizationTag, quantity);
		}

        return _localisedDescription;
    }

    /// <summary>
    /// String representation nice to debug purposes.
    /// </summary>
    public override string ToString() {
		return string.Format ("[BravoMission] " + missionUniqueId + " Title: " + titleKey + " Desc: " + descriptionKey + " Difficulty: " + GetCurrentDifficulty() + " Target: " + GetTargetQuantity() + " " + (GetProgress()*100) + "%", new object[]{});
    }
	
	/// <summary>
	/// Returns the progress and formats it
	/// </summary>
	/// <returns>The formatted progress.</returns>
    public string GetFormattedProgress(int _level=0) {
        return string.Format("{0}%", GetProgress(_level)*100);
    }
	
	/// <summary>
	/// Caches the progress
	/// </summary>
	public void CacheValuesBeforePlaying() {
		// Stores current progress so the UI can compare before and after a game.
		cachedProgress  	= GetProgress();
	}

	/// <summary>
	/// Update value in SavedData
	/// </summary>
	/// <param name="_newValue">New quantity to storage</param>
	public void UpdateSavedValue(float _newValue) {
		BravoMissionsDataModel savedData = BravoMissionManager.Instance.SavedData;
		
		// Without saved data nothing is stored.
		if(savedData == null) return;
		
		if(!savedData.missions.ContainsKey(missionUniqueId)) {				
			savedData.missions.Add(missionUniqueId, new BravoMissionsDataModel.MissionData());
		}
			
		savedData.missions[missionUniqueId].currentValue = _newValue;
	}
	#endregion
}
#endregion
