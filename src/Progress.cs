/*
 * Shows a completion state by driving the Toggle found among the children; it always starts
 * unchecked.
 */
using UnityEngine.UI;
using UnityEngine;

public class Progress : MonoBehaviour
{
    public Toggle toggle;

    void Awake()
    {
        // Replaces any Toggle assigned in the inspector with the first one found in the children.
        toggle = GetComponentInChildren<Toggle>();
        setCompleted(false);
    }

    public void setCompleted(bool completed)
    {
        toggle.isOn = completed;
    }
}
