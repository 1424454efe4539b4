/*
 * Base idle state for a wild bunny that pins the body so only vertical motion remains, feeds speed
 * to the animator and forwards detection-area entries through OnCharacterEnterArea to the owning
 * state machine.
 */
using System;
using UnityEngine;

public class BunnyIdling : Character.State
{
    protected WildBunny wildBunny;

    public Action<GameObject> OnCharacterEnterArea = delegate { };

    protected virtual void OnEnable()
    {
        wildBunny = GetCharacter<WildBunny>();
        wildBunny.detectionArea.onCharacterEnter += OnCharacterEnteredArea;

        // Freezing X and Z position keeps the bunny in place; on disable only X and Z rotation
        // stay frozen, so other states can move it and turn it about Y.
        wildBunny.body.constraints = RigidbodyConstraints.FreezeRotation |
            RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }

    protected virtual void OnDisable()
    {
        wildBunny.detectionArea.onCharacterEnter -= OnCharacterEnteredArea;

        wildBunny.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    protected virtual void OnCharacterEnteredArea(GameObject character, GameObject other)
    {
        OnCharacterEnterArea.Invoke(character);
    }

    private void FixedUpdate()
    {
        // Keeps only the vertical part of velocity so gravity still acts; for example, (3, -2, 1)
        // becomes (0, -2, 0).
        var rbVelocity = Vector3.Project(wildBunny.body.velocity, Vector3.up);
        wildBunny.body.velocity = rbVelocity;
    }

    protected void Update()
    {
        wildBunny.bunnyAnimator.UpdateMotion(wildBunny.body.velocity.magnitude);
    }
}
