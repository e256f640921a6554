/*
 * Drives one audience member: it fires Animator triggers and plays a fading applause sound after a
 * delay. Trigger names are hashed once in Awake, and the delayed actions are scheduled with Invoke
 * using the method names held in the string constants. Every scheduling call first cancels pending
 * invokes, so only the most recent request runs. A missing Animator still lets the sound play.
 */
using UnityEngine;

public class Spectator : MonoBehaviour
{
    Animator animator;
    int animationIndex;

    /// <summary>
    /// Invoke looks methods up by name, so these strings must match the method names exactly.
    /// </summary>
    const string startAnimationId = "startAnimation";
    const string applaudId = "_applaud";
    const string celebrateId = "_celebrate";

    int START;

    /// <summary>
    /// Hashes for the triggers Applause0 and Applause1; the animation argument of applaud has to be
    /// 0 or 1.
    /// </summary>
    int[] applause = new int[2];
    /// <summary>
    /// Hashes for Celebration0 to Celebration2; the animation argument of celebrate has to be from
    /// 0 to 2.
    /// </summary>
    int[] celebration = new int[3];

    AudioFade audioFader;
    AudioSource sound;

    void Awake()
    {
        animator = GetComponent<Animator>();
        sound = GetComponent<AudioSource>();
        audioFader = GetComponent<AudioFade>();

        START = Animator.StringToHash("Start");

        for (int i = 0; i < applause.Length; i++)
        {
            applause[i] = Animator.StringToHash("Applause" + i);
        }

        for (int i = 0; i < celebration.Length; i++)
        {
            celebration[i] = Animator.StringToHash("Celebration" + i);
        }
    }

    private void startAnimation()
    {
        if (!animator) return;

        animator.SetTrigger(START);
    }

    public void init()
    {
        sound.Stop();
        CancelInvoke();
        // The random factor spreads out each spectator's start, up to 3 times the value returned
        // by getRandomFloat.
        Invoke(startAnimationId, GameManager.getRandomFloat() * 3.0f);
    }

    void OnDisable()
    {
        sound.Stop();
        CancelInvoke();
    }

    public void applaud(float delay, int animation)
    {
        CancelInvoke();
        // Stored for the delayed call, which reads it only when it runs.
        animationIndex = animation;
        Invoke(applaudId, delay);
    }

    public void applaudAudio()
    {
        sound.Play();
        // The value from getRandomFloat is divided by 20 before it is passed to AudioFade.fade, so
        // each spectator gets a slightly different setting.
        audioFader.fade(GameManager.getRandomFloat() / 20.0f);
    }

    void _applaud()
    {
        applaudAudio();
        if (!animator) return;

        animator.SetTrigger(applause[animationIndex]);
    }

    public void celebrate(float delay, int animation)
    {
        CancelInvoke();
        animationIndex = animation;
        Invoke(celebrateId, delay);
    }

    void _celebrate()
    {
        applaudAudio();
        if (!animator) return;

        animator.SetTrigger(celebration[animationIndex]);
    }
}
