/*
 * Calls CloseAction on the shop pop-up on Escape, only in the MainMenu scene and only while an
 * active BravoShopPopUp exists.
 */
using UnityEngine;

public class ShopMainMenuState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter ShopMainMenuState");
	}
	
	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "MainMenu" && owner.getShopMenu() != null){
			owner.getShopMenu().CloseAction();
		}
	}
}
