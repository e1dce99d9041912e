/*
 * Runs a one-time tutorial that nearly freezes game time, shows a hint object and waits for one
 * specific player response before restoring normal speed. Hints are started from outside through
 * the public Tutorial methods. RobotInput clears slide hints when it reports the awaited action,
 * touch handlers clear tap hints, and timers in Update close the tilt and battery hints. Because
 * scaled time barely moves, Update steps the hint animations by real time instead. When the robot
 * goes from flying back to normal, a final prompt freezes play until any press, then unlocks
 * input, applies upgrade values, fills power and reports an Adjust event.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null outside this component's lifetime.
    /// </summary>
    public static TutorialManager Instance {
        get;
        private set;
    }

    public RobotInput robotInput;
    public RunbotPlayer runbotPlayer;
    public GameObject slideTutorial;
    public GameObject tapTutorial;
    public GameObject acelerometerTutorial;
    public GameObject youPlay;
    public GameObject baterriesIndicator;

    /// <summary>
    /// The one action that ends the current slide hint; None when no slide hint is waiting.
    /// </summary>
    private ActionTypes.ACTIONS availibleAction = ActionTypes.ACTIONS.None;
    /// <summary>
    /// Real time of the last frame in which UpdateAnimation ran, shared by every hint animation that is stepped.
    /// </summary>
    private float lastRealTime = 0f;
    private int lastAnimationFrame = -1;
    private float animationDelta = 0f;
    private bool acelerometerState = false;
    /// <summary>
    /// The horizontal and vertical flags latch true once the tilt passes the threshold, and nothing
    /// here clears them.
    /// </summary>
    private bool vertical = false;
    private bool horizontal = false;
    private float acelerometerTime = 0f;
    private bool youPlayState = false;
    /// <summary>
    /// Last frame's robot state, compared in Update to catch the change from Flying to Normal.
    /// </summary>
    private RunbotPlayer.CHARACTER_STATES previousState = RunbotPlayer.CHARACTER_STATES.Idle;
    /// <summary>
    /// Counts Update frames, not seconds, while the battery indicator is shown.
    /// </summary>
    private float batteriesTutorialActiveTime = 0f;
    private Tween acelerometerTween = null;

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        Instance = null;
    }

    void Start () {
        // With the tutorial on, all input is blocked until a hint allows one action; otherwise
        // disabling the component stops Update, so none of the tutorial logic runs.
        if (Blackboard.Instance.showTutorial) {
            robotInput.singleAvailibleAction = ActionTypes.ACTIONS.IgnoreAll;
            robotInput.OnActionEvent += OnInputAction;
        }
        else {
            this.enabled = false;
        }
    }

    // tutorial start
    public void TutorialSlideUp() {
        slideTutorial.gameObject.SetActive(true);
        // Each slide hint uses the same object at its own spot, turned about Z by 0 for up, 180
        // for down, 90 for left and 270 for right.
        slideTutorial.transform.localPosition = Vector3.down * 200 + Vector3.forward * 200;
        slideTutorial.transform.localRotation = Quaternion.identity;
        ConfigureAction(ActionTypes.ACTIONS.Up);
    }

    public void TutorialSlideDowm() {
        slideTutorial.gameObject.SetActive(true);
        slideTutorial.transform.localPosition = Vector3.up * 440 + Vector3.forward * 200;
        slideTutorial.transform.localRotation = Quaternion.identity;
        slideTutorial.transform.Rotate(Vector3.forward * 180);
        ConfigureAction(ActionTypes.ACTIONS.Down);
    }

    public void TutorialSlideLeft() {
        slideTutorial.gameObject.SetActive(true);
        slideTutorial.transform.localPosition = Vector3.right * 300 + Vector3.forward * 200;
        slideTutorial.transform.localRotation = Quaternion.identity;
        slideTutorial.transform.Rotate(Vector3.forward * 90);
        ConfigureAction(ActionTypes.ACTIONS.Left);
    }

    public void TutorialSlideRight() {
        slideTutorial.gameObject.SetActive(true);
        slideTutorial.transform.localPosition = Vector3.left * 300 + Vector3.forward * 200;
        slideTutorial.transform.localRotation = Quaternion.identity;
        slideTutorial.transform.Rotate(Vector3.forward * 270);
        ConfigureAction(ActionTypes.ACTIONS.Right);
    }

    public void TutorialShield() {
        tapTutorial.SetActive(true);
        ConfigureAction(ActionTypes.ACTIONS.IgnoreAll);
        tapTutorial.transform.position = GameHud.Instance.shield.transform.position + Vector3.forward * -5;
        GameHud.Instance.shield.gameObject.SetActive(true);
        // The shield button is shown and its touch-up drives ShieldPressed; input stays IgnoreAll,
        // so only this button ends the hint.
        GameHud.Instance.shield.onTouchUp += ShieldPressed;
    }

    public void TutorialShoot() {
        // Requires a FlyingEnemy in the scene; with none, target is null and reading its transform
        // throws.
        FlyingEnemy target = FindObjectOfType(typeof(FlyingEnemy)) as FlyingEnemy;
        ConfigureAction(ActionTypes.ACTIONS.IgnoreAll);
        // The enemy's world position is mapped to viewport coordinates through the main camera,
        // then back to world space through the HUD camera, so the hint lands over the enemy on
        // screen.
        Vector3 viewPortPos = Camera.main.WorldToViewportPoint(target.transform.position);
        Vector3 destPosition = GameHud.Instance.GetComponent<Camera>().ViewportToWorldPoint(viewPortPos);
        tapTutorial.SetActive(true);
        tapTutorial.transform.position = destPosition;
        // The button collider is enabled so the hint itself receives the touch that finishes this
        // step.
        tapTutorial.GetComponentInChildren<MeshButton>().collider.enabled = true;
        tapTutorial.GetComponentInChildren<MeshButton>().onTouch += TapOnEnemy;
    }

    void TapOnEnemy(InputManager.TouchCollision _collisionInfo) {
        // Unsubscribed first, so later touches on the hint no longer reach this handler.
        tapTutorial.GetComponentInChildren<MeshButton>().onTouch -= TapOnEnemy;
        GameObject.FindGameObjectWithTag("Player").GetComponent<RunBotController>().Shoot();
        FlyingEnemy target = FindObjectOfType(typeof(FlyingEnemy)) as FlyingEnemy;
        if (!target.IsDiying()) {
            target.Kill(gameObject);
        }
        Reset();
    }

    void ShieldPressed(InputManager.TouchCollision _collisionInfo) {
        GameHud.Instance.shield.onTouchUp -= ShieldPressed;
        // Reset sets the time scale back to 1 first, so the 4.5 second Invoke runs in normal game
        // time before the shoot hint starts.
        Reset();
        Invoke("TutorialShoot", 4.5f);
    }

    public void TutorialDestroyableWall() {
        DestroyableWallSingle target = FindObjectOfType(typeof(DestroyableWallSingle)) as DestroyableWallSingle;
        ConfigureAction(ActionTypes.ACTIONS.IgnoreAll);
        // Same screen mapping as the shoot hint, aimed 1.2 units above the wall's origin.
        Vector3 viewPortPos = Camera.main.WorldToViewportPoint(target.transform.position + Vector3.up * 1.2f);
        Vector3 destPosition = GameHud.Instance.GetComponent<Camera>().ViewportToWorldPoint(viewPortPos);
        tapTutorial.SetActive(true);
        tapTutorial.transform.position = destPosition;
        tapTutorial.GetComponentInChildren<MeshButton>().collider.enabled = true;
        tapTutorial.GetComponentInChildren<MeshButton>().onTouch += TapOnDestroyableWall;
    }

    void TapOnDestroyableWall(InputManager.TouchCollision _collisionInfo) {
        tapTutorial.GetComponentInChildren<MeshButton>().onTouch -= TapOnDestroyableWall;
        GameObject.FindGameObjectWithTag("Player").GetComponent<RunBotController>().Shoot();
        DestroyableWallSingle target = FindObjectOfType(typeof(DestroyableWallSingle)) as DestroyableWallSingle;
        // Only the wall's mine1 is checked and killed here.
        if (!target.mine1.IsDiying()) {
            target.Mine1Killed(gameObject);
        }
        Reset();
    }

    public void TutorialAcelerometer() {
        acelerometerTutorial.gameObject.SetActive(true);
        acelerometerState = true;
        RunBotController controller = GameObject.FindGameObjectWithTag("Player").GetComponent<RunBotController>();
        // Zeroing both axes means only tilt made after the hint appears can set the horizontal and
        // vertical flags.
        controller.horizontalAxis = 0f;
        controller.verticalAxis = 0f;
        acelerometerTime = Time.realtimeSinceStartup;
        // Time runs at 1 percent instead of being frozen; Update decides when to restore it, using
        // real time measured from acelerometerTime.
        Time.timeScale = 0.01f;
    }

    /// <summary>
    /// Passive hints only switch HUD arrows, clearing all of them first so earlier arrows do not
    /// remain; they neither freeze time nor restrict input.
    /// </summary>
    public void PassiveTutorialBoth() {
        GameHud.Instance.DisableAllPasiveArrows();
        GameHud.Instance.TogglePasiveLeft(true);
        GameHud.Instance.TogglePasiveRight(true);
    }

    public void PassiveTutorialLeft() {
        GameHud.Instance.DisableAllPasiveArrows();
        GameHud.Instance.TogglePasiveLeft(true);
    }

    public void PassiveTutorialRight() {
        GameHud.Instance.DisableAllPasiveArrows();
        GameHud.Instance.TogglePasiveRight(true);
    }

    public void PassiveTutorialDown() {
        GameHud.Instance.DisableAllPasiveArrows();
        GameHud.Instance.TogglePasiveDown(true);
    }

    public void PassiveTutorialUp() {
        GameHud.Instance.DisableAllPasiveArrows();
        GameHud.Instance.TogglePasiveUp(true);
    }
    public void TutorialBatteries() {
        // Freezes time and blocks every action; only the frame count in Update ends this hint.
        ConfigureAction(ActionTypes.ACTIONS.IgnoreAll);
        baterriesIndicator.SetActive(true);
    }

    /// <summary>
    /// Restores time and input at once, but leaves the indicator visible for 2 more seconds of game
    /// time.
    /// </summary>
    void DelayedResetTutorialBatteries() {
        Reset();
        Invoke("Delayed2DisableTutorialBatteries", 2f);
    }

    void Delayed2DisableTutorialBatteries() {
        baterriesIndicator.SetActive(false);
    }

    /// <summary>
    /// Hint animations are stepped by hand because the time scale is near zero while they show.
    /// </summary>
    void Update() {
        if (slideTutorial.gameObject.activeSelf) {
            AnimationState state = slideTutorial.animation["AniCirculoTutorial"];
            UpdateAnimation(state);
        }
        if (tapTutorial.gameObject.activeSelf) {
            AnimationState state = tapTutorial.animation["AniTutorialTab"];
            UpdateAnimation(state);
        }
        if (acelerometerTutorial.activeSelf) {
            AnimationState state = acelerometerTutorial.animation["AniAcelerometroTuto"];
            UpdateAnimation(state);
        }

        // Trace: the count starts at 0 and rises by one per frame; on each frame that takes it
        // from 101 up to 111 the reset runs, and once it reaches 111 this block stops.
        if (baterriesIndicator.activeSelf && batteriesTutorialActiveTime <= 110) {
            AnimationState state = baterriesIndicator.animation["TutorialBatteriesAnimation"];
            UpdateAnimation(state);
            batteriesTutorialActiveTime++;
            if (batteriesTutorialActiveTime > 100) {
                DelayedResetTutorialBatteries();
            }
        }

        if (acelerometerState) {
            RunBotController controller = GameObject.FindGameObjectWithTag("Player").GetComponent<RunBotController>();
            // Each axis only has to pass 0.03 once, because the flags latch.
            if (Mathf.Abs(controller.horizontalAxis) > 0.03f) {
                horizontal = true;
            }
            if (Mathf.Abs(controller.verticalAxis) > 0.03f) {
                vertical = true;
            }
            // Example: if both axes moved by 2 seconds, normal speed returns at 3.5 seconds of
            // real time; if either never moves, it returns at 5.5 seconds; the hint is hidden once
            // 7 seconds have passed at normal speed.
            if (horizontal && vertical && Time.realtimeSinceStartup - acelerometerTime > 3.5f) {
                Time.timeScale = 1f;
            }
            else if ( !horizontal || !vertical ) {
                if (Time.realtimeSinceStartup - acelerometerTime > 5.5f) {
                    Time.timeScale = 1f;
                }
            }
            if (Time.timeScale == 1f && Time.realtimeSinceStartup - acelerometerTime > 7f) {
                acelerometerTutorial.SetActive(false);
                acelerometerState = false;
            }
        }

        // Comparing against last frame's state makes this fire once, on the first frame after
        // flight ends; clearing showTutorial makes a later Start disable the tutorial.
        if (previousState == RunbotPlayer.CHARACTER_STATES.Flying && runbotPlayer.currentState == RunbotPlayer.CHARACTER_STATES.Running) {
            Time.timeScale = 0.00001f;
            youPlay.transform.parent.gameObject.SetActive(true);
            youPlayState = true;
            Blackboard.Instance.showTutorial = false;
        }

        if (youPlayState) {
            UpdateAnimation(youPlay.animation["AniTutorialTab"]);
        }

        // Any held mouse button or touch ends the final prompt.
        if (youPlayState && Input.GetMouseButton(0)) {
            Time.timeScale = 1f;
            youPlay.transform.parent.gameObject.SetActive(false);
            youPlayState = false;
            this.enabled = false;
            robotInput.singleAvailibleAction = ActionTypes.ACTIONS.None;
            GameHud.Instance.shield.gameObject.SetActive(true);
            // Power consumption from the EnergyPowerCore upgrade is applied only outside the demo
            // version; shield time from its upgrade is always applied.
            if (!Blackboard.Instance.demoVersion) {
                GameMode.Instance.runbotPlayer.robotSpecs.powerConsumption = Blackboard.Instance.GetComponent<RobotUpgradesDefinition>().GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.EnergyPowerCore).improvement;
            }
            GameMode.Instance.runbotPlayer.robotSpecs.shieldActiveTime = Blackboard.Instance.GetComponent<RobotUpgradesDefinition>().GetAttributeLevelData(RunbotSaveGame.ROBOT_UPGRADES.DefenseShieldCapacitor).improvement;
            GameMode.Instance.runbotPlayer.AddPower(99999f);
            // Completion is reported as a tracked Adjust event.
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent ("ADJUST_EVENT_TOKEN");
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }

        // Stored last so the next frame compares against this frame's state.
        previousState = runbotPlayer.currentState;
    }

    /// <summary>
    /// Advances the clip by real seconds since the previous call and wraps to 0 instead of
    /// clamping; example: length 1.0, time 0.9, 0.2 seconds passed gives 1.1, which resets to 0.
    /// </summary>
    void UpdateAnimation(AnimationState _state) {
        _state.weight = 1;
        _state.enabled = true;
        if (Time.frameCount != lastAnimationFrame) {
            animationDelta = Time.realtimeSinceStartup - lastRealTime;
            lastRealTime = Time.realtimeSinceStartup;
            lastAnimationFrame = Time.frameCount;
        }
        _state.time += animationDelta;
        if (_state.time >= _state.length) {
            _state.time = 0;
        }
    }

    /// <summary>
    /// Stores the awaited action, lets RobotInput pass only that action, and freezes time;
    /// OnInputAction then waits for a match.
    /// </summary>
    void ConfigureAction(ActionTypes.ACTIONS _action) {
        availibleAction = _action;
        robotInput.singleAvailibleAction = availibleAction;
        Time.timeScale = 0.00001f;
    }

    void OnInputAction(ActionTypes.ACTIONS _action) {
        if (_action == availibleAction) {
            Reset();
        }
    }

    /// <summary>
    /// Input returns to IgnoreAll rather than None, so the player stays locked out between hints
    /// until the final prompt unlocks it; only slide and tap hints are hidden here.
    /// </summary>
    void Reset() {
        availibleAction = ActionTypes.ACTIONS.None;
        robotInput.singleAvailibleAction = ActionTypes.ACTIONS.IgnoreAll;
        Time.timeScale = 1f;
        slideTutorial.gameObject.SetActive(false);
        tapTutorial.gameObject.SetActive(false);
    }
}
