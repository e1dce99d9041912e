/*
 * Closes the reminder pop-up on Escape, only in the MainMenu scene and only while an active
 * FacebookPopUp object exists.
 */
using UnityEngine;

public class FacebookPopUpMainMenuState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter FacebookPopUpMainMenuState");
	}
	
	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "MainMenu" && owner.getFacebookPopUp() != null){
			owner.getFacebookPopUp().CloseFacebookPopUp();
		}
	}
}
