/*
 * Turns touch input and device tilt into robot commands each frame. Update copies the
 * accelerometer into RunBotController's axes, then follows the first touch: a touch that starts on
 * an enemy fires a tap at once, a drag past a distance threshold is sorted by angle into one of
 * twelve directional actions and stored, and a touch released without moving becomes a tap. A
 * stored action is offered to RunbotPlayer.PlayerAction every frame for up to maxTimeToStoreInput
 * seconds until it is accepted. Accepted actions and taps are raised through OnActionEvent, and a
 * trail object follows the finger while a gesture is drawn.
 */
using UnityEngine;

public class RobotInput : MonoBehaviour
{
	private const float VALID_GESTURE_TIME = 0.8f;

	private const float VALID_GESTURE_DISTANCE_TABLET = 0.0004f;

	private const float VALID_GESTURE_DISTANCE_PHONE = 0.00075f;

	private const float EXTRA_GESTURE_MARGIN_TABLET = 0.0002f;

	private const float EXTRA_GESTURE_MARGIN_PHONE = 0.0004f;

	private const float VALID_GESTURE_DISTANCE_MODIFIER = 25f;

	/// <summary>
	/// Width in degrees of the corner bands on each side of every quadrant boundary; a drag within
	/// this many degrees of a boundary gets a corner action instead of a plain direction.
	/// </summary>
	public float gestureMargin = 5f;

	public delegate void ActionHandler(ActionTypes.ACTIONS _action);

	/// <summary>
	/// Angle that sets the four quadrant boundaries built in Awake; with 45 they are 45, 135, 225
	/// and 315 degrees.
	/// </summary>
	public float angleForSideGesture = 45f;

	/// <summary>
	/// When not None, only this action (or Tap, for taps) may be stored or sent; every other
	/// gesture is dropped.
	/// </summary>
	public ActionTypes.ACTIONS singleAvailibleAction = ActionTypes.ACTIONS.None;

	public AnimationCurve acceleromterSensitiviy;

	public TrailRenderer gesturesTrail;

	/// <summary>
	/// Window in seconds after StoreAction during which Update keeps offering the stored action to
	/// the player.
	/// </summary>
	private float maxTimeToStoreInput = 0.5f;

	/// <summary>
	/// Time the last action was stored; set to float.MinValue after a send so the window check
	/// fails until a new action is stored.
	/// </summary>
	private float lastInputTime = -1f;

	private float firstQuadrantMargin;

	private float secondQuadrantMargin;

	private float thirdQuadrantMargin;

	private float fourthQuadrantMargin;

	private ActionTypes.ACTIONS storedAction;

	/// <summary>
	/// Collapses storedAction into one of the four plain directions, e.g. DownLeftSlide becomes
	/// Down and UpLeftSide becomes Left.
	/// </summary>
	private ActionTypes.ACTIONS fakeStoredAction;

	private RunbotPlayer runbotPlayer;

	private RunBotController runBotController;

	private Vector2 lastMousePosition;

	private Vector2 currentMousePosition = new Vector2();

	private float timeWhenTouch;

	/// <summary>
	/// A threshold on the squared drag length in viewport units, not on the length itself: 0.0004
	/// is a drag of 0.02 of the screen, and 0.00075 is about 0.027.
	/// </summary>
	private static float validGestureDistanceChoosen;

	private float gestureUmbral;

	private Vector2 gestureVector = new Vector2();

	/// <summary>
	/// Set once a stored action has been accepted, so a single touch sends at most one directional
	/// action.
	/// </summary>
	private bool hasMadeAction;

	/// <summary>
	/// Set when the drag passes the threshold; after that the touch is no longer measured or
	/// classified.
	/// </summary>
	private bool hasMoved;

	private Camera myCamera;

	/// <summary>
	/// True while the current touch began on an enemy; it blocks gesture reading and the release
	/// tap for that touch.
	/// </summary>
	private bool isShootingEnemy;

	private bool hasShootEnemy;

	private float aspectRationAngleModifier = 1f;

	private int deviceOrientationModifier = 1;

	private TrailRenderer instantiatedTrailRenderer;

	/// <summary>
	/// Touch count from the previous frame, compared with the current count to spot the press (0 to
	/// some) and the release (1 to 0).
	/// </summary>
	private int lastFrameTouchCount;

	private int currentTouchCount;

	private bool enableStoreAction;

	public event ActionHandler OnActionEvent;

