using UnityEngine;

/// <summary>
/// Keeps throws up to a height in view: from its placed pose (framing baseHeight) the camera
/// rises by part of the extra height and backs away enough for the rest to fit its field of view.
/// </summary>
public class CameraController : MonoBehaviour {

    public float baseHeight = 1.6f;
    /// <summary>Share of the extra height the camera rises; the rest is won by distance.</summary>
    public float rise = .5f;
    public float speed = 2f;
    Vector3 start;
    Vector3 target;
    bool ready;

    void init() {
        if (!ready) {
            start = target = transform.localPosition;
            ready = true;
        }
    }

    /// <summary>
    /// The top of the view at distance d is d tan(fov / 2) above the camera, so the part of the
    /// extra height that the rise leaves needs (1 - rise) extra / tan(fov / 2) more distance.
    /// </summary>
    public void setHeight(float h) {
        init();
        float extra = Mathf.Max(h - baseHeight, 0f);
        Camera cam = GetComponent<Camera>();
        float fov = cam ? cam.fieldOfView : 60f;
        float back = (1f - rise) * extra / Mathf.Tan(fov * .5f * Mathf.Deg2Rad);
        target = start + Vector3.up * (rise * extra) + transform.localRotation * Vector3.back * back;
    }

    void Update() {
        init();
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, speed * Time.deltaTime);
    }
}
