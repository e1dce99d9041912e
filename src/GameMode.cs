/*
 * Runs one endless-runner session from refill screen to exit. Awake registers the singleton and
 * reads server coin modifiers. Start wires the player, HUD, audio and friend scores and leaves the
 * game in REFILLING. StartPlaying moves it to INTRO, then IntroEnds moves it to RUNNING. Each
 * RUNNING frame, Update turns player movement into score and mission progress. GameOver banks
 * coins and experience through UpdateGameDataEachTimeWeDie; Revive returns to RUNNING, while Retry
 * and ExitGame both go through CommonActionToDoBeforeExit, which saves at most once per scene
 * before loading the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameMode : MonoBehaviour {
	/// <summary>
	/// Upper bound for the armor number parsed in Awake; per-armor score missions are only raised
	/// while that number is not -1 and at most this value.
	/// </summary>
	private const int NUMBER_OF_ARMORS = 5;

	#region Paths

	public enum RUNNING_PATHS {
		Left = 0,
		Center,
		Right
	}

	/// <summary>
	/// The order matters: ChangeGameDirection steps through these values by index, so a right turn
	/// moves Right→Forward→Left→Back and wraps back to Right.
	/// </summary>
	public enum GAME_DIRECTION {
		Right = 0,
		Forward,
		Left,
		Back,
	}

	#endregion

	#region Difficulty

	public MinMax difficulty;

	#endregion

	#region GameState

	/// <summary>
	/// Normal flow is REFILLING → INTRO → RUNNING → GAME_OVER, with Revive going back to RUNNING
	/// and ExitGame setting EXITING so that any later GameOver call is ignored.
	/// </summary>
	public enum GAME_STATE {
		INTRO = 0,
		REFILLING,
		RUNNING,
		GAME_OVER,
		EXITING,
	}
	[HideInInspector]
	public GAME_STATE gameState = GAME_STATE.REFILLING;

	#endregion

	#region Common variables

	public delegate void DifficultyChangeHandler( MinMax _difficulty );
	public event DifficultyChangeHandler onDifficultyChangeEvent;

	public delegate void ExitGameHandler();
	public event ExitGameHandler onExitGame;
	
	private static GameMode instance;
	/// <summary>
	/// Outside play mode there is no Awake-set value, so the scene is searched on every get; in
	/// play mode the static set in Awake is returned, and it is null again after OnDestroy.
	/// </summary>
	public static GameMode Instance { 
		get {
			if (!Application.isPlaying) {
				return FindObjectOfType( typeof(GameMode) ) as GameMode;
			} else {
				return instance;
			}
		}
		private set {
			instance = value;
		} 
	}
	void OnDestroy(){
		instance = null;
	}

	public USSequencer sequence1;
	public USSequencer sequence2;

	public bool IntroMode { get; protected set; }
	public bool HardcoreMode { get; protected set; }
	public bool IsPaused {
		get {
			// A time scale of exactly zero is read as paused; slowed but non-zero time counts as
			// not paused.
			return Time.timeScale == 0;
		}
		private set { }
	}


	public float gameOverScreenDelay;
	private bool activateSunshafts=true;
	#endregion

	#region Design Variables

	public GameObject facebookFriendMark;
	public int powerItemsToAddFirstTime;
	public int gamesToDisablePasiveMode;
	public int difficultyToDisablePasiveMode;
	public AudioClip music;
	public GameObject introCamera;

	#endregion

	#region Multiplier XP

	public float maxMultiplierToAdd = 5;
	public float numberOfMultiplierForMaxValue = 20;
	public AnimationCurve multiplierXPInGameIncrease;
	
	#endregion


	#region Current game variables

	private GAME_DIRECTION currentGameDirection;
	private float accumulatedDistance;
	private Vector3 lastPosition;
	/// <summary>
	/// Soft coins collected since the last bank; UpdateGameDataEachTimeWeDie banks them and resets
	/// this to zero, so a revived run only banks what was picked after the previous death.
	/// </summary>
	private int accumulatedPowerItems;
	private int accumulatedBravoCoins;
	/// <summary>
	/// Distance already turned into experience, so after a revive only the extra distance earns
	/// experience.
	/// </summary>
	private float accumulatedDistanceInLastTry;
	/// <summary>
	/// Old is the save-data value taken when the intro starts, Relative is what has not been banked
	/// yet, and Total is everything earned in this scene.
	/// </summary>
	public enum COIN_TYPE {
		Old = 0,
		Relative,
		Total
	};

	//Facebook stuff
	private FacebookScores.Profile[] _friendProfiles;
	/// <summary>
	/// Index of the next friend profile whose score the player has to pass; profiles are sorted
	/// ascending in ScoresLoaded, so this index only moves forward.
	/// </summary>
	private int _friendProfileShowed;

	/// <summary>
	/// Set to 0.5 in Start when the hardcoded difficulty is off, which halves all distance score.
	/// </summary>
	private float scoreMultiplierByDificculty = 1;
	private float serverDataPowerItemCoinModifier = 1;
	private float serverDataPowerCoreCoinModifier = 1;
	
	private bool gameDataUpdated = false;
	private float currentScoreMultiplier = 1;
	private int oldPowerItems;
	private int oldBravoCoins;
	private float oldExperience;
	private int totalEarnedPoweritems;
	private int totalEarnedBravoCoins;
	private Transform playerTransform;
	[HideInInspector]
	public RunbotPlayer runbotPlayer;
	private GameHud hudCamera;
	/// <summary>
	/// Seconds spent at maximum difficulty; once it passes 120, HardcoreMode is switched on.
	/// </summary>
	private float timeToHardcoreMode;
	public SunShafts sunShafts;
	private bool enableSunShaftAnimation = false;
	private float sunShaftsOriginalIntensity;
	[HideInInspector]
	public bool introEnd1 = false;
	[HideInInspector]
	public bool introEnd2 = false;
	
	/// <summary>
	/// The first UpdateInGameMuliplierXp call, made from Start, only sets the base multiplier;
	/// every later call counts as one multiplier item picked up.
	/// </summary>
	private bool configureMultiplierFirstTime = true;
	private float originalScoreMultiplier;
	private int multiplierXPItemsPickedInThisRun = 0;
	private int currentArmorNumber;

	[HideInInspector]
	public bool videoWatched=false;

	#endregion

	/// <summary>
	/// Difficulty is reset to its minimum before anything reads it; Start then broadcasts that
	/// value through onDifficultyChangeEvent.
	/// </summary>
	private void Awake() {
		difficulty.SetValue( difficulty.min );
		Instance = this;
		if( introCamera != null ) {
			introCamera.SetActive( true );
		}
		
		// Server coin modifiers are only used when the server save says so; if not, both stay at 1
		// and pickups count at face value.
		if( LoadServerData.Instance != null && 
		   LoadServerData.Instance.serverDataSave != null && 
		   LoadServerData.Instance.serverDataSave.UseServerDataProperty ) {
			serverDataPowerItemCoinModifier = LoadServerData.Instance.serverDataSave.BatteryCellsCoinsMultiplierProperty;
			serverDataPowerCoreCoinModifier = LoadServerData.Instance.serverDataSave.PowerCoresCoinsMultiplierProperty;
		}
		
		SceneLoader.OnSceneLoaded += OnSceneLoadedFinished;
		
		
		if( !Blackboard.Instance.demoVersion ) {
			SkinsManager.Instance.Initialize( GameObject.FindWithTag( "Player" ).transform, true );
		}
		
		// The armor name is turned into a number by removing "Armor", so "Armor3" gives 3; an
		// empty name gives -1, meaning no armor.
		if( !string.IsNullOrEmpty( Blackboard.Instance.saveData.currentArmor ) ) {
			currentArmorNumber = int.Parse( Blackboard.Instance.saveData.currentArmor.Replace( "Armor", string.Empty ) );
		} else {
			currentArmorNumber = -1;
		}
		
		BravoMissionManager.Instance.InitializeOnPlayStart();
	}

	private IEnumerator StopDelayedMusic() {
		yield return new WaitForSeconds( 0.01f );
		MusicManager.Instance.Stop();
	}
	
	private void OnSceneLoadedFinished() {}

	private void Start() {
		// Every run begins in REFILLING facing Right; SetGameDirection also passes the matching
		// vector to ModulesManager.
		gameState = GAME_STATE.REFILLING;
		SetGameDirection( GAME_DIRECTION.Right );
		if( onDifficultyChangeEvent != null ) {
			onDifficultyChangeEvent( difficulty );
		}
		playerTransform = GameObject.FindGameObjectWithTag( "Player" ).transform;
		runbotPlayer = playerTransform.GetComponent<RunbotPlayer>();
		runbotPlayer.GetComponent<Animator>().enabled = false;
		if( GameObject.FindGameObjectWithTag( "HudCamera" ) != null ) {
			hudCamera = GameObject.FindGameObjectWithTag( "HudCamera" ).GetComponent<GameHud>();
		}
		// Seeds the first frame's movement delta so the first RUNNING frame does not count the
		// distance from the world origin.
		lastPosition = playerTransform.position;

		// Friend scores are only requested once all social login info is ready; ScoresLoaded fills
		// _friendProfiles later.
		if(BravoFacebookManager.AllInfoReady)
		{
		GameHud.Instance.facebookScores.RequestScores( BravoFacebookManager.Instance.facebookAppId, false, ScoresLoaded );
		}
		
		hudCamera.OpenRefill();
		
		SoundManager.Instance.SetVolume(Blackboard.Instance.saveData.soundVolume);
		MusicManager.Instance.SetVolume(Blackboard.Instance.saveData.musicVolume);
		SoundManager.Instance.PrepareAudioSources();

		if( sunShafts == null ) {
			sunShafts = Camera.main.GetComponent<SunShafts>();
		}
		// The starting intensity is stored so the fade in Update can bring the shafts back to this
		// value.
		sunShaftsOriginalIntensity = sunShafts.sunShaftIntensity;
	
		BravoAnalytics.Instance.LogGAEvent("Game Starts");
		BravoAnalytics.Instance.LogEvent( "Playing", true );
		if( !Blackboard.Instance.hardcodeDifficultyEnabled ) {
			scoreMultiplierByDificculty = 0.5f;
		}

		AdsManager.Instance.CacheFullScreenAd();

		if( introCamera != null ) {
			introCamera.camera.depth=10;
		}

		Debug.Log("PASIVE MODE: "+IsPasiveTutorialMode());
		// The base score multiplier is the rank of the saved multiplier level, and
		// UpdateInGameMuliplierXp copies it into currentScoreMultiplier.
		originalScoreMultiplier = Blackboard.Instance.multiplierXPModule.GetRankNumber(Blackboard.Instance.saveData.currentMuliplierXP);
		UpdateInGameMuliplierXp();


	}
	
	void Update() {
		if( gameState == GAME_STATE.INTRO ) {
			#region INTRO UPDATE
			// While the first-game intro sequence plays, a tap skips to the second sequence, but
			// only if this is not the player's first time; in the editor the skip is always
			// allowed.
			if( sequence1.IsPlaying ) {
				if( Input.GetMouseButton( 0 ) ) {
					if( !Blackboard.Instance.firstTime || Application.isEditor ) {
						if( !sequence2.IsPlaying ) {
							sequence2.Play();
							sequence1.gameObject.SetActive( false );
						}
					}
				}
			}
			#endregion
		} else if( gameState == GAME_STATE.RUNNING ) {
			// No score is counted in the first two seconds after the level loads.
			if( Time.timeSinceLevelLoad > 2 ) {
				#region MAIN UPDATE
				// Score comes from world distance moved since the last frame, times both
				// multipliers; for example, 2 units moved with 0.5 from difficulty and a score
				// multiplier of 3 gives 2×0.5×3 = 3 points.
				float distanceIncrease = ( playerTransform.position - lastPosition ).magnitude * scoreMultiplierByDificculty * currentScoreMultiplier;
				accumulatedDistance+= distanceIncrease;
				
				if(GameHud.Instance != null )
					GameHud.Instance.SetDistance(GetDistance());
				
	#region MISSIONS: SCORE
				// Missions are only touched on frames where the player actually moved.
				if (distanceIncrease !=0)
				{
				BravoMissionManager.Instance.IncreaseValue ("MISSION_SCORE", distanceIncrease);
				BravoMissionManager.Instance.IncreaseValue ("MISSION_SCORE_IN_A_PLAY", distanceIncrease);

				if (currentArmorNumber!=-1 && currentArmorNumber <=NUMBER_OF_ARMORS)
				BravoMissionManager.Instance.IncreaseValue (string.Format("SCORE_USING_ARMOR_{0}", Blackboard.Instance.saveData.currentArmor), distanceIncrease);
				}
	#endregion
				#endregion
			}
		}
		// Each frame checks only the next unpassed friend; because SetupFriendMark moves the index
		// forward, at most one friend mark is placed per frame, and friends with zero score never
		// trigger one.
		if( _friendProfiles != null && GameDirector.Instance.currentModule != null ) {
			if( _friendProfiles.Length > 0 ) {
				if( _friendProfileShowed < _friendProfiles.Length ) {
					if( gameState != GAME_STATE.GAME_OVER ) {
						bool condition = GetDistance() > _friendProfiles[_friendProfileShowed].score && _friendProfiles[_friendProfileShowed].score > 0;
						if( condition ) {
							SetupFriendMark( GameDirector.Instance.currentModule, _friendProfiles[_friendProfileShowed] );
						}
					}
				}
			}
		}
		// The timer is checked before it is increased, so hardcore mode turns on in the first
		// frame after more than 120 seconds have been spent at maximum difficulty, and it never
		// turns off.
		if( difficulty.currentValue >= difficulty.max ) {
			if( !HardcoreMode ) {
				if( timeToHardcoreMode > 120 ) {
					HardcoreMode = true;
					BravoAnalytics.Instance.LogGAEvent( "Hardcore Mode Reached" );
					BravoAnalytics.Instance.LogEvent( "HardcoreMode", false );
				}
				timeToHardcoreMode += Time.deltaTime;
			}
		}
		if( playerTransform == null ) {
			playerTransform = GameObject.FindGameObjectWithTag( "Player" ).transform;
		}
		// lastPosition is refreshed every frame in every state, so movement during the intro or
		// after a revive teleport is never counted as score.
		lastPosition = playerTransform.position;
		if( enableSunShaftAnimation ) {
			if( activateSunshafts ) {
				sunShafts.enabled = true;
				// Eases toward the original intensity by a fraction deltaTime×3 per frame and
				// snaps to it once within 0.05, because a lerp alone would never reach it.
				sunShafts.sunShaftIntensity = Mathf.Lerp( sunShafts.sunShaftIntensity, sunShaftsOriginalIntensity, Time.deltaTime*3 );
				if( sunShafts.sunShaftIntensity >= sunShaftsOriginalIntensity - 0.05f ) {
					sunShafts.sunShaftIntensity = sunShaftsOriginalIntensity;
					enableSunShaftAnimation = false;
				}
			} else {
				// Fades out at a third of the fade-in rate, then disables the effect once
				// intensity drops below 0.05.
				sunShafts.sunShaftIntensity = Mathf.Lerp( sunShafts.sunShaftIntensity, 0, Time.deltaTime );
				if( sunShafts.sunShaftIntensity < 0.05 ) {
					sunShafts.sunShaftIntensity = 0;
					sunShafts.enabled = false;
					enableSunShaftAnimation = false;
				}
			}
		}
	#region BravoMissions: SECONDS PLAYED
		if(gameState == GAME_STATE.RUNNING)
		{
			Blackboard.Instance.saveData.totalPlayedSeconds+=Time.deltaTime;
		}	
	#endregion 
	}

	#region Game direction

	public GAME_DIRECTION GetGameDirection() {
		return currentGameDirection;
	}

	private void SetGameDirection( GAME_DIRECTION _newDirection ) {
		currentGameDirection = _newDirection;
		ModulesManager.Instance.SetGameDirection( GetGameDirectionVector() );
	}

	/// <summary>
	/// Maps the direction enum to a world vector: Forward gives Vector3.back, Back gives
	/// Vector3.forward, and Left and Right keep their own axes.
	/// </summary>
	public Vector3 GetGameDirectionVector() {
		Vector3 returnValue = Vector3.zero;
		switch( currentGameDirection ) {
		case GAME_DIRECTION.Forward: returnValue = Vector3.back; break;
		case GAME_DIRECTION.Back: returnValue = Vector3.forward; break;
		case GAME_DIRECTION.Left: returnValue = Vector3.left; break;
		case GAME_DIRECTION.Right: returnValue = Vector3.right; break;
		}
		return returnValue;
	}

	/// <summary>
	/// Turning right adds one to the enum index and turning left subtracts one, wrapping at both
	/// ends; for example, Back (3) turned right becomes 4, which wraps to Right (0).
	/// </summary>
	public GAME_DIRECTION ChangeGameDirection( bool _right ) {
		int sign = -1;
		if( _right ) {
			sign = 1;
		}
		int currentDirNumber = (int)currentGameDirection;
		currentDirNumber += sign;
		if( currentDirNumber > 3 ) {
			currentDirNumber = 0;
		} else if( currentDirNumber < 0 ) {
			currentDirNumber = 3;
		}
		currentGameDirection = (GAME_DIRECTION)currentDirNumber;
		ModulesManager.Instance.SetGameDirection( GetGameDirectionVector() );
		return currentGameDirection;
	}

	#endregion

	/// <summary>
	/// Player power always rises by the full quantity. Banked counts use the server modifier
	/// truncated to an int, while the lifetime total keeps the fraction: quantity 3 with modifier
	/// 1.5 adds 4 to the counters but 4.5 to totalBatteriesPicked.
	/// </summary>
	public void AddPowerItemPoints( PowerItem _powerItem ) {
		runbotPlayer.AddPower( _powerItem.powerQuantity );
		if( !_powerItem.bravoCoin ) {
			accumulatedPowerItems += (int)(_powerItem.powerQuantity * serverDataPowerItemCoinModifier);
			totalEarnedPoweritems += (int)(_powerItem.powerQuantity * serverDataPowerItemCoinModifier);
			Blackboard.Instance.saveData.totalBatteriesPicked +=_powerItem.powerQuantity*serverDataPowerItemCoinModifier;
			
#region  MISSIONS: COLLECTABLES
			BravoMissionManager.Instance.IncreaseValue("GET_BATTERIES",1 );
			BravoMissionManager.Instance.IncreaseValue("GET_BATTERIES_IN_A_PLAY",1 );
#endregion
		} else {

#region  MISSIONS: COLLECTABLES
		BravoMissionManager.Instance.IncreaseValue("GET_POWERCORES",1 );
#endregion
			// Each power core is worth one, scaled by the server modifier and truncated, so a
			// modifier below 1 adds zero to the banked counts.
			accumulatedBravoCoins += (int)(1 * serverDataPowerCoreCoinModifier);
			totalEarnedBravoCoins += (int)(1 * serverDataPowerCoreCoinModifier);
			Blackboard.Instance.saveData.totalBravocoinsPicked += 1 * serverDataPowerCoreCoinModifier;
		}
		GameHud.Instance.SetPowerItems( accumulatedPowerItems );
	}

	public int GetPowerItems( COIN_TYPE _type ) {
		switch( _type ) {
		case COIN_TYPE.Old:
			return oldPowerItems;
		case COIN_TYPE.Relative:
			return accumulatedPowerItems;
		case COIN_TYPE.Total:
			return totalEarnedPoweritems;
		}
		// Only reached for a value outside the three enum cases.
		return -1;
	}

	public int GetBravoCoins( COIN_TYPE _type ) {
		switch( _type ) {
		case COIN_TYPE.Old:
			return oldBravoCoins;
		case COIN_TYPE.Relative:
			return accumulatedBravoCoins;
		case COIN_TYPE.Total:
			return totalEarnedBravoCoins;
		}
		return -1;
	}

	public float GetOldExperience() {
		return oldExperience;
	}

	public float GetDistance() {
		return accumulatedDistance;
	}

	/// <summary>
	/// Coin multiplier builds up in steps: 1, times 2 for an active battery time bonus, times 2 for
	/// purchased double coins, then times the premium multiplier; with both bonuses and no premium
	/// the result is 4. It applies only to soft coins, and power cores are banked unscaled.
	/// </summary>
	public void UpdateGameDataEachTimeWeDie() {
		int multiplier = 1;
		List<RunbotSaveGame.TIME_BONUS_TYPES> timeBonusTypes = Blackboard.Instance.saveData.CheckIfThereIsAnyActiveBonus();
		if( timeBonusTypes.Count > 0 ) {
			if( timeBonusTypes.Contains( RunbotSaveGame.TIME_BONUS_TYPES.Batteries ) ) {
				multiplier = 2;
			}
		}
		if(Blackboard.Instance.saveData.doubleCoinsPurchased)
			multiplier = multiplier * 2;

		if(Blackboard.Instance.premiumVersion)
			multiplier = multiplier * Blackboard.Instance.premiumVersionCoinsMultiplier;

		Blackboard.Instance.saveData.SetBankData( RunbotSaveGame.COIN_TYPES.Soft, accumulatedPowerItems * multiplier );
		Blackboard.Instance.saveData.SetBankData( RunbotSaveGame.COIN_TYPES.Hard, accumulatedBravoCoins );
		// Experience is only given for distance gained since the last bank, then clamped to the
		// maximum experience, so a revive followed by a second death does not count the same
		// distance twice.
		if( GetDistance() - accumulatedDistanceInLastTry > 0 ) {
			int oldRank = (int)Blackboard.Instance.GetComponent<ExperienceModule>().GetRank( Blackboard.Instance.saveData.playerExperience );
			Blackboard.Instance.saveData.playerExperience += RunbotSaveGame.GetExperienceBasedOnGamePoints( GetDistance() - accumulatedDistanceInLastTry );
			Blackboard.Instance.saveData.playerExperience = Mathf.Clamp( Blackboard.Instance.saveData.playerExperience, 0, Blackboard.Instance.GetComponent<ExperienceModule>().maxExperienceToMaxLevel );
			int newRank = (int)Blackboard.Instance.GetComponent<ExperienceModule>().GetRank( Blackboard.Instance.saveData.playerExperience );
	#region FIKSU: registration event once the player reaches rank 11
	// The registration event is sent once per save, as soon as the rank after this update is 11 or
	// more; the saved flag stops it from being sent again.
	if (newRank >= 11 && !Blackboard.Instance.saveData.fiksuGoodPlayerSended)
			{
				Blackboard.Instance.saveData.fiksuGoodPlayerSended = true;
				FiksuBinding.FiksuRegistrationEvent( string.Empty );
			}
	#endregion
			if( newRank > oldRank ) {


				#region BravoAnalytics Events
				int batteries = Blackboard.Instance.saveData.batteryCells;
				int bravoCoins = Blackboard.Instance.saveData.bravoCoins;
				float totalPickedBatteries = Blackboard.Instance.saveData.totalBatteriesPicked;
				float totalPickedBravoCoins = Blackboard.Instance.saveData.totalBravocoinsPicked;
				// Played seconds divided by 300, so one unit is five minutes of play; 1,250
				// seconds gives 4.
				int plays = (int)(Blackboard.Instance.saveData.totalPlayedSeconds / 60 / 5);//5 minutes played as a parameter
				int upgrades = Blackboard.Instance.saveData.robotUpgrades.Count;
				
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:Level", newRank );
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:5 minutes of play", plays );
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:Batteries", batteries );
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:BravoCoins", bravoCoins );
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:Upgrades", upgrades );
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:Picked Batteries", totalPickedBatteries );
				BravoAnalytics.Instance.LogGAEvent( "Rank Up:Picked Power Cores", totalPickedBravoCoins );
				BravoAnalytics.Instance.LogRelationalEvent( "Rank",
				                                           new Dictionary<string, string> {
					{ "Level", newRank.ToString() }
				},
				                                           new Dictionary<string, float> {
					{ "5 Minutes of play", plays },
					{ "Batteries", batteries },
					{ "BravoCoins", bravoCoins },
					{ "Upgrades", upgrades },
					{ "Total picked batteries", totalPickedBatteries },
					{ "Total picked power cores", totalPickedBravoCoins }
				} );
				#endregion
				#region Missions: RANK
				BravoMissionManager.Instance.IncreaseValue("REACH_RANK",1);
				#endregion
			}
		}
		Blackboard.Instance.saveData.NumberOfPurchasableItems();
		// Clearing the accumulators after banking makes the next call bank only what is picked up
		// after this death.
		accumulatedPowerItems = 0;
		accumulatedBravoCoins = 0;
		accumulatedDistanceInLastTry = GetDistance();
	}


	
	

	/// <summary>
	/// Guarded by gameDataUpdated, so however many exit paths call it, analytics, the end-game
	/// record and the save happen once per scene instance. The friend score is posted only when the
	/// game really ended and EndGame returns true.
	/// </summary>
	public void UpdateGameDataOnlyOnce( bool _gameEnded ) {
		if( !gameDataUpdated ) {
			gameDataUpdated = true;
			Blackboard.Instance.saveData.UpdateCharge( RunbotSaveGame.ROBOT_UPGRADES.SystemAfterBurner, 0, false );
			
			bool tutorialIsVisible = Blackboard.Instance.showTutorial;
			BravoAnalytics.Instance.LogGAEvent( "GameData:Cells Quantity", Instance.GetPowerItems( COIN_TYPE.Total ) );
			BravoAnalytics.Instance.LogGAEvent( "GameData:BravoCoins", Instance.GetBravoCoins( COIN_TYPE.Total ) );
			BravoAnalytics.Instance.LogGAEvent( "GameData:Tutorial:" + tutorialIsVisible );
			BravoAnalytics.Instance.LogGAEvent( "GameData:Rank", Blackboard.Instance.GetPlayerRank() );
			
			Dictionary<string, string> eventParam = new Dictionary<string, string> {
				{ "Quantity", GetPowerItemsInterval( Instance.GetPowerItems( COIN_TYPE.Total ) ) },
			};
			BravoAnalytics.Instance.LogRelationalEvent( "Cells", eventParam, new Dictionary<string, float> {
				{ "Tutorial", System.Convert.ToInt32( tutorialIsVisible ) },
				{ "Rank", Blackboard.Instance.GetPlayerRank() }
			} );
			
			eventParam = new Dictionary<string, string> {
				{ "Quantity", Instance.GetBravoCoins( COIN_TYPE.Total ).ToString() },
			};
			BravoAnalytics.Instance.LogRelationalEvent( "BravoCoins", eventParam, new Dictionary<string, float> {
				{ "Tutorial", System.Convert.ToInt32(tutorialIsVisible) },
				{ "Rank", Blackboard.Instance.GetPlayerRank() }
			} );

			if( _gameEnded && Blackboard.Instance.saveData.EndGame( accumulatedPowerItems, accumulatedBravoCoins, GetDistance() ) ) {
				GameHud.Instance.facebookScores.PostFacebookScores( (int)GetDistance() );
			}
			Blackboard.Instance.SaveGame();
		}
	}
	
	/// <summary>
	/// Returns a 25-wide bucket label that contains the count: the first multiple of 25 that is at
	/// least count−25 is picked, so 60 gives "[50,75]" and 0 gives "[0,25]".
	/// </summary>
	private string GetPowerItemsInterval( int _batteries ) {
		string returnValue = string.Empty;
		for( int i = 0; i < 2000000; i+=25 ) {
			if( i >= _batteries-25 ) {
				returnValue = "[" + i + "," + (i+25) + "]";
				break;
			}
		}
		return returnValue;
	}

	public void UpdateInGameMuliplierXp() {
		float modDecimalPart = 0;
		if( configureMultiplierFirstTime ) {
			configureMultiplierFirstTime = false;
			currentScoreMultiplier = originalScoreMultiplier;
		} else {
			// The curve input is the share of multiplier items picked up toward the count that
			// gives the maximum; with 20 for the maximum, the tenth item gives ratio 0.5.
			multiplierXPItemsPickedInThisRun++;
			float ratio = multiplierXPItemsPickedInThisRun / numberOfMultiplierForMaxValue;
			float inGameAddMultiplier = multiplierXPInGameIncrease.Evaluate( ratio ) * maxMultiplierToAdd;
			// Only whole steps are added to the score multiplier; for example, a curve value of
			// 0.5 times 5 gives 2.5, so 2 is added and 0.5 goes to the HUD as progress toward the
			// next step.
			currentScoreMultiplier = originalScoreMultiplier+Mathf.Floor( inGameAddMultiplier );
			modDecimalPart = BravoMaths.GetFloatDecimalPart(inGameAddMultiplier);
		}
		
		GameHud.Instance.SetScoreMultiplier( currentScoreMultiplier, modDecimalPart );
	}

	public float GetCurrentScoreMultiplier() {
		return currentScoreMultiplier;
	}

	/// <summary>
	/// Values of zero or less are rejected with an error, and neither the difficulty nor the
	/// listeners change.
	/// </summary>
	public void ChangeDifficulty( int _newDifficulty ) {
		if( _newDifficulty <= 0 ) {
			Debug.LogError( "Difficulty must be major than 0" );
			return;
		}
		difficulty.SetValue( _newDifficulty );

		// Reaching difficulty 4 within the first gamesToDisablePasiveMode games marks the player
		// as good, which turns off passive tutorial mode for good in IsPasiveTutorialMode.
		if( Blackboard.Instance.saveData.timesPlayed < gamesToDisablePasiveMode && _newDifficulty >= 4 ) {
			Blackboard.Instance.saveData.goodPlayer=true;
		
		}
		
		if( onDifficultyChangeEvent != null ) {
			onDifficultyChangeEvent( difficulty );
		}
	}
	
	public void Revive() {
		StartCoroutine( ReviveCoroutine() );
	}

	/// <summary>
	/// Fades to white and raises camera smoothing so the player can be moved in 0.4 seconds without
	/// a visible camera sweep. The old smoothing is put back right after the move.
	/// </summary>
	private IEnumerator ReviveCoroutine() {
		MusicManager.Instance.SetVolume( Blackboard.Instance.saveData.musicVolume, 1 );
		Camera.main.GetComponent<CameraFade>().StartFade( Color.white, 0.4f );
		SoundManager.Instance.Play3DSound( runbotPlayer.sounds.reviveSound, 10f, 50f, runbotPlayer.transform.position );
		
		float tempSmooth = Camera.main.GetComponent<BravoCamera>().smooth;
		Camera.main.GetComponent<BravoCamera>().smooth = 150;
		yield return new WaitForSeconds( 0.4f );
		
		if( GameDirector.Instance.currentModule != null ) {
			// A grounded player is placed 5 units behind the current module's origin, along its
			// forward axis, and the previous module's obstacles are cleared first; a flying player
			// is placed at the module origin instead.
			if( runbotPlayer.stateBeforeDiying != RunbotPlayer.CHARACTER_STATES.Flying ) {
				if( GameDirector.Instance.currentModule != null && GameDirector.Instance.currentModule.GetPreviousModule() != null ) {
					GameDirector.Instance.currentModule.GetPreviousModule().DisableAllObstacles();
				}
				runbotPlayer.transform.position = GameDirector.Instance.currentModule.transform.position + 
					GameDirector.Instance.currentModule.transform.forward * -5f;
			} else {
				runbotPlayer.transform.position = GameDirector.Instance.currentModule.transform.position;
			}
		}
		lastPosition = runbotPlayer.transform.position;
		
		
		Camera.main.GetComponent<BravoCamera>().smooth = tempSmooth;
		if( GameDirector.Instance.currentModule != null ) {
			GameDirector.Instance.currentModule.DisableAllObstacles();
		} else {
			Debug.LogError( "Current module obstacles couldn't be disabled because there is no current module. Ignore this if you are in developer mode" );
		}
		// Reviving lowers difficulty by one step and gives the player one use of each automatic
		// armor, shield and shoot.
		difficulty.SetValue( difficulty.currentValue - 1 );
		runbotPlayer.UpdateAutoArmor( 1 );
		runbotPlayer.UpdateAutoShield( 1 );
		runbotPlayer.UpdateAutoShoot( 1 );
		
		
		// A flying player has the revive particles at body height and keeps the camera as it is; a
		// grounded player gets them one unit up and has the corner camera reset.
		float altitudeMult = 1f;
		if( runbotPlayer.stateBeforeDiying == RunbotPlayer.CHARACTER_STATES.Flying ) {
			altitudeMult = 0f;
		} else {
			Camera.main.GetComponent<RunbotCamera>().ResetCameraExitFromCorner();
		}
		
		ParticleSystem reviveParticleSystem = PoolManager.Instance
			.GetPool( runbotPlayer.robotParticles.reviveParticles.gameObject ).GetElement( 
				runbotPlayer.transform.position + Vector3.up * altitudeMult, Quaternion.identity 
			).GetComponent<ParticleSystem>() ;
		reviveParticleSystem.gameObject.SetActive( true );
		reviveParticleSystem.Play();
		Camera.main.GetComponent<CameraFade>().StartFade( new Color( 1f, 1f, 1f, 0 ), 0.7f );
		// The state only goes back to RUNNING after the 2.5 second effect, so Update adds no score
		// during the revive.
		yield return new WaitForSeconds( 2.5f );
		runbotPlayer.Revive();
		gameState = GAME_STATE.RUNNING;
		
		hudCamera.Revive();
		BackButtonManager.Instance.ChangeState( BackButtonManager.Instance.gameState );
	}

	public void IntroEnds() {
		runbotPlayer.StartPlaying();
		// Intro mode is only left here when the robot has no head-start afterburner, which is
		// marked by -1; otherwise intro mode stays on after this call.
		if( runbotPlayer.robotSpecs.aheadStartAfterburnerTime == -1f ) {
			Instance.ToggleIntroMode( false );
		}
		GameHud.Instance.Initialize();
		Camera.main.GetComponent<CameraFade>().enabled = true;
		Camera.main.GetComponent<CameraBobbing>().enabled = true;
		Camera.main.GetComponent<RunbotCamera>().InitializeCameraShake();
		gameState = GAME_STATE.RUNNING;
		BackButtonManager.Instance.ChangeState( BackButtonManager.Instance.gameState );
		GetComponent<PursuitVoices>().enabled = true;
		// Intro scene objects are hidden five seconds later, after the camera has moved away.
		Invoke( "DisableIntroAssets", 5 );
		if( music != null ) {
			MusicManager.Instance.Play( music );
		}
		
		introEnd1 = true;
		// The handler is removed again in CommonActionToDoBeforeExit; if an interstitial is
		// already on screen, the game pauses at once instead of waiting for the event.
		AdsManager.Instance.onInterstitialShown += OnInterstitialShown;
		if( AdsManager.Instance.isShowingInterstitial ) {
			OnInterstitialShown();
		}

	}

	private void DisableIntroAssets() {
		if( GameObject.Find( "INTRO" ) != null ) {
			GameObject.Find( "INTRO" ).SetActive( false );
		}
	}

	private void OnInterstitialShown() {
		if( gameState == GAME_STATE.RUNNING ) {
			hudCamera.ForcePause();
		}
	}

	/// <summary>
	/// Does nothing unless the state is REFILLING. A scene with no intro sequences skips straight
	/// to IntroEnds. Otherwise the first game plays sequence1 and later games play sequence2.
	/// Recording can still start in any state.
	/// </summary>
	public void StartPlaying(){
		GetComponent<PursuitVoices>().enabled = false;
		if( gameState == GAME_STATE.REFILLING ) {
			runbotPlayer.InitializePlayerAttributes();
			if(sequence1 == null && sequence2 == null)
			{
				if (!Application.loadedLevelName.Contains("Game"))
				{
					runbotPlayer.GetComponent<Animator>().enabled=true;
				}
				IntroEnds();
				return;

			}

			if(Blackboard.Instance.firstGame)
			{
				if(sequence1 != null)
					sequence1.Play();
			}
			else
			{
				if(sequence2 != null) 
					sequence2.Play();
			}
			
			
			Instance.ToggleIntroMode( true );
			// These snapshots are what COIN_TYPE.Old and GetOldExperience return, so the end
			// screen can compare them with the new totals.
			oldBravoCoins = Blackboard.Instance.saveData.bravoCoins;
			oldPowerItems = Blackboard.Instance.saveData.batteryCells;
			oldExperience = Blackboard.Instance.saveData.playerExperience;
			gameState = GAME_STATE.INTRO;
		}
		
		if( BravoEveryplayManager.Instance != null ) {
			if(BravoEveryplayManager.Instance.enableEveryplay )
				Everyplay.StartRecording();
		}
	}

	public void GameOver() {
		// Repeated death calls are ignored, as is a death after ExitGame has set EXITING.
		if( gameState != GAME_STATE.GAME_OVER && gameState != GAME_STATE.EXITING ) {
			gameState = GAME_STATE.GAME_OVER;
			BackButtonManager.Instance.ChangeState( BackButtonManager.Instance.gameOverGameState );
			if( Blackboard.Instance.firstTime ) {
				// The first-time bonus is added before UpdateGameDataEachTimeWeDie, so it is
				// banked with the same coin multiplier.
				accumulatedPowerItems += powerItemsToAddFirstTime;
			}
			Camera.main.GetComponent<RunbotCamera>().GameOver();
			UpdateGameDataEachTimeWeDie();
			StartCoroutine( GameOverCoroutine() );
			Blackboard.Instance.firstGame = false;
			MusicManager.Instance.SetVolume(0,1);
		}
	}

	private IEnumerator GameOverCoroutine() {
		yield return new WaitForSeconds(gameOverScreenDelay);
		GameHud.Instance.ToggleHud( false );
		GameHud.Instance.OpenGameOver();
	}

	public void Retry( bool _gameEnded ) {
		CommonActionToDoBeforeExit( _gameEnded );
		SceneLoader.LoadScene( Blackboard.Instance.GetRandomLevelName(), false, null );
	}

	/// <summary>
	/// Unknown scene names are logged, but the main menu loads anyway with no direct-jump flag set.
	/// </summary>
	public void ExitGame( string _sceneToExit, bool _gameEnded ) {
		gameState = GAME_STATE.EXITING;
		CommonActionToDoBeforeExit( _gameEnded );
		if( _sceneToExit == "Upgrades" ) {
			MainMenu.goDirectlyToUpgrades = true;
		} else if( _sceneToExit == "Customize" ) {
			MainMenu.goDirectlyToCustomize = true;
		} else if( _sceneToExit != "MainMenu" ) {
			Debug.LogError( "Not recognized scene: " + _sceneToExit );
		}
		
		SceneLoader.LoadScene( "MainMenu", false, null );
	}

	/// <summary>
	/// Shared by Retry and ExitGame. It unsubscribes the interstitial pause, saves once, stops
	/// music and raises onExitGame last.
	/// </summary>
	private void CommonActionToDoBeforeExit( bool _gameEnded ) {
		AdsManager.Instance.onInterstitialShown -= OnInterstitialShown;
		UpdateGameDataOnlyOnce( _gameEnded );
		MusicManager.Instance.Stop();
		Blackboard.Instance.SaveDailyRewardData( Instance.GetDistance() );
		// Returning players without a purchase may get a delayed full-screen ad, unless a video
		// was watched this session. First-time players instead have their battery cells raised to
		// at least the soft cost of the current EnergyPowerCore upgrade level.
		if( !Blackboard.Instance.firstTime ) {
			if( !Blackboard.Instance.saveData.isPurchased && Blackboard.Instance.enableIntersitials && !videoWatched) {
				Debug.Log("AdsManager showing ads");
				StartCoroutine( DelayedShowFullScreenAd( 0.3f ) );
			}
		} else {
			RobotUpgradesDefinition.UpgradeLevelDefinition currentLevelDef = 
				Blackboard.Instance.robotUpgradesDefinition.GetAttributeLevelData( RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore );
			if( Blackboard.Instance.saveData.batteryCells < currentLevelDef.costSoft ) {
				Blackboard.Instance.saveData.batteryCells = currentLevelDef.costSoft;
			}
		}
		BravoAnalytics.Instance.EndTimedEvent( "Playing" );
		if(Blackboard.Instance.adsEnabled){
		Debug.Log("Ads ForceBannerRefresh");
		AdsManager.Instance.ForceBannerRefresh();
		}
		// The watched-video flag lasts for only one exit.
		videoWatched=false;

		if( onExitGame != null ) {
			onExitGame();
		}
	}

	private IEnumerator DelayedShowFullScreenAd( float _delay ) {
		yield return new WaitForSeconds( _delay );
		AdsManager.Instance.ShowFullScreenAd( false, false );
	}

	/// <summary>
	/// Player input is off for the whole intro, and the movement axes are cleared so no held input
	/// carries over. Sun shafts fade in or out only when the quality setting index is exactly 4.
	/// </summary>
	public void ToggleIntroMode( bool _enable ) {
		IntroMode = _enable;
		hudCamera.ToggleIntroMode( _enable );
		runbotPlayer.GetComponent<RobotInput>().enabled = !_enable;
		if( (int)QualitySettingsConfigurator.Instance.currentQualitySetting > 3 &&
		   (int)QualitySettingsConfigurator.Instance.currentQualitySetting < 5 ) {
			activateSunshafts = _enable;
			
			enableSunShaftAnimation = true;
		}
		runbotPlayer.GetComponent<RunBotController>().horizontalAxis = 0f;
		runbotPlayer.GetComponent<RunBotController>().verticalAxis = 0f;

		if( _enable ) {
			runbotPlayer.DisableShield();
		}
	}

	/// <summary>
	/// True only while all three hold: fewer games played than the limit, difficulty below the
	/// limit, and the player not flagged as good.
	/// </summary>
	public bool IsPasiveTutorialMode() {
		bool returnValue = false;
		if( Blackboard.Instance.saveData.timesPlayed < gamesToDisablePasiveMode && 
		   difficulty.currentValue < difficultyToDisablePasiveMode && 
		   	!Blackboard.Instance.saveData.goodPlayer ) {
			returnValue = true;
		}

		
		
		return returnValue;
		
	}

	void OnApplicationPause(bool _pause){
		if (!_pause)
			{
			}
		else
		{
			// Losing focus pauses only an active run, and not while the tutorial is showing.
			if( gameState == GAME_STATE.RUNNING && !Blackboard.Instance.showTutorial) {
				hudCamera.ForcePause();
			}
		}
	}


	//FACEBOOK SCORES Methods -------------------------------------------
	private void ScoresLoaded() {
		// The loop swaps matching entries from both ends to reverse the array, which turns the
		// loaded list into ascending score order.
		_friendProfiles = GameHud.Instance.facebookScores.GetScoresProfile();
		Debug.Log("[FACEBOOK] Scores loaded: "+_friendProfiles.Length);
		
		//Invert order profile,  lower scores first
		int arrayLength = _friendProfiles.Length/2;
		for(int i =0; i< arrayLength; i++)
		{
			FacebookScores.Profile temp = _friendProfiles[i];
			_friendProfiles[i] = _friendProfiles[_friendProfiles.Length-1-i];
			_friendProfiles[_friendProfiles.Length-1-i]=temp;
			
			if(BravoFacebookManager.Instance!= null){
				BravoFacebookManager.Instance.RequestProfilePicture(_friendProfiles[i].id);
			}
			
		}
		
		//DEBUG PRINT
		for(int i =0; i< _friendProfiles.Length; i++)
		{
			// Zero scores come first: the marker index starts past them.
			if(_friendProfiles[i].score == 0)
			{
				_friendProfileShowed++;
			}
			Debug.Log("[FACEBOOK] Friend: "+_friendProfiles[i].name + " "+ _friendProfiles[i].score);
		}
	}
	
	/// <summary>
	/// The index moves forward before any early return, so the player's own profile, or a call with
	/// no module, still uses up that friend and it is never checked again.
	/// </summary>
	private void SetupFriendMark( Module _module, FacebookScores.Profile _profile ) {
		Debug.Log("[FACEBOOK] SETUP FRIEND PROFILE: "+_profile.name +" Index: "+_friendProfileShowed);
		_friendProfileShowed ++;
		if(_profile.id == BravoFacebookManager.UserId) // the user is yourself do not instance
			return;

		if( _module == null ) {
			return;
		}
		
		FacebookFriendMark currentFriendMark = facebookFriendMark.GetComponent<FacebookFriendMark>();
		// Corner modules are swapped for the module before them, so the mark is never placed on a
		// corner piece.
		if( _module.cornerType != Module.CORNER_TYPE.None ) {
			_module = _module.GetPreviousModule();
		}
		if( GameDirector.Instance != null ) {
			// In the flying zone the mark faces up; elsewhere it faces against the module's
			// forward direction.
			if( GameDirector.Instance.currentZone == ModulesManager.ZONE.FLYING ) {
				currentFriendMark.transform.forward = Vector3.up;
			} else {
				currentFriendMark.transform.forward = _module.transform.forward * -1;
			}
		}
		
		AltitudeChangeModule altitudeModule = _module.GetComponentInChildren<AltitudeChangeModule>();
		ChangeZoneTrigger transitionModule = _module.GetComponentInChildren<ChangeZoneTrigger>();
		// The mark is placed 2 units along its facing from the point where the next module
		// attaches. That point comes from an altitude-change module, then a zone-change trigger,
		// or else the module's own attach point.
		if( altitudeModule != null ) {
			currentFriendMark.transform.position = altitudeModule.nextModulePosition.position + 
				currentFriendMark.transform.forward * 2;
		} else if(transitionModule != null)
		{
			currentFriendMark.transform.position = transitionModule._nextModulePosition.position + 
				currentFriendMark.transform.forward * 2;
		}
		else {
			currentFriendMark.transform.position = _module.GetNextModuleAttachPosition( Module.CORNER_TYPE.None ) + 
				currentFriendMark.transform.forward * 2 ;
		}
		// The same referenced mark object is moved and re-initialised for each friend; no new copy
		// is made.
		currentFriendMark.Initialize( _profile );
	}
}
