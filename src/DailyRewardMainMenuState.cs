/*
 * On Escape, either closes or collects in the daily reward screen, depending on which of its two
 * buttons is showing.
 */
using UnityEngine;

public class DailyRewardMainMenuState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter DailyRewardMainMenuState");
	}
	
	public override void Execute(){
		//CLOSE DAILY REWARD MENU
		if(Input.GetKeyUp(KeyCode.Escape)){
			RunbotDailyRewards dailyReward = owner.getDailyReward();
			if(dailyReward != null){
				// Exactly one of the two buttons must be active: back alone closes the screen,
				// collect alone collects, and both or neither leaves the press ignored.
				if(dailyReward.backButton.gameObject.activeInHierarchy && !dailyReward.collectCurrentRewardButton.gameObject.activeInHierarchy){
					dailyReward.BackAction();
				}else if(!dailyReward.backButton.gameObject.activeInHierarchy && dailyReward.collectCurrentRewardButton.gameObject.activeInHierarchy){
					dailyReward.CollectAction();
				}
			}
		}
	}
}
