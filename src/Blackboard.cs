/*
 * Keeps one persistent game-wide component that owns the loaded save data and the global switches
 * for ads, premium, demo, saving and debug aids. Awake applies demo overrides, loads or creates
 * the save through DataStore, then derives the ads flag from the purchase state and hooks mission
 * completion into analytics. Other code reaches it through Instance and calls SaveGame after
 * changing saveData. Update and the pause and quit callbacks send session analytics, and a pair of
 * daily score totals in the save is rolled over each time the component wakes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * Singleton that holds the global system variables for the game such as: 
 *  - FPS
 *  - Audio
 *  - Data storage
 *  
 */
public class Blackboard : MonoBehaviour{

	#region STATIC
	/// <summary>
	/// Set by the Awake of whichever Blackboard wakes, and cleared in OnDestroy so the next
	/// Instance access creates a fresh one.
	/// </summary>
	private static Blackboard instance;

	//Static Instance to enable singleton	
	public static Blackboard Instance{
		get{
			if(instance == null){
				// Instantiates the prefab named Blackboard from a Resources folder; its own Awake
				// assigns instance as well, and it is kept across scene loads.
				instance = ((GameObject)Instantiate(Resources.Load("Blackboard"))).GetComponent<Blackboard>();
				DontDestroyOnLoad(instance.gameObject);
			}
			if(instance == null){
				Debug.LogError("You must create a GameObject with Blackboard script attached to the scene");
			}
			return instance;
		}
	}

	/// <summary>
	/// Unlike Instance, never creates the object, so it returns null before a Blackboard exists or
	/// after it is destroyed.
	/// </summary>
	public static Blackboard GetInstance(){
		return instance;
	}
	#endregion
	
	[HideInInspector]
	public RunbotSaveGame saveData;//Runbot savegame object
	public bool adsEnabled = true;
	public bool enableFPS;
	public GameObject FPScounter;
	public bool godMode;
	public RobotUpgradesDefinition robotUpgradesDefinition;
	public float batteriesToPowerCoreConversion = 0.001f;//every 1000 battery units get you one power core
	public float batteriesToPowerCoreConversionUnlock = 0.01f;//every 100 battery units get you one power core
	
	public ExperienceModule experienceModule;
	public bool enableIntersitials;
	public bool enableBanner;
	public bool hardcodeDifficultyEnabled;
	public bool firstGame = true;
	public bool demoVersion;

	public ExperienceModule multiplierXPModule;
	public string onlineAssetBundleUrl;

	//Variables for RunBot Native Settings
	[HideInInspector]	public bool migrationWindowShown;
	[HideInInspector]	public DateTime lastFacebookPopUpTimeShown;
	[HideInInspector]	public bool haveShownDifficultySelector;

	public bool showTutorial;
	public bool firstTime;
	public bool enableSaveGame;
	public bool freeVersion;
	public bool premiumVersion;
	public bool enableMissions;
	public bool enableGesturesTrail;
	public int premiumVersionCoinsMultiplier;
	
	public string totalScoreGameCenterLeaderboardId;

	public int openShopCounter;

	public string skinsBundleName;
	public int bundleVersionNumber;

	public int levelForNormalMissions;
	public int levelForAdvancedMissions;


	//Daily Rewards Data
	[HideInInspector]
	public int currentWeekDay;
	/// <summary>
	/// Key under which DataStore keeps the save, taken from the environment user name.
	/// </summary>
	string saveDataName = Environment.UserName.ToString();

	float sessionTime = 0;

	public static string GAME_ID = "RunBot Id";

	void Awake(){
		instance = this;
		Application.targetFrameRate = 60;
		// Demo flags are applied before LoadGame so that a newly created save gets isPurchased
		// true from the disabled ads.
		if(demoVersion){
			enableSaveGame = false;
			premiumVersion = true;
			adsEnabled = false;
		}
		LoadGame();
		// Demo balances overwrite the loaded values only in memory, since saving was switched off
		// above.
		if(demoVersion){
			firstTime = false;
			saveData.batteryCells = 2000;
			saveData.bravoCoins = 15;
			saveData.playerExperience = 20000;
		}
		experienceModule = GetComponent<ExperienceModule>();
		saveData.NumberOfPurchasableItems();
		// Premium forces the purchase flag, and ads are then always the inverse of that flag.
		if(Blackboard.Instance.premiumVersion){
			saveData.isPurchased = true;
		}
		adsEnabled = !saveData.isPurchased;
	
		if(enableFPS && Debug.isDebugBuild){
			Instantiate(FPScounter);
		}
		BravoMissionManager.Instance.MissionUnlockedEvent += MissionUnlocked;
		
		lastFacebookPopUpTimeShown = DateTime.UtcNow.AddDays(-999);
		// Needs saveData, so it must run after LoadGame.
		CheckDailyRewardData();
	}

