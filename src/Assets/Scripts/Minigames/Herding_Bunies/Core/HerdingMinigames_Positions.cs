/*
 * Bit flags that can be combined; for example North | East gives 3.
 */
using System;

[Flags]
public enum HerdingMinigames_Positions
{
    None = 0,
    North = 1,
    East = 2,
    South = 4,
    West = 8
}
