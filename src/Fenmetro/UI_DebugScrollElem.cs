/*
 * Component exposing a single UI Text label, set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenmetro
{
    public class UI_DebugScrollElem : MonoBehaviour
    {
        public Text textLabel;
    }
}
