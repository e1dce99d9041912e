/*
 * Triggers the game-over screen's back action on Escape.
 */
using UnityEngine;

public class GameOverGameState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter GameOverGameState");
	}
	
	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape)){
			
			GameMode gameMode = owner.getGameMode();
			// Acts only when the game is in GAME_OVER and firstTime is false, and then only while
			// the game-over back button is visible in the hierarchy.
			if(gameMode != null && gameMode.gameState == GameMode.GAME_STATE.GAME_OVER && !Blackboard.Instance.firstTime){
				if(GameHud.Instance.gameOver.backButton.gameObject.activeInHierarchy){
					//CALL BACK ACTION	
					GameHud.Instance.gameOver.BackAction();				
				}
			}
		}
	}
}
