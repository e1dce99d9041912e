/*
 * Splash screen that loads saved data, tracks an install event and starts an analytics session
 * unless in demo mode. After 2 seconds it fades the splash renderers toward targetColor, and after
 * 5 seconds it loads Game on a first run or MainMenu otherwise.
 */
using UnityEngine;
using com.adjust.sdk;

public class MenuSplash : MonoBehaviour 
{
	private const float LOAD_GAME_WAITING_TIME = 5f;	
	
	public Renderer[] bravoSplashElements;
	public float fadeSpeed;
	public Color targetColor;
	
	private bool startBravoFadeOut;
	
	private void Awake()
	{
		Blackboard.Instance.LoadGame();

		// Track app installs.
		AdjustEvent install = new AdjustEvent("ADJUST_INSTALL_EVENT_TOKEN");
		Adjust.trackEvent(install);

		if(!Blackboard.Instance.demoVersion)
		{
			BravoAnalytics.Instance.StartSession();
		}
	}

	private void Start()
	{
		Invoke("StartBravoFadeOut", 2f);
		Invoke("ContinueLoadingGame",LOAD_GAME_WAITING_TIME);
	}
	
	private void Update()
	{
		if(startBravoFadeOut)
		{
			foreach(Renderer renderer in bravoSplashElements)
			{
				// Lerping from the current color each frame eases the fade, which slows as it
				// nears targetColor.
				renderer.material.color = Color.Lerp(renderer.material.color,targetColor,Time.deltaTime * fadeSpeed);	
			}
		}
		
	}
	
	private void StartBravoFadeOut()
	{
		startBravoFadeOut = true;	
	}
	
	private void ContinueLoadingGame()
	{
		if(Blackboard.Instance.firstTime)
		{
			GoToGame();
		}
		else
		{
			GoToMenu();
		}
	}
	
	private void GoToGame()
	{
		SceneLoader.LoadScene("Game",false,null);
	}
	
	private void GoToMenu()
	{
		SceneLoader.LoadScene("MainMenu",false,null);
	}
}
