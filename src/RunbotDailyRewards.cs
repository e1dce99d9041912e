/*
 * Runs the daily-reward popup on top of the base PlayerPrefs calendar. It holds the per-day and
 * weekly reward tables, pays coins through Blackboard on collect, and handles the back, collect
 * and info buttons. Awake greys out and disables the back button until a reward is collected, and
 * closes the popup at once (raising onClose) if today's reward was already collected or Blackboard
 * reports a first run. CollectAction goes through today's DailyReward tile, whose Collect calls
 * CollectTodayReward here.
 */
using UnityEngine;
using System;

public class RunbotDailyRewards : BravoDailyRewardsManager
{
	public DailyReward[] dailyRewards;
	public SpriteBorderButton backButton;
	public SpriteBorderButton collectCurrentRewardButton;
	public ParticleSystem collectParticles;
	public TextMesh weeklyRewardCounterText;
	public GameObject dailyRewardPopUp;
	public exSpriteBorder fillBar;
	public Color backButtonDisabledColor;
	public exSpriteBorder currentDayRewardBar;
	public BravoText currentDayText;
	/// <summary>
	/// DailyReward lerps from 1 up to this value as the previous day's score approaches
	/// scoreForMaxRewardMultipier.
	/// </summary>
	public float rewardMuliplierWhenMaxScore = 1f;
	public float scoreForMaxRewardMultipier = 5000f;
	public GameObject dailyRewardBarContainer;
	public SpriteButton dailyRewardBarInfoButton;
	public GameObject dailyRewardContainerMoveHelper;
	public bool enableDailyRewards = true;
	public delegate void RunbotDailyRewardsCloseDelegate();
	public event RunbotDailyRewardsCloseDelegate onClose;

	private float barOriginalWidth;
	private Vector3 dailyRewardBarOriginalPosition;
	private Color originalBackColor;

	/// <summary>
	/// Both tables have seven entries. Day rewards are indexed by currentDay-1 with Monday first;
	/// weekly rewards are indexed by weeklyRewardCounter, from 0 to 6.
	/// </summary>
	public RunbotDailyRewards.Reward[] dailyRewardsDefinition = new RunbotDailyRewards.Reward[7];
	public RunbotDailyRewards.WeeklyReward[] weeklyRewards = new RunbotDailyRewards.WeeklyReward[7];

	public override void Awake()
	{
		base.Awake();

		// The original colour is kept so CollectTodayReward can restore it when it re-enables the
		// back button.
		this.originalBackColor = backButton.GetComponent<exSpriteBorder>().color;
		backButton.GetComponent<exSpriteBorder>().color = this.backButtonDisabledColor;
		backButton.collider.enabled = false;

		this.dailyRewardBarContainer.SetActive(this.enableDailyRewards);
		this.dailyRewardPopUp.gameObject.SetActive(this.enableDailyRewards);

		this.barOriginalWidth = fillBar.width;

		// Only listeners attached before this Awake runs receive this close call.
		if (PlayerPrefs.GetInt("DailyRewardCollected") == 1 || Blackboard.Instance.firstTime) 
		{
			this.dailyRewardPopUp.SetActive(false);
			if(this.onClose != null)
			{
				this.onClose();
			}
		}
		
		this.UpdateWeeklyRewardCounter();
	}

	void Start()
	{
		this.ConfigureCurrentDayRewardBar();
	}

	private void OnEnable()
	{
		// While the popup is shown, only the collect button is visible; collecting swaps it for
		// the back button.
		BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.dailyRewardMainMenuState);
	
