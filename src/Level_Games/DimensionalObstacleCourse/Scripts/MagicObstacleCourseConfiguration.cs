/*
 * Holds the settings for one obstacle-course round and records, on Awake, the starting pose of
 * each rigidbody under obstaclesParent. ToggleObjects shows or hides the listed objects. When
 * showing them, it puts every recorded obstacle back to its start pose so a new round begins with
 * the course restored. AdjustAmount passes courseCollectiblesAmount to the collectibles parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagicObstacleCourseConfiguration: MonoBehaviour
{
    public MissionScreenData missionData;
    public List<GameObject> objectsToHide = new List<GameObject>();
    public GameObject obstaclesParent;
    public Collectibles collectiblesParent;
    [Range(1, 999)]
    public int courseTime = 15;
    [Range(1, 500)]
    public int courseCollectiblesAmount = 150;
    private List<PhysicObstacle> physicObstacles = new List<PhysicObstacle>();

    void Awake()
    {
        // GetComponentsInChildren skips inactive children by default, so only obstacles active at
        // Awake are recorded.
        Rigidbody[] childsWithRigidbody = obstaclesParent.GetComponentsInChildren<Rigidbody>();
        foreach(Rigidbody child in childsWithRigidbody)
        {
            physicObstacles.Add(new PhysicObstacle(child.transform, child.transform.position, child.transform.rotation));
        }
    }
    public void AdjustAmount()
    {
        collectiblesParent.AdjustAmountOfCollectibles(courseCollectiblesAmount);
    }
    public void ToggleObjects(bool active)
    {
        foreach (GameObject go in objectsToHide)
        {
            go.SetActive(active);
        }

        if (active)
        {
            RepositionObstacles();
        }
    }

    private void RepositionObstacles() 
    {
        foreach (PhysicObstacle physicObstacle in physicObstacles) 
        {
            physicObstacle.Reposition();
        }
    }

    /// <summary>
    /// Holds a Transform reference, so copies of the struct made in foreach still act on the same
    /// scene object.
    /// </summary>
    private struct PhysicObstacle
    {
        private Transform obstacle;
        private Vector3 originalPosition;
        private Quaternion originalRotation;

        public PhysicObstacle(Transform g, Vector3 p, Quaternion q)
        {
            obstacle = g;
            originalPosition = p;
            originalRotation = q;
        }

        /// <summary>
        /// Only position and rotation are restored. Rigidbody velocities are not touched here.
        /// </summary>
        public void Reposition() 
        {
            obstacle.position = originalPosition;
            obstacle.rotation = originalRotation;
        }
    }
}
