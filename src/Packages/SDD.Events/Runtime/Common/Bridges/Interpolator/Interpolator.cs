/*
 * Base for timed transitions of one value of type T. InterpolateTo records the start value from
 * GetSrc, stores the target, resets the timer and raises the interpolating flag. Update feeds
 * scaled or unscaled frame time into UpdateDelta, which calls Lerp with the timer divided by the
 * duration until the timer reaches the duration. CompleteCurrentInterpolation then applies Lerp at
 * 1 and raises the finished event, while CancelInterpolation only clears the flag and raises
 * nothing.
 */
using UnityEngine;

namespace Fenmetro {
	public abstract class Interpolator<T> : MonoBehaviour {
		public float _interpolationTime = 0.5f;
		/// <summary>
		/// This class never applies the curve; only subclasses that evaluate it, such as
		/// FovInterpolator, reshape the fraction.
		/// </summary>
		public AnimationCurve _curve = HAnimationCurve.linear_00_11;
		public bool _useUnescaled;

		[Header("Debug")]
		public bool _trace;

		private float _timer;
		private bool _interpolating;

		public delegate void OnInterpolationFinishedDelegate();
		/// <summary>
		/// The empty handler lets the event be raised without a null check.
		/// </summary>
		public event OnInterpolationFinishedDelegate onInterpolationFinishedEvent = () => {};
		
		private bool _paused;
		
		///////////////////////////////////////////////////////////
		// 
		// Methods
		//
		///////////////////////////////////////////////////////////
		protected abstract T GetSrc();
		public abstract void Lerp(T src, T dst, float lerp);

		///////////////////////////////////////////////////////////
		// 
		// Get Set
		//
		///////////////////////////////////////////////////////////
		public T _srcValue { get; private set; }
		public T _targetValue { get; protected set; }
		public bool interpolating { get { return _interpolating; } }
		/// <summary>
		/// The timer is not reset on completion, so this can exceed 1: a timer of 0.52 with a
		/// duration of 0.5 gives 1.04.
		/// </summary>
		public float progress { get { return _timer / _interpolationTime; } }
		public bool paused { get { return _paused; } }
	
		///////////////////////////////////////////////////////////
		// 
		// Methods
		//
		///////////////////////////////////////////////////////////
		public virtual void InterpolateTo(T target) { 
			// This is a virtual call, so a subclass's cancel logic runs before every new start.
			CancelInterpolation();

			_srcValue = GetSrc();
			_targetValue = target;
 
			_timer = 0; 
			_interpolating = true;

			if(_trace) {
				HDebug.LogWithClassFuncionHeader("[" + GetType() + "] " + name + " starts interpolation to " + _targetValue);
			}
		}
		
		void Update() {
			UpdateDelta(_useUnescaled ? Time.unscaledDeltaTime : Time.deltaTime);
		}
		
		public void UpdateDelta(float delta) {
			if(_interpolating && !_paused) {
				_timer += delta;
				
				//End interpolation
				if(_timer >= _interpolationTime) {
					CompleteCurrentInterpolation();
				}
				else {
					if(_trace) {
						HDebug.LogWithClassFuncionHeader("[" + GetType() + "] " + name + " value: " + (_timer / _interpolationTime) + " targetValue: " + _targetValue);
					}
			
					Lerp(_srcValue, _targetValue, _timer / _interpolationTime);
				}
			}
		}

		public virtual void CompleteCurrentInterpolation() { 
			if(_trace) {
				HDebug.LogWithClassFuncionHeader("[" + GetType() + "] " + name + " completes interpolation to " + _targetValue);
			}
			
			Lerp(_srcValue, _targetValue, 1);
			_interpolating = false;
			
			onInterpolationFinishedEvent();
		}
		
		public virtual void CancelInterpolation() {
			if(_trace) {
				HDebug.LogWithClassFuncionHeader("[" + GetType() + "] " + name + " cancels interpolation to " + _targetValue);
			}
			
			_interpolating = false;
		}

		public void Pause(bool how) {
			_paused = how;
		}
	}
}
