/*
 * A herding player's pickup zone. While the body moves faster than 1 unit/s, bunnies entering its
 * trigger are switched to herding and collected. Every physics step, each collected bunny is
 * steered toward convergencePoint using the body's speed and a turn factor. Leaving the trigger
 * releases a bunny into post-herding. Each capture grows both side colliders, the last release
 * shrinks them back, and a random cooldown throttles the herding sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class HerdingBunniesCharacter : MonoBehaviour
{
    public HerdingBunniesMinigame herdingBunniesMinigame;
    public BodyController bodyController;
    public Transform convergencePoint;
    public Transform minimalPoint;

    [SerializeField] private Collider leftCollider;
    [SerializeField] private Collider rightCollider;
    public int playerIndex;
    private float distanceToMinimalPoint;
    public AnimationCurve turnForce;
    [SerializeField] private List<Bunny> bunnies;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private List<AudioClip> herding;
    public float minSpeed = 0.25f;
    public float maxSpeed = 4.8f;

    public float forwardDistance = 1f;
    public float sideDistance = 0.5f;
    private float bunnyInTimer;
    public AudioSource AudioSource { get => audioSource; set => audioSource = value; }

    private void Awake()
    {
        bunnies = new List<Bunny>();
        distanceToMinimalPoint = Vector3.Distance(minimalPoint.position, transform.position);
    }

    private void FixedUpdate()
    {
        // In FixedUpdate, Time.deltaTime is the fixed step. The timer floors at 0, which is the
        // value the sound check waits for.
        bunnyInTimer -= Time.deltaTime;
        if (bunnyInTimer < 0)
        {
            bunnyInTimer = 0;
        }

        for (int i = 0; i < bunnies.Count; i++)
        {
            // The curve maps absolute yaw speed to the factor Bunny multiplies into its direction;
            // for example, a curve value of 0.5 halves the bunny's herded speed.
            float turnSpeed = turnForce.Evaluate(Mathf.Abs(bodyController.body.angularVelocity.y));
            bunnies[i].SetHerdingDirectionAndSpeed(convergencePoint, bodyController.body.velocity.magnitude, turnSpeed);
        }
    }

    /// <summary>
    /// Adds size to each scale axis and clamps the result to 1..2. Starting from 1, eight captures
    /// at 0.125 reach 2, and passing -Infinity snaps every axis to 1.
    /// </summary>
    private void ChangeColliderSize(float size)
    {
        leftCollider.gameObject.transform.localScale = new Vector3(Mathf.Clamp(leftCollider.gameObject.transform.localScale.x + size, 1, 2), Mathf.Clamp(leftCollider.gameObject.transform.localScale.y + size, 1, 2), Mathf.Clamp(leftCollider.gameObject.transform.localScale.z + size, 1, 2));
        rightCollider.gameObject.transform.localScale = new Vector3(Mathf.Clamp(rightCollider.gameObject.transform.localScale.x + size, 1, 2), Mathf.Clamp(rightCollider.gameObject.transform.localScale.y + size, 1, 2), Mathf.Clamp(rightCollider.gameObject.transform.localScale.z + size, 1, 2));
    }

    public void OnTriggerEnter(Collider other)
    {
        // Bunnies touched while the body is nearly still are not captured. The Contains check
        // stops one bunny from being added twice.
        if (bodyController.body.velocity.magnitude > 1f)
        {
            if (other.GetComponent<Bunny>() is { } bunny && !bunnies.Contains(bunny))
            {
                // StartHerding refuses bunnies in the hole or exiting states, so those are left
                // alone.
                if (bunny.StartHerding())
                {
                    bunnies.Add(bunny);
                    bunny.herder = playerIndex;
                        ChangeColliderSize(0.125f);
                    // Plays only if the previous random 1–6 s cooldown has run out and nothing is
                    // playing on this source.
                    if (bunnyInTimer <= 0.0f && !audioSource.isPlaying)
                    {
                        bunnyInTimer = Random.Range(1.0f, 6.0f);
                        audioSource.PlayOneShot(herding[Random.Range(0, herding.Count)]);
                    }
                }
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        // There is no speed check here, so a bunny is released whenever it leaves, at any speed.
        if (other.GetComponent<Bunny>() is { } bunny && bunnies.Contains(bunny))
        {
            bunny.StopHerding();
            bunnies.Remove(bunny);

            if (bunnies.Count <= 0f)
            {
                ChangeColliderSize(-Mathf.Infinity);
            }
        }
    }
}
