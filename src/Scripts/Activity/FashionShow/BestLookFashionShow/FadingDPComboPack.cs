/*
 * A ComboPack with no additions of its own.
 */
using UnityEngine;

public class FadingDPComboPack : ComboPack
{
}
