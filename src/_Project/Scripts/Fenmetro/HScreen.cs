/*
 * Holds the reference aspect ratios 16:9 ≈ 1.778 and 4:3 ≈ 1.333, and reads the current screen
 * width divided by height.
 */
using UnityEngine;

namespace Fenmetro {
	public static class HScreen {
		public static float _kAspect_16_9  = 16 / (float)9;
		public static float _kAspect_4_3  = 4 / (float)3;
		
		public static float GetAspectRatio() {
			return (float)Screen.width / (float)Screen.height;
		}
	}

}
