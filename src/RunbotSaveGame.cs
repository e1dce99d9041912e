using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using System;

public class RunbotSaveGame {

	public enum ROBOT_UPGRADES{
		//energy tree
		EnergyPowerCore,
		EnergyBateryCells,
		EnergyConversor,
		EnergyCineticGenerator,
		EnergyOverdrive,

		//defense tree
		DefenseShieldGenerator,
		DefenseShieldCapacitor,
		DefenseAutoShield,
		DefenseArmorPlates,
		DefenseReactiveArmor,

		//weapons tree
		WeaponsPowerLaser,
		WeaponsElectronicSights,
		WeaponsAutoTargetMissiles,

		//systems tree
		SystemsJetpack,
		SystemMagneticField,
		SystemNanoMachines,
		SystemAfterBurner,
		SystemRadar,

		//visual tree
		VisualHead,
		VisualChest,
		VisualShoulders,
		VisualArms,
		VisualUpperLegs,
		VisualLowerLegs,

		None
	}

    public enum SHOP_CATEGORIES
    {
        ENERGY,
        OFFENSIVE,
        DEFENSIVE,
        SYSTEMS,
        VISUAL,
        NONE
    }

    public enum COIN_TYPES { Soft, Hard }
    public enum TIME_BONUS_TYPES { XP, Batteries }

    public string date;
    public int version; // save version

    public float soundVolumeOriginal = 1.0f;
    public float musicVolumeOriginal = 0.6f;
    public float soundVolume = 1.0f;
    public float musicVolume = 0.6f;

	public bool migrationDone;

	public bool isPurchased;
    public bool doubleCoinsPurchased;
    public bool doubleXpPurchased;

    /// <summary>
    /// Gets or sets the battery cells, this variable is the currency when playing
    /// </summary>
    /// <value>The battery cells.</value>
    public int batteryCells;
    /// <summary>
    /// Gets or sets the bravo coins. this is the currency used when purchasing texture and kit costumes
    /// </summary>
    /// <value>The bravo coins.</value>
    public int bravoCoins;
    public float bestRecord;
	public float playerExperience;
	public float acelerometerSymbol = 1;
    public float currentMuliplierXP;

	//Equipment

    public bool headEnabled= false;
    public bool chestEnabled= false;
    public bool upperLegsEnabled= false;
    public bool lowerLegsEnabled= false;
    public bool shouldersEnabled= false;
    public bool armsEnabled= false;

	public int timesPlayed;
	public bool goodPlayer;

	public string currentBodySkin;
	public string currentArmorSkin;
	public string currentArmor;
	public bool fiksuGoodPlayerSended;
	public float totalPlayedSeconds;
	public int casualCounter;
	public int hardcoreCounter;
	public int numberOfPurchases;
	public float totalBatteriesPicked;
	public float totalBravocoinsPicked;
	public int batteriesSpent;
	public int bravoCoinsSpent;

	/// <summary>
	/// Gets or sets the level of the upgrade. The pair -> upgrade (UpgradeType), level (int)
	/// </summary>
	/// <value>The level of the upgrade.</value>
	public Dictionary<string, int> robotUpgrades = new Dictionary<string, int>(25);


	/// <summary>
	/// The upgrades that are rechargable. ammo, jetpack time, reactive armor, etc
	/// </summary>
	List<ROBOT_UPGRADES> rechargableUpgrades = new List<ROBOT_UPGRADES>()
	{
		ROBOT_UPGRADES.DefenseReactiveArmor,
		ROBOT_UPGRADES.DefenseAutoShield,
		ROBOT_UPGRADES.WeaponsAutoTargetMissiles,
        ROBOT_UPGRADES.SystemAfterBurner
    };

	/// <summary>
	/// Gets or sets the charges for the upgrade.
	/// </summary>
	/// <value>The charges.</value>
	public Dictionary<string, int> robotCharges = new Dictionary<string, int>(3);

