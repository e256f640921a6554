/*
 * Returns a rigidbody to its starting local pose, kinematic and at rest, on both enable and
 * disable, so each balancing round starts from the same state.
 */
using UnityEngine;

public class BalancingObject : MonoBehaviour {
    [HideInInspector]
    public Vector3 startPos;
    private Rigidbody rb;

    void Awake() {
        rb = GetComponent<Rigidbody>();
        // Captured once in Awake, so later moves of the object in its parent do not change the
        // reset pose.
        startPos = transform.localPosition;
    }

	void OnEnable () {
        resetPosition();
    }

    public void resetPosition() {
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
        transform.localPosition = startPos;
        transform.localRotation = Quaternion.identity;
    }

    void OnDisable() {
        resetPosition();
    }
}
