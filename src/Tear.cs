using UnityEngine;

/// <summary>
/// Spawns a tear effect as a child of this object and removes it on request.
/// </summary>
public class Tear : MonoBehaviour
{
    public GameObject tearEffect;
    GameObject tear;

    public void cry()
    {
        // Only the latest instance is remembered, so clear removes just the most recent one.
        tear = Instantiate(tearEffect, this.transform);
        tear.transform.localPosition = Vector3.zero;
        tear.transform.localRotation = Quaternion.identity;
    }

    public void clear()
    {
        if (!tear)
            return;

        // Destroyed at once, not at the end of the frame, and the reference is cleared so a second
        // clear does nothing.
        DestroyImmediate(tear);
        tear = null;
    }
}
