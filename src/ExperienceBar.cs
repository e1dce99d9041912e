/*
 * Draws a progress bar by scaling a bordered sprite's width to a clamped fraction of its starting
 * width. It bursts a particle effect at the bar's leading edge whenever the fraction rises. Awake
 * captures the starting width and caches the particle system, and SetPercentage repeats that setup
 * if the cache is still empty.
 */
using UnityEngine;

public class ExperienceBar : MonoBehaviour 
{
	//==========================================================================================
	// Properties:
	//==========================================================================================
	public exSpriteBorder 		spriteBorder;
	public Transform 			particleEffect;
	
	//==========================================================================================
	// Variables:
	//==========================================================================================
	float 						originalWidth;
	
	ParticleSystem				particleEffectCache;

	float						oldPercentage		= 1f;

	//==========================================================================================
	// Methods:
	//==========================================================================================	
	void Awake()
	{
		Initialize();	

		particleEffect.gameObject.SetActive(false);
	}

	void Initialize()
	{
		if (particleEffectCache == null)
		{
			originalWidth 	= spriteBorder.width;
			
			if (spriteBorder != null)
			{
				particleEffect.position = spriteBorder.transform.position - Vector3.forward;
				
				particleEffectCache = particleEffect.particleSystem;
			}
		}
	}

	public void SetPercentage(float _percentage)
	{
		_percentage = Mathf.Clamp01(_percentage);

		if (particleEffectCache == null)
			Initialize();
		
		spriteBorder.width = _percentage * originalWidth;

		if (_percentage > oldPercentage)
        {
			particleEffect.gameObject.SetActive(true);
			// Places the effect at the fill's end, one unit along negative z and 10 units back
			// from the edge: width 200, scale 1 and percentage 0.5 give an x offset of 100 − 10 =
			// 90.
			particleEffect.position = spriteBorder.transform.position - Vector3.forward + Vector3.right * _percentage * originalWidth * spriteBorder.scale.x - Vector3.right * 10f;
			
			particleEffectCache.Emit(4);
		}
        else
        {
            particleEffect.gameObject.SetActive(false);
        }

		oldPercentage = _percentage;
	}
}
