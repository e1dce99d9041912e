/*
 * Shows the robot's visual upgrade parts according to the saved upgrade levels. Start collects the
 * ten assigned part objects into one array, hides them all, and then calls UpdateParts.
 * UpdateParts reads each visual category from Blackboard.Instance.saveData and switches on the
 * parts whose level is above zero. Shoulders, arms, upper legs and lower legs come in left/right
 * pairs, and each pair is checked only through its left object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigureRobotParts : MonoBehaviour
{
	public GameObject upgradeChest;
	public GameObject upgradeLegUpperLeft;
	public GameObject upgradeLegUpperRight;
	public GameObject upgradeLegLowerLeft;
	public GameObject upgradeLegLowerRight;
	public GameObject upgradeShoulderLeft;
	public GameObject upgradeShoulderRight;
	public GameObject upgradeArmLeft;
	public GameObject upgradeArmRight;
	public GameObject upgradeHead;
	
	private GameObject[] visualUpgrades;

	void Start()
	{
		// The array is built here and not in a field initializer, because C# initializers cannot
		// read the instance fields that the inspector assigns.
		visualUpgrades = new GameObject[]
		{
			upgradeChest,
			upgradeLegUpperLeft,
			upgradeLegUpperRight,
			upgradeLegLowerLeft,
			upgradeLegLowerRight,
			upgradeShoulderLeft,
			upgradeShoulderRight,
			upgradeArmLeft,
			upgradeArmRight,
			upgradeHead
		};
		
		// Hiding everything first means UpdateParts starts with all parts inactive, so on this
		// first call every part whose level is above zero is enabled and returned.
		DisableAllUpgrades();
		UpdateParts();
		
	}
	
	public void DisableAllUpgrades()
	{
		foreach (GameObject upgrade in visualUpgrades)
		{
			upgrade.SetActive(false);
		}
	}

	/// <summary>
	/// Returns only the parts switched on during this call. For example, if only VisualArms has
	/// level 1, the first call returns both arm objects and a repeat call returns an empty list.
	/// </summary>
	public List<GameObject> UpdateParts()
	{
		List<GameObject> upgrades = new List<GameObject>();

		// The activeInHierarchy test skips parts that are already showing, which keeps the
		// returned list limited to new additions.
		if(Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.VisualHead) > 0
		   && !upgradeHead.activeInHierarchy)
		{
			upgrades.Add(upgradeHead);
		}
		
		// The right shoulder is not tested itself; both shoulders are switched together here and
		// in DisableAllUpgrades.
		if(Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.VisualShoulders) > 0 
		   && !upgradeShoulderLeft.activeInHierarchy)
		{
			upgrades.Add(upgradeShoulderLeft);
			upgrades.Add(upgradeShoulderRight);
		}
		
		if(Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.VisualArms)> 0 
		   && !upgradeArmLeft.activeInHierarchy)
		{
			upgrades.Add(upgradeArmLeft);
			upgrades.Add(upgradeArmRight);
		}
		
		if(Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.VisualUpperLegs)> 0 
		   && !upgradeLegUpperLeft.activeInHierarchy)
		{
			upgrades.Add(upgradeLegUpperLeft);
			upgrades.Add(upgradeLegUpperRight);
		}
		
		if(Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.VisualLowerLegs) > 0 
				&& !upgradeLegLowerLeft.activeInHierarchy)
		{
			upgrades.Add(upgradeLegLowerLeft);
			upgrades.Add(upgradeLegLowerRight);
		}
		
		if(Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.VisualChest) > 0 
		   && !upgradeChest.activeInHierarchy)
		{
			upgrades.Add(upgradeChest);
		}

		foreach(GameObject gameObject in upgrades)
		{
			gameObject.SetActive(true);
		}

		return upgrades;
	}
}
