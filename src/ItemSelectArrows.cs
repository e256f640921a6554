/*
 * Lets the player pick one of the child JugglerObjects by sliding a child camera sideways. Awake
 * spaces the items one unit apart along world x. next and previous step through the index window
 * from _min up to but not including _max, wrapping at either end, and each change moves the camera
 * over the chosen item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectArrows : MonoBehaviour {

    public JugglerObject[] objects;
    private Transform cam;
    public int step = 1;
    private int currentIndex;
    private int _min;
    private int _max;

    public int min {
        set {
            if (value >= 0) {
                _min = value;
                if (currentIndex < _min) {
                    setValue(_min);
                }
            }
        }
    }

    public int max {
        set {
            if (value < objects.Length) {
                _max = value;
                if (currentIndex >= _max) {
                    setValue(_max);
                }
            }
        }
    }

    public void resetMinMix() {
        _min = 0;
        _max = objects.Length;
    }

    void Awake() {
        objects = GetComponentsInChildren<JugglerObject>(true);
        for (int i = 0; i < objects.Length; i++) {
            objects[i].transform.Translate(i, 0, 0, Space.World);
        }
        _min = 0;
        _max = objects.Length;
        setValue(0);
        cam = GetComponentInChildren<Camera>(true).transform;
    }

    public void next() {
        currentIndex++;
        if(currentIndex >= _max) {
            currentIndex = _min;
        }
        updatePosition();
    }

    public void previous() {
        currentIndex--;
        if(currentIndex < _min) {
            currentIndex = _max - 1;
        }
        updatePosition();
    }

    public void setValue(int value) {
        // _max is exclusive, so with a window of 0 to 5 a value of 9 clamps to 4 and a value of -2
        // clamps to 0.
        currentIndex = Mathf.Clamp(value, _min, _max - 1);
        updatePosition();
    }

    void updatePosition() {
        if(!cam) { return; }
        // Moves the camera along its own x axis by the gap to currentIndex * step; with index 3,
        // step 2 and the camera at x 1, it moves 5 and lands on 6.
        cam.Translate(currentIndex * step - cam.position.x, 0, 0);
    }

    public int getValue() {
        return currentIndex;
    }

    public JugglerObject getItem(int index) {
        return objects[index];
    }

    public JugglerObject getSelectedItem() {
        return objects[currentIndex % _max];
    }
}
