/*
 * Calls BackToMain on the upgrades menu on Escape, only in the MainMenu scene and only while
 * UpgradesParent is active.
 */
using UnityEngine;

public class UpgradesMainMenuState : FSM<BackButtonManager>.FSMState {

	public override void Init(){
		owner = BackButtonManager.Instance;
	}

	public override void Enter(){
		Debug.Log("Enter UpgradesMainMenuState");
	}

	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "MainMenu" && owner.getUpgradesMenu() != null){
			owner.getUpgradesMenu().BackToMain();
		}
	}
}