	/// <summary>
	/// Character customization body and armor
	/// </summary>
	public List<string> customization = new List<string>();

	public bool first5Minutes;
	public bool exitted;

	/// <summary>
	/// Prices that are in a on-sale-discount, used only by the shopcategoryitem.
	/// </summary>
	[JsonIgnore] // ignore this value. It is temporal and should not be saved
	public Dictionary<string, float> onSalePrices = new Dictionary<string, float>();

    /// <summary>
    /// Associates the enum ROBOT_UPGRADES with the shop category
    /// </summary>
    Dictionary<string, SHOP_CATEGORIES> shopCatergorieDictionary = new Dictionary<string, SHOP_CATEGORIES>()
    {
        { ((int)ROBOT_UPGRADES.EnergyBateryCells).ToString(),               SHOP_CATEGORIES.ENERGY },
        { ((int)ROBOT_UPGRADES.EnergyCineticGenerator).ToString(),          SHOP_CATEGORIES.ENERGY },
        { ((int)ROBOT_UPGRADES.EnergyConversor).ToString(),                 SHOP_CATEGORIES.ENERGY },
        { ((int)ROBOT_UPGRADES.EnergyPowerCore).ToString(),                 SHOP_CATEGORIES.ENERGY },
        { ((int)ROBOT_UPGRADES.EnergyOverdrive).ToString(),                 SHOP_CATEGORIES.ENERGY },

        { ((int)ROBOT_UPGRADES.DefenseArmorPlates).ToString(),              SHOP_CATEGORIES.DEFENSIVE },
        { ((int)ROBOT_UPGRADES.DefenseAutoShield).ToString(),               SHOP_CATEGORIES.NONE },
        { ((int)ROBOT_UPGRADES.DefenseReactiveArmor).ToString(),            SHOP_CATEGORIES.NONE },
        { ((int)ROBOT_UPGRADES.DefenseShieldCapacitor).ToString(),          SHOP_CATEGORIES.DEFENSIVE },
        { ((int)ROBOT_UPGRADES.DefenseShieldGenerator).ToString(),          SHOP_CATEGORIES.DEFENSIVE },
        { ((int)ROBOT_UPGRADES.WeaponsAutoTargetMissiles).ToString(),       SHOP_CATEGORIES.NONE },

        { ((int)ROBOT_UPGRADES.WeaponsPowerLaser).ToString(),               SHOP_CATEGORIES.SYSTEMS },
        { ((int)ROBOT_UPGRADES.SystemAfterBurner).ToString(),               SHOP_CATEGORIES.NONE },
        { ((int)ROBOT_UPGRADES.SystemMagneticField).ToString(),             SHOP_CATEGORIES.SYSTEMS },
        { ((int)ROBOT_UPGRADES.SystemNanoMachines).ToString(),              SHOP_CATEGORIES.SYSTEMS },
        { ((int)ROBOT_UPGRADES.SystemRadar).ToString(),                     SHOP_CATEGORIES.SYSTEMS },
        { ((int)ROBOT_UPGRADES.SystemsJetpack).ToString(),                  SHOP_CATEGORIES.SYSTEMS },

        { ((int)ROBOT_UPGRADES.VisualArms).ToString(),                      SHOP_CATEGORIES.VISUAL },
        { ((int)ROBOT_UPGRADES.VisualChest).ToString(),                     SHOP_CATEGORIES.VISUAL },
        { ((int)ROBOT_UPGRADES.VisualHead).ToString(),                      SHOP_CATEGORIES.VISUAL },
        { ((int)ROBOT_UPGRADES.VisualLowerLegs).ToString(),                 SHOP_CATEGORIES.VISUAL },
        { ((int)ROBOT_UPGRADES.VisualShoulders).ToString(),                 SHOP_CATEGORIES.VISUAL },
        { ((int)ROBOT_UPGRADES.VisualUpperLegs).ToString(),                 SHOP_CATEGORIES.VISUAL }
    };

