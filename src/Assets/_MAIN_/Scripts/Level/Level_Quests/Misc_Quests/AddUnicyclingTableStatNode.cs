/*
 * Quest step with no effect; it reports itself done on Update.
 */
using Fenmetro;
using UnityEngine;

public class AddUnicyclingTableStatNode : GameNode
{
    private void OnEnable()
    {
    }

    private void Update()
    {
        onStepDone.Invoke(this);
    }
}
