/*
 * Each read builds a new linear curve from (0,0) to (1,1).
 */
using UnityEngine;

namespace Fenmetro {
	public static class HAnimationCurve {
		public static AnimationCurve linear_00_11 {
			get { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }
		}
	}
}
