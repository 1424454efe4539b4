/*
 * Declares a MonoBehaviour component with no fields or methods.
 */
using I2.Loc;
using UnityEngine;

namespace Fenmetro
{
    public class ValueOverrider : MonoBehaviour
    {



    }
}
