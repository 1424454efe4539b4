// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings, sequence building and tween control.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// These setters write the field even when the tween is inactive, and a null tween throws
        /// here; DOTween's versions return a null or inactive tween unchanged.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onRewind = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.lastInsertPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active)
            {
                return;
            }
            if (complete && !t.isComplete)
            {
                t.Goto(t.duration);
            }
            t.Despawn();
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!t.active)
            {
                return;
            }
            t.isPlaying = false;
            if (includeDelay)
            {
                t.elapsedDelay = 0f;
            }
            if (t.position > 0f || !t.startupDone)
            {
                t.Goto(0f);
                if (t.onRewind != null)
                {
                    t.onRewind();
                }
            }
        }

        public static bool IsComplete(this Tween t)
        {
            return t.active && t.isComplete;
        }
    }
}
