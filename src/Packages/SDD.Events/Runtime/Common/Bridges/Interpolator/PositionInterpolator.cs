/*
 * Drives transform.position from a source to a target, easing the lerp fraction through the
 * inherited _curve.
 */
using UnityEngine;

namespace Fenmetro {
	public class PositionInterpolator : Interpolator<Vector3> {
		protected override Vector3 GetSrc() {
			return transform.position;
		}

		public override void Lerp(Vector3 src, Vector3 dst, float lerp) {
			transform.position = Vector3.Lerp(src, dst, _curve.Evaluate(lerp));
		}
	}
}
