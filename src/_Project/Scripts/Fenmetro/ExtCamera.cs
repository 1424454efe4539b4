/*
 * Copies every setting from another camera, then restores this camera's own culling mask, clear
 * flags and background color, which CopyFrom overwrites.
 */
using UnityEngine;

namespace Fenmetro {
	public static class ExtCamera {
		public static void CopyFromPreserveMasksAndBackground(this Camera camera, Camera other) {
			int cullingMask = camera.cullingMask;
			CameraClearFlags clearFlags = camera.clearFlags;
			Color backgroundColor = camera.backgroundColor;
			camera.CopyFrom(other);
			camera.cullingMask = cullingMask;
			camera.clearFlags = clearFlags;
			camera.backgroundColor = backgroundColor;
		}
	}
}
