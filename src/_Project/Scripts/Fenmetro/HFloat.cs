/*
 * Parses floats with a shared clone of the current culture whose currency decimal separator is set
 * to a dot; NumberStyles.Any lets the parser accept that separator.
 */
using System.Globalization;
using UnityEngine;

namespace Fenmetro {
    public static class HFloat {
        private static CultureInfo _cultureInfo = (CultureInfo) CultureInfo.CurrentCulture.Clone();

        public static bool TryParse(string str, out float fVal) {
            _cultureInfo.NumberFormat.CurrencyDecimalSeparator = ".";
            return float.TryParse(str, System.Globalization.NumberStyles.Any, _cultureInfo, out fVal);
        }
    }
}
