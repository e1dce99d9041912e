using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

// The shop manager builds the shop items for the available upgrades.
public class UpgradesShopManager : MonoBehaviour {
	/** Singleton. */
	private static UpgradesShopManager instance;
	/** Properties related to saving data. */
	private RunbotSaveGame runbotSaveGame;
	public static UpgradesShopManager Instance {
		get {
			return instance;
		}
	}
	
	void Awake () {
		instance = this;
		// Requires Blackboard and its save data to exist before this Awake runs.
		runbotSaveGame = Blackboard.Instance.saveData;
		DontDestroyOnLoad (gameObject);
	}
	
	//Retrieve the list of available upgrades for "_category" from medadata and asigns them the transform position
	public List<GameObject> GetUpgradesOfType(RunbotShopItem _referenceItem, RunbotSaveGame.SHOP_CATEGORIES _shopCategory, string _context)
	{
		List<GameObject> availibleItems = new List<GameObject>();
		List<RobotUpgradesDefinition.RunBotAttribute> upgrades = Blackboard.Instance.saveData.GetUpgradeOfShopCategory(_shopCategory);
		
		foreach(RobotUpgradesDefinition.RunBotAttribute attribute in upgrades)
		{
			//Instantiate the item
			RunbotShopItem item = GameObject.Instantiate(_referenceItem, _referenceItem.transform.position, _referenceItem.transform.rotation)as RunbotShopItem;
			
			//make upgrade his parent property
			item.upgradeType = attribute.upgradeType;
			item.UpdateItem(_context, true);
						
			availibleItems.Add(item.gameObject);
		}
		
		return availibleItems;
	}
	
	public List<GameObject> GetUpgradesOnSale(RunbotShopItem _referenceItem, string _context)
	{
		List<GameObject> availibleItems = new List<GameObject>();
		List<RobotUpgradesDefinition.RunBotAttribute> upgrades = Blackboard.Instance.saveData.GetUpgradesOnSale();
		
		foreach(RobotUpgradesDefinition.RunBotAttribute attribute in upgrades)
		{
			//Instantiate the item
			RunbotShopItem item = GameObject.Instantiate(_referenceItem, _referenceItem.transform.position, _referenceItem.transform.rotation)as RunbotShopItem;
			
			//make upgrade his parent property
			item.upgradeType = attribute.upgradeType;
			item.UpdateItem(_context, true);
						
			availibleItems.Add(item.gameObject);
		}
		
		return availibleItems;
	}
	
	//Retrieve a list of upgrades that are not currently available due to money constraints 
	public List<GameObject> GetNoMoneyAvailibleUpgrades(RunbotShopItem _referenceItem, string _context)
	{
		List<GameObject> availibleItems = new List<GameObject>();
		
		int currentBatteryPacks = Blackboard.Instance.saveData.batteryCells;
		int currentBravoCoins = Blackboard.Instance.saveData.bravoCoins;
		int playerRank = Mathf.FloorToInt(Blackboard.Instance.GetPlayerRank());
		
		foreach(RobotUpgradesDefinition.RunBotAttribute attribute in Blackboard.Instance.robotUpgradesDefinition.attributes)
		{
			RobotUpgradesDefinition.UpgradeLevelDefinition nextLevel = Blackboard.Instance.robotUpgradesDefinition.GetNextAttributeLevelData(attribute.upgradeType);
			
			// Upgrades with no next level (fully upgraded) or above the player's rank are skipped.
			if(nextLevel == null || playerRank < nextLevel.rankRequired)
				continue;
			
			// Uses <, so an exact balance counts here as enough money,
			// matching the >= used by GetAllAvailibleUpgrades.
			if( (nextLevel.costHard != 0 && currentBravoCoins < nextLevel.costHard) || (nextLevel.costSoft != 0 && currentBatteryPacks < nextLevel.costSoft) )
			{
				//Instantiate the item
				RunbotShopItem item = GameObject.Instantiate(_referenceItem, _referenceItem.transform.position, _referenceItem.transform.rotation)as RunbotShopItem;
				item.upgradeType = attribute.upgradeType;
				item.UpdateItem(_context, true);
				availibleItems.Add(item.gameObject);
			}
		}
		
		return availibleItems;
	}
	
	//Retrieve a list of upgrades that are currently available  
	public List<GameObject> GetAllAvailibleUpgrades(RunbotShopItem _referenceItem, string _context)
	{
		List<GameObject> availibleItems = new List<GameObject>();
		
		int currentBatteryPacks = Blackboard.Instance.saveData.batteryCells;
		int currentBravoCoins = Blackboard.Instance.saveData.bravoCoins;
		int playerRank = Mathf.FloorToInt(Blackboard.Instance.GetPlayerRank());
		
		foreach(RobotUpgradesDefinition.RunBotAttribute attribute in Blackboard.Instance.robotUpgradesDefinition.attributes)
		{
			RobotUpgradesDefinition.UpgradeLevelDefinition nextLevel = Blackboard.Instance.robotUpgradesDefinition.GetNextAttributeLevelData(attribute.upgradeType);
			
			if(nextLevel == null || playerRank < nextLevel.rankRequired)
				continue;

			// Either currency alone being enough includes the item, e.g. 50 coins against a hard
			// cost of 50 qualifies.
			if( (nextLevel.costHard != 0 && currentBravoCoins >= nextLevel.costHard) || (nextLevel.costSoft != 0 && currentBatteryPacks >= nextLevel.costSoft) )
			{
				//Instantiate the item
				RunbotShopItem item = GameObject.Instantiate(_referenceItem, _referenceItem.transform.position, _referenceItem.transform.rotation)as RunbotShopItem;
				
				item.upgradeType = attribute.upgradeType;
				item.UpdateItem(_context, true);
				
				// Named after the upgrade type so each clone can be told apart in the hierarchy.
				item.name = attribute.upgradeType.ToString();
				
				availibleItems.Add(item.gameObject);
			}
		}
		
		return availibleItems;
	}
}
