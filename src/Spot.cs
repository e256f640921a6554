using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one trick label or number at a time and hides it once timeToLive seconds have passed.
/// Awake collects every TrickText in the scene keyed by its type, so show(type) only needs the
/// enum. Showing a new label hides the previous one and restarts the timer.
/// </summary>
public class Spot : MonoBehaviour
{
    float time;

    TrickText[] trickTexts;
    Dictionary<TrickHandler.TrickType, TrickText> tricks = new Dictionary<TrickHandler.TrickType, TrickText>();
    TrickText currentTrick;

    public float timeToLive;

    public TrickText number;
    TextMesh numberText;

    void Awake()
    {
        // Scene-wide search: two TrickTexts with the same type make Dictionary.Add throw here.
        trickTexts = FindObjectsOfType<TrickText>();

        foreach (TrickText trickText in trickTexts)
        {
            tricks.Add(trickText.type, trickText);
        }

        numberText = number.GetComponentInChildren<TextMesh>();
    }

    public void showNumber(int n)
    {
        numberText.text = n + "";
        show(number);
    }

    public void show(TrickHandler.TrickType type)
    {
        if (!tricks.ContainsKey(type))
        {
            // Types with no TrickText in the scene are ignored.
            return;
        }

        show(tricks[type]);
    }

    void show(TrickText text)
    {
        if (currentTrick != null)
        {
            currentTrick.show(false);
        }

        currentTrick = text;
        currentTrick.show(true);
        // The timer restarts with every show, so a repeated trick stays visible for a full
        // timeToLive.
        time = 0;
    }

    public void clear()
    {
        // Hides the label but keeps it as currentTrick; Update skips it while it is not enabled.
        if (currentTrick)
            currentTrick.show(false);
    }

    void Update()
    {
        if (currentTrick && currentTrick.isEnabled())
        {
            time += Time.deltaTime;

            if (time > timeToLive)
            {
                currentTrick.show(false);
            }
        }
    }
}
