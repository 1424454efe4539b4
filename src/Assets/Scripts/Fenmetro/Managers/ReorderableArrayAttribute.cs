/*
 * A property attribute that declares no members of its own.
 */
using UnityEngine;

namespace Fenmetro
{
    public class ReorderableArrayAttribute : PropertyAttribute
    {
    }
}
