/*
 * Returns uniform random floats over [0, 1] and [-1, 1].
 */
using UnityEngine;

namespace Fenmetro {
	public static class HRandom {
		public static float Range01() {
			return Random.Range(0f, 1f);
		}
		public static float RangeMinus11() {
			return Random.Range(-1f, 1f);
		}
    }
}
