/*
 * Swizzles: PlanarXZ and XZ both zero the Y component, and XyZ lifts a Vector2 into 3D with the
 * given Z.
 */
using UnityEngine;

namespace Fenmetro {
	public static class ExtVector {
		public static Vector3 PlanarXZ(this Vector3 vector) {
			return new Vector3(vector.x, 0f, vector.z);
		}

		public static Vector3 XZ(this Vector3 vector) {
			return new Vector3(vector.x, 0f, vector.z);
		}

		public static Vector3 XyZ(this Vector2 vector, float z) {
			return new Vector3(vector.x, vector.y, z);
		}
	}
}