    /// <summary>
    /// Keys are the category's int value as a string, so reordering SHOP_CATEGORIES changes which
    /// entry each category reads. NONE and VISUAL are never incremented. NONE has no entry, and
    /// GetPurchasablesUpgradeOfCategory handles it separately.
    /// </summary>
    public Dictionary<string, int> currentPurchasableUpgradesPerCategorie = new Dictionary<string, int>()
	{
        {((int)SHOP_CATEGORIES.ENERGY).ToString(),0},
        {((int)SHOP_CATEGORIES.DEFENSIVE).ToString(),0},
        {((int)SHOP_CATEGORIES.OFFENSIVE).ToString(),0},
        {((int)SHOP_CATEGORIES.SYSTEMS).ToString(),0},
        {((int)SHOP_CATEGORIES.VISUAL).ToString(),0}
    };

    public float lastDayTotalScore;
    public float currentDayTotalScore;
    public int lastYearDayNumber;


    /// <summary>
    /// Used to track the notifications that we are going to show in the menu after
    /// closing the app. Should be removed after we show the notification
    /// </summary>
    public Dictionary<string, string> savedNotifications = new Dictionary<string, string>();

    public string xpBonusDateTimeToFinish;
    public string batteriesBonusDateTimeToFinish;

    public bool IsRechargable(ROBOT_UPGRADES _upgrade)
	{
		return rechargableUpgrades.Contains(_upgrade);
	}

	public void UpdateCharge(ROBOT_UPGRADES _upgrade, int _quantity, bool _relative = false)
	{
		if(!IsRechargable(_upgrade))
		{
			Debug.LogError("Upgrade: " + _upgrade + " is not in the list rechargableUpgrades and can not to be upgrades");
			return;
		}

		// The entry is created at 0 first so that a relative update on a missing key starts from
		// zero instead of throwing.
		if(!robotCharges.ContainsKey(_upgrade.ToString()))
		{
			robotCharges.Add(_upgrade.ToString(), 0);
		}

		// Absolute mode overwrites the charge. Relative mode adds to it, and a negative _quantity
		// consumes charges.
		if(!_relative)
		{
			robotCharges[_upgrade.ToString()] = _quantity;
		}
		else
		{
			robotCharges[_upgrade.ToString()] += _quantity;
		}
	}

	public int GetCharges(ROBOT_UPGRADES _upgrade)
	{
		int charge = 0;
		if(robotCharges.ContainsKey(_upgrade.ToString()))
		{
			charge = robotCharges[_upgrade.ToString()];
		}
		return charge;
	}

	public bool IsChargeAtFull(ROBOT_UPGRADES _upgrade)
	{
		if(!robotCharges.ContainsKey(_upgrade.ToString()))
		{
			return false;
		}
		
		RobotUpgradesDefinition upgradeDefinition = Blackboard.Instance.robotUpgradesDefinition;
		RobotUpgradesDefinition.UpgradeLevelDefinition upgradeLevel = upgradeDefinition.GetAttributeLevelData(_upgrade);

		// Full means the charge exactly equals the improvement value of the upgrade's current
		// level. An upgrade that was never charged is never full.
		if(upgradeLevel.improvement == GetCharges(_upgrade))
		{
			return true;
		}
		return false;
	}
    /// <summary>
    /// Sets the level of the upgrade.
    /// </summary>
    /// <param name="_upgradeToAdd">Upgrade to add.</param>
    /// <param name="_level">Level to set</param>
    public void SetUpgradeLevel(ROBOT_UPGRADES _upgradeToAdd, int _level)
	{
		// must exist, if not create the entry
		if(!robotUpgrades.ContainsKey(_upgradeToAdd.ToString()))
		{
				robotUpgrades.Add(_upgradeToAdd.ToString(), 0);
		}

		// The level is set as given, with no range check against the number of defined levels.
		robotUpgrades[_upgradeToAdd.ToString()] = _level;
	}

