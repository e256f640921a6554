/*
 * Plays a scripted sequence of throws for one hand. Once enabled, it plays initialEvents once and
 * then loops events until the hand is empty for a throw or 20 looped throws are made. Before each
 * throw it shows the matching hint through PatternSelect. Throw times accumulate in patternTime
 * and are compared with scaled real time in Update. The left-hand instance also sets the juggler's
 * item, object count and height, so the pair shares one setup.
 */
using UnityEngine;

public class Pattern : MonoBehaviour {

    public enum Event
    {
        LOW, SAME_HAND, CROSS, CLAP, BALANCE_RIGHT, BALANCE_LEFT, SPIN, DOUBLE_SPIN
    }

    public int jugglerItem;
    public int numberOfObjects;
    public float height;
    public float startDelay;
    public Event[] initialEvents;
    public float[] initialDelays;
    public Event[] events;
    public float[] delays;

    int currentThrow;
    int nbrThrows;
    PatternSelect patternSelect;
    float startTime;
    float patternTime;
    Juggler juggler;
    JuggleHand hand;
    bool stopped = true;
    bool initial;
    GameManager game;
    bool left;
    static string LEFT = "Left";
    public float speed = 4f;
    public float buttonDelay = 0.4f;

    void Awake()
    {
        game = FindObjectOfType<GameManager>();
        // Compares hash codes of the object name and "Left" to decide which hand this pattern
        // drives.
        left = gameObject.name.GetHashCode() == LEFT.GetHashCode();
    }

    void OnEnable()
    {
        juggler = GameManager.getJuggler();
        hand = left ? juggler.leftHand : juggler.rightHand;
        if (!patternSelect)
            patternSelect = GetComponentInParent<PatternSelect>();

        // At least three objects are always juggled.
        numberOfObjects = Mathf.Max(numberOfObjects, 3);
        if (left)
        {
            juggler.setJugglerObject(game.getItem(jugglerItem), false);
            juggler.setNumberOfObjects(numberOfObjects);
            juggler.play(true);
            juggler.setHeight(height);
            game.setCameraHeight(height);
        }
        currentThrow = 0;
        nbrThrows = 0;
        initial = initialEvents.Length > 0;
        startTime = Time.realtimeSinceStartup;
        // The first throw comes at startDelay plus one second of scaled time; for example, 0.5
        // gives 1.5.
        patternTime = startDelay + 1f;
        stopped = false;
    }

    TrickHandler.ThrowType eventToThrow(Event e)
    {
        if (e.Equals(Event.BALANCE_LEFT))
            return TrickHandler.ThrowType.BALANCE;
        else if (e.Equals(Event.BALANCE_RIGHT))
            return TrickHandler.ThrowType.BALANCE;
        else if (e.Equals(Event.CLAP))
            return TrickHandler.ThrowType.CLAP;
        else if (e.Equals(Event.CROSS))
            return TrickHandler.ThrowType.CROSS;
        else if (e.Equals(Event.DOUBLE_SPIN))
            return TrickHandler.ThrowType.DOUBLE_SPIN;
        else if (e.Equals(Event.SPIN))
            return TrickHandler.ThrowType.SPIN;
        else if (e.Equals(Event.LOW))
            return TrickHandler.ThrowType.LOW;
        else if (e.Equals(Event.SAME_HAND))
            return TrickHandler.ThrowType.SAME_HAND;
        else
            return TrickHandler.ThrowType.UNDEFINED;
    }

    bool isBalance()
    {
        // Reads initialEvents at currentThrow, so after the initial run wraps to 0 it tests the
        // first initial event.
        return eventToThrow(initialEvents[currentThrow]) == TrickHandler.ThrowType.BALANCE;   
    }

    void throwNext()
    {
        hand.setSpeed(speed);
        if (initial)
        {
            // Balance events after the first initial one throw nothing and add no delay; they only
            // advance the index.
            if (currentThrow == 0 || !isBalance())
            {
                patternSelect.show(initialEvents[currentThrow], left, buttonDelay);
                hand.throwObject(eventToThrow(initialEvents[currentThrow]), true);
                patternTime += initialDelays[currentThrow];
            }
            currentThrow++;
            if (currentThrow == initialEvents.Length)
            {
                currentThrow = 0;
                initial = false;
                // When the first initial event is a balance, the pattern stops after the initial
                // run instead of looping.
                if (isBalance())
                {
                    stop();
                    return;
                }
            }
        }
        else if (events.Length > 0)
        {
            // Running out of objects ends the pattern, except for events that need no object in
            // hand.
            if (events[currentThrow] != Event.CLAP && events[currentThrow] != Event.SPIN && events[currentThrow] != Event.DOUBLE_SPIN && hand.isEmpty())
            {
                stop();
                return;
            }
            nbrThrows++;
            // The counter rises before the check, so the 21st looped call ends the pattern after
            // 20 throws.
            if (nbrThrows > 20)
            {
                done();
                return;
            }
            patternSelect.show(events[currentThrow], left, buttonDelay);
            hand.throwObject(eventToThrow(events[currentThrow]), true);
            // Each throw pushes the next one later; with a delay of 0.6, a throw due at 1.5
            // schedules the next at 2.1.
            patternTime += delays[currentThrow];
            currentThrow++;
            if (currentThrow == events.Length)
                currentThrow = 0;
        }
    }

    void stop()
    {
        patternSelect.stopPattern();
        patternSelect.onStopped();
        stopped = true;
    }

    void Update()
    {
        if (stopped)
            return;
        float pt = Time.realtimeSinceStartup - startTime;
        // Total elapsed real time is scaled by the current time scale rather than accumulated per
        // frame, so a change of time scale shifts all remaining throws at once.
        pt *= Time.timeScale;
        if (pt > patternTime)
            throwNext();
    }

    /// <summary>
    /// Success path: sets the final catch, hides its parent object and lets PatternSelect restore
    /// the menu.
    /// </summary>
    void done()
    {
        stopped = true;
        juggler.setFinalCatch();
        transform.parent.gameObject.SetActive(false);
        patternSelect.onStopped();
    }
}
