/*
 * Fades a CanvasGroup by running the required FloatInterpolator toward 0 or 1 and, each frame
 * while it runs, mapping its value through curve to the group's alpha. FadeIn and FadeOut record
 * the direction in state and start the interpolation. When the interpolator reports completion,
 * the alpha is refreshed once more. A frame later, onFadeIn or onFadeOut fires, followed by
 * onFadeFinishedEvent. Show, SetAlpha and ForceVisible write alpha directly instead of animating
 * it.
 */
using System.Collections;
using UnityEngine;

namespace Fenmetro
{
    [@RequireComponent(typeof(CanvasGroup))]
    [@RequireComponent(typeof(FloatInterpolator))]
    public class FadeUI : MonoBehaviour
    {
        public delegate void OnFadeFinishedDelegate(FadeUI fadeUI);

        private CompGetter<CanvasGroup> _canvasGroup = new CompGetter<CanvasGroup>();

        private CompGetter<FloatInterpolator> _floatInterpolator = new CompGetter<FloatInterpolator>();

        /// <summary>
        /// Evaluated at the interpolator value on every frame of a fade to give the alpha.
        /// </summary>
        public AnimationCurve curve = HAnimationCurve.linear_00_11;

        /// <summary>
        /// Copied into the interpolator only in Awake, so changing it afterwards does not change
        /// the fade duration.
        /// </summary>
        public float fadeTime = 0.5f;

        [HideInInspector]
        public State state;

        /// <summary>
        /// The empty initial handlers let Invoke be called without null checks.
        /// </summary>
        public event OnFadeFinishedDelegate onFadeFinishedEvent = (FadeUI a) => 
        { };
        public event OnFadeFinishedDelegate onFadeIn = (FadeUI a) => 
        { };
        public event OnFadeFinishedDelegate onFadeOut = (FadeUI a) => 
        { };

        private CanvasGroup canvasGroup => _canvasGroup.Get(this);

        private FloatInterpolator floatInterpolator => _floatInterpolator.Get(this);

        public bool isFading => floatInterpolator.interpolating;

        public bool isFadingIn => isFading && state == State.FadingIn;

        public bool isFadingOut => isFading && state == State.FadingOut;

        private void Awake()
        {
        gameObject.GetOrAddComponent<FloatInterpolator>();
            floatInterpolator._interpolationTime = fadeTime;
            floatInterpolator.onInterpolationFinishedEvent += OnFadeFinished;
        }

        /// <summary>
        /// Sets alpha at once without touching the interpolator or state, so a running fade
        /// overwrites it on the next frame.
        /// </summary>
        public void Show(bool visible)
        {
            SetAlpha(visible ? 1 : 0);
        }

        public void SetAlpha(float newAlpha)
        {
            canvasGroup.alpha = newAlpha;
        }

        public void FadeOut()
        {
            state = State.FadingOut;
            floatInterpolator.InterpolateTo(0f);
        }

        public void FadeIn()
        {
            state = State.FadingIn;
            floatInterpolator.InterpolateTo(1f);
        }

        public void ForceVisible()
        {
            Debug.Log("ForceVisible");
            // Moves the interpolator to 1 so a later fade starts from fully visible, then sets
            // alpha to 1 directly rather than through curve.
            floatInterpolator.InterpolateTo(1f);
            floatInterpolator.CompleteCurrentInterpolation();
            canvasGroup.alpha = 1f;
            // Unlike the normal completion path, the events fire immediately, and
            // onFadeFinishedEvent runs before onFadeIn.
            onFadeFinishedEvent.Invoke(this);
            state = State.FadingIn;
            ((State.FadingIn == state) ? onFadeIn : onFadeOut).Invoke(this);
        }

        private void Update()
        {
            Fade();
        }

        private void Fade()
        {
            if (floatInterpolator.interpolating)
            {
                RefreshAlpha();
            }
        }

        private void RefreshAlpha()
        {
            float alpha = curve.Evaluate(floatInterpolator.value);
            canvasGroup.alpha = alpha;
        }

        private void OnFadeFinished()
        {
            // Applies the final interpolator value, since Update stops refreshing once
            // interpolating turns false.
            RefreshAlpha();
            StartCoroutine(CoFadeFinished());
        }

        private IEnumerator CoFadeFinished()
        {
            // Waits one frame so listeners run outside the interpolator's completion callback.
            yield return 0;
            ((State.FadingIn == state) ? onFadeIn : onFadeOut).Invoke(this);
            onFadeFinishedEvent.Invoke(this);
        }

        public float GetAlpha(){
            return canvasGroup.alpha;
        }

        public enum State
        {
            /// <summary>
            /// Default value of state; nothing here sets it back after a fade.
            /// </summary>
            Inactive,
            FadingIn,
            FadingOut
        }
    }
}
