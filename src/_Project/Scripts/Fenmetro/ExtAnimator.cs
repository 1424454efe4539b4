/*
 * Scans an animator's parameters linearly for an exact, case-sensitive name match.
 */
using UnityEngine;

namespace Fenmetro {
	public static class ExtAnimator {
		public static bool ContainsParameter(Animator animator, string name) {
			foreach(AnimatorControllerParameter parameter in animator.parameters) {
				if(parameter.name == name) {
					return true;
				}
			}
			return false;
		}
	}
}