		this.backButton.gameObject.SetActive(false);
		this.collectCurrentRewardButton.gameObject.SetActive(true);
		backButton.onTouch += BackButton;
		this.collectCurrentRewardButton.onTouch += CollectButton;
		dailyRewardBarInfoButton.onTouchDown += InfoButton;
	}

	private void OnDisable()
	{
		if (this.backButton != null) 
		{
			this.backButton.gameObject.SetActive(false);
		}
		
		if (this.collectCurrentRewardButton != null) 
		{
			this.collectCurrentRewardButton.gameObject.SetActive(false);
		}
		if(this.collectParticles != null){
			this.collectParticles.gameObject.SetActive(false);
		}
		// These are the handlers added in OnEnable.
		backButton.onTouch -= BackButton;
		this.collectCurrentRewardButton.onTouch -= CollectButton;
		dailyRewardBarInfoButton.onTouchDown -= InfoButton;
	}

	public override void CollectTodayReward()
	{
		base.CollectTodayReward();
		
		// Days 1 to 6 pay that day's table entry times the tile's score multiplier. For example,
		// 100 batteries with a multiplier of 2 passes 200 as soft currency. Sunday pays from the
		// weekly table instead.
		if(this.currentDay != 7)
		{

			Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft,
			                                         this.dailyRewardsDefinition[this.currentDay-1].batteries 
			                                         * this.dailyRewards[this.currentDay-1].getMultiplier());
			
			Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard,
			                                         this.dailyRewardsDefinition[this.currentDay-1].powerCores
			                                         * this.dailyRewards[this.currentDay-1].getMultiplier());

			// base.CollectTodayReward has already rebuilt daysWithRewardList, so this only
			// refreshes the counter text and bar.
			this.UpdateWeeklyRewardCounter();
			
		}
		else
		{
			
			// The counter includes the Sunday just stored and is capped at 6. After a full week it
			// is 7, clamped to 6, which reads weeklyRewards[6].
			Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, 
			                                         this.weeklyRewards[this.weeklyRewardCounter].batteries);
			
			Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, 
			                                         this.weeklyRewards[this.weeklyRewardCounter].powerCores);

			Debug.Log("Collected Weekly Reward for " + this.weeklyRewardCounter + " days. Bat:" + this.weeklyRewards[this.weeklyRewardCounter].batteries +" Cores: "+ this.weeklyRewards[this.weeklyRewardCounter].powerCores);
		}

		// The back button becomes usable only after a collect.
		backButton.GetComponent<exSpriteBorder>().color = this.originalBackColor;
		backButton.collider.enabled = true;

		this.collectCurrentRewardButton.gameObject.SetActive(false);
		this.backButton.gameObject.SetActive(true);

		///Analytics
		string _dayOfWeek = DateTime.Now.ToString("dddd");
	
		BravoAnalytics.Instance.LogGAEvent("Daily Reward:Consecutive days", this.weeklyRewardCounter);
		BravoAnalytics.Instance.LogGAEvent("Daily Reward:Week day:"+_dayOfWeek);

		BravoAnalytics.Instance.LogEventWithParameters("aaa Daily Reward", 
		     new System.Collections.Generic.Dictionary<string, string>(){
				{"Day", _dayOfWeek}
		},false);

	}

	private void UpdateWeeklyRewardCounter()
	{
		// We count manually daysWithRewardList.Length - 1 to avoid the daily reward which is not collected yet
		int total = 0;
		// Index 6 (Sunday) is excluded. For example, with Monday, Tuesday and Thursday collected
		// the text reads "3/6" and the bar is half its original width.
		for (int i = 0; i < this.daysWithRewardList.Length - 1; i++) 
		{
			if(this.daysWithRewardList[i])
			{
				total++;
			}
		}

		this.weeklyRewardCounterText.text = string.Format("{0}/6", total);
		this.fillBar.width = this.barOriginalWidth * (total / 6f);
		// Changing the width alone does not rebuild the sprite mesh.
		this.fillBar.ForceUpdateMesh(this.fillBar.meshFilter.mesh);
	}

	private void ConfigureCurrentDayRewardBar()
	{
		// Stored so InfoButton can tell whether the container is at rest and slide it back.
		this.dailyRewardBarOriginalPosition = this.dailyRewardContainerMoveHelper.transform.position;

		float _currentDayTotalScore = Blackboard.Instance.saveData.currentDayTotalScore;

		float _barState = Mathf.Clamp01(_currentDayTotalScore / this.scoreForMaxRewardMultipier);
		
		Vector2 _scale = this.currentDayRewardBar.scale;
		// The bar's current scale acts as the full width, so this runs once from Start. For
		// example, a score of 1000 against 5000 leaves 0.2 of it.
		_scale.x = Mathf.Lerp(0f, this.currentDayRewardBar.scale.x, _barState);

		this.currentDayRewardBar.scale = _scale;
		
		this.currentDayText.SetText(
			string.Format("{0}/{1}",Mathf.Round(Mathf.Clamp(_currentDayTotalScore, _currentDayTotalScore, this.scoreForMaxRewardMultipier)),
			              this.scoreForMaxRewardMultipier));
	}

	private void BackButton(InputManager.TouchCollision _collisionInfo)
	{
		BackAction();
	}

	private void CollectButton(InputManager.TouchCollision _collisionInfo)
	{
		CollectAction();
	}

	public void BackAction()
	{
		BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.mainMenuState);
		this.dailyRewardPopUp.SetActive(false);
		if(this.onClose != null)
		{
			this.onClose();
		}
	}

	public void CollectAction()
	{
		// Going through the tile also updates its tick and collect item; the tile calls back into
		// CollectTodayReward.
		this.dailyRewards[this.currentDay-1].Collect();
		this.collectParticles.gameObject.SetActive(true);
	}

	void InfoButton(InputManager.TouchCollision _collisionInfo)
	{
		// Within about 0.32 units of the stored start (squared distance below 0.1), the container
		// counts as at rest and tweens up 30 units over 0.3 seconds; otherwise it tweens back.
		if((this.dailyRewardContainerMoveHelper.transform.position - this.dailyRewardBarOriginalPosition).sqrMagnitude < 0.1f)
		{
			Go.to(this.dailyRewardContainerMoveHelper.transform, 0.3f, new TweenConfig().position(this.dailyRewardContainerMoveHelper.transform.position + Vector3.up * 30, false).setEaseType(EaseType.Linear));
		} 
		else 
		{
			Go.to(this.dailyRewardContainerMoveHelper.transform, 0.3f, new TweenConfig().position(this.dailyRewardBarOriginalPosition, false).setEaseType(EaseType.Linear));
		}
	}
		
	/// <summary>
	/// Entries are matched by array index; dayOfWeek is not used for lookup.
	/// </summary>
	[Serializable]
	public class Reward {
		
		public string dayOfWeek;
		public int batteries;
		public int powerCores;
	}

	[Serializable]
	public class WeeklyReward {
		
		public string numberOfDays;
		public int batteries;
		public int powerCores;
	}
}
