/*
 * Launches a character on a ballistic arc toward destination once it stands grounded inside the
 * trigger. The trigger handlers remember or forget the entering MLPCharacter. FixedUpdate launches
 * on the first physics step where the character is grounded with vertical speed at most 0.5, then
 * forgets it, so one entry gives one jump. Launch turns the body controller off, restarts it after
 * half the computed flight time, then raises OnJumpFinished.
 */
using System.Collections;
using Fenmetro;
using UnityEngine;

/// <summary>
/// Jump the character to a destination point in a parable path.
/// Requires a collider trigger.
/// </summary>
public class GuidedJump : MonoBehaviour
{
    public AudioClip audio;

    public System.Action OnJumpFinished = () => { };

    public Transform destination;
    public CharacterTrigger characterTrigger;
    public Animator animator;
    public float offset = .2f;
    public bool freeJump = false;

    public MLPCharacter character;

    private void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;
        characterTrigger.onCharacterExit += OnCharacterExit;
    }

    private void OnDisable()
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
        characterTrigger.onCharacterExit -= OnCharacterExit;
    }

    private void OnCharacterEnter(GameObject characterObject, GameObject other)
    {
        var chara = characterObject.GetComponent<MLPCharacter>();
        if (null != chara) { character = chara; }
    }

    private void OnCharacterExit(GameObject characterObject, GameObject other)
    {
        var chara = characterObject.GetComponent<MLPCharacter>();
        if (null != chara) { character = null; }
    }

    private void FixedUpdate()
    {
        if (null != character
            && character.bodyController.grounded
            && character.bodyController.body.velocity.y <= .5)
        {
            Launch();
            character = null;
        }
    }

    public void Launch()
    {
        // Time to fall the extra offset height, from h = g t² / 2: with gravity 9.81 and offset
        // 0.2, sqrt(0.4 / 9.81) ≈ 0.20 s.
        float t1 = Mathf.Sqrt(2 * offset / Mathf.Abs(Physics.gravity.y));

        Vector3 targetDirection = (destination.position - character.transform.position);

        Vector3 desiredVector = Vector3.Project(targetDirection, Vector3.up) + offset * Vector3.up;

        // Get the equation's constants from desiredVector
        float v = Mathf.Abs(Physics.gravity.y);
        // Launch speed that just reaches the desired height, from v² = 2 g h: rising 1.8 plus the
        // 0.2 offset gives sqrt(2 · 9.81 · 2) ≈ 6.26, so t2 ≈ 0.64 s to the apex and t ≈ 0.84 s.
        float a = Mathf.Sqrt(2 * v * desiredVector.magnitude);

        float t2 = a / v;

        float t = t2 + t1;

        Vector3 desiredVelocity = a * Vector3.up;

        // The double cross product keeps only the horizontal part of targetDirection; a target
        // straight overhead leaves it zero.
        Vector3 wishDir = Vector3.Cross(Vector3.Cross(Vector3.up, targetDirection), Vector3.up);

        Vector3 xzDirection = wishDir.normalized;
        // Spreads the horizontal distance over the whole flight: 4 units over 0.84 s is about 4.76
        // per second.
        Vector3 xzVelocity = Vector3.Project(targetDirection, xzDirection) / t;

        Character.ExplorationStates characterState = (Character.ExplorationStates)character.bodyController.states;

        character.bodyController.enabled = false;
        character.bodyController.grounded = false;
        if (!freeJump)
        {
            characterState.GuidedJump();
            Character.JumpGuided jumpState = characterState.jumpGuided;
            jumpState.direction = character.lastDirection = xzDirection;
            character.bodyController.body.velocity = xzVelocity + desiredVelocity;
            character.bodyController.spineCollider.SetLayerRecursively(LayerMask.NameToLayer("NoWallsInteraction"));
        }
        else
        {
            // Free jumps keep the current horizontal velocity and replace only the vertical part.
            xzVelocity = Vector3.ProjectOnPlane(character.bodyController.body.velocity, Vector3.up);
            Vector3 velocity = xzVelocity + desiredVelocity;
            characterState.Jump(velocity);
        }
        StartCoroutine(CoReenableBodyController(character, t));

        if (animator)
            animator.SetTrigger("jump");

        character.characterVSFX.sfx.PlayGuidedJump(audio);
    }

    private IEnumerator CoReenableBodyController(MLPCharacter character, float travelTime)
    {
        yield return new WaitForSeconds(travelTime / 2);
        character.bodyController.enabled = true;
        OnJumpFinished?.Invoke();
    }

}
