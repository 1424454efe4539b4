/*
 * Drives an endless-runner level in which the characters hold their ground and the scenery slides
 * toward -Z each frame at a speed that ramps from speedStartScenario to speedEndScenario,
 * optionally blended down by a brake. Roads are loaded from Addressable references and chained end
 * to end, each placed at the previous road's union end point; they are kept in levelRoads with
 * their triggers in levelTriggers. A move-points prefab supplies the lane positions that
 * characters and the enemy are sent to by trigger calls, and the camera target groups. Cinematic
 * cuts work by raising one virtual camera's priority, pausing the run while a PlayableDirector
 * plays. The list created in OnEnable must exist before SpawnRoad runs, and StartGenerator must
 * run before StartMovement unpauses the scroll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

/// <summary>
/// Selects how SpawnRoad dresses a road: normal and end use the intersection art path, every other
/// value uses the plain art path, and bunny also wires up the road's BunnyJump children.
/// </summary>
public enum LevelRoadType
{
    normal,
    bump,
    dog,
    intersectionStart,
    intersectionEnd,
    end,
    bunny,
    first,
    obstacle,
    boost,
    superBoost1,
    superBoost2,
    superBoostAll,
    rightTurn
}


public class RunnerLevelGenerator : MonoBehaviour
{
    [SerializeField] protected MinigameCore<Score> minigameCore = null;
    [SerializeField] protected RoadArtBase roadArtBase = null;
    [SerializeField] protected Camera cam = null;
    [SerializeField] protected CinemachineTargetGroup targetGroup = null;
    [SerializeField] protected CinemachineTargetGroup introTargetGroup = null;
    [SerializeField] protected List<CinemachineVirtualCamera> virtualCinematicCameras = null;
    /// <summary>
    /// The virtual camera currently holding priority 10; the rest sit at 0 so Cinemachine picks
    /// this one.
    /// </summary>
    private CinemachineVirtualCamera actualVirtualCamera = null;
    [SerializeField] private CinemachineVirtualCamera introVirtualCamera = null;
    [SerializeField] private CinemachineVirtualCamera introVirtualCamera2P = null;
    [SerializeField] protected List<CinemachineVirtualCamera> virtualChangeCameras = null;

    protected Character.RunnerStates runnerStates;

    [SerializeField] protected Transform scenarioToMove = null;
    [SerializeField] protected Transform scenarioParent = null;
    [SerializeField] protected Transform othersParent = null;
    public List<GameObject> levelRoads = new List<GameObject>();
    public List<GameObject> levelTriggers = new List<GameObject>();

    [Header("Road Data")]
    [SerializeField] protected GameObject roadMovePoints;
    /// <summary>
    /// When true the speed follows elapsed time along the ramp; when false it sits at
    /// customSpeedValue (0..1) between the start and end speeds.
    /// </summary>
    protected bool automaticSpeed = true;
    protected LevelRoad lastRoad;
    protected int percentageMinigame;

    protected float customSpeedValue;
    protected float speedStartScenario;
    protected float speedEndScenario;
    protected float speedScenario;
    /// <summary>
    /// timeSpeedChange is the ramp length in seconds and the divisor in Update, so it must be
    /// nonzero; timerSpeedScenario is the elapsed ramp time clamped to it; timerDecelerate counts 1
    /// down to 0 during a brake.
    /// </summary>
    protected float timeSpeedChange;
    protected float timerSpeedScenario;
    protected float timerDecelerate;

    protected GameObject roadPoints;
    protected List<Transform> character1MovePoints = new List<Transform>();
    /// <summary>
    /// Index into character1MovePoints for the player; MoveCharacterFromTrigger shifts it and
    /// Update uses it to scale the racing animation.
    /// </summary>
    protected int character1MovePointPos;
    protected List<Transform> enemyMovePoints = new List<Transform>();
    protected int enemyMovePointPos;
    protected Transform enemyFinalPoint;
    protected bool bEndRoad;
    protected bool bEnd;
    protected bool bBrake;

    /// <summary>
    /// Resets the flags and the per-run road state, and recreates the move points; the scroll stays
    /// paused until StartMovement. Speed starts at speedStartScenario, so ChangeSpeedScenario has
    /// to be called first for new values to apply from the start.
    /// </summary>
    public virtual IEnumerator StartGenerator()
    {
        bEndRoad = false;
        bEnd = false;
        bPaused = true;
        bBrake = false;
        lastRoad = null;
        SpawnMovePoints();
        speedScenario = speedStartScenario;
        yield return null;
    }

    private void OnEnable()
    {
        // AddAssetReferenceToRelease and OnDestroy both use this list; enabling again replaces it,
        // and earlier entries are then dropped from the release pass.
        assetsToRelease = new List<AssetReference>();
    }

    public virtual void StartMovement()
    {
        bPaused = false;
        MLPCharacter character = minigameCore.Characters[0];
        runnerStates = (Character.RunnerStates)character.bodyController.states;
        runnerStates.SetCurrrent(runnerStates.racing);
    } 

    public virtual void Pause()
    {
        bPaused = true;
    }

    /// <summary>
    /// Only stores the new ramp; timerSpeedScenario is not reset, so the lerp carries on from the
    /// current elapsed fraction of the new duration.
    /// </summary>
    public void ChangeSpeedScenario(float sSS, float sES, float tSC)
    {
        speedStartScenario = sSS;
        speedEndScenario = sES;
        timeSpeedChange = tSC;
    }

    protected bool bPaused = true;
    /// <summary>
    /// Each unpaused frame recomputes the speed from the ramp, applies any brake, moves the scenery
    /// and updates the animation speeds. Example: start 10, end 20, ramp 4 s; after 2 s the factor
    /// is 0.5, speed is 15, and the scenery moves 15·dt toward -Z.
    /// </summary>
    protected virtual void Update()
    {
        if (!bEnd)
        {
            if (!bPaused)
            {
                timerSpeedScenario += Time.smoothDeltaTime;
                timerSpeedScenario = Mathf.Clamp(timerSpeedScenario, 0f, timeSpeedChange);

                if (automaticSpeed)
                {
                    speedScenario = Mathf.Lerp(speedStartScenario, speedEndScenario, timerSpeedScenario/timeSpeedChange);
                }
                else
                {
                    speedScenario = Mathf.Lerp(speedStartScenario, speedEndScenario, customSpeedValue);
                }
                // The brake blends from the freshly ramped speed toward half the start speed, with
                // factor 1 - timerDecelerate rising from 0 to 1 over about a second. With start 10
                // the target is 5; after 0.5 s the speed is halfway between the ramp value and 5.
                if (bBrake)
                {
                    timerDecelerate -= Time.smoothDeltaTime;
                    if (timerDecelerate < 0)
                    {
                        timerDecelerate = 0;
                    }
                    speedScenario = Mathf.Lerp(speedScenario, speedStartScenario / 2, 1f-timerDecelerate);
                }
                else
                {
                    timerDecelerate = 0;
                }
                scenarioToMove.position += GetMovementVector();

                // Each character's racing animation is scaled by its move-point index; the base
                // GetCharacterMovePointPos returns the player's index for every character.
                int nCharacter = 0;
                foreach(MLPCharacter character in minigameCore.Characters)
                {
                    runnerStates = (Character.RunnerStates)character.bodyController.states;
                    runnerStates.racing.MultiplyAnimSpeed(GetCharacterMovePointPos(nCharacter));
                    nCharacter++;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame displacement of the scenery; smoothDeltaTime keeps it the same for every call
    /// within one frame.
    /// </summary>
    public Vector3 GetMovementVector()
    {
        return -Vector3.forward * speedScenario * Time.smoothDeltaTime;
    }

    public virtual void TimerEnd()
    {
        // Only raises bEndRoad; subclasses check it to stop spawning new roads.
        bEndRoad = true;
    }

    public void End()
    {
        // Freezes Update for good and makes the move-from-trigger methods return early, until
        // StartGenerator clears it.
        bEnd = true;
    }

    /// <summary>
    /// Replaces any earlier move-points instance and resets both lane indices from it. The player
    /// starts at Count/2 - 1 (6 points gives index 2) and the enemy at the last point. The main
    /// target group follows the prefab's camera point and character 0, and the intro group follows
    /// character 0 alone.
    /// </summary>
    protected virtual void SpawnMovePoints()
    {
        Vector3 pos = transform.position;

        if (roadPoints != null)
        {
            Destroy(roadPoints);
        }
        roadPoints = Instantiate(roadMovePoints, pos, Quaternion.identity, transform.parent);
        RoadMovePoints roadPointsSc = roadPoints.GetComponent<RoadMovePoints>();

        character1MovePoints = roadPointsSc.character1MovePoints;
        character1MovePointPos = character1MovePoints.Count / 2 - 1;
        
        enemyMovePoints = roadPointsSc.enemyMovePoints;
        enemyMovePointPos = enemyMovePoints.Count - 1;
        enemyFinalPoint = roadPointsSc.enemyFinalMovePoint; 

        // Target is a struct, so one local is filled and copied into each array slot in turn.
        targetGroup.m_Targets = new CinemachineTargetGroup.Target[2];
        CinemachineTargetGroup.Target targeT;
        targeT.target = roadPointsSc.cameraFollowPoint;
        targeT.weight = 1;
        targeT.radius = 1;
        targetGroup.m_Targets[0] = targeT;
        targeT.target = minigameCore.Characters[0].transform;
        targeT.weight = 1;
        targeT.radius = 1;
        targetGroup.m_Targets[1] = targeT;
        introTargetGroup.m_Targets = new CinemachineTargetGroup.Target[1];
        targeT.target = minigameCore.Characters[0].transform;
        targeT.weight = 1;
        targeT.radius = 1;
        introTargetGroup.m_Targets[0] = targeT;
    }

    public void ChangeVCam(bool continueGame, int nCam, bool returnToMainCam = true, Action action = null)
    {
        StartCoroutine(ChangeVcamIE(continueGame, nCam, returnToMainCam, action));
    }

    /// <summary>
    /// Cuts straight to the intro view: all cinematic cameras drop to 0, and adventure mode
    /// activates the single-player intro camera while other modes activate the two-player one.
    /// </summary>
    public void SetIntroCam()
    {
        cam.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        foreach (CinemachineVirtualCamera cam in virtualCinematicCameras)
        {
            cam.Priority = 0;
        }
        if (minigameCore.Mode == MinigamePlayersType.adventure)
        {
            introVirtualCamera.gameObject.SetActive(true);
            introVirtualCamera2P.gameObject.SetActive(false);
            introVirtualCamera.Priority = 100;
            introVirtualCamera2P.Priority = 0;
        }
        else
        {
            introVirtualCamera.gameObject.SetActive(false);
            introVirtualCamera2P.gameObject.SetActive(true);
            introVirtualCamera.Priority = 0;
            introVirtualCamera2P.Priority = 100;
        }
    }

    /// <summary>
    /// Cuts from the intro to cinematic camera 0 as the main gameplay camera.
    /// </summary>
    public void ExitIntroCam()
    {
        cam.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        actualVirtualCamera = virtualCinematicCameras[0];
        foreach (CinemachineVirtualCamera cam in virtualCinematicCameras)
        {
            cam.Priority = 0;
        }
        introVirtualCamera.Priority = 0;
        introVirtualCamera2P.Priority = 0;
        actualVirtualCamera.Priority = 10;
    }

    /// <summary>
    /// Pauses the scroll and brakes every character, cuts to camera nCam with its dolly rewound,
    /// and waits out the camera's PlayableDirector. With continueGame and returnToMainCam both
    /// true, racing resumes and the view cuts back to camera 0. With returnToMainCam alone, the
    /// scroll unpauses but the camera and character states stay as they are. The action runs last
    /// in every case.
    /// </summary>
    IEnumerator ChangeVcamIE(bool continueGame, int nCam, bool returnToMainCam, Action action = null)
    {
        Debug.Log("continue: " + continueGame.ToString());
        bPaused = true;

        foreach (MLPCharacter character in minigameCore.Characters)
        {
            runnerStates = (Character.RunnerStates)character.bodyController.states;
            runnerStates.OnBrake();
        }

        if (nCam == 3)
        {
            // Index 3 pauses the minigame audio; nothing in this coroutine resumes it.
            minigameCore.audioSource.Pause();
        }

        cam.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;

        List<CinemachineVirtualCamera> cameras = virtualCinematicCameras;

        actualVirtualCamera = cameras[nCam];

        foreach (CinemachineVirtualCamera cam in cameras)
        {
            cam.Priority = 0;
        }
        actualVirtualCamera.Priority = 10;

        if (actualVirtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>() != null)
        {
            actualVirtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>().m_PathPosition = 0f;
        }

        // Each camera used here must carry a PlayableDirector.
        var director = actualVirtualCamera.GetComponent<UnityEngine.Playables.PlayableDirector>();
        director.Play();
        var timer = (float)director.duration;
        // The countdown uses Time.deltaTime against the director's duration instead of polling the
        // director; a duration of 0 skips the wait.
        while (timer > 0)
        {
            timer = Mathf.Clamp(timer - Time.deltaTime, 0, (float)director.duration);
            Debug.Log(timer);
            yield return null;
        }

        if (continueGame & returnToMainCam)
        {
            if(returnToMainCam)
            {
                bBrake = false;
                bPaused = false;
            }

            // Restart character state

            foreach (MLPCharacter character in minigameCore.Characters)
            {
                runnerStates = (Character.RunnerStates)character.bodyController.states;
                runnerStates.SetCurrrent(runnerStates.racing);
            }

            // The switch back to camera 0 happens only after the current frame has finished
            // rendering.
            yield return new WaitForEndOfFrame();

            actualVirtualCamera = cameras[0];
            foreach (CinemachineVirtualCamera cam in cameras)
            {
                cam.Priority = 0;
            }
            actualVirtualCamera.Priority = 10;
        }
        if(returnToMainCam)
        {
            bBrake = false;
            bPaused = false;
        }

        if(action != null)
        {
            action();
        }

        yield return null;
    }

    public void ShakeCam(float intensity, float time)
    {
        StartCoroutine(StartShake(intensity, time));
    }

    /// <summary>
    /// Sets the noise amplitude on camera 0 and zeroes it on the frame the countdown passes 0.
    /// </summary>
    IEnumerator StartShake(float intensity, float time)
    {
        float shakeTimer = 0f;

        CinemachineVirtualCamera cameraT = virtualCinematicCameras[0];
        CinemachineBasicMultiChannelPerlin multiChannelPerlin = cameraT.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        multiChannelPerlin.m_AmplitudeGain = intensity;
        shakeTimer = time;

        while (shakeTimer > 0)
        {
            shakeTimer -= Time.smoothDeltaTime;
            if (shakeTimer <= 0)
            {
                multiChannelPerlin.m_AmplitudeGain = 0;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Stops any shake and restores camera 0 as the only high-priority camera, intro cameras
    /// included.
    /// </summary>
    public void ResetCameras()
    {
        List<CinemachineVirtualCamera> cameras = virtualCinematicCameras;

        CinemachineVirtualCamera cameraT = cameras[0];
        CinemachineBasicMultiChannelPerlin multiChannelPerlin = cameraT.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        multiChannelPerlin.m_AmplitudeGain = 0f;

        actualVirtualCamera = cameras[0];
        foreach (CinemachineVirtualCamera cam in cameras)
        {
            cam.Priority = 0;
        }
        actualVirtualCamera.Priority = 10;

        introVirtualCamera.Priority = 0;
        introVirtualCamera2P.Priority = 0;
    }

    /// <summary>
    /// Restarts the one-second brake blend; Update zeroes timerDecelerate again whenever bBrake is
    /// false.
    /// </summary>
    public void Decelerate(bool decelerate)
    {
        bBrake = decelerate;
        timerDecelerate = 1;
    }

    /// <summary>
    /// Removes the oldest road, index 0, which keeps the list in spawn order.
    /// </summary>
    protected void DestroyLastRoad()
    {
        DestroyRoad(levelRoads[0]);
        levelRoads.RemoveAt(0);
    }

    /// <summary>
    /// The road is handed to roadArtBase.PoolRoad before the GameObject itself is destroyed.
    /// </summary>
    protected void DestroyRoad(GameObject roadToDestroy)
    {
        roadArtBase.PoolRoad(roadToDestroy);
        Destroy(roadToDestroy);
    }

    /// <summary>
    /// Triggers are destroyed directly rather than pooled; nROad restarts so the next road is named
    /// ROAD_0.
    /// </summary>
    protected void DeatroyAllRoads()
    {
        for (int i = 0; i < levelRoads.Count; i++)
        {
            DestroyRoad(levelRoads[i]);
        }
        for (int i = 0; i < levelTriggers.Count; i++)
        {
            Destroy(levelTriggers[i]);
        }
        levelRoads.Clear();
        levelTriggers.Clear();
        nROad = 0;
    }
    private int nROad;
    private RoadUnion roadUnion;

    /// <summary>
    /// Registers both references for release and starts their loads unless a valid handle exists.
    /// It then waits until both assets are present, even when no trigger is created, so it does not
    /// continue without them. Load exceptions are logged and the wait still applies.
    /// </summary>
    protected virtual IEnumerator SpawnRoad(LevelRoad roadS, bool createTrigger = false, bool userDetectWhenOnCamera = true)
    {
        AddAssetReferenceToRelease(roadS.road);
        AddAssetReferenceToRelease(roadS.trigger);
        Vector3 spawnRoadPosition = transform.position;

        try
        {
            if (!roadS.road.OperationHandle.IsValid())
                roadS.road.LoadAssetAsync<GameObject>();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        try
        {
            if (!roadS.trigger.OperationHandle.IsValid())
                roadS.trigger.LoadAssetAsync<GameObject>();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        yield return new WaitUntil(() => roadS.road.Asset != null);
        yield return new WaitUntil(() => roadS.trigger.Asset != null);

        // The first road goes at the generator's position; each later one is placed at the union
        // end point of the road spawned before it, so pieces join seamlessly.
        if (levelRoads.Count > 0)
        {
            roadUnion = levelRoads[levelRoads.Count - 1].GetComponent<RoadUnion>();
            spawnRoadPosition = roadUnion.unionEndTransform.position;
        }

        GameObject spawnedPlatform = (GameObject)Instantiate(roadS.road.Asset);
        spawnedPlatform.transform.parent = scenarioParent.transform;
        spawnedPlatform.transform.position = spawnRoadPosition;
        spawnedPlatform.transform.rotation = Quaternion.identity;
        spawnedPlatform.name = "ROAD_" + nROad.ToString();
        roadUnion = spawnedPlatform.GetComponent<RoadUnion>();

        switch (roadS.roadType)
        {
            case LevelRoadType.normal:
            case LevelRoadType.end:
                roadArtBase.SetIntersectionArtPieces(roadUnion, roadS.randomGraphicPieces, roadS.upperPiece, roadS.midPiece, roadS.lowPiece);
                break;
            default:
                roadArtBase.SetArtPieces(roadUnion, roadS.randomGraphicPieces, roadS.upperPiece, roadS.midPiece, roadS.lowPiece);
                break;
        }
        roadUnion.ChangeDetectWhenOnCamera(userDetectWhenOnCamera);
        nROad++;
        levelRoads.Add(spawnedPlatform);
        if (createTrigger)
        {
            // The new platform is now last in the list, so the trigger sits at its own end point
            // and is parented to its road so it scrolls with it.
            Vector3 spawnTriggerPosition = levelRoads[levelRoads.Count - 1].GetComponent<RoadUnion>().unionEndTransform.position;
            GameObject spawnedTrigger = (GameObject)Instantiate(roadS.trigger.Asset);
            spawnedTrigger.transform.parent = roadUnion.road.transform;
            spawnedTrigger.transform.position = spawnTriggerPosition;
            spawnedTrigger.transform.rotation = Quaternion.identity;
            levelTriggers.Add(spawnedTrigger);
        }

        lastRoad = roadS;

        if (roadS.roadType == LevelRoadType.bunny)
        {
            foreach (BunnyJump bunny in spawnedPlatform.GetComponentsInChildren<BunnyJump>())
            {
                bunny.SetInfo(minigameCore, this);
            }
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Estimates the seconds until the scenery covers the straight-line distance from the character
    /// to the bunny. Below the end speed it assumes the ramp's constant acceleration a and solves d
    /// = v·t + a·t²/2; otherwise it uses d/v. Example: start 10, end 20, ramp 5 s gives a = 2; at v
    /// = 12 and d = 13, t = (-12 + √196)/2 = 1 s.
    /// </summary>
    public float GetTimeBunny(Vector3 bunnyPosition, Transform charactear)
    {
        // Calculate difference differential
        float differentialSpeedChange = (speedEndScenario - speedStartScenario) / timeSpeedChange;

        // Calculate the speed for the passed time
        float currentSpeedScenario = speedScenario;

        // t = (-Vo + sqrt(Vo^2 + 2*a*dist_to_root))/a

        float speedScenarioPow = Mathf.Pow(currentSpeedScenario, 2f);
        float distanceToRoot = Vector3.Distance(bunnyPosition, charactear.transform.position);
        float timeR = distanceToRoot / speedScenario;
        if (speedScenario < speedEndScenario)
        {
            timeR = (-currentSpeedScenario + Mathf.Sqrt(speedScenarioPow + (2f * differentialSpeedChange * distanceToRoot))) / differentialSpeedChange;
        }
        return timeR;
    }

    /// <summary>
    /// The base spawns nothing; subclasses override it.
    /// </summary>
    public virtual IEnumerator SpawnRoadFromTrigger(GameObject character)
    {
        yield return null;
    }

    /// <summary>
    /// The base moves only character number 1, shifting its lane index by triggerAdd and clamping
    /// it to the list. With 6 points at index 2, +5 clamps to 5.
    /// </summary>
    public virtual void MoveCharacterFromTrigger(int nCharacter, Character.Racing racing, int triggerAdd)
    {
        if (bEnd)
        {
            return;
        }
        if (nCharacter == 1)
        {
            character1MovePointPos += triggerAdd;
            character1MovePointPos = Mathf.Clamp(character1MovePointPos,0, character1MovePoints.Count-1);
            racing.GoTo(character1MovePoints[character1MovePointPos].position);
        }
    }

    /// <summary>
    /// A finish sends the enemy to its final point and leaves the lane index unchanged; otherwise
    /// the index is shifted and clamped like the player's.
    /// </summary>
    public virtual void MoveEnemyFromTrigger(Character.Racing racing, int triggerAdd, bool finish = false)
    {
        if (bEnd)
        {
            return;
        }
        if (!finish) 
        {
            enemyMovePointPos += triggerAdd;
            enemyMovePointPos = Mathf.Clamp(enemyMovePointPos, 0, enemyMovePoints.Count-1);
            racing.GoTo(enemyMovePoints[enemyMovePointPos].position);
        }
        else
        {
            racing.GoTo(enemyFinalPoint.position);
        }
    }

    /// <summary>
    /// Sets the enemy's lane to an absolute index and also calls StartTo with it; unlike the
    /// relative moves, bEnd does not block this.
    /// </summary>
    public virtual void MoveEnemyToTrigger(Character.Racing racing, int triggerAdd)
    {
        enemyMovePointPos = triggerAdd;
        enemyMovePointPos = Mathf.Clamp(enemyMovePointPos, 0, enemyMovePoints.Count - 1);
        racing.GoTo(enemyMovePoints[enemyMovePointPos].position);
        racing.StartTo(enemyMovePoints[enemyMovePointPos].position);
    }

    /// <summary>
    /// Ignores its argument and returns the player's index for every character.
    /// </summary>
    public virtual int GetCharacterMovePointPos(int nCharacte)
    {
        return character1MovePointPos;
    }

    /// <summary>
    /// Kept within 0..1 because Update uses it directly as a lerp factor when automaticSpeed is
    /// false.
    /// </summary>
    public void AddCustomSpeed(float customSpeedAdd)
    {
        customSpeedValue = Mathf.Clamp01(customSpeedValue + customSpeedAdd);
    }

    public void SetPercentageMinigame(int percentage)
    {
        percentageMinigame = percentage;
    }

    /// <summary>
    /// Clears all roads and triggers, recentres both lane indices, rewinds the ramp, returns the
    /// scenery to the origin and pauses. The speed and bEnd are reset in StartGenerator instead.
    /// </summary>
    public virtual void FinishGenerator()
    {
        DeatroyAllRoads();

        if (character1MovePoints != null && character1MovePoints.Count > 0)
        {
            character1MovePointPos = character1MovePoints.Count / 2 - 1;
        }
        if (enemyMovePoints != null && enemyMovePoints.Count > 0)
        {
            enemyMovePointPos = enemyMovePoints.Count - 1;
        }
        timerSpeedScenario = 0;
        scenarioToMove.position = Vector3.zero;
        bPaused = true;
        lastRoad = null;
    }

    private List<AssetReference> assetsToRelease;
    public void AddAssetReferenceToRelease(AssetReference aR)
    {
        assetsToRelease.Add(aR);
    }

    /// <summary>
    /// Releases every collected reference when the component is destroyed, skipping null entries.
    /// </summary>
    private void OnDestroy()
    {
        foreach (AssetReference aR in assetsToRelease)
        {
            if (aR != null)
                aR.ReleaseAsset();
        }
    }
}
