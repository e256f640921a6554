/*
 * Runs the pattern menu and the throw hints. Awake fills the dropdown with a placeholder followed
 * by one entry per child pattern object, so dropdown value v starts pattern v - 1. startPattern
 * switches to the game UI and activates the chosen pattern. Pattern instances then call show for
 * each hint and onStopped or stopPattern when they end. Each hand has at most one visible hint,
 * and a coroutine per hand hides it after the delay and clears the juggler's input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PatternSelect : MonoBehaviour {

    public Dropdown patternDropdown;
    public GameObject restartButton;
    public GameObject gameUI;
    public GameObject menuUI;
    public GameObject leftSame;
    public GameObject leftCross;
    public GameObject leftLow;
    public GameObject rightSame;
    public GameObject rightCross;
    public GameObject rightLow;
    public GameObject hand;
    public GameObject swipeDown;
    public GameObject swipeDownDouble;
    public GameObject swipeLeft;
    GameObject[] patterns;
    List<Dropdown.OptionData> options;
    GameObject currentLeftButton;
    GameObject currentRightButton;
    Coroutine leftStop;
    Coroutine rightStop;
    float buttonDelay;

    void Awake()
    {
        // Options set in the editor are removed so the list matches the children.
        patternDropdown.options.Clear();
        options = new List<Dropdown.OptionData>();
        Dropdown.OptionData o = new Dropdown.OptionData();
        o.text = "Select pattern";
        options.Add(o);
        patterns = new GameObject[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            patterns[i] = transform.GetChild(i).gameObject;
            o = new Dropdown.OptionData();
            o.text = patterns[i].name;
            options.Add(o);
        }
        patternDropdown.AddOptions(options);
        patternDropdown.RefreshShownValue();
    }

    public void init()
    {
        restartButton.SetActive(false);
        gameUI.SetActive(false);
        menuUI.SetActive(true);
        patternDropdown.RefreshShownValue();
        hideButtons();
        // Restart is offered only when a real pattern is selected.
        restartButton.SetActive(patternDropdown.value != 0);
    }

    void hideButtons()
    {
        leftSame.SetActive(false);
        leftCross.SetActive(false);
        leftLow.SetActive(false);
        rightSame.SetActive(false);
        rightCross.SetActive(false);
        rightLow.SetActive(false);
        hand.SetActive(false);
        swipeDown.SetActive(false);
        swipeDownDouble.SetActive(false);
        swipeLeft.SetActive(false);
    }

    /// <summary>
    /// Same-hand, low and cross use per-hand buttons. Spins and balances share one hint for both
    /// hands, and clap falls through to the hand hint.
    /// </summary>
    GameObject getButton(Pattern.Event type, bool left)
    {
        switch (type)
        {
            case Pattern.Event.SAME_HAND:
                return left ? leftSame : rightSame;
            case Pattern.Event.LOW:
                return left ? leftLow : rightLow;
            case Pattern.Event.CROSS:
                return left ? leftCross : rightCross;
            case Pattern.Event.SPIN:
                return swipeDown;
            case Pattern.Event.DOUBLE_SPIN:
                return swipeDownDouble;
            case Pattern.Event.BALANCE_LEFT: case Pattern.Event.BALANCE_RIGHT:
                return swipeLeft;
            default:
                return hand;
        }
    }  

    IEnumerator stopButton(GameObject obj)
    {
        // The single-spin hint is never hidden here; it stays until replaced or until hideButtons
        // runs.
        if (obj != swipeDown)
        {
            yield return new WaitForSeconds(buttonDelay);
            // Clears all pending input, not just that of the hint's hand.
            GameManager.getJuggler().clearInput();
            obj.SetActive(false);
        }
    }

    public void show(Pattern.Event type, bool left, float delay)
    {
        // The delay is shared, so a later call changes it for coroutines still waiting. A newer
        // hint of the same hand cancels the pending hide of the one it replaces.
        buttonDelay = delay;
        if (left)
        {
            if (currentLeftButton != null)
                currentLeftButton.SetActive(false);
            currentLeftButton = getButton(type, left);
            currentLeftButton.SetActive(true);
            if (leftStop != null)
                StopCoroutine(leftStop);
            leftStop = StartCoroutine(stopButton(currentLeftButton));
        }
        else
        {
            if (currentRightButton != null)
                currentRightButton.SetActive(false);
            currentRightButton = getButton(type, left);
            currentRightButton.SetActive(true);
            if (rightStop != null)
                StopCoroutine(rightStop);
            rightStop = StartCoroutine(stopButton(currentRightButton));
        }
    }

    public void startPattern()
    {
        // Quits the juggler and deactivates every pattern before starting, so only the chosen one
        // runs.
        stopPattern();
        restartButton.SetActive(false);
        gameUI.SetActive(true);
        menuUI.SetActive(false);
        int val = patternDropdown.value - 1;
        // With the placeholder selected, the game UI is shown but nothing plays.
        if (val < 0)
            return;
        patterns[val].SetActive(true);
        // Destroys a Canvas found under the dropdown, if there is one.
        Canvas c = patternDropdown.GetComponentInChildren<Canvas>();
        if (c)
            DestroyObject(c.gameObject);
    }

    public void stopPattern()
    {
        // Also reached from Pattern.stop when a hand runs empty.
        GameManager.getJuggler().quit();
        foreach (GameObject p in patterns)
        {
            p.SetActive(false);
        }
    }

    /// <summary>
    /// Called on both the stop and the finish paths of Pattern to return to the menu with restart
    /// shown.
    /// </summary>
    public void onStopped()
    {
        hideButtons();
        restartButton.SetActive(true);
        menuUI.SetActive(true);
        patternDropdown.RefreshShownValue();
        gameUI.SetActive(false);
    }
}
