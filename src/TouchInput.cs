/*
 * Turns touch or mouse input into taps and four-way swipes for a Listener found on the same
 * GameObject. Each frame, Update polls either the mouse or the touches, building one drag vector
 * per finger. checkDrag tests that vector against squared-length thresholds that OnEnable derives
 * from a slider. A touch that ends without a swipe is reported as a tap. A mouse press is offered
 * to the listener first, and a drag is tracked only if the listener declines it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchInput : MonoBehaviour
{
    public enum SwipeEventType { UP, DOWN, LEFT, RIGHT, DOUBLE };
    public interface Listener
    {
        bool handleInput(Vector2 pos);
        void handleSwipe(SwipeEventType type);
        void clearInput();
    }

    public Slider dragSensitivity;

    public Listener listener;
    private bool mouseInput;
    private bool down;
    private Vector2 mouseStart;
    private float threshold;
    private float doubleThreshold;

    /// <summary>
    /// One slot per touch index; the mouse uses slot 0 only.
    /// </summary>
    private Vector2[] drag = new Vector2[5];
    private bool[] swiped = new bool[5];

    void Awake()
    {
        // Mouse polling is used only where touch is unsupported.
        mouseInput = !Input.touchSupported;
        listener = GetComponent<Listener>();
    }

    void OnEnable()
    {
        // Higher slider values give a shorter required swipe. With maxValue 100 and value 80,
        // swipeLength is 70, so threshold is 4900 (a 70-pixel swipe).
        float swipeLength = (dragSensitivity.maxValue - dragSensitivity.value) + 50;
        threshold = swipeLength * swipeLength;
        // Eight times the squared length is about 2.83 times the swipe distance: 4900 gives 39200,
        // roughly 198 pixels.
        doubleThreshold = threshold * 8;
    }

    void Update()
    {
        if (listener == null)
            return;

        if (mouseInput)
            checkMouse();
        else
            checkTouches();
    }

    void checkTouches()
    {
        int count = Input.touchCount;
        // With no fingers down, the listener is cleared every frame.
        if (count == 0)
            listener.clearInput();
        else {
            for (int i = 0; i < count; ++i) {
                var touch = Input.GetTouch(i);
                switch (touch.phase)
                {
                    case TouchPhase.Began: drag[i] = Vector2.zero; swiped[i] = false; break;
                    case TouchPhase.Moved:
                        drag[i] += touch.deltaPosition;
                        // A swipe reported while moving ends the gesture: its release is neither a
                        // swipe nor a tap.
                        if (!swiped[i])
                            swiped[i] = checkDrag(drag[i], touch.phase);
                        break;
                    case TouchPhase.Ended:
                        // A touch that already swiped, or swipes on release, gives no tap.
                        if (swiped[i] || checkDrag(drag[i], touch.phase))
                            drag[i] = Vector2.zero;
                        else
                            listener.handleInput(Input.GetTouch(i).position);
                        break;

                }
            }
        }

    }

    /// <summary>
    /// Returns true once a swipe is treated as reported. A downward drag reports DOUBLE as soon as
    /// it passes doubleThreshold, but a plain DOWN only on release. This lets a downward drag in
    /// progress keep growing into a DOUBLE.
    /// </summary>
    bool checkDrag(Vector2 dragVector, TouchPhase phase)
    {
        if (dragVector.sqrMagnitude < threshold)
            return false;

        if (Vector2.Angle(dragVector, Vector2.up) < 45) {
            listener.handleSwipe(SwipeEventType.UP);
        }
        else if (Vector2.Angle(dragVector, Vector2.down) < 45)
        {
            if (dragVector.sqrMagnitude >= doubleThreshold)
                listener.handleSwipe(SwipeEventType.DOUBLE);
            else if (phase == TouchPhase.Ended && dragVector.sqrMagnitude >= threshold)
                listener.handleSwipe(SwipeEventType.DOWN);
            else
                return false;
        }
        else if (Vector2.Angle(dragVector, Vector2.left) < 45)
        {
            listener.handleSwipe(SwipeEventType.LEFT);
        }
        else if (Vector2.Angle(dragVector, Vector2.right) < 45)
        {
            listener.handleSwipe(SwipeEventType.RIGHT);
        }
        return true;
    }

    void checkMouse()
    {
        // Reading position before the release branch means a click the listener accepts starts no
        // drag.
        if (Input.GetMouseButtonDown(0) && !listener.handleInput(Input.mousePosition))
        {
            drag[0] = Vector2.zero;
            mouseStart = Input.mousePosition;
            down = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // If a drag is still tracked, release checks it as Ended so a short downward drag can
            // count as DOWN.
            listener.clearInput();
            if (down)
            {
                checkDrag(drag[0], TouchPhase.Ended);
                down = false;
            }
        }

        if (down)
        {
            // The mouse drag is the total offset from the press point, while touches sum per-frame
            // deltas.
            drag[0].Set(Input.mousePosition.x - mouseStart.x, Input.mousePosition.y - mouseStart.y);
            // A swipe reported while moving ends the drag, so the release reports nothing more.
            if (checkDrag(drag[0], TouchPhase.Moved))
                down = false;
        }
    }
}
