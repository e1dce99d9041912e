/*
 * Turns Escape during play into the same pause that the on-screen pause button triggers.
 */
using UnityEngine;

public class GameState : FSM<BackButtonManager>.FSMState {
	
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter GameState");
	}
		
	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape)){

			GameMode gameMode = owner.getGameMode();
			// Needs a found GameMode in RUNNING, no tutorial showing, and an active PauseButton
			// object, because Unity's bool test on a GameObject is false when Find returns null.
			if(gameMode != null && gameMode.gameState == GameMode.GAME_STATE.RUNNING && !Blackboard.Instance.showTutorial){
				//GAME STATE
				if(owner.getPauseButton())
					GameHud.Instance.PauseAction();
			}
		}
	}
}
