// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, DOTweenModuleUI, ShortcutExtensionsTMPText): tweens on Unity members.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only a uniform-float DOScale is given here; the real class has many more Transform and
    /// component tweens.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Tweener.Lerp);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.alpha, a => target.alpha = a, endValue, duration, Tweener.Lerp);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration, Tweener.Lerp);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Tweener.Lerp);
        }
    }
}
