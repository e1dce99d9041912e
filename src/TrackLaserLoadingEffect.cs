/*
 * Shows a loading laser for a given duration. Initialize activates it and draws a straight line
 * effectDistance long; then, each frame, the line widens and fades in with progress, may blink off
 * briefly, and deactivates itself once the duration has passed.
 */
using UnityEngine;

public class TrackLaserLoadingEffect : LoadingEffectAbstract {
	public LineRenderer laserPath;
	public Color originalColorStart;
	public Color originalColorEnd;
	public float effectDistance = 10;
	public float maxWidth = 0.3f;
	public bool avoidFlickering = false;

	public override void Initialize(WeaponAbstract _sourceWeapon, float _duration){
		duration = _duration;
		gameObject.SetActive(true);
		laserPath.SetPosition(0, Vector3.zero);
		laserPath.SetPosition(1, Vector3.forward * effectDistance);
		currentDuration = 0;

		// Begin to update effect
		UpdateEffect();
	}

	void Update(){

		if(currentDuration > duration){
			gameObject.SetActive(false);
		}

		UpdateEffect();
	}

	private void UpdateEffect(){
		// Elapsed fraction of the duration; for example, 0.5 s into a 2 s duration gives 0.25.
		float progress = currentDuration/duration;

		if(!avoidFlickering){
			// The line blinks off while progress is between 0.1 and 0.15 and again from 0.2 up to
			// 0.3; the last two branches together form that second gap.
			if(progress > 0.1f && progress < 0.15f){
				laserPath.renderer.enabled = false;
			}else if(progress >= 0.2f && progress < 0.25f){
				laserPath.renderer.enabled = false;
			}else if(progress >= 0.25f && progress < 0.3f){
				laserPath.renderer.enabled = false;
			}else{
				laserPath.renderer.enabled = true;
			}
		}

		// Scaling by (1,1,1,progress) keeps RGB and multiplies the original alpha by progress, so
		// the line fades in as it widens.
		Vector4 alpha = new Vector4(1,1,1, progress);

		laserPath.SetColors(Vector4.Scale(originalColorStart, alpha), 
			Vector4.Scale(originalColorEnd, alpha));

		laserPath.SetWidth(progress * maxWidth, progress * maxWidth);

		currentDuration += Time.deltaTime;
	}
}
