/*
 * Builds a single player's flying course from a predefined list of roads, then keeps extending it
 * with random road groups whenever the minigame reports a road trigger. Once the minigame's
 * remaining duration is zero, it appends the end road instead. StartGenerator resets the counters,
 * runs the base setup and sends the first character to its current move point before spawning the
 * predefined roads in order. Every spawn passes through SpawnRoad, which does nothing once the
 * base class's bEndRoad flag is set. SpawnMovePoints rebuilds the lane points and the camera
 * target group from a freshly instantiated move-point prefab.
 */
using System.Collections;
using UnityEngine;
using Cinemachine;
using Character;

public class DashThroughTheSkyLevelPredefinedGenerator : FlyingLevelGenerator
{
	[Header("Road Data")]
	public PredefinedRoadData levelDefinedRoads;

	[SerializeField]
	private System.Collections.Generic.List<SingleRoadData> randomRoadGroups;
	[SerializeField]
	private SingleRoadData endRoad;

	/// <summary>
	/// Counts only roads actually spawned through SpawnRoad, and is reset to zero on start and
	/// finish.
	/// </summary>
	public int nRoadSpawn;
	/// <summary>
	/// False until the first trigger-driven spawn, which lets that first spawn keep a larger set of
	/// older roads.
	/// </summary>
	private bool spawnedFromTrigger;

	[Header("Timer Stop Generation")]
	[SerializeField]
	private int timerStopGeneration = 10;

	public override IEnumerator StartGenerator()
    {
		nRoadSpawn = 0;
		spawnedFromTrigger = false;
		yield return StartCoroutine(base.StartGenerator());

		DashThroughTheSkyStates bodyState = minigameCore.Characters[0].bodyController.states as DashThroughTheSkyStates;
		bodyState.flying.GoTo(character1MovePoints[character1MovePointPos].position);
		bodyState.flying.StartTo(character1MovePoints[character1MovePointPos].position);
		bodyState.Wait(null);

		for (int i = 0; i < levelDefinedRoads.levelRoads.Count; i++)
		{
			// Only the road ten from the end gets createTrigger set; with 25 roads that is index
			// 15, and with fewer than 10 roads no index matches.
			if(i == levelDefinedRoads.levelRoads.Count - 10)
			{
				yield return StartCoroutine(SpawnRoad(1, levelDefinedRoads.levelRoads[i], player1Layer, true, false));
			}
			else
			{
				yield return StartCoroutine(SpawnRoad(1, levelDefinedRoads.levelRoads[i], player1Layer, false, false));
			}
			
		}
	}

	private System.Collections.Generic.List<Transform> cc1MovePoints = new System.Collections.Generic.List<Transform>();

	protected override IEnumerator SpawnRoad(int nCharacter, LevelRoad road, int layermask, bool createTrigger = false, bool userDetectWhenOnCamera = true)
    {
		
		// Once bEndRoad is set, the call yields one frame and spawns nothing, so nRoadSpawn stops
		// growing.
		if(!bEndRoad)
		{
			yield return StartCoroutine(base.SpawnRoad(nCharacter, road, layermask, createTrigger, userDetectWhenOnCamera));
			nRoadSpawn++;
		}

		yield return null;
    }

	public override IEnumerator SpawnRoadFromTrigger(GameObject character)
    {
		if(!bEndRoad)
        {
			// The remaining duration decides between extending the course and closing it with the
			// end road.
			if((minigameCore as DashThroughTheSkyMiniGame).GetDuration() > 0f)
			{
				// Random.Range with int bounds excludes the upper bound, so any group can be
				// chosen; the list must not be empty.
				yield return StartCoroutine(SpawnRoad(1, randomRoadGroups[Random.Range(0, randomRoadGroups.Count)].levelRoad, player1Layer, false, true));

				if(!spawnedFromTrigger)
				{
					// The first trigger keeps 12 roads and every later trigger keeps 2.
					DestroyAllRoadsBut(1, 12);
				}
				else
				{
					DestroyAllRoadsBut(1, 2);
				}
				
				spawnedFromTrigger = true;
			}
			else
            {
				// Repeats on each further trigger until the base class sets bEndRoad.
				yield return StartCoroutine(SpawnRoad(1, endRoad.levelRoad, player1Layer, false, true));
			}
			
		}

		yield return null;
	}

    protected override void SpawnMovePoints()
    {
		Vector3 newPos = this.transform.position;
		
		// Removes the previous move-point instance so only one set exists under the parent.
		if (roadPoints != null)
			Destroy(roadPoints);

		roadPoints = Instantiate(roadMovePoints, newPos, Quaternion.identity, this.transform.parent);
		RoadMovePointsDashThroughTheSky movePoints = roadPoints.GetComponent<RoadMovePointsDashThroughTheSky>();

		// Lanes are concatenated as left, then centre, then right, so a lane offset becomes a
		// plain list index.
		cc1MovePoints.Clear();
		for (int i = 0; i < movePoints.character1MovePointsL.Count; i++)
		{
			cc1MovePoints.Add(movePoints.character1MovePointsL[i]);
		}

		for (int i = 0; i < movePoints.character1MovePointsC.Count; i++)
		{
			cc1MovePoints.Add(movePoints.character1MovePointsC[i]);
		}

		for (int i = 0; i < movePoints.character1MovePointsR.Count; i++)
		{
			cc1MovePoints.Add(movePoints.character1MovePointsR[i]);
		}
		character1MovePoints = cc1MovePoints;

		// Index 1 of the concatenated list; with one point per lane this is the centre point.
		character1MovePointPos = 1;
		

		// Replaces all camera targets with two equally weighted ones: the prefab's follow point
		// and the first character.
		targetGroup.m_Targets = new CinemachineTargetGroup.Target[2];
		CinemachineTargetGroup.Target newTarget;
		newTarget.target = movePoints.cameraFollowPoint;
		newTarget.weight = 1;
		newTarget.radius = 1;
		targetGroup.m_Targets[0] = newTarget;
		newTarget.target = minigameCore.Characters[0].transform;
		newTarget.weight = 1;
		newTarget.radius = 1;
		targetGroup.m_Targets[1] = newTarget;

	}

	public override void FinishGenerator()
    {
		base.FinishGenerator();
		nRoadSpawn = 0;
	}
}