	private void Awake()
	{
		singleAvailibleAction = ActionTypes.ACTIONS.None;
		runbotPlayer = GetComponent<RunbotPlayer>();
		runBotController = GetComponent<RunBotController>();
		storedAction = ActionTypes.ACTIONS.None;
		fakeStoredAction = ActionTypes.ACTIONS.None;
		myCamera = Camera.main;
		// Small screens get the larger threshold, so a longer drag is needed before it counts as a
		// gesture.
		validGestureDistanceChoosen = 0.0004f;
		if (Blackboard.Instance.IsScreenSmall())
		{
			validGestureDistanceChoosen = 0.00075f;
		}
		// Screen.width and Screen.height are divided as floats, so a 1920x1080 screen gives 1.78
		// and a portrait screen gives a ratio below 1 that scales gestureVector.x.
		aspectRationAngleModifier = (float)Screen.width / Screen.height;
		// Boundaries go counter-clockwise from the right; Update classifies the gesture angle
		// against these values plus or minus gestureMargin.
		firstQuadrantMargin = angleForSideGesture;
		secondQuadrantMargin = 180f - angleForSideGesture;
		thirdQuadrantMargin = 180f + angleForSideGesture;
		fourthQuadrantMargin = 360f - angleForSideGesture;
	}

	private void Update()
	{
		// During a pause, outside the running state or during the head-start afterburner, no input
		// is read at all, unless the tutorial is being shown.
		if ((GameMode.Instance.IsPaused || GameMode.Instance.gameState != GameMode.GAME_STATE.RUNNING || runbotPlayer.robotSpecs.aheadStartAfterburnerTime > 0f) && !Blackboard.Instance.showTutorial)
		{
			return;
		}
		currentTouchCount = Input.touchCount;
		runBotController.horizontalAxis = acceleromterSensitiviy.Evaluate(Input.acceleration.x);
		// The vertical tilt is shifted by 0.6 in the direction of deviceOrientationModifier and
		// multiplied by the saved acelerometerSymbol before the curve maps it.
		runBotController.verticalAxis = acceleromterSensitiviy.Evaluate((Input.acceleration.y + 0.6f * (float)deviceOrientationModifier) * Blackboard.Instance.saveData.acelerometerSymbol);
		runBotController.horizontalAxis *= deviceOrientationModifier;
		runBotController.verticalAxis *= deviceOrientationModifier;
		// A new touch: clear the previous action and fix the starting point in viewport
		// coordinates, so the drag is measured from here.
		if (currentTouchCount > 0 && lastFrameTouchCount == 0)
		{
			storedAction = ActionTypes.ACTIONS.None;
			fakeStoredAction = ActionTypes.ACTIONS.None;
			currentMousePosition = myCamera.ScreenToViewportPoint(Input.GetTouch(0).position);
			gestureVector = Vector3.zero;
			lastMousePosition = currentMousePosition;
			hasMoved = false;
			hasMadeAction = false;
			isShootingEnemy = CheckCollisionWithEnemy();
			if (isShootingEnemy)
			{
				hasShootEnemy = true;
				DoTap();
			}
		}
		// Measured each frame from the touch start point, not from the last frame, until hasMoved
		// is set.
		if (currentTouchCount > 0 && !hasMoved && !isShootingEnemy)
		{
			currentMousePosition = myCamera.ScreenToViewportPoint(Input.GetTouch(0).position);
			gestureVector = currentMousePosition - lastMousePosition;
			gestureVector.x *= aspectRationAngleModifier;
			float distanceModifier = 1f;
			// A touch in the upper part of the screen while enemies are shown needs 25 times the
			// squared distance (5 times the length), so small drags near drones are not read as
			// swipes.
			if (CheckDroneShootingZone(currentMousePosition))
			{
				distanceModifier = 25f;
			}
			// Kept for the release, where a touch that never reached it counts as a tap.
			gestureUmbral = validGestureDistanceChoosen * distanceModifier;
			DrawGesture(Input.mousePosition);
			if (gestureVector.sqrMagnitude > validGestureDistanceChoosen * distanceModifier)
			{
				if (instantiatedTrailRenderer != null)
				{
					instantiatedTrailRenderer.renderer.enabled = true;
				}
				hasMoved = true;
				// With the default 45 and 5, the bands are: Down 230 to 310; DownLeftSide 220 to
				// 225; DownLeftSlide 225 to 230; DownRightSlide 310 to 315; DownRightSide 315 to
				// 320; Up 50 to 130; Left 140 to 220; UpLeftJump 130 to 135; UpLeftSide 135 to
				// 140; UpRightSide 40 to 45; UpRightJump 45 to 50; everything else, 320 through
				// 40, is Right. Order matters: an angle of exactly 230 matches Down before
				// DownLeftSlide.
				float gestureAngle = BravoMaths.ContAngle(Vector3.right, gestureVector, Vector3.forward);
				if (gestureAngle >= thirdQuadrantMargin + gestureMargin && gestureAngle <= fourthQuadrantMargin - gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.Down);
				}
				else if (gestureAngle > thirdQuadrantMargin - gestureMargin && gestureAngle <= thirdQuadrantMargin)
				{
					StoreAction(ActionTypes.ACTIONS.DownLeftSide);
				}
				else if (gestureAngle > thirdQuadrantMargin && gestureAngle <= thirdQuadrantMargin + gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.DownLeftSlide);
				}
				else if (gestureAngle > fourthQuadrantMargin - gestureMargin && gestureAngle <= fourthQuadrantMargin)
				{
					StoreAction(ActionTypes.ACTIONS.DownRightSlide);
				}
				else if (gestureAngle > fourthQuadrantMargin && gestureAngle <= fourthQuadrantMargin + gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.DownRightSide);
				}
				else if (gestureAngle > firstQuadrantMargin + gestureMargin && gestureAngle <= secondQuadrantMargin - gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.Up);
				}
				else if (gestureAngle > secondQuadrantMargin + gestureMargin && gestureAngle <= thirdQuadrantMargin - gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.Left);
				}
				else if (gestureAngle > secondQuadrantMargin - gestureMargin && gestureAngle <= secondQuadrantMargin)
				{
					StoreAction(ActionTypes.ACTIONS.UpLeftJump);
				}
				else if (gestureAngle > secondQuadrantMargin && gestureAngle <= secondQuadrantMargin + gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.UpLeftSide);
				}
				else if (gestureAngle > firstQuadrantMargin - gestureMargin && gestureAngle <= firstQuadrantMargin)
				{
					StoreAction(ActionTypes.ACTIONS.UpRightSide);
				}
				else if (gestureAngle > firstQuadrantMargin && gestureAngle <= firstQuadrantMargin + gestureMargin)
				{
					StoreAction(ActionTypes.ACTIONS.UpRightJump);
				}
				else
				{
					StoreAction(ActionTypes.ACTIONS.Right);
				}
			}
		}
		else
		{
			// Runs every frame once the drag is classified, during an enemy touch, or with no
			// touch, so the trail is released right after a gesture; the enemy flag only survives
			// while a finger stays down.
			isShootingEnemy = isShootingEnemy && currentTouchCount > 0;
			ResetGesture();
		}
		// Release taps are ignored for the first 2 seconds after level load and only count when
		// exactly one finger lifted without moving.
		if (Time.timeSinceLevelLoad > 2f && currentTouchCount == 0 && lastFrameTouchCount == 1 && !hasMoved)
		{
			hasMadeAction = false;
			if (gestureVector.sqrMagnitude < gestureUmbral && !hasShootEnemy)
			{
				DoTap();
			}
			hasShootEnemy = false;
		}
		lastFrameTouchCount = currentTouchCount;
		// If PlayerAction refuses the action, it is tried again next frame until the window
		// closes; e.g. stored at t=3.0, it is retried until t=3.5.
		if (Time.timeSinceLevelLoad < lastInputTime + maxTimeToStoreInput && storedAction != ActionTypes.ACTIONS.None && !hasMadeAction && runbotPlayer.PlayerAction(storedAction))
		{
			lastInputTime = float.MinValue;
			hasMadeAction = true;
			if (this.OnActionEvent != null)
			{
				this.OnActionEvent(storedAction);
			}
		}
	}

	/// <summary>
	/// Returns false and changes nothing when singleAvailibleAction restricts input to a different
	/// action; otherwise it stores the action, sets its four-way group and restarts the send
	/// window.
	/// </summary>
	private bool StoreAction(ActionTypes.ACTIONS _actionToStore)
	{
		if (singleAvailibleAction == ActionTypes.ACTIONS.None || (singleAvailibleAction != ActionTypes.ACTIONS.None && _actionToStore == singleAvailibleAction))
		{
			storedAction = _actionToStore;
			if (_actionToStore == ActionTypes.ACTIONS.Down || _actionToStore == ActionTypes.ACTIONS.DownRightSlide || _actionToStore == ActionTypes.ACTIONS.DownLeftSlide)
			{
				fakeStoredAction = ActionTypes.ACTIONS.Down;
			}
			else if (_actionToStore == ActionTypes.ACTIONS.Up || _actionToStore == ActionTypes.ACTIONS.UpLeftJump || _actionToStore == ActionTypes.ACTIONS.UpRightJump)
			{
				fakeStoredAction = ActionTypes.ACTIONS.Up;
			}
			else if (_actionToStore == ActionTypes.ACTIONS.Left || _actionToStore == ActionTypes.ACTIONS.UpLeftSide || _actionToStore == ActionTypes.ACTIONS.DownLeftSide)
			{
				fakeStoredAction = ActionTypes.ACTIONS.Left;
			}
			else if (_actionToStore == ActionTypes.ACTIONS.Right || _actionToStore == ActionTypes.ACTIONS.UpRightSide || _actionToStore == ActionTypes.ACTIONS.DownRightSide)
			{
				fakeStoredAction = ActionTypes.ACTIONS.Right;
			}
			lastInputTime = Time.timeSinceLevelLoad;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes a viewport point (0 to 1 on each axis): true in the region left of x 0.9 and above y
	/// 0.6, only while EnemiesManager reports enemies on screen.
	/// </summary>
	private bool CheckDroneShootingZone(Vector2 _screnPosition)
	{
		if (EnemiesManager.Instance.ThereAreEnemiesInTheScreen() && _screnPosition.x < 0.9f && _screnPosition.y > 0.6f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates at most one trail; it starts hidden and Update shows it once the drag passes the
	/// threshold. The point is moved from the main camera's viewport into the HUD camera's world
	/// space and 100 units forward.
	/// </summary>
	private void CreateGestureTrail(Vector3 _position)
	{
		if (Blackboard.Instance.enableGesturesTrail && !(instantiatedTrailRenderer != null))
		{
			Vector3 position = myCamera.ScreenToViewportPoint(_position);
			Camera component = GameObject.FindWithTag("HudCamera").GetComponent<Camera>();
			Vector3 position2 = component.ViewportToWorldPoint(position) + Vector3.forward * 100f;
			instantiatedTrailRenderer = Object.Instantiate(gesturesTrail, position2, Quaternion.identity) as TrailRenderer;
			instantiatedTrailRenderer.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Takes a screen position, creates the trail if needed and moves it to the same HUD-camera
	/// position that CreateGestureTrail uses.
	/// </summary>
	private void DrawGesture(Vector3 _position)
	{
		CreateGestureTrail(_position);
		if (instantiatedTrailRenderer != null)
		{
			Vector3 position = myCamera.ScreenToViewportPoint(_position);
			Camera component = GameObject.FindWithTag("HudCamera").GetComponent<Camera>();
			Vector3 position2 = component.ViewportToWorldPoint(position) + Vector3.forward * 100f;
			instantiatedTrailRenderer.transform.position = position2;
		}
	}

	/// <summary>
	/// Destruction is delayed by the trail's own time so the drawn line can fade, and the field is
	/// cleared so the next touch makes a new trail.
	/// </summary>
	private void ResetGesture()
	{
		if (instantiatedTrailRenderer != null)
		{
			Object.Destroy(instantiatedTrailRenderer.gameObject, instantiatedTrailRenderer.time);
			instantiatedTrailRenderer = null;
		}
	}

	public void ObstacleActionDone()
	{
		if (instantiatedTrailRenderer != null)
		{
			instantiatedTrailRenderer.renderer.material.color = Color.green;
		}
	}

	/// <summary>
	/// The tap is sent and raised whatever PlayerAction returns, and any stored swipe is cleared so
	/// it cannot fire afterwards.
	/// </summary>
	private void DoTap()
	{
		if (singleAvailibleAction == ActionTypes.ACTIONS.None || singleAvailibleAction == ActionTypes.ACTIONS.Tap)
		{
			ResetGesture();
			runbotPlayer.PlayerAction(ActionTypes.ACTIONS.Tap);
			if (this.OnActionEvent != null)
			{
				this.OnActionEvent(ActionTypes.ACTIONS.Tap);
			}
			storedAction = ActionTypes.ACTIONS.None;
			fakeStoredAction = ActionTypes.ACTIONS.None;
		}
	}

	private bool CheckCollisionWithEnemy()
	{
		bool result = false;
		Ray ray = default(Ray);
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo = default(RaycastHit);
		// The raycast skips the Player, Floor, Shield and Obstacle layers, and only a hit whose
		// collider is tagged Enemy within 90 units counts.
		int layerMask = ~(1 << LayerMask.NameToLayer("Player") | (1 << LayerMask.NameToLayer("Floor") | (1 << LayerMask.NameToLayer("Shield") | (1 << LayerMask.NameToLayer("Obstacle")))));
		if (Physics.Raycast(ray, out hitInfo, 90f, layerMask) && hitInfo.collider.CompareTag("Enemy"))
		{
			result = true;
		}
		return result;
	}
}
