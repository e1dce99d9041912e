using UnityEngine;

/// <summary>
/// One mission row in the missions menu. It shows progress or a claimable reward, handles skipping
/// with hard coins, and swaps in a new mission after a claim or skip.
/// </summary>
public class MissionsMenuRow : MonoBehaviour 
{
    public BravoText missionDescriptionText;
	public SpriteBorderButton skipButton;
	public SpriteBorderButton getRewardButton;
	public BravoText rewardQuantityText;
	public BravoText skipQuantityText;
	public GameObject batteryIconReward;
	public GameObject bravoCoinIconReward;

	public ExperienceBar progressBar;

	public delegate void NewMissionAssignedHandler(BravoMission _newMission);
	public event NewMissionAssignedHandler NewMissionAssignedEvent;

    public Color completedColor;
    public Color nonCompletedColor;
    public Color noMoneyColor;
    public Color batteriesRewardColor;
    public Color bravoCoinsRewardColor;
    public exSpriteBorder[] bordersToChangeColor;
    public exSprite[] spritesToChangeColor;

    public ParticleSystem completedParticles;
    public AudioClip completedSound;

	private float barProgress;
    private BravoMission currentMission;
    private int currentMissionIndex;

    private Color originalRewardTextColor;
    private float oldProgress;
    private float targetProgres;
	private bool rewardApplied = false;
    private bool firstTime = true;

	public float BarProgress { 
		get { return barProgress; }
		set
		{
			barProgress = value;
			progressBar.SetPercentage(barProgress);
		}
	}

    private void Awake()
    {
        // The starting colour of the reward text is captured here and later reused for the skip
        // cost when the player can afford it.
        originalRewardTextColor = rewardQuantityText.GetColor();
    }

    private void OnEnable()
    {
        // Every change to the battery or coin bank redraws the row, which keeps the skip cost
        // colour current.
        Blackboard.Instance.saveData.onBatteryBankChangedEvent += new RunbotSaveGame.BatteryBankChanged(BatteriesChanged);
        Blackboard.Instance.saveData.onCoinsBankChangedEvent += new RunbotSaveGame.BravoCoinsBankChanged(BravoCoinsChanged);
    }

	private void OnDisable()
	{
        if(currentMission != null)
            currentMission.MissionUnlockedEvent -= MissionUnlocked;

        // On shutdown the Blackboard may already be gone, so it is checked before unsubscribing.
        if (Blackboard.GetInstance() != null)
        {
            Blackboard.Instance.saveData.onBatteryBankChangedEvent -= BatteriesChanged;
            Blackboard.Instance.saveData.onCoinsBankChangedEvent -= BravoCoinsChanged;
        }

        // ApplyReward is unsubscribed here because MissionCompleted adds it again on every call.
        getRewardButton.onTouch -= ApplyReward;
	}
    
    private void OnExitGame()
    {
        GameMode.Instance.onExitGame -= OnExitGame;
    }

    /// <summary>
    /// _justCompleted is never read. On the first call the bar animates from the progress before
    /// the last game; on later calls it jumps straight to the current state.
    /// </summary>
    public void Initialize(BravoMission _mission,int _index, bool _justCompleted = false)
    {
        if (_mission == null)
        {
            Debug.LogError("You can not initialize a mission row with a null mission");
            return;
        }

        // The event only fires when the mission actually changes, not on a Refresh of the same
        // mission.
        if (_mission != currentMission && NewMissionAssignedEvent != null)
        {
			NewMissionAssignedEvent(_mission);
        }

        currentMission = _mission;
        currentMissionIndex = _index;
        
        if (firstTime)
        {
            firstTime = false;
            oldProgress = currentMission.GetProgressBeforePlaying();
            targetProgres = currentMission.GetProgress();

            if(currentMission.IsCompletedInLastGame())
            {
                MissionInProgress(oldProgress);
                // A mission finished in the last game always animates up to a full bar, whatever
                // GetProgress returns.
                targetProgres = 1f;

                // The short delay lets the row appear before the bar starts to fill.
                Invoke("FirstTimeAnimation", 0.3f);
            }
            else if(!currentMission.IsCompletedInLastGame() && currentMission.IsLocked())
            {
                MissionCompleted();
            }
            else if(!currentMission.IsCompletedInLastGame() && !currentMission.IsLocked())
            {
                MissionInProgress(oldProgress);
                Invoke("FirstTimeAnimation", 0.3f);
            }
        }
        else
        {
            if (currentMission.IsLocked())
            {
                MissionCompleted();
            }
            else
            {
                MissionInProgress(currentMission.GetProgress());
            }
        }
    }

