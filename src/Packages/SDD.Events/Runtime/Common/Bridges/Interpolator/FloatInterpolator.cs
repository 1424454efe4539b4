/*
 * Interpolates a plain float stored in this component; GetSrc returns that stored value, so a new
 * run starts where the last one stopped, and _curve is not applied.
 */
using UnityEngine;

namespace Fenmetro {
	public class FloatInterpolator : Interpolator<float> {  
		private float _value; 
	 
		///////////////////////////////////////////////////////////
		// 
		// Get Set
		//
		///////////////////////////////////////////////////////////
		public float value {
			get { return _value; }
			set { _value = value; }
		}
		
		///////////////////////////////////////////////////////////
		// 
		// Method
		//
		///////////////////////////////////////////////////////////
		public override void Lerp(float src, float dst, float lerp) {
			_value = Mathf.Lerp(src, dst, lerp);
		}

		protected override float GetSrc() {
			return _value;
		}
	}
}
