/*
 * An asset that holds one localization term, chosen through a terms popup in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/LocalizedTerm", order = 4)]
public class LocalizedTerm : ScriptableObject
{
    [I2.Loc.TermsPopup]
    public string term;
}
