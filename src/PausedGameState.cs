/*
 * Resumes play from the pause menu on Escape.
 */
using UnityEngine;

public class PausedGameState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter PausedGameState");
	}
		
	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape)){
			
			GameMode gameMode = owner.getGameMode();
			// The check is for RUNNING, the same value GameState tests; only then, and only if a
			// PauseMenu is found, does ContinueAction run.
			if(gameMode != null && gameMode.gameState == GameMode.GAME_STATE.RUNNING){
				//PAUSE MENU FOUND
				if(owner.getPauseMenu() != null){
					owner.getPauseMenu().ContinueAction();
				}
			}
		}		
	}
}
