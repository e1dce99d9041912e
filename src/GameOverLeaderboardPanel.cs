/*
 * Social-sharing panel for the game-over screen. On first open it builds the localized Facebook
 * post text from the run distance, tags the Everyplay recording with score and difficulty, and
 * lays out the Facebook and Everyplay buttons according to which of them apply. The two buttons
 * share a row: when only one applies, it moves to the midpoint of the two positions, and a later
 * Facebook login restores the side-by-side layout. A login also posts the higher of the saved best
 * record and the current distance, then requests the score list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverLeaderboardPanel : GameOverPanel 
{
	public FacebookPost postScores;
	public SpriteBorderButton everyPlayButton;
	public FacebookReward reward;
	public BravoText facebookText;
	public GameObject loginBackground;

	/// <summary>
	/// Local positions captured in Awake before any centering, used to restore the two-button
	/// layout.
	/// </summary>
	private Vector3 originalFacebookPostPosition;
	private Vector3 originalEveryplayPosition;
	
	void OnEnable()
	{
		// Each subscription is removed in OnDisable, so handlers do not pile up when the panel is
		// toggled.
		Prime31.FacebookManager.sessionOpenedEvent += FacebookLoginHandler;
		everyPlayButton.onTouch += EveryPlayShare;
		Everyplay.UploadDidComplete += EveryplayUploadCompleted;

	}

	void OnDisable()
	{
		Prime31.FacebookManager.sessionOpenedEvent -= FacebookLoginHandler;
		everyPlayButton.onTouch -= EveryPlayShare;
		Everyplay.UploadDidComplete -= EveryplayUploadCompleted;
	}

	void Awake()
	{
		originalEveryplayPosition = everyPlayButton.transform.localPosition;
		originalFacebookPostPosition = postScores.transform.localPosition;
	}

	public override void Open(bool _forceRefresh = false)
	{
		// Setup runs once per panel instance; later Open calls from the HUD carousel do nothing.
		if (!opened)
		{
			opened = true;

			this.gameObject.SetActive(true);

			// The distance is cut to one decimal by ParseFloat before it replaces [SCORE] in the
			// localized message.
			postScores.postMessageSetInCode = LocalizationManager.getInstance().GetText("POST_SCORES_MSG", "[SCORE]", ParseFloat(GameMode.Instance.GetDistance()));
			if ((BravoEveryplayManager.Instance != null)&&(BravoEveryplayManager.Instance.enableEveryplay == true))
			{
				// The difficulty tag defaults to Hardcore and becomes Casual only when the flag is
				// false.
				string difficulty = "Hardcore";
				if (Blackboard.Instance.hardcodeDifficultyEnabled == false)
				{
					difficulty = "Casual";
				}
				if (GameMode.Instance != null)
				{
					Dictionary<string,object> parameters = new Dictionary<string, object>();
					parameters.Add("Score",GameMode.Instance.GetDistance().ToString());
					parameters.Add("Difficulty",difficulty);
					Everyplay.SetMetadata(parameters);
				}
				EnableEveryPlay();
			}
			else
			{
				DisableEveryPlay();
			}

			string[] keysToReplace = new string[]{"[QUANTITY]"};
			string[] parsePairs = new string[]{reward.quantity.ToString()}; 	
			// The login prompt shows the reward amount through the [QUANTITY] placeholder.
			facebookText.SetKey("FACEBOOK_LOGING_MESSAGE", keysToReplace, parsePairs);

			// When already logged in, the login backdrop is hidden here; otherwise
			// FacebookLoginHandler hides it after login.
			if (BravoFacebookManager.IsLogged)
				loginBackground.gameObject.SetActive(false);
		}
	}

	private void FacebookLoginHandler()
	{
		// Posts the higher of the stored best and this run. The int cast drops the fraction, so
		// 152.9 is posted as 152.
		float score = Blackboard.Instance.saveData.bestRecord;

		if (score < GameMode.Instance.GetDistance())
		{
			score = GameMode.Instance.GetDistance();
		}

		GameHud.Instance.facebookScores.PostFacebookScores((int)score);
		GameHud.Instance.facebookScores.RequestScores(BravoFacebookManager.Instance.facebookAppId);

		// After login the post button applies, so the row layout is recomputed.
		EnableFacebookPostScores();
		loginBackground.gameObject.SetActive(false);
		loginBackground.gameObject.SetActive(false);
	}

	/// <summary>
	/// Truncates rather than rounds, by keeping one character after the dot: 12.37 gives 12.3, and
	/// 12 stays 12. A string with no '.', as from a culture that uses a comma, is returned whole.
	/// </summary>
	private string ParseFloat(float _float)
	{
		string parsed = _float.ToString();
	    int dot = parsed.IndexOf('.');
	    
	    if (dot != -1)
	    {
	    	parsed = parsed.Substring(0, dot + 2);
	    }

	    return parsed;
	}

	private void EveryPlayShare(InputManager.TouchCollision _collisionInfo)
	{
		if ((BravoEveryplayManager.Instance != null)&&(BravoEveryplayManager.Instance.enableEveryplay == true))
		{
			// Play the last video only!
			Everyplay.PlayLastRecording();
			
			// Both analytics calls record the player's rank along with the view.
			BravoAnalytics.Instance.LogGAEvent("Everyplay:View:Rank",Blackboard.Instance.GetPlayerRank());
			BravoAnalytics.Instance.LogEventWithParameters("ViewEveryplay",new Dictionary<string,string>(){ { "Rank",Blackboard.Instance.GetPlayerRank().ToString() } });
		}
	}

	private void EveryplayUploadCompleted(int _videoID)
	{
		Debug.Log("UPLOAD COMPLETE");
		// Called by Everyplay when an upload finishes; it logs a share event tagged with the
		// player's rank.
		BravoAnalytics.Instance.LogGAEvent("Everyplay:Share:Rank",Blackboard.Instance.GetPlayerRank());
		BravoAnalytics.Instance.LogRelationalEvent("ShareEveryplay",
			new Dictionary<string,string>(){ { "Rank",Blackboard.Instance.GetPlayerRank().ToString() } } );
	}

	/// <summary>
	/// With Everyplay on, both buttons return to their Awake positions, undoing the centering
	/// EnableEveryPlay applied while logged out. Otherwise the post button moves to the midpoint of
	/// the two x values: post at 100 and Everyplay at -100 gives 0.
	/// </summary>
	private void EnableFacebookPostScores()
	{
		if ((BravoEveryplayManager.Instance != null) &&(BravoEveryplayManager.Instance.enableEveryplay == true))
		{
			//CHANGE ALIGN: Everyplay to left, Fb to right
			everyPlayButton.transform.localPosition = originalEveryplayPosition;
			postScores.transform.localPosition = originalFacebookPostPosition;
		}
		else
		{
			//CENTER FBButton
			float newX = (postScores.transform.localPosition.x + everyPlayButton.transform.localPosition.x) / 2;
			postScores.transform.localPosition = new Vector3(newX, postScores.transform.localPosition.y, postScores.transform.localPosition.z);
		}
	}

	private void EnableEveryPlay()
	{
		everyPlayButton.gameObject.SetActive(true);
		if(!BravoFacebookManager.IsLogged)
		{
			// When not logged in, only Everyplay applies, so it moves to the middle of the row.
			float everyPlayPosition = (postScores.transform.localPosition.x + everyPlayButton.transform.localPosition.x) / 2;
			everyPlayButton.transform.localPosition = new Vector3(everyPlayPosition, everyPlayButton.transform.localPosition.y, everyPlayButton.transform.localPosition.z);
		}
	}

	private void DisableEveryPlay()
	{
		everyPlayButton.gameObject.SetActive(false);
		
		if(BravoFacebookManager.IsLogged)
		{
			// With Everyplay hidden and Facebook logged in, the post button is centered the same
			// way.
			float postPosition = (postScores.transform.localPosition.x + everyPlayButton.transform.localPosition.x) / 2;
			postScores.transform.localPosition = new Vector3(postPosition, postScores.transform.localPosition.y, postScores.transform.localPosition.z);
		}
	}

}
