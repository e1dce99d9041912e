/*
 * A floating marker for a friend's profile. Initialize raises it above its spawn point, hides its
 * photo and particles, subscribes to the picture manager's PictureReadyEvent and requests the
 * picture. PictureReady shows the texture when the matching id arrives and then unsubscribes.
 * Update spins the photo's parent while the game is not paused, and touching the player plays the
 * explosion particles and a 3D sound.
 */
using UnityEngine;
using System.Collections.Generic;


public class FacebookFriendMark : MonoBehaviour
{
	public Renderer photo;
	public ParticleSystem explodeParticles;
	public LineRenderer lineRenderer;
	public AudioClip sound;

	private FacebookScores.Profile profile;

	private List<Vector3> collPoints;

	void Start ()
	{
	}

	void OnDestroy ()
	{
		// Unsubscribing here covers marks destroyed before their picture arrived, since
		// PictureReady only unsubscribes on a matching id.
		if(BravoFacebookManager.Instance != null)	BravoFacebookManager.Instance.PictureReadyEvent -= this.PictureReady;
	}

	void OnTriggerEnter( Collider _col )
	{
		if( _col.transform.tag == "Player" )
		{
			explodeParticles.gameObject.SetActive(true);
			explodeParticles.Play();
			DelayedDisable();
			SoundManager.Instance.Play3DSound(sound, audio);
		}
	}

	public void Initialize( FacebookScores.Profile _profile )
	{
		profile = _profile;

		if( GameObject.FindGameObjectWithTag("Player") != null )
		{
			RunbotPlayer player = GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>();
			// A flying player gets the mark 3.5 units up instead of 2, and the offset is added to
			// the current position.
			if(player.currentState != RunbotPlayer.CHARACTER_STATES.Flying)
			{
				transform.position += Vector3.up * 2;
            }
			else
            {
                transform.position += Vector3.up * 3.5f;
            }
			
			explodeParticles.Stop();
			explodeParticles.gameObject.SetActive(false);
			photo.gameObject.SetActive(false);

			if(BravoFacebookManager.Instance != null)
			{
				BravoFacebookManager.Instance.PictureReadyEvent += this.PictureReady;
				BravoFacebookManager.Instance.RequestProfilePicture( _profile.id );
			}
		}
		else
		{
			transform.position += Vector3.up * 2;
			
			explodeParticles.Stop();
			explodeParticles.gameObject.SetActive(false);
			photo.gameObject.SetActive(false);

			if(BravoFacebookManager.Instance != null)
			{
				BravoFacebookManager.Instance.PictureReadyEvent += this.PictureReady;
				BravoFacebookManager.Instance.RequestProfilePicture( _profile.id );
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (Time.timeScale > 0)
			photo.transform.parent.Rotate( Vector3.up * 35f * Time.deltaTime, Space.Self );
	}

	private void PictureReady(string _profileId, Texture2D _pictureTexture)
	{
		// Every requester receives the shared event, so pictures for other profiles are ignored
		// here.
		if(_profileId == profile.id)
		{
			Debug.Log("[FACEBOOK] Picture ready for friend mark: "+profile.name);
			photo.gameObject.SetActive(true);
			photo.material.mainTexture = _pictureTexture;
			
			if(BravoFacebookManager.Instance != null)	BravoFacebookManager.Instance.PictureReadyEvent -= this.PictureReady;
		}
	}

	private void DelayedDisable()
	{
	}

	private void ColistionPoints()
	{
		int numOfPoints = 30;
		float maxDistance = 5.5f;
		Vector3 direction = transform.up;
		// 30 rays spaced 360 / 30 = 12 degrees apart are cast around transform.forward, starting
		// from transform.up. Only rays that hit within 5.5 units add a point, so the line can have
		// fewer than 30 vertices.
		float angleBetweenPoints = 360f / numOfPoints;
		collPoints = new List<Vector3>();

		for( int i = 0; i < numOfPoints; i++ )
		{
			Ray r = new Ray(transform.position, direction);
			RaycastHit hit = new RaycastHit();
			if(Physics.Raycast(r, out hit, maxDistance))
			{
				collPoints.Add( hit.point );
			}

			direction = Quaternion.AngleAxis(angleBetweenPoints, transform.forward) * direction;

		}

		lineRenderer.SetVertexCount( collPoints.Count );
		for( int i = 0; i < collPoints.Count; i++ )
		{
			lineRenderer.SetPosition( i, collPoints[i] );
		}

	}
}
