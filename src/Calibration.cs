/*
 * Keeps a static ring buffer of the last ten x-axis accelerometer readings and a stored offset
 * subtracted from readings. Update and readAverage both add samples to the same buffer. store
 * saves the current average as the zero point.
 */
using UnityEngine;

public class Calibration : MonoBehaviour {
    public Transform sphere;
    public static float value = 0;
    static float[] buffer = new float[10];
    static int index = 0;

    public static float read() {
        return Input.acceleration.x - value;
    }

    public static float readAverage() {
        readInput();
        return getAverage() - value;
    }

    void Update() {
        readInput();
        // Translates by the difference, so the sphere's local x ends at 1.5 times the calibrated
        // average.
        sphere.Translate((getAverage() - value) * 1.5f - sphere.localPosition.x, 0, 0);
    }

    private static void readInput() {
        buffer[index % 10] = Input.acceleration.x;
        ++index;
    }

    private static float getAverage() {
        float sum = 0;
        for (int i = 0; i < 10; ++i) {
            sum += buffer[i];
        }
        // Always divides by ten, so before ten samples the unfilled zero slots pull the average
        // toward zero.
        return sum / 10;
    }

    public void store() {
        value = getAverage();
    }

    public static float getValue() {
        return value;
    }

    public static void setValue(float v) {
        value = v;
    }

}
