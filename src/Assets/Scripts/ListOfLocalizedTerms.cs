/*
 * An asset that groups several LocalizedTerm assets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/ListOfLocalizedTerms", order = 5)]
public class ListOfLocalizedTerms : ScriptableObject
{
    public LocalizedTerm[] localizedTerms;
}
