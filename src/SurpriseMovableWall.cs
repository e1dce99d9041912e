/*
 * Surprise obstacle that slides a wall at constant speed to triggerDistance ahead over time
 * seconds, plays enableSound and turns the flares to damageColor. Reset puts the wall back at its
 * origin, shows it, moves the trigger to triggerDistance ahead and restores okColor.
 */
using UnityEngine;

public class SurpriseMovableWall : SurpriseObstacle
{
	public Transform wall;
	public AudioClip enableSound;
	public SurpriseTrigger surpriseTrigger;
	public float triggerDistance;
	public float time;
	public exSprite[] flares;
	public Color okColor;
	public Color damageColor;

	private TweenChain tweenChain;

	public override void RandomInitialization()
	{
		tweenChain = new TweenChain();

		Tween move = new Tween(wall, time, new TweenConfig().localPosition(Vector3.forward * triggerDistance, false).setEaseType(EaseType.Linear), null);
		tweenChain.append(move);

		tweenChain.goToAndPlay(0f);

		SoundManager.Instance.Play3DSound(enableSound, wall.audio);

		foreach(exSprite flare in flares) {
			flare.color = damageColor;
		}
	}
	
	public override void Reset()
	{
		wall.localPosition = Vector3.zero;
		wall.gameObject.SetActive(true);
		surpriseTrigger.transform.localPosition = Vector3.zero;
		surpriseTrigger.transform.Translate(Vector3.forward * triggerDistance, Space.Self);
		foreach(exSprite flare in flares) {
			flare.color = okColor;
		}
	}
}
