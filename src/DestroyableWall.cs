/*
 * Three-wall surprise obstacle in which each wall can be guarded by a mine, and killing a mine
 * destroys its wall through that wall's Obstacle component. Start subscribes to the three mines'
 * kill events. RandomInitialization picks one of seven on/off patterns, plays the animation of
 * each chosen wall and arms its mine. Reset returns walls, mines, trigger position and colliders
 * to their starting state.
 */
using UnityEngine;

public class DestroyableWall : SurpriseObstacle {

	public GameObject wall1;
	public GameObject wall2;
	public GameObject wall3;
	public DestroyableWallMine mine1;
	public DestroyableWallMine mine2;
	public DestroyableWallMine mine3;
	public SurpriseTrigger surpriseTrigger;
	public float triggerDistance;

	/// <summary>
	/// Each row gives on (1) or off (0) for walls 1 to 3. The all-off row is absent, so at least
	/// one mine is always armed. For example, row {0,1,0} arms only mine2.
	/// </summary>
	private int[][] threeWallsCombinations = new int[7][] { 
														new int[3] { 1, 1, 1}, 
														new int[3] { 0, 1, 1}, 
														new int[3] { 1, 0, 1}, 
														new int[3] { 1, 1, 0},
														new int[3] { 0, 0, 1}, 
														new int[3] { 0, 1, 0}, 
														new int[3] { 1, 0, 0}
	};

	override protected void Start() {
		base.Start();

		mine1.GetLifeModule().OnKilled += Mine1Killed;
		mine2.GetLifeModule().OnKilled += Mine2Killed;
		mine3.GetLifeModule().OnKilled += Mine3Killed;
	}

	public override void RandomInitialization() {
		// The integer Random.Range excludes its upper bound, so rows 0 to 6 are equally likely.
		int[] _mines = threeWallsCombinations[UnityEngine.Random.Range(0, threeWallsCombinations.Length)];

		ConfigureMine(mine1, wall1, (_mines[0] == 1));
		ConfigureMine(mine2, wall2, (_mines[1] == 1));
		ConfigureMine(mine3, wall3, (_mines[2] == 1));
	}

	void ConfigureMine(DestroyableWallMine _mine, GameObject _wall, bool _enable) {
		if (_enable) {
			_wall.animation.Play();
		}

		_mine.EnableMine(_enable);
	}

	void Mine1Killed(GameObject _whoHasDied) {
		wall1.GetComponent<Obstacle>().DestroyOnCollision();
		Killed ();
	}

	void Mine2Killed(GameObject _whoHasDied) {
		wall2.GetComponent<Obstacle>().DestroyOnCollision();
		Killed ();
	}

	void Mine3Killed(GameObject _whoHasDied) {
		wall3.GetComponent<Obstacle>().DestroyOnCollision();
		Killed ();
	}

	void Killed() {
		
	}

	public override void Reset() {

		wall1.gameObject.SetActive(true);
		wall2.gameObject.SetActive(true);
		wall3.gameObject.SetActive(true);

		mine1.Initialize();
		mine2.Initialize();
		mine3.Initialize();

		// Samples frame zero of the clip so a wall left mid-animation returns to its start pose.
		wall1.SampleAnimation(wall1.animation.GetClip("CentroEscalado"), 0f);
		wall2.SampleAnimation(wall2.animation.GetClip("CentroEscalado"), 0f);
		wall3.SampleAnimation(wall3.animation.GetClip("CentroEscalado"), 0f);

		// Mines stay inactive until RandomInitialization calls EnableMine, which activates them.
		mine1.gameObject.SetActive(false);
		mine2.gameObject.SetActive(false);
		mine3.gameObject.SetActive(false);
		surpriseTrigger.transform.localPosition = Vector3.forward * triggerDistance;

		wall1.collider.enabled = true;
		wall2.collider.enabled = true;
		wall3.collider.enabled = true;
	}

	// Update is called once per frame
	void Update () {
		if (Application.isEditor && Input.GetKeyDown(KeyCode.R)) {
			Mine1Killed(gameObject);
			Mine2Killed(gameObject);
			Mine3Killed(gameObject);
		}

		if (Application.isEditor && Input.GetKeyDown(KeyCode.T)) {
			Reset();
		}
	}
}
