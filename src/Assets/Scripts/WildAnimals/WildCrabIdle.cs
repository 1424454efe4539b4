/*
 * Idle crab state that pins the rigidbody in place on enable. On disable it keeps only the X and Z
 * rotation locks.
 */
using Fenmetro;
using UnityEngine;

public class WildCrabIdle : Character.State {

    WildCrab crab;

    private void Awake()
    {
        base.Awake();
        crab = GetCharacter<WildCrab>();
    }

    private void OnEnable()
    {
        crab.body.velocity = new Vector3();
        crab.body.angularVelocity = new Vector3();

        crab.crabAnimController.UpdateMotion(0);
        crab.body.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        // Detection is reset every time the crab becomes idle.
        crab.ResetDetection();
    }

    private void OnDisable()
    {
        crab.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    void OnPlayerDetected(GameObject character) { }
}
