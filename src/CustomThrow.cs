using UnityEngine;

/// <summary>
/// A throw made in the editor: its pose is the hand of the "Throw" DynamicRotation, it lands at
/// (endX, endY) in the world (mirrored for the left hand) and either follows the practice height
/// (dynamicHeight) or has its own height.
/// </summary>
public class CustomThrow : DefaultThrow {

    public bool dynamicHeight;
    public float height;
    public float endX;
    public float endY;

    /// <summary>
    /// Takes the throw pose and the custom idle and hold poses where they stand now.
    /// </summary>
    public override void initPosition(bool left) {
        init();
        if (idle) {
            idle.init();
        }
        if (hold) {
            hold.init();
        }
    }

    /// <summary>
    /// The editor's preview: from start to end in the world's x-y plane, peaking at apex.
    /// </summary>
    public void calculateThrow(Vector2 start, Vector2 end, float apex, bool left) {
        solve(new Vector3(start.x, start.y, 0f), new Vector3(end.x, end.y, 0f), apex, 0, left);
    }

    protected override Vector3 getTarget(Vector3 start, JugglerObject item, bool left) {
        Vector3 end = new Vector3(endX, endY, start.z);
        return left ? mirror(end, true) : end;
    }
}
