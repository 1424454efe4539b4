/*
 * Shows or hides magic bits through the collectible manager on enable, then completes from Update.
 */
using UnityEngine;
public class EnableMagicBitsNode : GameNode
{
    public bool enable;
    private void OnEnable()
    {
        var collectibleManager = GetResource<CollectibleManager>("");
        collectibleManager.DisplayMagicBits(enable);
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }
}
