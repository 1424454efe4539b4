/*
 * If the player is airborne on enable, clears its body's linear and angular velocity and moves it
 * to the destination's position and rotation; completion is reported from Update.
 */
using Fenmetro;
using UnityEngine;

public class ForceNotGroundedCharacter : GameNode
{
    public Transform destination;

    public void OnEnable()
    {
        MLPCharacter character = GetCharacter();

        if (!character.bodyController.grounded)
        {
            character.bodyController.body.velocity = Vector3.zero;
            character.bodyController.body.angularVelocity = Vector3.zero;
            character.transform.position = destination.position;
            character.transform.rotation = destination.rotation;
        }
    }

    private void Update()
    {
        onStepDone.Invoke(this);
    }
}
