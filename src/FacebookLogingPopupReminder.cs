/*
 * Shows a reminder to log in to Facebook for a reward, at most once per timeBetweenPopUps minutes,
 * only when no loginReward key is saved and not on the first run. It is checked in Start if the
 * daily reward popup is hidden and again whenever daily rewards close; once shown it slides into
 * place and switches the back button state, and the close or login button logs analytics, restores
 * the main menu state and deactivates it.
 */
using UnityEngine;

public class FacebookLogingPopupReminder : MonoBehaviour {

	public SpriteBorderButton closeButton;
	public BravoText facebookText;
	public FacebookReward reward;
	public RunbotDailyRewards dailyRewards;
	public SpriteBorderButton loginButton;


	public bool enableFacebookPopUp;

	private Vector3 originalPostion;
	public float timeBetweenPopUps = 1f;

	public bool Enabled;
	void Awake () {
		originalPostion = transform.position;
		// Starts 2000 units lower so the tween in EnablePopUp slides it up to its placed position.
		transform.position -= Vector3.up * 2000f; 

		// When the object is deactivated here, Start and the OnEnable subscriptions wait until it
		// is activated.
		gameObject.SetActive (enableFacebookPopUp);

	}

	void Start () {

		if(!dailyRewards.dailyRewardPopUp.activeInHierarchy){
			EnablePopUp();
		}

	}

	void OnEnable(){

		dailyRewards.onClose += EnablePopUp;
		loginButton.onTouch += LoginButtonClick;

	}

	void OnDisable(){

		dailyRewards.onClose -= EnablePopUp;
		loginButton.onTouch -= LoginButtonClick;

	}

	void EnablePopUp(){

		Debug.Log ("LoginReward : " + PlayerPrefs.HasKey("loginReward") + "Time" + (Blackboard.Instance.lastFacebookPopUpTimeShown.AddMinutes(timeBetweenPopUps) <= System.DateTime.UtcNow) + "  FirstTime " + Blackboard.Instance.firstTime);

		// Note the comparison is "last shown plus interval is not later than now", and all three
		// conditions must hold.
		if(Blackboard.Instance.lastFacebookPopUpTimeShown.AddMinutes(timeBetweenPopUps) <= System.DateTime.UtcNow  && !PlayerPrefs.HasKey("loginReward") && !Blackboard.Instance.firstTime){

			BackButtonManager.Instance.ChangeState( BackButtonManager.Instance.facebookPopUpMainMenuState);

			Blackboard.Instance.lastFacebookPopUpTimeShown = System.DateTime.UtcNow;

			gameObject.SetActive(true);

			// Added on each showing and removed again in ClosePopUp.
			closeButton.onTouch += CloseClick;

			string[] variables = {"[QUANTITY]"};
			string[] changes = {reward.quantity.ToString()};
			
			facebookText.SetKey("FACEBOOK_LOGING_MESSAGE", variables, changes);

			// Tweens over 0.3 seconds; false makes the saved position an absolute target rather
			// than an offset.
			Go.to (gameObject.transform, 0.3f,  
			       new TweenConfig().position(
				originalPostion
				, false
				)
			       );

			Enabled = true;
		}

	}
	private void CloseClick (InputManager.TouchCollision _touchCollision) {
		CloseFacebookPopUp ();
	}
	public void CloseFacebookPopUp () 
	{
		BravoAnalytics.Instance.LogGAEvent("Facebook:Reminder:Close");
		BravoAnalytics.Instance.LogEventWithParameters("Facebook popup closed", new System.Collections.Generic.Dictionary<string, string>(){{"Action","Cancel"}}, false);
		ClosePopUp ();
	}
	private void LoginButtonClick (InputManager.TouchCollision _touchCollision){
		BravoAnalytics.Instance.LogGAEvent("Facebook:Reminder:Login");
		BravoAnalytics.Instance.LogEventWithParameters("Facebook popup closed", new System.Collections.Generic.Dictionary<string, string>(){{"Action","Login"}}, false);
		ClosePopUp ();
	}

	void ClosePopUp () {
		BackButtonManager.Instance.ChangeState( BackButtonManager.Instance.mainMenuState);
		Enabled = false;
		gameObject.SetActive(false);
		closeButton.onTouch -= CloseClick;
	}

}
