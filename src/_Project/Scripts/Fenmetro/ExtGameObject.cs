/*
 * GameObject helpers: setting a layer on a whole hierarchy, getting or adding a component, and
 * turning an object about Z to face a point.
 */
using UnityEngine;

namespace Fenmetro {
	public static class ExtGameObject {
		public static void SetLayerRecursively(this GameObject gameObject, int layer) {
			gameObject.layer = layer;
			foreach(Transform child in gameObject.transform) {
				child.gameObject.SetLayerRecursively(layer);
			}
		}

		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component {
			T component = gameObject.GetComponent<T>();
			// Unity's overloaded != makes a destroyed component count as missing, so a new one is
			// added.
			return component != null ? component : gameObject.AddComponent<T>();
		}

		public static void LookAtXY(GameObject gameObject, Vector3 position) {
			Vector3 direction = position - gameObject.transform.position;
			// Atan2 measures from +X. For example, a direction of (0,1) gives 90°.
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			gameObject.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
}
