/*
 * Feeds the runner a fixed road list, chosen in Awake from the scene the session came from. On
 * start it waits for the enemy, parks the player and enemy at their starting lane points, and then
 * builds the first eleven roads, with triggers on the sixth and eleventh. When one of the minigame
 * characters reaches a trigger, five more roads from the list are added and the five oldest
 * removed, so the window length stays the same. nRoadSpawn counts roads actually spawned and is
 * the index of the next one to take; after TimerEnd nothing more is spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Fenmetro;
using Cinemachine;


public class RunnerLevelPredefinedGenerator : RunnerLevelGenerator
{
    [Header("Road Data")]
    public PredefinedRoadData levelDefinedRoadsCinematic;
    public PredefinedRoadData levelDefinedRoadsMultiplayer;

    private PredefinedRoadData levelDefinedRoads;

    public int nRoadSpawn;

    /// <summary>
    /// Coming from "MenuScene" selects the multiplayer road list; any other previous scene selects
    /// the cinematic one.
    /// </summary>
    private void Awake()
    {
        if(NonPersistentSingleton<BaseSystem>.Get().gameSession.previousScene.Equals("MenuScene"))
        {
            levelDefinedRoads = levelDefinedRoadsMultiplayer;
        }
        else
        {
            levelDefinedRoads = levelDefinedRoadsCinematic;
        }
    }

    public override IEnumerator StartGenerator()
    {
        nRoadSpawn = 0;
        Runner1MiniGame runnerGame = (Runner1MiniGame)minigameCore;
        yield return StartCoroutine(base.StartGenerator());

        yield return new WaitUntil(() => runnerGame.IsEnemyInitialized());

        // Both runners are snapped to their starting lane points and put in their wait state, so
        // they stay put until StartMovement sets them racing.
        MLPCharacter character = minigameCore.Characters[0];
        runnerStates = (Character.RunnerStates)character.bodyController.states;
        runnerStates.racing.GoTo(character1MovePoints[character1MovePointPos].position);
        runnerStates.racing.StartTo(character1MovePoints[character1MovePointPos].position);
        runnerStates.Wait(null);

        runnerStates = (Character.RunnerStates)runnerGame.GetEnemy().GetComponent<BodyController>().states;
        
        runnerStates.racing.GoTo(enemyMovePoints[enemyMovePointPos].position);
        runnerStates.racing.StartTo(enemyMovePoints[enemyMovePointPos].position);
        runnerStates.Wait(null);

        // Indices 0 to 10 are spawned in order, each only if the list is long enough. Only 5 and
        // 10 get triggers, so the player reaches the first trigger after crossing the initial
        // roads.
        if (levelDefinedRoads.levelRoads.Count > nRoadSpawn)
        {
            yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[0], false, false));
        }
        for (int i = 1; i < 5; i++)
        {
            if (levelDefinedRoads.levelRoads.Count > i)
            {
                yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[i], false, false));
            }
        }
        if (levelDefinedRoads.levelRoads.Count > 5)
        {
            yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[5], true, false));
        }
        for (int i = 6; i < 10; i++)
        {
            if (levelDefinedRoads.levelRoads.Count > i)
            {
                yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[i], false, false));
            }
        }
        if (levelDefinedRoads.levelRoads.Count > 10)
        {
            yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[10], true, false));
        }

        Debug.Log("Constuido");
    }

    public override void StartMovement()
    {
        base.StartMovement();
        Runner1MiniGame runnerGame = (Runner1MiniGame)minigameCore;
        runnerStates = (Character.RunnerStates)runnerGame.GetEnemy().GetComponent<BodyController>().states;
        runnerStates.SetCurrrent(runnerStates.racing);
    }

    /// <summary>
    /// Spawning and counting happen only before TimerEnd; afterwards the call finishes without
    /// adding a road, and nRoadSpawn stops advancing.
    /// </summary>
    protected override IEnumerator SpawnRoad(LevelRoad road, bool createTrigger = false, bool userDetectWhenOnCamera = true)
    {
        if(!bEndRoad)
        {
            yield return base.SpawnRoad(road, createTrigger, userDetectWhenOnCamera);
            
            nRoadSpawn++;
        }
        yield return null;
    }

    /// <summary>
    /// Objects that are not among minigameCore.Characters are ignored. For a match, up to five
    /// roads are appended with the fifth carrying the next trigger, and each is followed by
    /// removing the oldest road. With 11 roads on screen, 11 remain afterwards.
    /// </summary>
    public override IEnumerator SpawnRoadFromTrigger(GameObject character)
    {
        if (!bEndRoad)
        {
            foreach (MLPCharacter characterF in minigameCore.Characters)
            {
                if (character.gameObject == characterF.gameObject)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (levelDefinedRoads.levelRoads.Count > nRoadSpawn)
                        {
                            yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[nRoadSpawn], false, true));
                            DestroyLastRoad();
                        }
                    }
                    if (levelDefinedRoads.levelRoads.Count > nRoadSpawn)
                    {
                        yield return StartCoroutine(SpawnRoad(levelDefinedRoads.levelRoads[nRoadSpawn], true, true));
                        DestroyLastRoad();
                    }
                    break;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// nRoadSpawn is reset as well, so the next run starts again from the top of the road list.
    /// </summary>
    public override void FinishGenerator()
    {
        base.FinishGenerator();
        nRoadSpawn = 0;
    }
}
