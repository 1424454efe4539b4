/*
 * Asset for one mural decoration: the layer it fills, an identifier matched by MagicMuralManager's
 * lookup, its locked state and its sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MagicMuralDecoration", menuName = "MLP/Unlockables/MagicMuralDecoration")]
public class MagicMuralDecoration : ScriptableObject
{
    public enum MuralLayer
    {
        BACKGROUND,
        FRAME,
        PONY
    }

    public MuralLayer layer;
    public string identifier;
    public bool unlocked;
    public Sprite sprite;
}
