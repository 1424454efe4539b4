/*
 * One hit progression tier: a localization term picked through I2 Localization's popup, the
 * minimum hit count that reaches it, and two multipliers.
 */
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/FashionShowHitProgression", order = 15)]
public class FashionShowHitProgression : ScriptableObject
{
    [TermsPopupAttribute]
    [SerializeField] public string term;
    [SerializeField] public int minHits;
    [SerializeField] public int outsideMultiplier = 1;
    [SerializeField] public int insideMultiplier = 2;
}
