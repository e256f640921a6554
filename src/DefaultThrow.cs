using UnityEngine;

/// <summary>
/// A throw pose of the right hand (mirrored for the left) and the ballistic release it gives an
/// item: up to an apex height and down where the catching hand will be.
/// </summary>
public class DefaultThrow : MirrorTransform {

    public int id;
    public bool same;
    public bool low;
    public MirrorTransform idle;
    public MirrorTransform hold;
    /// <summary>Hand speed into this pose, in metres per second.</summary>
    public float speed = 3f;
    /// <summary>
    /// Rise of a low pass above its higher end. 0.3 m gives a flight of about 0.5 s: the catching hand
    /// must be empty when the item first reaches its grip (grip and item triggers overlap 0.14 m out,
    /// and an item refused there gets no second chance), so in a shower the feed has to stay up
    /// until the other hand has thrown the ball it holds. A 0.1 m pass reached the grip 0.18 s
    /// after release, nearly at its apex: only a feed thrown 0.03 s or so before the other hand's
    /// throw was caught.
    /// </summary>
    public float lowHeight = .3f;
    // Kept as for the right hand; getVelocity mirrors it for the left.
    Vector3 velocity;
    Vector3 torque;

    public float getSpeed() {
        return speed;
    }

    public virtual void initPosition(bool left) {
        init();
    }

    public Vector3 getVelocity(bool left) {
        return left ? mirror(velocity, false) : velocity;
    }

    /// <summary>
    /// Angular velocity in the item's own frame (AddRelativeTorque, VelocityChange), about its local
    /// x: the one local axis that the mirrored pose (x kept, y and z Euler angles negated) turns
    /// into the mirror image of the spin, so one torque serves both hands.
    /// </summary>
    public Vector3 getTorque() {
        return torque;
    }

    /// <summary>
    /// Release velocity from the item's position: the rise above the item is scaled by its
    /// heightMultiplier; a club turns rotations times on the way.
    /// </summary>
    public virtual void calculateThrow(float apexHeight, int rotations, JugglerObject item, bool left) {
        Vector3 start = item.transform.position;
        float apex = start.y + (apexHeight - start.y) * item.heightMultiplier;
        solve(start, getTarget(start, item, left), apex, rotations, left);
    }

    /// <summary>
    /// Where the item comes down: for same, where it left; a cross throw at the mirrored place;
    /// a low pass in the other hand's hold pose, which that hand takes on a low throw.
    /// </summary>
    protected virtual Vector3 getTarget(Vector3 start, JugglerObject item, bool left) {
        if (same) {
            return start;
        }
        Vector3 end = mirror(start, true);
        MirrorTransform h = item.config ? item.config.hold : null;
        if (low && h) {
            end += h.getPosition(!left) - getPosition(!left);
        }
        return end;
    }

    /// <summary>
    /// Straight-line ballistics, g = -Physics.gravity.y: vy = sqrt(2 g (apex - y0)) reaches the
    /// apex after vy / g, the fall to y1 takes sqrt(2 (apex - y1) / g); the horizontal velocity
    /// covers the distance in that whole time T, and the spin is 2 pi rotations / T.
    /// </summary>
    protected void solve(Vector3 start, Vector3 end, float apex, int rotations, bool left) {
        float top = Mathf.Max(start.y, end.y);
        apex = low ? top + lowHeight : Mathf.Max(apex, top + .05f);
        float g = -Physics.gravity.y;
        float time = Util.getAirTime(start.y, end.y, apex);
        Vector3 v = (end - start) / time;
        v.y = Mathf.Sqrt(2f * g * (apex - start.y));
        velocity = left ? mirror(v, false) : v;
        torque = Vector3.right * (2f * Mathf.PI * rotations / time);
    }

    /// <summary>
    /// Reflection across the reference transform's right axis, of a point or of a direction.
    /// </summary>
    protected static Vector3 mirror(Vector3 v, bool point) {
        Transform r = GameManager.referenceTransform;
        float d = Vector3.Dot(point ? v - r.position : v, r.right);
        return v - 2f * d * r.right;
    }
}
