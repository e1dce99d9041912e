/*
 * Holds the upgrade table for robot attributes, where each attribute has an array of levels with
 * costs, rank needs and improvement values. Lookups find the attribute entry by its upgrade type
 * and index its level array with the level from the save data; the next-level lookup adds one to
 * that level. CanBuyUpgrade builds on the next level to report the rank needed, the price, the
 * coin type and whether the player can pay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RobotUpgradesDefinition : MonoBehaviour
{
	[Serializable]
	public class RunBotAttribute
	{
		/// <summary>
		/// Entries with ignore set are skipped by GetAttributesForLevel.
		/// </summary>
		public string name;

		public string iconName;

		public RunbotSaveGame.ROBOT_UPGRADES upgradeType;

		/// <summary>
		/// Indexed directly by upgrade level, so entry 0 is level 0.
		/// </summary>
		public UpgradeLevelDefinition[] level;

		public bool ignore;
	}

	[Serializable]
	public class UpgradeLevelDefinition
	{
		public int costHard;

		public int costSoft;

		public float improvement;

		public string valueDescription;

		public int rankRequired;

		public bool equipable;
	}

	public class PurchaseUpgradeCheckInfo
	{
		/// <summary>
		/// Holds the rank still needed, or -1 when the player's rank already meets it.
		/// </summary>
		public int rankRequiered;

		public int cost;

		public RunbotSaveGame.COIN_TYPES coinType;

		public bool hasMoney;
	}

	public RunBotAttribute[] attributes;

	public UpgradeLevelDefinition GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES _attribute)
	{
		int upgradeLevel = Blackboard.Instance.saveData.GetUpgradeLevel(_attribute);
		Debug.Log("Level for: " + _attribute.ToString() + " " + upgradeLevel);
		return GetAttributeInfo(_attribute, upgradeLevel);
	}

	public UpgradeLevelDefinition GetNextAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES _attribute)
	{
		int upgradeLevel = Blackboard.Instance.saveData.GetUpgradeLevel(_attribute);
		upgradeLevel++;
		// A saved level of -1 becomes 0 after the increment and is then raised to 1.
		if (upgradeLevel == 0)
		{
			upgradeLevel = 1;
		}
		return GetAttributeInfo(_attribute, upgradeLevel);
	}

	public UpgradeLevelDefinition GetAttributeInfo(RunbotSaveGame.ROBOT_UPGRADES _attribute, int _level)
	{
		int attributeIndex = SearchAttribute(_attribute);
		int levelIndex = _level;
		// Only the array index is moved from -1 to 0; the bounds check below still uses the
		// original _level.
		if (levelIndex == -1)
		{
			levelIndex = 0;
		}
		if (_level >= attributes[attributeIndex].level.Length)
		{
			Debug.LogWarning("WARNING: Level can not to be major than max level: " + _level + " >= " + attributes[attributeIndex].level.Length);
			return null;
		}
		return attributes[attributeIndex].level[levelIndex];
	}

	public RunBotAttribute GetUpgradeAttribute(RunbotSaveGame.ROBOT_UPGRADES _attribute)
	{
		int attributeIndex = SearchAttribute(_attribute);
		return attributes[attributeIndex];
	}

	/// <summary>
	/// Linear search that returns the index of the first entry with a matching upgradeType, or
	/// attributes.Length when no entry matches.
	/// </summary>
	private int SearchAttribute(RunbotSaveGame.ROBOT_UPGRADES _attribute)
	{
		int index = 0;
		for (index = 0; index < attributes.Length && _attribute != attributes[index].upgradeType; index++)
		{
		}
		return index;
	}

	/// <summary>
	/// Returns each non-ignored attribute at most once if any of its levels requires exactly this
	/// rank.
	/// </summary>
	public List<RunBotAttribute> GetAttributesForLevel(int _level)
	{
		List<RunBotAttribute> list = new List<RunBotAttribute>();
		foreach (RunBotAttribute runBotAttribute in attributes)
		{
			if (runBotAttribute.ignore)
			{
				continue;
			}
			foreach (UpgradeLevelDefinition upgradeLevelDefinition in runBotAttribute.level)
			{
				if (upgradeLevelDefinition.rankRequired == _level)
				{
					list.Add(runBotAttribute);
					break;
				}
			}
		}
		return list;
	}

	public PurchaseUpgradeCheckInfo CanBuyUpgrade(RunbotSaveGame.ROBOT_UPGRADES _attribute)
	{
		if (_attribute == RunbotSaveGame.ROBOT_UPGRADES.None)
		{
			return null;
		}
		UpgradeLevelDefinition nextAttributeLevelData = GetNextAttributeLevelData(_attribute);
		PurchaseUpgradeCheckInfo purchaseUpgradeCheckInfo = new PurchaseUpgradeCheckInfo();
		if (nextAttributeLevelData.rankRequired > (int)global::Blackboard.Instance.GetComponent<ExperienceModule>().GetRank(global::Blackboard.Instance.saveData.playerExperience))
		{
			purchaseUpgradeCheckInfo.rankRequiered = nextAttributeLevelData.rankRequired;
		}
		else
		{
			purchaseUpgradeCheckInfo.rankRequiered = -1;
		}
		// A hard cost above zero takes precedence and is checked against bravoCoins; otherwise the
		// soft cost is checked against batteryCells. Money equal to the cost counts as enough.
		if (nextAttributeLevelData.costHard > 0)
		{
			purchaseUpgradeCheckInfo.cost = nextAttributeLevelData.costHard;
			purchaseUpgradeCheckInfo.coinType = RunbotSaveGame.COIN_TYPES.Hard;
			if (nextAttributeLevelData.costHard > global::Blackboard.Instance.saveData.bravoCoins)
			{
				purchaseUpgradeCheckInfo.hasMoney = false;
			}
			else
			{
				purchaseUpgradeCheckInfo.hasMoney = true;
			}
		}
		else
		{
			purchaseUpgradeCheckInfo.cost = nextAttributeLevelData.costSoft;
			purchaseUpgradeCheckInfo.coinType = RunbotSaveGame.COIN_TYPES.Soft;
			if (nextAttributeLevelData.costSoft > global::Blackboard.Instance.saveData.batteryCells)
			{
				purchaseUpgradeCheckInfo.hasMoney = false;
			}
			else
			{
				purchaseUpgradeCheckInfo.hasMoney = true;
			}
		}
		return purchaseUpgradeCheckInfo;
	}
}
