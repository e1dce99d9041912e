/*
 * One day's tile in the reward calendar. Start finds the RunbotDailyRewards in the scene, sizes
 * the score bar from yesterday's total score and shows that day's reward scaled by the resulting
 * multiplier. ConfigureDailyReward then sets the cross, tick, line colour and collect item by
 * comparing day with currentDay and daysWithRewardList. Day 7 is the weekly tile: it hides the bar
 * and per-day amounts, and on Sunday shows the weekly reward for the current counter.
 */
using UnityEngine;

public class DailyReward : MonoBehaviour {
	public GameObject collectItem;
	/// <summary>
	/// Runs from 1 to 7 to match currentDay and is used as day-1 to index the reward arrays.
	/// </summary>
	public int day;
	public BravoTextMesh quantity;
	public GameObject iconBattery;
	public GameObject iconBravoCoins;

	public MeshButton collectButton;
	public LineRenderer dayRewardLine;
	public Color disabledColor;
	public Color enabledColor;
	public Color failColor;
	public GameObject cross;
	public GameObject tick;

	public BravoTextMesh quantityPowerCores;
	public GameObject interrogation;

	public GameObject particleEffectOnCollect;
	public GameObject rewardMultiplierByMeters;
	public exSpriteBorder runBar;
	public BravoText lastDayRunScore;
	RunbotDailyRewards runbotDailyRewards;
	float barOriginalScale;

	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable stops hidden tiles from reacting
		// to touches.
		collectButton.onTouch += CollectButtonClick;
	
	}

	private void OnDisable()
	{
		collectButton.onTouch -= CollectButtonClick;
	}

	private void CollectButtonClick(InputManager.TouchCollision _collisionInfo)
	{
		// Collect goes through RunbotDailyRewards, which pays the coins and stores the date.
		Collect();
		particleEffectOnCollect.SetActive(true);
	}

	public void Collect()
	{
		runbotDailyRewards.CollectTodayReward();
		ConfigureDailyReward();
		collectItem.SetActive(false);
	}

	void Start()
	{
		runbotDailyRewards = FindObjectOfType(typeof(RunbotDailyRewards)) as RunbotDailyRewards;
		
		if(day != 7) 
		{
			// The full width is captured before SetScoreBarState shrinks the bar. Day 7 has no
			// bar.
			barOriginalScale = runBar.scale.x;
		}

		float _scoreMultiplier = SetScoreBarState();

		if(this.day != 7)
		{
			// A day that pays batteries hides the coin icon; otherwise it shows power cores. For
			// example, 100 batteries with multiplier 2 displays 200.
			if (this.runbotDailyRewards.dailyRewardsDefinition[day-1].batteries != 0)
			{
				this.quantity.SetText(
					this.runbotDailyRewards.dailyRewardsDefinition[day-1].batteries * _scoreMultiplier);
				this.iconBravoCoins.SetActive(false);
			}
			else
			{

				this.quantity.SetText(
					this.runbotDailyRewards.dailyRewardsDefinition[day-1].powerCores * _scoreMultiplier);

				this.iconBattery.SetActive(false);
			}
		} 
		else 
		{
			this.iconBravoCoins.SetActive(false);
			this.iconBattery.SetActive(false);
			this.quantity.gameObject.SetActive(false);
			this.quantityPowerCores.gameObject.SetActive(false);
			
		}
	
		ConfigureDailyReward();

	}

	void ConfigureDailyReward()
	{
		// The branches, in order: a past day that was collected gets a tick; a past day that was
		// missed gets a cross; a future day is greyed; today when collected gets a tick and the
		// multiplier; today when not collected shows the collect item.
		if(runbotDailyRewards.currentDay > this.day && runbotDailyRewards.daysWithRewardList[day-1])
		{
			if(rewardMultiplierByMeters != null)
			{
				rewardMultiplierByMeters.SetActive(false);
			}
			collectItem.SetActive(false);
			ConfigureElements(false, true, this.enabledColor);
		}
		else if(runbotDailyRewards.currentDay > this.day && runbotDailyRewards.daysWithRewardList[day-1] == false)
		{
			if(rewardMultiplierByMeters != null)
			{
				rewardMultiplierByMeters.SetActive(false);
			}
			collectItem.SetActive(false);
			ConfigureElements(true, false, this.failColor);
		}
		else if(runbotDailyRewards.currentDay < this.day)
		{
			if(rewardMultiplierByMeters != null)
			{
				rewardMultiplierByMeters.SetActive(false);
			}
			collectItem.SetActive(false);
			ConfigureElements(false, false, this.disabledColor);
		}
		else if(runbotDailyRewards.currentDay == this.day && runbotDailyRewards.daysWithRewardList[day-1])
		{
			if(rewardMultiplierByMeters != null)
			{
				rewardMultiplierByMeters.SetActive(true);
			}
			collectItem.SetActive(false);
			ConfigureElements(false, true, this.enabledColor);
		}
		else if(runbotDailyRewards.currentDay == this.day && runbotDailyRewards.daysWithRewardList[day-1] == false)
		{
			if(rewardMultiplierByMeters != null)
			{
				rewardMultiplierByMeters.SetActive(true);
			}
			collectItem.SetActive(true);
			ConfigureElements(false, false, this.disabledColor);
		}	


		// The weekly amounts are revealed only on Sunday.
		if(this.runbotDailyRewards.currentDay == 7 && day == 7)
		{
			ActiveDay7Data();
		}
	}

	void ActiveDay7Data()
	{
		// The count is rebuilt first, and it stays between 0 and 6, so it indexes the seven
		// weeklyRewards entries.
		this.runbotDailyRewards.CheckWeeklyReward();
		
		this.iconBravoCoins.SetActive(true);
		this.iconBattery.SetActive(true);
		this.quantity.gameObject.SetActive(true);
		this.quantityPowerCores.gameObject.SetActive(true);
		this.interrogation.SetActive(false);

		
		this.quantity.SetText(this.runbotDailyRewards.weeklyRewards[this.runbotDailyRewards.weeklyRewardCounter].batteries);
		this.quantityPowerCores.SetText(this.runbotDailyRewards.weeklyRewards[this.runbotDailyRewards.weeklyRewardCounter].powerCores);
	}

	float SetScoreBarState()
	{
		if(this.day == 7)
		{
			return 0;
		}

		float _lastDayTotalScore = Blackboard.Instance.saveData.lastDayTotalScore;
		// For example, a score of 2500 against 5000 gives a bar state of 0.5.
		float _barState = Mathf.Clamp01(_lastDayTotalScore / runbotDailyRewards.scoreForMaxRewardMultipier);
		
		Vector2 _scale = runBar.scale;
		_scale.x = Mathf.Lerp(0f, barOriginalScale, _barState);
		
		runBar.scale = _scale;
		
		// Clamp with the value as its own minimum returns the smaller of the score and the target,
		// so a score of 6000 shows "5000/5000".
		lastDayRunScore.SetText(
			string.Format("{0}/{1}",Mathf.Round(Mathf.Clamp(_lastDayTotalScore, _lastDayTotalScore, runbotDailyRewards.scoreForMaxRewardMultipier)),
			              runbotDailyRewards.scoreForMaxRewardMultipier));
		
		// For example, with a multiplier of 3 at max score and a state of 0.5, Lerp gives 2.
		return Mathf.Round(Mathf.Lerp(1f, runbotDailyRewards.rewardMuliplierWhenMaxScore, _barState));;
	}

	/// <summary>
	/// Uses the same formula as SetScoreBarState but leaves the bar alone. RunbotDailyRewards uses
	/// it to scale the coins it pays.
	/// </summary>
	public int getMultiplier()
	{
		float _lastDayTotalScore = Blackboard.Instance.saveData.lastDayTotalScore;
		float _barState = Mathf.Clamp01(_lastDayTotalScore / runbotDailyRewards.scoreForMaxRewardMultipier);
		
		return Mathf.RoundToInt(Mathf.Lerp(1f, runbotDailyRewards.rewardMuliplierWhenMaxScore, _barState));
	}

	void ConfigureElements(bool _enableCross, bool _enableTick, Color _lineColor)
	{
		// The weekly tile has no cross, tick or line.
		if (this.day == 7)
	    {
			return;
		}

		this.cross.SetActive(_enableCross);
		this.tick.SetActive(_enableTick);
		this.dayRewardLine.SetColors(_lineColor,_lineColor);
	}
}
