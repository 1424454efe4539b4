/*
 * Changes only an Image's alpha. Color is a struct, so it is copied, edited and reassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenmetro {
	public static class ExtImage {
		public static void SetAlpha(this Image image, float alpha) {
			Color color = image.color;
			color.a = alpha;
			image.color = color;
		}
	}
}