	/// <summary>
	/// Increases the level of the upgrade by 1
	/// </summary>
	/// <param name="_upgradeToAdd">Upgrade to add.</param>
	public int IncreaseUpgradeLevel(ROBOT_UPGRADES _upgradeToAdd)
	{
		// must exist, if not create the entry
		if(!robotUpgrades.ContainsKey(_upgradeToAdd.ToString()))
		{
				robotUpgrades.Add(_upgradeToAdd.ToString(), 0);
		}

		robotUpgrades[_upgradeToAdd.ToString()]++;

		string missionName = string.Format("UPGRADE_{0}", _upgradeToAdd.ToString());
		// Both mission counters advance only when an upgrade-specific mission named UPGRADE_<enum
		// name> exists. MAKE_UPGRADE is never advanced alone.
		if(BravoMissionManager.Instance.Get(missionName) != null)
		{
			BravoMissionManager.Instance.IncreaseValue(missionName, 1);
			BravoMissionManager.Instance.IncreaseValue("MAKE_UPGRADE", 1);
		}

		return robotUpgrades[_upgradeToAdd.ToString()];
	}

	/// <summary>
	/// Gets the level of the upgrade.
	/// </summary>
	/// <returns>The upgrade level.</returns>
	/// <param name="_upgrade">Upgrade.</param>
	public int GetUpgradeLevel(ROBOT_UPGRADES _upgrade)
	{
		if(robotUpgrades.ContainsKey(_upgrade.ToString()))
		{
			return robotUpgrades[_upgrade.ToString()];
		}
		return 0;
	}

	public List<RobotUpgradesDefinition.RunBotAttribute> GetUpgradeOfShopCategory(SHOP_CATEGORIES _shopCategory)
    {
        List<RobotUpgradesDefinition.RunBotAttribute> upgrades = new List<RobotUpgradesDefinition.RunBotAttribute>();
        foreach(RobotUpgradesDefinition.RunBotAttribute upgrade in Blackboard.Instance.robotUpgradesDefinition.attributes)
        {
            if(shopCatergorieDictionary.ContainsKey(((int)upgrade.upgradeType).ToString()))
            {
                if(shopCatergorieDictionary[((int)upgrade.upgradeType).ToString()] == _shopCategory)
                {
                    upgrades.Add(upgrade);
                }
            }
        }

        // ascending sorting by the rankrequired so the list is always the same order
        // otherwise if the player has to higher a item's price the arrows will change position randomly
        upgrades.Sort( (RobotUpgradesDefinition.RunBotAttribute x, RobotUpgradesDefinition.RunBotAttribute y) => { return ( x.level[1].rankRequired - y.level[1].rankRequired); });

        return upgrades;
    }

	/// <summary>
	/// Gets the upgrades that are currently on sale
	/// </summary>
	/// <returns>The upgrades on sale.</returns>
	public List<RobotUpgradesDefinition.RunBotAttribute> GetUpgradesOnSale()
	{
        List<RobotUpgradesDefinition.RunBotAttribute> upgrades = new List<RobotUpgradesDefinition.RunBotAttribute>();
        foreach (RobotUpgradesDefinition.RunBotAttribute upgrade in Blackboard.Instance.robotUpgradesDefinition.attributes)
        {
            // Items on sale are matched by attribute name, while GetOnSalePrice looks up the enum
            // name. Both only find the item if the names are equal.
            if (onSalePrices.ContainsKey(upgrade.name))
            {
                upgrades.Add(upgrade);
            }
        }

        // ascending sorting by the rankrequired so the list is always the same order
        // otherwise if the player has to higher a item's price the arrows will change position randomly
        upgrades.Sort((RobotUpgradesDefinition.RunBotAttribute x, RobotUpgradesDefinition.RunBotAttribute y) => { return (x.level[1].rankRequired - y.level[1].rankRequired); });

        return upgrades;
    }

