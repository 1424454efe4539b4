/*
 * Turns trigger contacts from objects that carry a CharacterCollider into one of the static
 * events, chosen by triggerType, and passes this object, the character and triggerTypeAdd. Each
 * trigger then removes itself through the Deactivate coroutine. With destroyOnEnter set this
 * starts on entry; otherwise it starts on exit. Colliders tagged "RunnerEnemy" never start it.
 * Deactivate turns off this collider and the colliders of related triggers at once. After
 * timerDestroy seconds it destroys this object, but only for Exit triggers, and it destroys every
 * object in relatedDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadTrigger : MonoBehaviour
{
    /// <summary>
    /// Handlers receive the trigger's GameObject, the character from its CharacterCollider, and the
    /// trigger's triggerTypeAdd value unchanged.
    /// </summary>
    public delegate void RoadTriggerAction(GameObject triggerObject, GameObject character, int triggerAdd);

    public RoadTriggerType triggerType;
    public bool destroyOnEnter;

    public GameObject relatedObject;
    public List<GameObject> relatedDestroy;
    /// <summary>
    /// Colliders on these objects are disabled together with this one, so that crossing a group of
    /// neighbouring triggers fires only the first; null entries and objects without a Collider are
    /// skipped.
    /// </summary>
    public List<GameObject> relatedTriggers = new List<GameObject>();

    public int triggerTypeAdd;

    public bool specialBool;

    /// <summary>
    /// Seconds that Deactivate waits between disabling colliders and destroying objects.
    /// </summary>
    public float timerDestroy = 2f;

    public static event RoadTriggerAction OnRoadExited;
    public static event RoadTriggerAction OnRoadBoost;
    public static event RoadTriggerAction OnRoadObstacle;
    public static event RoadTriggerAction OnRoadEnd;
    public static event RoadTriggerAction OnRoadCinematic;
    public static event RoadTriggerAction OnRoadCameraChange;
    public static event RoadTriggerAction OnRoadGood;
    public static event RoadTriggerAction OnRoadPreCinematic;
    public static event RoadTriggerAction OnAutoJump;
    public static event RoadTriggerAction OnReposition;
    public static event RoadTriggerAction OnRoadObstacleBoost;

    private void OnTriggerEnter(Collider other)
    {
        var charCol = other.GetComponent<CharacterCollider>();
        if (charCol != null)
        {
            // The switch has no default, so a trigger type without a case here raises no event but
            // can still deactivate below.
            switch (triggerType)
            {
                case RoadTriggerType.Exit:
                    OnRoadExited.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.Boost:
                    OnRoadBoost.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.Obstacle:
                    OnRoadObstacle.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.End:
                    OnRoadEnd.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.Cinematic:
                    OnRoadCinematic.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.CameraChange:
                    OnRoadCameraChange.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.Good:
                    OnRoadGood.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.AutoJump:
                    OnAutoJump.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.Reposition:
                    OnReposition.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
                case RoadTriggerType.ObstacleBoost:
                    OnRoadObstacleBoost.Invoke(gameObject, charCol.character, triggerTypeAdd);
                    break;
            }

            // Enemies can enter without using up the trigger; only a character not tagged
            // "RunnerEnemy" starts removal.
            if (destroyOnEnter && other.tag != "RunnerEnemy")
            {
                StartCoroutine(Deactivate());
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var charCol = other.GetComponent<CharacterCollider>();
        // Without destroyOnEnter, removal waits until the character leaves, so the collider stays
        // live for the whole crossing.
        if (charCol != null && !destroyOnEnter && other.tag != "RunnerEnemy")
        {
            StartCoroutine(Deactivate());
        }
    }

    public IEnumerator Deactivate()
    {
        //Disable collider to avoid mutiple trigger invokes
        foreach (var go in relatedTriggers)
        {
            if (null != go && go.GetComponent<Collider>() != null)
                go.GetComponent<Collider>().enabled = false;
        }

        if (gameObject.GetComponent<Collider>() != null)
            gameObject.GetComponent<Collider>().enabled = false;

        // The colliders are already off during this wait, so the objects stay visible but cannot
        // fire again.
        yield return new WaitForSeconds(timerDestroy);

        // Only Exit triggers remove themselves; the other types stay in the scene with their
        // collider disabled. SetActive(false) hides the object at once, because Destroy completes
        // only at the end of the frame.
        if (triggerType == RoadTriggerType.Exit)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        // This runs for every trigger type, after the same delay.
        foreach (var go in relatedDestroy)
        {
            if (null != go)
            {
                go.SetActive(false);
                Destroy(go);
            }
        }
    }
}
