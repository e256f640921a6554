/*
 * A SelectMulti in which one material group, the one at dressIndex, hides the separate bottom
 * selector and its current target. The check runs only when the selection moves to another group,
 * because stepping inside a group never changes current.
 */
using UnityEngine;


public class SelectDress : SelectMulti
{
    public SelectMulti bottomSelect;
    public int dressIndex;

    public override void next()
    {
        // Read before base.next, since base.next may change which group is current.
        bool hasNext = this.hasNext();
        base.next();

        if (!hasNext)
            updateTarget();
    }

    public override void previous()
    {
        bool hasPrevious = this.hasPrevious();
        base.previous();

        if (!hasPrevious)
            updateTarget();
    }

    private void updateTarget()
    {
        if (current == dressIndex)
        {
            bottomSelect.getCurrentTarget().SetActive(false);
            bottomSelect.gameObject.SetActive(false);
        }
        else
        {
            bottomSelect.getCurrentTarget().SetActive(true);
            bottomSelect.gameObject.SetActive(true);
        }
    }

    public override void setValue(int value)
    {
        base.setValue(value);
        updateTarget();
    }
}