	public bool IsItemOnSale(string _itenName)
	{
		return onSalePrices.ContainsKey(_itenName);
	}

    public int GetOnSalePrice(ROBOT_UPGRADES _upgrade, bool _nextLevel = false)
    {
        RobotUpgradesDefinition.UpgradeLevelDefinition upgradeDefinition = null;

        if (!_nextLevel)
        {
            upgradeDefinition = Blackboard.Instance.robotUpgradesDefinition.GetAttributeLevelData(_upgrade);
        }
        else
        {
            upgradeDefinition = Blackboard.Instance.robotUpgradesDefinition.GetNextAttributeLevelData(_upgrade);
        }
        
        if (!onSalePrices.ContainsKey(_upgrade.ToString()))
        {
            Debug.LogError("[ERROR] You are getting a price for an item: " + _upgrade.ToString() + " that is not on sale. Use IsItemOnSale() before calling this method");
            // int.MaxValue fails any HasMoney check, so a missed IsItemOnSale call cannot make the
            // item affordable.
            return int.MaxValue;
        }

        // onSalePrices holds a multiplier, and the result is truncated. For example, costSoft 1000
        // × 0.75 gives 750, and 999 × 0.5 gives 499.
        return (int)(upgradeDefinition.costSoft * onSalePrices[_upgrade.ToString()]);
    }

	public float GetOnSalePrice(SkinsManager.ElementDefinition _customizationElement)
	{
		if(!onSalePrices.ContainsKey(_customizationElement.name))
		{
			Debug.LogError("[ERROR] You are getting a price for an item: " + _customizationElement.name + " that is not on sale. Use IsItemOnSale() before calling this method");
			return int.MaxValue;
		}
		return (int)(_customizationElement.price * onSalePrices[_customizationElement.name]);
	}

	/// <summary>
	/// Checks if the customization item is in the list of buyed items
	/// </summary>
	/// <returns><c>true</c>, if customization item was bought, <c>false</c> otherwise.</returns>
	/// <param name="_name">Name of the item</param>
	public bool IsCustomizationItemBuyed(string _name)
	{
		// Any name containing "Default" counts as owned without being in the list. A null name
		// throws.
		if(_name.Contains("Default"))
		{
			return true;
		}
		else
		{
			return customization.Contains (_name);
		}
	}

	/// <summary>
	/// Determines if the item is the currently equipped item. 
	/// _itemName is the name of the material not the skinsdefinition
	/// </summary>
	/// <returns><c>true</c> if the specified item is currently equipped; otherwise, <c>false</c>.</returns>
	/// <param name="_itemName">Name of the item.</param>
	/// <param name="_body">If set to <c>true</c> the body skin is checked, otherwise the armor skin.</param>
    /// <param name="_defaultMaterialName">Name of the default material.</param>
	public bool IsItemEquipped(string _itemName, bool _body, string _defaultMaterialName)
	{
        if (_body)
        {
            // The default armor counts as equipped whenever no armor is set, whether the body or
            // the armor slot is being checked.
            if (_itemName == "DefaultArmor" && string.IsNullOrEmpty(currentArmor))
            {
                return true;
            }
            if (_itemName == "DefaultSkin")
            {
                // A null skin is treated as the default material.
                if (currentBodySkin == _defaultMaterialName || currentBodySkin == null)
                {
                    return true;
                }
            }
            return ((currentArmor == _itemName) || (currentBodySkin == _itemName));
        }
        else
        {
            if (_itemName == "DefaultArmor" && string.IsNullOrEmpty(currentArmor))
            {
                return true;
            }
            if (_itemName == "DefaultSkin")
            {
                if (currentArmorSkin == _defaultMaterialName || currentArmorSkin == null)
                {
                    return true;
                }
            }
            return ((currentArmor == _itemName) || (currentArmorSkin == _itemName));
        }
	}

