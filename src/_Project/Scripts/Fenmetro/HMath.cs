/*
 * Gives the absolute value as sign times number; since Mathf.Sign(0) is 1, zero stays zero.
 */
using UnityEngine;

namespace Fenmetro {
	public static class HMath {
			public static double Abs(double number) {
				return Mathf.Sign((float)number) * number;
			}
	}

}
