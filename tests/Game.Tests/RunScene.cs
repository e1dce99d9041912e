// The Game scene's objects as the scene holds them, for the tests of the run: the game mode with its
// intro sequences, the director and the modules manager with its modules and pickups, the tagged
// player, the cameras and the HUD with its refill screen. Every object is made before any of them
// wakes, as when the engine loads a scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RunScene
{
	public const float Frame = 1f / 30f;
	public GameMode gameMode;
	public GameDirector director;
	public ModulesManager modules;
	public RunbotPlayer player;
	public RunBotController controller;
	public RobotInput input;
	public LifeModule life;
	public GameHud hud;
	public Refill refill;
	public MetersToNextRecord record;
	public Camera mainCamera, hudCamera;
	public USSequencer intro1, intro2;
	public Module startModule, normalModule, hardModule, cornerModule, altitudeModule, finalModule, flyingModule, rareModule;
	public GameObject powerItem, powerItemX3, powerCore, enemy;
	/// <summary>The errors and exceptions logged since the scene was built (but the localization's missing texts).</summary>
	public readonly List<string> errors = new List<string>();

	GameObject root;
	LaserStraightBullet laser;

	/// <summary>Loads the Game scene; unless _tutorial, for a player whose save says the tutorial is done.</summary>
	public static RunScene Build(bool _tutorial = false)
	{
		RunScene s = new RunScene();
		Blackboard.Instance.showTutorial = _tutorial;
		Blackboard.Instance.firstTime = _tutorial;
		// The texts that the localization loads are not this scene's data: their absence is no error of the run.
		Application.RegisterLogCallback((text, trace, type) => {
			if ((type == LogType.Error || type == LogType.Exception) && !text.Contains("Localization/texts")) s.errors.Add(text);
		});
		Loop.RegisterScene("Game", () => {
			s.root = new GameObject("Scene");
			s.root.SetActive(false);
			s.Make();
			s.root.SetActive(true);
			foreach (Transform t in s.root.transform) t.parent = null;
			UnityEngine.Object.Destroy(s.root);
		});
		Application.LoadLevel("Game");
		return s;
	}

	#region Helpers
	/// <summary>An object of the scene (under the scene root until it wakes) or a child of another.</summary>
	GameObject Obj(string _name, GameObject _parent = null, string _tag = null, string _layer = null)
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = (_parent ?? root).transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		if (_tag != null) go.tag = _tag;
		if (_layer != null) go.layer = LayerMask.NameToLayer(_layer);
		return go;
	}

	/// <summary>A prefab: an object that never wakes itself and is cloned by the pools.</summary>
	static GameObject Prefab(string _name, Action<GameObject> _setUp)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		_setUp(go);
		return go;
	}

	static T Sprite<T>(GameObject _go) where T : exSpriteBase
	{
		_go.AddComponent<MeshRenderer>();
		return _go.AddComponent<T>();
	}

	T Text<T>(string _name, GameObject _parent) where T : BravoText
	{
		GameObject go = Obj(_name, _parent);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>();
		return go.AddComponent<T>();
	}

	exSprite[] Charges(GameObject _parent, int _count)
	{
		exSprite[] charges = new exSprite[_count];
		for (int i = 0; i < _count; i++) charges[i] = Sprite<exSprite>(Obj("Charge" + i, _parent));
		return charges;
	}

	static MinMax Range(float _min, float _max)
	{
		MinMax m = new MinMax { min = _min, max = _max };
		m.SetValue(_min);
		return m;
	}
	#endregion

	#region Track
	/// <summary>A module prefab facing +X with its floor, its enter trigger and the presets it names.</summary>
	static Module ModulePrefab<T>(string _id, ModulesManager.ZONE _transition = ModulesManager.ZONE.NONE, params string[] _presets) where T : Module
	{
		GameObject go = Prefab(_id, g => { });
		go.transform.rotation = Quaternion.Euler(0, 90, 0);
		T m = go.AddComponent<T>();
		m.moduleId = _id;
		m.length = 30;
		m.transitionZone = _transition;
		m.presets.AddRange(_presets);
		GameObject floor = Child(m, "Floor", Vector3.zero);
		floor.layer = LayerMask.NameToLayer("Floor");
		BoxCollider box = floor.AddComponent<BoxCollider>();
		box.center = new Vector3(0, -0.5f, 15);
		box.size = new Vector3(9, 1, 30);
		if (_transition == ModulesManager.ZONE.NONE || _transition == ModulesManager.ZONE.ROOFS) {
			GameObject trigger = Child(m, "EnterTrigger", new Vector3(0, 1, 2));
			trigger.AddComponent<BoxCollider>().size = new Vector3(9, 2, 1);
			trigger.AddComponent<ModuleEnterTrigger>();
		}
		return m;
	}

	static GameObject Child(Module _module, string _name, Vector3 _local)
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _module.transform;
		go.transform.localPosition = _local;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	static Transform Point(Module _module, string _name, Vector3 _local)
	{
		return Child(_module, _name, _local).transform;
	}

	static PowerItem PowerItemPrefab(string _name, float _quantity, bool _core)
	{
		return Prefab(_name, go => {
			go.AddComponent<SphereCollider>().radius = 0.5f;
			PowerItem p = go.AddComponent<PowerItem>();
			p.powerQuantity = _quantity;
			p.bravoCoin = _core;
			p.pickedSound = new AudioClip { name = _name + "Sound" };
			p.powerItemParticles = Prefab(_name + "Particles", e => e.AddComponent<ParticleSystem>()).particleSystem;
			p.powerItemParticles.tag = "PowerItemParticles";
		}).GetComponent<PowerItem>();
	}

	void MakeTrack()
	{
		startModule = ModulePrefab<Module>("InitialZoneIntro", ModulesManager.ZONE.NONE);
		startModule.transform.parent = root.transform;
		startModule.gameObject.SetActive(true);
		normalModule = ModulePrefab<Module>("RoofsA", ModulesManager.ZONE.NONE, "RoofsA0");
		Module normal2 = ModulePrefab<Module>("RoofsB", ModulesManager.ZONE.NONE, "RoofsA0");
		hardModule = ModulePrefab<Module>("RoofsHard", ModulesManager.ZONE.NONE, "RoofsA0");
		hardModule.minimumDifficulty = 2;
		cornerModule = ModulePrefab<Module>("RoofsCorner");
		cornerModule.cornerType = Module.CORNER_TYPE.Right;
		GameObject corner = Child(cornerModule, "Corner", new Vector3(0, 1, 22));
		corner.AddComponent<BoxCollider>().size = new Vector3(9, 3, 6);
		CornerObstacle co = corner.AddComponent<CornerObstacle>();
		co.obstacleType = ActionTypes.OBSTACLES.ChangeDirectionRight;
		co.turnPointRight = Point(cornerModule, "TurnRight", new Vector3(0, 0, 25));
		co.turnPointLeft = Point(cornerModule, "TurnLeft", new Vector3(0, 0, 25));
		co.nextModuleRightPosition = Point(cornerModule, "NextRight", new Vector3(5, 0, 25));
		co.nextModuleLeftPosition = Point(cornerModule, "NextLeft", new Vector3(-5, 0, 25));
		// Data that names methods: the corner frames the turn and shows the passive hint.
		GameObject cornerCamera = Child(cornerModule, "CameraTrigger", new Vector3(0, 1, 15));
		cornerCamera.AddComponent<BoxCollider>();
		cornerCamera.AddComponent<CameraTrigger>().cameraMethodName = "PreChangeDirection";
		GameObject hint = Child(cornerModule, "HintTrigger", new Vector3(0, 1, 10));
		hint.AddComponent<BoxCollider>();
		hint.AddComponent<TutorialTrigger>().methodName = "PassiveTutorialRight";
		altitudeModule = ModulePrefab<AltitudeChangeModule>("RoofsDown");
		((AltitudeChangeModule)altitudeModule).nextModulePosition = Point(altitudeModule, "Next", new Vector3(0, -10, 30));
		GameObject jump = Child(altitudeModule, "JumpTrigger", new Vector3(0, 1, 25));
		jump.AddComponent<BoxCollider>();
		SuperTrigger super = jump.AddComponent<SuperTrigger>();
		super.allowedTag = "Player";
		super.monobehaviours = new SuperTrigger.MonoBehaviourTrigger[0];
		super.objectsToActivate = new SuperTrigger.GameObjectTrigger[0];
		super.animationsToPlay = new SuperTrigger.AnimationTrigger[0];
		super.particlesToEmit = new SuperTrigger.ParticleTrigger[0];
		super.sounds3DToPlay = new SuperTrigger.Sound3DTrigger[0];
		super.sounds2DToPlay = new SuperTrigger.Sound2DTrigger[0];
		super.methodsToCall = new[] { new SuperTrigger.MethodTrigger { methodName = "JumpDownLongCamera", target = mainCamera.GetComponent<RunbotCamera>() } };
		finalModule = ModulePrefab<Module>("RoofsToFlying", ModulesManager.ZONE.FLYING);
		GameObject toFlying = Child(finalModule, "ChangeZone", new Vector3(0, 1, 20));
		toFlying.AddComponent<BoxCollider>().size = new Vector3(9, 3, 1);
		ChangeZoneTrigger czt = toFlying.AddComponent<ChangeZoneTrigger>();
		czt.newZone = ModulesManager.ZONE.FLYING;
		czt._nextModulePosition = Point(finalModule, "FlyingStart", new Vector3(0, 20, 40));
		czt.gameDirection = Vector3.forward;
		GameObject passNear = Child(finalModule, "PassNear", new Vector3(0, 1, 10));
		passNear.AddComponent<BoxCollider>();
		GenericTriggerNotify notify = passNear.AddComponent<GenericTriggerNotify>();
		notify.autoSearchPlayer = true;
		notify.methodToCall = "PassNearPlaySound";
		flyingModule = ModulePrefab<Module>("FlyingA", ModulesManager.ZONE.NONE);
		rareModule = ModulePrefab<Module>("FlyingRare", ModulesManager.ZONE.NONE);
		Module flyingStart = ModulePrefab<Module>("FlyingStart", ModulesManager.ZONE.ROOFS);
		Module landing = ModulePrefab<Module>("JetpackLanding", ModulesManager.ZONE.NONE, "RoofsA0");

		powerItem = PowerItemPrefab("PowerItem", 1, false).gameObject;
		powerItemX3 = PowerItemPrefab("PowerItemX3", 3, false).gameObject;
		powerCore = PowerItemPrefab("PowerCore", 1, true).gameObject;
		List<PowerUp> ups = new List<PowerUp>();
		foreach (PowerUp.POWERUP_TYPE type in Enum.GetValues(typeof(PowerUp.POWERUP_TYPE))) {
			PowerUp up = Prefab("PowerUp" + type, go => {
				go.AddComponent<SphereCollider>();
				PowerUp p = go.AddComponent<PowerUp>();
				p.type = type;
				p.pickupParticle = Prefab("PickupParticle" + type, e => e.AddComponent<ParticleSystem>());
			}).GetComponent<PowerUp>();
			ups.Add(up);
		}

		GameObject mm = Obj("ModulesManager");
		modules = mm.AddComponent<ModulesManager>();
		modules.availibleModulesByZone = new[] {
			new ModulesManager.ZoneModulesCollection {
				zone = ModulesManager.ZONE.ROOFS, modulesToChangeZone = Range(10, 10), spawnEnemies = true,
				normalModules = new[] { normalModule, normal2, hardModule }, rareModules = new Module[0], startModules = new Module[0],
				finalModules = new[] { finalModule }, cornerModules = new[] { cornerModule }, altitudeModules = new[] { altitudeModule },
			},
			new ModulesManager.ZoneModulesCollection {
				zone = ModulesManager.ZONE.FLYING, modulesToChangeZone = Range(6, 6),
				normalModules = new[] { flyingModule }, rareModules = new[] { rareModule }, startModules = new[] { flyingStart },
				finalModules = new Module[0], cornerModules = new Module[0], altitudeModules = new Module[0],
			},
		};
		modules.availibleObstacles = new AbstractTrackElement[0];
		modules.tutorialModules = new ModulesManager.TutorialEntry[0];
		modules.tracksNumber = 3;
		modules.tracksWidth = 3;
		modules.obstaclesRowSeparation = 5;
		modules.securityObstacleRadius = 1;
		modules.fallKillTrigger = Prefab("FallKillTrigger", go => go.AddComponent<BoxCollider>());
		modules.powerItem = powerItem;
		modules.powerItemX3 = powerItemX3;
		modules.bravoCoinItem = powerCore;
		modules.powerUps = ups.ToArray();
		modules.moduleToLandWithJetpack = landing;

		GameObject gd = Obj("GameDirector");
		director = gd.AddComponent<GameDirector>();
		director.modulesManager = modules;
		director.modulesToChangeDirection = Range(5, 5);
		director.modulesToChangeAltitude = Range(7, 7);
		director.specialModulesSeparation = 2;
		director.modulesToChangeDifficulty = new[] { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
		director.minPowerItems = Range(2, 4);
		director.difficultyToSpawnEnemies = 2;
		director.probabilityToAddToSpawnEnemies = Range(0.5f, 0.5f);
		director.probabilityToSpawnEnemy = 1f;
		director.probabilityAdditionFor3XpowerItems = Range(0, 0);
		director.probabilityCapToSpawnRareModule = 1f;

		enemy = Prefab("Drone", go => {
			go.tag = "Enemy";
			go.AddComponent<SphereCollider>();
			go.AddComponent<MeshRenderer>();
			FlyingEnemy e = go.AddComponent<FlyingEnemy>();
			e.enemyLifeRange = Range(10, 20);
			e.movementSpeed = Range(1, 2);
			e.maxEnemies = 100;
			e.difficultyColors = new Gradient();
			e.weapon = Weapon(go);
			e.enemyDeathExplosion = Prefab("DroneExplosion", x => x.AddComponent<ParticleSystem>()).particleSystem;
		});
		director.enemyToSpawn = enemy.GetComponent<EnemyAbstract>();
		Obj("EnemiesManager").AddComponent<EnemiesManager>().availibleEnemies = new[] { director.enemyToSpawn };
	}

	/// <summary>A laser weapon firing the scene's laser bullet from its object.</summary>
	LaserWeapon Weapon(GameObject _go)
	{
		LaserWeapon w = _go.AddComponent<LaserWeapon>();
		w.bullet = laser;
		w.shootPoint = _go.transform;
		w.shootDamage = 10;
		return w;
	}

	void MakeBullets()
	{
		laser = Prefab("LaserBullet", go => {
			LaserStraightBullet b = go.AddComponent<LaserStraightBullet>();
			b.laserLine = go.AddComponent<LineRenderer>();
			b.impactParticles = Prefab("LaserImpact", x => x.AddComponent<ParticleSystem>()).particleSystem;
			b.activeTime = 0.5f;
		}).GetComponent<LaserStraightBullet>();
		Obj("BulletsManager").AddComponent<BulletsManager>().availibleBullets = new BulletAbstract[] { laser };
	}
	#endregion

	#region Player and cameras
	void MakeCameras()
	{
		GameObject cam = Obj("Main Camera", null, "MainCamera");
		mainCamera = cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(-4, 3, 0);
		cam.transform.rotation = Quaternion.Euler(15, 90, 0);
		cam.AddComponent<CameraBobbing>();
		cam.AddComponent<CameraFade>();
		cam.AddComponent<SunShafts>();
		cam.AddComponent<RunbotCamera>().enabled = false;
	}

	void MakeCameraTargets(GameObject _player)
	{
		RunbotCamera rc = mainCamera.GetComponent<RunbotCamera>();
		rc.targetToFollow = Obj("CameraFollow", _player).transform;
		rc.targetToFollow.localPosition = new Vector3(0, 3, -4);
		rc.targetToLookAt = Obj("CameraLookAt", _player).transform;
		rc.targetToLookAt.localPosition = new Vector3(0, 1, 2);
	}

	void MakePlayer()
	{
		GameObject go = Obj("Player", null, "Player", "Player");
		go.transform.position = new Vector3(3, 0, 0);
		go.transform.rotation = Quaternion.Euler(0, 90, 0);
		go.AddComponent<AudioSource>();
		life = go.AddComponent<LifeModule>();
		controller = go.AddComponent<RunBotController>();
		player = go.AddComponent<RunbotPlayer>();
		input = go.AddComponent<RobotInput>();
		input.acceleromterSensitiviy = new AnimationCurve(new Keyframe(-1, -1, 1, 1), new Keyframe(1, 1, 1, 1));
		Weapon(go).shootPoint = Obj("Gun", go).transform;
		go.transform.Find("Gun").localPosition = new Vector3(0, 1.5f, 0);
		MakeCameraTargets(go);
		Obj("Hips", go);
		Obj("FlyingRotationHelper", go);
		Obj("Head", go).transform.localPosition = new Vector3(0, 1.8f, 0);
		Obj("Body", go).AddComponent<SkinnedMeshRenderer>();
		controller.leftArm = Obj("LeftArm", go).transform;
		controller.aimTargetTransform = Obj("AimTarget", go).transform;
		player.robotRenderer = go.AddComponent<MeshRenderer>();
		player.actionsEnabledMaterial = Obj("ActionsLight", go);
		player.actionsEnabledMaterial.AddComponent<MeshRenderer>();
		player.lifeBarMaterial = Obj("LifeLight", go);
		player.lifeBarMaterial.AddComponent<MeshRenderer>();
		player.shield = Obj("Shield", go, null, "Shield");
		player.shield.AddComponent<MeshRenderer>();
		player.aimReticle = Prefab("AimReticle", r => r.AddComponent<AimReticle>());
		player.shadow = Obj("Shadow", go);
		player.botMaxSpeed = 2;
		player.robotSpecs = new RunbotPlayer.RobotSpecs {
			animatorSpeed = Range(1, 1.5f), flightSpeedDown = Range(10, 20), flightStraightSpeed = Range(10, 20),
			energyLossOnObstacleHit = Range(10, 20), timeToRemovePower = 10,
		};
		player.sounds = new RunbotPlayer.RobotAudioClips { passNear = new[] { new AudioClip { name = "PassNear" } } };
		RunbotPlayer.RobotParticleSistems fx = new RunbotPlayer.RobotParticleSistems();
		fx.hitFloor = Prefab("HitFloor", p => p.AddComponent<ParticleSystem>());
		fx.deadExplosion = Prefab("DeadExplosion", p => {
			p.AddComponent<ParticleSystem>();
			new GameObject("ExplosionMark").transform.parent = p.transform;
		});
		fx.reviveParticles = Prefab("ReviveParticles", p => p.AddComponent<ParticleSystem>()).particleSystem;
		foreach (string n in new[] { "AfterBurner", "AirBrake", "Sparks", "PickupEnergy" }) {
			ParticleSystem ps = Obj(n, go).AddComponent<ParticleSystem>();
			if (n == "AfterBurner") fx.afterBurner = ps; else if (n == "AirBrake") fx.airBrake = ps; else if (n == "Sparks") fx.sparks = ps; else fx.pickupEnergy = ps;
		}
		fx.autoArmor = Obj("AutoArmor", go);
		fx.magneticField = Obj("MagneticField", go);
		fx.magneticField.AddComponent<ParticleSystem>();
		fx.highJumpParticles = new ParticleSystem[0];
		player.robotParticles = fx;
		player.useSavedAttributes = true;
		player.energyLoss = true;
		player.initialState = RunbotPlayer.CHARACTER_STATES.Idle;
		go.AddComponent<CapsuleCollider>();
	}
	#endregion

	#region Game mode and intro
	void MakeGameMode()
	{
		GameObject go = Obj("GameMode", null, "GameMode");
		gameMode = go.AddComponent<GameMode>();
		gameMode.difficulty = Range(1, 10);
		gameMode.gamesToDisablePasiveMode = 0;
		gameMode.multiplierXPInGameIncrease = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		gameMode.numberOfMultiplierForMaxValue = 4;
		gameMode.gameOverScreenDelay = 1;
		go.AddComponent<PursuitVoices>().pursuitAudioClip = new[] { new AudioClip { name = "Pursuit" } };
		// The intro: the long cut-scene of a first game and the short one, each ending with the
		// events that hand the camera to the player and start the run.
		intro1 = Intro("INTRO", 6f);
		intro2 = Intro("INTRO_SHORT", 2f);
		gameMode.sequence1 = intro1;
		gameMode.sequence2 = intro2;
		Obj("BackButtonManager").AddComponent<BackButtonManager>();
	}

	void MakeTutorial()
	{
		GameObject go = Obj("TutorialManager");
		TutorialManager t = go.AddComponent<TutorialManager>();
		t.robotInput = input;
		t.runbotPlayer = player;
		t.slideTutorial = Obj("SlideTutorial", go);
		t.tapTutorial = Obj("TapTutorial", go);
		t.acelerometerTutorial = Obj("AcelerometerTutorial", go);
		t.youPlay = Obj("YouPlay", go);
		t.baterriesIndicator = Obj("BatteriesIndicator", go);
		foreach (Transform hint in go.transform) {
			hint.gameObject.AddComponent<Animation>();
			hint.gameObject.SetActive(false);
		}
	}

	USSequencer Intro(string _name, float _duration)
	{
		GameObject go = Obj(_name);
		USSequencer seq = go.AddComponent<USSequencer>();
		seq.Duration = _duration;
		USSendMessageEvent camera = Obj("IntroPrepareCamera", go).AddComponent<USSendMessageEvent>();
		camera.FireTime = _duration - 0.5f;
		camera.receiver = mainCamera.gameObject;
		camera.action = "IntroPrepareCamera";
		USSendMessageEvent start = Obj("IntroEnds", go).AddComponent<USSendMessageEvent>();
		start.FireTime = _duration;
		start.receiver = gameMode.gameObject;
		start.action = "IntroEnds";
		return seq;
	}
	#endregion

	#region HUD
	void MakeHud()
	{
		GameObject go = Obj("HudCamera", null, "HudCamera");
		go.transform.position = new Vector3(1000, 0, -10);
		hudCamera = go.AddComponent<Camera>();
		hudCamera.orthographic = true;
		hudCamera.orthographicSize = 10;
		go.AddComponent<InputManager>();
		hud = go.AddComponent<GameHud>();
		GameObject parent = Obj("Hud", go);
		hud.hudParent = parent.transform;
		hud.upperBar = Obj("UpperBar", parent).transform;
		hud.lowerBar = Obj("LowerBar", parent).transform;
		hud.lifeBar = Sprite<exSpriteBorder>(Obj("LifeBar", parent));
		hud.meters = Text<BravoTextMesh>("Meters", parent);
		hud.overdriveSeconds = Text<BravoTextMesh>("Overdrive", parent);
		hud.damageFlash = Obj("DamageFlash", go).AddComponent<MeshRenderer>();
		hud.damageFlash.gameObject.AddComponent<Animation>();
		GameObject hudBase = Obj("HudBase", parent);
		hud.consumablePropertiesParent = Obj("Consumables", hudBase);
		hud.armorCharges = Obj("ArmorCharges", hud.consumablePropertiesParent).AddComponent<HudFillableElements>();
		hud.armorCharges.charges = Charges(hud.armorCharges.gameObject, 5);
		hud.shieldCharges = Obj("ShieldCharges", hud.consumablePropertiesParent).AddComponent<HudFillableElements>();
		hud.shieldCharges.charges = Charges(hud.shieldCharges.gameObject, 5);
		hud.shootsCharges = Obj("ShootCharges", hud.consumablePropertiesParent).AddComponent<HudFillableElements>();
		hud.shootsCharges.charges = Charges(hud.shootsCharges.gameObject, 5);
		GameObject shield = Obj("ShieldButton", parent);
		shield.transform.localPosition = new Vector3(8, -8, 10);
		Sprite<exSprite>(shield);
		shield.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		hud.shield = shield.AddComponent<SpriteButton>();
		HudShield hs = shield.AddComponent<HudShield>();
		hs.timeText = Text<BravoTextMesh>("ShieldTime", shield);
		hs.shieldIcon = Obj("ShieldIcon", shield);
		hs.background = Sprite<exSprite>(Obj("ShieldBackground", shield));
		hud.pauseButton = Button<SpriteBorderButton>("PauseButton", parent, new Vector3(8, 8, 10));
		hud.pauseMenu = Obj("PauseMenu", go).AddComponent<PauseMenu>();
		hud.pauseMenu.gameObject.SetActive(false);
		hud.affectOnDamage = new exSprite[0];
		hud.elementsToMoveWithBanner = new Transform[0];
		hud.animatedTexts = new Transform[0];
		hud.multiplierText = Obj("Multiplier", parent).AddComponent<EasyFontTextMesh>();
		hud.multiplierFillBarRenderer = Obj("MultiplierBar", parent).AddComponent<MeshRenderer>();
		hud.pasiveLeftArrow = Obj("PasiveLeft", parent);
		hud.pasiveRightArrow = Obj("PasiveRight", parent);
		hud.pasiveUpArrow = Obj("PasiveUp", parent);
		hud.pasiveDownArrow = Obj("PasiveDown", parent);
		hud.refill = refill = MakeRefill(go);
		GameObject toRecord = Obj("MetersToNextRecord", parent);
		record = toRecord.AddComponent<MetersToNextRecord>();
		record.metersTitle = Text<BravoTextMesh>("Title", toRecord);
		record.metersValue = Text<BravoTextMesh>("Value", toRecord);
		record.movableNode = toRecord.transform;
	}

	T Button<T>(string _name, GameObject _parent, Vector3 _local) where T : UIControl
	{
		GameObject b = Obj(_name, _parent);
		b.transform.localPosition = _local;
		if (typeof(T) == typeof(SpriteBorderButton)) Sprite<exSpriteBorder>(b).renderer.material.mainTexture = new Texture2D(2, 2) { name = _name };
		b.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		return b.AddComponent<T>();
	}

	/// <summary>The refill screen: a slot for each upgrade that has charges, the play and info buttons.</summary>
	Refill MakeRefill(GameObject _hud)
	{
		GameObject go = Obj("Refill", _hud);
		Refill r = go.AddComponent<Refill>();
		r.playButton = Button<SpriteBorderButton>("PlayButton", go, new Vector3(0, -8, 10));
		r.infoButton = Button<SpriteBorderButton>("InfoButton", go, new Vector3(-8, -8, 10));
		r.infoPopUp = Obj("InfoPopUp", go).AddComponent<RefillInfoPopUp>();
		r.infoPopUp.gameObject.SetActive(false);
		RunbotSaveGame.ROBOT_UPGRADES[] types = { RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor,
			RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield, RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles };
		r.slots = new Refill.RefillSlot[types.Length];
		for (int i = 0; i < types.Length; i++) {
			GameObject slot = Obj("Slot" + types[i], go);
			slot.transform.localPosition = new Vector3(-6 + 6 * i, 0, 10);
			RunbotShopItemFillScreen item = slot.AddComponent<RunbotShopItemFillScreen>();
			item.upgradeType = types[i];
			item.buyButton = Button<MeshButton>("Buy", slot, Vector3.zero);
			item.itemPrice = Text<BravoTextMesh>("Price", slot);
			RefillFillableElements charges = Obj("Charges", slot).AddComponent<RefillFillableElements>();
			charges.enabledColor = Color.green;
			charges.disabledColor = Color.black;
			charges.charges = Charges(charges.gameObject, 5);
			charges.requiredRankTexts = new BravoText[5];
			for (int j = 0; j < 5; j++) charges.requiredRankTexts[j] = Text<BravoTextMesh>("Rank" + j, charges.gameObject);
			r.slots[i] = new Refill.RefillSlot { item = item, chargesDisplay = charges };
		}
		go.SetActive(false);
		return r;
	}
	#endregion

	void Make()
	{
		// Kept from an earlier scene: the skins manager, off for these tests.
		GameObject skins = Obj("SkinsManager");
		skins.AddComponent<SkinsManager>().disableSkinsManager = true;
		MakeCameras();
		MakeBullets();
		MakeGameMode();
		MakeTrack();
		MakePlayer();
		MakeHud();
		MakeTutorial();
	}

	#region The player's way
	/// <summary>The player reaches the module's enter (or zone change) trigger, and the engine reports it.</summary>
	public void Enter(Module _module)
	{
		Component trigger = _module.GetComponentInChildren<ModuleEnterTrigger>();
		if (trigger == null) trigger = _module.GetComponentInChildren<ChangeZoneTrigger>();
		player.transform.position = new Vector3(trigger.transform.position.x, _module.transform.position.y, trigger.transform.position.z);
		trigger.gameObject.SendMessage("OnTriggerEnter", player.collider);
		Loop.Step(Frame);
	}

	/// <summary>The player touches a pickup lying beside it, as the engine reports it, and the frames run.</summary>
	public void PickUp(GameObject _item)
	{
		_item.transform.position = player.transform.position + player.transform.forward;
		_item.SendMessage("OnTriggerEnter", player.collider);
		Loop.Run(0.5f, Frame);
	}
	#endregion

	#region Input
	/// <summary>A touch on a HUD control through the HUD camera's InputManager.</summary>
	public void Tap(Component _control)
	{
		Input.mousePosition = hudCamera.WorldToScreenPoint(_control.transform.position);
		Input.SetMouseButton(0, true);
		Loop.Step(Frame);
		Input.SetMouseButton(0, false);
		Loop.Step(Frame);
	}

	/// <summary>A finger that lands at _from and moves to _to over a few frames, then lifts.</summary>
	public void Swipe(Vector2 _from, Vector2 _to)
	{
		for (int i = 0; i <= 4; i++) {
			Vector2 p = Vector3.Lerp(_from, _to, i / 4f);
			Input.SetTouches(new Touch { position = p, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Input.mousePosition = p;
			Loop.Step(Frame);
		}
		Input.SetTouches();
		Loop.Step(Frame);
	}
	#endregion

	/// <summary>Starts the run: the refill screen's play button, then the intro to its end.</summary>
	public void StartRun()
	{
		Loop.Step(Frame);
		if (refill.gameObject.activeSelf) Tap(refill.playButton);
		Loop.RunUntil(() => gameMode.gameState == GameMode.GAME_STATE.RUNNING, 10f, Frame);
	}
}
