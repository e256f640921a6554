using UnityEngine;


/// <summary>
/// Shows exactly one GameObject from choices at a time and reports every show or hide through
/// onStateChanged. next and previous wrap around the array, and setValue clamps the index.
/// </summary>
public class SelectObject : CharacterOption
{
    public GameObject[] choices;

    int current;

    void setCurrent(bool enable)
    {
        GameObject go = choices[current];
        // Null entries are allowed: they are neither toggled nor reported.
        if (go == null)
            return;

        go.SetActive(enable);
        onStateChanged(current, enable);
    }

    public override void next()
    {
        setCurrent(false);

        current++;

        if (current == choices.Length)
        {
            current = 0;
        }

        setCurrent(true);
    }

    public override void previous()
    {
        setCurrent(false);

        current--;

        if (current < 0)
        {
            current = choices.Length - 1;
        }

        setCurrent(true);
    }

    public override void setValue(int value)
    {
        setCurrent(false);
        // Out-of-range values are clamped instead of wrapped; with four choices, 9 becomes 3 and
        // -2 becomes 0.
        current = Mathf.Clamp(value, 0, choices.Length - 1);
        setCurrent(true);
    }

    public override int getValue()
    {
        return current;
    }
}
