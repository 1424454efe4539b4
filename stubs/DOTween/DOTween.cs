// Stand-in for DOTween's DOTween class and its runner: tweens are created here and moved by a hidden MonoBehaviour every frame.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only Sequence() is public here; the real DOTween class also offers To, Kill, Init and many
    /// other static members.
    /// </summary>
    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _runner;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenComponent>();
            }
            _tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            _tweens.Remove(t);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.active)
                {
                    t.Update(deltaTime);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Tween t in _tweens)
            {
                t.active = false;
            }
            _tweens.Clear();
        }
    }
}

namespace DG.Tweening.Core
{
    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            DOTween.Clear();
        }
    }
}