	void Start(){
		// A zero multiplier means the save has none yet, so it starts at the level 1 experience of
		// the multiplier module.
		if(saveData.currentMuliplierXP == 0){
			saveData.currentMuliplierXP = multiplierXPModule.GetLevelExp(1);
		}
	}

	void OnDestroy(){
		instance = null;
	}

	void Update(){
		sessionTime += Time.deltaTime;
		// Fires once per save, on the first frame the saved play time reaches 300 seconds; the
		// first5Minutes flag stops repeats, though if SaveGame skips writing it only holds for
		// this session.
		if(saveData.totalPlayedSeconds >= 300 && !saveData.first5Minutes){
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:Rank", GetPlayerRank());
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:Battery Balance", saveData.batteryCells);
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:BravoCoins Balance", saveData.bravoCoins);
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:Batteries Spent", saveData.batteriesSpent);
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:BravoCoins Spent", saveData.bravoCoinsSpent);
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:Purchases Made", saveData.numberOfPurchases);
			BravoAnalytics.Instance.LogGAEvent("First 5 minutes:Exit:" + saveData.exitted);
			BravoAnalytics.Instance.LogRelationalEvent("aaa 1st 5 minutes of Play ever", new Dictionary<string, string>(){{"Rank",""+GetPlayerRank()}}, 
				new Dictionary<string, float>(){
				{"Battery Balance",saveData.batteryCells},{"Super Cores Balance",saveData.bravoCoins},{"Batteries Spent",saveData.batteriesSpent}
				,{"Super Cores Spent",saveData.bravoCoinsSpent}, {"Purchases Made",saveData.numberOfPurchases}, {"Rank Var",GetPlayerRank()}, 
				{"Exit",Convert.ToInt32(saveData.exitted)}
			});
			saveData.first5Minutes = true;
			SaveGame();
		}

		// Editor-only shortcuts: plus and minus add or remove 100 soft currency, O and P add or
		// remove 10 hard currency.
		if(Application.isEditor){
			if(Input.GetKeyDown(KeyCode.Plus)){
				Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, 100);
				Debug.Log("ECHALE DINERO: " + saveData.batteryCells);
			}
			if(Input.GetKeyDown(KeyCode.Minus)){
				Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, -100);
				Debug.Log("QUITALE DINERO: " + saveData.batteryCells);
			}
			
