/*
 * Remaps gyro components to (x, -z, y, w) and builds random rotations about the Y axis only.
 */
using UnityEngine;

namespace Fenmetro {
	public static class HQuaternion {
		public static Quaternion GyroToUnity(Quaternion q) {
			return new Quaternion(q.x, -q.z, q.y, q.w);
		}
		
		public static Quaternion RandomY() {
			return Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360), 0f);
		}
	}
	
}
