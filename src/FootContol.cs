/*
 * Plays a footstep sound and a dust particle when either foot lands on the floor. Update compares
 * each foot's orientation with the robot's up axis and casts a short ray toward the floor. A hit
 * calls FootStep, and two flags alternate so that each foot fires once per landing until the other
 * foot lands. FootStep drops steps that come within 0.1 seconds of the last one and reuses one
 * particle system created in Start.
 */
using UnityEngine;

public class FootContol : MonoBehaviour
{
	public Transform leftFoot;
	public Transform rightFoot;
	public GameObject footStepParticles;
	
	private Ray ray;
	/// <summary>
	/// Set when this foot fires and cleared when the other foot fires, so a foot resting on the
	/// floor for many frames counts as one step.
	/// </summary>
	private bool leftFootAlreadyHit;
	private bool rightFootAlreadyHit;
	private ParticleSystem instantiateParticleEffects;
	private Transform particleSystemTransform;
	private AudioSource myAudioSource;
	private RunbotPlayer runBotPlayer;
	private float lastTimeAudioPlay;
	private float minimumTimeBetweenFootSteps = 0.1f;
	private Transform robotTransform;

	void Start()
	{
		GameObject instantiateParticleEffectsGo = (GameObject)Instantiate(footStepParticles);
		instantiateParticleEffects = instantiateParticleEffectsGo.particleSystem;
		particleSystemTransform = instantiateParticleEffectsGo.transform;
		runBotPlayer = GetComponent<RunbotPlayer>();
		robotTransform = transform;

		//Create an audioSource, copy its configuration
		AudioSource audioSource = audio;
		// A separate source lets footsteps use their own pitch and volume, while rolloff and
		// minimum distance are copied from the existing audio component.
		myAudioSource = gameObject.AddComponent<AudioSource>();
		myAudioSource.rolloffMode = audioSource.rolloffMode;
		myAudioSource.minDistance = audioSource.minDistance;
		myAudioSource.volume = 0.3f;
	}

	private void OnEnable()
	{
		// Quality levels below 1 disable the component, so footsteps never run on the lowest
		// setting.
		if((int)QualitySettingsConfigurator.Instance.currentQualitySetting < 1)
		{
			enabled = false;
		}
	}
	
	//Check if the foot is not up and collides with the floor
	void Update()
	{
		float angle = Vector3.Angle(leftFoot.up, robotTransform.up);
		if (angle < 10)
		{
			ray = new Ray(leftFoot.position, -leftFoot.up);
			
			if(Physics.Raycast(ray, 0.075f, 1 << LayerMask.NameToLayer("Floor")) && !leftFootAlreadyHit)
			{
				FootStep(leftFoot);
				leftFootAlreadyHit = true;
				rightFootAlreadyHit = false;
			}
		}
		
		angle = Vector3.Angle(rightFoot.up, robotTransform.up);
		// The right foot's local up points against the robot's up, so the test is for angles near
		// 180 degrees and the ray runs along +up, mirroring the left foot.
		if (angle > 170)
		{
			ray = new Ray (rightFoot.position, rightFoot.up);
			if(Physics.Raycast(ray, 0.075f, 1 << LayerMask.NameToLayer("Floor")) && !rightFootAlreadyHit)
			{
				FootStep(rightFoot);
				rightFootAlreadyHit = true;
				leftFootAlreadyHit = false;
			}
		}
	}
	
	//Produce the footstep effects, screenshake, particles and sound
	private void FootStep(Transform _foot)
	{
		// A step that is too close to the previous one is dropped entirely, particle included.
		if (Time.timeSinceLevelLoad > lastTimeAudioPlay + minimumTimeBetweenFootSteps)
		{
			myAudioSource.pitch = Random.Range(0.8f,1.2f);
			SoundManager.Instance.Play3DSound ( runBotPlayer.sounds.footStep, myAudioSource );
			lastTimeAudioPlay = Time.timeSinceLevelLoad;
			
			particleSystemTransform.position = _foot.position + (Vector3.up * 0.005f);
			instantiateParticleEffects.Emit(1);
		}
	}
}
