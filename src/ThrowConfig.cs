/*
 * Holds a juggler's throw setup: it finds throw and hand transforms by path under the juggler's
 * ikPositions and maps the Top, Center and Bottom slots to DefaultThrow components. initTransforms
 * must run before getThrow or removeThrow, because the slot dictionary is empty until then and
 * indexing it throws KeyNotFoundException. Slots can be given custom throws, and removing a throw
 * or choosing a default puts a built-in throw back and drops any custom parent for that slot.
 * hasDynamicHeight and getMaxHeight read whatever is in the slots now.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowConfig : MonoBehaviour
{
    /// <summary>
    /// Codes for getDefaultThrow: SAME picks throwTop, CROSS picks throwCenter, and LOW or any
    /// other number picks throwBottom.
    /// </summary>
    public const int SAME = 0, CROSS = 1, LOW = 2;
    [HideInInspector]
    public DefaultThrow throwCenter, throwBottom, throwTop;

    [HideInInspector]
    public MirrorTransform hold, idle, catchTransform, flats;

    public string throwTopPath, throwMiddlePath, throwBottomPath, flatsPath, holdPath, idlePath, catchPath;

    public enum Slot { Top, Center, Bottom }
    Dictionary<Slot, DefaultThrow> slotMapping = new Dictionary<Slot, DefaultThrow>();
    /// <summary>
    /// Per-slot parent overrides; setDefaultThrow removes the entry for its slot.
    /// </summary>
    public Dictionary<Slot, Transform> customParent = new Dictionary<Slot, Transform>();

    public void initTransforms(bool reset)
    {
        Transform ikPositions = GameManager.getJuggler().ikPositions;

        initTransform(ikPositions, throwTopPath, ref throwTop);
        initTransform(ikPositions, throwMiddlePath, ref throwCenter);
        initTransform(ikPositions, throwBottomPath, ref throwBottom);

        initTransform(ikPositions, flatsPath, ref flats);
        initTransform(ikPositions, holdPath, ref hold);
        initTransform(ikPositions, idlePath, ref idle);
        initTransform(ikPositions, catchPath, ref catchTransform);

        // Without reset, a slot that already has a throw, including a custom one, keeps it; only
        // missing slots get the defaults.
        if (reset || !slotMapping.ContainsKey(Slot.Top))
        {
            slotMapping[Slot.Top] = throwTop;
        }
        if (reset || !slotMapping.ContainsKey(Slot.Center))
        {
            slotMapping[Slot.Center] = throwCenter;
        }
        if (reset || !slotMapping.ContainsKey(Slot.Bottom))
        {
            slotMapping[Slot.Bottom] = throwBottom;
        }
    }

    private void initTransform<T>(Transform ikPositions, string path, ref T trf)
    {
        Transform item = ikPositions.Find(path);

        // A path that finds nothing leaves the field as it was, so an earlier component is kept.
        if (item)
        {
            trf = item.GetComponent<T>();
        }
    }

    private void removeThrow(DefaultThrow t, Slot slot)
    {
        // Matches by id, so any slot holding a throw with the same id goes back to the SAME
        // default (throwTop).
        if (slotMapping[slot].id == t.id)
        {
            setDefaultThrow(slot, SAME);
        }
    }

    public void removeThrow(DefaultThrow t)
    {
        removeThrow(t, Slot.Top);
        removeThrow(t, Slot.Center);
        removeThrow(t, Slot.Bottom);
    }

    public DefaultThrow getThrow(Slot slot)
    {
        return slotMapping[slot];
    }

    public void setThrow(Slot slot, DefaultThrow t)
    {
        if (t != null)
        {
            // A null throw is ignored and leaves the slot as it was; a real one is positioned
            // before it is stored.
            t.initPosition(true);
            slotMapping[slot] = t;
        }
    }

    private DefaultThrow getDefaultThrow(int defaultThrow)
    {
        switch (defaultThrow)
        {
            case SAME:
                return throwTop;
            case CROSS:
                return throwCenter;
            default:
                return throwBottom;
        }
    }

    public void setDefaultThrow(Slot slot, int defaultThrow)
    {
        setThrow(slot, getDefaultThrow(defaultThrow));
        customParent.Remove(slot);
    }

    public bool hasDynamicHeight()
    {
        foreach (DefaultThrow t in slotMapping.Values)
        {
            CustomThrow custom = t as CustomThrow;
            // Counts as dynamic when a slot holds a built-in throw that is not low, or a custom
            // throw flagged dynamicHeight.
            if ((!custom && !t.low) || (custom && custom.dynamicHeight))
            {
                return true;
            }
        }

        return false;
    }

    public float getMaxHeight(float min)
    {
        float height = min;

        foreach (DefaultThrow t in slotMapping.Values)
        {
            CustomThrow custom = t as CustomThrow;
            if (custom)
            {
                // Only custom throws raise the height, each by its height plus 1.15. With min 2
                // and custom heights 1.5 and 0.5, the result is max(2, 2.65, 1.65) = 2.65.
                height = Mathf.Max(height, custom.height + 1.15f);
            }
        }

        return height;
    }
}
