/*
 * For positive n, Mod stays in [0,n); for example, Mod(-1,5) gives 4. The ellipse angle is given
 * in degrees.
 */
using UnityEngine;

namespace Fenmetro {
	public static class Math3d {
		public static int Mod(int a, int n) {
			return ((a % n) + n) % n;
		}

		public static Vector2 CalculateEllipsePoint(Vector2 center, Vector2 radius, float angle) {
			float rad = angle * Mathf.Deg2Rad;
			return new Vector2(center.x + radius.x * Mathf.Cos(rad), center.y + radius.y * Mathf.Sin(rad));
		}
	}
}
