/*
 * Data holder filled in the inspector: two camera follow points and, for each of two characters,
 * separate L, C and R lists of move points. It has no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class RoadMovePointsDashThroughTheSky : MonoBehaviour
{
  public Transform cameraFollowPoint;
  public Transform cameraFollowPoint2;
  public List<Transform> character1MovePointsL = new List<Transform>();
  public List<Transform> character1MovePointsC = new List<Transform>();
  public List<Transform> character1MovePointsR = new List<Transform>();
  public List<Transform> character2MovePointsL = new List<Transform>();
  public List<Transform> character2MovePointsC = new List<Transform>();
  public List<Transform> character2MovePointsR = new List<Transform>();
}
