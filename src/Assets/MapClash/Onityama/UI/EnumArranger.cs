/*
 * A serializable table with one TValue slot per TEnum value, sized at construction. A key maps to
 * its position in Enum.GetValues, not to its numeric value, and the indexer and the key-and-value
 * ForEach look that position up on each call. The value-only ForEach walks the slots in stored
 * order.
 */
using System;
using UnityEngine;

namespace Fenmetro
{
    [Serializable]
    public class EnumArranger<TEnum, TValue> where TEnum : Enum
    {
        [SerializeField]
        private TValue[] values = new TValue[Enum.GetValues(typeof(TEnum)).Length];

        public TValue this[TEnum key]
        {
            get { return values[Array.IndexOf(Enum.GetValues(typeof(TEnum)), key)]; }
            set { values[Array.IndexOf(Enum.GetValues(typeof(TEnum)), key)] = value; }
        }

        public void ForEach(Action<TValue> action)
        {
            foreach (TValue value in values)
            {
                action(value);
            }
        }

        public void ForEach(Action<TEnum, TValue> action)
        {
            foreach (TEnum key in Enum.GetValues(typeof(TEnum)))
            {
                action(key, this[key]);
            }
        }
    }
}
