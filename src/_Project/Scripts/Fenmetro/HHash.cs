/*
 * Maps a string to an int with Animator.StringToHash.
 */
using UnityEngine;

namespace Fenmetro {
	public static class HHash {
		public static int GetHash(string str) {
			return Animator.StringToHash(str);
		}
	}
}
