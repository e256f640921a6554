using UnityEngine;

/// <summary>
/// A hand pose on a draggable pivot. The pivot turns about its forward axis as a forearm would from
/// an elbow below its rest place, so the hand's rotation follows where the pivot is put.
/// </summary>
public class DynamicRotation : MonoBehaviour {

    /// <summary>Draggable child; the first child when not set.</summary>
    public Transform pivot;
    /// <summary>The pose; the first MirrorTransform under the pivot when not set.</summary>
    public MirrorTransform hand;
    /// <summary>The elbow, relative to the pivot's rest place, in the pivot parent's frame.</summary>
    public Vector3 elbow = new Vector3(0f, -.3f, 0f);
    /// <summary>Where an item sits in the hand, in the hand's frame.</summary>
    public Vector3 grabOffset;
    Vector3 restPosition;
    Quaternion restRotation;
    bool ready;

    /// <summary>
    /// Takes the rest place the first time the pivot is asked for, before anything moves it.
    /// </summary>
    public Transform getPivot() {
        if (!ready) {
            if (!pivot) {
                pivot = transform.GetChild(0);
            }
            if (!hand) {
                hand = pivot.GetComponentInChildren<MirrorTransform>();
            }
            restPosition = pivot.localPosition;
            restRotation = pivot.localRotation;
            ready = true;
        }
        return pivot;
    }

    public MirrorTransform getHand() {
        getPivot();
        return hand;
    }

    public void init() {
        doUpdate();
    }

    /// <summary>
    /// Turns the pivot by the angle between elbow-to-rest and elbow-to-pivot in the x-y plane, then
    /// stores the hand pose for both sides.
    /// </summary>
    public void doUpdate() {
        getPivot();
        Vector3 a = -elbow;
        Vector3 b = pivot.localPosition - restPosition - elbow;
        float angle = (Mathf.Atan2(a.x, a.y) - Mathf.Atan2(b.x, b.y)) * Mathf.Rad2Deg;
        pivot.localRotation = Quaternion.Euler(0f, 0f, angle) * restRotation;
        hand.init();
    }

    /// <summary>
    /// Puts the hand at targetX along the reference right axis (as JuggleHand measures it: world
    /// position dotted with the axis), mirrored for the left hand, and height above the juggler's
    /// feet.
    /// </summary>
    public void setPosition(float targetX, float height, bool left) {
        getPivot();
        Transform r = GameManager.referenceTransform;
        if (left) {
            targetX = 2f * Vector3.Dot(r.position, r.right) - targetX;
        }
        Transform h = hand.transform;
        pivot.position += r.right * (targetX - Vector3.Dot(h.position, r.right));
        pivot.position += Vector3.up * (GameManager.getJuggler().transform.position.y + height - h.position.y);
        doUpdate();
    }

    public Vector3 getGrabPosition() {
        Transform t = getHand().transform;
        return t.position + t.rotation * grabOffset;
    }
}
