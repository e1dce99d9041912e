/*
 * Scripted demo camera work. Start stops the runner on the object tagged Player and frames a
 * close-up, then raises the shot, starts the run, plays a brief slow-motion angle and resets the
 * camera. Entering this object's trigger plays an ending tour of camera positions, then shows two
 * logos and fades in their alpha. All positions are passed with Space.Self.
 */
using UnityEngine;
using System.Collections;

public class DemoCode : MonoBehaviour {
	
	public GUITexture logo;
	public GUITexture logoBravo;

	private RunBotController runBot;
	private RunbotCamera botCamera;
	private bool enableColorChange = false;

	void Start () 
	{
		this.runBot = GameObject.FindGameObjectWithTag("Player").GetComponent<RunBotController>();
	
		this.runBot.Stop();

		this.botCamera = Camera.main.GetComponent<RunbotCamera>();	

		StartCoroutine(this.StartSequence());
	}
	
	
	IEnumerator StartSequence() 
	{
		this.botCamera.ChangeTargetPosition(new Vector3(0.86f, 0.39f, -1.08f), 0.01f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(0.94f, 0.43f, 2.1f), 0.01f, Space.Self);

		yield return new WaitForSeconds(3);

		this.botCamera.ChangeTargetPosition(new Vector3(0.86f, 1.03f, -1.08f), 5f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(0.94f, 1.59f, 2.1f), 5f, Space.Self);

		yield return new WaitForSeconds(6);

		this.botCamera.ResetCamera(1);
		this.runBot.Run();

		yield return new WaitForSeconds(1.75f);

		// WaitForSeconds uses scaled time, so the 1.2 second wait below lasts about 4 real seconds
		// at 0.3.
		Time.timeScale = 0.3f;
		
		// The camera's smoothing is saved here and restored once the slow-motion shot ends.
		float originalSmooth = this.botCamera.smooth;
		this.botCamera.smooth = 10f;
		this.botCamera.ChangeTargetPosition(new Vector3(0.94f, 0.72f, 1.84f), 0.05f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(0f, 1.01f, 0f), 0.05f, Space.Self);

		yield return new WaitForSeconds(1.2f);

		this.botCamera.smooth = originalSmooth;
		Time.timeScale = 1;

		this.botCamera.ResetCamera(1);
	}
	

	/// <summary>
	/// Each trigger entry starts another EndSequence, so several entries run overlapping sequences.
	/// </summary>
	void OnTriggerEnter() {
		StartCoroutine(this.EndSequence());
	}

	IEnumerator EndSequence() 
	{
		yield return new WaitForSeconds(1);

		this.botCamera.ChangeTargetPosition(new Vector3(0.65f, 0.8f, 2.13f), 4f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(0f, 1.01f, 0f), 4f, Space.Self);

		yield return new WaitForSeconds(4);

		this.botCamera.ChangeTargetPosition(new Vector3(-2.35f, 2.19f, -0.36f), 4f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(0f, 1.01f, 0f), 4f, Space.Self);

		yield return new WaitForSeconds(4);

		this.botCamera.ChangeTargetPosition(new Vector3(-0.56f, 2.55f, -1.66f), 2f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(0f, 1f, 0f), 2f, Space.Self);

		yield return new WaitForSeconds(2);

		this.botCamera.ChangeTargetPosition(new Vector3(2.16f, 2.76f, -0.93f), 4f, Space.Self);
		this.botCamera.ChangeLookatPosition(new Vector3(1.48f, 1.68f, 0f), 4f, Space.Self);
		
		yield return new WaitForSeconds(5);

		this.logo.gameObject.SetActive(true);
		this.logoBravo.gameObject.SetActive(true);
		this.enableColorChange = true;
	}

	void Update()
	{
		if(this.enableColorChange)
		{
			// Alpha moves a deltaTime fraction toward 1 each frame, an easing approach. logoBravo
			// takes logo's whole colour, not just its alpha.
			Color _aux = this.logo.color;
			_aux.a = Mathf.Lerp(_aux.a, 1, Time.deltaTime * 1);
			this.logo.color = _aux;
			this.logoBravo.color = _aux;
		}
	}
}
