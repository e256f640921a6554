/*
 * Moves this object under the assigned parent when it wakes.
 */
using UnityEngine;

public class SetParent : MonoBehaviour
{
    public Transform parent;

    void Awake()
    {
        // With worldPositionStays false, the local position, rotation and scale stay as they are
        // and are now measured from the new parent.
        transform.SetParent(parent, false);
    }
}
