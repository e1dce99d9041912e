// The run, part 2: obstacles and enemies hurt or kill the runner, a death banks the run, the
// first-time run's tutorial.
using System.IO;
using UnityEngine;
using Xunit;

public class RunDeathTests : GameTest
{
	#region Helpers
	static float Mission(string _id) { return BravoMissionManager.Instance.Get(_id).GetCurrentQuantity(); }

	/// <summary>A finger taps the thing on screen, through the main camera, as the runner aims at it.</summary>
	static void TapOn(Component _target)
	{
		Vector2 p = Camera.main.WorldToScreenPoint(_target.transform.position);
		Input.mousePosition = p;
		Input.SetTouches(new Touch { position = p, phase = TouchPhase.Began });
		Loop.Step(Frame);
		Input.SetTouches();
		Loop.Run(0.3f, Frame);
	}

	/// <summary>The robot's own laser: it locks on the target and follows it.</summary>
	static void RobotLaser(RunScene _s)
	{
		WeaponAbstract weapon = _s.player.GetComponent<WeaponAbstract>();
		weapon.bullet = Prefab("RobotLaser", go => {
			LaserFollowBullet b = go.AddComponent<LaserFollowBullet>();
			b.laserLine = go.AddComponent<LineRenderer>();
			b.impactParticles = Effect("RobotLaserImpact").particleSystem;
			Child(b.impactParticles.gameObject, "Sparks").AddComponent<ParticleSystem>();
			b.activeTime = 0.3f;
			b.friendly = true;
		}).GetComponent<BulletAbstract>();
	}

	/// <summary>A track element of a tutorial preset that calls a step of the tutorial manager.</summary>
	static DummyAbstractElement Hint(string _step)
	{
		return Prefab(_step, go => {
			go.AddComponent<BoxCollider>();
			go.AddComponent<TutorialTrigger>().methodName = _step;
			go.AddComponent<DummyAbstractElement>();
		}).GetComponent<DummyAbstractElement>();
	}

	static Preset TutorialPreset(string _name, params GameObject[] _middleLane)
	{
		Preset preset = ScriptableObject.CreateInstance<Preset>();
		preset.Initialize(3, 2, Vector3.forward, _name);
		for (int i = 0; i < _middleLane.Length; i++) preset.columns[i].cells[1].obstacle = _middleLane[i];
		return preset;
	}

	/// <summary>The runner enters the trigger of a track element (its pooled copy's name).</summary>
	static void Reach(RunScene _s, string _element)
	{
		GameObject.Find(_element).SendMessage("OnTriggerEnter", _s.player.collider);
		Loop.Step(Frame);
	}

	/// <summary>Starts the run and takes the runner into the module after the first.</summary>
	static void RunOn(RunScene _s)
	{
		_s.StartRun();
		_s.Enter(_s.startModule);
		_s.Enter(_s.director.lastModule);
	}

	/// <summary>Upgrades bought in an earlier game, with their charges.</summary>
	static void Bought(params RunbotSaveGame.ROBOT_UPGRADES[] _upgrades)
	{
		foreach (RunbotSaveGame.ROBOT_UPGRADES u in _upgrades) Blackboard.Instance.saveData.UpdateCharge(u, Blackboard.Instance.saveData.IncreaseUpgradeLevel(u));
	}

	/// <summary>The missions the player was given: only those count.</summary>
	static void Assign(params string[] _ids) { foreach (string id in _ids) BravoMissionManager.Instance.Get(id).enabled = true; }

