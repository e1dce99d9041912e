/*
 * Surprise obstacle whose object snaps into place. Reset puts the object at the origin with the
 * set rotation and moves it 3 units along its own right axis. RandomInitialization replays a 0.2
 * second tween back to the origin, built once in Awake, and plays enableSound.
 */
using UnityEngine;

public class SurpriseObstacleAirSemiCircle : SurpriseObstacle
{
	public Transform semiCircleObject;
	public Vector3 rotation;
	public AudioClip enableSound;
	
	TweenChain tweenChain;
	
	private void Awake()
	{
		tweenChain = new TweenChain();
		
		Tween move = new Tween(semiCircleObject, 0.2f, new TweenConfig().localPosition(Vector3.zero, false));
		tweenChain.append(move);
	}

	public override void RandomInitialization()
	{
		tweenChain.goToAndPlay(0);
		SoundManager.Instance.Play3DSound (enableSound, audio);
	}

	public override void Reset()
	{
		semiCircleObject.localPosition = Vector3.zero;
		semiCircleObject.localEulerAngles = rotation;

		//Move the guy to his initial position
		semiCircleObject.Translate(Vector3.right * 3, Space.Self);
	}
}
