using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Ballistic timing under Physics.gravity, per-frame smoothing and file reading.
/// </summary>
public static class Util {

    static float g {
        get { return -Physics.gravity.y; }
    }

    /// <summary>
    /// Time until a body at height y moving up at vy falls to toY: the later root of
    /// y + vy t - g t^2 / 2 = toY. A body that never gets there returns the time of its apex;
    /// never below 1 ms, since callers divide by it.
    /// </summary>
    public static float getTimeToImpact(float y, float toY, float vy) {
        float d = vy * vy + 2f * g * (y - toY);
        return Mathf.Max((vy + Mathf.Sqrt(Mathf.Max(d, 0f))) / g, .001f);
    }

    /// <summary>
    /// Flight time of a throw from startY up to apex and down to endY: sqrt(2 (apex - startY) / g)
    /// + sqrt(2 (apex - endY) / g).
    /// </summary>
    public static float getAirTime(float startY, float endY, float apex) {
        return Mathf.Sqrt(2f * Mathf.Max(apex - startY, 0f) / g) + Mathf.Sqrt(2f * Mathf.Max(apex - endY, 0f) / g);
    }

    /// <summary>
    /// Moves current toward target by speed * deltaTime of the remaining distance this frame.
    /// </summary>
    public static float lerpTo(float current, float target, float speed) {
        return Mathf.Lerp(current, target, speed * Time.deltaTime);
    }

    /// <summary>
    /// The whole file from its current position, one char per byte (Latin-1), so binary content
    /// survives unchanged. The stream is left open for the caller to close.
    /// </summary>
    public static String ToString(FileStream file) {
        return new StreamReader(file, Encoding.Latin1, false).ReadToEnd();
    }
}
