/*
 * Swaps one material slot on a target Renderer by index. With includeEmpty there is one extra
 * index past the last material, and it hides the target instead. For example, three materials with
 * includeEmpty give indices 0 to 2 for the materials and 3 for hidden, while without it they give
 * 0 to 2 only. next and previous wrap over this range, and SelectMulti relies on hasNext,
 * hasPrevious and lastIndex to chain several of these together.
 */
using UnityEngine;

public class SelectMaterial : CharacterOption
{
    public int current = 0;
    public Material[] choices;
    public bool includeEmpty = false;
    /// <summary>
    /// Index into the Renderer's materials array of the slot that is replaced.
    /// </summary>
    public int selectedMaterial = 0;
    public GameObject target;
    Renderer mesh;

    public int lastIndex;
    int maxSize;

    void Awake()
    {
        maxSize = choices.Length + (includeEmpty ? 1 : 0);
        // Set here so hasNext and hasPrevious work before the first update; updateMaterial later
        // recomputes the same value.
        lastIndex = maxSize - 1;
    }

    public int getMaxSize()
    {
        return choices.Length + (includeEmpty ? 1 : 0);
    }

    void setMaterial()
    {
        mesh = target.GetComponent<Renderer>();
        if (!mesh)
        {
            Debug.Log("no target");
        }

        // The array is edited and then assigned back as a whole, which is how Renderer.materials
        // applies a change.
        Material[] newMats = mesh.materials;
        newMats[selectedMaterial] = choices[current];
        mesh.materials = newMats;
    }

    public bool hasNext()
    {
        return current < lastIndex;
    }

    public bool hasPrevious()
    {
        return current > 0;
    }

    public bool shouldBeVisible()
    {
        // False only while the extra empty index is selected.
        return !includeEmpty || current != lastIndex;
    }

    void updateMaterial()
    {
        lastIndex = choices.Length - (includeEmpty ? 0 : 1);
        if (includeEmpty && current == lastIndex)
        {
            target.SetActive(false);
        }
        else
        {
            // Without includeEmpty the target is never hidden by this class, so it is not touched
            // here.
            if (includeEmpty)
                target.SetActive(true);

            setMaterial();
        }
    }

    public override void next()
    {
        current++;
        if (current > lastIndex)
        {
            current = 0;
        }
        updateMaterial();
    }

    public override void previous()
    {
        current--;
        if (current < 0)
        {
            current = lastIndex;
        }
        updateMaterial();
    }

    public override void setValue(int value)
    {
        current = value;
        updateMaterial();
    }

    public override int getValue()
    {
        return current;
    }
}
