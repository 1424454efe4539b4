/*
 * Runs a two-player flying level in which player 2 has a separate lane: its own scroll speed,
 * boost, brake and stop timers, move points and camera shake, while calls for player 1 go to the
 * base generator. StartGenerator lays two start roads per player, then one random road group that
 * both players share. Groups are recorded in spawnedRoads and indexed by each player's road count,
 * so a player who falls behind later replays the group the leading player drew. When a character
 * hits a trigger, SpawnRoadFromTrigger either extends that player's track or, once the minigame
 * duration has run out and the player is not behind, places the end road. Update recomputes player
 * 2's speed each frame and moves scenarioToMove2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class DashThroughTheSkyLevelProceduralGenerator : FlyingLevelGenerator
{
    [Header("Road Data")]
    [SerializeField] private SingleRoadData startRoad1 = default;
    [SerializeField] private SingleRoadData startRoad2 = default;
    [SerializeField] private List<TwoPlayersLevelRoad> randomRoadGroups = default;
    [SerializeField] private TwoPlayersLevelRoad endRoad = default;
    [Header("Timer Stop Generation")]
    [SerializeField] private int timerStopGeneration = 10;

    /// <summary>
    /// Roads spawned so far for each player, counted in SpawnRoad; a player's count is also the
    /// index in spawnedRoads of the group that player gets next.
    /// </summary>
    private int spawnedRoadsN1 = 0;
    private int spawnedRoadsN2 = 0;
    /// <summary>
    /// Road groups in spawn order, shared by both players; indices 0 and 1 hold null for the start
    /// roads.
    /// </summary>
    List<TwoPlayersLevelRoad> spawnedRoads = new List<TwoPlayersLevelRoad>();

    private int character2MovePointPos = 0;
    List<Transform> character2MovePoints = new List<Transform>();

    List<LevelRoadType> availableRoadTypes = new List<LevelRoadType>();
    List<LevelRoad> allowedRoads = new List<LevelRoad>();

    /// <summary>
    /// Player 2 counterparts of the base class speed state, kept in step by Update, Decelerate,
    /// ResetCustomSpeed and AddCustomSpeed.
    /// </summary>
    protected float speedScenario2 = 0f;
    protected float timerDecelerate2 = 0f;
    public float timerBoost2 = 0f;
    float timeLerpCustomSpeed2 = 1f;
    public float customSpeedValue2 = 0f;
    float timerStoppedScenario2 = 0f;
    bool bStopScenario2 = false;
    float timeStopScenarioValue2 = 0;

    float lerpCustomSpeedTimer2 = 0f;
    protected bool bBrake2 = false;

    private LevelRoad levelRoadToSpawn;
    private LevelRoad levelRoadToSpawn2;
    private int randomN;
    private int randomN2;


    List<Transform> cc1MovePoints = new List<Transform>();
    List<Transform> cc2MovePoints = new List<Transform>();

    public override IEnumerator StartGenerator()
    {
        spawnedRoads = new List<TwoPlayersLevelRoad>();

        // The base start must finish first, because the loop below indexes the move point lists
        // for both characters.
        yield return StartCoroutine(base.StartGenerator());

        //START FLYING
        int nCharacter = 0;
        // Characters are numbered from 1 in list order, and each is sent to its current move
        // point.
        foreach (MLPCharacter character in minigameCore.Characters)
        {
            nCharacter++;
            Character.DashThroughTheSkyStates f = (Character.DashThroughTheSkyStates)character.bodyController.states;
            f.SetCurrrent(f.flying);
            if (nCharacter == 1)
            {
                f.flying.GoTo(character1MovePoints[character1MovePointPos].position);
                f.flying.StartTo(character1MovePoints[character1MovePointPos].position);
            }
            else if (nCharacter == 2)
            {
                f.flying.GoTo(character2MovePoints[character2MovePointPos].position);
                f.flying.StartTo(character2MovePoints[character2MovePointPos].position);
            }

        }

        //VARIABLES RESET
        bBrake2 = false;

        speedScenario2 = speedStartScenario;
        spawnedRoadsN1 = 0;
        spawnedRoadsN2 = 0;
        // After these four calls each count is 2, so the next road for either player sits at index
        // 2 of spawnedRoads.
        yield return StartCoroutine(SpawnRoad(1, startRoad1.levelRoad, player1Layer, false, false));
        yield return StartCoroutine(SpawnRoad(2, startRoad2.levelRoad, player2Layer, false, false));
        yield return StartCoroutine(SpawnRoad(1, startRoad1.levelRoad, player1Layer, false, false));
        yield return StartCoroutine(SpawnRoad(2, startRoad2.levelRoad, player2Layer, false, false));

        // These placeholders line up spawnedRoads with the counts, so a player's k-th road after
        // the start roads uses group index k.
        spawnedRoads.Add(null);
        spawnedRoads.Add(null);

        // The loop runs once; randomN2 copies randomN so both players begin with the same group,
        // which ends up at index 2.
        for (int i = 0; i < 1; i++)
        {
            randomN = Random.Range(0, randomRoadGroups.Count);
            randomN2 = randomN;
            spawnedRoads.Add(randomRoadGroups[randomN]);

            levelRoadToSpawn = randomRoadGroups[randomN].levelRoad1P;
            yield return StartCoroutine(SpawnRoad(1, levelRoadToSpawn, player1Layer, false, false));

            levelRoadToSpawn2 = randomRoadGroups[randomN2].levelRoad2P;
            yield return StartCoroutine(SpawnRoad(2, levelRoadToSpawn2, player2Layer, false, false));
        }
    }

    public override void StartMovement()
    {
        base.StartMovement();
        // Only in multiplayer does a second character exist to put into the flying state.
        if (minigameCore.Mode == MinigamePlayersType.multiplayer)
        {
            Character.DashThroughTheSkyStates f = (Character.DashThroughTheSkyStates)minigameCore.Characters[1].bodyController.states;
            f.SetCurrrent(f.flying);
        }
    }

    public override void Update()
    {
        base.Update();

        // While the game is ended or paused, player 2's speed and scenery stay frozen.
        if (!bEnd && !bPaused)
        {
            //CUSTOM SPEED
            if (timerStoppedScenario2 > 0)
            {
                // While a stop is active the boost easing is held, and GetMovementVector2 scales
                // down the movement instead.
                timerStoppedScenario2 -= Time.smoothDeltaTime;
                timerStoppedScenario2 = Mathf.Clamp(timerStoppedScenario2, 0, Mathf.Infinity);
            }
            else
            {
                // Easing progress toward the target custom speed runs from 0 to 1 over
                // timeLerpCustomSpeed2 seconds.
                lerpCustomSpeedTimer2 += Time.smoothDeltaTime / timeLerpCustomSpeed2;
                if (lerpCustomSpeedTimer2 > 1)
                    lerpCustomSpeedTimer2 = 1;


                if (timerBoost2 > 0)
                {
                    customSpeedValue2 = Mathf.Lerp(customSpeedValue2, 1, lerpCustomSpeedTimer2);
                    timerBoost2 -= Time.smoothDeltaTime;
                    if (timerBoost2 <= 0)
                    {
                        // Resetting when the boost expires makes the fall back to 0 ease again
                        // from the start.
                        lerpCustomSpeedTimer2 = 0;
                    }
                }
                else
                {
                    customSpeedValue2 = Mathf.Lerp(customSpeedValue2, 0, lerpCustomSpeedTimer2);
                }
            }

            // customSpeedValue2 blends between start and end speed, e.g. start 10, end 20 and
            // value 0.5 give 15.
            speedScenario2 = Mathf.Lerp(speedStartScenario, speedEndScenario, customSpeedValue2);

            if (bBrake2)
            {
                timerDecelerate2 -= Time.smoothDeltaTime;
                if (timerDecelerate2 < 0)
                    timerDecelerate2 = 0;
                // The brake pulls speed toward half the start speed over one second as
                // timerDecelerate2 drops from 1; with 15 and start 10, after 0.5 s this gives
                // Lerp(15, 5, 0.5) = 10.
                speedScenario2 = Mathf.Lerp(speedScenario2, speedStartScenario / 2, 1 - timerDecelerate2);
            }
            else
            {
                timerDecelerate2 = 0;
            }

            // The scenery moves rather than the character, so player 2's world slides backward
            // along Z.
            scenarioToMove2.transform.position += GetMovementVector2();

            int nCharacter = 0;
            foreach (MLPCharacter character in minigameCore.Characters)
            {
                nCharacter++;
                if (nCharacter == 2)
                {
                    Character.DashThroughTheSkyStates s = (Character.DashThroughTheSkyStates)character.bodyController.states;

                    float multiplierFlyingAnimValue = 1f;
                    // The check avoids dividing by zero; otherwise the animation runs 1.0 times at
                    // start speed up to 1.3 times at end speed, e.g. 1.15 at speed 15 for a 10 to
                    // 20 range.
                    if (speedEndScenario != speedStartScenario)
                    {
                        multiplierFlyingAnimValue = 1 + ((speedScenario2 - speedStartScenario) / (speedEndScenario - speedStartScenario) * 0.3f);
                    }
                    s.flying.MultiplyAnimSpeed(multiplierFlyingAnimValue);
                }
            }
        }
    }

    public Vector3 GetMovementVector2()
    {
        if (timerStoppedScenario2 > 0)
        {
            // During a stop, speed is scaled by the elapsed fraction, e.g. total 0.25 s with 0.2 s
            // left gives 0.2 of the speed. Update recomputes speedScenario2 on the next frame, so
            // the scaling does not build up.
            speedScenario2 *= (1 - timerStoppedScenario2 / timeStopScenarioValue2);
        }
        float distance = Time.smoothDeltaTime * speedScenario2;
        // Distance for this frame along negative Z, the direction in which the scenery scrolls.
        return -(Vector3.forward * distance);
    }

    public override void Decelerate(int nCharacter, bool decelerate)
    {
        if (nCharacter == 1)
        {
            base.Decelerate(nCharacter, decelerate);
        }
        else
        {
            // The deceleration timer restarts at 1 both when the brake turns on and when it turns
            // off.
            bBrake2 = decelerate;
            timerDecelerate2 = 1;
        }
    }
    protected override IEnumerator SpawnRoad(int nCharacter, LevelRoad road, int layer, bool createTrigger = false, bool userDetectWhenOnCamera = true)
    {
        // Once the end road is placed, no more roads are counted or spawned.
        if (!bEndRoad)
        {
            if (nCharacter == 1)
            {
                spawnedRoadsN1++;
            }
            else
            {
                spawnedRoadsN2++;
            }
            // The count goes up before the base spawn, so SpanRoadNotFinish reads counts that
            // already include this road.
            yield return StartCoroutine(base.SpawnRoad(nCharacter, road, layer, createTrigger, userDetectWhenOnCamera));
        }
         yield return null;
    }

    public override IEnumerator SpawnRoadFromTrigger(GameObject character)
    {
        Debug.Log("SpawnRoadFromTrigger");
        if (!bEndRoad)
        {
            int nCharacter = 0;
            // The trigger's character is matched to its player number by its position in
            // minigameCore.Characters.
            foreach (MLPCharacter characterMLP in minigameCore.Characters)
            {
                nCharacter++;
                if (character.gameObject == characterMLP.gameObject)
                {


                    // While time remains, the track keeps extending; break leaves the search once
                    // the player is found.
                    if (((DashThroughTheSkyMiniGame)minigameCore).GetDuration() > 0)
                    {
                        yield return StartCoroutine(SpanRoadNotFinish(nCharacter));

                        break;
                    }
                    else
                    {
                        if (nCharacter == 1)
                        {
                            // A player behind the other still gets the groups already drawn, so
                            // both tracks match before either gets the end road.
                            if (spawnedRoadsN1 < spawnedRoadsN2)
                            {
                                yield return StartCoroutine(SpanRoadNotFinish(nCharacter));
                                break;
                            }
                            // The end group is recorded so the other player's count can still
                            // index it.
                            spawnedRoads.Add(endRoad);
                            yield return StartCoroutine(SpawnRoad(nCharacter, endRoad.levelRoad1P, player1Layer, false, false));
                            break;
                        }
                        else
                        {
                            if (spawnedRoadsN2 < spawnedRoadsN1)
                            {
                                yield return StartCoroutine(SpanRoadNotFinish(nCharacter));
                                break;
                            }
                            spawnedRoads.Add(endRoad);
                            yield return StartCoroutine(SpawnRoad(nCharacter, endRoad.levelRoad2P, player2Layer, false, false));
                            break;
                        }
                    }
                }
            }
        }
        yield return null;
    }
    
    IEnumerator SpanRoadNotFinish(int nCharacter)
    {
        // DestroyAllRoadsBut(nCharacter, 1) runs before this player's next road is added.
        DestroyAllRoadsBut(nCharacter, 1);

        if (nCharacter == 1)
        {
            Debug.Log("1p: " + spawnedRoadsN1 + "  " + spawnedRoadsN2);
            // Behind: replay the group the other player already got at this index. Level or ahead:
            // draw a new group and append it. E.g. with counts 4 and 3, player 2 replays
            // spawnedRoads[3].
            if (spawnedRoadsN1 < spawnedRoadsN2)
            {
                yield return StartCoroutine(SpawnRoad(nCharacter, spawnedRoads[spawnedRoadsN1].levelRoad1P, player1Layer, false, false));
            }
            else
            {
                randomN = Random.Range(0, randomRoadGroups.Count);
                levelRoadToSpawn = randomRoadGroups[randomN].levelRoad1P;
                spawnedRoads.Add(randomRoadGroups[randomN]);
                yield return StartCoroutine(SpawnRoad(nCharacter, levelRoadToSpawn, player1Layer, false, false));
            }

        }
        else
        {
            Debug.Log("2p: " + spawnedRoadsN1 + "  " + spawnedRoadsN2);
            if (spawnedRoadsN2 < spawnedRoadsN1)
            {
                yield return StartCoroutine(SpawnRoad(nCharacter, spawnedRoads[spawnedRoadsN2].levelRoad2P, player2Layer, false, false));
            }
            else
            {
                randomN2 = Random.Range(0, randomRoadGroups.Count);
                Debug.Log("2p RoadN: " + randomN2);
                levelRoadToSpawn2 = randomRoadGroups[randomN2].levelRoad2P;
                spawnedRoads.Add(randomRoadGroups[randomN2]);
                yield return StartCoroutine(SpawnRoad(nCharacter, levelRoadToSpawn2, player2Layer, false, false));
            }
        }
    }

    public override void TimerEnd()
    {
        base.TimerEnd();
        availableRoadTypes.Clear();
        // After base handling, end is left as the only road type in availableRoadTypes.
        availableRoadTypes.Add(LevelRoadType.end);
    }
    protected override void SpawnMovePoints()
    {
        Vector3 pos = transform.position;
        // Any earlier move point object is destroyed before a new one is made, so only one exists
        // at a time.
        if (roadPoints != null) Destroy(roadPoints);
        roadPoints = Instantiate(roadMovePoints, pos, Quaternion.identity, transform.parent);

        RoadMovePointsDashThroughTheSky roadMovePointsLT = roadPoints.GetComponent<RoadMovePointsDashThroughTheSky>();

        //CHARACTER 1 POINTS
        cc1MovePoints.Clear();
        // Each player's points are built as left, centre, then right lists joined into one list,
        // so a move point index runs across all three lanes.
        for (int i = 0; i < roadMovePointsLT.character1MovePointsL.Count; i++)
        {
            cc1MovePoints.Add(roadMovePointsLT.character1MovePointsL[i]);
        }

        for (int i = 0; i < roadMovePointsLT.character1MovePointsC.Count; i++)
        {
            cc1MovePoints.Add(roadMovePointsLT.character1MovePointsC[i]);
        }

        for (int i = 0; i < roadMovePointsLT.character1MovePointsR.Count; i++)
        {
            cc1MovePoints.Add(roadMovePointsLT.character1MovePointsR[i]);
        }

        // The base list now refers to the same object as cc1MovePoints, so a later Clear also
        // empties it until the loop refills it.
        character1MovePoints = cc1MovePoints;


        // Each player starts at index 1 of the combined list, not 0.
        character1MovePointPos = 1;

        //CHARACTER 2 POINTS
        cc2MovePoints.Clear();
        for (int i = 0; i < roadMovePointsLT.character2MovePointsL.Count; i++)
        {
            cc2MovePoints.Add(roadMovePointsLT.character2MovePointsL[i]);
        }

        for (int i = 0; i < roadMovePointsLT.character2MovePointsC.Count; i++)
        {
            cc2MovePoints.Add(roadMovePointsLT.character2MovePointsC[i]);
        }

        for (int i = 0; i < roadMovePointsLT.character2MovePointsR.Count; i++)
        {
            cc2MovePoints.Add(roadMovePointsLT.character2MovePointsR[i]);
        }

        character2MovePoints = cc2MovePoints;

        character2MovePointPos = 1;


        //CAMERA GROUP TARGET
        targetGroup.m_Targets = new CinemachineTargetGroup.Target[minigameCore.Characters.Count + 1];
        CinemachineTargetGroup.Target targetObject;
        targetObject.target = roadMovePointsLT.cameraFollowPoint;
        targetObject.weight = 1;
        targetObject.radius = 0.1f;

        targetGroup.m_Targets[0] = targetObject;

        targetObject.target = minigameCore.Characters[0].transform;
        targetObject.weight = 1;
        targetObject.radius = 0.1f;

        targetGroup.m_Targets[1] = targetObject;

        if (minigameCore.Mode == MinigamePlayersType.multiplayer)
        {
            targetObject.target = minigameCore.Characters[1].transform;
            targetObject.weight = 1;
            targetObject.radius = 0.1f;

            targetGroup.m_Targets[2] = targetObject;
        }

    }

    public override IEnumerator ChangeVcamIE(bool cinematic, int nCam, float timerWait, float timerReturnNormalCam)
    {
        // The base camera change is not awaited; player 2's brake is released only once player 1's
        // brake flag clears.
        StartCoroutine(base.ChangeVcamIE(cinematic, nCam, timerWait, timerReturnNormalCam));
        while (bBrake)
        {
            yield return null;
        }
        bBrake2 = false;
    }


    public override IEnumerator StartShake(int nCharacter, float intensity, float time)
    {
        if (nCharacter == 1)
        {
            // Player 1 shakes through the base coroutine, which is started without waiting.
            StartCoroutine(base.StartShake(nCharacter, intensity, time));
            yield return null;
        }
        else
        {

            float shakeTimer = 0;
            CinemachineVirtualCamera cam = virtualMainCam2;
            // Player 2 shakes its own camera through the noise amplitude, which is set back to 0
            // when the time runs out.
            CinemachineBasicMultiChannelPerlin _cbmcp = cam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            _cbmcp.m_AmplitudeGain = intensity;
            shakeTimer = time;
            while (shakeTimer > 0)
            {
                shakeTimer -= Time.deltaTime;
                if (shakeTimer <= 0)
                {
                    _cbmcp.m_AmplitudeGain = 0;
                }
                yield return null;
            }

            yield return null;
        }

    }

    public override void MoveCharacterFromTrigger(int nCharacter, Character.DashThroughTheSkyFlying flying, int triggerAdd)
    {
        // The base call runs first, so the end check below only limits player 2's movement.
        base.MoveCharacterFromTrigger(nCharacter, flying, triggerAdd);

        if (bEnd)
            return;

        if (nCharacter == 2)
        {
            character2MovePointPos += triggerAdd;
            // The index is clamped to the list, e.g. position 1 with triggerAdd -3 ends at 0.
            character2MovePointPos = Mathf.Clamp(character2MovePointPos, 0, character2MovePoints.Count - 1);
            flying.GoTo(character2MovePoints[character2MovePointPos].position);
        }
    }
    public override int GetCharacterMovePointPos(int nCharacter)
    {
        switch (nCharacter)
        {
            case 1:
                return character1MovePointPos;
            case 2:
                return character2MovePointPos;
            default:
                // Player numbers other than 1 and 2 go to the base class.
                return base.GetCharacterMovePointPos(nCharacter);
        }
    }

    public override void ResetCustomSpeed(int nCharacter, float timeStopScenario = 0.25f, bool stopScenario = false)
    {
        if (nCharacter == 1)
        {
            base.ResetCustomSpeed(nCharacter, timeStopScenario, stopScenario);
        }
        else
        {
            lerpCustomSpeedTimer2 = 0;
            // This value is the divisor used during stops in GetMovementVector2, and it is stored
            // even when no stop begins.
            timeStopScenarioValue2 = timeStopScenario;
            bStopScenario2 = stopScenario;
            if (bStopScenario2)
            {
                timerStoppedScenario2 = timeStopScenario;
            }

            // Clearing the boost makes Update ease customSpeedValue2 back toward 0 instead of
            // setting it at once.
            timerBoost2 = 0;
        }
    }
    public override void AddCustomSpeed(int nCharacter, float timer, float timerMax, float tLCS)
    {
        if (nCharacter == 1)
        {
            base.AddCustomSpeed(nCharacter, timer, timerMax, tLCS);
        }
        else
        {

            timeLerpCustomSpeed2 = tLCS;
            // The easing restarts only when no boost is running, so adding to an active boost
            // keeps its progress.
            if (timerBoost2 <= 0)
            {
                lerpCustomSpeedTimer2 = 0;
            }
            timerBoost2 += timer;
            // Boost time adds up but is capped, e.g. 1.5 s plus 2 s with a maximum of 3 gives 3.
            if (timerBoost2 > timerMax)
            {
                timerBoost2 = timerMax;
            }
        }
    }
    public override float GetCustomSpeedTimer(int nCharacter)
    {
        if (nCharacter == 1)
        {
            return base.GetCustomSpeedTimer(nCharacter);
        }
        else
        {
            // Remaining boost time for player 2.
            return timerBoost2;
        }
    }

    public override float GetSpeedScenario(int nCharacter)
    {
        if (nCharacter == 1)
        {
            return base.GetSpeedScenario(nCharacter);
        }
        else
        {
            return speedScenario2;
        }
    }

    public override float GetCustomSpeedValue(int nCharacter)
    {
        if (nCharacter == 1)
        {
            return base.GetCustomSpeedValue(nCharacter);
        }
        else
        {
            return customSpeedValue2;
        }
    }

    public override void FinishGenerator()
    {
        base.FinishGenerator();
        // Player 2's scenery returns to the origin, and its move point goes back to index 1 when
        // points exist.
        scenarioToMove2.transform.position = Vector3.zero;
        if (character2MovePoints != null && character2MovePoints.Count > 0)
        {
            character2MovePointPos = 1;
        }
    }

    public override bool GetScenarioStopped(int nCharacter)
    {
        if (nCharacter == 1)
        {
            return base.GetScenarioStopped(nCharacter);
        }
        else
        {
            // A stop is active while time remains on player 2's stop timer.
            return timerStoppedScenario2 > 0;
        }
    }
    public override bool GetPlayerStop(int nCharacter, float timerResumePlayerStop)
    {
        if (nCharacter == 1)
        {
            return base.GetPlayerStop(nCharacter, timerResumePlayerStop);
        }
        else
        {
            // True only while more stop time remains than the threshold, e.g. 0.2 s left against
            // 0.1 gives true.
            return timerStoppedScenario2 > timerResumePlayerStop;
        }
    }
}
