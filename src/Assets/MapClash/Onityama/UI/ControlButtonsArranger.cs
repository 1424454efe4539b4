/*
 * A serializable, non-generic EnumArranger with ControlElements keys and GameObject values.
 */
using Fenmetro;
using UnityEngine;

[System.Serializable]
public class ControlButtonsArranger : EnumArranger<ControlElements, GameObject>
{
}
