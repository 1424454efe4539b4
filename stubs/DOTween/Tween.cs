// Stand-in for DOTween's Tween, Tweener and Sequence: a timeline moved each frame by the DOTween runner, applying eased values and calling back.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    /// <summary>
    /// This stub has no loops or per-tween timeScale, both of which the real Tween supports.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal float position;
        internal Ease easeType;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal float easePeriod;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool autoKill = true;
        internal Sequence sequenceParent;
        internal float sequencedPosition;
        internal TweenCallback onComplete;
        /// <summary>
        /// This callback is stored but never invoked in this stub; the real Tween calls onRewind
        /// when the tween is rewound.
        /// </summary>
        internal TweenCallback onRewind;

        internal Tween(Ease ease, float duration)
        {
            easeType = ease;
            this.duration = Mathf.Max(0f, duration);
            DOTween.Add(this);
        }

        internal virtual bool targetLost => false;

        internal abstract void Startup();

        internal abstract void Apply(float from, float to);

        internal float EasedFraction(float at)
        {
            return duration > 0f ? EaseManager.Evaluate(easeType, at, duration, easeOvershootOrAmplitude, easePeriod) : 1f;
        }

        internal void Update(float deltaTime)
        {
            if (!isPlaying)
            {
                return;
            }
            if (targetLost)
            {
                Despawn();
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(position + deltaTime);
            if (isComplete)
            {
                isPlaying = false;
                if (autoKill)
                {
                    Despawn();
                }
            }
        }

        internal void Goto(float to)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            float from = position;
            position = Mathf.Clamp(to, 0f, duration);
            bool wasComplete = isComplete;
            isComplete = position >= duration;
            Apply(from, position);
            if (isComplete && !wasComplete && onComplete != null)
            {
                onComplete();
            }
        }

        internal virtual void Despawn()
        {
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object _target;
        readonly Action _startup;
        readonly Action<float> _apply;

        Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply) : base(Ease.OutQuad, duration)
        {
            _target = target;
            _startup = startup;
            _apply = apply;
        }

        internal static Tweener Create<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = getter(), t => setter(lerp(start, endValue, t)));
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        internal override bool targetLost => !ReferenceEquals(_target, null) && _target == null;

        internal override void Startup()
        {
            if (!targetLost)
            {
                _startup();
            }
        }

        internal override void Apply(float from, float to)
        {
            if (!targetLost)
            {
                _apply(EasedFraction(to));
            }
        }
    }

    /// <summary>
    /// Insert is internal here; the real Sequence is filled through the public Append, Join and
    /// Insert extension methods.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> _children = new List<Tween>();
        internal float lastInsertPosition;

        internal Sequence() : base(Ease.Linear, 0f)
        {
        }

        internal void Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            atPosition += t.delay;
            t.delay = t.elapsedDelay = 0f;
            t.autoKill = false;
            t.sequenceParent = this;
            t.sequencedPosition = atPosition;
            lastInsertPosition = atPosition;
            _children.Add(t);
            duration = Mathf.Max(duration, atPosition + t.duration);
        }

        internal override void Startup()
        {
        }

        internal override void Despawn()
        {
            base.Despawn();
            foreach (Tween t in _children)
            {
                t.active = false;
            }
        }

        internal override void Apply(float from, float to)
        {
            float fromPos = duration > 0f ? EasedFraction(from) * duration : from;
            float toPos = duration > 0f ? EasedFraction(to) * duration : to;
            if (toPos >= fromPos)
            {
                foreach (Tween t in _children)
                {
                    if (t.active && !t.isComplete && t.sequencedPosition <= toPos)
                    {
                        t.Goto(toPos - t.sequencedPosition);
                    }
                }
            }
            else
            {
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    Tween t = _children[i];
                    if (t.active && t.startupDone && toPos < t.sequencedPosition + t.position)
                    {
                        t.Goto(toPos - t.sequencedPosition);
                    }
                }
            }
        }
    }
}
