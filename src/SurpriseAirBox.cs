/*
 * Surprise obstacle that drops a box onto the track at one of two heights, announced by a laser
 * sight. RandomInitialization picks the height, sets the Obstacle's type and pass point to match,
 * reveals the box after 0.2 seconds and tweens it over 0.7 seconds. HitParticles then plays the
 * impact effects. Reset lifts and hides the box and rewinds the animations for the last choice.
 */
using UnityEngine;
using System.Collections;

public class SurpriseAirBox : SurpriseObstacle
{
	public Transform box;
	public Transform slideUnderPassPoint;
	public Transform jumpWithHandsPassPoint;
	public GameObject laserSight;
	public ParticleSystem hitParticle;
	public AudioClip hitSound;
	public float triggerDistance;
	public SurpriseTrigger surpriseTrigger;
	
	private Obstacle obstacle;
	
	private TweenConfig high;
	private TweenConfig medium;
	/// <summary>
	/// Stays -1 until the first RandomInitialization, so Reset samples no animation before a choice
	/// exists.
	/// </summary>
	private int random = -1;
	
	private void Awake()
	{
		obstacle = box.GetComponent<Obstacle>();
		high = new TweenConfig().localPosition(Vector3.zero, false).setEaseType(EaseType.ExpoIn);
		// Ends one unit below high, which turns a slide-under block into one that must be jumped
		// with hands.
		medium = new TweenConfig().localPosition(Vector3.zero + Vector3.down * 1, false).setEaseType(EaseType.ExpoIn);
	}

	public override void RandomInitialization()
	{
		random = Random.Range(0, 2);

		laserSight.gameObject.SetActive(true);
		laserSight.animation.Play();

		StartCoroutine(Delay(0.2f));

		if(random == 0)
		{
			obstacle.obstacleType = ActionTypes.OBSTACLES.SlideUnder;
			obstacle.passPoint = slideUnderPassPoint;
			Go.to(box, 0.7f, high);
		}
		else
		{
			obstacle.obstacleType = ActionTypes.OBSTACLES.JumpWithHands;
			obstacle.passPoint = jumpWithHandsPassPoint;
			Go.to(box, 0.7f, medium);
		}

		// Matches the 0.7 second tween, so the impact fires as the box arrives.
		Invoke("HitParticles", 0.7f);
	}

	private IEnumerator Delay(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		box.gameObject.SetActive(true);
	}

	public void HitParticles()
	{
		hitParticle.gameObject.SetActive(true);
		laserSight.SetActive(false);
		hitParticle.Play();

		if(random == 0)
		{
			box.animation.Play("Front");
		}
		else
		{
			box.animation.Play("Front");
			// Top plays on layer 1 so that it blends over Front instead of replacing it.
			box.animation["Top"].layer = 1;
			box.animation.Play("Top");
			box.animation["Top"].weight = 1f;
		}
		
		SoundManager.Instance.Play3DSound ( hitSound, audio );
	}
	
	public override void Reset()
	{
		box.position += Vector3.up * 5;
		box.gameObject.SetActive(false);
		laserSight.SetActive(false);
		surpriseTrigger.transform.localPosition = Vector3.forward * triggerDistance;
		hitParticle.Stop(true);
		hitParticle.Clear(true);

		if(random == 1)
		{
			obstacle.gameObject.SampleAnimation(obstacle.animation.GetClip("Top"), 0);
			obstacle.gameObject.SampleAnimation(obstacle.animation.GetClip("Front"), 0);
		}
		else if(random == 0)
		{
			obstacle.gameObject.SampleAnimation(obstacle.animation.GetClip("Front"), 0);
		}
	}

	void Update()
	{
	}
}
