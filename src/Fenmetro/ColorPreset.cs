/*
 * Asset holding a single color, created from the editor's Create menu.
 */
using UnityEngine;

namespace Fenmetro
{
    [CreateAssetMenu(menuName = "Fenmetro/ColorPreset")]
    public class ColorPreset : ScriptableObject
    {
        public Color _color;
    }
}
