/*
 * Grants coins for a Facebook share dialog or login. Touching buttonOpenDialog subscribes handlers
 * to FacebookManager's static events for the chosen action; success or failure removes them, and
 * success adds quantity of coinType to the bank. A oneTime reward is marked by a PlayerPrefs key
 * named rewardId, and its object is hidden from then on.
 */
using UnityEngine;
using Prime31;

public class FacebookReward : MonoBehaviour {
	public enum ACTION_TO_REWARD {
		LOGIN,
		DIALOG
	};

	public SpriteBorderButton buttonOpenDialog;

	public RunbotSaveGame.COIN_TYPES coinType;
	public int quantity;
	public string rewardId;
	public bool oneTime;

	public BravoText coinsText;

	public ACTION_TO_REWARD rewardType;
	
	void Awake () {
		if(coinsText != null){
			coinsText.SetColor(Color.green);
			// A quantity of 50 shows as +50.
			coinsText.SetText(string.Format ("+{0}", quantity));
		}
	}
	
	void OnEnable(){
		
		// A claimed one-time reward deactivates itself instead of listening to the button.
		if(oneTime && PlayerPrefs.HasKey(rewardId)){
			gameObject.SetActive(false);
		}
		else{
			
			buttonOpenDialog.onTouch += DialogOpenedHandler;
			
		}
	}
	
	void OnDisable(){
		buttonOpenDialog.onTouch -= DialogOpenedHandler;
	}
	
	void DialogOpenedHandler (InputManager.TouchCollision _collisionInfo){
		
		if(rewardType == ACTION_TO_REWARD.DIALOG){
			// Removing before adding keeps repeated taps from stacking duplicate handlers.
			FacebookManager.shareDialogSucceededEvent -= OkHandler;
			FacebookManager.shareDialogFailedEvent -= DialogDidNotCompletedError;
			FacebookManager.shareDialogSucceededEvent += OkHandler;
			FacebookManager.shareDialogFailedEvent += DialogDidNotCompletedError;
		}
		else if(rewardType == ACTION_TO_REWARD.LOGIN){
			FacebookManager.sessionOpenedEvent += LoginOkHandler;
			FacebookManager.loginFailedEvent += DialogDidNotCompletedError;
		}
	}

	/// <summary>
	/// Adapts the parameterless session event to OkHandler, which takes an optional URL.
	/// </summary>
	public void LoginOkHandler(){
		FacebookManager.sessionOpenedEvent -= LoginOkHandler;
		OkHandler ();
	}

	public void OkHandler(string _url = ""){
		
		if(rewardType == ACTION_TO_REWARD.DIALOG){
			FacebookManager.shareDialogSucceededEvent -= OkHandler;
			FacebookManager.shareDialogFailedEvent -= DialogDidNotCompletedError;
		}
		else if(rewardType == ACTION_TO_REWARD.LOGIN){
			FacebookManager.sessionOpenedEvent -= LoginOkHandler;
			FacebookManager.loginFailedEvent -= DialogDidNotCompletedError;
		}
		
		Debug.Log ("[FACEBOOK] Dialog OK, reward: "+coinType + " Quantity: "+quantity);
		
		if(oneTime && !PlayerPrefs.HasKey(rewardId)){
			Blackboard.Instance.saveData.SetBankData(coinType, quantity);
			// Only the key's existence is checked, so the stored value doesn't matter.
			PlayerPrefs.SetString(rewardId, "whatever");
			gameObject.SetActive(false);
		}
		else if(!oneTime){
			Blackboard.Instance.saveData.SetBankData(coinType, quantity);
		}
		
	}
	
	public void DialogDidNotCompleted (){
		
		Debug.Log ("[FACEBOOK] Dialog did not completed");
		if(rewardType == ACTION_TO_REWARD.DIALOG){
			FacebookManager.shareDialogSucceededEvent -= OkHandler;
			FacebookManager.shareDialogFailedEvent -= DialogDidNotCompletedError;
		}
		else if(rewardType == ACTION_TO_REWARD.LOGIN){
			FacebookManager.sessionOpenedEvent -= LoginOkHandler;
			FacebookManager.loginFailedEvent -= DialogDidNotCompletedError;
		}
	}
	
	public void DialogDidNotCompletedError (P31Error _error)
	{
		DialogDidNotCompleted ();
		Debug.LogError ("[FACEBOOK] Error with dialog: "+_error);
	}

}
