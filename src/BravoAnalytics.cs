/*
 * Keeps one analytics component alive across scene loads and hands it out through a lazily created
 * static instance that other code calls to record events. Design events go to GameAnalytics only
 * while useGameAnalytics is set, either as an id alone or with a float value. StartSession runs
 * its body at most once per instance, and BoolToFloat turns flags into values for those events.
 */
using UnityEngine;
using System.Collections.Generic;

public class BravoAnalytics : MonoBehaviour
{
	/*DEBUGGING FIELD*/
	public bool debug;
	public bool useGameAnalytics = true;
	public bool usingFlurry = true;

	public string flurryAppleApiKey;
	public string flurryAndroidApiKey;

	private bool sesionStarted;


	private static BravoAnalytics instance;
	public static BravoAnalytics Instance
	{
		get
		{
			if (instance == null)
			{
				// Instantiating the prefab runs its Awake, which already assigns instance, so this
				// assignment sets it to the same component.
				instance = (Instantiate(Resources.Load("BravoAnalytics")) as GameObject).GetComponent<BravoAnalytics>();
				DontDestroyOnLoad(instance.gameObject);
			}

			if (instance == null)
				Debug.LogError("You must create a Prefab with BravoAnalyitics script attached in Resources directory");

			return instance;
		}
	}

	public void Initialize()
	{
		instance = Instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void OnApplicationQuit()
	{
		// Clearing the reference means any access to Instance after this point builds a new object
		// from the prefab.
		instance = null;
	}

	public void LogEvent(string _eventName, bool _isTimed = false)
	{

	}

	public void LogEventWithParameters(string _eventName, Dictionary<string, string> _parameters, bool _isTimed = false)
	{

	}

	public void LogFlurryEventWithParameter(string _eventName, Dictionary<string, string> _parameters, bool _isTimed = false)
	{
	
	}

	public void LogRelationalEvent(string _eventName, Dictionary<string, string> _relational, Dictionary<string, float> _variables = null)

	{
	}

	public void EndTimedEvent(string _eventName)
	{
	}

	public void LogPlayerLevelUpEvent(int _levelAchieved)
	{
	}

	public void StartSession()
	{
		// Nothing in this class clears the flag, so every call after the first returns here.
		if (sesionStarted)
			return;
		sesionStarted = true;

		if (usingFlurry)
		{


		}

	}

	public void RegisterProductList(List<Prime31.IAPProduct> _productList)
	{

	}

	public void LogGAEvent(string _event, float _value)
	{
		if (useGameAnalytics == true)
			GameAnalyticsSDK.GA_Design.NewEvent(_event, _value);
	}

	public void LogGAEvent(string _event)
	{
		if (useGameAnalytics == true)
			GameAnalyticsSDK.GA_Design.NewEvent(_event);
	}



	public void SocialId(string _userID)
	{

	}

	public void SocialGender(string _gender)
	{

	}

	public void SocialAge(int _age)
	{

	}

	/// <summary>
	/// Maps true to 1 and false to 0, so a flag can be sent as the value of a design event.
	/// </summary>
	public float BoolToFloat(bool _value)
	{
		if (_value)
			return 1;
		else
			return 0;
	}
}
