/*
 * An asset that pairs a GameObject with an integer count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/ElementCountData", order = 13)]
public class ElementCountData : ScriptableObject
{
    public GameObject elementCount;
    public int count;
}
