/*
 * Crab state that moves to a burrow spot, digs in, waits timeBurrowed, teleports back to
 * SpawnPoint and digs out. It ends when the dig-out animation reports "ChangeToRoam".
 * BurrowCollider must be set before the state is enabled. On Mud the spot is a random point near
 * the collider's center; otherwise the crab digs where it stands.
 */
using UnityEngine;

public class WildCrabBurrow : Character.State
{
    [Min(0)]
    public float timeBurrowed = 2;

    private WildCrab crab;

    public ArrivalSteering arrivalSteering;

    public Collider BurrowCollider { get; set; }

    private WaitForSeconds waitTimeToDigOut;

    private void Awake()
    {
        base.Awake();

        crab = GetCharacter<WildCrab>();
        waitTimeToDigOut = new WaitForSeconds(timeBurrowed);
    }

    private void OnEnable()
    {
        StartCoroutine(Burrow());
    }

    private void OnDisable()
    {
        crab.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    private System.Collections.IEnumerator Burrow()
    {
        yield return StartCoroutine(PositioningToBurrow());
        crab.crabAnimController.DigIn();

        yield return waitTimeToDigOut;
        crab.transform.position = crab.SpawnPoint;
        crab.crabAnimController.AddEventToAnimation("ChangeToRoam", StopBurrow);
        crab.crabAnimController.DigOut();
    }

    private System.Collections.IEnumerator PositioningToBurrow()
    {
        var burrowPosition = crab.transform.position;

        if (BurrowCollider.CompareTag("Mud"))
        {
            // Example: with extents.x 2, the x offset is a random value within ±2 times a factor
            // up to 0.75, so it lies at most 1.5 from the center.
            var distanceFactor = Random.Range(0, 0.75f);

            burrowPosition = new Vector3(BurrowCollider.transform.position.x + Random.Range(-BurrowCollider.bounds.extents.x, BurrowCollider.bounds.extents.x) * distanceFactor,
                BurrowCollider.transform.position.y,
                BurrowCollider.transform.position.z + Random.Range(-BurrowCollider.bounds.extents.z, BurrowCollider.bounds.extents.z) * distanceFactor);
        }

        var directionToDestination = Vector3.ProjectOnPlane(burrowPosition - crab.transform.position, Vector3.up);

        while (directionToDestination.magnitude > 0.1f)
        {
            // Steering is added to velocity each frame until the crab is within 0.1 horizontally;
            // ArrivalSteering slows it near the spot.
            crab.body.velocity += arrivalSteering.Steer(crab.speed, crab.acceleration, crab.body.velocity, burrowPosition);

            // Signed angle over 180 gives -1 to 1: a 90 degree turn with angularAcceleration 10
            // gives a yaw rate of 5.
            var steer = Vector3.SignedAngle(crab.transform.forward, crab.body.velocity, Vector3.up) / 180;
            crab.body.angularVelocity = Vector3.up * steer * crab.angularAcceleration;

            directionToDestination = Vector3.ProjectOnPlane(burrowPosition - crab.transform.position, Vector3.up);

            yield return null;
        }

        crab.body.velocity = Vector3.zero;
        crab.body.angularVelocity = Vector3.zero;
        // Position is frozen while buried; OnDisable restores rotation-only constraints.
        crab.body.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    void StopBurrow()
    {
        onEnd.Invoke();
    }
}
