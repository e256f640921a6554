/*
 * Shows the value of the nearest parent Slider in this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderText : MonoBehaviour
{

    Slider slider;
    Text value;

    void OnEnable()
    {
        // Both references are looked up again each time the object is enabled.
        value = GetComponent<Text>();
        slider = GetComponentInParent<Slider>();
        onValueChanged();
    }

    public void onValueChanged()
    {
        if (value)
        {
            // Reads slider.value anew on every call, so the label matches the slider at the moment
            // it is called.
            value.text = "" + slider.value;
        }
    }
}