	/// <summary>
	/// Sets the buy skin.
	/// </summary>
	/// <param name="_element">Element.</param>
	public void BuyCustomizationItem(SkinsManager.ElementDefinition _element, COIN_TYPES _coinType, float _price)
	{
        // The price is deducted through SetBankData, which saves, recounts and raises the bank
        // event. The mission counters below advance only when the item was not already in
        // customization.
        Blackboard.Instance.saveData.SetBankData(_coinType, -(int)_price);

        if (!IsCustomizationItemBuyed(_element.name))
        {
            customization.Add(_element.name);

            if (_coinType == COIN_TYPES.Soft)
            {
                BravoMissionManager.Instance.IncreaseValue("SPEND_BETTERIES_ON_SKINS", _price);
            }
            else
            {
                BravoMissionManager.Instance.IncreaseValue("SPEND_POWERCORES_ON_SKINS", _price);
            }

            if( _element.type == SkinsManager.ElementType.ARMOR)
            {
                BravoMissionManager.Instance.IncreaseValue("UNLOCK_MODEL_KIT", 1);
            }
            else
            {
                BravoMissionManager.Instance.IncreaseValue("UNLOCK_MODEL_TEXTURE", 1);
            }
        }
        else
		{
			Debug.LogError("[ERROR] You are buying an item that is already buyed: " + _element.name);
		}
	}

	public bool ThereAreEquippedItems()
	{
		bool items = true;
		return items;
	}

    public delegate void BatteryBankChanged(int _currentBatteryBank, int _quantity);
    public delegate void BravoCoinsBankChanged(int _currentCoinsBank, int _quantity);


    public event BatteryBankChanged onBatteryBankChangedEvent;
    public event BravoCoinsBankChanged onCoinsBankChangedEvent;

    public int SetBankData(COIN_TYPES _coinType, int _quantity)
    {
        // A zero amount returns the balance without recounting, saving or raising an event.
        if(_quantity == 0)
        {
            return _coinType == COIN_TYPES.Soft ? batteryCells : bravoCoins;
        }
        
        int currentCoins = 0;
        if (_coinType == COIN_TYPES.Soft)
		{
			// Negative amounts are withdrawals and are added to the spent totals as positive
			// numbers. For example, -250 adds 250 to batteriesSpent.
			if(_quantity <= 0)
			{
				Blackboard.Instance.saveData.batteriesSpent += Mathf.Abs(_quantity);	
			}
			
            batteryCells += _quantity;

            currentCoins = batteryCells;
        }
        else
        {
			if(_quantity <= 0)
			{
				Blackboard.Instance.saveData.bravoCoinsSpent += Mathf.Abs(_quantity);	
			}
			
            bravoCoins += _quantity;
            
            currentCoins = bravoCoins;
        }

        // The purchasable counts are refreshed before saving and before the event fires. Listeners
        // therefore already see counts that match the new balance.
        NumberOfPurchasableItems();
        Blackboard.Instance.SaveGame();

        if(_coinType == COIN_TYPES.Soft)
        {
             if(onBatteryBankChangedEvent != null)
             {
                 onBatteryBankChangedEvent(batteryCells, _quantity);
             }
         }
        else
        {
            if (onCoinsBankChangedEvent != null)
            {
                onCoinsBankChangedEvent(bravoCoins, _quantity);
            }
        }

        return currentCoins;
    }