			if(Input.GetKeyDown(KeyCode.O)){
				Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, 10);
				Debug.Log("ECHALE billete: " + saveData.bravoCoins);
			}
			if(Input.GetKeyDown(KeyCode.P)){
				Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, -10);
				Debug.Log("QUITALE billete: " + saveData.bravoCoins);
			}
		}
	}
	
	/// <summary>
	/// Reads from DataStore only while saveData is null, so later calls return the object already
	/// in memory. A new save takes its purchase flag from the current ads setting and turns on the
	/// tutorial and first-time flags.
	/// </summary>
	public RunbotSaveGame LoadGame(){
		//Load saved data if it doesn't exist, create a new one
		if(saveData == null){//Just loaded game, see if we have to retrieve any data
			DataStore<RunbotSaveGame> ds = new DataStore<RunbotSaveGame>();
			var data = ds.Retrieve(saveDataName);
			if(data == null){
				Debug.LogWarning("NO SAVED DATA FOUND, CREATING A NEW ONE");
				data = new RunbotSaveGame();
				data.isPurchased = !adsEnabled;
				showTutorial = true;
				firstTime = true;
			}
			saveData = data;
		}
		
		return saveData;
	}
	
	//Save the game overwriting the previous data with the current
	public void SaveGame(){
		// Nothing is written when saving is off, no data is loaded, or the tutorial is still
		// showing.
		if(!enableSaveGame){
			return;
		}
		if(saveData == null){
			Debug.LogError("You must call LoadGame first before saving data");
			return;
		}
		if(showTutorial){
			Debug.LogWarning("Can't save game while tutorial is enabled");
			return;
		}
		saveData.date = DateTime.UtcNow.ToString();
		
		DataStore<RunbotSaveGame> ds = new DataStore<RunbotSaveGame>();
		ds.Store(saveData, this.saveDataName);
	}

	//Set the state of the sound on and off and save it on the blackboard
	public bool SetSoundState(){
		// Toggles by subtracting from the original: with an original of 1, a volume of 1 becomes 0
		// and 0 becomes 1. Returns whether sound is now audible.
		saveData.soundVolume = Instance.saveData.soundVolumeOriginal -saveData.soundVolume;
		SoundManager.Instance.SetVolume(saveData.soundVolume);
		SaveGame();
		return saveData.soundVolume > 0;
	}

	//Set the state of the music on and off and save it on the blackboard
	public bool SetMusicState(){
		// Same toggle as SetSoundState, applied to music.
		saveData.musicVolume = Instance.saveData.musicVolumeOriginal - saveData.musicVolume;
		MusicManager.Instance.SetVolume(saveData.musicVolume);
		SaveGame();
		return saveData.musicVolume > 0;
	}

	public void RemoveAds(){
		Debug.Log("[ADS] Remove Ads");
		// The analytics event is sent only on the first removal, not when ads were already off.
		if(!saveData.isPurchased){
			BravoAnalytics.Instance.LogGAEvent("Remove Ads");
		}
		saveData.isPurchased = true;
		adsEnabled = !saveData.isPurchased;
		SaveGame();
	}

	//Uses information about the screen to know if the device is small
	public bool IsScreenSmall(){
		// Width in inches: 1080 pixels at 400 dpi is 2.7, below 5.5, so small. A dpi of 0 means
		// unknown and also counts as small.
		if(Screen.dpi > 0){
			float realWidth = (float)Screen.width / Screen.dpi;
			if(realWidth < 5.5f){
				return true;
			}
			else{
				return false;
			}
		}
		else{
			return true;
		}
	}

	public delegate void SceneISGoingToBeLoaded();
	public event SceneISGoingToBeLoaded onSceneISGoingToBeLoaded;
	
	public void StartingLoadingScene(){
		if(onSceneISGoingToBeLoaded != null){
			onSceneISGoingToBeLoaded();
		}
	}

	void OnApplicationQuit(){
		BravoAnalytics.Instance.LogGAEvent("Exit:Scene:" + Application.loadedLevelName);
		BravoAnalytics.Instance.LogGAEvent("Exit:Session Time", sessionTime);
		BravoAnalytics.Instance.LogRelationalEvent("Exit", new Dictionary<string, string>{{"Scene", Application.loadedLevelName}}, 
			new Dictionary<string, float>{{"Session Time",sessionTime}});
		BravoAnalytics.Instance.LogRelationalEvent("aaa Exit", new Dictionary<string, string>{{"Scene", Application.loadedLevelName}});
		sessionTime = 0;
	}

	/// <summary>
	/// Pausing logs the session, marks the save as exited and writes it; resuming only restarts the
	/// session timer.
	/// </summary>
	void OnApplicationPause(bool _paused){
		if(_paused){
			BravoAnalytics.Instance.LogGAEvent("Paused:Scene:" + Application.loadedLevelName);
			BravoAnalytics.Instance.LogGAEvent("Paused:Session Time", sessionTime);
			BravoAnalytics.Instance.LogRelationalEvent("Paused", new Dictionary<string, string>{{"Scene", Application.loadedLevelName}}, 
				new Dictionary<string, float>{{"Session Time",sessionTime}});
			saveData.exitted = true;
			SaveGame();
		}
		sessionTime = 0;
	}

	#region Battery factors conversion
	public int ConvertBatteriesToPowerCores(int _batteries){
		// Rounds up and never returns less than 1: 1500 batteries at 0.001 give 1.5, rounded to 2,
		// and 0 batteries still give 1.
		return Mathf.Max(1,Mathf.CeilToInt(_batteries* batteriesToPowerCoreConversion));
	}

	#endregion

	#region Assetbundle functions
	//Calculate the file name depending on the platform and device
	public string GetAssetBundleCompleteUrl(){
		// A bundle name of Skins becomes SkinsSDAndroid.unity3d, placed under the online URL when
		// one is set, otherwise under the streaming assets path.
		string platform = string.Empty;
		string size = "SD";
		platform = "Android";
		string assetBundleUrl = string.Empty;
		if(string.IsNullOrEmpty(onlineAssetBundleUrl)){
			assetBundleUrl = System.IO.Path.Combine(Application.streamingAssetsPath, Instance.skinsBundleName + ((size))  + platform + ".unity3d");
		}
		else{
			assetBundleUrl = System.IO.Path.Combine(onlineAssetBundleUrl, Instance.skinsBundleName + ((size))  + platform + ".unity3d");
		}
		Debug.Log("DOWNLOADING ASSET BUNDLE: "+ assetBundleUrl);
		return assetBundleUrl;
	}
	#endregion

	public float GetPlayerRank(){
		//New rank based in experience
		return GetComponent<ExperienceModule>().GetRankNumber(saveData.playerExperience);
	}
	
	/// <summary>
	/// Compares today's day of the year with the saved one. Difference 0: both totals are kept.
	/// Difference 1: yesterday gets the old total and today restarts at 0. Difference 2 or more:
	/// both become 0.
	/// </summary>
	private void CheckDailyRewardData(){
		int currentDayNumber = DateTime.UtcNow.DayOfYear;
		int differenceDay = Mathf.Abs(currentDayNumber - saveData.lastYearDayNumber);
		if(differenceDay == 1){
			saveData.lastDayTotalScore = saveData.currentDayTotalScore;
		}
		else if(differenceDay > 1){
			saveData.lastDayTotalScore = 0;
		}
		if(differenceDay > 0){
			saveData.currentDayTotalScore = 0;
		}
		saveData.lastYearDayNumber = currentDayNumber;
	}
	
	/// <summary>
	/// Adds a run's score to today's total and saves it.
	/// </summary>
	public void SaveDailyRewardData(float _score){
		int currentDayNumber = DateTime.UtcNow.DayOfYear;
		if(currentDayNumber != saveData.lastYearDayNumber){
			saveData.lastYearDayNumber = currentDayNumber;
		}
		saveData.currentDayTotalScore += _score;
		SaveGame();
	}

	/// <summary>
	/// Subscribed in Awake; reports balances, spending, rank and the mission's difficulty minus
	/// one.
	/// </summary>
	private void MissionUnlocked(BravoMission _mission){
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:Id:" + _mission.missionUniqueId);
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:Rank", GetPlayerRank());
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:Battery Balance", saveData.batteryCells);
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:BravoCoins Balance", saveData.bravoCoins);
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:Batteries Spent", saveData.batteriesSpent);
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:BravoCoins Spent", saveData.bravoCoinsSpent);
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:Purchases Made", saveData.numberOfPurchases);
		BravoAnalytics.Instance.LogGAEvent("Mission Complete:Mission Level", _mission.GetCurrentDifficulty() -1);
		BravoAnalytics.Instance.LogRelationalEvent("aaa Mission Complete", new Dictionary<string, string>{{"Mission",""+_mission.missionUniqueId}}, 
			new Dictionary<string, float>{
			{"Battery Balance",saveData.batteryCells},{"Super Cores Balance",saveData.bravoCoins},{"Batteries Spent",saveData.batteriesSpent}
			,{"Super Cores Spent",saveData.bravoCoinsSpent}, {"Purchases Made",saveData.numberOfPurchases}, {"Rank Var",GetPlayerRank()},
			{"Mission Level",_mission.GetCurrentDifficulty()-1}
		});	
	}

	public string GetRandomLevelName(){
		// The integer Range excludes its maximum, so the result is 0 or 1 and each scene is picked
		// half the time.
		int myLevelIndex = UnityEngine.Random.Range(0,2);
		if(myLevelIndex == 0){
			return "Game";
		}
		return "GameNight";
	}
}
