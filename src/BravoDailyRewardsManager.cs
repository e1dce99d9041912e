/*
 * Keeps a weekly daily-reward calendar in PlayerPrefs, with one date string per weekday key (1 is
 * Monday, 7 is Sunday) and a collected flag. Awake works out today's number, clears the flag if
 * today's key holds an older date, then rebuilds which weekdays fall in the current week.
 * CollectTodayReward stores today's date under today's key and rebuilds the same list. Subclasses
 * that override Awake or CollectTodayReward call base first.
 */
using UnityEngine;
using System;

public abstract class BravoDailyRewardsManager : MonoBehaviour 
{
	public int currentDay { get; private set; }
	public bool[] daysWithRewardList { get; private set; }
	public int weeklyRewardCounter { get; private set; }

	protected BravoDailyRewardsManager() {}

	public virtual void Awake()
	{
		currentDay = GetCurrentDay();
		daysWithRewardList = new bool[7];

		CheckReward(this.currentDay);
		CheckWeeklyReward();
	}

	private int GetCurrentDay()
	{
		// DayOfWeek puts Sunday at 0, so it is moved to 7 to give a Monday-first range of 1 to 7.
		int _currentDay = (int)System.DateTime.Now.DayOfWeek;
		if (_currentDay == 0)
		{
			_currentDay = 7;
		}
		return _currentDay;
	}
	
	private void CheckReward(int _currenDay)
	{
		string _playerPrefKey = string.Format("DailyRewardDateTime{0}", _currenDay);
		
		if (PlayerPrefs.HasKey(_playerPrefKey))
		{
			DateTime _date = new System.DateTime();
			DateTime.TryParse(PlayerPrefs.GetString(_playerPrefKey), out _date);
	
			// An older date means the key was written in a past week. If parsing fails, _date
			// holds DateTime.MinValue, so the flag is cleared as well.
			if(_date < DateTime.Today)
			{
				PlayerPrefs.SetInt("DailyRewardCollected", 0);
			}
		}
		else 
		{
			PlayerPrefs.SetInt("DailyRewardCollected", 0);
		}
		
	}
	
	public virtual void CollectTodayReward()
	{
		PlayerPrefs.SetInt("DailyRewardCollected", 1);
		PlayerPrefs.SetString(string.Format("DailyRewardDateTime{0}", this.currentDay), DateTime.Today.ToString());

		CheckWeeklyReward();
	}

	public bool CheckIfSameWeek(DateTime _dateTimeA, DateTime _dateTimeB)
	{
		int _dayA = (int)_dateTimeA.DayOfWeek;
		if (_dayA == 0)
		{
			_dayA = 7;
		}

		int _dayB = (int)_dateTimeB.DayOfWeek;
		if (_dayB == 0)
		{
			_dayB = 7;
		}

		// Each date is moved forward to the Sunday that ends its Monday-first week. For example,
		// Wednesday (3) plus 4 days and the following Sunday (7) plus 0 days land on the same
		// date.
		DateTime _firstDayA = _dateTimeA.AddDays(7 - _dayA).Date;
		return _firstDayA.Equals(_dateTimeB.AddDays(7 - _dayB).Date);
	}

	public void CheckWeeklyReward()
	{
		this.weeklyRewardCounter = 0;
		for (int i = 0; i < 7; i++) 
		{
			string _playerPrefKey = string.Format("DailyRewardDateTime{0}", i+1);
			
			if (PlayerPrefs.HasKey(_playerPrefKey))
			{
				DateTime _date = new System.DateTime();
				DateTime.TryParse(PlayerPrefs.GetString(_playerPrefKey), out _date);
				
				if(CheckIfSameWeek(_date, DateTime.Today))
				{
					daysWithRewardList[i] = true;
					weeklyRewardCounter++;
				}
				else
				{
					daysWithRewardList[i] =false;
				}
			}
			else 
			{
				daysWithRewardList[i] =false;
			}
		}
		
		// Seven collected days would give 7, so the count is capped at 6 to stay inside a
		// seven-entry weeklyRewards table.
		if(weeklyRewardCounter < 0)
		{
			weeklyRewardCounter = 0;
		}
		if(weeklyRewardCounter > 6)
		{
			weeklyRewardCounter = 6;
		}
		Debug.Log("Checked weekly reward: " + weeklyRewardCounter);
	}
	
	public bool HasCollectedTodayReward()
	{
		// A missing key makes GetInt return 0, so the first test already covers it.
		if (PlayerPrefs.GetInt("DailyRewardCollected") == 0 || !PlayerPrefs.HasKey("DailyRewardCollected")) 
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
