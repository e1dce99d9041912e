/*
 * Runs the main menu scene. It switches among four screens (main buttons, options, upgrades,
 * customization) by flipping buttons with rotation tweens, and when play is chosen it runs the
 * robot start cutscene and then loads a random level. ChangeState is the hub: Start, the touch
 * handlers and the public back methods all call it, and the currentState it records is read later
 * by Options and by the delayed ToggleMainMenuButtons coroutine. The camera clip played when
 * leaving the main screen is remembered, so the back methods can replay it backwards. Static flags
 * let the previous scene open the menu directly on upgrades or customization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// The screens ChangeState can switch to. The value held in currentState also gates Options and
    /// the delayed hide inside ToggleMainMenuButtons.
    /// </summary>
    private enum MAIN_MENU_STATE
    {
        ShowingMainMenu,
        ShowingOptions,
        ShowingUpgrades,
        ShowingCustomization
    }

    /// <summary>
    /// Static, so it keeps its value across a scene load. When it is set, Start opens customization
    /// and ChangeState skips the button tweens, hides the menu root at once and opens the
    /// customization menu after 1 s.
    /// </summary>
    public static bool goDirectlyToCustomize;
    /// <summary>
    /// Works like goDirectlyToCustomize but for upgrades. It is cleared both in ChangeState's
    /// upgrades branch and in Start, so it affects only one scene load.
    /// </summary>
    public static bool goDirectlyToUpgrades;

    public SpriteBorderButton playButton;
    public SpriteBorderButton upgradesButton;
    public SpriteBorderButton removeAdsButton;
    public SpriteBorderButton inAppButton;
    public SpriteButton optionsButton;
    public SpriteBorderButton moreGamesButton;
    public SpriteButton gameCenterButton;
    public SpriteButton everyPlayButton;

    public SpriteBorderButton soundButton;
    public SpriteBorderButton musicButton;
    public SpriteBorderButton creditsButton;
    public SpriteBorderButton backButton;

    public SpriteBorderButton casualButton;
    public SpriteBorderButton hardcoreButton;

    public SpriteBorderButton customizeButton;
    /// <summary>
    /// When true, Awake skips skin setup and OnEnable deactivates the customize button.
    /// </summary>
    public bool hideCustomizationButton;

    public GameObject mainMenuParent;
    public GameObject upgradesParent;

    public GameObject bonusActive;

    public ParticleSystem[] mainMenuButtonsParticleSystems;
    public GameObject creditsPrefab;

    public Camera hudCamera;

    public GameObject camera3D;

    public Transform facebookParent;

    public NoBannerMoveHelper[] elementsToMoveWithBanner;

    public LensFlare[] flares;
    public Light cellingLight;

    public AudioClip alarmSound;
    public AudioClip enrgyIN;
    public GameObject[] arms;
    public GameObject[] particlesOnStart;
    public AudioClip turnOffLightSounds;
    public AudioClip explosionArmsSound;
    public GameObject robotParticleCrounch;
    public GameObject robotGetEnergy;
    public GameObject dust;
    public GameObject particleAtractor;

    public GameObject dailyRewardBar;

    public CustomizationMenu customizationMenu;
    public GameObject[] mechanicArms;

    /// <summary>
    /// Name of the camera clip that was last played forward when leaving the main screen;
    /// ReverseCameraAnimation replays it backwards. It is set only by the upgrades and
    /// customization branches of ChangeState.
    /// </summary>
    private string latestAnimationCamera = string.Empty;

    /// <summary>
    /// Armed by Play. While it is true, a mouse or touch press seen in Update skips the rest of the
    /// cutscene.
    /// </summary>
    private bool enableJumpCutscene;

    private MAIN_MENU_STATE currentState;

    /// <summary>
    /// Extra delay added to the main buttons' flip-in tweens. It is 0 on the first show;
    /// BackToMainMenu sets it to 0.75 and nothing resets it. With 0.75, the play button starts
    /// turning at 0.75 s and the in-app button at 1.55 s.
    /// </summary>
    private float animationDelayModifier;

    /// <summary>
    /// Reset to false by every ChangeState and set to true only when the in-app button's flip-in
    /// tween completes. Options ignores taps while it is false.
    /// </summary>
    private bool hasTrasitionFinished;

    /// <summary>
    /// Set to true by HideButtons when the play sequence slides the menu off screen.
    /// </summary>
    public bool buttonsHided;

	void Awake()
	{
		// Skins are initialized on the Player-tagged object only when customization is offered and
		// this is not the demo; the bundle events below are subscribed in every case.
		if(!hideCustomizationButton && !Blackboard.Instance.demoVersion)
		{
			SkinsManager.Instance.Initialize(GameObject.FindWithTag("Player").transform, false);
		}
		
		// Both handlers unsubscribe themselves on the first result, so each fires at most once per
		// scene.
		SkinsManager.Instance.BundleDownloadedEvent += new SkinsManager.BundleDownloadedHandler(BundleDownloaded);
		SkinsManager.Instance.BundleDownloadError += new SkinsManager.BundleDownloadErrorHandler(BundleError);
	}
	
	private void OnDestroy()
	{
		// Also detaches here in case no bundle result arrived before the object is destroyed;
		// removing a delegate that is no longer attached has no effect on a C# event.
		SkinsManager.Instance.BundleDownloadedEvent -= new SkinsManager.BundleDownloadedHandler(BundleDownloaded);
		SkinsManager.Instance.BundleDownloadError -= new SkinsManager.BundleDownloadErrorHandler(BundleError);
	}
	
	private void BundleDownloaded(AssetBundle _bundle)
	{
		SkinsManager.Instance.BundleDownloadedEvent -= new SkinsManager.BundleDownloadedHandler(BundleDownloaded);
		SkinsManager.Instance.BundleDownloadError -= new SkinsManager.BundleDownloadErrorHandler(BundleError);
		
		// The robot is hidden only when the save records a non-default body or armor skin, or any
		// armor at all, and SkinsManager is still building a texture.
		if((!string.IsNullOrEmpty(Blackboard.Instance.saveData.currentBodySkin)
		   && Blackboard.Instance.saveData.currentBodySkin != SkinsManager.DEFAULT_MATERIAL) 
		   || (!string.IsNullOrEmpty(Blackboard.Instance.saveData.currentArmorSkin)
		   && Blackboard.Instance.saveData.currentArmorSkin != SkinsManager.DEFAULT_MATERIAL) 
		   || !string.IsNullOrEmpty(Blackboard.Instance.saveData.currentArmor))
		{
			if(SkinsManager.Instance.IsGeneratingATexture())
			{
				((CustomizationMenu) GameObject.FindObjectOfType(typeof(CustomizationMenu))).HideRobot(true);
			}
		}
	}
	
	private void BundleError()
	{
		// Only detaches both handlers, so neither one fires again.
		SkinsManager.Instance.BundleDownloadedEvent -= new SkinsManager.BundleDownloadedHandler(BundleDownloaded);
		SkinsManager.Instance.BundleDownloadError -= new SkinsManager.BundleDownloadErrorHandler(BundleError);
	}
	
	public GameObject getDailyReward()
	{
		// Returns null when no active object has this name; Start treats a non-null result as a
		// popup that is showing.
		return GameObject.Find("DailyReward");
	}
	
	public bool getFacebookPopUp()
	{
		GameObject popup = GameObject.Find("FacebookPopUp");
		
		// If no FacebookPopUp object is found this returns false; otherwise it returns the
		// reminder component's Enabled flag.
		if(popup != null)
		{
			return popup.GetComponent<FacebookLogingPopupReminder>().Enabled;
		}
		
		return false;
	}
	
	public bool getMigrationPopup()
	{
		GameObject popup = GameObject.Find("MigrationPopUp");
		
		// Reports the popup's own active flag, ignoring its parents.
		if(popup != null)
		{
			return popup.activeSelf;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// The upgrades flag is cleared after ChangeState, so ChangeState takes the immediate path
	/// when the flag was set before this scene loaded.
	/// </summary>
	private void Start()
	{
		if(goDirectlyToUpgrades)
		{
			ChangeState(MAIN_MENU_STATE.ShowingUpgrades);
			goDirectlyToUpgrades = false;
		}
		else
		{
			if(goDirectlyToCustomize)
			{
				ChangeState(MAIN_MENU_STATE.ShowingCustomization);
			}
			else
			{
				// If the migration, daily reward or Facebook popup is up, isPopUpEnabled is true.
				// The back-button manager is then left in its current state instead of being
				// switched to the main-menu state.
				ChangeState(MAIN_MENU_STATE.ShowingMainMenu, getMigrationPopup() || getDailyReward() != null
				            || getFacebookPopUp());
			}
		}
		
		// The option buttons start edge-on (90° around Y), so their first flip-in rotates them to
		// face the camera.
		backButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
		creditsButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
		soundButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
		musicButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);

		// The casual and hardcore buttons start inactive; Play later slides them off screen.
		casualButton.gameObject.SetActive(false);
		hardcoreButton.gameObject.SetActive(false);

		InitializeFacebook();

		SoundManager.Instance.SetVolume(Blackboard.Instance.saveData.soundVolume);
		SoundManager.Instance.PrepareAudioSources();
	}

	void OnEnable()
	{
		playButton.onTouch += PlayButton;
		upgradesButton.onTouch += Upgrades;
		// The options and Everyplay buttons react on touch-up; the other buttons react on touch.
		optionsButton.onTouchUp += Options;
		moreGamesButton.onTouch += MoreGames;

		soundButton.onTouch += Sound;
		musicButton.onTouch += Music;
		creditsButton.onTouch += Credits;
		backButton.onTouch += BackToMainMenu;

		casualButton.onTouch += PlayCasual;
		hardcoreButton.onTouch += PlayHardcore;

		customizeButton.onTouch += CustomizeButton;

		everyPlayButton.onTouchUp += EveryPlayButton;

		inAppButton.onTouch += InAppButton;

		if(hideCustomizationButton)
		{
			customizeButton.gameObject.SetActive(false);
		}

		if(BravoShop.Instance != null)
		{
			BravoShop.Instance.onPurchaseSuccesfull += OnPurchaseSuccesful;
		}

		// The Everyplay button is hidden only when the manager exists and reports Everyplay
		// disabled; if there is no manager, the button stays.
		if(BravoEveryplayManager.Instance != null && !BravoEveryplayManager.Instance.enableEveryplay)
		{
			everyPlayButton.gameObject.SetActive(false);
		}
	}

	void OnDisable()
	{
		playButton.onTouch -= PlayButton;
		upgradesButton.onTouch -= Upgrades;
		optionsButton.onTouchUp -= Options;
		moreGamesButton.onTouch -= MoreGames;

		soundButton.onTouch -= Sound;
		musicButton.onTouch -= Music;
		creditsButton.onTouch -= Credits;
		backButton.onTouch -= BackToMainMenu;

		casualButton.onTouch -= PlayCasual;
		hardcoreButton.onTouch -= PlayHardcore;

		customizeButton.onTouch -= CustomizeButton;

		everyPlayButton.onTouchUp -= EveryPlayButton;

		// The shop subscription is removed only when a shop instance exists, which matches the
		// guard in OnEnable.
		if(BravoShop.Instance != null)
		{
			BravoShop.Instance.onPurchaseSuccesfull -= OnPurchaseSuccesful;
		}
	}

	/// <summary>
	/// The state and the transition flag are set before any tween starts. In every branch, a
	/// rotation of (0,90,0) turns a button edge-on and (0,0,0) makes it face the camera, each over
	/// 0.2 s with staggered delays that produce a cascade.
	/// </summary>
	private void ChangeState(MAIN_MENU_STATE _stateToChange, bool isPopUpEnabled = false)
	{
		currentState = _stateToChange;
		hasTrasitionFinished = false;

		switch(_stateToChange)
		{
			case MAIN_MENU_STATE.ShowingMainMenu:
				if(!isPopUpEnabled)
				{
					BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.mainMenuState);
				}

				// Main buttons are reactivated through the coroutine after its zero wait, so they
				// are active before their flip-in tweens begin.
				StartCoroutine(ToggleMainMenuButtons(true, 0.0f));

				upgradesParent.SetActive(false);
				mainMenuParent.SetActive(true);

				Go.to(soundButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.0f));
				Go.to(musicButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.2f));
				Go.to(creditsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.4f));
				Go.to(moreGamesButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.6f));
				Go.to(backButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.8f));

				// The main buttons are snapped edge-on before tweening, so they always rotate in
				// from 90° no matter where an earlier exit tween left them.
				playButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
				upgradesButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
				removeAdsButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
				inAppButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);

				customizeButton.transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);

				Go.to(playButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.0f + animationDelayModifier));
				Go.to(upgradesButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.2f + animationDelayModifier));

				Go.to(customizeButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.4f + animationDelayModifier));

				Go.to(removeAdsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.6f + animationDelayModifier));
				// Only this final tween calls TransitionFinished. With a modifier of 0 it
				// completes 1.0 s after the change (0.8 delay + 0.2 duration); with 0.75 it
				// completes at 1.75 s.
				Go.to(inAppButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.8f + animationDelayModifier).onComplete(TransitionFinished));

				// The Game Center, Everyplay and options buttons turn at a fixed 0.5 s delay,
				// unaffected by animationDelayModifier.
				Go.to(gameCenterButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.5f));
				Go.to(everyPlayButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.5f));

				Go.to(optionsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.5f));


				foreach(ParticleSystem tempParticleSystem in mainMenuButtonsParticleSystems)
				{
					tempParticleSystem.Play();
				}

				// The remove-ads button is deactivated on every main-screen show, after its
				// flip-in tween has been queued.
				DisableRemoveAdsButtons();

				// The option buttons are deactivated 1.5 s later. Their flip-out tweens end by 1.0
				// s (the last starts at 0.8 s).
				StartCoroutine(ToggleOptionButtons(false, 1.5f));

				ToggleMechanicArmsAnimation(true);
				break;

			case MAIN_MENU_STATE.ShowingOptions:
				BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.optionsMainMenuState);

				StartCoroutine(ToggleOptionButtons(true, 0.0f));

				// Main buttons flip out between 0 and 0.6 s, and the option buttons flip in
				// between 0.7 and 1.3 s.
				Go.to(playButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)));
				Go.to(upgradesButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.1f));
				Go.to(customizeButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.2f));

				Go.to(removeAdsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.3f));
				Go.to(inAppButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.4f));

				Go.to(soundButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.7f));
				Go.to(musicButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.8f));
				Go.to(creditsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(0.9f));
				Go.to(moreGamesButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(1.0f));
				Go.to(backButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 0.0f, 0.0f)).setDelay(1.1f));

				// Any saved volume above zero counts as on. The lookup includes inactive children
				// because these buttons may still be inactive at this point.
				if(Blackboard.Instance.saveData.soundVolume > 0.0f)
				{		
					soundButton.GetComponentsInChildren<BravoTextMesh>(true)[0].SetKey("SOUND_ON");
				}
				else
				{
					soundButton.GetComponentsInChildren<BravoTextMesh>(true)[0].SetKey("SOUND_OFF");
				}

				if(Blackboard.Instance.saveData.musicVolume > 0.0f)
				{
					musicButton.GetComponentsInChildren<BravoTextMesh>(true)[0].SetKey("MUSIC_ON");
				}
				else
				{
					musicButton.GetComponentsInChildren<BravoTextMesh>(true)[0].SetKey("MUSIC_OFF");
				}

				// Main buttons are deactivated 1.5 s later. ToggleMainMenuButtons skips this if
				// the state has returned to the main screen by then, for example after a quick
				// back press.
				StartCoroutine(ToggleMainMenuButtons(false, 1.5f));

				// Stop followed by Clear also removes particles that were already emitted, not
				// just new emission.
				foreach(ParticleSystem tempParticleSystem in mainMenuButtonsParticleSystems)
				{
					tempParticleSystem.Stop();
					tempParticleSystem.Clear();
				}
				break;

			case MAIN_MENU_STATE.ShowingCustomization:
				BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.customizeMainMenuState);
				
				facebookParent.gameObject.SetActive(false);

				// When customization is entered from another scene, the menu root is hidden at
				// once. Otherwise the buttons flip out (the options button is hidden immediately)
				// and the menu opens at 1.1 s, after the last exit tweens have ended at 0.9 s.
				if(goDirectlyToCustomize)
				{
					mainMenuParent.SetActive(false);
					Invoke("EnableCustomizationMenu", 1.0f);
				}
				else
				{
					optionsButton.gameObject.SetActive(false);
					Go.to(playButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)));
					Go.to(upgradesButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.1f));
					Go.to(customizeButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.2f));
					
					Go.to(removeAdsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.3f));
					Go.to(inAppButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.4f));
					
					Go.to(gameCenterButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.7f));
					Go.to(everyPlayButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.7f));
					
					Invoke("EnableCustomizationMenu", 1.1f);
				}

				foreach(ParticleSystem tempParticleSystem in mainMenuButtonsParticleSystems)
				{
					tempParticleSystem.Stop();
					tempParticleSystem.Clear();
				}

				latestAnimationCamera = "ToCustomizationCamera";
				// Speed is set back to 1 because ReverseCameraAnimation leaves this clip at -1.
				camera3D.animation["ToCustomizationCamera"].speed = 1.0f;
				camera3D.animation.Play("ToCustomizationCamera");

				// The mechanic arms are reset to their first frame and stopped while customization
				// is shown.
				ToggleMechanicArmsAnimation(false);
				break;

			case MAIN_MENU_STATE.ShowingUpgrades:
				BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.upgradesMainMenuState);

				facebookParent.gameObject.SetActive(false);
				
				// The flag is cleared here as well as in Start, so a later tap on the upgrades
				// button takes the tweened path.
				if(goDirectlyToUpgrades)
				{
					goDirectlyToUpgrades = false;
					mainMenuParent.SetActive(false);
					Invoke("EnableUpgradesMenu", 1.0f);
				}
				else
				{
					Go.to(playButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)));
					Go.to(upgradesButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.1f));
					Go.to(customizeButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.2f));
					
					Go.to(removeAdsButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.3f));
					Go.to(inAppButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.4f));
					
					Go.to(gameCenterButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.7f));
					Go.to(everyPlayButton.transform, 0.2f, new TweenConfig().rotation(new Vector3(0.0f, 90.0f, 0.0f)).setDelay(0.7f));
					
					Invoke("EnableUpgradesMenu", 1.1f);
				}

				// Upgrades uses the camera's default clip rather than a named clip; its name is
				// stored so the reverse can target it.
				latestAnimationCamera = camera3D.animation.clip.name;
				camera3D.animation[camera3D.animation.clip.name].speed = 1.0f;
				camera3D.animation.Play();

				foreach(ParticleSystem tempParticleSystem in mainMenuButtonsParticleSystems)
				{
					tempParticleSystem.Stop();
					tempParticleSystem.Clear();
				}
				break;
		}
	}

	void Update()
	{
		// A tap while the cutscene is armed stops every coroutine on this object, including
		// PlayDelayed, and loads a level at once. This path does not reach the SaveGame call at
		// the end of PlayDelayed.
		if(enableJumpCutscene && Input.GetMouseButtonDown(0))
		{
			enableJumpCutscene = false;
			StopAllCoroutines();
			SceneLoader.LoadScene(Blackboard.Instance.GetRandomLevelName());
		}
	}

	private void PlayButton(InputManager.TouchCollision _collisionInfo)
	{
		// BackFromUpgrades calls this with null collision info; neither Play nor HideButtons reads
		// it.
		Play();

		HideButtons();
	}

	private void Play()
	{
		// Purchase totals are read once and reused in every analytics event below.
		int totalInAppPurchases = Blackboard.Instance.saveData.numberOfPurchases;
		int totalPowerUpPurchases = Blackboard.Instance.saveData.robotUpgrades.Count;
		int totalCustomizationPurchases = Blackboard.Instance.saveData.customization.Count;

		// These GA events log the counters before this play's increments. Example: with
		// timesPlayed 4 and casualCounter 2, GA logs 4 and 2, the relational event below logs
		// CasualPlays 3 and TotlalPlays 4, and timesPlayed then becomes 5.
		BravoAnalytics.Instance.LogGAEvent("Main Menu:Total Plays", Blackboard.Instance.saveData.timesPlayed);
		BravoAnalytics.Instance.LogGAEvent("Main Menu:Casual Plays", Blackboard.Instance.saveData.casualCounter);
		BravoAnalytics.Instance.LogGAEvent("Main Menu:Hardcore Plays", Blackboard.Instance.saveData.hardcoreCounter);
		BravoAnalytics.Instance.LogGAEvent("Main Menu:Rank", Blackboard.Instance.GetPlayerRank());

		BravoAnalytics.Instance.LogGAEvent("Main Menu:Inapp Purchases", totalInAppPurchases);
		BravoAnalytics.Instance.LogGAEvent("Main Menu:Game Purchases", totalPowerUpPurchases);
		BravoAnalytics.Instance.LogGAEvent("Main Menu:Customization Purchases", totalCustomizationPurchases);

		// The mode comes from the Blackboard flag, which PlayCasual and PlayHardcore set before
		// calling Play.
		if(Blackboard.Instance.hardcodeDifficultyEnabled)
		{
			Blackboard.Instance.saveData.hardcoreCounter++;
			BravoAnalytics.Instance.LogGAEvent("Main Menu:Mode:Hardcore");

			BravoAnalytics.Instance.LogRelationalEvent("PlayButton", new Dictionary<string, string>() { { "Mode", "Hardcore" } }, new Dictionary<string, float>()
			  {
				  { "TotlalPlays", Blackboard.Instance.saveData.timesPlayed },
				  { "CasualPlays", Blackboard.Instance.saveData.casualCounter },
				  { "HardcorePlays", Blackboard.Instance.saveData.hardcoreCounter },
				  { "Rank", Blackboard.Instance.GetPlayerRank() },
				  { "InApp Purchases", totalInAppPurchases },
				  { "Game Purchases", totalPowerUpPurchases },
				  { "Customization Purchases", totalCustomizationPurchases }
			 });
		}
		else
		{
			Blackboard.Instance.saveData.casualCounter++;
			BravoAnalytics.Instance.LogGAEvent("Main Menu:Mode:Casual");

			BravoAnalytics.Instance.LogRelationalEvent("PlayButton", new Dictionary<string, string>() { { "Mode", "Casual" } }, new Dictionary<string, float>()
			  {
				  { "TotlalPlays", Blackboard.Instance.saveData.timesPlayed },
				  { "CasualPlays", Blackboard.Instance.saveData.casualCounter },
				  { "HardcorePlays", Blackboard.Instance.saveData.hardcoreCounter },
				  { "Rank", Blackboard.Instance.GetPlayerRank() },
				  { "InApp Purchases", totalInAppPurchases },
				  { "Game Purchases", totalPowerUpPurchases },
				  { "Customization Purchases", totalCustomizationPurchases }
			 });
		}

		Blackboard.Instance.saveData.timesPlayed++;

		// The tap-to-skip check is armed before the cutscene coroutine starts, so a tap on the
		// very next frame already skips it.
		enableJumpCutscene = true;
		StartCoroutine(PlayDelayed());
		// Both mode buttons slide 5000 units sideways relative to their current positions, over 1
		// s.
		Go.to(hardcoreButton.transform, 1.0f, new TweenConfig().position(Vector3.right * 5000.0f, true));
		Go.to(casualButton.transform, 1.0f, new TweenConfig().position(Vector3.left * 5000.0f, true));
	}

	/// <summary>
	/// Cutscene timeline: effects start at 0 s, the explosion happens at 2.8 s, the lights flicker
	/// for 0.15 s, and 1.4 s after that the game is saved and a level loaded, about 4.35 s in all.
	/// </summary>
	private IEnumerator PlayDelayed()
	{
		(FindObjectOfType(typeof(RotateObject)) as RotateObject).RotateObjectToOriginalPosition(10.0f);

		// HUD input is blocked so no other menu button reacts. Update reads Input directly, so
		// tap-to-skip still works.
		hudCamera.GetComponent<InputManager>().ignoreInput = true;

		particleAtractor.SetActive(true);

		robotGetEnergy.SetActive(true);

		SoundManager.Instance.Play2DSound(enrgyIN);
		SoundManager.Instance.Play2DSound(turnOffLightSounds);

		// The alarm sound is skipped when the loaded language is Japanese.
		if (LocalizationManager.getInstance().getLanguageLoaded() != "Japanese") 
		{
			SoundManager.Instance.Play2DSound(alarmSound);
		}
		
		foreach(LensFlare tempFlare in flares)
		{
			tempFlare.color = Color.red;
		}

		cellingLight.color = Color.red;
		cellingLight.intensity = 5.0f;

		// MenuStart is held true for the 2.8 s wait and then cleared.
		GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>().SetBool("MenuStart", true);
		
		yield return new WaitForSeconds(2.8f);

		camera3D.animation.Play("ShakeExplosion");
		GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>().SetBool("MenuStart", false);

		robotParticleCrounch.SetActive(true);

		// This stops this object's own AudioSource, not the clips started through SoundManager.
		audio.Stop();

		foreach(GameObject tempGameObject in arms)
		{
			tempGameObject.animation.Stop();
			tempGameObject.rigidbody.isKinematic = false;
			// Each arm stops animating, becomes physics-driven, and gets a sideways impulse
			// between -100 and 100 on X.
			tempGameObject.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, 0.0f) * 100.0f, ForceMode.Impulse);
		}

		SoundManager.Instance.Play2DSound(explosionArmsSound, 1.0f, 0.0f, 0.5f);

		particleAtractor.SetActive(false);

		foreach(GameObject tempGameObject in particlesOnStart)
		{
			tempGameObject.SetActive(true);
		}

		// Flares off and ceiling light at 0 for 0.15 s, then both come back with intensity 6,
		// giving a flicker.
		foreach(LensFlare tempFlare in flares)
		{
			tempFlare.gameObject.SetActive(false);
		}

		cellingLight.intensity = 0.0f;

		yield return new WaitForSeconds(0.15f);

		foreach(LensFlare tempFlare in flares)
		{
			tempFlare.gameObject.SetActive(true);
		}

		cellingLight.intensity = 6.0f;

		yield return new WaitForSeconds(1.4f);

		Blackboard.Instance.SaveGame();
		SceneLoader.LoadScene(Blackboard.Instance.GetRandomLevelName());
	}

	private void Upgrades(InputManager.TouchCollision _collisionInfo)
	{
		ChangeState(MAIN_MENU_STATE.ShowingUpgrades);
	}

	private void CustomizeButton(InputManager.TouchCollision _collisionInfo)
	{
		ChangeState(MAIN_MENU_STATE.ShowingCustomization);
	}

	private void Options(InputManager.TouchCollision _collisionInfo)
	{
		// Options is ignored unless the main screen is showing and its flip-in cascade has
		// completed.
		if(currentState == MAIN_MENU_STATE.ShowingMainMenu && hasTrasitionFinished)
		{
			ChangeState(MAIN_MENU_STATE.ShowingOptions);
		}
	}

	private void MoreGames(InputManager.TouchCollision _collisionInfo)
	{
	}

	private void EveryPlayButton(InputManager.TouchCollision _collisionInfo)
	{
		// Everyplay opens only when the current quality setting is above Low.
		if(QualitySettingsConfigurator.Instance.currentQualitySetting > QualitySettingsConfigurator.Quality.Low)
		{
			Everyplay.Show();
			BravoAnalytics.Instance.LogGAEvent("Everyplay:Open");
			BravoAnalytics.Instance.LogEvent("EveryplayOpenWindow", false);
		}
	}

	private void Sound(InputManager.TouchCollision _collisionInfo)
	{
		// SetSoundState toggles the setting, and its return value picks the label. The analytics
		// events then log the new volume.
		if(Blackboard.Instance.SetSoundState())
		{
			soundButton.GetComponentInChildren<BravoTextMesh>().SetKey("SOUND_ON");
		}
		else
		{
			soundButton.GetComponentInChildren<BravoTextMesh>().SetKey("SOUND_OFF");
		}

		BravoAnalytics.Instance.LogGAEvent("Options:Sound", Blackboard.Instance.saveData.soundVolume);
		BravoAnalytics.Instance.LogEventWithParameters("Sound", new Dictionary<string, string>() { { "Value", Blackboard.Instance.saveData.soundVolume.ToString() } }, false);
	}

	private void Music(InputManager.TouchCollision _collisionInfo)
	{
		if(Blackboard.Instance.SetMusicState())
		{
			musicButton.GetComponentInChildren<BravoTextMesh>().SetKey("MUSIC_ON");
		}
		else
		{
			musicButton.GetComponentInChildren<BravoTextMesh>().SetKey("MUSIC_OFF");
		}

		BravoAnalytics.Instance.LogGAEvent("Options:Music", Blackboard.Instance.saveData.musicVolume);
		BravoAnalytics.Instance.LogEventWithParameters("Music", new Dictionary<string, string>() { { "Value", Blackboard.Instance.saveData.musicVolume.ToString() } }, false);
	}

	private void Credits(InputManager.TouchCollision _collisionInfo)
	{
		BravoAnalytics.Instance.LogGAEvent("Credits");
		BravoAnalytics.Instance.LogEvent("Credits", false);
		// HUD input stays ignored after this point; this class does not restore it, and it keeps
		// no reference to the spawned credits object.
		hudCamera.GetComponent<InputManager>().ignoreInput = true;
		Instantiate(creditsPrefab);
	}

	private void BackToMainMenu(InputManager.TouchCollision _collisionInfo)
	{
		BackToMainMenu();
	}

	public void BackToMainMenu()
	{
		// Does nothing when the main screen is already showing. Otherwise it applies the 0.75 s
		// delay to all later main-screen shows.
		if(currentState != MAIN_MENU_STATE.ShowingMainMenu)
		{
			animationDelayModifier = 0.75f;
			ChangeState(MAIN_MENU_STATE.ShowingMainMenu);
		}
	}

	private void PlayCasual(InputManager.TouchCollision _collisionInfo)
	{
		// The difficulty is written to the Blackboard before Play, because Play branches on it.
		Blackboard.Instance.hardcodeDifficultyEnabled = false;
		Play();
	}

	private void PlayHardcore(InputManager.TouchCollision _collisionInfo)
	{
		Blackboard.Instance.hardcodeDifficultyEnabled = true;
		Play();
	}

	private void InAppButton(InputManager.TouchCollision _collisionInfo)
	{
		BravoShop.Instance.Open("Main menu");
	}

	private void HideButtons()
	{
		buttonsHided = true;
		// Both roots slide 5000 units sideways over 1 s, relative to their current positions.
		Go.to(mainMenuParent.transform, 1.0f, new TweenConfig().position(Vector3.right * 5000.0f, true));
		Go.to(facebookParent.transform, 1.0f, new TweenConfig().position(Vector3.left * 5000.0f, true));
	}

	private void ShopReady()
	{

	}

	private void InitializeFacebook()
	{

	}

	/// <summary>
	/// Called by name through Invoke, so renaming this method stops the upgrades menu from opening
	/// without any compile error.
	/// </summary>
	private void EnableUpgradesMenu()
	{
		mainMenuParent.SetActive(false);
		upgradesParent.SetActive(true);
	}

	/// <summary>
	/// Also called by name through Invoke, with the same renaming risk as EnableUpgradesMenu.
	/// </summary>
	private void EnableCustomizationMenu()
	{
		customizationMenu.Open();
		mainMenuParent.SetActive(false);
	}

	public void BackFromUpgrades(bool _goToPLayDirectly)
	{
		// The camera is reversed first. If the flag asks to play directly, the game starts without
		// the menu being restored; otherwise the main screen is shown.
		ReverseCameraAnimation();

		if(!_goToPLayDirectly)
		{
			facebookParent.gameObject.SetActive(true);
			ChangeState(MAIN_MENU_STATE.ShowingMainMenu);
		}
		else
		{
			PlayButton(null);
		}
	}

	public void BackFromCustomization()
	{
		facebookParent.gameObject.SetActive(true);
		// Unlike BackFromUpgrades, this shows the main screen before reversing the camera.
		ChangeState(MAIN_MENU_STATE.ShowingMainMenu);

		ReverseCameraAnimation();
	}

	private void ReverseCameraAnimation()
	{
		// A speed of -1 starting at the clip's length plays the clip back to its first frame. This
		// expects a clip name stored by an earlier upgrades or customization show.
		camera3D.animation[latestAnimationCamera].speed = -1.0f;
		camera3D.animation[latestAnimationCamera].time = camera3D.animation[latestAnimationCamera].length;
		camera3D.animation.Play(latestAnimationCamera);
	}

	private void DisableRemoveAdsButtons()
	{
		removeAdsButton.gameObject.SetActive(false);
	}

	private void MoveHudBasedOnBanner()
	{
		if(Application.isEditor)
		{
			Vector3 screenOrigin = hudCamera.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));

			foreach(NoBannerMoveHelper tempGameObject in elementsToMoveWithBanner)
			{
				float quantity = tempGameObject.quantity;

				tempGameObject.transform.position = new Vector3(tempGameObject.transform.position.x, screenOrigin.y + quantity, tempGameObject.transform.position.z);
			}
		}
	}

	private IEnumerator ToggleOptionButtons(bool _option, float _time)
	{
		yield return new WaitForSeconds(_time);

		// Toggles only the sound, music, credits and back buttons; the more-games button is not
		// included.
		soundButton.gameObject.SetActive(_option);
		musicButton.gameObject.SetActive(_option);
		creditsButton.gameObject.SetActive(_option);
		backButton.gameObject.SetActive(_option);
	}

	private IEnumerator ToggleMainMenuButtons(bool _option, float _time)
	{
		yield return new WaitForSeconds(_time);

		// A delayed hide is cancelled when the state is back on the main screen after the wait.
		if(!_option && currentState == MAIN_MENU_STATE.ShowingMainMenu)
		{
			yield break;
		}

		playButton.gameObject.SetActive(_option);
		upgradesButton.gameObject.SetActive(_option);
		if (Blackboard.Instance.adsEnabled)
		{
		}
		inAppButton.gameObject.SetActive(_option);
		optionsButton.gameObject.SetActive(_option);
	}

	private void TransitionFinished(AbstractTween _tween)
	{
		hasTrasitionFinished = true;
	}

	private void OnPurchaseSuccesful(BravoShopItem _bravoShopItem)
	{
		// Refreshes the experience display on the upgrades menu after any successful purchase.
		upgradesParent.GetComponent<UpgradesMenu>().SetExperience();
	}

	public void ToggleMechanicArmsAnimation(bool _enable)
	{
		foreach(GameObject tempGameObject in mechanicArms)
		{
			if(_enable)
			{
				// Enabling plays each arm's default clip.
				tempGameObject.animation.Play();
			}
			else
			{
				// Disabling samples every clip of the arm at time 0 and then stops it; when an arm
				// has several clips, the last one sampled sets the pose.
				foreach(AnimationState tempState in tempGameObject.animation)
				{
					tempGameObject.SampleAnimation(tempGameObject.animation.GetClip(tempState.name), 0.0f);
				}
				tempGameObject.animation.Stop();
			}
		}
	}
}
