/*
 * Pauses the game behind a menu with continue, retry and exit buttons and a mission panel, then
 * resumes through a three-second countdown. Open slows time to 0.000001, fades out sound and music
 * and attaches the button handlers. Close detaches them and either starts the countdown (continue)
 * or hides at once (retry or exit). Update drives the countdown from real time, since game time
 * barely advances while paused, and when it runs out restores the time scale, hides the menu and
 * shows the HUD again.
 */
using UnityEngine;
using System;

public class PauseMenu : MonoBehaviour
{
    public SpriteBorderButton continueButton;
    public SpriteBorderButton retryButton;
    public SpriteBorderButton exitButton;
    public GameObject menuPauseElements;
    public Transform missionPanelAnchor;
    public BravoText countDown;
	public AudioClip countDownSound;
    public GameOverPanel missionPanel;
    
    /// <summary>
    /// Real-time moment, taken from realtimeSinceStartup, at which the resume countdown ends.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Next whole second at which the countdown plays its tick sound and pulse.
    /// </summary>
    int secondsCounter = 0;
    bool enableCountDown = false;
	TweenConfig scaleTween;

    GameOverPanel instantiatedMissionPanel;
	
	void Awake()
	{
		scaleTween = new TweenConfig().scale(countDown.transform.localScale * 1.15f, false);
        scaleTween.loopType = LoopType.PingPong;
		scaleTween.setIterations(2); 
        
        // The instantiated panel is cast to GameOverMissionsPanel to set pauseMode, so the
        // assigned prefab has to be of that type.
        instantiatedMissionPanel  = Instantiate(missionPanel, missionPanelAnchor.position, missionPanel.gameObject.transform.rotation) as GameOverPanel;
        (instantiatedMissionPanel as GameOverMissionsPanel).pauseMode = true;
        instantiatedMissionPanel.transform.parent = missionPanelAnchor;
	}

    public void Open()
    {
        BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.pausedGameState);
        GameHud hud = transform.parent.GetComponent<GameHud>();
        if (hud != null)
        {
            hud.ToggleHud(false);
        }
        // These handlers are detached only in Close, so each Open is expected to be followed by
        // one Close.
        continueButton.onTouch += OnContinue;
        retryButton.onTouch += OnRetry;
        exitButton.onTouch += OnExit;
        this.gameObject.SetActive(true);
        menuPauseElements.SetActive(true);
        Time.timeScale = 0.000001f;
        
        enableCountDown = false;
        countDown.gameObject.SetActive(false);
        SoundManager.Instance.SetVolume(0f, 0.5f);
        MusicManager.Instance.SetVolume(0f, 0.5f);
        // During the first game with the tutorial on, only continue is offered, moved to where
        // retry sits.
        if (Blackboard.Instance.firstGame && Blackboard.Instance.showTutorial)
        {
            this.retryButton.gameObject.SetActive(false);
            this.exitButton.gameObject.SetActive(false);
            this.continueButton.transform.position = retryButton.transform.position;
        }
        
        Everyplay.PauseRecording();
        
        instantiatedMissionPanel.Open(true);
    }

    public void Close(bool _exitGame, bool _fromRetry)
    {
        BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.gameState);
        continueButton.onTouch -= OnContinue;
        retryButton.onTouch -= OnRetry;
        exitButton.onTouch -= OnExit;
        // Volumes come back here only when continuing; the menu object stays active so Update can
        // run the countdown.
        if (!_exitGame && !_fromRetry)
        {
            SoundManager.Instance.SetVolume(Blackboard.Instance.saveData.soundVolume, 0.5f);
            MusicManager.Instance.SetVolume(Blackboard.Instance.saveData.musicVolume, 0.5f);
            // Starts a three-second countdown; with secondsCounter 2, a tick plays when two
            // seconds and then one second remain.
            timer = Time.realtimeSinceStartup + 3f;
            secondsCounter = 2;
            enableCountDown = true;
            countDown.SetColor(Color.black);
            countDown.gameObject.SetActive(true);

            menuPauseElements.SetActive(false);
        
        }
        else
        {
            this.gameObject.SetActive(false);
            // From the paused scale of 0.000001 this gives 0.999999.
            Time.timeScale = 1 - Time.timeScale;
            if (QualitySettingsConfigurator.Instance.currentQualitySetting > QualitySettingsConfigurator.Quality.Medium)
                Everyplay.StopRecording();
        }
    }

    void OnContinue(InputManager.TouchCollision _collisionInfo)
    {
        ContinueAction();
    }

    public void ContinueAction()
    {
        // Sets skipShootAction on the tagged player, when it has a RunbotPlayer, before resuming.
        if (GameObject.FindWithTag("Player") != null
            && GameObject.FindWithTag("Player").GetComponent<RunbotPlayer>() != null)
        {
            GameObject.FindWithTag("Player").GetComponent<RunbotPlayer>().skipShootAction = true;
        }
        Close(false, false);
        // Recording resumes only above Medium quality, the same condition under which Close stops
        // it.
        if (QualitySettingsConfigurator.Instance.currentQualitySetting > QualitySettingsConfigurator.Quality.Medium)
            Everyplay.ResumeRecording();
    }

    public void Update()
    {
        if (!enableCountDown)
        {
            return;
        }
        // At t 2.96 the text shows "2.9"; at t 1.98, t is at or below secondsCounter 2, so a tick
        // plays and the counter drops to 1.
        float t = timer - Time.realtimeSinceStartup;
        if (t > 0)
        {
            countDown.SetText(GetFloatFormated(t));
            if (t <= secondsCounter)
            {
				SoundManager.Instance.Play2DSound(countDownSound);
                secondsCounter--;
                
                Go.to(countDown.transform, 0.15f, scaleTween);
                if (secondsCounter <= 2 && secondsCounter > 1)
                {
                    countDown.SetColor(Color.red);
                }
            }
            
        }
        else
        {
            // Same restore as the retry and exit path in Close, applied once the countdown reaches
            // zero.
            Time.timeScale = 1 - Time.timeScale;
            this.gameObject.SetActive(false);
            GameHud hud = transform.parent.GetComponent<GameHud>();
            if (hud != null)
            {
                hud.ToggleHud(true);
            }
        }
    }

    void OnRetry(InputManager.TouchCollision _collisionInfo)
    {
        GameHud.Instance.ToggleHud(false);
        GameMode.Instance.Retry(false);
        Close(false, true);
    }

    void OnExit(InputManager.TouchCollision _collisionInfo)
    {
        GameHud.Instance.ToggleHud(false);
        GameMode.Instance.ExitGame("MainMenu", false);
        Close(true, false);
    }
    
    string GetFloatFormated(float _float)
    {
        // Invariant culture keeps the decimal separator a dot, and one digit after it is kept, so
        // 2.4567 becomes "2.4" and 3 stays "3".
        string f = _float.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (f.Contains("."))
            f = f.Substring(0, f.IndexOf(".") + 2);
        return f;
    }
}
