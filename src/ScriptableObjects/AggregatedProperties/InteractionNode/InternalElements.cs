/*
 * Asset holding character names that are passed into camera message started and ended events.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "InternalElements", menuName = "ScriptableObjects/InternalElements",order = 41)]
public class InternalElements : ScriptableObject
{
    public List<string> elements = new List<string>();
}
