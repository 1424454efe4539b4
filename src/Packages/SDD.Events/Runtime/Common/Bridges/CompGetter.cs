/*
 * Caches a component lookup, repeating GetComponent only while the cached value compares null.
 */
using UnityEngine;

namespace Fenmetro {
	public class CompGetter<T> where T : Component {
		private T _component;

		public T Get(Component owner) {
			if(_component == null) {
				_component = owner.GetComponent<T>();
			}
			return _component;
		}
	}
}
