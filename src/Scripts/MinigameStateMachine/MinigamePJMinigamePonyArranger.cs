/*
 * Closes EnumArranger over MinigamePJ and MinigamePony so the concrete type can be serialized.
 */
using System;

[Serializable]
public class MinigamePJMinigamePonyArranger : Fenmetro.EnumArranger<MinigamePJ, MinigamePony>
{
}
