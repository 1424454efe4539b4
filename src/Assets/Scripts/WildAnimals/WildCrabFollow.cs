/*
 * Crab state that follows a target across the ground plane. Each physics step it steers toward a
 * point minDistance from the subject on the crab's side, caps its speed, yaws toward its velocity
 * and aligns to the ground beneath it. While enabled, entering mud or reaching the boundary
 * triggers the crab's Burrow state, and the detection area is switched off. FollowSubject must be
 * set before enabling, since FixedUpdate reads it without a null check.
 */
using Fenmetro;
using UnityEngine;

[RequireComponent(typeof(ArrivalSteering))]
public class WildCrabFollow : Character.State {

    WildCrab crab;
    [SerializeField]
    private float minDistance = 1f;
    [SerializeField]
    private ArrivalSteering arrivalSteering;
    public Transform FollowSubject { get; set; }

    void Awake() {
        base.Awake();
        crab = GetCharacter<WildCrab>();
    }

    private void OnEnable() {
        crab.OnMudEntered += crab.states.Burrow;
        crab.OnBoundaryReached += crab.states.Burrow;
        crab.crabAnimController.FollowSignal();
        crab.ToggleDetectionArea(false);
    }

    private void OnDisable()
    {
        crab.OnMudEntered -= crab.states.Burrow;
        crab.OnBoundaryReached -= crab.states.Burrow;
    }

    void FixedUpdate() {
        // This is the horizontal offset to the subject; within minDistance the crab stops dead.
        var dir = Vector3.ProjectOnPlane(FollowSubject.position - crab.transform.position, Vector3.up);

        if (dir.magnitude > minDistance)
        {
            var distance = Vector3.ProjectOnPlane(crab.transform.position - FollowSubject.position, Vector3.up);
            // For example, with the crab 5 units east and minDistance 1, the target is 1 unit east
            // of the subject.
            var finalPos = FollowSubject.position + distance.normalized * minDistance;

            crab.body.velocity += arrivalSteering.Steer(crab.speed, crab.acceleration, crab.body.velocity, finalPos);
            if(crab.body.velocity.magnitude > crab.speed) {
                crab.body.velocity = crab.body.velocity.normalized * crab.speed;
            }

            // The signed yaw to the velocity, divided by 180, lies in -1..1 and is scaled by
            // angularAcceleration to give the turn rate.
            var angularSignedAngle = Vector3.SignedAngle(crab.transform.forward, crab.body.velocity, Vector3.up) / 180f;
            crab.body.angularVelocity = Vector3.up * angularSignedAngle * crab.angularAcceleration;
        }
        else {
            crab.body.velocity = new Vector3();
        }

        RaycastHit hit;
        // Within 0.5 units of "Uncharacter" ground, forward is blended toward the surface tangent
        // and velocity is projected onto the surface.
        if(Physics.Raycast(crab.transform.position, -Vector3.up, out hit, 0.5f, LayerMask.GetMask("Uncharacter")))
        {
            var desiredRight = Vector3.Cross(crab.transform.right, hit.normal).normalized;
            var right = Vector3.Lerp(crab.transform.forward, desiredRight, Time.fixedDeltaTime * 10f);

            crab.transform.forward = right;
            crab.body.velocity = Vector3.ProjectOnPlane(crab.body.velocity, hit.normal);
        }
    }

    void Update() {
        crab.crabAnimController.UpdateMotion(crab.body.velocity.magnitude);
    }

    private void OnDrawGizmos()
    {
        if (crab == null || FollowSubject == null)
        {
            return;
        }

        var distance = Vector3.ProjectOnPlane(crab.transform.position - FollowSubject.position, Vector3.up);
        var finalPos = FollowSubject.position + distance.normalized * minDistance;
        
        Gizmos.DrawLine(FollowSubject.position, FollowSubject.position + distance);
        Gizmos.DrawWireSphere(finalPos, 0.5f);
    }
}
