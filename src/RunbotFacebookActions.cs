using UnityEngine;
using System.Collections.Generic;

public class RunbotFacebookActions : MonoBehaviour {
	
	/// <summary>
	/// Requires a BravoFacebookManager on the same object.
	/// </summary>
	void Awake()
	{
		GetComponent<BravoFacebookManager>().AllInfoReadyEvent += AllInfoReadyHandler;
	}
	
	void AllInfoReadyHandler()
	{
		GetComponent<BravoFacebookManager>().AllInfoReadyEvent -= AllInfoReadyHandler;
		//GA
		BravoAnalytics.Instance.LogGAEvent("Facebook:Login:Scene:" + Application.loadedLevelName);
		// The rank is sent as a numeric value rather than in the event name.
		BravoAnalytics.Instance.LogGAEvent("Facebook:Login:Rank", Blackboard.Instance.GetPlayerRank()); // It's a number
		BravoAnalytics.Instance.LogGAEvent("Facebook:Login:Purchases Made", Blackboard.Instance.saveData.numberOfPurchases); // It's a number

		//Analytics DashBoard
		BravoAnalytics.Instance.LogRelationalEvent("aaa FB Log-in", new Dictionary<string, string>(){ { "FB Log-in: ", Application.loadedLevelName} }, new Dictionary<string, float>() { {"Player Rank", Blackboard.Instance.GetPlayerRank()}, {"Purchases Made", Blackboard.Instance.saveData.numberOfPurchases} });
		
		//Facebook expects the score, not the scorePkg if it's the first time we post a score
		Prime31.Facebook.instance.postScore((int)Blackboard.Instance.saveData.bestRecord , (bool didSucceed) =>
        {		
			Debug.Log("[FACEBOOK] Score post suceeded? " + didSucceed);
			
			//We have the scores that we will show - reload them to have a return to the FacebookScore scene
			Object go = GameObject.FindObjectOfType(typeof(FacebookScores));
			if(go!= null)
			{
				(go as FacebookScores).RequestScores(BravoFacebookManager.Instance.facebookAppId, true, null);
			}
		});
	}
}
