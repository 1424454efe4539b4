/*
 * Array and list helpers: membership through Array.IndexOf, filtering through Where, and in-place
 * removal by predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenmetro {
	public static class ExtArray {
		public static bool Contains<T>(T[] array, T item) {
			return Array.IndexOf(array, item) >= 0;
		}

		public static IEnumerable<T> FindAll<T>(this T[] array, Func<T, bool> match) {
			// Returns a lazy sequence, so match runs only when the result is enumerated.
			return array.Where(match);
		}

		public static void Remove<T>(this List<T> list, Func<T, bool> match) {
			list.RemoveAll(item => match(item));
		}
	}
}