	/// <summary>
	/// Calculates the number of items to buy per category and the total sum
	/// that can be purchased with the current amount of coins avaliable by the player
	/// </summary>
	public void NumberOfPurchasableItems()
	{
		// The keys are copied first because a dictionary's values cannot be assigned while it is
		// being enumerated.
		List<string> items = new List<string>(currentPurchasableUpgradesPerCategorie.Keys);
		foreach(string key in items)
		{
			currentPurchasableUpgradesPerCategorie[key] = 0;
		}
        
		int rank = (int)Blackboard.Instance.experienceModule.GetRank(Blackboard.Instance.saveData.playerExperience); 

		foreach(RobotUpgradesDefinition.RunBotAttribute robotAttribute in Blackboard.Instance.robotUpgradesDefinition.attributes)
		{
			if(robotAttribute.ignore)
			{
				continue;
			}

			// The scan starts at the first level above the one owned. It counts at most one level
			// per attribute, because of the break after the increment. For example, with level 2
			// owned it checks 3, 4, … and stops at the first affordable one in a counted category.
			// Levels of NONE or VISUAL attributes never add to a count, so the scan moves on to
			// the next level. The indexer lookups below need every non-ignored attribute type to
			// be in shopCatergorieDictionary, or they throw.
			for(int i = GetUpgradeLevel(robotAttribute.upgradeType) + 1; i < robotAttribute.level.Length; i++)
			{
				if(robotAttribute.level[i].rankRequired <= rank)
				{
					// A level counts only if it can be paid entirely in one currency: a soft cost
					// within batteryCells, or a hard cost within bravoCoins. A cost of 0 never
					// qualifies on its own side.
					if(robotAttribute.level[i].costSoft > 0 && batteryCells >= robotAttribute.level[i].costSoft
						|| robotAttribute.level[i].costHard > 0 && bravoCoins >= robotAttribute.level[i].costHard)
					{
                        if (shopCatergorieDictionary[((int)robotAttribute.upgradeType).ToString()] != SHOP_CATEGORIES.NONE)
                        {
                            if (shopCatergorieDictionary[((int)robotAttribute.upgradeType).ToString()] != SHOP_CATEGORIES.VISUAL)
                            {
                                currentPurchasableUpgradesPerCategorie[((int)shopCatergorieDictionary[((int)robotAttribute.upgradeType).ToString()]).ToString()]++;
                                break;
                            }
                        }
						continue;
					}
				}

				// A level locked by rank still ends the scan here once either of its costs exceeds
				// the matching balance. Higher levels are assumed to cost at least as much.
				if(robotAttribute.level[i].costSoft > batteryCells || robotAttribute.level[i].costHard > bravoCoins)
				{
					break;
				}
			}	
		}	
	}
    /// <summary>
    /// Gets the total number of purchasable upgrades (upgrades and visuals) given a shop category
    /// </summary>
    /// <param name="_upgradeCategory">Upgrade category.</param>
    public int GetPurchasablesUpgradeOfCategory(SHOP_CATEGORIES _upgradeCategory)
    {
        // NONE is used to ask for the sum over all categories rather than for a single category.
        if(_upgradeCategory == SHOP_CATEGORIES.NONE)
        {
            return TotalNumberOfPurchasableUpgrades();
        }
        // Any other category without an entry in currentPurchasableUpgradesPerCategorie, such as
        // VISUAL, throws here.
        return currentPurchasableUpgradesPerCategorie[((int)_upgradeCategory).ToString()];
    }

    /// <summary>
    /// Gets the total number of purchasable robot related upgrades (does not count character sknis or visuals)
    /// </summary>
    /// <returns>The total number of purchasable upgrades.</returns>
    private int TotalNumberOfPurchasableUpgrades()
    {
        int totalnOfPurchasbles = 0;

        foreach (var row in currentPurchasableUpgradesPerCategorie)
        {
            totalnOfPurchasbles += row.Value;
        }
        
        return totalnOfPurchasbles;
    }

	public bool HasMoney(float _quantity, COIN_TYPES _type)
	{
		if(_type == COIN_TYPES.Hard)
		{
			return bravoCoins >= _quantity;
		}
		else
		{
			return batteryCells >= _quantity;
		}
	}

