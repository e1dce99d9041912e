/*
 * Fills the end-of-run summary: current distance, the personal best or a new-highscore label, and,
 * when Facebook data is ready, the nearest friend score at or above this run with that friend's
 * photo. It also records whether the run came within 100 of the personal best or of that friend.
 */
using UnityEngine;
using System;

public class ScoresResume : MonoBehaviour {
	
	public BravoText		currentDistance,
							currentDistanceValue,
							toBestRecord,
							toBestRecordValue,
							toFriendScore,
							toFriendScoreValue;
	public exSprite			friendPhoto;
	public FacebookScores	scores;

	public Color toBestRecordColor;
	
	private RunbotPlayer player;
	private bool		paused;
	
	private	FacebookScores.Profile	nearestScore;
	private bool			 		nearFriend;
	private bool					nearRecord;
	

	void OnEnable() {
		nearFriend						= false;
		nearRecord						= false;
		// The friend panel stays hidden until that friend's photo arrives.
		toFriendScore.transform.parent.gameObject.SetActive(false);
		
		float metersToBestRecord		= Blackboard.Instance.saveData.bestRecord - GameMode.Instance.GetDistance();
		if(currentDistanceValue != null)	currentDistanceValue.SetText(GetFloatFormated(GameMode.Instance.GetDistance()));
		// Still short of the best: shows the best value, and flags nearRecord within 100, e.g.
		// best 850 with distance 760 leaves 90.
		if(metersToBestRecord > 0) {
			toBestRecordValue.SetText(GetFloatFormated(Blackboard.Instance.saveData.bestRecord));
			toBestRecordValue.SetColor(toBestRecordColor);
			toBestRecord.gameObject.SetActive			(true);
			toBestRecord.SetColor(toBestRecordColor);
			if(metersToBestRecord <= 100) {
				nearRecord				= true;
			}
		}
		else {
			// An equal or higher distance shows the current distance in yellow under the
			// new-highscore key.
			toBestRecordValue.SetColor(Color.yellow);
			toBestRecord.SetColor(Color.yellow);
			toBestRecordValue.SetText(GetFloatFormated(GameMode.Instance.GetDistance()));
			toBestRecord.SetKey("NEW_HIGHSCORE");
		}
		
		if(BravoFacebookManager.AllInfoReady) {
			scores.RequestScores		(BravoFacebookManager.Instance.facebookAppId,false		,new System.Action(ScoresInfoReady));
		}
	}
	
	private void ScoresInfoReady() {
		// Scores may arrive after the summary was hidden or disabled, in which case they are
		// ignored.
		if(!enabled || !gameObject.activeInHierarchy) return;
		Debug.Log("SCORES READY!");
		FacebookScores.Profile[]	 	scoreProfiles			= scores.GetScoresProfile();
		
		nearestScore												= null;
		
		float	currentDistance										= GameMode.Instance.GetDistance();
		
		foreach(FacebookScores.Profile profile in scoreProfiles) {
			// The player's own score is skipped.
			if(profile.id == BravoFacebookManager.UserId) continue;
			Debug.Log("SCORE: "+profile.name+" "+profile.score);
			// Keeps the lowest score not below the current distance. With friends at 500, 900 and
			// 1200 and a distance of 800, 900 is chosen.
			if(profile.score >= currentDistance) {										// Mejor score que el actual
				if(nearestScore == null  || (nearestScore != null && nearestScore.score > profile.score)) 	{				// Mas cerca que los anteriores
					nearestScore										= profile;
				}
			}
		}
		
		if(nearestScore == null) {
			Debug.Log("NO NEAREST SCORE FOUND");
			
		} else {
			Debug.Log("NEAREST SCORE FOUND: "+nearestScore.name);
			float	nearestDistance					= nearestScore.score-currentDistance;
			// A gap of 100 or less marks the friend as near, e.g. 900 against 820 leaves 80.
			if(nearestDistance <= 100) {												// A menos de 100 metros del record
				nearFriend							= true;
			}
			toFriendScoreValue.SetText(GetFloatFormated(nearestDistance));
			// The photo comes back asynchronously through a shared event, unsubscribed in
			// OnDisable.
			BravoFacebookManager.Instance.PictureReadyEvent				+= PictureHandler;
			BravoFacebookManager.Instance.RequestProfilePicture			(nearestScore.id);
		}
	}
									
	private void PictureHandler(string _userId, Texture2D _picture) {
		// The event can deliver other users' pictures, so only the current nearest friend's is
		// applied.
		if(_picture != null && nearestScore != null && nearestScore.id == _userId) {
			friendPhoto.renderer.material.mainTexture					= _picture;
			toFriendScore.transform.parent.gameObject.SetActive			(true);
		}
	}
	
	void OnDisable() {
		BravoFacebookManager.Instance.PictureReadyEvent					-= PictureHandler;
		// Clearing nearestScore makes late pictures fail the check above.
		nearestScore														= null;
		toFriendScore.transform.parent.gameObject.SetActive				(false);
	}
	
	private string GetFloatFormated(float _float) {
		string		floatString		= _float.ToString(System.Globalization.CultureInfo.InvariantCulture);
		if(floatString.Contains(".")) {
			// Cuts to one decimal digit without rounding: 123.456 becomes 123.4, and values
			// without a decimal point stay as they are.
			floatString				= floatString.Substring(0,(floatString.IndexOf(".")+2));
		}
		return floatString;
	}
	
	public bool IsNearPersonalRecord() {
		return nearRecord;
	}
	
	public bool IsNearFriendRecord() {
		return nearFriend;
	}
	
}
