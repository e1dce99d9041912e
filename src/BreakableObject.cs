/*
 * Swaps an intact model for broken debris when something touches it, either through a collision or
 * a trigger, or when its LifeModule reports a kill. Awake records the local pose of every
 * breakable child so OnEnable can restore them, which lets the object be re-enabled and broken
 * again. When setIKhandsOnCollision is set, touching the player turns on the player's IK hands and
 * shakes the camera. A half-second delayed call or the trigger exit turns the hands off again.
 */
using UnityEngine;

public class BreakableObject : MonoBehaviour {
	public GameObject normalObject;
	public GameObject breakedObject;
	public GameObject particleEffect;
	public AudioClip breakSound;
	public float explosionForce;
	public float explosionRadius;
	public Transform explosionForcePosition;
	public bool enable3DDebris;
	public Transform breakablePartsParent;
	public bool setIKhandsOnCollision = false;
	
	/// <summary>
	/// Indexed by child order and captured in Awake. OnEnable reads them back by the same index, so
	/// it relies on the child count staying the same.
	/// </summary>
	private Vector3[] partsPosition;
	private Quaternion[] partsRotation;
	
	private LifeModule lifeModule;

	void Awake() {
		breakedObject.SetActive(false);
		if (particleEffect != null) {
			particleEffect.SetActive(false);
		}
		lifeModule = GetComponent<LifeModule>();

		if (lifeModule != null) {
			// A kill reported by the life module breaks the object just as contact does.
			lifeModule.OnKilled += KilledBylaser;
		} 

		if (breakablePartsParent != null) {
			partsPosition = new Vector3[breakablePartsParent.childCount];
			partsRotation = new Quaternion[breakablePartsParent.childCount];
			
			for (int i=0; i<breakablePartsParent.childCount; i++) {
				partsPosition[i] = breakablePartsParent.GetChild(i).localPosition;
				partsRotation[i] = breakablePartsParent.GetChild(i).localRotation;
			}
		}
	}
	
	void KilledBylaser(GameObject _killed) {
		Break();
	}

	void OnEnable() {
		normalObject.SetActive(true);
		breakedObject.SetActive(false);
		if (particleEffect != null) {
			particleEffect.SetActive(false);
		}
		// Re-enabled here because Break turns the collider off.
		collider.enabled = true;
		if (lifeModule != null) {
			lifeModule.Reset();
		}

		if (breakablePartsParent != null) {

			for (int i=0; i<breakablePartsParent.childCount; i++) {
				breakablePartsParent.GetChild(i).localPosition = partsPosition[i];
				breakablePartsParent.GetChild(i).localRotation = partsRotation[i];
			}
		}

	}

	void OnCollisionEnter(Collision _col) {
		// The activeSelf check stops an already broken object from grabbing the player's hands
		// again.
		if (setIKhandsOnCollision && normalObject.activeSelf && _col.transform.CompareTag("Player")) {
			_col.gameObject.GetComponent<RunBotController>().usingIkHands = true;
			Camera.main.GetComponent<RunbotCamera>().Shake(.1f,false);
			Invoke("DelayedDisableIkHands", .5f);
		}

		// Breaks on any collision, not only with the player.
		Break ();
	}

	void OnTriggerEnter(Collider _other) {
		if (setIKhandsOnCollision && normalObject.activeSelf && _other.CompareTag("Player")) {
			_other.GetComponent<RunBotController>().usingIkHands = true;
			Camera.main.GetComponent<RunbotCamera>().Shake(.1f,false);
			Invoke("DelayedDisableIkHands", .5f);
		}
		Break ();
	}

	void DelayedDisableIkHands() {
		if (GameObject.FindWithTag("Player") != null && GameObject.FindWithTag("Player").GetComponent<RunBotController>() != null) {
			GameObject.FindWithTag("Player").GetComponent<RunBotController>().usingIkHands = false;
		}
	}

	public void Break() {
		normalObject.SetActive(false);
		collider.enabled = false;
		// Without enable3DDebris the intact model still vanishes, but no debris appears and no
		// explosion force is applied.
		if (enable3DDebris) {
			breakedObject.SetActive(true);
		}

		if (particleEffect != null) {
			particleEffect.SetActive(true);
		}

		if (breakSound != null) {
			SoundManager.Instance.Play3DSound(breakSound, audio);
		}
		if ( explosionForcePosition != null && enable3DDebris) {
			foreach (Rigidbody r in breakedObject.GetComponentsInChildren<Rigidbody>()) {
				r.AddExplosionForce(explosionForce, explosionForcePosition.position, explosionRadius);
			}	
		}
	}

	void OnTriggerExit(Collider _other) {
		if (_other.CompareTag("Player")) {
			_other.GetComponent<RunBotController>().usingIkHands = false;
		}
	}

}
