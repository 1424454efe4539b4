/*
 * Holds per-road transforms for both characters, the enemy, camera following and the enemy's final
 * position; it has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadMovePoints : MonoBehaviour
{
    public List<Transform> character1MovePoints = new List<Transform>();
    public List<Transform> character2MovePoints = new List<Transform>();
    public List<Transform> enemyMovePoints = new List<Transform>();
    public Transform cameraFollowPoint;
    public Transform enemyFinalMovePoint;
}
