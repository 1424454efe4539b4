/*
 * Asset type that can be created from the IconLibrary menu, with no fields of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "IconTexLibrary", menuName = "IconLibrary/Textures")]
public class IconTexLibrary : ScriptableObject
{
}
