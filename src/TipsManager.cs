/*
 * Records how the player last died and picks a matching tip. SetLastDead sorts the killer object
 * into a DEAD_TYPE. GetTip then draws a random tip whose death type, required upgrade and minimum
 * rank fit, and clears the stored type so that each death informs only one tip.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class TipsManager : MonoBehaviour 
{
    public enum DEAD_TYPE 
	{
		NONE, LOW_ENERGY, COLLISION, ENERGY_COLLISION, DAMAGE, DRONE
	};

	[Serializable]
    public class TipDefinition
    {
        public string name;
        public DEAD_TYPE deadType;
        public RunbotSaveGame.ROBOT_UPGRADES requiredUpgrade;
        public int minimumRankToShow = 1;
        public RunbotSaveGame.ROBOT_UPGRADES linkedToUpgrade = RunbotSaveGame.ROBOT_UPGRADES.None;
    }

    public TipDefinition[] tipDefinitions;

    public static TipsManager Instance { get; protected set; }

    private DEAD_TYPE lastDeadType = DEAD_TYPE.NONE;

    // ------------------------------------------------------
    // Awake
    void Awake()
    {
        // A second TipsManager removes only its own component and keeps the first as Instance.
        if (Instance != null)
            Destroy(this);
        else
            Instance = this;
    }

    // ------------------------------------------------------
    // SetLastDead
    public void SetLastDead(GameObject _killer)
    {
        // When the player itself is the killer, the death counts as running out of energy.
        if (_killer.CompareTag("Player"))
        {
            lastDeadType = DEAD_TYPE.LOW_ENERGY;
        }
        else if (_killer.GetComponent<Obstacle>() != null)
        {
            // Obstacles default to NONE unless they are a mine type (DAMAGE) or destroyWithShield
            // (ENERGY_COLLISION).
            lastDeadType = DEAD_TYPE.NONE;// Default

            if (_killer.GetComponent<Mine>() != null || _killer.GetComponent<AirMine>() != null || _killer.GetComponent<AirMineMovable>() != null)
                lastDeadType = DEAD_TYPE.DAMAGE;
            else if (_killer.GetComponent<Obstacle>().destroyWithShield)
                lastDeadType = DEAD_TYPE.ENERGY_COLLISION;
        }
        else if (_killer.GetComponent<BulletAbstract>())
        {
            // Bullets are told apart by name. A bullet whose name matches neither substring leaves
            // lastDeadType as it was.
            if (_killer.name.Contains("LaserStraightBullet"))
                lastDeadType = DEAD_TYPE.DRONE;
            else if (_killer.name.Contains("LaserTrackBullet"))
                lastDeadType = DEAD_TYPE.DAMAGE;
        }
        else
            lastDeadType = DEAD_TYPE.NONE;

        Debug.Log("LAST DEAD TYPE: " + lastDeadType);
    }

    public TipDefinition GetTip()
    {
	    TipDefinition tipDefinition = GetRandomTip(lastDeadType);
        // Consumed here, so a second call without a new death draws from tips of every type.
        lastDeadType = DEAD_TYPE.NONE;
	    return tipDefinition;
    }

	private TipDefinition GetRandomTip(DEAD_TYPE _deadType)
	{
		List<TipDefinition> compatibleTipDefinitions = new List<TipDefinition>();
        int playerRankModule = (int)Blackboard.Instance.experienceModule.GetRank(Blackboard.Instance.saveData.playerExperience);
		foreach (TipDefinition tipDefinition in tipDefinitions)
		{
            if (tipDefinition.requiredUpgrade != RunbotSaveGame.ROBOT_UPGRADES.None && Blackboard.Instance.saveData.GetUpgradeLevel(tipDefinition.requiredUpgrade) == 0)   // has not purchased upgrade
                continue;
                       				
            // NONE accepts every tip; otherwise only tips for the same death type qualify.
            if (_deadType == TipsManager.DEAD_TYPE.NONE || tipDefinition.deadType == _deadType)
            {
                if (playerRankModule >= tipDefinition.minimumRankToShow)
				    compatibleTipDefinitions.Add(tipDefinition);
			}
		}
		
		if (compatibleTipDefinitions.Count > 0) 
		{
			return compatibleTipDefinitions[UnityEngine.Random.Range(0, compatibleTipDefinitions.Count)];
		}
		
		// Returns null when no tip qualifies, so callers must handle having no tip.
		return null;
	}
}
