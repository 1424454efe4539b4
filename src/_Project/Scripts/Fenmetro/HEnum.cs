/*
 * Reads an enum's members through Enum.GetValues, then counts them, lists them, picks one at
 * random or visits each in the order that call returns them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Fenmetro {
	public static class HEnum {
		public static int GetEnumNumElements<T>() {
			return Enum.GetValues(typeof(T)).Length;
		}
		
		public static int GetEnumNumElements(Type type) {
			return Enum.GetValues(type).Length;
		}

		public static T[] GetEnumAsArray<T>() where T : struct, IConvertible {
			int numElements = GetEnumNumElements<T>();

			T[] values = new T[numElements];
			for(int i = 0; i < values.Length; ++i) {
				// GetValues is called again for every element, building a new array each time.
				values[i] = (T)Enum.GetValues(typeof(T)).GetValue(i);
			}

			return values;
		}

		public static T GetRandom<T>() where T: struct, IConvertible {
			int numElements = GetEnumNumElements<T>();

			// Random.Range with int arguments excludes the upper bound, so the index stays within
			// 0 to count minus one.
			int randomVal = UnityEngine.Random.Range(0, numElements);
			return (T)Enum.GetValues(typeof(T)).GetValue(randomVal);
		}
		
		public static void ForEach<T>(Action<T> action) where T : struct,  IConvertible {
			int numElements = GetEnumNumElements<T>();

			for(int i = 0; i < numElements; ++i) {
				action((T)Enum.GetValues(typeof(T)).GetValue(i));
			}
		}

	}

}
