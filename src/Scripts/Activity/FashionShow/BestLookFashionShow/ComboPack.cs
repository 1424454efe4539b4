/*
 * Supplies per-signal data and the signal count a combo needs.
 */
using UnityEngine;

public class ComboPack : MonoBehaviour
{
    public int qty = 1;
    public PackData packData;

    public PackData GetData(int index)
    {
        MLPAction[] actions = new MLPAction[]
        {
      MLPAction.UP,
      MLPAction.DOWN,
      MLPAction.LEFT,
      MLPAction.RIGHT,
      MLPAction.INTERACT,
      MLPAction.INTERACT,
        };
        // Random.Range on ints excludes the upper bound, so the index runs from 0 to 5; INTERACT
        // is listed twice, giving it 2 in 6 odds against 1 in 6 for each direction.
        int i = Random.Range(0, actions.Length);
        packData.action = actions[i];
        return packData;
    }
}
