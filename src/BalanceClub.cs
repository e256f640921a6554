/*
 * Simulates balancing a club as an inverted pendulum driven by device tilt. Each frame the angular
 * velocity is integrated and applied as a rotation about local z. Once the club leans past
 * dropAngle the component disables itself, and OnDisable releases the held object toward the side
 * it was falling.
 */
using UnityEngine;

public class BalanceClub : MonoBehaviour {
    private float angularVelocity;
    private Transform balanceTransform;

    public float factor;
    public float dropAngle = 30;

    void Start () {
        balanceTransform = transform;
    }

    void OnEnable() {
        angularVelocity = 0;
        balanceTransform = transform;
        balanceTransform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Also runs when the GameObject is deactivated, so the child object is released then too.
    /// </summary>
    void OnDisable() {
        JugglerObject jugglerObject = GetComponentInChildren<JugglerObject>();
        if (!jugglerObject) return;
        if (angularVelocity > 0) {
            jugglerObject.release(Vector3.back * 1.25f + 0.75f * Vector3.left, Vector3.left * 3 + Vector3.forward * 2, false);
        } else {
            jugglerObject.release(Vector3.back * 1.25f + 0.75f * Vector3.right, Vector3.left * 3 + Vector3.back * 2, true);
        }

        GameManager.getJuggler().lookAtClub = false;
    }
	
	void Update () {
        updateForce();
	}

    private float getRadians() {
        float radians = 0;
        if (SystemInfo.supportsAccelerometer) {
            // Asin needs an input in -1..1; calibrated readings near the extremes can fall outside
            // it, so they are clamped.
            radians = Mathf.Asin(Mathf.Clamp(Calibration.read(), -1, 1));
        } else {
            if (Input.GetKey(KeyCode.W)) radians = factor * Mathf.PI;
            if (Input.GetKey(KeyCode.I)) radians = -factor * Mathf.PI;
        }
        return -radians;
    }

    private void updateForce() {
        float radians = getRadians();
        // The first term equals -sin(angle) times a quarter of gravity and pushes away from
        // upright; at 10 degrees it is about -0.43, which raises angularVelocity and rotates the
        // club further. The second term is the tilt that counters it.
        float acceleration = Mathf.Sin((getAngle() + 180) * Mathf.Deg2Rad) * Physics.gravity.magnitude * 0.25f + Mathf.Sin(radians) * Physics.gravity.magnitude;
        angularVelocity -= acceleration * Time.deltaTime;
        balanceTransform.Rotate(Vector3.forward * Mathf.Rad2Deg * angularVelocity * Time.deltaTime);
        if (Vector3.Angle(Vector3.up, balanceTransform.up) > dropAngle) {
            enabled = false;
        }
    }

    public float getAngle() {
        // Ranges over 0 to 360, so a small lean the other way reads near 360; the sine in
        // updateForce treats both sides alike.
        return balanceTransform.localEulerAngles.z;
    }

}
