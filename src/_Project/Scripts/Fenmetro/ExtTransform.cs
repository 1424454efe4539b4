/*
 * Depth-first search by name: it checks a child, then that child's subtree, before moving to the
 * next sibling. Returns null if nothing matches.
 */
using UnityEngine;

namespace Fenmetro {
	public static class ExtTransform {
		public static Transform FindChildRecursively(this Transform transform, string name) {
			foreach(Transform child in transform) {
				if(child.name == name) {
					return child;
				}
				Transform found = child.FindChildRecursively(name);
				if(found != null) {
					return found;
				}
			}
			return null;
		}
	}
}
