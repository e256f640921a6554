using UnityEngine;

/// <summary>
/// Moves several CharacterOptions together: every call goes to all children in order, and getValue
/// reports the first child, so it needs at least one child and assumes they are in step.
/// </summary>
public class SelectForAll : CharacterOption
{
    public CharacterOption[] children;

    public override int getValue()
    {
        return children[0].getValue();
    }

    public override void next()
    {
        foreach (var child in children)
        {
            child.next();
        }
    }

    public override void previous()
    {
        foreach (var child in children)
        {
            child.previous();
        }
    }

    public override void setValue(int value)
    {
        foreach (var child in children)
        {
            child.setValue(value);
        }
    }
}
