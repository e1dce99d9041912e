/*
 * Quits the application on the second Escape release counted while the MainMenu scene shows its
 * menu buttons. Enter resets the count to zero.
 */
using UnityEngine;

public class MainMenuState : FSM<BackButtonManager>.FSMState {
	
	protected int quitCounter;

	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter MainMenuState");
		quitCounter = 0;
	}
		
	public override void Execute(){
		//CUANDO ESTAMOS EN LA PANTALLA PRINCIPAL Y DAMOS QUIT DOS VECES SALIMOS DEL JUEGO
		if(Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "MainMenu" && owner.getMainMenu() != null && !owner.getMainMenu().buttonsHided){
			// Example: the first counted press moves quitCounter from 0 to 1, and the second finds
			// 1 and quits; the count has no time limit.
			if(quitCounter >= 1){
				Application.Quit();
			}else{
				quitCounter++;
			}
		}
	}
}
