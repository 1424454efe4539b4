/*
 * Drives transform.rotation by Slerp from a source to a target, easing the fraction through the
 * inherited _curve.
 */
using UnityEngine;

namespace Fenmetro {
	public class RotationInterpolator : Interpolator<Quaternion> {
		protected override Quaternion GetSrc() {
			return transform.rotation;
		}

		public override void Lerp(Quaternion src, Quaternion dst, float lerp) {
			transform.rotation = Quaternion.Slerp(src, dst, _curve.Evaluate(lerp));
		}
	}
}
