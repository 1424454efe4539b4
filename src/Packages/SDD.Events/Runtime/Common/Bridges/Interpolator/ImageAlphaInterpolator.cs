/*
 * Fades the alpha of this object's Image linearly from its current alpha, applying each step
 * through SetAlpha, and ignores _curve.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Fenmetro {
	public class ImageAlphaInterpolator : Interpolator<float> { 
		private CompGetter<Image> _image = new CompGetter<Image>();
		private Image image {
			get {return _image.Get(this);}
		}
		
		///////////////////////////////////////////////////////////
		// 
		// Method
		//
		///////////////////////////////////////////////////////////
		public override void Lerp(float src, float dst, float lerp) {
			image.SetAlpha(Mathf.Lerp(src, dst, lerp));
		}

		protected override float GetSrc() {
			return image.color.a;
		}
	}
}
