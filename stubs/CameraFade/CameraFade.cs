// Stand-in for the camera fade script: StartFade moves the screen overlay colour to a new colour over
// a duration. Nothing is drawn; the overlay colour is only held.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	public Color currentScreenOverlayColor = new Color(0f, 0f, 0f, 0f);

	private Color startColor;
	private Color targetColor;
	private float fadeDuration;
	private float fadeElapsed;

	public void StartFade(Color _newScreenOverlayColor, float _fadeDuration)
	{
		startColor = currentScreenOverlayColor;
		targetColor = _newScreenOverlayColor;
		fadeDuration = _fadeDuration;
		fadeElapsed = 0f;

		if (_fadeDuration <= 0f)
			currentScreenOverlayColor = _newScreenOverlayColor;
	}

	private void Update()
	{
		if (fadeDuration <= 0f || fadeElapsed >= fadeDuration)
			return;

		fadeElapsed += Time.deltaTime;
		if (fadeElapsed >= fadeDuration)
			currentScreenOverlayColor = targetColor;
		else
			currentScreenOverlayColor = Color.Lerp(startColor, targetColor, fadeElapsed / fadeDuration);
	}
}
