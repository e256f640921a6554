/*
 * Fades an AudioSource by sampling volumeCurve in fixed steps of the given delay, then stops the
 * sound once time passes the curve's last key. Calling fade again during a fade restarts time and
 * changes the step without starting a second coroutine.
 */
using UnityEngine;
using System.Collections;

public class AudioFade : MonoBehaviour {
    public AudioSource sound;
    public AnimationCurve volumeCurve;
    private float delay;
    private WaitForSeconds waitDelay;
    public bool isFading;
    private float time;

    void Awake() {
        waitDelay = new WaitForSeconds(delay);
        if (!sound) sound = GetComponent<AudioSource>();
    }

    public void fade(float delay) {
        this.delay = delay;
        // Each step of the fade waits the given delay.
        waitDelay = new WaitForSeconds(delay);
        time = 0;
        if (!isFading) StartCoroutine(_fade());
    }

    private IEnumerator _fade() {
        isFading = true;
        // For example, with a delay of 0.1 and a last key at 1, about ten steps run; setting
        // isFading false from outside ends the fade early.
        while (isFading && time < volumeCurve.keys[volumeCurve.length - 1].time) {
            sound.volume = volumeCurve.Evaluate(time);
            time += delay;
            yield return waitDelay;
        }
        isFading = false;
        sound.Stop();
    }
}
