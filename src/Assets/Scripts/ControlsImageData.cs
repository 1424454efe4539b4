/*
 * An asset listing which control elements a ControlsImage should show.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/ControlsImageData", order = 7)]
public class ControlsImageData : ScriptableObject
{
    public List<ControlElements> controlElements = new List<ControlElements>();
}
