/*
 * Pulses an exSpriteBorder's color back and forth between its starting color and colorToGo, easing
 * toward the current target each frame.
 */
using UnityEngine;

public class ButtonGlowAnim : MonoBehaviour {
	
	public Color colorToGo;
	public float colorChangeSpeed = 1f;
	
	private Color originalColor;
	private exSpriteBorder spriteBorder;
	private Color targetColor;
	
	// Use this for initialization
	void Start () {
		spriteBorder = GetComponent<exSpriteBorder>();
		originalColor = spriteBorder.color;
	}
	
	// Update is called once per frame
	void Update () {
		// Lerping by a per-frame fraction eases toward the target but only approaches it, so the
		// switches below use a closeness threshold instead of equality.
		spriteBorder.color = Color.Lerp(spriteBorder.color,targetColor,Time.deltaTime*colorChangeSpeed);
		
		// The target flips once the color is within a squared distance of 0.01 of either end
		// color.
		if(Vector4.SqrMagnitude(spriteBorder.color - originalColor) < 0.01f) {
			targetColor = colorToGo;
		}
		
		if(Vector4.SqrMagnitude(spriteBorder.color - colorToGo) < 0.01f) {
			targetColor = originalColor;
		}
	}
}
