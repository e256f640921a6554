/*
 * Two-image switch: setting isOn shows one image and hides the other, and Start forces it off.
 */
using UnityEngine;

public class MyToggle : MonoBehaviour {

    bool on;
    public GameObject onImage;
    public GameObject offImage;

    public bool isOn
    {
        get
        {
            return on;
        }

        set
        {
            // Both images must be assigned before isOn is set.
            on = value;
            onImage.SetActive(on);
            offImage.SetActive(!on);
        }
    }

    public void toggle()
    {
        isOn = !on;
    }

    void Start()
    {
        isOn = false;
    }
}
