/*
 * A plain pair of integer bounds, min and max.
 */
namespace Fenmetro {
	public struct MINMAX {
		public int min;
		public int max;
	}
}
