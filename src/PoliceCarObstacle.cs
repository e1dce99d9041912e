/*
 * Surprise obstacle that brings a police car into view. RandomInitialization runs a tween flow
 * that lifts the car over 1 second and starts a 0.7 second rotation at 0.3 seconds. It also plays
 * policeAudioclip and shows the car, and OnComplete turns on bobbing when the rotation ends. Reset
 * moves the car 20 units along its up axis, restores initialRotation, stops bobbing and hides the
 * car.
 */
using UnityEngine;

public class PoliceCarObstacle : SurpriseObstacle
{
	public GameObject policeCar;
	public Vector3 initialRotation;
	public Vector3 finalRotation;
	public Vector3 offset;
	public AudioClip policeAudioclip;

	private Vector3 originalPosition;

	private void Awake()
	{
	}

	public override void RandomInitialization()
	{
		// The target is in local space: offset plus 0.4 units up.
		Tween upTween = new Tween(policeCar.transform, 1f, new TweenConfig().localPosition((Vector3.up * 0.4f) + offset, false).setEaseType(EaseType.CircOut), null);
		Tween rotateTween = new Tween(policeCar.transform, 0.7f, new TweenConfig().rotation(finalRotation, false), OnComplete);
		TweenFlow flow = new TweenFlow();
		flow.insert(0, upTween).insert(0.3f, rotateTween);
		flow.play();
		SoundManager.Instance.Play3DSound(policeAudioclip, policeCar.audio);
		policeCar.gameObject.SetActive(true);
	}

	public void OnComplete(AbstractTween _tween)
	{
		policeCar.GetComponent<CameraBobbing>().bobbing = true;
	}

	public override void Reset()
	{		
		policeCar.transform.localPosition = offset + (policeCar.transform.up * 20);
		policeCar.transform.localEulerAngles = initialRotation;
		policeCar.GetComponent<CameraBobbing>().bobbing = false;
		policeCar.SetActive(false);
	}
}
