using UnityEngine;

/// <summary>
/// Keeps a pool of clouds around a point ahead of the player, drifts them along its up axis and
/// respawns any that pass maxDistance, so the field never runs out.
/// </summary>
public class CloudInfiniteGenerator : MonoBehaviour {
	public exSprite[] clouds;						// Clouds array to spawn
	public int cloudsNumber;						// Number of clouds in the map
	public float maxDistance;						// Max distance from player to do recicle
	public float speed;								// Speed of the clouds

	private int minJitter = 3;						// Minimum jitter position
	private int maxJitter = 6; 						// Maximum jitter position

	public Transform baseCloud;

	private float cloudOpacity = 1f;
	private Transform[] instantiatedClouds;			// Array of current spawned clouds
	private Transform myTransform;					// Main transform

	private Transform playerTransform;				// Target that is attached to generator
	private bool initialized = false;

	private Vector3 previousPosition;

	public float GeneralOpacity {
		get { return cloudOpacity; }
		set {
			// Only cloud alpha changes here; Update overwrites it again every frame for clouds
			// that are not being recycled, capped at 0.15.
			foreach (Transform cloud in instantiatedClouds) {
				exSprite sprite = cloud.GetComponent<exSprite>();
				
				Color cloudColor = sprite.color;
				sprite.color = new Color(cloudColor.r, cloudColor.g, cloudColor.b, value);
			}

			cloudOpacity = value;
		}
	}

	void Awake(){

		instantiatedClouds = new Transform[cloudsNumber];	// Cache the size of the array

		myTransform = this.transform;						// Cache my transform

		// Loop for instantiate the clouds and place in random position, rotation and scale
		for (int i = 0; i < cloudsNumber; i++) {

			Transform realCloud = clouds[Random.Range(0,clouds.Length)].transform;
			// Apply mesh randomness
			Vector3 newPosition = this.transform.position + Random.insideUnitSphere * Random.Range (minJitter, maxJitter);
			// Halving the sphere to non-negative height keeps every cloud at or above the
			// generator, on the side they drift toward.
			newPosition = new Vector3(newPosition.x, myTransform.position.y + Mathf.Abs(newPosition.y - myTransform.position.y) * 0.4f, newPosition.z);
			// Stacking by index spreads the start heights, e.g. cloud 5 starts 5 units higher, so
			// they reach maxDistance at different times.
			newPosition = newPosition + myTransform.up * i;				// Upper cloud

			Vector3 newRotation = new Vector3(realCloud.transform.eulerAngles.x, Random.Range (0f, 360f), realCloud.transform.eulerAngles.z);

			Transform instantiatedCloud = Instantiate (realCloud, newPosition, Quaternion.Euler(newRotation)) as Transform;	// Instantiate the actual cloud
			instantiatedClouds [i] = instantiatedCloud;				// Save for mantain track of instantiated objects
			instantiatedCloud.parent = this.transform;				// Set cloud parent

			instantiatedCloud.gameObject.SetActive(false);			// Disable cloud
		}

		if (baseCloud != null) {
			baseCloud.gameObject.SetActive(false);						// Disable
		}
	}

	/// <summary>
	/// Enables the cloud infinite generator on specific position
	/// </summary>
	/// <param name="_position">_position.</param>
	public void Enable(Vector3 _position){

		foreach( Transform clouds in instantiatedClouds){
			clouds.gameObject.SetActive(true);
		}

		if(baseCloud != null){
			baseCloud.gameObject.SetActive(true);						// Enable
		}

		myTransform.position = _position;

		GeneralOpacity = 0.15f;
	}

	public void Disable(){

		if(initialized){

			GeneralOpacity = 0.15f;
			// GoKit tweens the property by name, so renaming GeneralOpacity breaks the fade;
			// clouds are only deactivated when the 0.3 s fade completes.
			Go.to(this, 0.3f, new TweenConfig().floatProp("GeneralOpacity", 0).onComplete(DisableEnded));

			initialized = false;

			// Zero is the "no previous frame" marker Update checks, so the next attach does not
			// jump by a stale offset.
			previousPosition = Vector3.zero;
		}
	}

	void DisableEnded(AbstractTween _tween){
		foreach(Transform clouds in instantiatedClouds){
			clouds.gameObject.SetActive(false);
		}
		
		if(baseCloud != null){
			baseCloud.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tracks a transform, becomes his center.
	/// </summary>
	/// <param name="_playerTransform">_playerTransform. The actual target tracking for</param>
	public void AttachToPlayer(Transform _playerTransform){
		initialized = true;
		playerTransform = _playerTransform;
		// Starting two units short of maxDistance ahead of the player places the clouds in front
		// of the camera's travel.
		myTransform.position = _playerTransform.position + _playerTransform.forward * (maxDistance - 2);
	}

	void Update(){

		if(initialized){
			
			// Skipped on the first frame after attaching, because there is no previous player
			// position yet.
			if(previousPosition != Vector3.zero){
				// Follows the player and keeps the generator the same distance ahead of him each
				// frame.
				myTransform.position = playerTransform.position
					+ playerTransform.forward * (maxDistance - 2);
			}

			foreach(Transform clouds in instantiatedClouds){
				// Local y is used as distance because clouds only travel along the generator's up
				// axis.
				float distance = clouds.localPosition.y;

				if(distance > maxDistance){		// If the distance is bigger than max distance, recycle.
					Vector3 newPosition = Random.insideUnitSphere * Random.Range (minJitter, maxJitter);
					Vector3 newPositionIgnoreHeight = new Vector3(newPosition.x, 0, newPosition.z);
					Vector3 newRotation = new Vector3(clouds.eulerAngles.x, Random.Range(0f, 360f), clouds.eulerAngles.z);
					clouds.rotation = Quaternion.Euler(newRotation);
					clouds.localPosition = newPositionIgnoreHeight;

				}else{		

					Transform realCloud = clouds;

					exSprite cloudSprite =realCloud.GetComponent<exSprite>();
					Color cloudColor = cloudSprite.color;

					// Alpha rises with distance in the first half and falls in the second, both
					// capped at 0.15; e.g. maxDistance 20: y 2 gives 0.1, y 18 gives 0.1.
					if(distance <= maxDistance/2){
						cloudSprite.color = new Color(cloudColor.r, cloudColor.g, cloudColor.b, 
							Mathf.Clamp(distance/maxDistance, 0, 0.15f));
						
					}else{
						cloudSprite.color = new Color(cloudColor.r, cloudColor.g, cloudColor.b, 
							Mathf.Clamp(1 - (distance/maxDistance), 0, 0.15f));
					}
					
					clouds.Translate(myTransform.up * Time.deltaTime * speed, Space.World);
				}
			}

			previousPosition = playerTransform.position;
		}
	}
}
