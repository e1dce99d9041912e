/*
 * Sends Escape to the main menu's BackToMainMenu, only while the MainMenu scene is loaded and its
 * menu object is found.
 */
using UnityEngine;

public class OptionsMainMenuState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}

	public override void Enter(){
		Debug.Log("Enter OptionsMainMenuState");
	}
	
	public override void Execute(){

		if(Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "MainMenu" && owner.getMainMenu() != null){
			owner.getMainMenu().BackToMainMenu();
		}
	}
}
