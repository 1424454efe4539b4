/*
 * Deactivates the player character's game object in Start and reports completion immediately.
 */
using UnityEngine;

public class DisablePlayerMeshNode : GameNode
{
    public MeshRenderer [] playerMeshes;
    private void Start()
    {
        GetCharacter().gameObject.SetActive(false);
        onStepDone.Invoke(this); 
    }
}