    public void Refresh()
    {
        // Redraws the same mission. After the first call this takes the no-animation path.
        Initialize(currentMission, currentMissionIndex);
    }
    
    private void FirstTimeAnimation()
    {
        BarProgress = oldProgress;
        
        // When there is no change in progress there is no tween, so the completion check and sound
        // are skipped.
        if(oldProgress != targetProgres)
        {
            // "BarProgress" is set by name through the property, so renaming it breaks this tween.
            Go.to(this, 0.5f, new TweenConfig()
                .floatProp("BarProgress",targetProgres,false)
                .onComplete(e=> 
                            {
                                if (currentMission.IsLocked())
                                {
                                    MissionCompleted();
                                    MissionCompletedEffects();
                                }
                            })
                );
        }
    }

    void MissionUnlocked(BravoMission _mission)
    {
        Initialize(currentMission,currentMissionIndex,true);
    }

    private void ApplyReward(InputManager.TouchCollision _collisionInfo)
    {
		// rewardApplied stops a second touch from granting the reward twice while the row is
		// sliding out.
		if(!rewardApplied)
		{
			getRewardButton.onTouch -= ApplyReward;

            rewardApplied = true;
			currentMission.ApplyReward();

            completedParticles.Stop();
            Debug.Log("Stoped particles for " + missionDescriptionText.GetText());

            RunbotSaveGame saveData = Blackboard.Instance.saveData;
            
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Id:" + currentMission.missionUniqueId);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Skip:" + false);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Battery Balance", saveData.batteryCells);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:BravoCoins Balance", saveData.bravoCoins);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Batteries Spent", saveData.batteriesSpent);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:BravoCoins Spent", saveData.bravoCoinsSpent);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Purchases Made", saveData.numberOfPurchases);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Rank", Blackboard.Instance.GetPlayerRank());
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Mission Level", currentMission.GetCurrentDifficulty() - 1);
            GetNewMission();
		}
    }

    private void Skip(InputManager.TouchCollision _collisionInfo)
    {
        //If we have enought money, otherwise send to the shop
        if (Blackboard.Instance.saveData.bravoCoins >= (int)currentMission.GetSkipCost())
        {
            // A negative amount takes the skip cost out of the hard-coin bank.
            Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, -(int)currentMission.GetSkipCost());
            
            RunbotSaveGame saveData = Blackboard.Instance.saveData;

            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Id:" + currentMission.missionUniqueId);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Skip:" + true);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Battery Balance", saveData.batteryCells);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:BravoCoins Balance", saveData.bravoCoins);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Batteries Spent", saveData.batteriesSpent);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:BravoCoins Spent", saveData.bravoCoinsSpent);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Purchases Made", saveData.numberOfPurchases);
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Rank", Blackboard.Instance.GetPlayerRank());
            BravoAnalytics.Instance.LogGAEvent("Mission Reward:Mission Level", currentMission.GetCurrentDifficulty() - 1);

            GetNewMission();
        }
        else
        {
            // The string is the context the shop records for where it was opened.
            BravoShop.Instance.Open("Skip Missions No Money GameOver");
        }
    }

    private void MissionCompleted()
    {
        // Setting a full bar first covers the case where no tween led up to it.
        BarProgress = 1f;

        // Passing the finished level gives the completed text, not the text for the level now in
        // progress.
        missionDescriptionText.SetText(currentMission.GetDescription(LocalizationManager.getInstance().GetText(currentMission.descriptionKey),currentMission.GetCurrentDifficulty() - 1));
        skipButton.gameObject.SetActive(false);
        getRewardButton.gameObject.SetActive(true);

        SetMissionColor(completedColor);

        completedParticles.Play();
        Debug.Log("Activated particles for " + missionDescriptionText.GetText());

        BravoMission.Reward missionReward = currentMission.GetReward();
        RunbotMoneyReward moneyReward = missionReward.type as RunbotMoneyReward;
        
        if(moneyReward == null)
        {
            Debug.LogError("[ERROR] Mission: " + currentMission.name + " does not have a reward of type RunbotMoneyReward assigned");
            // Without a money reward the row shows as complete but ApplyReward is never hooked up,
            // so nothing can be claimed.
            return;
        }

        rewardQuantityText.SetText(missionReward.quantity);

        if (moneyReward.coinType == RunbotSaveGame.COIN_TYPES.Hard)
        {
            batteryIconReward.SetActive(false);
            bravoCoinIconReward.SetActive(true);
			getRewardButton.GetComponent<exSpriteBorder>().color = bravoCoinsRewardColor;
        }
        else
        {
            batteryIconReward.SetActive(true);
            bravoCoinIconReward.SetActive(false);
			getRewardButton.GetComponent<exSpriteBorder>().color = batteriesRewardColor;
        }

		// Each call adds another handler. Only the rewardApplied flag and the unsubscribe in
		// ApplyReward keep this from paying out more than once.
		getRewardButton.onTouch += ApplyReward;
		
		Debug.Log("COMPLETED: " + currentMission.name);
    }
    
    private void MissionCompletedEffects()
    {
        SoundManager.Instance.Play2DSound(completedSound);
    }

    private void MissionInProgress(float _progress)
    {
		BarProgress = _progress;

		missionDescriptionText.SetText(currentMission.GetDescription(LocalizationManager.getInstance().GetText(currentMission.descriptionKey)));
		skipButton.gameObject.SetActive(true);
		getRewardButton.gameObject.SetActive(false);

        SetMissionColor(nonCompletedColor);

        completedParticles.Stop();
        Debug.Log("Stoped particles for mission in progress: " + missionDescriptionText.GetText());

        if (Blackboard.Instance.saveData.bravoCoins >= currentMission.GetSkipCost())
        {
            skipQuantityText.SetColor(originalRewardTextColor);
        }
        else
        {
            skipQuantityText.SetColor(noMoneyColor);
        }
        
        skipQuantityText.SetText(currentMission.GetSkipCost());

        // Register to mission unlocked event
        currentMission.MissionUnlockedEvent -= MissionUnlocked;
        currentMission.MissionUnlockedEvent += MissionUnlocked;

        skipButton.onTouch -= Skip;
        skipButton.onTouch += Skip;

        Debug.Log("PROGRESS: " + currentMission.name);
    }

    private void GetNewMission()
    {
        // The old mission stops raising unlock events on this row before it is replaced.
        if (currentMission != null)
            currentMission.MissionUnlockedEvent -= MissionUnlocked;

		// Rank picks the tier. Advanced is checked first, so it wins when both thresholds are met.
		BravoMission.GLOBAL_DIFFICULTY difficulty = BravoMission.GLOBAL_DIFFICULTY.BASIC;
		
		if(Blackboard.Instance.GetPlayerRank() >= Blackboard.Instance.levelForAdvancedMissions)
		{
			difficulty = BravoMission.GLOBAL_DIFFICULTY.ADVANCED;
		}
		else
		if(Blackboard.Instance.GetPlayerRank() >= Blackboard.Instance.levelForNormalMissions)
		{
			difficulty = BravoMission.GLOBAL_DIFFICULTY.NORMAL;
		}

		// The replacement is picked right away, but it is only shown once the row has slid off
		// screen.
		BravoMission newMission = BravoMissionManager.Instance.GetNewAssignedMission(difficulty,currentMissionIndex);

		Vector3 originalPosition = transform.position;

        // The buttons stay disabled for the whole out-and-back slide, so no second skip or claim
        // can start.
        skipButton.collider.enabled = false;
        getRewardButton.collider.enabled = false;

        // The row slides 1400 units off to the right and back again. Both tweens ignore timeScale,
        // so they still run while the game is paused.
        Go.to(transform, 0.2f, new TweenConfig()
            .position(transform.position + Vector3.right * 1400f, false)
            .setUpdateType(UpdateType.TimeScaleIndependentUpdate)
            .onComplete
            (e =>
                {
                    Initialize(newMission, currentMissionIndex);
					// The flag is cleared only after the new mission is set up, so touches during
					// the slide are still blocked.
					rewardApplied = false;

                    Go.to(transform, 0.2f, new TweenConfig()
                        .position(originalPosition, false)
                        .setUpdateType(UpdateType.TimeScaleIndependentUpdate)
                        .onComplete(e1=>
                                {
                                    skipButton.collider.enabled = true;
                                    getRewardButton.collider.enabled = true;
                                })
                        );
                })
            );
	}

    private void BravoCoinsChanged(int _currentCoinsBank, int _quantity)
    {
        Refresh();
    }

    private void BatteriesChanged(int _currentBatteryBank, int _quantity)
    {
        Refresh();
    }

    /// <summary>
    /// Tints every listed border and sprite with the same state colour.
    /// </summary>
    private void SetMissionColor(Color _newColor)
    {
        foreach (exSpriteBorder border in bordersToChangeColor)
        {
            border.color = _newColor;
        }

        foreach (exSprite sprite in spritesToChangeColor)
        {
            sprite.color = _newColor;
        }
    }
}
