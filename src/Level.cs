/*
 * Inspector data for one level: its object limit, maximum height and description.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
    public int maxNumberOfObjects;
    public float maxHeight;
    [TextArea(3, 10)]
    public string description;
}