	public static float GetExperienceBasedOnGamePoints(float _points)
	{
		int activeBonus = 1;
		float _customMultiplier = 1;

		if(LoadServerData.Instance != null && LoadServerData.Instance.serverDataSave != null && LoadServerData.Instance.serverDataSave.UseServerDataProperty)
		{
			_customMultiplier = LoadServerData.Instance.serverDataSave.ServerExperienceMuliplierProperty;
		}

		List<TIME_BONUS_TYPES> bonusTypes = Blackboard.Instance.saveData.CheckIfThereIsAnyActiveBonus();
		if(bonusTypes.Count > 0 && bonusTypes.Contains(TIME_BONUS_TYPES.XP))
		{
			activeBonus *= 2;
		}

		if(Blackboard.Instance.saveData.doubleXpPurchased)
		{
			activeBonus *= 2;
		}

		// The two doublings stack. For example, 100 points with both the timed XP bonus and the
		// bought double XP give 400, and a server multiplier of 1.5 makes that 600.
		return _points * activeBonus * _customMultiplier;
	}

    public bool EndGame(int _energyCells, int _bravoCoins, float _meters)
    {
		bool newRecord = false;
        // Run rewards go straight into the balances. Unlike SetBankData, this does not recount
        // purchasables, save or raise the bank events.
        batteryCells += _energyCells;
        bravoCoins += _bravoCoins;

        if (_meters > bestRecord)
        {
            bestRecord = _meters;
			newRecord =  true;
        }
		return newRecord;
    }

	/// <summary>
	/// Adds the specified duration in hours to the current date and saves this new date on the savedata
	/// </summary>
	/// <param name="_timeToExpire">Time to expire.</param>
    public void SetDateTimeBonus(float _timeToExpire, TIME_BONUS_TYPES _type)
    {
        if(_type == TIME_BONUS_TYPES.XP)
        {
            // The date is written with ToString() in the current culture and read back by
            // DateTime.TryParse in CheckIfThereIsAnyActiveBonus, so both sides must use the same
            // culture. The stored time is UTC and is compared against UtcNow.
            xpBonusDateTimeToFinish = DateTime.UtcNow.AddHours(_timeToExpire).ToString();
        }
        else
        {
            batteriesBonusDateTimeToFinish = DateTime.UtcNow.AddHours(_timeToExpire).ToString();
        }

        Blackboard.Instance.SaveGame();
    }

    public List<TIME_BONUS_TYPES> CheckIfThereIsAnyActiveBonus()
    {

		List<TIME_BONUS_TYPES> bonusTypes = new List<TIME_BONUS_TYPES>();
        DateTime expiredDate;

        // A null or unparseable date makes TryParse return false, which counts as no active bonus.
        if (DateTime.TryParse(xpBonusDateTimeToFinish, out expiredDate))
        {
            if (DateTime.UtcNow < expiredDate)
            {
				bonusTypes.Add(TIME_BONUS_TYPES.XP);
            }
        }

        if (DateTime.TryParse(batteriesBonusDateTimeToFinish, out expiredDate))
        {
            if (DateTime.UtcNow < expiredDate)
            {
				bonusTypes.Add(TIME_BONUS_TYPES.Batteries);
            }
        }

        return bonusTypes;
    }
	public string GetPlayerType()
	{
		string playerType = "MiddlePlayer";

		// With no casual runs the ratio is undefined, so any player, even one with zero runs, is
		// reported as hardcore.
		if(casualCounter == 0)
		{
			playerType = "HardcorePlayer"; 
		}
		else
		{
			float average = 0;
			// A ratio strictly between 0.9 and 1.1 stays MiddlePlayer. For example, 10 hardcore
			// runs against 10 casual runs gives 1.0 (middle), 9 against 10 gives 0.9 (casual), and
			// 11 against 10 gives 1.1 (hardcore).
			average = ((float)hardcoreCounter / casualCounter);

			if(average <= 0.9f)
			{
				playerType = "CasualPlayer";
			}
			else if(average >= 1.1f)
			{
				playerType = "HardcorePlayer";
			}
		}

		return playerType;		
	}
}