	static T Ui<T>(string _name, GameObject _parent) where T : Component
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent.transform;
		go.AddComponent<MeshRenderer>();
		if (typeof(BravoText).IsAssignableFrom(typeof(T))) go.AddComponent<TextMesh>();
		if (typeof(T) == typeof(SpriteBorderButton)) go.AddComponent<exSpriteBorder>().renderer.material.mainTexture = new Texture2D(2, 2) { name = _name };
		if (typeof(UIControl).IsAssignableFrom(typeof(T))) go.AddComponent<BoxCollider>();
		return go.AddComponent<T>();
	}

	/// <summary>An effect prefab: a particle system that the pools copy.</summary>
	static GameObject Effect(string _name)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	/// <summary>An obstacle of the current module, _ahead of the runner, with its destroy and ray effects.</summary>
	static Obstacle Obstacle(RunScene _s, string _name, float _ahead, System.Action<Obstacle> _setUp = null)
	{
		return Make(_name, go => {
			go.transform.parent = _s.director.currentModule.transform;
			go.transform.position = _s.player.transform.position + _s.player.transform.forward * _ahead;
			go.AddComponent<BoxCollider>();
			Obstacle o = go.AddComponent<Obstacle>();
			o.onDestroyParticles = Effect(_name + "Explosion");
			o.rayParticles = Effect(_name + "Ray");
			if (_setUp != null) _setUp(o);
		}).GetComponent<Obstacle>();
	}

	/// <summary>The runner reaches the obstacle's trigger and then runs into it, as the engine reports.</summary>
	static void Touch(RunScene _s, Component _obstacle)
	{
		_obstacle.gameObject.SendMessage("OnTriggerEnter", _s.player.collider);
		_obstacle.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = _s.player.collider });
		Loop.Step(Frame);
	}

	/// <summary>The Game scene with the parts the deaths use: the tips manager, the pre-game-over
	/// panel, a fall trigger under the plain modules, the obstacles that the modules manager pools.</summary>
	static RunScene Build(bool _tutorial = false, System.Func<RunScene, AbstractTrackElement[]> _obstacles = null)
	{
		return RunScene.Build(_tutorial, s => {
			new GameObject("TipsManager").AddComponent<TipsManager>().tipDefinitions = new TipsManager.TipDefinition[0];
			PreGameOverPanel(s.hud);
			s.normalModule.hasFallTrigger = true;
			s.modules.fallKillTrigger.AddComponent<FallKillTrigger>();
			// The robot's body, from its feet to its head.
			s.player.GetComponent<CapsuleCollider>().center = Vector3.up;
			if (_obstacles != null) s.modules.availibleObstacles = _obstacles(s);
		});
	}

	/// <summary>A prefab: never woken itself, copied by the pools.</summary>
	static GameObject Prefab(string _name, System.Action<GameObject> _setUp)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		_setUp(go);
		return go;
	}

	static GameObject Child(GameObject _parent, string _name)
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>A trigger of an obstacle that sends it a message when the runner enters.</summary>
	static GameObject Notify(GameObject _obstacle, string _method)
	{
		GameObject go = Child(_obstacle, _method + "Trigger");
		go.AddComponent<BoxCollider>();
		GenericTriggerNotify n = go.AddComponent<GenericTriggerNotify>();
		n.gameObjectToNotifyTo = _obstacle;
		n.methodToCall = _method;
		return go;
	}

	/// <summary>Lays the obstacles in the current module by a preset of two columns, 0 and 5 ahead of its
	/// start, three lanes each: cells[column * 3 + lane].</summary>
	static Module Place(RunScene _s, params System.Action<Cell>[] _cells)
	{
		Module module = _s.director.currentModule;
		Preset preset = ScriptableObject.CreateInstance<Preset>();
		preset.Initialize(3, 2, Vector3.forward, "Obstacles");
		module.CalculateDefaultColumnPositions(preset);
		for (int i = 0; i < _cells.Length; i++) _cells[i](preset.columns[i / 3].cells[i % 3]);
		module.PlaceObstaclesAndItems(true, preset);
		return module;
	}

	/// <summary>The runner enters the trigger of the surprise obstacle.</summary>
	static void Surprise(RunScene _s, SurpriseObstacle _obstacle)
	{
		_obstacle.GetComponentInChildren<SurpriseTrigger>().gameObject.SendMessage("OnTriggerEnter", _s.player.collider);
	}

	/// <summary>A surprise obstacle with the trigger that springs it (and that it moves, if it holds it).</summary>
	static T SurprisePrefab<T>(string _name, System.Action<T> _setUp) where T : SurpriseObstacle
	{
		return Prefab(_name, go => {
			T o = go.AddComponent<T>();
			GameObject trigger = Child(go, "SurpriseTrigger");
			trigger.AddComponent<BoxCollider>();
			SurpriseTrigger t = trigger.AddComponent<SurpriseTrigger>();
			t.obstacleToEnable = o;
			System.Reflection.FieldInfo field = typeof(T).GetField("surpriseTrigger");
			if (field != null) field.SetValue(o, t);
			_setUp(o);
		}).GetComponent<T>();
	}

	/// <summary>A mine of the air: it is also an enemy that can be shot down.</summary>
	static T AirMinePrefab<T>(string _name, System.Action<T> _setUp) where T : Obstacle
	{
		return Prefab(_name, go => {
			go.AddComponent<SphereCollider>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<AudioSource>();
			AirMineEnemy e = go.AddComponent<AirMineEnemy>();
			e.enemyLifeRange = new MinMax { min = 10, max = 10 };
			e.enemyDeathExplosion = Effect(_name + "Death").particleSystem;
			_setUp(go.AddComponent<T>());
			Notify(go, "MineExplode");
		}).GetComponent<T>();
	}

	/// <summary>The HUD's pre-game-over panel: the countdown, the revive and video buttons.</summary>
	static PreGameOver PreGameOverPanel(GameHud _hud)
	{
		GameObject go = new GameObject("PreGameOver");
		go.SetActive(false);
		go.transform.parent = _hud.transform;
		PreGameOver p = go.AddComponent<PreGameOver>();
		p.countDown = Ui<BravoTextMesh>("CountDown", go);
		p.reviveCost = Ui<BravoTextMesh>("ReviveCost", go);
		p.reviveButton = Ui<SpriteBorderButton>("Revive", go);
		p.watchVideoButton = Ui<SpriteBorderButton>("Video", go);
		p.speedUpCountDownButton = Ui<MeshButton>("SpeedUp", go);
		p.noVideoAvailable = new GameObject("NoVideo");
		p.noVideoAvailable.transform.parent = go.transform;
		return _hud.preGameOver = p;
	}
	#endregion

	[Fact]
	public void AFallKillsTheRunnerAndTheDeathBanksTheRunWithItsMultipliersAndOpensThePreGameOverPanel()
	{
		// The server triples the cells and doubles the cores picked; the player bought the doubler.
		Directory.CreateDirectory(dataPath);
		File.WriteAllText(Path.Combine(dataPath, "ServerData.json"), "{\"batteryCellsCoinsMultiplier\": 3, \"powerCoresCoinsMultiplier\": 2}");
		Make("LoadServerData", go => go.AddComponent<LoadServerData>());
		RunScene s = Build();
		RunbotSaveGame save = Blackboard.Instance.saveData;
		save.doubleCoinsPurchased = true;
		save.playerExperience = 3990;
		Assign("REACH_RANK");
		RunOn(s);
		int cells = s.director.currentModule.items.Count;
		foreach (AbstractItem item in s.director.currentModule.items) item.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		PoolManager.Get(s.powerCore, s.player.transform.position, Quaternion.identity).SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Run(2f, Frame);
		Assert.Equal(3 * cells, s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
		Assert.Equal(0, save.batteryCells);

		// The runner falls into the trigger under the module: dead, game over, the run banked.
		Object.FindObjectOfType<FallKillTrigger>().gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Dead, s.player.currentState);
		Assert.False(s.player.gameObject.activeSelf);
		Assert.Equal(GameMode.GAME_STATE.GAME_OVER, s.gameMode.gameState);
		Assert.Equal(6 * cells, save.batteryCells);
		Assert.Equal(2, save.bravoCoins);
		Assert.Equal(0, s.gameMode.GetPowerItems(GameMode.COIN_TYPE.Relative));
		// The distance run turns into experience: rank 2 is reached and its mission moves.
		Assert.Equal(3990 + s.gameMode.GetDistance(), save.playerExperience, 3);
		Assert.Equal(2f, Blackboard.Instance.GetComponent<ExperienceModule>().GetRankNumber(save.playerExperience));
		Assert.Equal(1f, Mission("REACH_RANK"));
		Assert.False(s.hud.preGameOver.gameObject.activeSelf);
		Loop.Run(1.5f, Frame);
		Assert.True(s.hud.preGameOver.gameObject.activeSelf);
		Assert.False(s.hud.hudParent.gameObject.activeSelf);
		Assert.StartsWith("9.", s.hud.preGameOver.countDown.GetText());
		Assert.Empty(s.errors);
	}

	[Fact]
	public void ObstaclesHurtOrKillTheRunnerOnContactUnlessTheArmorOrTheShieldTakesTheHit()
	{
		RunScene s = Build();
		RunbotSaveGame save = Blackboard.Instance.saveData;
		Assign("TAKE_ACUCUMALTED_DAMAGE", "DODGE_OBSTACLE");
		Bought(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor, RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield);
		s.player.energyLoss = false;
		RunOn(s);
		Assert.Equal(1, s.player.robotSpecs.currentAutoArmorCharges);
		Assert.Equal(1, s.player.robotSpecs.currentAutoShieldCharges);
		float life = s.life.GetLife();

		// A wall that breaks on contact: the reactive armor takes the first one, the second hurts.
		Obstacle wall = Obstacle(s, "Wall", 3);
		Touch(s, wall);
		Assert.False(wall.gameObject.activeSelf);
		Assert.Equal(life, s.life.GetLife());
		Assert.Equal(0, s.player.robotSpecs.currentAutoArmorCharges);
		Assert.Equal(0, save.GetCharges(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor));
		Touch(s, Obstacle(s, "Wall2", 3));
		float hit = s.player.robotSpecs.energyLossOnObstacleHit.currentValue;
		Assert.Equal(life - hit, s.life.GetLife());
		Assert.Equal(hit, Mission("TAKE_ACUCUMALTED_DAMAGE"));

		// A laser ray: the auto-shield comes up and breaks it; once the shield is gone, the next
		// ray burns the runner and goes out, though a charge is left, as the shield is recharging.
		s.player.robotSpecs.currentAutoShieldCharges = 2;
		System.Action<Obstacle> ray = o => { o.isDestroyable = false; o.destroyWithShield = true; };
		Obstacle ray1 = Obstacle(s, "Ray", 3, ray);
		Touch(s, ray1);
		Assert.True(s.player.IsShieldEnabled());
		Assert.False(ray1.gameObject.activeSelf);
		Assert.Equal(1, s.player.robotSpecs.currentAutoShieldCharges);
		Assert.Equal(life - hit, s.life.GetLife());
		Loop.Run(1.5f, Frame);
		Assert.False(s.player.IsShieldEnabled());
		Obstacle ray2 = Obstacle(s, "Ray2", 3, ray);
		Touch(s, ray2);
		Assert.True(ray2.gameObject.activeSelf);
		Assert.False(ray2.collider.enabled);
		Assert.NotNull(GameObject.Find("Ray2Ray0"));
		Assert.Equal(life - 2 * hit, s.life.GetLife());

		// A side swipe dodges the obstacle ahead and counts for the mission.
		Obstacle dodge = Obstacle(s, "Dodge", 4, o => o.obstacleType = ActionTypes.OBSTACLES.Dodge);
		dodge.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		s.Swipe(new Vector2(200, 300), new Vector2(400, 300));
		Assert.Equal(1f, Mission("DODGE_OBSTACLE"));
		Assert.False(dodge.enabled);

		// A solid block kills.
		Touch(s, Obstacle(s, "Block", 3, o => o.isDestroyable = false));
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Dead, s.player.currentState);
		Assert.Equal(GameMode.GAME_STATE.GAME_OVER, s.gameMode.gameState);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void APresetPlacesMovingObstaclesAndMinesWhoseBlastHurtsTheRunnerNearbyUnlessTheShieldIsUpAndCanKillHim()
	{
		Mine mine = null;
		AirMine airMine = null;
		AirMineMovable movingMine = null;
		MovableWall wall = null;
		ObstacleAirCircular wheel = null;
		RunScene s = Build(false, scene => new AbstractTrackElement[] { mine = Prefab("Mine", go => {
			go.AddComponent<BoxCollider>();
			Mine m = go.AddComponent<Mine>();
			m.mine = Child(go, "Body").transform;
			m.mine.gameObject.AddComponent<AudioSource>();
			m.mine.gameObject.AddComponent<MeshRenderer>();
			m.laser = Child(go, "Laser");
			m.laser.AddComponent<MeshRenderer>();
			m.explodeParticles = Child(go, "Blast").AddComponent<ParticleSystem>();
			m.damage = 10;
			Notify(go, "MineWarning");
			Notify(go, "MineExplode");
		}).GetComponent<Mine>(),
		airMine = AirMinePrefab<AirMine>("AirMine", m => { m.damage = 10; m.explodeParticles = Child(m.gameObject, "Blast").AddComponent<ParticleSystem>(); }),
		movingMine = AirMinePrefab<AirMineMovable>("MovingMine", m => { m.damage = 10; m.explodeParticles = Child(m.gameObject, "Blast").AddComponent<ParticleSystem>(); }),
		wall = Prefab("MovingWall", go => {
			GameObject w = Child(go, "Wall");
			w.AddComponent<BoxCollider>();
			w.AddComponent<Obstacle>();
			go.AddComponent<MovableWall>().movableWall = w.transform;
		}).GetComponent<MovableWall>(),
		wheel = Prefab("Wheel", go => go.AddComponent<ObstacleAirCircular>()).GetComponent<ObstacleAirCircular>() });
		Assign("TAKE_ACUCUMALTED_DAMAGE");
		s.player.energyLoss = false;
		RunOn(s);
		// The designer's cell values set the fields of what they place.
		Module module = Place(s, c => c.obstacle = airMine.gameObject, c => c.obstacle = mine.gameObject,
			c => { c.obstacle = movingMine.gameObject; c.SetVectorValue("velocity", new Vector3(0, 0, 2)); },
			c => { c.obstacle = wall.gameObject; c.SetFloatValue("velocity", 3); c.SetFloatValue("delay", 0.5f); },
			c => { c.obstacle = wheel.gameObject; c.SetVectorValue("angularVelocity", new Vector3(0, 90, 0)); });
		Assert.Equal(5, module.obstacles.Count);
		MovableWall movingWall = module.GetComponentInChildren<MovableWall>();
		Transform wallBlock = movingWall.movableWall;
		Vector3 wallAt = wallBlock.localPosition;
		AirMineMovable moving = module.GetComponentInChildren<AirMineMovable>();
		Vector3 movingAt = moving.transform.localPosition;
		Transform wheelAt = module.GetComponentInChildren<ObstacleAirCircular>().transform;
		Assert.Equal(3f, movingWall.velocity);
		Loop.Run(0.4f, Frame);
		Assert.Equal(wallAt, wallBlock.localPosition);
		Loop.Run(1f, Frame);
		// The wall slides sideways once its delay is over, the mine glides, the wheel turns.
		Assert.InRange((wallAt - wallBlock.localPosition).x, 2.5f, 3.1f);
		Assert.InRange((moving.transform.localPosition - movingAt).z, 2.6f, 2.9f);
		Assert.InRange(wheelAt.localEulerAngles.y, 120f, 130f);

		// The runner reaches the mine: its warning turns the laser yellow, its blast hurts him.
		Mine placedMine = module.GetComponentInChildren<Mine>();
		float life = s.life.GetLife();
		s.player.transform.position = placedMine.transform.position;
		placedMine.transform.Find("MineWarningTrigger").gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Step(Frame);
		Assert.Equal(Color.yellow, placedMine.laser.renderer.material.GetColor("_Color"));
		placedMine.transform.Find("MineExplodeTrigger").gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Run(0.5f, Frame);
		Assert.Equal(life - 11.5f, s.life.GetLife(), 3);
		Assert.Equal(11.5f, Mission("TAKE_ACUCUMALTED_DAMAGE"), 3);
		Assert.False(placedMine.mine.renderer.enabled);
		Loop.Run(1f, Frame);
		Assert.False(placedMine.gameObject.activeSelf);

		// Under the shield the air mine's blast does nothing.
		s.Tap(s.hud.shield);
		Assert.True(s.player.IsShieldEnabled());
		AirMine placedAirMine = module.GetComponentInChildren<AirMine>();
		s.player.transform.position = placedAirMine.transform.position;
		placedAirMine.transform.Find("MineExplodeTrigger").gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Step(Frame);
		Assert.False(placedAirMine.renderer.enabled);
		Assert.Equal(life - 11.5f, s.life.GetLife(), 3);

		// Once the shield is down, the gliding mine's blast takes the runner's last energy: the run is over.
		Loop.Run(2f, Frame);
		s.life.SetLife(5, s.player.gameObject);
		s.player.transform.position = moving.transform.position;
		moving.transform.Find("MineExplodeTrigger").gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Step(Frame);
		Assert.Equal(0f, s.life.GetLife());
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Dead, s.player.currentState);
		Assert.Equal(GameMode.GAME_STATE.GAME_OVER, s.gameMode.gameState);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void SurpriseObstaclesSpringWhenTheRunnerNearsAndTheTrackLaserBurnsHim()
	{
		PoliceCarObstacle police = null;
		SurpriseWallMultiObstacle walls = null;
		SurpriseMovableWall slidingWall = null;
		TracklaserObstacle trackLaser = null;
		RunScene s = Build(false, scene => new AbstractTrackElement[] {
			police = SurprisePrefab<PoliceCarObstacle>("PoliceCar", o => {
				o.policeCar = Child(o.gameObject, "Car");
				o.policeCar.AddComponent<AudioSource>();
				o.policeCar.AddComponent<CameraBobbing>();
			}),
			walls = SurprisePrefab<SurpriseWallMultiObstacle>("Walls", o => {
				ObstacleWall[] w = new ObstacleWall[2];
				for (int i = 0; i < 2; i++) {
					GameObject g = Child(o.gameObject, "Wall" + i);
					Animation a = g.AddComponent<Animation>();
					a.AddClip(new AnimationClip { name = "Medium" }, "Medium");
					a.AddClip(new AnimationClip { name = "High" }, "High");
					w[i] = g.AddComponent<ObstacleWall>();
					w[i].mediumWall = g.AddComponent<Obstacle>();
				}
				o.obstacleWall1 = w[0];
				o.obstacleWall2 = w[1];
			}),
			slidingWall = SurprisePrefab<SurpriseMovableWall>("SlidingWall", o => {
				o.wall = Child(o.gameObject, "Wall").transform;
				o.wall.gameObject.AddComponent<AudioSource>();
				o.flares = new[] { Child(o.gameObject, "Flare").AddComponent<exSprite>() };
				o.okColor = Color.green;
				o.damageColor = Color.red;
				o.triggerDistance = 6;
				o.time = 1;
			}),
			trackLaser = SurprisePrefab<TracklaserObstacle>("TrackLaser", o => {
				// The gun looks back down the track, at the runner coming.
				GameObject gun = Child(o.gameObject, "Gun");
				gun.transform.localPosition = new Vector3(0, 0.5f, 0);
				gun.transform.localRotation = Quaternion.Euler(0, 180, 0);
				LaserWeapon weapon = gun.AddComponent<LaserWeapon>();
				weapon.bullet = scene.player.GetComponent<WeaponAbstract>().bullet;
				weapon.shootPoint = gun.transform;
				weapon.shootDamage = 7;
				weapon.loadingEffect = Child(gun, "Sight");
				weapon.loadingEffect.AddComponent<TrackLaserLoadingEffect>().laserPath = weapon.loadingEffect.AddComponent<LineRenderer>();
				weapon.loadingEffect.SetActive(false);
				o.laserWeapon1 = weapon;
				o.delay = 0.2f; o.loadTime = 0.5f; o.activeTime = 1; o.distance = 10;
			}),
		});
		Assign("TAKE_ACUCUMALTED_DAMAGE");
		s.player.energyLoss = false;
		RunOn(s);
		Module module = Place(s, c => { c.obstacle = police.gameObject; c.SetVectorValue("offset", new Vector3(2, 0, 0)); }, c => c.obstacle = walls.gameObject, c => c.obstacle = slidingWall.gameObject,
			c => { }, c => c.obstacle = trackLaser.gameObject);
		PoliceCarObstacle car = module.GetComponentInChildren<PoliceCarObstacle>();
		SurpriseWallMultiObstacle pair = module.GetComponentInChildren<SurpriseWallMultiObstacle>();
		SurpriseMovableWall sliding = module.GetComponentInChildren<SurpriseMovableWall>();
		TracklaserObstacle laser = module.GetComponentInChildren<TracklaserObstacle>();
		// Laid down, they wait: the car parked out of sight, the sliding wall home.
		Assert.False(car.policeCar.activeSelf);
		Assert.Equal(Color.green, sliding.flares[0].color);
		Near(new Vector3(0, 0, 6), sliding.surpriseTrigger.transform.localPosition);

		foreach (SurpriseObstacle o in new SurpriseObstacle[] { car, pair, sliding }) Surprise(s, o);
		Loop.Run(1.2f, Frame);
		Assert.True(car.policeCar.activeSelf);
		Near(new Vector3(2, 0.4f, 0), car.policeCar.transform.localPosition);
		Assert.True(car.policeCar.GetComponent<CameraBobbing>().bobbing);
		Near(new Vector3(0, 0, 6), sliding.wall.localPosition);
		Assert.Equal(Color.red, sliding.flares[0].color);
		// Each wall of the pair rises to be jumped, or on to its high stop to be dodged.
		foreach (ObstacleWall w in new[] { pair.obstacleWall1, pair.obstacleWall2 }) {
			Assert.Equal(w.animation["High"].speed == 5 ? ActionTypes.OBSTACLES.Dodge : ActionTypes.OBSTACLES.JumpWithHands, w.mediumWall.obstacleType);
		}

		// The runner 2 in front of the track laser: it loads, fires back down the track and hits him.
		float life = s.life.GetLife();
		s.player.transform.position = laser.transform.position - laser.transform.forward * 2;
		Surprise(s, laser);
		Loop.Run(0.5f, Frame);
		Assert.True(laser.laserWeapon1.loadingEffect.activeSelf);
		Assert.Equal(life, s.life.GetLife());
		Loop.Run(0.3f, Frame);
		Assert.Equal(life - 7, s.life.GetLife());
		Assert.True(s.controller.usingIkHands);
		Assert.Equal(7f, Mission("TAKE_ACUCUMALTED_DAMAGE"));
		Assert.Empty(s.errors);
	}

	[Fact]
	public void ADroneShootsTheRunnerWhoShootsItDownAndOpensTheMinedWall()
	{
		EnemyObstacle gate = null;
		DestroyableWallSingle minedWall = null;
		RunScene s = Build(false, scene => {
			RobotLaser(scene);
			return new AbstractTrackElement[] {
				gate = Prefab("DroneGate", go => {
					go.AddComponent<BoxCollider>();
					go.AddComponent<EnemyObstacle>().enemyToSpawn = scene.enemy.GetComponent<EnemyAbstract>();
				}).GetComponent<EnemyObstacle>(),
				minedWall = SurprisePrefab<DestroyableWallSingle>("MinedWall", o => {
					o.wall1 = Child(o.gameObject, "Wall");
					o.wall1.AddComponent<BoxCollider>();
					o.wall1.AddComponent<Animation>().AddClip(new AnimationClip { name = "CentroEscalado" }, "CentroEscalado");
					Obstacle w = o.wall1.AddComponent<Obstacle>();
					w.onDestroyParticles = Effect("WallDebris");
					GameObject mine = Child(o.gameObject, "Mine");
					mine.tag = "Enemy";
					mine.transform.localPosition = new Vector3(0, 2.5f, -1);
					mine.AddComponent<SphereCollider>();
					o.mine1 = mine.AddComponent<DestroyableWallMine>();
					o.mine1.enemyLifeRange = new MinMax { min = 10, max = 10 };
					o.mine1.enemyDeathExplosion = Effect("MineDeath").particleSystem;
					o.mine1.lightFlare = Child(mine, "Flare");
					o.mine1.lightFlare.AddComponent<MeshRenderer>();
				}),
			};
		});
		Assign("KILL_DRONE");
		s.player.energyLoss = false;
		RunOn(s);
		Module module = Place(s, c => { }, c => c.obstacle = gate.gameObject, c => { }, c => { }, c => c.obstacle = minedWall.gameObject);

		// The mined wall ahead arms its mine; once the camera has caught up with the runner, a tap
		// on the mine, and the robot's laser opens the wall.
		DestroyableWallSingle mined = module.GetComponentInChildren<DestroyableWallSingle>();
		Assert.False(mined.mine1.gameObject.activeSelf);
		Surprise(s, mined);
		Assert.True(mined.mine1.gameObject.activeSelf && mined.mine1.collider.enabled);
		Loop.Run(2f, Frame);
		TapOn(mined.mine1);
		Assert.False(mined.mine1.gameObject.activeSelf);
		Assert.False(mined.wall1.activeSelf);
		Assert.NotNull(GameObject.Find("WallDebris0"));

		// The runner passes the gate: a drone comes in from above, takes its place and fires.
		s.player.transform.position += s.player.transform.forward * 4;
		float life = s.life.GetLife();
		module.GetComponentInChildren<EnemyObstacle>().gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		FlyingEnemy drone = Object.FindObjectOfType<FlyingEnemy>();
		Assert.True(EnemiesManager.Instance.ThereAreEnemiesInTheScreen());
		drone.isTargeteable = true;
		AimTrigger aim = Child(s.player.gameObject, "AimTrigger").AddComponent<AimTrigger>();
		aim.runbotPlayer = s.player;
		aim.gameObject.SendMessage("OnTriggerEnter", drone.collider);
		Assert.True(Loop.RunUntil(() => s.life.GetLife() < life, 15f, Frame));
		Assert.Equal(life - 10, s.life.GetLife());

		// Taps on the drone: the robot's laser hurts it, then brings it down.
		float droneLife = drone.GetLifeModule().GetLife();
		TapOn(drone);
		Assert.Equal(droneLife - 10, drone.GetLifeModule().GetLife());
		TapOn(drone);
		Assert.False(drone.gameObject.activeSelf);
		Assert.Equal(1f, Mission("KILL_DRONE"));

		// The pool sends the same drone again, and the robot takes aim at it anew.
		EnemiesManager.Instance.SpawnEnemy(gate.enemyToSpawn, s.player.transform.position + Vector3.up * 4);
		Assert.True(drone.gameObject.activeSelf);
		aim.gameObject.SendMessage("OnTriggerEnter", drone.collider);
		Assert.Contains(Object.FindObjectsOfType<AimReticle>(), _reticle => _reticle.gameObject.activeSelf);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheHelicopterFliesInFiresItsCannonsAttacksFromBehindAndCrashesWhenShotDown()
	{
		EnemyObstacle gate = null;
		Helicopter helicopter = null;
		RunScene s = Build(false, scene => {
			RobotLaser(scene);
			helicopter = Prefab("Helicopter", go => {
				go.tag = "Enemy";
				go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
				Helicopter h = go.AddComponent<Helicopter>();
				h.enemyLifeRange = new MinMax { min = 10, max = 10 };
				h.enemyDeathExplosion = Effect("HelicopterExplosion").particleSystem;
				h.delayBetweenShoots = new MinMax { min = 1, max = 1 };
				WeaponAbstract[] cannons = new WeaponAbstract[3];
				for (int i = 0; i < 3; i++) {
					GameObject c = Child(go, "Cannon" + i);
					c.transform.localPosition = new Vector3(i - 1, -1, 1);
					cannons[i] = c.AddComponent<LaserWeapon>();
					cannons[i].bullet = scene.enemy.GetComponent<FlyingEnemy>().weapon.bullet;
					cannons[i].shootPoint = Child(c, "Muzzle").transform;
					cannons[i].loadTime = new MinMax { min = 0.5f, max = 0.5f };
				}
				h.leftCannon = cannons[0];
				h.centerCannon = cannons[1];
				h.rightCannon = cannons[2];
			}).GetComponent<Helicopter>();
			return new AbstractTrackElement[] {
				gate = Prefab("HelicopterGate", go => {
					go.AddComponent<BoxCollider>();
					go.AddComponent<EnemyObstacle>().enemyToSpawn = helicopter;
				}).GetComponent<EnemyObstacle>(),
			};
		});
		s.player.energyLoss = false;
		RunOn(s);
		Module module = Place(s, c => { }, c => c.obstacle = gate.gameObject);
		Transform runner = s.player.transform;
		runner.position += runner.forward * 4;

		// Through the gate: the helicopter comes in from behind and above, and flies ahead.
		module.GetComponentInChildren<EnemyObstacle>().gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Helicopter h = Object.FindObjectOfType<Helicopter>();
		Near(runner.position - runner.forward * 5 + Vector3.up * 5, h.transform.position);
		Loop.Run(4f, Frame);
		Assert.True(h.transform.position.x > runner.position.x + 5);
		// It turns to face the runner and its cannons load and fire, by pairs or alone.
		Assert.True(Loop.RunUntil(() => h.centerCannon.IsActive() || h.leftCannon.IsActive() || h.rightCannon.IsActive(), 4f, Frame));
		// After some volleys it swings round to attack from behind, then comes back ahead.
		Assert.True(Loop.RunUntil(() => h.transform.position.x < runner.position.x - 15, 20f, Frame));
		Assert.True(Loop.RunUntil(() => h.centerCannon.IsActive() || h.leftCannon.IsActive() || h.rightCannon.IsActive(), 3f, Frame));
		Assert.True(Loop.RunUntil(() => h.transform.position.x > runner.position.x + 5, 5f, Frame));

		// Shot down once the camera has turned back ahead: the zone is to change at the next
		// module and the helicopter crashes aside.
		Loop.Run(2f, Frame);
		TapOn(h);
		Assert.Equal((int)s.director.modulesToChangeZone.currentValue - 1, GameDirector.totalModulesToChangeZone);
		Vector3 shotAt = h.transform.position;
		Loop.Run(2f, Frame);
		Assert.True(Mathf.Abs(h.transform.position.z - shotAt.z) > 5 && h.transform.position.x < shotAt.x - 5);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheFirstRunsTutorialSlowsTimeAtEachHintUntilTheRightActionAndItsEndLetsTheSaveBeWritten()
	{
		TutorialManager tutorial = null;
		RunScene s = Build(true, scene => {
			RobotLaser(scene);
			// The hints' animations, the final prompt in its panel, the tap hint's button (off until
			// a tap on it is awaited).
			tutorial = scene.player.transform.root.GetComponentsInChildren<TutorialManager>(true)[0];
			foreach (var hint in new[] { new { go = tutorial.slideTutorial, clip = "AniCirculoTutorial" }, new { go = tutorial.tapTutorial, clip = "AniTutorialTab" },
				new { go = tutorial.youPlay, clip = "AniTutorialTab" } })
				hint.go.animation.AddClip(new AnimationClip { name = hint.clip }, hint.clip);
			GameObject panel = Child(tutorial.gameObject, "YouPlayPanel");
			panel.SetActive(false);
			tutorial.youPlay.transform.parent = panel.transform;
			tutorial.youPlay.SetActive(true);
			GameObject button = Child(tutorial.tapTutorial, "Button");
			button.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
			button.AddComponent<MeshButton>();
			button.collider.enabled = false;
			// The tutorial's modules: a wall to jump, the shield and a drone to shoot, the flight.
			GameObject wall = Prefab("TutorialWall", go => {
				go.AddComponent<BoxCollider>();
				Obstacle o = go.AddComponent<Obstacle>();
				o.obstacleType = ActionTypes.OBSTACLES.JumpWithHands;
				o.passPoint = Child(go, "PassPoint").transform;
			});
			GameObject gate = Prefab("TutorialGate", go => { go.AddComponent<BoxCollider>(); go.AddComponent<EnemyObstacle>().enemyToSpawn = scene.enemy.GetComponent<EnemyAbstract>(); });
			System.Func<string, ActionTypes.OBSTACLES, GameObject> auto = (n, type) => Prefab(n, go => {
				go.AddComponent<BoxCollider>();
				Obstacle o = go.AddComponent<Obstacle>();
				o.obstacleType = type;
				o.autoPlay = true;
			});
			GameObject flyDown = auto("FlyDown", ActionTypes.OBSTACLES.FlyDown), land = auto("Land", ActionTypes.OBSTACLES.Land);
			DummyAbstractElement up = Hint("TutorialSlideUp"), shield = Hint("TutorialShield");
			scene.modules.tutorialModules = new[] {
				new ModulesManager.TutorialEntry { module = scene.normalModule, preset = TutorialPreset("TutorialJump", up.gameObject, wall) },
				new ModulesManager.TutorialEntry { module = scene.normalModule, preset = TutorialPreset("TutorialShield", shield.gameObject, gate) },
				new ModulesManager.TutorialEntry { module = scene.normalModule, preset = TutorialPreset("TutorialFly", flyDown, land) },
			};
			return new AbstractTrackElement[] { up, shield, wall.GetComponent<Obstacle>(), gate.GetComponent<Obstacle>(), flyDown.GetComponent<Obstacle>(), land.GetComponent<Obstacle>() };
		});
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		Application.RegisterLogCallback((text, trace, type) => {
			log.Add(text);
			if ((type == LogType.Error || type == LogType.Exception) && !text.Contains("Localization/texts")) s.errors.Add(text);
		});
		s.StartRun();
		Assert.Equal(ActionTypes.ACTIONS.IgnoreAll, s.input.singleAvailibleAction);
		s.Enter(s.startModule);

		// The first hint: time nearly stops and only a swipe up goes on.
		Reach(s, "TutorialSlideUp0");
		Reach(s, "TutorialWall0");
		Assert.True(tutorial.slideTutorial.activeSelf);
		Assert.True(Time.timeScale < 0.001f);
		s.Swipe(new Vector2(200, 300), new Vector2(400, 300));
		Assert.True(tutorial.slideTutorial.activeSelf);
		s.Swipe(new Vector2(300, 200), new Vector2(300, 400));
		Assert.False(tutorial.slideTutorial.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(s.controller.anim.GetBool("Jump"));

		// The shield hint shows the shield button and waits for it; a drone comes, and the next
		// hint waits for a tap on it, which shoots it down.
		s.Enter(GameObject.Find("TutorialSlideUp0").transform.parent.GetComponent<Module>());
		Reach(s, "TutorialGate0");
		Reach(s, "TutorialShield0");
		Assert.True(tutorial.tapTutorial.activeSelf && s.hud.shield.gameObject.activeSelf);
		Assert.True(Time.timeScale < 0.001f);
		s.Tap(s.hud.shield);
		Assert.True(s.player.IsShieldEnabled());
		Assert.Equal(1f, Time.timeScale);
		FlyingEnemy drone = Object.FindObjectOfType<FlyingEnemy>();
		Loop.Run(4.5f, Frame);
		Assert.True(tutorial.tapTutorial.activeSelf);
		Assert.True(Time.timeScale < 0.001f);
		s.Tap(tutorial.tapTutorial.GetComponentInChildren<MeshButton>());
		Assert.False(drone.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		// Its flight down and its landing end the tutorial: a last prompt waits for a touch.
		Blackboard.Instance.gameObject.SendMessage("OnApplicationPause", true);
		Assert.False(File.Exists(Path.Combine(dataPath, "root.json")));
		s.Enter(GameObject.Find("TutorialShield0").transform.parent.GetComponent<Module>());
		Reach(s, "FlyDown0");
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.Flying, s.player.currentState);
		Reach(s, "Land0");
		s.controller.anim.Play("Flying.Landing");
		Assert.True(Loop.RunUntil(() => s.player.currentState == RunbotPlayer.CHARACTER_STATES.Running, 3f, Frame));
		Loop.Step(Frame);
		Assert.True(tutorial.youPlay.activeInHierarchy);
		Assert.False(Blackboard.Instance.showTutorial);
		Assert.True(Time.timeScale < 0.001f);
		Input.SetMouseButton(0, true);
		Loop.Step(Frame);
		Input.SetMouseButton(0, false);
		Assert.False(tutorial.youPlay.activeInHierarchy);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(ActionTypes.ACTIONS.None, s.input.singleAvailibleAction);
		Assert.True(s.hud.shield.gameObject.activeSelf);
		Assert.Equal(10f, s.player.robotSpecs.powerConsumption);
		Assert.Equal(1f, s.life.GetPercentage());
		Assert.Contains("[Adjust] trackEvent ADJUST_EVENT_TOKEN", log);
		// Now the save is written.
		Blackboard.Instance.gameObject.SendMessage("OnApplicationPause", true);
		Assert.True(File.Exists(Path.Combine(dataPath, "root.json")));
		Assert.Empty(s.errors);
	}

	[Fact]
	public void PassiveHintsOfThePresetShowTheirArrowsWhileTheRunnerIsInTheirTrigger()
	{
		PasiveTutorialTrigger hint = null;
		RunScene s = Build(false, scene => new AbstractTrackElement[] {
			hint = Prefab("PassiveHint", go => { go.AddComponent<BoxCollider>(); go.AddComponent<PasiveTutorialTrigger>(); }).GetComponent<PasiveTutorialTrigger>() });
		RunOn(s);
		// The cells say which way each hint points: both sides, then up.
		Module module = Place(s, c => { c.obstacle = hint.gameObject; c.SetVectorValue("pasiveTutorialType", new Vector3(1, 0, 1)); }, c => { }, c => { },
			c => { c.obstacle = hint.gameObject; c.SetVectorValue("pasiveTutorialType", new Vector3(0, 1, 0)); });
		PasiveTutorialTrigger[] hints = module.GetComponentsInChildren<PasiveTutorialTrigger>();
		GameObject[] arrows = { s.hud.pasiveLeftArrow, s.hud.pasiveRightArrow, s.hud.pasiveUpArrow, s.hud.pasiveDownArrow };
		System.Func<bool[]> shown = () => System.Array.ConvertAll(arrows, a => a.activeSelf);
		hints[0].gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Step(Frame);
		Assert.Equal(new[] { true, true, false, false }, shown());
		hints[0].gameObject.SendMessage("OnTriggerExit", s.player.collider);
		Assert.Equal(new[] { false, false, false, false }, shown());
		hints[1].gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Loop.Step(Frame);
		Assert.Equal(new[] { false, false, true, false }, shown());
		Assert.Empty(s.errors);
	}

	[Fact]
	public void TheAltitudeModuleHandsItsForceToItsJumpWhichASwipeUpGivesTheRobot()
	{
		RunScene s = Build(false, scene => {
			// The altitude change comes early; its jump obstacle waits at its edge.
			scene.director.modulesToChangeAltitude = new MinMax { min = 2, max = 2 };
			AltitudeChangeModule altitude = (AltitudeChangeModule)scene.altitudeModule;
			altitude.forceForJump = new Vector3(0, 8, 6);
			GameObject jump = Child(altitude.gameObject, "Jump");
			jump.transform.localPosition = new Vector3(0, 1, 26);
			jump.AddComponent<BoxCollider>();
			jump.AddComponent<AltitudeJumpObstacle>().obstacleType = ActionTypes.OBSTACLES.JumpChangeZone;
			return new AbstractTrackElement[0];
		});
		RunOn(s);
		for (int i = 0; i < 5 && !(s.director.lastModule is AltitudeChangeModule); i++) s.Enter(s.director.lastModule);
		AltitudeChangeModule module = (AltitudeChangeModule)s.director.lastModule;
		s.Enter(module);
		AltitudeJumpObstacle edge = module.GetComponentInChildren<AltitudeJumpObstacle>();
		Assert.Equal(module.forceForJump, edge.jumpForce);

		// At the edge, a swipe up: the robot jumps high and, at the top of the jump, the force pushes it.
		edge.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		s.Swipe(new Vector2(300, 200), new Vector2(300, 400));
		Assert.True(s.controller.anim.GetBool("JumpHigh"));
		Assert.Equal(RunbotPlayer.CHARACTER_STATES.OnAction, s.player.currentState);
		s.controller.anim.Play("JumpUp.JumpUp", 0, 0.9f);
		Loop.Step(Frame);
		Near(s.player.transform.TransformDirection(module.forceForJump), s.player.rigidbody.velocity);
		Assert.Empty(s.errors);
	}
}
