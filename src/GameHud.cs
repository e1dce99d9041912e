/*
 * Drives the in-run HUD: life bar, distance counter, consumable charge widgets, shield and pause
 * buttons, multiplier display, damage and flash effects, and the intro and game-over transitions.
 * Awake registers the static Instance and reads the tagged player and its LifeModule. Initialize
 * must then run to set up the charge widgets, record the damage sprites' colours and positions,
 * and start AppearAnimation. Update reads the player's life on every unpaused frame. Go tweens
 * animate BarHeight, DamageEffect and DamageEffectScreenFlash by property name, so those setters
 * are where the visuals change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameHud : MonoBehaviour 
{
	//==========================================================================================
	// Propertties:
	//==========================================================================================
	public static GameHud 				Instance 					{ get; protected set;}

	public Transform					hudParent;

	public GameOverHud					gameOver;
	public PreGameOver					preGameOver;
	public BravoText 					meters;
	public BravoText					overdriveSeconds;

	public GameObject					consumablePropertiesParent;
	public SpriteButton 				shield;
	public SpriteBorderButton			pauseButton;
	public PauseMenu					pauseMenu;
	public Transform					upperBar;
	public Transform					lowerBar;

	public HudFillableElements			armorCharges;
	public HudFillableElements			shieldCharges;
	public HudFillableElements			shootsCharges;

	public exSpriteBorder				lifeBar;
	
	public Transform[]					elementsToMoveWithBanner;
	public float						quantityToMoveIfNoBanner;

	public Transform[]					animatedTexts;	

	/// <summary>
	/// Tweened by name from AppearAnimation; the setter copies each value straight onto the life
	/// bar height.
	/// </summary>
	public float						BarHeight {
		get { return barHeight; }
		set {
				barHeight 			= value;
				lifeBar.height 		= value;
		}
	}

	public exSprite[]					affectOnDamage;
	public Gradient						damageGradient;

	float								damageEffect;
	/// <summary>
	/// Each set colours every sprite in affectOnDamage from damageGradient at that value and picks
	/// fresh noise between 0.3 and 1, so a running tween re-randomises the noise on every update.
	/// </summary>
	public float						DamageEffect {
		get { return damageEffect; }
		set {
			damageEffect = value;
			foreach (exSprite _border in affectOnDamage)
			{
				ApplyHudColorAndNoise(_border, damageGradient.Evaluate(value), UnityEngine.Random.Range(0.3f, 1f));
			}
		}
	}
	
	public Renderer						damageFlash;
	public Refill						refill;
	public FacebookScores				facebookScores;

	float								damageFlashEffect;
	/// <summary>
	/// Uses damageShieldFlashColor when the last DoDamageEffect call was for a shield hit and
	/// damageFlashColor otherwise, with the alpha replaced by the value.
	/// </summary>
	public float						DamageEffectScreenFlash {
		get { return damageFlashEffect; }
		set {
			damageFlashEffect = value;
			Color _color = damageFlashColor;
			if (shieldDamage)
				_color = damageShieldFlashColor;

			_color.a = value;
			damageFlash.material.color 		= _color;
		}
	}
	
	public Color						metersColor;

	public GameObject					pasiveLeftArrow;
	public GameObject					pasiveRightArrow;
	public GameObject					pasiveUpArrow;
	public GameObject					pasiveDownArrow;
	public NewRankWindow				rankReatchedUpgradeAvailible;

	public RechargeItemPopUp			rechargeItemPopUp;

	//==========================================================================================
	// Variables:
	//==========================================================================================
	private RunbotPlayer				runbotPlayer;
	private LifeModule					playerLifeModule;

	Vector3 							upperBarOriginalPosition;
	Vector3 							lowerBarOriginalPosition;

	private float						barHeight;
	private float 						originalLifeBarHeight;
	
	private bool						appearAnimationEnded;
	
	private float 						timeBetweenRandoms;
	
	/// <summary>
	/// Makes the first ToggleHud call take a different path; see ToggleHud.
	/// </summary>
	bool								toggleHudFirstTime			= true;
	
	/// <summary>
	/// Filled by Initialize in step with affectOnDamage, so DoDamageEffectCompleted can restore
	/// each sprite to the colour and local position it had then.
	/// </summary>
	private Color[]						originalColors;
	private Vector3[]					originalPositions;
	
	Tween								damageEffectTween;
	Tween								damageFlashTween;
	
	public Color						damageFlashColor;
	public Color						damageShieldFlashColor;

	public EasyFontTextMesh				multiplierText;
	public Renderer						multiplierFillBarRenderer;
	//==========================================================================================
	// Methods:																			   
	//==========================================================================================
	void OnDestroy()
	{
		Instance = null;
	}
	
	void Awake()
	{
		Instance 						= this;

		// World positions restored after the intro bars slide out.
		upperBarOriginalPosition		= upperBar.position;
		lowerBarOriginalPosition		= lowerBar.position;

		// Stored before AppearAnimation zeroes the height, so it is the full-life height used by
		// Update and the appear tween.
		originalLifeBarHeight			= lifeBar.height;
		// Requires an object tagged Player that carries a RunbotPlayer. Both references are kept
		// for the HUD's lifetime.
		runbotPlayer 					= GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();
		playerLifeModule				= runbotPlayer.GetComponent<LifeModule>();

		damageFlash.enabled 			= false;

		meters.SetColor(metersColor);
	}
	
	public void Initialize()
	{
		ToggleHud(true);
		MoveHudBasedOnBanner();
		
		originalColors					= new Color[affectOnDamage.Length];
		for (int i = 0; i < affectOnDamage.Length; i ++)
		{
			originalColors[i] 			= affectOnDamage[i].color;
		}
		
		originalPositions				= new Vector3[affectOnDamage.Length];
		for (int i = 0; i < affectOnDamage.Length; i ++)
		{
			originalPositions[i]		= affectOnDamage[i].transform.localPosition;
		}

		// The consumables panel is hidden only when the robot has no charges of any of the three
		// kinds. Each kind is then set up from its max and current count, or hidden on its own.
		if (runbotPlayer.robotSpecs.maxAutoArmorCharges == 0 && runbotPlayer.robotSpecs.maxAutoShieldCharges == 0 && runbotPlayer.robotSpecs.maxAutoShootCharges == 0)
			consumablePropertiesParent.SetActive(false);
		
		if (runbotPlayer.robotSpecs.maxAutoArmorCharges > 0)
			armorCharges.Initialize(runbotPlayer.robotSpecs.maxAutoArmorCharges, runbotPlayer.robotSpecs.currentAutoArmorCharges);
		else
			armorCharges.gameObject.SetActive(false);

		if (runbotPlayer.robotSpecs.maxAutoShieldCharges > 0)
			shieldCharges.Initialize(runbotPlayer.robotSpecs.maxAutoShieldCharges, runbotPlayer.robotSpecs.currentAutoShieldCharges);
		else
			shieldCharges.gameObject.SetActive(false);

		if (runbotPlayer.robotSpecs.maxAutoShootCharges > 0)
			shootsCharges.Initialize(runbotPlayer.robotSpecs.maxAutoShootCharges, runbotPlayer.robotSpecs.currentAutoShootCharges);
		else
			shootsCharges.gameObject.SetActive(false);
		
		// The shield button stays only when the robot has a positive cooldown or active time, and
		// the tutorial hides it along with pause.
		if (runbotPlayer.robotSpecs.shieldCooldown <= 0 && runbotPlayer.robotSpecs.shieldActiveTime <= 0)
			shield.gameObject.SetActive(false);
		
		if (Blackboard.Instance.showTutorial)
		{
			pauseButton.gameObject.SetActive(false);
			shield.gameObject.SetActive(false);
		}

		// AppearAnimation shows the shield again unless the tutorial is running, using the same
		// cooldown or active-time test.
		StartCoroutine(AppearAnimation());
	}
	
	void OnEnable()
	{
		shield.onTouchUp 				+= HandleShieldonTouchUp;
		pauseButton.onTouch 			+= OnPauseButton;
	}
	
	void OnDisable()
	{
		shield.onTouchUp 				-= HandleShieldonTouchUp;
		pauseButton.onTouch 			-= OnPauseButton;
	}

	public void ForcePause()
	{
		Debug.Log("FORCE PAUSE");
		if (!pauseMenu.gameObject.activeInHierarchy)
			pauseMenu.Open();
	}

	public void OnPauseButton(InputManager.TouchCollision _collisionInfo)
	{
		PauseAction();
	}

	public void PauseAction()
	{
		// Raises the player's skipShootAction flag before toggling, as the shield handler also
		// does. The menu opens when inactive and closes otherwise.
		runbotPlayer.skipShootAction = true;

		if (!pauseMenu.gameObject.activeSelf)
			pauseMenu.Open();
		else
			pauseMenu.Close(false, false);
	}
	
	void Update()
	{
		if (GameMode.Instance.IsPaused)
			return;
		
		float _percentage					= playerLifeModule.GetPercentage();
		
		// Until AppearAnimation finishes, the BarHeight tween owns the height. Afterwards it
		// tracks life, e.g. an original height of 100 at 40% life gives 40.
		if (appearAnimationEnded)
			lifeBar.height					= originalLifeBarHeight * _percentage;
		
		Color _barColor 					= runbotPlayer.GetLifeColor(_percentage);
		
		// Alpha is forced to 1 whatever GetLifeColor returns.
		_barColor							= new Color(_barColor.r, _barColor.g, _barColor.b, 1f);
		lifeBar.color						= _barColor;

		// For the first two seconds after level load, the distance text is scrambled with the
		// first four binary digits of a random integer, renewed every 0.07 s.
		if (Time.timeSinceLevelLoad < 2f)
		{
			if (timeBetweenRandoms >= 0.07f)
			{
				timeBetweenRandoms 			= 0f;
				
				meters.SetText(System.Convert.ToString(UnityEngine.Random.Range(0, int.MaxValue), 2).Substring(0, 4));
			}
			
			timeBetweenRandoms				+= Time.deltaTime;
		}

		// Editor-only shortcut: Space kills the player.
		if (Application.isEditor && Input.GetKeyDown(KeyCode.Space))
		{
			runbotPlayer.Kill(gameObject);
		}
	}
	
	public void ToggleHud(bool _enable)
	{
		// Enabling is refused once the game is over, while disabling still goes through.
		if (_enable && GameMode.Instance.gameState == GameMode.GAME_STATE.GAME_OVER)
			return;

		// The first call, whatever its argument, hides hudParent at the end of the frame instead
		// of setting it now; later calls set it directly. If Initialize's ToggleHud(true) is that
		// first call, the HUD stays hidden until a later call enables it.
		if (toggleHudFirstTime)
		{
			StartCoroutine(DelayedHudDisable());
			toggleHudFirstTime				= false;
		}
		else
			hudParent.gameObject.SetActive(_enable);
    }
	
	IEnumerator DelayedHudDisable()
	{
		yield return new WaitForEndOfFrame();

		hudParent.gameObject.SetActive(false);
	}
	
	public void OpenGameOver()
	{
		// When Blackboard's firstTime flag is false the pre-game-over screen opens; when it is
		// true the game-over screen opens directly.
		if (!Blackboard.Instance.firstTime)
		{
			preGameOver.Open();
		}
		else
		{
			gameOver.Open();
		}
	}

	public void ToggleIntroMode(bool _enable)
	{
		ToggleHud(!_enable);
		
		if (_enable)
		{
			upperBar.gameObject.SetActive(true);
			lowerBar.gameObject.SetActive(true);

			// Go.from starts each bar 100 units beyond its current local position, above for the
			// upper and below for the lower, and slides it back over 0.5 s.
			Go.from(upperBar, 0.5f, new TweenConfig()
			        .localPosition(upperBar.localPosition + Vector3.up * 100f));
			Go.from(lowerBar, 0.5f, new TweenConfig()
			        .localPosition(lowerBar.localPosition + Vector3.down * 100f));
		}
		else
		{
			// Only the upper bar's tween carries the completion callback, which hides both bars
			// and restores the world positions captured in Awake so the next intro starts from
			// them.
			Go.to(upperBar, 0.5f, new TweenConfig()
			        .localPosition(upperBar.localPosition + Vector3.up * 100f)
			        .onComplete(DisableIntroModeCompleted));
			Go.to(lowerBar, 0.5f, new TweenConfig()
			        .localPosition(lowerBar.localPosition + Vector3.down * 100f));
		}
	}
	
	public void Revive()
	{
		ToggleHud(true);
		StartCoroutine(AppearAnimation());
	}
	
	public void OpenRefill()
	{
		// The HUD is hidden only if Refill.Open reports that it opened.
		if (refill.Open())
			Instance.ToggleHud(false);
	}

	void DisableIntroModeCompleted(AbstractTween _tween)
	{
		upperBar.gameObject.SetActive(false);
		lowerBar.gameObject.SetActive(false);
		
		upperBar.position 				= upperBarOriginalPosition;
		lowerBar.position 				= lowerBarOriginalPosition;
	}
	
	/// <summary>
	/// Moves the hud bassed on banner.
	/// </summary>
	void MoveHudBasedOnBanner()
	{
		// With banner ads on a device, elements move by the ads manager's offset. Otherwise each
		// element's y becomes the world y of screen point (0,0), read through this object's
		// Camera, plus half its BoxCollider height. Every element therefore needs a BoxCollider.
		if (Blackboard.Instance.adsEnabled && Blackboard.Instance.enableBanner && !Application.isEditor)
		{
			foreach (Transform _element in elementsToMoveWithBanner)
			{
				_element.position 					  -= AdsManager.Instance.GetHudOffset();
			}
		}
		else
		{
			Vector3 _minScreenPos							= camera.ScreenToWorldPoint(new Vector3(0, 0, 0));
			
			foreach (Transform _element in elementsToMoveWithBanner)
			{
				float _elementOriginalHalfSpaceOccupied		= _element.GetComponent<BoxCollider>().bounds.size.y / 2;
				_element.position							= new Vector3(_element.position.x, _minScreenPos.y + _elementOriginalHalfSpaceOccupied, _element.position.z);
			}
		}
	}

	public void RefreshHudPositionBsedOnAds()
	{
		// Subtracts the offset from the current position, so each call shifts the elements again
		// by the full offset.
		foreach (Transform _element in elementsToMoveWithBanner)
		{	
			_element.position 					  -= AdsManager.Instance.GetHudOffset();
		}
	}

	
	/// <summary>
	/// Sets the distance.
	/// </summary>
	/// <param name="_distance">Distance.</param>
	public void SetDistance(float _distance)
	{
		// Negative distances show as 0, and the fraction is cut rather than rounded: 123.9 becomes
		// "123".
		_distance									= Mathf.Max(0, _distance);
		
		string _distanceString 						= _distance.ToString();
		int _indexOfDot 							= _distanceString.IndexOf('.');
		
		if (_indexOfDot != -1)
			_distanceString 						= _distanceString.Substring(0, _indexOfDot);
		
		meters.SetText(_distanceString);
	}
	
	/// <summary>
	/// Sets the power items.
	/// </summary>
	/// <param name="_quantity">Quantity.</param>
	public void SetPowerItems(int _quantity)
	{
	
	}

	public void SetScoreMultiplier(float _currentMultiplier, float _progressToNext)
	{
		// Pulses the text to 1.45 times its current scale and back: PingPong with two iterations
		// of 0.125 s each.
		TweenConfig _config								= new TweenConfig().scale(multiplierText.transform.localScale * 1.45f);
		_config.loopType 								= LoopType.PingPong;
		_config.setIterations(2);
		Go.to(multiplierText.transform, 	0.125f, _config);
		
		multiplierText.Text								= string.Format("X{0}", _currentMultiplier);
		// The fill bar's _AlphaCut is the remaining fraction, e.g. progress 0.25 gives 0.75.
		multiplierFillBarRenderer.material.SetFloat("_AlphaCut", 1f - _progressToNext);
	}
	

	public void SetOverdriveTime(float _time)
	{
		overdriveSeconds.gameObject.SetActive(true);
		overdriveSeconds.SetColor(Color.red);
		
		string _timeString = _time.ToString();
		
		// Keeps one digit after the dot: 3.456 becomes "3.4s", while a whole value such as 3 stays
		// "3s". Each call also runs DoDamageEffect.
		int _indexOfDot = _timeString.IndexOf('.');
		
		if (_indexOfDot != -1)
			_timeString = _timeString.Substring(0, _indexOfDot + 2);
		
		overdriveSeconds.SetText(_timeString + "s");

		DoDamageEffect();
	}
	
	public void DisableOverdrive()
	{
		overdriveSeconds.gameObject.SetActive(false);
	}
	
	void HandleShieldonTouchUp(InputManager.TouchCollision _collisionInfo)
	{
		runbotPlayer.skipShootAction = true;

		// Calls the player's EnableShield and starts the button's cooldown with the robot's
		// shieldCooldown. It then logs the use with the player's rank and whether enemies are on
		// screen.
		runbotPlayer.EnableShield(false);
		shield.GetComponent<HudShield>().DisableShieldButton(runbotPlayer.robotSpecs.shieldCooldown);
		
		int _playerRank					= (int)Blackboard.Instance.GetComponent<ExperienceModule>().GetRank(Blackboard.Instance.saveData.playerExperience);										
		
		BravoAnalytics.Instance.LogGAEvent("Shield Used:Counter");
		BravoAnalytics.Instance.LogGAEvent("Shield Used:Rank", _playerRank);
		BravoAnalytics.Instance.LogGAEvent("Shield Used:Enemies in Screen:"  + EnemiesManager.Instance.ThereAreEnemiesInTheScreen());

		BravoAnalytics.Instance.LogRelationalEvent("ShieldUsed", 
		                                           new Dictionary<string, string>
		                                           {
														{"Is Enemy in play", EnemiesManager.Instance.ThereAreEnemiesInTheScreen().ToString()}
												   },
		                                           new Dictionary<string, float>
												   {
														{"Player Level", _playerRank}
												   });


	}

	public void TogglePasiveLeft(bool _enable)
	{
		pasiveLeftArrow.SetActive(_enable);
	}
	
	public void TogglePasiveRight(bool _enable)
	{
		pasiveRightArrow.SetActive(_enable);
	}
	
	public void TogglePasiveUp(bool _enable)
	{
		pasiveUpArrow.SetActive(_enable);
	}
	
	public void TogglePasiveDown(bool _enable)
	{
		pasiveDownArrow.SetActive(_enable);
	}
	
	public void DisableAllPasiveArrows()
	{
		// Same effect as calling the four Toggle methods with false.
		pasiveLeftArrow.gameObject.SetActive(false);
		pasiveRightArrow.gameObject.SetActive(false);
		pasiveUpArrow.gameObject.SetActive(false);
		pasiveDownArrow.gameObject.SetActive(false);
	}
	
	public IEnumerator AppearAnimation()
	{
		// Hides the shield, labels and charge sprites and empties the life bar. It then slides the
		// HUD base in from 600 units left over 0.6 s.
		Transform _hudBase						= consumablePropertiesParent.transform.parent;
	
		bool _animatedChargesZone				= false;
		
		shield.gameObject.SetActive(false);
		
		foreach (Transform _affectTexts in animatedTexts)
		{
			_affectTexts.gameObject.SetActive(false);
		}

		foreach (exSprite _sprite in armorCharges.charges)
		{
			_sprite.gameObject.SetActive(false);
		}

		// Each charges array must hold at least as many sprites as the matching max count, or this
		// indexing throws.
		for (int i = 0 ; i < runbotPlayer.robotSpecs.maxAutoArmorCharges ; i ++)
		{
			armorCharges.charges[i].gameObject.SetActive(false);
		}

		for (int i = 0 ; i < runbotPlayer.robotSpecs.maxAutoShieldCharges ; i ++)
		{
			shieldCharges.charges[i].gameObject.SetActive(false);
		}

		for (int i = 0 ; i < runbotPlayer.robotSpecs.maxAutoShootCharges ; i ++)
		{
			shootsCharges.charges[i].gameObject.SetActive(false);
		}
		
		lifeBar.height							= 0;
		// The consumables panel is animated only if it was active on entry. It is hidden now,
		// returns after 0.5 s sliding in from 2000 units right, and 0.4 s later its three charge
		// rows reveal in parallel.
		if (consumablePropertiesParent.activeSelf)
		{
			consumablePropertiesParent.SetActive(false);
			_animatedChargesZone				= true;
		}

		_hudBase.localPositionFrom(0.6f, _hudBase.localPosition + Vector3.left * 600).easeType = EaseType.ExpoOut;

		if (_animatedChargesZone)
		{
			yield return new WaitForSeconds(0.5f);
			consumablePropertiesParent.SetActive(true);
			
			consumablePropertiesParent.transform.localPositionFrom(0.6f, consumablePropertiesParent.transform.localPosition + Vector3.right * 2000).easeType = EaseType.ExpoOut;
			
			yield return new WaitForSeconds(0.4f);
			
			StartCoroutine(AnimateCharges(armorCharges.charges));
			StartCoroutine(AnimateCharges(shieldCharges.charges));
			StartCoroutine(AnimateCharges(shootsCharges.charges));
		}
		
		if (runbotPlayer.robotSpecs.shieldCooldown > 0 || runbotPlayer.robotSpecs.shieldActiveTime > 0)
		{
			if (!Blackboard.Instance.showTutorial)
			{
				shield.gameObject.SetActive(true);
				
				shield.transform.localPositionFrom(0.5f, shield.transform.localPosition + Vector3.right * 600).easeType = EaseType.ExpoOut;
			}
		}
		
		// Grows the life bar to its stored height through BarHeight over 0.5 s.
		// appearAnimationEnded is set 0.3 s later, after which Update drives the height from life.
		Go.to(this, 0.5f, new TweenConfig().floatProp("BarHeight", originalLifeBarHeight)).easeType = EaseType.ExpoOut;
		
		yield return new WaitForSeconds(0.3f);
		
		appearAnimationEnded					= true;
		
		// Labels pop in one at a time, 0.2 s apart, each scaling up from zero height.
		foreach (Transform _affectTexts in animatedTexts)
		{			
			_affectTexts.gameObject.SetActive(true);
			
			_affectTexts.scaleFrom(0.4f, new Vector3(_affectTexts.localScale.x, 0, _affectTexts.localScale.z)).easeType = EaseType.ExpoOut;
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	IEnumerator AnimateCharges(exSprite[] _charges)
	{
		// Shows one sprite every 0.15 s, in array order.
		foreach (exSprite _border in _charges)
		{			
			_border.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.15f);
		}
	}
	
	/// <summary>
	/// Read by the DamageEffectScreenFlash setter to choose the flash colour.
	/// </summary>
	bool							shieldDamage;
	public void DoDamageEffect(bool _useShield = false)
	{
		shieldDamage				= _useShield;
		
		// The sprite tint-and-shake runs only for non-shield hits and only when none is already
		// playing. Each sprite shakes with magnitude 20 for 0.7 s while DamageEffect tweens from 0
		// to 0.5.
		if (damageEffectTween == null && !_useShield)
		{
			DamageEffect			= 0;
			damageEffectTween 		= Go.to(this, 0.7f, new TweenConfig().floatProp("DamageEffect", 0.5f));
			damageEffectTween.setOnCompleteHandler(DoDamageEffectCompleted);
			
			foreach (exSprite _exSprite in affectOnDamage)
			{
				Go.to(_exSprite.transform, 0.7f, new TweenConfig().shake(Vector3.one * 20f, ShakeType.Position, 5));
			}
		}
		
		// The screen flash starts at alpha 1 and fades to 0 over 0.5 s. A hit during a running
		// flash only updates shieldDamage, which the running tween then reads on its next set.
		if (damageFlashTween == null)
		{
			DamageEffectScreenFlash 			= 1f;
			damageFlash.enabled 				= true;
			damageFlashTween 					= Go.to(this, 0.5f, new TweenConfig().floatProp("DamageEffectScreenFlash", 0f));
			damageFlashTween.setOnCompleteHandler(DoDamageFlashEffectCompleted);
		}
	}
	
	void DoDamageEffectCompleted(AbstractTween _tween)
	{
		// Relies on Initialize having filled originalColors and originalPositions, and resets the
		// noise to 0.
		for (int i = 0; i < affectOnDamage.Length; i ++)
		{
			exSprite _exSprite				= affectOnDamage[i];
			
			ApplyHudColorAndNoise(_exSprite, originalColors[i], 0);
			affectOnDamage[i].transform.localPosition 	= originalPositions[i];
		}
		damageEffectTween					= null;
	}
	
	void DoDamageFlashEffectCompleted(AbstractTween _tween)
	{
		// Leaves the overlay enabled while its animation plays, as started by EnableFlashWarning.
		if (!damageFlash.gameObject.animation.isPlaying)
			damageFlash.enabled							= false;
		
		damageFlashTween								= null;
	}
	
	void ApplyHudColorAndNoise(exSprite _hudElement, Color _color, float _noise)
	{
		_hudElement.color 						= _color;
		// Noise is carried in the alpha of the material's _ColorEffect colour, with white RGB.
		_hudElement.renderer.material.SetColor("_ColorEffect", new Color(1f, 1f, 1f, _noise));
	}
	
	public void EnableFlashWarning(bool _enable)
	{
		// Enabling uses the normal damage colour and plays the overlay's animation; disabling
		// stops the animation and hides the overlay.
		damageFlash.enabled = _enable;
		if (_enable)
		{
			damageFlash.material.color = damageFlashColor;
			damageFlash.gameObject.animation.Play();
		}
		else
		{
			damageFlash.gameObject.animation.Stop();
		}
	}
	
	public void PoliceRadioHijacking()
	{
	}
}
