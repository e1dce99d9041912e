/*
 * Shows queued rank-up upgrades one at a time in a pop-up that reuses one attached shop item.
 * Callers queue upgrades with RegisterRankNewUpgradeAvailible, then Open shows the first. Each
 * close-button touch logs analytics for the upgrade on screen and either shows the next one or,
 * after the last, raises OnClose, hides the window and empties the queue. Two parallel lists hold
 * each queued attribute and the rank that unlocked it, and upgradesShowed counts how many have
 * been shown. A purchase made from the shop item sets a flag that is reported when that upgrade is
 * dismissed.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewRankWindow : MonoBehaviour
{
    public BravoText windowTitle;
    public string windowTitleKey;
    public SpriteBorderButton closeButton;
    public SpriteBorderButton getMoreCoins;
    public BravoText closeButtonText;
    public AudioClip newRankSound;
    public ParticleSystem levelUpParticles;
    RunbotShopItem shopItem;
    /// <summary>
    /// Kept index-aligned with newAvailibleUpgradesLevel: entry i here is an attribute, and entry i
    /// of the other list is the rank that unlocked it.
    /// </summary>
    private List<RobotUpgradesDefinition.RunBotAttribute> newAvailibleUpgrades = new List<RobotUpgradesDefinition.RunBotAttribute>();

    private List<int> newAvailibleUpgradesLevel = new List<int>();

    public delegate void OnCloseHandler();
    public event OnCloseHandler OnClose;

    /// <summary>
    /// Incremented after each upgrade is displayed, so while one is on screen its index is
    /// upgradesShowed - 1.
    /// </summary>
    private int upgradesShowed = 0;

    /// <summary>
    /// Reset to false for each shown upgrade and set by OnPurchaseSuccess, so it reports a purchase
    /// of the current upgrade only.
    /// </summary>
    private bool buyed = false;


    void Awake()
    {
        shopItem = GetComponent<RunbotShopItem>();
    }

    void OnEnable()
    {
        closeButton.onTouch += OnCloseButton;
        shopItem.OnPurchaseSuccess += OnPurchaseSuccess;
        getMoreCoins.onTouch += OnGetMoreCoins;
    }

    void OnDisable()
    {
        closeButton.onTouch -= OnCloseButton;
        shopItem.OnPurchaseSuccess -= OnPurchaseSuccess;
        getMoreCoins.onTouch -= OnGetMoreCoins;
    }

    void OnCloseButton(InputManager.TouchCollision _collisionInfo)
    {
        // With three queued upgrades, the first close sees upgradesShowed 1, logs index 0 and
        // shows index 1; the third close sees 3, logs index 2 and falls to the else branch.
        var index = upgradesShowed - 1;
        var _robotAttribute = newAvailibleUpgrades[index];
        var rud = Blackboard.Instance.robotUpgradesDefinition;
        var upgradeToLevel = rud.GetNextAttributeLevelData(_robotAttribute.upgradeType);

        BravoAnalytics.Instance.LogGAEvent("Rank Window:Buyed:" + buyed.ToString());
        BravoAnalytics.Instance.LogGAEvent("Rank Window:UpgradeType:" + _robotAttribute.upgradeType.ToString());
        BravoAnalytics.Instance.LogGAEvent("Rank Window:Rank", newAvailibleUpgradesLevel[index]);
        // Compares current battery cells with the soft cost of the attribute's next level; the
        // relational event below records the same result as 1 or 0.
        BravoAnalytics.Instance.LogGAEvent("Rank Window:Money Enough:" +
            (Blackboard.Instance.saveData.batteryCells >= upgradeToLevel.costSoft));

        BravoAnalytics.Instance.LogRelationalEvent("NewRankWindow", new Dictionary<string, string>() {
                { "Buyed", buyed.ToString()},
                {"UpgradeType", _robotAttribute.upgradeType.ToString()}
            }, new Dictionary<string, float>()
            {
                {"Rank", newAvailibleUpgradesLevel[index]},
                {"Money", System.Convert.ToInt32(Blackboard.Instance.saveData.batteryCells >= upgradeToLevel.costSoft)},
            });

        if (upgradesShowed < newAvailibleUpgrades.Count)
        {
            ShowRankUpgrade(newAvailibleUpgrades[upgradesShowed]);
        }
		else
		{
		    // OnClose fires before deactivation; the SetActive(false) then runs OnDisable, which
		    // detaches the button and purchase handlers.
		    if (OnClose != null)
                OnClose();
    		
			gameObject.SetActive(false);
            newAvailibleUpgrades.Clear();
            newAvailibleUpgradesLevel.Clear();
            upgradesShowed = 0;
		}
    }
	
	void OnGetMoreCoins(InputManager.TouchCollision _collisionInfo)
	{
		BravoShop.Instance.Open("New Rank Window");
	}	
    public void RegisterRankNewUpgradeAvailible(int _level)
    {
        var rud = Blackboard.Instance.GetComponent<RobotUpgradesDefinition>();
        var newUpgradeData = rud.GetAttributesForLevel(_level);
        if (newUpgradeData.Count > 0)
        {
            newAvailibleUpgrades.AddRange(newUpgradeData);
        }
        
        // One level entry per added attribute keeps both lists the same length; a level with no
        // attributes adds nothing to either.
        for (var i = 0; i < newUpgradeData.Count; ++i)
        {
            newAvailibleUpgradesLevel.Add(_level);
        }
        
    }

    public bool Open()
    {
        // Returns false when nothing is queued or the window is already showing, so a second call
        // cannot restart the sequence partway through.
        if (newAvailibleUpgrades.Count > 0 && !gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
            ShowRankUpgrade(newAvailibleUpgrades[0]);
            return true;
        }

        return false;
    }

    void ShowRankUpgrade(RobotUpgradesDefinition.RunBotAttribute _robotAttribute)
    {
		SoundManager.Instance.Play2DSound(newRankSound);
		
        buyed = false;
        var tweenConfig = new TweenConfig().scale(
                            windowTitle.transform.parent.localScale * 1.15f,
                            false);
        tweenConfig.loopType = LoopType.PingPong;
        tweenConfig.setIterations(2);
        Go.to(windowTitle.transform.parent,
                      0.15f, tweenConfig);
        levelUpParticles.Play();

        // Reads the level before the increment below, so it matches the attribute passed in.
        windowTitle.SetKey(windowTitleKey, new string[]{"[RANK]"}, new string[]{newAvailibleUpgradesLevel[upgradesShowed].ToString()});
        shopItem.upgradeType = _robotAttribute.upgradeType;
        shopItem.gameObject.SetActive(true);
        shopItem.UpdateItem("New Rank PopUp", true);

        upgradesShowed++;
        // The label reads CONTINUE on the last queued upgrade, because the next close ends the
        // sequence.
        if (upgradesShowed == newAvailibleUpgrades.Count)
        {
            closeButtonText.SetKey("CONTINUE");
        }
        else
        {
            closeButtonText.SetKey("NEXT");
        }
    }

    void OnPurchaseSuccess(RunbotSaveGame.ROBOT_UPGRADES _upgradeType)
    {
        GameHud.Instance.rechargeItemPopUp.Initialize(_upgradeType);
        buyed = true;
    }
}
