/*
 * Sways the object's local rotation between random targets. Each move is eased with SmoothStep
 * over 1/speed seconds before the next target is picked.
 */
using UnityEngine;

public class MovingCamera : MonoBehaviour {

    public float angleX;
    public float angleY;
    public float speed;
    float lerpTime;
    Quaternion nextRotation;
    Quaternion startRotation;
    Transform camTransform;

    Quaternion getNewRotation()
    {
        Vector2 v = Random.insideUnitCircle;
        // The sample lies inside the unit circle, so targets fall within an ellipse bounded by
        // angleX and angleY degrees.
        return Quaternion.Euler(v.x * angleX, v.y * angleY, 0);
    }

    void OnEnable()
    {
        transform.localPosition = Vector3.zero;
        // Starting at 1 makes the first Update pick a target.
        lerpTime = 1f;
        camTransform = transform.GetChild(0);
    }

	void Update ()
    {
        if (lerpTime < 1f)
        {
            lerpTime += speed * Time.deltaTime;
            float lerp = Mathf.SmoothStep(0f, 1f, lerpTime);
            transform.localRotation = Quaternion.Lerp(startRotation, nextRotation, lerp);
        }
        else
        {
            nextRotation = getNewRotation();
            startRotation = transform.localRotation;
            lerpTime = 0f;
        }
    }
}
