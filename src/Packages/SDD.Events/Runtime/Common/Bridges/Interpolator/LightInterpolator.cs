/*
 * Ramps the intensity of this object's Light linearly from its current value, without evaluating
 * _curve.
 */
using UnityEngine;

namespace Fenmetro {
	public class LightInterpolator : Interpolator<float> {  
		private CompGetter<Light> _light = new CompGetter<Light>();
		private Light light {
			get { return _light.Get(this); }
		}
		
		///////////////////////////////////////////////////////////
		// 
		// Method
		//
		///////////////////////////////////////////////////////////
		public override void Lerp(float src, float dst, float lerp) {
			light.intensity = Mathf.Lerp(src, dst, lerp);
		}

		protected override float GetSrc() {
			return light.intensity;
		}
	}
}
