/*
 * Treats the choices as the bits of one integer, so each value from 0 to 2^n - 1 turns on a
 * different combination of objects. For example, with three choices there are eight values, and
 * value 5 (binary 101) shows choices 0 and 2. next and previous wrap at both ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectBinary : CharacterOption
{
    public GameObject[] choices;

    int value;
    int maxValue = 16;

    void Awake()
    {
        // Replaces the default of 16 with 2 to the power of the number of choices, so the value
        // range always matches the array.
        maxValue = (int)System.Math.Pow(2, choices.Length);
    }

    public override int getValue()
    {
        return value;
    }

    public override void next()
    {
        value++;

        if (value == maxValue)
            value = 0;

        updateObjects();
    }

    public override void previous()
    {
        value--;

        if (value < 0)
            value = maxValue - 1;

        updateObjects();
    }
    

    void updateObjects()
    {
        for (int i = 0; i < choices.Length; i++)
        {
            int bit = 1 << i;
            // Bit i of value decides whether choice i is active; bits above choices.Length are
            // ignored.
            choices[i].SetActive((value & bit) == bit);
        }
    }

    /// <summary>
    /// Not range-checked; only the low bits reach the objects, while getValue returns the number as
    /// given.
    /// </summary>
    public override void setValue(int value)
    {
        this.value = value;
        updateObjects();
    }
}
