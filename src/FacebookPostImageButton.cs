/*
 * Posts a snapshot from cameraToPost to Facebook: a press plays a sound and an optional flash,
 * renders the camera into a temporary texture, encodes it as PNG and uploads it with the caption
 * RunBot, logging only the result. The camera object is active only while a capture is pending.
 */
using UnityEngine;
using Prime31;

public class FacebookPostImageButton : FacebookPost {

	public Camera cameraToPost;

	public string messageToPost;

	public AudioClip soundOnComplete;

	public FlashFeedback flash;

	private string currentMessage = string.Empty;

	public void Awake () {
		cameraToPost.gameObject.SetActive (false);
	}

	protected override void FacebookButtonPressed(InputManager.TouchCollision _collisionInfo)
	{
		Debug.Log ("facebook pressed");
		ButtonPressed (_collisionInfo);
	}

	void OnGUI () {
		// Debug builds show the last message set through setCurrentMsg.
		if (Debug.isDebugBuild)
			GUI.Label (new Rect (200f, 200f, 500f, 100f), currentMessage);
	}

	void setCurrentMsg (string t) {
		Debug.Log (t);
		currentMessage = t;
	}

	void ButtonPressed (InputManager.TouchCollision _collisionInfo) 
	{
		SoundManager.Instance.Play2DSound(soundOnComplete);
		if(flash != null)
			flash.Activate (0.5f);

		cameraToPost.gameObject.SetActive (true);
		RenderTexture.active = cameraToPost.targetTexture;
		// On a 1920x1080 screen with viewport width 1 this gives a 960x540 capture.
		int cropStartX = Mathf.FloorToInt (Screen.width * 0.5f * cameraToPost.rect.width);
		int cropStartY = Mathf.FloorToInt (Screen.height * 0.5f);
		RenderTexture cropped = new RenderTexture (cropStartX, cropStartY,24);
		cameraToPost.targetTexture = cropped;
		Texture2D image = new Texture2D (cropStartX,cropStartY,TextureFormat.RGB24,false);
		cameraToPost.Render ();
		// ReadPixels copies from the active render texture, so the capture must be active here.
		RenderTexture.active = cropped;
		image.ReadPixels (new Rect(0, 0, cropStartX, cropStartY),0, 0, false);
		// Detaching first keeps the camera and the active target off the texture destroyed next.
		cameraToPost.targetTexture = null;
		RenderTexture.active = null;
		Destroy (cropped);
		byte[] bytes = image.EncodeToPNG ();
		Destroy (image);

		PostFacebookImage (bytes);
	}

	public void PostFacebookImage (byte[] bytes) {
		
		Debug.Log ("Posting image...");
		cameraToPost.gameObject.SetActive (false);
		Facebook.instance.postImage (bytes,
		                             "RunBot",
		                             ( string error, object obj ) =>
		                             {
			if (error != null)
							{
				Debug.LogError("[FACEBOOK] Error posting on wall: " + error);

							}
							else
							{
								Debug.Log("Posted");

							}
		                             } );
	}


}
