/*
 * Moves this object's Camera toward a target Camera by driving its sibling position, rotation and
 * field-of-view interpolators from one timer. InterpolateTo copies the current camera into a
 * hidden, inactive Camera, and that copy becomes the start value. The base Update loop then calls
 * Lerp each frame, which passes matching position, rotation and FOV pairs to the three children.
 * Completion destroys the copy, while cancelling stops the children and keeps the copy for the
 * next InterpolateTo.
 */
using UnityEngine;

namespace Fenmetro {
	[RequireComponent(typeof(PositionInterpolator), typeof(RotationInterpolator), typeof(FovInterpolator))]
	public class CameraInterpolator : Interpolator<Camera> { 
	
		//Interpolation src value by default in inherited class
		private Camera _cameraSrc;

		private int _angleIdx;

		/// <summary>
		/// These siblings are used only as Lerp targets here, and this component never starts their
		/// own timers.
		/// </summary>
		private CompGetter<RotationInterpolator> _rotationInterpolator = new CompGetter<RotationInterpolator>(); 
		private CompGetter<PositionInterpolator> _positionInterpolator = new CompGetter<PositionInterpolator>();
		private CompGetter<FovInterpolator> _fovInterpolator = new CompGetter<FovInterpolator>();
		private CompGetter<Camera> _camera = new CompGetter<Camera>();
		///////////////////////////////////////////////////////////
		/// 
		/// Get Set.
		/// 
		///////////////////////////////////////////////////////////
		public RotationInterpolator rotationInterpolator {
			get { return _rotationInterpolator.Get(this); }
		}
		
		public PositionInterpolator positionInterpolator {
			get { return _positionInterpolator.Get(this); }
		}
		
		public FovInterpolator fovInterpolator {
			get { return _fovInterpolator.Get(this); }
		}
		
		public Camera camera {
			get { return _camera.Get(this); }
		}
		
		public float progress {
			// Reads the position interpolator's progress rather than this component's own timer.
			get { return positionInterpolator.progress; }
		}
		
		///////////////////////////////////////////////////////////
		/// 
		/// Methods.
		/// 
		///////////////////////////////////////////////////////////
		protected override Camera GetSrc() {
			return _cameraSrc;
		}
		
		public override void InterpolateTo(Camera target) {  
			// Takes the duration from the position interpolator so this timer matches it.
			_interpolationTime = positionInterpolator._interpolationTime;
			
			if(_cameraSrc == null) {
				GameObject srcCameraObject = new GameObject("srcCamera (temp)");
				srcCameraObject.SetActive(false);
				_cameraSrc = srcCameraObject.AddComponent<Camera>();
			}
			
			// Must happen before base.InterpolateTo, because that call reads the start value
			// through GetSrc and so picks up this copy.
			_cameraSrc.CopyFromPreserveMasksAndBackground(GetComponent<Camera>());
			 
			base.InterpolateTo(target);
			
			if(_trace) {
				HDebug.LogWithClassFuncionHeader(name + " hash: " + GetHashCode() + " starts interpolation to " + target.transform.position);
			}
		}
		
		//Interpolate all values 
		public override void Lerp(Camera camera1, Camera camera2, float lerp) { 
			if(_trace) {
				HDebug.LogWithClassFuncionHeader(" hash: " + GetHashCode()+ " value: " + lerp + " targetValue: " + camera2.transform.position);
			}

			// Any easing comes from each child; FovInterpolator evaluates its own _curve, and this
			// component's _curve is never applied.
			positionInterpolator.Lerp(camera1.transform.position, camera2.transform.position, lerp);
			rotationInterpolator.Lerp(camera1.transform.rotation, camera2.transform.rotation, lerp);
			fovInterpolator.Lerp(camera1.fieldOfView, camera2.fieldOfView, lerp);
		}
		
		public override void CompleteCurrentInterpolation() {
			base.CompleteCurrentInterpolation();
			
			//Clean
			if(_cameraSrc != null) {
				// This runs after the base completion, because its final Lerp at 1 still reads
				// this copy as camera1.
				Destroy(_cameraSrc.gameObject);
				_cameraSrc = null;
			}
		}
		
		public override void CancelInterpolation() {  
			// The copy is not destroyed here, so the next InterpolateTo reuses it instead of
			// creating another object.
			positionInterpolator.CancelInterpolation();
			rotationInterpolator.CancelInterpolation();
			fovInterpolator.CancelInterpolation();
			
			base.CancelInterpolation();
		}
	}
}
