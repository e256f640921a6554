using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// An integer picker between min and max (0 and 10 by default) that writes its value into the first
/// child Text. next and previous wrap around, and setValue clamps.
/// </summary>
public class SelectValue : MonoBehaviour
{
    private int value;
    public int min, max = 10;

    private Text text;

    void Awake()
    {
        text = GetComponentInChildren<Text>();
    }

    void OnEnable()
    {
        updateValue();
    }

    public void next()
    {
        value++;

        // Wraps to min, so with the defaults next from 10 gives 0.
        if (value > max)
        {
            value = min;
        }

        updateValue();
    }

    public void previous()
    {
        value--;

        if (value < min)
        {
            value = max;
        }

        updateValue();
    }

    public void setValue(int value)
    {
        // Clamped, unlike the wrapping of next and previous: 15 becomes 10 with the defaults.
        this.value = Mathf.Clamp(value, min, max);
        updateValue();
    }

    public int getValue()
    {
        return value;
    }

    private void updateValue()
    {
        // The label is optional; the value is still kept when no child Text exists.
        if (text)
        {
            text.text = "" + value;
        }
    }
}
