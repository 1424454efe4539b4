/*
 * Blends the full color of this object's Image, alpha included, linearly from its current color to
 * the target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenmetro {
	public class ImageColorInterpolator : Interpolator<Color> { 
	 
		private CompGetter<Image> _image = new CompGetter<Image>();
		private Image image {
			get { return _image.Get(this); }
		}
		
		///////////////////////////////////////////////////////////
		// 
		// Method
		//
		///////////////////////////////////////////////////////////
		public override void Lerp(Color src, Color dst, float lerp) {
			image.color = Color.Lerp(src, dst, lerp);
		}

		protected override Color GetSrc() {
			return image.color;
		}
	}
}
