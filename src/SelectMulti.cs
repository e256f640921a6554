using UnityEngine;

/// <summary>
/// Joins several SelectMaterial groups into one flat index: a group's index range follows after the
/// full sizes of all groups before it, and only the current group's target is shown. For example,
/// with groups of sizes 3 and 4, value 5 means group 1, index 2. next and previous step inside the
/// current group and, at its edge, hide that target and move to the neighbouring group, wrapping at
/// both ends. debugValue mirrors getValue after each change.
/// </summary>
public class SelectMulti : CharacterOption
{
    public SelectMaterial[] materials;
    public int current;

    public int debugValue;

    public override void next()
    {
        if (materials[current].hasNext())
        {
            materials[current].next();
        }
        else
        {
            // The group being left has its target hidden before current changes, because
            // getCurrentTarget reads current.
            getCurrentTarget().SetActive(false);
            current++;

            if (current == materials.Length)
            {
                current = 0;
            }

            // Entering a group going forward starts at its first index.
            materials[current].setValue(0);

            if (materials[current].shouldBeVisible())
            {
                getCurrentTarget().SetActive(true);
            }
        }

        debugValue = getValue();
    }

    public override void previous()
    {
        if (materials[current].hasPrevious())
        {
            materials[current].previous();
        }
        else
        {
            getCurrentTarget().SetActive(false);
            current--;

            if (current < 0)
            {
                current = materials.Length - 1;
            }

            if (materials[current].shouldBeVisible())
            {
                getCurrentTarget().SetActive(true);
            }

            // Entering a group going backward starts at its last index, the empty one where there
            // is one.
            materials[current].setValue(materials[current].lastIndex);
        }

        debugValue = getValue();
    }

    public override void setValue(int value)
    {
        // The old target is hidden first; if value is beyond the total size no group matches, so
        // current stays the same and that target stays hidden.
        getCurrentTarget().SetActive(false);
        int countFrom0 = 0;

        for (int i = 0; i < materials.Length; i++)
        {
            SelectMaterial material = materials[i];
            // getMaxSize counts the empty index too, matching the sizes that getValue adds up.
            for (int j = 0; j < material.getMaxSize(); j++)
            {
                if (countFrom0 == value)
                {
                    current = i;
                    if (material.shouldBeVisible())
                    {
                        getCurrentTarget().SetActive(true);
                    }
                    material.setValue(j);
                    debugValue = getValue();
                    return;
                }
                else
                {
                    countFrom0++;
                }
            }
        }

        debugValue = getValue();
    }

    public override int getValue()
    {
        int count = 0;
        for (int i = 0; i < current; i++)
        {
            count += materials[i].getMaxSize();
        }
        // Adds the index within the current group to the sizes of all groups before it.
        count += materials[current].current;

        return count;
    }

    public GameObject getCurrentTarget()
    {
        return materials[current].target;
    }

    public bool hasNext()
    {
        return materials[current].hasNext();
    }

    public bool hasPrevious()
    {
        return materials[current].hasPrevious();
    }
}
