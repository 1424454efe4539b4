// Stand-in for I2 Localization's TermsPopup attribute: marks a string field as holding a term (an inspector popup in Unity).
using UnityEngine;

namespace I2.Loc
{
    public class TermsPopupAttribute : PropertyAttribute
    {
        public string Filter;

        public TermsPopupAttribute(string filter = "")
        {
            Filter = filter;
        }
    }
}
