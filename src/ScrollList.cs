/*
 * Drag-to-scroll list for a touch UI that moves `scrollableRoot`, the parent of every element,
 * along one axis. The `UIControl` touch overrides drag the root and add up per-event input force.
 * `Stop` turns that sum into momentum and puts the list in STOPPING. `Update` then runs a state
 * machine that decays momentum, eases the root back to a stored rest position when the first or
 * last element passed its limit, or eases an element onto `snapPosition`. `UpdateBounds` computes
 * those rest positions after elements are assigned. A release without real movement is forwarded
 * as a tap to the control under the touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

[RequireComponent(typeof(BoxCollider))]
public class ScrollList : UIControl
{
    #region PublicMembers

    /// <summary>
    /// Only checked for null in `Awake`, which logs an error when it is unassigned.
    /// </summary>
    public Camera inputCamera;

    public exClipping softClip;

    /// <summary>
    /// Every element is reparented under this transform, so moving it moves the whole list. The
    /// rest positions and snap targets are local positions of it.
    /// </summary>
    public Transform scrollableRoot;

    /// <summary>
    /// Order matters: element 0 is tested against `upperLimit` and the last element against
    /// `lowerLimit`. `InitializeScrollList` replaces the array, `Delete` shrinks it and `Reset`
    /// sets it to null.
    /// </summary>
    public GameObject[] scrollableElements;

    /// <summary>
    /// `Awake` sets it from `scrollType`: down for VERTICAL, right for HORIZONTAL. Its absolute
    /// value masks drag and snap offsets to one axis, and root movement exactly along it counts as
    /// forward.
    /// </summary>
    [HideInInspector]
    public Vector3 scrollListAxis;

    public enum ScrollType
    {
        VERTICAL,
        HORIZONTAL
    }

    public ScrollType scrollType;

    // SCROLL BOUNDS
    //-----------------------------------------------------------
    public Transform upperLimit;
    /// <summary>
    /// `lowerLimit` bounds the last element as `upperLimit` bounds the first. `LimitReatched`
    /// compares the element's side of the limit, not its distance.
    /// </summary>
    public Transform lowerLimit;
    //-----------------------------------------------------------

    public bool snapping;

    /// <summary>
    /// When true, a fast fling snaps to the neighbour of the nearest element in the drag direction.
    /// `Stop` also keeps `nFrames` so `SnapCloserElement` can average the drag.
    /// </summary>
    public bool snapInDirection;

    /// <summary>
    /// `OnTouchDown`, `OnTouchCancelled`, `OnTouchMoved` and `Stop` check it, but the touch events
    /// are still raised.
    /// </summary>
    public bool disableScroll; // This prop disable the list scrolling

    public Transform snapPosition;

    /// <summary>
    /// Lets only the first `UpdateBounds` that has two or more elements record the upper rest
    /// position.
    /// </summary>
    private bool firstTime = true;

    /// <summary>
    /// Element extent along the scroll axis. Half of it pads the lower rest position, and it sizes
    /// the gizmo square.
    /// </summary>
    public float elementWidth;

    /// <summary>
    /// Each ease velocity is a `Lerp` factor multiplied by `dt`. For example, 7 at dt 0.016 covers
    /// about 11% of the remaining gap per frame.
    /// </summary>
    public float fixingPositionEaseVelocity = 7;

    public float decelerationEaseVelocity = 3;

    /// <summary>
    /// Used instead of `decelerationEaseVelocity` while a limit is passed, so momentum beyond
    /// bounds dies faster.
    /// </summary>
    public float hardDecelerationEaseVelocity = 5;

    public float snappingEaseVelocity = 7;

    /// <summary>
    /// Converts touch `deltaPosition` into per-frame displacement. `Awake` multiplies it by 100 on
    /// Android.
    /// </summary>
    public float inputForceMultiplier = .01f;

    /// <summary>
    /// Overscroll range. Drag speed falls linearly to zero at this distance past a limit, and in
    /// STOPPING momentum is dropped beyond it.
    /// </summary>
    public float maxDistanceFromLimit = 50.0f;

    /// <summary>
    /// Name of the layer every element is moved to. `UpdateBounds` logs an error when it is empty
    /// or unknown.
    /// </summary>
    public string scrollListLayer;
    #endregion

    #region PrivateMembers
    private BoxCollider mainCollider;

    /// <summary>
    /// World-space displacement added to the root on each STOPPING frame and decayed toward zero.
    /// </summary>
    private Vector3 currentAcceleration = Vector3.zero;

    /// <summary>
    /// `Stop` adds the fling force only while the current magnitude is below this cap.
    /// </summary>
    private float maxAcceleration = 30.0f;

    /// <summary>
    /// Minimum average drag magnitude for a fling. A smaller average stops the list without
    /// momentum.
    /// </summary>
    private float dragUmbral = 2.0f;

    // PREVIEWS POSITIONS
    //-----------------------------------------------------------
    private Vector3 scrollPositionUpperReminder;
    /// <summary>
    /// Local root positions that FIXING_POSITION eases back to. This one places the last element's
    /// edge at `lowerLimit` when the list overflows, and `Delete` adjusts it.
    /// </summary>
    private Vector3 scrollPositionLowerReminder;
    //-----------------------------------------------------------

    private Vector3 lastScrollListPosition = Vector3.zero;

    private int indexToSnap = 0;

    /// <summary>
    /// Counts `Update` frames spent in MOVING since touch down and is the divisor for the drag
    /// average in `Stop`.
    /// </summary>
    private int nFrames = 0;

    /// <summary>
    /// Sum of `GetNormalizedInputForce` over the drag events while not `outOfBounds`.
    /// </summary>
    private Vector3 accumulatedDragForce = Vector3.zero;

    /// <summary>
    /// True only when the last root movement was exactly along `scrollListAxis`. It selects which
    /// limit is tested and which snap neighbour is chosen.
    /// </summary>
    private bool forwardDirection = false;

    /// <summary>
    /// `SetUpperLimitFlag` and `SetLowerLimitFlag` keep this flag and the lower one from both being
    /// true.
    /// </summary>
    private bool upperLimitExceeded = false;

    private bool lowerLimitExceeded = false;

    /// <summary>
    /// Total root travel during a gesture. Above 20 it sets `moved`.
    /// </summary>
    private float currentDistance;

    /// <summary>
    /// Set when a drag pushes further outward past `maxDistanceFromLimit`. While set, drag force is
    /// not accumulated and the limit flags are not cleared.
    /// </summary>
    private bool outOfBounds = false;

    /// <summary>
    /// Zero marks "no previous touch", so the first move of a gesture yields a zero delta. `Stop`
    /// resets it.
    /// </summary>
    private Vector3 oldTouchPosition = Vector3.zero;

    private Vector3 snappedPosition = Vector3.zero;

    /// <summary>
    /// Suppresses tap forwarding in `OnTouchUp`. It is cleared whenever `Update` sees STOPPED.
    /// </summary>
    private bool moved;

    private enum ScrollStates
    {
        MOVING,
        FREE,
        STOPPING,
        STOPPED,
        FIXING_POSITION,
        SNAPPING
    }

    private ScrollStates scrollState = ScrollStates.STOPPED;

    #endregion

    #region UnityFunctions

    /// <summary>
    /// Raised on every touch down, even when `disableScroll` is set.
    /// </summary>
    public event ScrollListHandler OnTouchDownEvent;

    /// <summary>
    /// Raised after both touch up and touch cancel.
    /// </summary>
    public event ScrollListHandler OnTouchUpEvent;

    public delegate void ScrollListHandler();

    void Awake()
    {
        mainCollider = GetComponent<BoxCollider>();
        if (mainCollider == null)
        {
            Debug.LogError("ERROR: ScrollList root node must have a boxcollider attached");
        }
        if (inputCamera == null)
        {
            Debug.LogError("ScrollList: " + this.name + " need inputCamera assigned");
        }

        // Example: a `deltaPosition` of 10 gives 0.1 force elsewhere but 10 on Android, where the
        // fling threshold is also 4 instead of 2.
        if (Application.platform == RuntimePlatform.Android)
        {
            inputForceMultiplier *= 100;
            dragUmbral = 4.0f;
        }

        if (scrollType == ScrollType.VERTICAL)
        {
            scrollListAxis = Vector3.down;
        }
        else if (scrollType == ScrollType.HORIZONTAL)
        {
            scrollListAxis = Vector3.right;
        }
        UpdateBounds();
    }

    /// <summary>
    /// Clears motion state so a re-enabled list starts STOPPED. The limit flags and `outOfBounds`
    /// are not reset here.
    /// </summary>
    public void OnEnable()
    {
        lastScrollListPosition = scrollableRoot.transform.position;
        currentAcceleration = Vector3.zero;

        indexToSnap = 0;
        forwardDirection = false;
        nFrames = 0;
        scrollState = ScrollStates.STOPPED;
    }

    private void UpdateBounds()
    {
        if (string.IsNullOrEmpty(scrollListLayer))
        {
            Debug.LogError("You must to setup Scroll List Layer so scroll list can work");
        }
        else
        {
            // Reparenting makes each element follow the root. The layer is looked up again for
            // each element.
            foreach (GameObject scrollElement in scrollableElements)
            {
                scrollElement.transform.parent = scrollableRoot;
                int layer = LayerMask.NameToLayer(scrollListLayer);
                if (layer != -1)
                {
                    scrollElement.layer = layer;
                }
                else
                {
                    Debug.LogError("Layer: " + scrollListLayer + " not found in project layers. Add a new one in Edit/Project Settings/Tags");
                }
            }
        }

        // SCROLL POSITIONS RESTART
        //-----------------------------------------------------------
        if (scrollableElements.Length >= 2)
        {
            // Reached only with two or more elements, so smaller lists keep their previous rest
            // positions.
            Vector3 lastElementPosition = GetLastElementPosition();
            // vertical
            if (scrollType == ScrollType.VERTICAL)
            {
                // Vertical: if the last element's bottom edge is below `lowerLimit`, the rest
                // position raises the root by the overhang plus half a width. Example: last at y
                // -300, limit at -200, width 100: -350 < -200, diff = 300 - 200 = 100, so the root
                // rises 150 and the last element rests at -150 with its edge at -200.
                if (lastElementPosition.y - (elementWidth / 2) < lowerLimit.position.y)
                {
                    float diff = Mathf.Abs(lastElementPosition.y) - Mathf.Abs(lowerLimit.position.y);
                    scrollPositionLowerReminder = scrollableRoot.transform.localPosition + Vector3.up * (diff + (elementWidth / 2));
                }
                else
                {
                    // The list fits, so the current root position is the lower rest position.
                    scrollPositionLowerReminder = scrollableRoot.transform.localPosition;
                }
            }
            else if (scrollType == ScrollType.HORIZONTAL)
            {
                // Horizontal lists extend toward +x. Example: last at x 500, limit at 400, width
                // 100: 550 > 400, diff 100, so the root moves left 150 and the right edge lands at
                // 400.
                if (lastElementPosition.x + (elementWidth / 2) > lowerLimit.position.x)
                {
                    float diff = Mathf.Abs(lastElementPosition.x) - Mathf.Abs(lowerLimit.position.x);
                    scrollPositionLowerReminder = scrollableRoot.transform.localPosition + Vector3.left * (diff + elementWidth / 2);
                }
                else
                {
                    scrollPositionLowerReminder = scrollableRoot.transform.localPosition;
                }
            }
            if (firstTime)
            {
                // The root position at this first call becomes the top rest position used by
                // FIXING_POSITION, `Reset` and `ResetPosition`.
                scrollPositionUpperReminder = scrollableRoot.transform.localPosition;
                firstTime = false;
            }
        }
        //-----------------------------------------------------------
    }

    void Update()
    {
        float dt = Time.deltaTime;
        // The state blocks run in sequence within one frame, so a state set by an earlier block
        // (for example FIXING_POSITION becoming STOPPED) is handled by later blocks in the same
        // frame.
        if (scrollState == ScrollStates.FIXING_POSITION)
        {
            // Eases back toward the rest position on the side that was passed. Within 0.1 units
            // the flag clears and the list is STOPPED.
            if (upperLimitExceeded == true)
            {
                scrollableRoot.transform.localPosition = Vector3.Lerp(scrollableRoot.transform.localPosition, scrollPositionUpperReminder, fixingPositionEaseVelocity * dt);
                if (Vector3.Distance(scrollableRoot.transform.localPosition, scrollPositionUpperReminder) < 0.1f)
                {
                    upperLimitExceeded = false;
                    scrollState = ScrollStates.STOPPED;
                }
            }

            if (lowerLimitExceeded == true)
            {
                scrollableRoot.transform.localPosition = Vector3.Lerp(scrollableRoot.transform.localPosition, scrollPositionLowerReminder, fixingPositionEaseVelocity * dt);
                if (Vector3.Distance(scrollableRoot.transform.localPosition, scrollPositionLowerReminder) < 0.1f)
                {
                    lowerLimitExceeded = false;
                    scrollState = ScrollStates.STOPPED;
                }
            }
        }

        if (scrollState == ScrollStates.STOPPING)
        {
            float currentDecelerationEaseVelocity = decelerationEaseVelocity;
            float diff = 0.0f;
            // CONTROL THE UPPER LIMIT
            if (UpperLimitReatched())
            {
                // `UpperLimitReatched` needs `forwardDirection` true and `LowerLimitReatched`
                // needs it false, so at most one of these two branches runs.
                SetUpperLimitFlag();
                currentDecelerationEaseVelocity = hardDecelerationEaseVelocity;
                diff = Vector3.Distance(scrollableElements[0].transform.position, upperLimit.transform.position);
            }

            // CONTROL THE LOWER LIMIT
            if (LowerLimitReatched())
            {
                SetLowerLimitFlag();
                currentDecelerationEaseVelocity = hardDecelerationEaseVelocity;
                diff = Vector3.Distance(scrollableElements[scrollableElements.Length - 1].transform.position, lowerLimit.transform.position);
            }

            // More than `maxDistanceFromLimit` past a limit, momentum stops at once.
            if (diff > maxDistanceFromLimit)
            {
                currentAcceleration = Vector3.zero;
            }

            // Keeps (1 - k*dt) of the momentum each frame. For example, k 3 at dt 0.02 keeps 94%.
            currentAcceleration = Vector3.Lerp(currentAcceleration, Vector3.zero, currentDecelerationEaseVelocity * dt);

            if (currentAcceleration.magnitude <= 0.05f)
            {
                currentAcceleration = Vector3.zero;
            }

            // Once momentum is gone, the list returns inside bounds, snaps, or stops. The zero
            // vector is still added below.
            if (currentAcceleration == Vector3.zero)
            {
                if (upperLimitExceeded == true || lowerLimitExceeded == true)
                {
                    scrollState = ScrollStates.FIXING_POSITION;
                }
                else if (snapping)
                {
                    // Reached only when `snapping` is set. It changes the state to SNAPPING, or on
                    // a fling at either end leaves it STOPPING for one more frame.
                    SnapCloserElement();
                }
                else
                {
                    scrollState = ScrollStates.STOPPED;
                }
            }
            // Applied in world space, unlike the local-space easing of the other states.
            scrollableRoot.position += currentAcceleration;
        }

        if (scrollState == ScrollStates.SNAPPING)
        {
            scrollableRoot.localPosition = Vector3.Lerp(scrollableRoot.localPosition, snappedPosition, snappingEaseVelocity * dt);
            // Within 0.1 units the root jumps exactly onto the target.
            if (Vector3.Distance(scrollableRoot.localPosition, snappedPosition) < 0.1f)
            {
                scrollableRoot.localPosition = snappedPosition;
                scrollState = ScrollStates.STOPPED;
            }
        }
        if (scrollState == ScrollStates.STOPPED)
        {
            currentAcceleration = Vector3.zero;
            moved = false;
        }
        // `OnTouchMoved` sets MOVING, so this counts the frames of the current drag.
        if (scrollState == ScrollStates.MOVING)
        {
            nFrames++;
        }
    }

    void OnDrawGizmos()
    {
        if (scrollableElements != null && scrollableElements.Length > 0 && scrollableElements[0] != null)
        {
            // Scene-view aid: white crosses mark the first and last element, red and green lines
            // run to the upper and lower rest positions, and a wire square of `elementWidth`
            // surrounds the first element.
            Vector3 pos = GetFirstElementPosition();
            DrawPoint(pos, Color.white);
            pos = GetLastElementPosition();
            DrawPoint(pos, Color.white);

            // FOR PREVIEW
            DrawPoint(transform.TransformPoint(scrollPositionUpperReminder), Color.red);
            DrawPoint(transform.TransformPoint(scrollPositionLowerReminder), Color.green);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(scrollableRoot.position, transform.TransformPoint(scrollPositionUpperReminder));
            Gizmos.color = Color.green;
            Gizmos.DrawLine(scrollableRoot.position, transform.TransformPoint(scrollPositionLowerReminder));
            Gizmos.color = Color.green;

            // DRAWING ELEMENT WIDTH
            Gizmos.DrawWireCube(GetFirstElementPosition(), new Vector3(elementWidth, elementWidth, 0.1f));
        }
    }

    private void DrawPoint(Vector3 _position, Color _color)
    {
        // Draws a 20-unit cross with `Debug.DrawLine`.
        Debug.DrawLine(_position, _position + Vector3.up * 20, _color);
        Debug.DrawLine(_position, _position + Vector3.left * 20, _color);
        Debug.DrawLine(_position, _position + Vector3.right * 20, _color);
        Debug.DrawLine(_position, _position + Vector3.down * 20, _color);
    }
    #endregion

    #region OverrideUIControlFunctions

    public override void OnTouchDown(InputManager.TouchCollision _collisionInfo)
    {
        if (!disableScroll)
        {
            base.OnTouchDown(_collisionInfo);

            // Starts a new gesture's drag average from zero.
            accumulatedDragForce = Vector3.zero;
            nFrames = 0;
        }

        if (OnTouchDownEvent != null)
        {
            OnTouchDownEvent();
        }
    }

    public override void OnTouchUp(InputManager.TouchCollision _collisionInfo)
    {
        base.OnTouchUp(_collisionInfo);

        // Autoclicking on touch up if is not moving
        if (!moved && scrollableElements != null && scrollableElements.Length > 0)
        {
            // A release with `moved` false is a tap. The first hit `UIControl` that is not a
            // `ScrollList` gets a simulated down, then an up 0.1 s later.
            Ray ray = _collisionInfo.touchRay;
            RaycastHit[] hits = Physics.RaycastAll(ray);
            foreach (RaycastHit hit in hits)
            {
                UIControl uiControl = hit.transform.GetComponent<UIControl>();
                if (uiControl != null && uiControl.GetComponent<ScrollList>() == null)
                {
                    StartCoroutine(ElementTouchedCoroutine(uiControl, _collisionInfo));
                    break;
                }
            }
        }

        // Clears per-gesture tracking, then `Stop` turns the drag into momentum. `Stop` returns
        // early itself when scrolling is disabled.
        outOfBounds = false;
        currentDistance = 0.0f;
        Stop();
        if (OnTouchUpEvent != null)
        {
            OnTouchUpEvent();
        }
    }

    IEnumerator ElementTouchedCoroutine(UIControl _uiControl, InputManager.TouchCollision _collisionInfo)
    {
        _uiControl.OnTouchDown(_collisionInfo);
        yield return new WaitForSeconds(0.1f);
        _uiControl.OnTouchUp(_collisionInfo);
    }

    /// <summary>
    /// Unlike `OnTouchUp`, no tap is forwarded, but `OnTouchUpEvent` is still raised.
    /// </summary>
    public override void OnTouchCancelled()
    {
        if (!disableScroll)
        {
            base.OnTouchCancelled();

            Stop();

            outOfBounds = false;
        }

        if (OnTouchUpEvent != null)
        {
            OnTouchUpEvent();
        }
    }

    public override void OnTouchMoved(InputManager.TouchCollision _collisionInfo, Vector3 _newPosition)
    {
        // Lists with fewer than two elements ignore drags.
        if (!disableScroll && scrollableElements.Length > 1)
        {
            base.OnTouchMoved(_collisionInfo, _newPosition);

            if (oldTouchPosition == Vector3.zero) { oldTouchPosition = _newPosition; }

            Vector3 deltaDrag = _newPosition - oldTouchPosition;
            oldTouchPosition = _newPosition;

            // The absolute axis keeps only the x part (horizontal) or y part (vertical) of the
            // drag.
            Vector3 scrollingUpAxis = new Vector3(Mathf.Abs(scrollListAxis.x), Mathf.Abs(scrollListAxis.y), Mathf.Abs(scrollListAxis.z));

            deltaDrag.Scale(scrollingUpAxis);

            // Caps a single event's movement at 300 units.
            deltaDrag = Vector3.ClampMagnitude(deltaDrag, 300);

            float currentvelocity = 1.0f;
            float distance = 0.0f;

            // The masked direction of the first touch is compared exactly with ±`scrollListAxis`.
            // Example: delta (3,4) normalises to (0.6,0.8), masks to (0,0.8,0), and renormalises
            // to (0,1,0) on a vertical list.
            Vector3 normalizedInput = new Vector3(InputHandler.Touches[0].deltaPosition.normalized.x, InputHandler.Touches[0].deltaPosition.normalized.y, 0);
            normalizedInput.Scale(scrollingUpAxis);

            if (UpperLimitReatched())
            {
                // Past the upper limit, `distance` is the gap between the first element and
                // `upperLimit`, and leftover fling momentum is dropped.
                distance = Vector3.Distance(GetFirstElementPosition(), upperLimit.transform.position);
                SetUpperLimitFlag();
                currentAcceleration = Vector3.zero;
            }
            else
            {
                if (!outOfBounds)
                {
                    upperLimitExceeded = false;
                }
            }
            // The lower limit is checked second, so its distance wins if both checks pass.
            if (LowerLimitReatched())
            {
                SetLowerLimitFlag();
                distance = Vector3.Distance(GetLastElementPosition(), lowerLimit.transform.position);
                currentAcceleration = Vector3.zero;
            }
            else
            {
                if (!outOfBounds)
                {
                    lowerLimitExceeded = false;
                }
            }
            // Rubber band factor 1 - distance/max. For example, 20 units past with max 50 moves
            // the list at 0.6 of the finger. At 50 or more this branch is skipped.
            currentvelocity *= (1 - (distance / maxDistanceFromLimit));
            // Dragging back against the direction that passed the limit moves 1:1 and clears
            // `outOfBounds`.
            if (upperLimitExceeded && normalizedInput.normalized == scrollListAxis * -1)
            {
                outOfBounds = false;
                scrollableRoot.transform.localPosition += deltaDrag;
            }
            else if (lowerLimitExceeded && normalizedInput.normalized == scrollListAxis)
            {
                outOfBounds = false;
                scrollableRoot.transform.localPosition += deltaDrag;
            }
            else if (distance < maxDistanceFromLimit)
            {
                scrollableRoot.transform.localPosition += deltaDrag * currentvelocity;
            }
            else
            {
                // Past the full range, pushing further outward freezes the list, zeroes momentum
                // and the accumulated force, and sets `outOfBounds`.
                if (!outOfBounds)
                {
                    if (upperLimitExceeded && normalizedInput.normalized == scrollListAxis)
                    {
                        outOfBounds = true;
                        currentAcceleration = Vector3.zero;
                        accumulatedDragForce = Vector3.zero;
                    }
                    if (lowerLimitExceeded && normalizedInput.normalized == scrollListAxis * -1)
                    {
                        outOfBounds = true;
                        currentAcceleration = Vector3.zero;
                        accumulatedDragForce = Vector3.zero;
                    }
                }
            }

            // MOVING lets `Update` count frames for the average taken in `Stop`.
            scrollState = ScrollStates.MOVING;
            Vector3 dragForce = GetNormalizedInputForce();

            if (!outOfBounds)
            {
                accumulatedDragForce += dragForce;
            }

            UpdateDirectionStatus();
            lastScrollListPosition = scrollableRoot.position;

            // After 20 units of total travel the gesture counts as a scroll, and no tap is
            // forwarded on release.
            if (currentDistance > 20)
            {
                moved = true;
            }
        }
    }

    private void Stop()
    {
        if (disableScroll || scrollableElements.Length == 0)
        {
            return;
        }

        Vector3 valueElementPosition = GetFirstElementPosition();
        // Sets a limit flag only when the end element is more than `maxDistanceFromLimit` past its
        // limit.
        if (UpperLimitReatched() && Vector3.Distance(valueElementPosition, upperLimit.position) > maxDistanceFromLimit)
        {
            SetUpperLimitFlag();
        }

        Vector3 firstElementPosition = GetLastElementPosition();
        if (LowerLimitReatched() && Vector3.Distance(firstElementPosition, lowerLimit.position) > maxDistanceFromLimit)
        {
            SetLowerLimitFlag();
        }

        scrollState = ScrollStates.STOPPING;

        // Example: accumulated (0,12,0) over 4 frames gives (0,3,0) per frame. With `nFrames` 0
        // the factor is infinity, so a zero sum yields NaN, which the check below zeroes.
        Vector3 averageDragForce = accumulatedDragForce * (1.0f / nFrames);
        oldTouchPosition = Vector3.zero;

        // Fling momentum is added only inside bounds and under `maxAcceleration`.
        if (!upperLimitExceeded && !lowerLimitExceeded && currentAcceleration.magnitude < maxAcceleration)
            currentAcceleration += averageDragForce;

        // Averages below `dragUmbral`, NaN averages, and any passed limit all end with no
        // momentum.
        if (float.IsNaN(averageDragForce.x) || averageDragForce.magnitude < dragUmbral || upperLimitExceeded || lowerLimitExceeded)
        {
            currentAcceleration = Vector3.zero;
        }

        // With `snapInDirection` set, `nFrames` survives for `SnapCloserElement`, which resets it.
        if (snapInDirection == false)
        {
            nFrames = 0;
        }
    }

    /// <summary>
    /// Picks the element nearest `snapPosition` by world distance. Ties keep the lower index.
    /// </summary>
    private void SnapCloserElement()
    {
        float nearestDistance = float.MaxValue;
        int index = 0;
        foreach (GameObject element in scrollableElements)
        {

            float distance = Vector3.Distance(element.transform.position, snapPosition.position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                indexToSnap = index;
            }
            index++;
        }

        if (snapInDirection == true)
        {
            float averageDragModule = 0.0f;
            if (nFrames != 0)
            {
                averageDragModule = accumulatedDragForce.magnitude * (1.0f / nFrames);
            }

            // Example: a sum of 12 over 4 frames averages 3, which is a fling. Forward goes to the
            // previous element, otherwise to the next. At the matching end nothing is called this
            // frame, and the next STOPPING frame, now with `nFrames` 0, does a plain `Snap`.
            if (averageDragModule > 2.0f)
            {
                if (forwardDirection && indexToSnap > 0)
                {
                    MovePrevious(indexToSnap);
                }
                else if (forwardDirection == false && indexToSnap < scrollableElements.Length - 1)
                {
                    MoveNext(indexToSnap);
                }
            }
            else
            {
                Snap(indexToSnap);
            }

            nFrames = 0;
        }
        else
        {
            Snap(indexToSnap);
        }
    }

    /// <summary>
    /// Sets the target only. Update eases toward it. The offset is kept on the scroll axis only, so
    /// the target relies on the parent's axes matching world axes.
    /// </summary>
    private void Snap(int _elementIndex)
    {
        GameObject elementToSnap = scrollableElements[_elementIndex];
        scrollState = ScrollStates.SNAPPING;
        // Example: `snapPosition` at y 0 and element at y 35 on a vertical list give diff
        // (0,-35,0), so the target is 35 below the root's local position.
        Vector3 diff = snapPosition.position - elementToSnap.transform.position;
        diff.Scale(new Vector3(Mathf.Abs(scrollListAxis.x), Mathf.Abs(scrollListAxis.y), Mathf.Abs(scrollListAxis.z)));
        snappedPosition = scrollableRoot.localPosition + diff;
    }

    /// <summary>
    /// Uses the first touch's raw `deltaPosition` only during its Moved phase, masked to the axis
    /// and scaled. For example, delta (5,12) on a vertical list at 0.01 gives (0,0.12,0). Otherwise
    /// it returns zero.
    /// </summary>
    private Vector3 GetNormalizedInputForce()
    {
        Vector3 inputForce = Vector3.zero;

        if (InputHandler.TouchCount >= 1 && InputHandler.Touches[0].phase == DeviceInput.Phase.Moved)
        {
            Vector3 normalizedInput = new Vector3(InputHandler.Touches[0].deltaPosition.x, InputHandler.Touches[0].deltaPosition.y);
            Vector3 scrollingUpAxis = new Vector3(Mathf.Abs(scrollListAxis.x), Mathf.Abs(scrollListAxis.y), Mathf.Abs(scrollListAxis.z));
            normalizedInput.Scale(scrollingUpAxis);
            inputForce = normalizedInput * inputForceMultiplier;
        }
        return inputForce;
    }

    /// <summary>
    /// Forward means exactly along `scrollListAxis`: downward for vertical lists, rightward for
    /// horizontal ones. Zero movement changes neither field.
    /// </summary>
    private void UpdateDirectionStatus()
    {
        float magnitude = (scrollableRoot.transform.position - lastScrollListPosition).magnitude;

        Vector3 directionToCheck = (scrollableRoot.transform.position - lastScrollListPosition).normalized;
        if (directionToCheck != Vector3.zero)
        {
            if (directionToCheck == scrollListAxis)
            {
                forwardDirection = true;
            }
            else
            {
                forwardDirection = false;
            }

            currentDistance += magnitude;
        }
    }

    /// <summary>
    /// Checked only while not STOPPED and not moving forward. An element exactly on the limit
    /// counts as not reached.
    /// </summary>
    private bool LowerLimitReatched()
    {
        bool result = false;
        if (scrollState != ScrollStates.STOPPED && scrollableElements.Length >= 1 && forwardDirection == false)
        {
            Vector3 lowerElementPosition = GetLastElementPosition();
            if (Vector3.Distance(lowerElementPosition, lowerLimit.position) > 0.0f)
            {
                result = LimitReatched(lowerElementPosition, lowerLimit.position, false);
            }
        }
        return result;
    }

    /// <summary>
    /// Checked only while not STOPPED and moving forward, using the first element.
    /// </summary>
    private bool UpperLimitReatched()
    {
        bool result = false;
        if (scrollState != ScrollStates.STOPPED && forwardDirection == true)
        {
            Vector3 upperElementPosition = GetFirstElementPosition();
            if (Vector3.Distance(upperElementPosition, upperLimit.position) > 0.0f)
            {
                result = LimitReatched(upperElementPosition, upperLimit.position, true);
            }
        }
        return result;
    }

    /// <summary>
    /// The side of the limit is the sign of `BravoMaths.AngleDir` for the limit-to-element offset,
    /// negated for the upper limit. A negative value counts as reached.
    /// </summary>
    private bool LimitReatched(Vector3 _elementPosition, Vector3 _scrollLimit, bool _upper)
    {
        bool result;

        Vector3 elementPositionWithoutAxis = _elementPosition;
        Vector3 directionToCheck = elementPositionWithoutAxis - _scrollLimit;

        float angle = 0.0f;
        if (scrollType == ScrollType.VERTICAL)
        {
            angle = BravoMaths.AngleDir(directionToCheck, Vector3.right, Vector3.forward);
        }

        if (scrollType == ScrollType.HORIZONTAL)
        {
            angle = BravoMaths.AngleDir(directionToCheck, Vector3.up, Vector3.forward);
        }

        if (_upper)
        {
            angle = angle * -1;
        }

        if (angle < 0)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Setting one flag clears the other. Repeat calls change nothing.
    /// </summary>
    private void SetUpperLimitFlag()
    {
        if (upperLimitExceeded == false)
        {
            upperLimitExceeded = true;
            lowerLimitExceeded = false;
        }
    }

    private void SetLowerLimitFlag()
    {
        if (lowerLimitExceeded == false)
        {
            lowerLimitExceeded = true;
            upperLimitExceeded = false;
        }
    }
    #endregion

    /// <summary>
    /// World position of element 0. An empty array throws.
    /// </summary>
    private Vector3 GetFirstElementPosition()
    {
        Vector3 scrollingUpAxis = new Vector3(Mathf.Abs(scrollListAxis.x), Mathf.Abs(scrollListAxis.y), Mathf.Abs(scrollListAxis.z));
        Vector3 elementPosition = scrollableElements[0].transform.position;
        return elementPosition;
    }

    /// <summary>
    /// World position of the last element. An empty array throws.
    /// </summary>
    private Vector3 GetLastElementPosition()
    {
        Vector3 scrollingUpAxis = new Vector3(Mathf.Abs(scrollListAxis.x), Mathf.Abs(scrollListAxis.y), Mathf.Abs(scrollListAxis.z));
        Vector3 elementPosition = scrollableElements[scrollableElements.Length - 1].transform.position;
        return elementPosition;
    }

    /// <summary>
    /// Converts the components to their `GameObject`s and defers to the array overload.
    /// </summary>
    public void InitializeScrollList(List<MonoBehaviour> _scrollableElements)
    {
        GameObject[] arr = Array.ConvertAll<MonoBehaviour, GameObject>(_scrollableElements.ToArray(), item => item.gameObject);
        InitializeScrollList(arr);
    }

    public void InitializeScrollList(MonoBehaviour[] _scrollableElements)
    {
        GameObject[] arr = Array.ConvertAll<MonoBehaviour, GameObject>(_scrollableElements, item => item.gameObject);
        InitializeScrollList(arr);
    }

    public void InitializeScrollList(List<GameObject> _scrollableElements)
    {
        InitializeScrollList(_scrollableElements.ToArray());
    }

    /// <summary>
    /// Replaces the elements and reruns `UpdateBounds`, which recomputes the lower rest position.
    /// The upper one stays from the first qualifying call.
    /// </summary>
    public void InitializeScrollList(GameObject[] _scrollableElements)
    {
        scrollableElements = _scrollableElements;
        UpdateBounds();
    }

    /// <summary>
    /// Returns the root to the top rest position and drops the array. Touch handlers and `Update`
    /// read its `Length`, so `InitializeScrollList` must run before further use.
    /// </summary>
    public void Reset()
    {
        if (scrollableElements.Length > 0)
        {
            scrollableRoot.transform.localPosition = scrollPositionUpperReminder;
        }
        scrollableElements = null;
        currentAcceleration = Vector3.zero;
    }

    public void Clear()
    {
        // Destroys each element `GameObject`. The array itself is not changed.
        foreach (GameObject element in scrollableElements)
        {
            Destroy(element);
        }
    }

    public void ResetPosition()
    {
        scrollableRoot.transform.localPosition = scrollPositionUpperReminder;
    }

    public void MoveNext(int _indexElement)
    {
        // Valid indices are 0 to `Length`-2. Others log an error and nothing moves.
        if (_indexElement > scrollableElements.Length - 2)
        {
            Debug.LogError("Max index to move is: " + (scrollableElements.Length - 2));
            return;
        }
        Snap(_indexElement + 1);
    }

    public void MovePrevious(int _indexElement)
    {
        // Index 0 logs an error and nothing moves.
        if (_indexElement < 1)
        {
            Debug.LogError("Min index to move is: " + 1);
            return;
        }
        Snap(_indexElement - 1);
    }

    public void Delete(GameObject _elementToDelete)
    {
        int indexToDelete = 0;
        bool elementFinded = false;
        // Linear search by reference. An unknown object logs an error.
        foreach (var go in scrollableElements)
        {
            if (go == _elementToDelete)
            {
                elementFinded = true;
                break;
            }
            indexToDelete++;
        }

        if (!elementFinded)
        {
            Debug.LogError(_elementToDelete.name + " not finded in scrollableElements");
            return;
        }

        Delete(indexToDelete);
    }

    public void Delete(int _indexToDelete)
    {
        Vector3 currentElementPosition = scrollableElements[_indexToDelete].transform.localPosition;
        if (_indexToDelete < scrollableElements.Length - 1)
        {
            //Move other object to next position
            Vector3 direction = (currentElementPosition - scrollableElements[_indexToDelete + 1].transform.localPosition).normalized;
            // Closes the gap by moving each later element by the distance to the next element.
            // Example: element 2 at y -100 and element 3 at y -200 give direction (0,1,0) and
            // distance 100, so elements 3 onward rise 100 and the lower rest position drops 100.
            // Deleting the last element shifts nothing.
            float distance = Vector3.Distance(currentElementPosition, scrollableElements[_indexToDelete + 1].transform.localPosition);

            for (int i = _indexToDelete + 1; i < scrollableElements.Length; i++)
            {
                scrollableElements[i].transform.localPosition += (distance * direction);
            }

            scrollPositionLowerReminder = scrollPositionLowerReminder - (direction * distance);
        }

        // Destroy the element
        Destroy(scrollableElements[_indexToDelete]);

        // Remove the existing element in the array
        scrollableElements = RemoveIndices(scrollableElements, _indexToDelete);
    }

    /// <summary>
    /// Remove the element specified in the array 
    /// </summary>
    /// <param name="IndicesArray">Element Array</param>
    /// <param name="RemoveAt">Element to remove array</param>
    /// <returns>New array whitout element</returns>
    private GameObject[] RemoveIndices(GameObject[] IndicesArray, int RemoveAt)
    {
        // Copies all entries except `RemoveAt`, in order. For example, [A,B,C] with 1 gives [A,C].
        GameObject[] newIndicesArray = new GameObject[IndicesArray.Length - 1];

        int i = 0;
        int j = 0;
        while (i < IndicesArray.Length)
        {
            if (i != RemoveAt)
            {
                newIndicesArray[j] = IndicesArray[i];

                j++;
            }

            i++;
        }

        return newIndicesArray;
    }

    private Vector2 GetObjectSize(Transform _root, Vector2 _totalSize)
    {
        Vector2 size = new Vector2(float.MinValue, float.MinValue);
        Renderer renderer = _root.GetComponent<Renderer>();
        if (renderer != null)
        {
            size = new Vector2(renderer.bounds.max.x - renderer.bounds.min.x, renderer.bounds.max.y - renderer.bounds.min.y);
        }

        if (size.x > _totalSize.x)
        {
            _totalSize = new Vector2(size.x, _totalSize.y);
        }
        if (size.y > _totalSize.y)
        {
            _totalSize = new Vector2(_totalSize.x, size.y);
        }

        foreach (Transform child in _root)
        {
            size = GetObjectSize(child, _totalSize);
            if (size.x > _totalSize.x)
            {
                _totalSize = new Vector2(size.x, _totalSize.y);
            }
            if (size.y > _totalSize.y)
            {
                _totalSize = new Vector2(_totalSize.x, size.y);
            }
        }
        return _totalSize;
    }
}
