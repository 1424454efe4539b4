// Stand-in for Unity's ColorUtility: a colour written as the HTML hex string of its bytes.
using System;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return Channel(color.r) + Channel(color.g) + Channel(color.b);
        }

        static string Channel(float value)
        {
            return ((int)Math.Round(Mathf.Clamp01(value) * 255f)).ToString("X2");
        }
    }
}
