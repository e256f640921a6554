/*
 * Stores a transform's current pose and its mirror image across the plane through the reference
 * position whose normal is the reference right axis. init must run before the getters.
 */
using UnityEngine;

public class MirrorTransform : MonoBehaviour {

    public Vector3 rightPosition;
    public Vector3 leftPosition;
    Quaternion rightRotation;
    Quaternion leftRotation;
    Transform trf;
	
    public void init()
    {
        Transform refTrf = GameManager.referenceTransform;
        Vector3 refPos = refTrf.position;
        if (!trf)
            trf = transform;
        rightPosition = trf.position;
        Vector3 rightVector = rightPosition - refPos;
        float dotProd = Vector3.Dot(rightVector, refTrf.right);
        // Reflection p - 2dr: a point 0.3 to the right of the reference maps to 0.3 to the left,
        // with other axes unchanged.
        leftPosition = rightPosition - 2f * dotProd * refTrf.right;

        rightRotation = trf.rotation;
        Quaternion invRefRotation = Quaternion.Inverse(refTrf.rotation);
        Quaternion relativeRotation = invRefRotation * trf.rotation;
        Vector3 euler = relativeRotation.eulerAngles;
        // Negating the y and z Euler angles in the reference frame mirrors the rotation for the
        // other side.
        leftRotation = refTrf.rotation * Quaternion.Euler(euler.x, -euler.y, -euler.z);
    }
	
    public Vector3 getPosition(bool left)
    {
        return left ? leftPosition : rightPosition;
    }

    public Quaternion getRotation(bool left)
    {
        return left ? leftRotation : rightRotation;
    }
}
