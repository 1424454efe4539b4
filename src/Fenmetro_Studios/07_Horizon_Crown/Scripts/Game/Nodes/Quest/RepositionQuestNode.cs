/*
 * Moves the character to a destination transform through its body states. When a destinationArea
 * is set, the destination is first placed inside it. With randomized set, a box gets a random
 * point and a sphere a random point in a horizontal disc. Without randomized, the destination goes
 * to the area point closest to the character. The step reports done when the move finishes, or on
 * every Update if waitUntilRepositioned is off.
 */
using System;
using UnityEngine;

public class RepositionQuestNode : GameNode
{
    public Transform destination;
    public Collider destinationArea;
    public bool randomized;
    public bool waitUntilRepositioned = true;

    void OnEnable()
    {
        var character = GetCharacter();

        if (destinationArea)
        {
            if (randomized)
            {
                if (destinationArea is BoxCollider)
                {
                    BoxCollider boxCollider = (BoxCollider)destinationArea;

                    // In the box's local space, size (4,2,6) gives offsets within ±2, ±1 and ±3
                    // around the center, which TransformPoint then turns into world space.
                    Vector3 halfSize = boxCollider.size / 2f;

                    Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(-halfSize.x, halfSize.x),
                        UnityEngine.Random.Range(-halfSize.y, halfSize.y),
                        UnityEngine.Random.Range(-halfSize.z, halfSize.z)) + boxCollider.center;

                    destination.position = destinationArea.transform.TransformPoint(randomPosition);
                }
                else if (destinationArea is SphereCollider)
                {
                    // The disc is the radius around the collider's transform position, with y
                    // unchanged. Randomized colliders of any other shape leave the destination
                    // where it was.
                    var circle = UnityEngine.Random.insideUnitCircle * ((SphereCollider)destinationArea).radius;
                    destination.position = destinationArea.transform.position + new Vector3(circle.x, 0, circle.y);
                }
            }
            else
            {
                destination.position = destinationArea.ClosestPoint(character.transform.position);
            }
        }

        character.bodyController.states.Reposition(destination, OnRepositionDone);
    }

    void OnRepositionDone()
    {
        if (waitUntilRepositioned)
        {
            onStepDone(this);
        }
    }

    void Update()
    {
        if (!waitUntilRepositioned)
        {
            onStepDone(this);
        }
    }
}
