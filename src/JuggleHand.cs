/*
 * Drives one hand of the juggler as a state machine that moves the hand between poses and hands
 * objects to and from physics. A pose change goes through setState, which uses setTransition to
 * record the current pose in lerpStart and the target in lerpEnd. Update then advances
 * lerpPosition from 0 to 1 and places the hand between the two. Throw requests queue a
 * DefaultThrow and set doRelease, and FixedUpdate releases the first held object once the throw
 * motion reaches its end. shouldCatch predicts where the lowest falling object will arrive and
 * sends the hand there, and catchObject returns the hand to HOLDING. resetPosition must run first,
 * because Update does nothing until juggler is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JuggleHand : MonoBehaviour {

    /// <summary>
    /// Integer codes for throwObject(int); getTypeFromInt maps CROSS and LOW to their own throw
    /// types and every other value, including SAME and OVERHEAD, to SAME_HAND.
    /// </summary>
    private const int LOW = 0;
    private const int CROSS = 1;
    private const int SAME = 2;
    private const int OVERHEAD = 3;

    /// <summary>
    /// Held objects in order: index 0 is thrown or balanced first, and for balls the index also
    /// picks the grip.
    /// </summary>
    private List<JugglerObject> jugglerObjects = new List<JugglerObject>();
    public State state;
    public Transform[] grips;
    /// <summary>
    /// Set in Awake from the sign of the local z position; every mirrored pose and throw is looked
    /// up with it.
    /// </summary>
    private bool left;
    private bool catchingLow;
    public MirrorTransform followTransform;
    public MirrorTransform spinTransform;
    public MirrorTransform balanceTransform;
    private MirrorTransform holdTransform;
    private MirrorTransform idleTransform;
    public Transform balancePivot;
    public DynamicRotation catchDynamic;
    public Transform middleFinger;
    private Juggler juggler;
    /// <summary>
    /// lerpSpeed is the share of the path covered per second, and lerpPosition runs from 0 to 1,
    /// where 1 means the hand has reached lerpEnd.
    /// </summary>
    private float lerpSpeed;
    private GameObject lerpStart;
    private GameObject lerpEnd;
    private float lerpPosition = 1f;
    /// <summary>
    /// doRelease means a throw is pending; FixedUpdate clears it after releasing. touchPressed
    /// keeps the hand in its throw pose until touchUp.
    /// </summary>
    private bool doRelease;
    private bool doBalance;
    private bool touchPressed;
    private bool emptied;
    private Rigidbody catchingBody;
    private JugglerObject catchingObject;
    private float handSpeed = 3f;
    private DefaultThrow centerThrow;
    private DefaultThrow bottomThrow;
    private DefaultThrow topThrow;
    private MirrorTransform flatThrow;
    public MyToggle flats;
    private bool doFlats = false;
    /// <summary>
    /// nextThrow is queued by touch and becomes currentThrow only when isReady, so a motion already
    /// under way keeps its path.
    /// </summary>
    private DefaultThrow currentThrow;
    private DefaultThrow nextThrow;
    private bool low;
    private AudioSource audioSource;
    private Transform handTransform;
    /// <summary>
    /// When true, the hand gathers objects up to the number of grips and throw requests are
    /// ignored.
    /// </summary>
    private bool catchAll = false;
    private JugglerObject.Type itemType;
    private int HOLD;
    private Animator animator;
    public BalanceClub balanceClub;
    private Vector3 rotationOffset;
    private float catchingSpeed;

    public enum State {
        IDLE,
        HOLDING,
        CATCHING,
        CATCHING_LOW,
        THROWING_LOW,
        FOLLOW,
        THROWING,
        BALANCING_1,
        BALANCING_2,
        SPINNING
    }

    /// <summary>
    /// lerpStart and lerpEnd are empty objects used only to hold the start and end poses;
    /// resetPosition parents them to the juggler.
    /// </summary>
    void Awake() {
        audioSource = GetComponent<AudioSource>();
        handTransform = transform;
        lerpStart = new GameObject("LerpStart");
        lerpEnd = new GameObject("LerpEnd");
        left = transform.localPosition.z > 0;
        HOLD = Animator.StringToHash(left ? "LeftHold" : "RightHold");
    }

    void OnEnable() {
        audioSource.mute = !GameManager.soundEnabled();
    }

    /// <summary>
    /// Snaps any held objects into their grips at once, and switches to HOLDING only when
    /// juggler.anyItems(left) is false.
    /// </summary>
    public void setCatchAll(bool doCatch) {
        catchAll = doCatch;
        if(!isEmpty()) {
            holdObjects(true);
            if(!juggler.anyItems(left)) {
                setState(State.HOLDING);
            }
        }
    }

    public bool getCatchAll() {
        return catchAll;
    }

    private void initThrow(DefaultThrow defaultThrow) {
        defaultThrow.initPosition(left);
    }

    /// <summary>
    /// initObject must run first, because the hold, idle and throw poses come from the object's
    /// config; the flat throw is optional.
    /// </summary>
    public void initMirrorTransforms() {
        spinTransform.init();
        holdTransform.init();
        catchDynamic.init();
        idleTransform.init();
        balanceTransform.init();
        initThrow(centerThrow);
        initThrow(bottomThrow);
        initThrow(topThrow);
        if(flatThrow) {
            flatThrow.init();
        }
    }

    /// <summary>
    /// setState(HOLDING) starts a transition, but placing the hand directly on the hold pose and
    /// setting lerpPosition to 1 completes it at once.
    /// </summary>
    public void resetPosition() {
        juggler = GameManager.getJuggler();
        animator = juggler.animator;
        lerpStart.transform.parent = juggler.transform;
        lerpEnd.transform.parent = juggler.transform;
        currentThrow = null;
        setState(State.HOLDING);
        handTransform.rotation = holdTransform.getRotation(left);
        handTransform.position = holdTransform.getPosition(left);
        lerpPosition = 1f;
    }

    public bool getFlats() {
        return doFlats;
    }

    public void initObject(JugglerObject jo) {
        rotationOffset = jo.dynamicRotationOffset;
        idleTransform = jo.config.idle;
        holdTransform = jo.config.hold;
        flatThrow = jo.config.flats;
        centerThrow = jo.config.getThrow(ThrowConfig.Slot.Center);
        bottomThrow = jo.config.getThrow(ThrowConfig.Slot.Bottom);
        topThrow = jo.config.getThrow(ThrowConfig.Slot.Top);
        itemType = jo.type;
    }

    public void setHold(bool enable) {
        if(!animator) {
            return;
        }
        animator.SetBool(HOLD, enable);
    }

    /// <summary>
    /// Moves the first held club onto balancePivot, which also removes it from the held list.
    /// doBalance is cleared so Update does not start the balance sequence again. lerpSpeed is set
    /// after prepareForNext so that its distance uses the new endpoints.
    /// </summary>
    private void startBalance() {
        if(!balanceClub) {
            return;
        }
        balanceClub.enabled = true;
        JugglerObject club = getFirstItem();
        club.catchWithLeft = left;
        Transform clubTransform = club.transform;
        clubTransform.parent = balancePivot;
        clubTransform.localPosition = Vector3.zero;
        clubTransform.localRotation = Quaternion.identity;
        prepareForNext();
        lerpSpeed = getLerpSpeed(4f);
        doBalance = false;
    }

    private void prepareForNext() {
        // An empty hand goes to IDLE when juggler.anyItems(left) is true, and to HOLDING
        // otherwise.
        if (isEmpty() && juggler.anyItems(left)) {
            setState(State.IDLE);
        } else {
            setState(State.HOLDING);
        }
    }

    void Update() {
        if(!juggler) {
            return;
        }
        // Without catchAll, held objects ease toward their grips; with catchAll, their colliders
        // are kept off instead.
        foreach (JugglerObject jugglerObject in jugglerObjects) {
            if (!catchAll) {
                jugglerObject.lerp();
            } else {
                jugglerObject.enableCollider(false);
            }
        }
        if (nextThrow && isReady()) {
            currentThrow = nextThrow;
            nextThrow = null;
        }
        // A pirouette overrides every other state; when it ends, the hand picks IDLE or HOLDING
        // again.
        if (juggler.inPirouette() && state != State.SPINNING) {
            setState(State.SPINNING);
            lerpSpeed = getLerpSpeed(2f);
        } else if (!juggler.inPirouette() && state == State.SPINNING) {
            prepareForNext();
        }
        if (catchingLow) {
            catchLow();
        }
        if (doBalance && isReady()) {            //  are we balancing
            setState(State.BALANCING_1);
            lerpSpeed = getLerpSpeed(5f);
        }
        // The balance goes in two steps: BALANCING_1 raises the hand along the center throw path,
        // then BALANCING_2 moves it to the balance pose. Testing for exactly 1 works because
        // Clamp01 returns exactly 1 at the end of a transition.
        if (state == State.BALANCING_1 && lerpPosition == 1f) {  //  check if we have raised the balance club
            setState(State.BALANCING_2);
            lerpSpeed = getLerpSpeed(5f);
            juggler.lookAtClub = true;
        }
        if (state == State.BALANCING_2 && lerpPosition == 1f) {  //  check if we're ready to balance with club
            startBalance();
        }
        // A finished throw pose is held for as long as the touch stays down.
        if (!touchPressed && !doRelease && !doBalance && isThrowing()) {
            prepareForNext();
        }
        // Priority is throw, then catch, then idle. shouldCatch stores catchingObject and
        // catchingSpeed, which setState(CATCHING) then reads, so the order matters.
        if (!catchAll && doRelease && isReady()) {
            setState(low ? State.THROWING_LOW : State.THROWING);
        } else if (shouldCatch(left)) {
            setState(State.CATCHING);
            setHold(false);
        } else if (isEmpty() && isReady() && juggler.anyItems(left)) {
            setState(State.IDLE);
            lerpSpeed = getLerpSpeed(1f);
        }

        // Throws are shaped by the throwSpeed curve at the current progress, and a return to
        // HOLDING by the catchSpeed curve. During balancing or while the juggler looks at the
        // club, the speed stays constant.
        if (lerpPosition < 1f) {
            float speed = lerpSpeed;
            if (state != State.BALANCING_1 && state != State.BALANCING_2 && !juggler.lookAtClub) {
                if (isThrowing()) {
                    speed = getLerpSpeed(currentThrow.getSpeed() * juggler.throwSpeed.Evaluate(lerpPosition));
                } else if (!doRelease && state == State.HOLDING) {
                    speed = lerpSpeed * juggler.catchSpeed.Evaluate(lerpPosition);
                }
            }
            lerpPosition = Mathf.Clamp01(lerpPosition + speed * Time.deltaTime);
        }
        // FOLLOW skips interpolation and copies followTransform every frame.
        if(state != State.FOLLOW) {
            handTransform.position = Vector3.LerpUnclamped(lerpStart.transform.position, lerpEnd.transform.position, lerpPosition);
            handTransform.rotation = Quaternion.Lerp(lerpStart.transform.rotation, lerpEnd.transform.rotation, lerpPosition);
        } else {
            handTransform.position = followTransform.getPosition(left);
            handTransform.rotation = followTransform.getRotation(left);
        }
    }

    /// <summary>
    /// Balls go into grip slots; other items are fanned, rings by 5 degrees per item and everything
    /// else by 15, with the sign flipped for the left hand.
    /// </summary>
    private void holdObjects(bool immediate = false) {
        if(itemType == JugglerObject.Type.BALL) {
            holdBalls(immediate);
        } else if(itemType == JugglerObject.Type.RING) {
            holdCommon(5 * (left ? -1 : 1), immediate);
        } else {
            holdCommon(15 * (left ? -1 : 1), immediate);
        }
    }

    /// <summary>
    /// Item i takes grips[i], so the held count must not exceed grips.Length; willCatch and
    /// shouldCatch stop catching at that count.
    /// </summary>
    private void holdBalls(bool immediate = false) {
        int size = jugglerObjects.Count;
        for (int i = 0; i < size; i++) {
            Transform t = jugglerObjects[i].transform;
            if (immediate) {
                t.localPosition = grips[i].localPosition;
            }
            jugglerObjects[i].enableCollider(false);
        }
    }

    /// <summary>
    /// Item i is rotated by i * angle and shifted by (size - i) * 0.01 right and down. With 3 clubs
    /// in the right hand, item 0 gets 0 degrees and an offset of 0.03, and item 2 gets 30 degrees
    /// and an offset of 0.01.
    /// </summary>
    private void holdCommon(float angle, bool immediate = false) {
        int size = jugglerObjects.Count;
        for (int i = 0; i < size; i++) {
            Transform t = jugglerObjects[i].transform;
            if (immediate) {
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
            }
            t.Rotate(i * angle, 0, 0, Space.Self);
            t.Translate((size - i) * 0.01f, -(size - i) * 0.01f, 0, Space.Self);
            jugglerObjects[i].enableCollider(false);
        }
    }

    /// <summary>
    /// Removing index 0 shifts the rest down one place, so holdObjects re-seats them at once in
    /// their new slots.
    /// </summary>
    public JugglerObject getFirstItem() {
        JugglerObject jo = jugglerObjects[0];
        jugglerObjects.RemoveAt(0);
        holdObjects(true);
        return jo;
    }

    /// <summary>
    /// The release waits for a physics step after the throw motion has fully reached its end. If
    /// juggler.release refuses, the object stays held, but doRelease is still cleared.
    /// </summary>
    void FixedUpdate() {
        if (doRelease && isThrowing() && lerpPosition == 1f) {
            doRelease = false;
            if (jugglerObjects.Count > 0) {
                if (juggler.release(left, TrickHandler.getThrowType(currentThrow.same, currentThrow.low))) {
                    JugglerObject jo = getFirstItem();
                    // The default release height is the juggler's height, plus its adjusted
                    // height, plus its y position. A CustomThrow without dynamic height uses its
                    // own height plus 1.2 instead.
                    float jugglerHeight = juggler.height + juggler.getAdjustedHeight() + juggler.transform.position.y;
                    if (currentThrow is CustomThrow) {
                        CustomThrow ct = (CustomThrow)currentThrow;
                        if (!ct.dynamicHeight) {
                            jugglerHeight = ct.height + juggler.getAdjustedHeight() + juggler.transform.position.y + 1.2f;
                            ct.calculateThrow(jugglerHeight, juggler.getRotations(ct.height + catchDynamic.transform.position.y - juggler.transform.position.y - .25f), jo, left);
                        } else {
                            ct.calculateThrow(jugglerHeight, juggler.getRotations(), jo, left);
                        }
                        jo.catchIdle = currentThrow.idle;
                    } else {
                        currentThrow.calculateThrow(jugglerHeight, juggler.getRotations(), jo, left);
                    }
                    // Flat club throws in THROWING and all low throws get no spin, because &&
                    // binds tighter than ||.
                    Vector3 torque = state == State.THROWING && doFlats || currentThrow.low ? Vector3.zero : currentThrow.getTorque();
                    jo.height = jugglerHeight;
                    jo.lastThrow = currentThrow;
                    jo.release(currentThrow.getVelocity(left), torque, left == currentThrow.same);
                    emptied = true;
                    // After the last object leaves, currentThrow is kept so that setState can
                    // still use that throw's idle and hold poses.
                    if (!isEmpty()) {
                        currentThrow = null;
                    }
                }
            }
            if (!touchPressed) {
                prepareForNext();
            }
        }
    }

    /// <summary>
    /// Each case calls setTransition, which restarts lerpPosition at 0 and sets the default
    /// handSpeed; any lerpSpeed line after it overrides that default.
    /// </summary>
    public void setState(State state) {
        if (nextThrow && isReady()) {
            currentThrow = nextThrow;
            nextThrow = null;
        }
        this.state = state;
        switch (state) {
            case State.IDLE:
                if(currentThrow && currentThrow.idle) { setTransition(currentThrow.idle); } else { setTransition(idleTransform); }
                setHold(!isEmpty());
                break;
            case State.HOLDING:
                if(currentThrow && currentThrow.hold) { setTransition(currentThrow.hold); } else { setTransition(holdTransform); }
                break;
            case State.THROWING_LOW:
                if (!isEmpty()) {
                    juggler.catchLow(left);
                }
                setTransition(currentThrow);
                lerpSpeed = getLerpSpeed(5f);
                break;
            case State.THROWING:
                if (!isEmpty()) {
                    audioSource.pitch = Time.timeScale;
                    // Volume follows throw speed: a release velocity of 8 gives 0.8. The pitch
                    // follows timeScale, so slow motion lowers it.
                    float volume = currentThrow.getVelocity(left).magnitude / 10f;
                    audioSource.PlayOneShot(juggler.throwSound, volume);
                }
                setTransition(currentThrow);
                lerpSpeed = getLerpSpeed(currentThrow.getSpeed());
                break;
            case State.CATCHING:
                // Uses the landing point and speed that shouldCatch computed just before; the 1.25
                // factor gets the hand there ahead of the object.
                catchDynamic.setPosition(catchingObject.targetPosition, juggler.catchHeight, left);
                setTransition(catchDynamic.getHand());
                lerpSpeed = getLerpSpeed(catchingSpeed * 1.25f);
                break;
            case State.CATCHING_LOW:
                setTransition(holdTransform);
                catchingLow = false;
                break;
            case State.BALANCING_1:
                setTransition(centerThrow);
                break;
            case State.BALANCING_2:
                setTransition(balanceTransform);
                break;
            case State.SPINNING:
                if(spinTransform) { 
                    setTransition(spinTransform);
                }
                setHold(true);
                break;
            default:
                break;
        }
        // Flats change only the end rotation, leaving the position of the throw pose as it is.
        if (state == State.THROWING) {
            doFlats = itemType == JugglerObject.Type.CLUB && flats.isOn;
            if (doFlats) {
                lerpEnd.transform.rotation = flatThrow.getRotation(left);
            }
        }
    }

    /// <summary>
    /// Mirrors the item's rotation offset for the left hand by negating the y and z angles: (10,
    /// 20, 30) becomes (10, -20, -30).
    /// </summary>
    private void setTransition(MirrorTransform next) {
        Vector3 rotation = rotationOffset;
        if (left) {
            rotation = new Vector3(rotation.x, -rotation.y, -rotation.z);
        }
        setTransition(next, Quaternion.Euler(rotation));
    }

    private void setTransition(MirrorTransform next, Quaternion offset) {
        setNextTransform(next.getPosition(left), next.getRotation(left) * offset);
    }

    /// <summary>
    /// Each transition starts from wherever the hand is now, so an interrupted motion carries on
    /// without a jump.
    /// </summary>
    private void setNextTransform(Vector3 position, Quaternion rotation) {
        lerpStart.transform.position = handTransform.position;
        lerpStart.transform.rotation = handTransform.rotation;
        lerpPosition = 0f;
        lerpEnd.transform.position = position;
        lerpEnd.transform.rotation = rotation;
        lerpSpeed = getLerpSpeed(handSpeed);
    }

    /// <summary>
    /// The flag stays set, and Update calls this every frame, until the hand is in IDLE, CATCHING
    /// or HOLDING; entering CATCHING_LOW then clears it.
    /// </summary>
    public void catchLow() {
        catchingLow = true;
        if (state == State.IDLE || state == State.CATCHING || state == State.HOLDING) {
            setState(State.CATCHING_LOW);
        }
        setHold(!isEmpty());
    }

    public void setSpeed(float speed) {
        handSpeed = speed;
    }

    /// <summary>
    /// The speed is clamped to 0.1 to 4 units per second and divided by the path length. For
    /// example, 6 becomes 4, and over a distance of 0.5 that gives 8 per second, so the move takes
    /// 0.125 seconds.
    /// </summary>
    private float getLerpSpeed(float speed) {
        float distance = Vector3.Distance(lerpEnd.transform.position, lerpStart.transform.position);
        return Mathf.Clamp(speed, .1f, 4f) / distance;
    }

    /// <summary>
    /// Drops the held list without releasing or moving the objects.
    /// </summary>
    public void clear() {
        if(balanceClub) {
            balanceClub.enabled = false;
        }
        jugglerObjects.Clear();
        doRelease = false;
        doBalance = false;
        touchPressed = false;
        emptied = false;
        catchAll = false;
        currentThrow = null;
        setState(State.HOLDING);
    }

    public bool hasEmptied() {
        return emptied;
    }

    public bool isThrowing() {
        return state == State.THROWING_LOW ||
               state == State.THROWING ||
               state == State.BALANCING_1 ||
               state == State.BALANCING_2;
    }

    private bool isReady() {
        return state == State.HOLDING && lerpPosition == 1f;
    }

    private bool holds(JugglerObject jo) {
        return jugglerObjects.Contains(jo);
    }

    /// <summary>
    /// Catches only objects marked for this hand that are not already held, and never during a
    /// pirouette. The hand must be empty, or in catchAll mode with a free grip.
    /// </summary>
    public bool willCatch(JugglerObject jo) {
        return jo.shouldCatch(left) && !juggler.inPirouette() && !holds(jo) && ((catchAll && getNbrObjects() < grips.Length) || isEmpty());
    }

    public int getNbrObjects() {
        return jugglerObjects.Count;
    }

    public bool isEmpty() {
        return jugglerObjects.Count == 0;
    }

    /// <summary>
    /// The hand must be at rest, not throwing or already catching, and not in a pirouette. It must
    /// also be empty or in catchAll mode, with fewer objects than grips.
    /// </summary>
    private bool shouldCatch(bool left) {
        if ((catchAll || isEmpty()) && getNbrObjects() != grips.Length && lerpPosition == 1f && !doRelease && !isThrowing() 
            && state != State.CATCHING && state != State.CATCHING_LOW && !juggler.inPirouette()) {
            int lowestIndex = juggler.getMinY(left);
            if(lowestIndex < 0) { return false; }
            catchingObject = juggler.getObject(lowestIndex);
            catchingBody = catchingObject.rb;
            Rigidbody body = catchingObject.rb;
            Transform relative = GameManager.referenceTransform;
            // Predicts where the lowest object for this hand crosses the catch height (the custom
            // throw's endY or the hand's height), measured along the reference right axis. For
            // example, px 0.2, vx -0.5 and t 0.4 give a target of 0. With the first grip at 0.3,
            // the distance is 0.3 and catchingSpeed is 0.75.
            float toHeight = currentThrow is CustomThrow ? ((CustomThrow)currentThrow).endY : handTransform.position.y;
            float t = Util.getTimeToImpact(body.position.y, toHeight, body.velocity.y);
            float vx = Vector3.Dot(body.velocity, relative.right);
            float px = Vector3.Dot(body.position, relative.right);
            catchingObject.targetPosition = t * vx + px;
            float handPosition = Vector3.Dot(grips[0].position, relative.right);
            float distance = Mathf.Abs(handPosition - catchingObject.targetPosition);
            catchingSpeed = distance / t;
            return true;
        } else {
            return false;
        }
    }

    public void catchObject(JugglerObject jo, bool immediate = false) {
        if(catchingLow) {
            catchingLow = false;
        }
        if (catchAll) {
            currentThrow = null;
            touchUp();
            doRelease = false;
        }
        // At normal time scale or in catchAll mode, the object snaps straight into its grip; in
        // slow motion it eases in through its own lerp.
        bool doImmediately = immediate || catchAll || Time.timeScale == 1f;
        setHold(true);
        // The hit sound plays only when the hand already holds something and juggler.inAir() is
        // true.
        if (!isEmpty() && juggler.inAir()) {
            jo.playSound(jo.hitSound, 1f);
        }
        jo.enableCollider(false);
        jugglerObjects.Add(jo);
        jo.transform.parent = left ? jo.leftGrip : jo.rightGrip;
        if (!doImmediately) {
            jo.startLerp();
        }
        setState(State.HOLDING);
        holdObjects(doImmediately);
    }

    public void throwObject(int type) {
        throwObject(getTypeFromInt(type));
    }

    private TrickHandler.ThrowType getTypeFromInt(int type) {
        switch (type) {
            case CROSS:
                return TrickHandler.ThrowType.CROSS;
            case LOW:
                return TrickHandler.ThrowType.LOW;
            default:
                return TrickHandler.ThrowType.SAME_HAND;
        }
    }

    public void touchUp() {
        touchPressed = false;
    }

    /// <summary>
    /// While busy, the request is dropped before the up handling, so touchPressed stays unchanged.
    /// </summary>
    public void throwObject(TrickHandler.ThrowType type, bool up = false) {
        if (catchAll || doRelease || doBalance || isThrowing()) {
            return;
        } else {
            switch (type) {
                case TrickHandler.ThrowType.CLAP:
                    juggler.doClap();
                    break;
                case TrickHandler.ThrowType.SPIN:
                    juggler.pirouette(false);
                    break;
                case TrickHandler.ThrowType.DOUBLE_SPIN:
                    juggler.pirouette(true);
                    break;
                case TrickHandler.ThrowType.BALANCE:
                    juggler.balanceClub(left);
                    break;
                default:
                    touch(type);
                    break;
            }
        }
        if (up) {
            touchUp();
        }
    }

    /// <summary>
    /// Maps the throw type to the queued throw. When the hand is already at rest it throws straight
    /// away; otherwise it heads back to HOLDING, and Update starts the throw on arrival.
    /// </summary>
    private void touch(TrickHandler.ThrowType type) {
        touchPressed = true;
        switch (type) {
            case TrickHandler.ThrowType.SAME_HAND:
                nextThrow = topThrow;
                break;
            case TrickHandler.ThrowType.LOW:
                nextThrow = bottomThrow;
                break;
            case TrickHandler.ThrowType.CROSS:
                nextThrow = centerThrow;
                break;
            default:
                break;
        }
        if (!isThrowing()) {
            doRelease = true;
            low = nextThrow.low;
            if (isReady()) {
                setState(low ? State.THROWING_LOW : State.THROWING);
            } else {
                setState(State.HOLDING);
            }
        }
    }

    /// <summary>
    /// Returns false when there is nothing to balance. Otherwise it behaves like touch: it raises
    /// the hand at once if ready, or returns to HOLDING first.
    /// </summary>
    public bool balance() {
        if (isEmpty()) {
            return false;
        }
        touchPressed = true;
        doBalance = true;
        if (isReady()) {
            setState(State.BALANCING_1);
            lerpSpeed = getLerpSpeed(4f);
        } else {
            setState(State.HOLDING);
        }
        return true;
    }

}
