/*
 * Single-wall version of the mined wall: RandomInitialization always arms the one mine, and
 * killing that mine destroys the wall. Reset reactivates the wall and reinitializes and hides the
 * mine. It also moves the surprise trigger triggerDistance ahead, returns the wall to its first
 * animation frame and re-enables the wall's collider.
 */
using UnityEngine;

public class DestroyableWallSingle : SurpriseObstacle {

	public GameObject wall1;
	public DestroyableWallMine mine1;
	public SurpriseTrigger surpriseTrigger;
	public float triggerDistance;

	override protected void Start() {
		base.Start();
		
		mine1.GetLifeModule().OnKilled += Mine1Killed;
	}
	

	public override void RandomInitialization() {
		ConfigureMine(mine1, wall1, true);
	}

	
	public void Mine1Killed(GameObject _whoHasDied) {
		wall1.GetComponent<Obstacle>().DestroyOnCollision();
	}


	void ConfigureMine(DestroyableWallMine _mine, GameObject _wall, bool _enable) {
		if (_enable) {
			_wall.animation.Play();
		}
		
		_mine.EnableMine(_enable);
	}
	
	
	public override void Reset() {
		gameObject.SetActive(true);
		wall1.SetActive(true);

		mine1.gameObject.SetActive(false);

		mine1.Initialize();

		surpriseTrigger.transform.localPosition = Vector3.forward * triggerDistance;

		mine1.gameObject.SetActive(false);

		wall1.gameObject.SampleAnimation(wall1.animation.GetClip("CentroEscalado"), 0f);

		wall1.collider.enabled = true;
	}
}
