/*
 * Animates the field of view of the Camera on the same object, starting from its current value,
 * and passes the fraction through _curve first.
 */
using UnityEngine;

namespace Fenmetro {
	[RequireComponent(typeof(Camera))]
	public class FovInterpolator : Interpolator<float> { 
		private CompGetter<Camera> _camera = new CompGetter<Camera>();
		private Camera camera {
			get { return _camera.Get(this); }
		}
		
		///////////////////////////////////////////////////////////
		// 
		// Method
		//
		///////////////////////////////////////////////////////////
		protected override float GetSrc() {
			return camera.fieldOfView;
		}
		
		public override void Lerp(float src, float dst, float lerp) {
			camera.fieldOfView = Mathf.Lerp(src, dst, _curve.Evaluate(lerp));
		}
	}
}
