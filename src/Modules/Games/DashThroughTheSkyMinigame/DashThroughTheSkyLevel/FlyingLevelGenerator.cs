/*
 * Moves a scenario transform along -Z each frame while road prefabs are streamed in and chained
 * onto each other, one road list per character. Update turns the boost, brake and stop timers into
 * speedScenario, and GetMovementVector turns that into a per-frame offset. The item methods such
 * as AddCustomSpeed, ResetCustomSpeed and Decelerate only set those timers. Camera methods switch
 * Cinemachine virtual cameras by priority. StartGenerator leaves everything paused, so
 * StartMovement must follow it before anything moves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.AddressableAssets;

using Fenmetro;

using Cinemachine;

public class FlyingLevelGenerator : MonoBehaviour
{
    #region PROPERTIES
    #region SERIALIZE_FIELD
    /// <summary>
    /// Source of the characters; Characters[0] is the one used for the camera target group, the
    /// animation speed and StartMovement.
    /// </summary>
    [SerializeField] protected MinigameCore<Score> minigameCore = null;

    [SerializeField] protected RoadArtBase roadArtBase = null;
    [SerializeField] protected Camera cam = null;
    [SerializeField] protected Camera cam2 = null;
    [SerializeField] protected CinemachineTargetGroup targetGroup = null;
    [SerializeField] protected List<CinemachineVirtualCamera> virtualCinematicCameras = null;
    [SerializeField] protected CinemachineVirtualCamera virtualMainCam2 = null;
    [SerializeField] protected List<CinemachineVirtualCamera> virtualChangeCameras = null;
    [SerializeField] protected Transform scenarioToMove = null;
    [SerializeField] protected Transform scenarioParent = null;
    [SerializeField] protected Transform othersParent = null;
    [SerializeField] protected Transform scenarioToMove2 = null;
    [SerializeField] protected Transform scenarioParent2 = null;
    [SerializeField] protected Transform othersParent2 = null;

    [Header("Layer")]
    [SerializeField] protected int player1Layer = 0;
    [SerializeField] protected int player2Layer = 0;

    [Header("Road Data")]
    [SerializeField] protected GameObject roadMovePoints = null;
    #endregion

    /// <summary>
    /// Spawned road instances per character, with the oldest at index 0 and the newest last;
    /// SpawnRoad chains onto the last element and DestroyLastRoad removes index 0.
    /// </summary>
    public List<GameObject> levelRoads1 = new List<GameObject>();
    public List<GameObject> levelRoads2 = new List<GameObject>();
    /// <summary>
    /// Triggers created by SpawnRoad when createTrigger is set; they are parented under their road
    /// but also tracked here so DestroyAllRoads can destroy them explicitly.
    /// </summary>
    public List<GameObject> levelTriggers1 = new List<GameObject>();
    public List<GameObject> levelTriggers2 = new List<GameObject>();
    protected LevelRoad lastRoad = null;
    protected int percentageMinigame = 0;

    /// <summary>
    /// Boost blend between 0, which gives speedStartScenario, and 1, which gives speedEndScenario;
    /// Update eases it toward 1 while timerBoost is positive and back toward 0 otherwise.
    /// </summary>
    public float customSpeedValue = 0.0f;
    /// <summary>
    /// Seconds for lerpCustomSpeedTimer to go from 0 to 1; AddCustomSpeed sets it and Update
    /// divides by it, so it must stay above zero.
    /// </summary>
    private float timeLerpCustomSpeed = 1.0f;
    /// <summary>
    /// Remaining boost time in seconds; AddCustomSpeed adds to it and caps it, and ResetCustomSpeed
    /// clears it.
    /// </summary>
    public float timerBoost = 0.0f;
    /// <summary>
    /// Remaining stop time; while it is positive, Update freezes customSpeedValue and
    /// GetMovementVector scales the speed down.
    /// </summary>
    private float timerStoppedScenario = 0.0f;
    private bool bStopScenario = false;

    protected float speedStartScenario = 0.0f;
    protected float speedEndScenario = 0.0f;
    protected float speedScenario = 0.0f;

    /// <summary>
    /// Brake ramp that Decelerate sets to 1 and Update counts down to 0 in seconds while braking.
    /// </summary>
    protected float timerDecelerate = 0;

    /// <summary>
    /// Full stop duration given to ResetCustomSpeed; GetMovementVector divides by it to get the
    /// stop scale.
    /// </summary>
    private float timeStopScenarioValue;

    /// <summary>
    /// Progress from 0 to 1 of the current ease of customSpeedValue; it is reset to 0 whenever the
    /// ease target changes.
    /// </summary>
    private float lerpCustomSpeedTimer = 0;

    protected GameObject roadPoints = null;
    /// <summary>
    /// Index into character1MovePoints for the first character's current target point;
    /// SpawnMovePoints and FinishGenerator set it to 1.
    /// </summary>
    protected int character1MovePointPos = 0;
    protected List<Transform> character1MovePoints = new List<Transform>();

    /// <summary>
    /// Starts true, so nothing moves until StartMovement or a finished camera change clears it.
    /// </summary>
    protected bool bPaused = true;
    protected bool bEndRoad = false;
    protected bool bEnd = false;
    protected bool bBrake = false;

    private CinemachineVirtualCamera actualVirtualCamera;

    #region CINEMACHINE
    [SerializeField] private CinemachineVirtualCamera introVirtualCamera;
    [SerializeField] private CinemachineVirtualCamera introVirtualCamera21;
    [SerializeField] private CinemachineVirtualCamera introVirtualCamera22;
    #endregion

    /// <summary>
    /// Addressable references collected by SpawnRoad and released in OnDestroy.
    /// </summary>
    private List<AssetReference> assetsToRelease;

    private RoadUnion roadUnion;
    /// <summary>
    /// Counter that only names the spawned roads ROAD_0, ROAD_1 and so on; DestroyAllRoads resets
    /// it.
    /// </summary>
    private int nROad;
    #endregion
    #region METHODS

    #region STATUS
    /// <summary>
    /// Clears the end and brake flags, rebuilds the move points and sets the start speed, but
    /// leaves the generator paused until StartMovement. It yields once so that callers can run it
    /// as a coroutine.
    /// </summary>
    public virtual IEnumerator StartGenerator()
    {
        // Reset status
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
        // A new list is created on each enable, and OnDestroy releases whatever is in it.
        assetsToRelease = new List<AssetReference>();
    }

    public virtual void StartMovement()
    {

        // Unpauses movement and switches the first character's state machine into its flying
        // state.
        bPaused = false;
        Character.DashThroughTheSkyFlying flying1 = ((Character.DashThroughTheSkyStates)minigameCore.Characters[0].bodyController.states).flying;
        ((Character.DashThroughTheSkyStates)minigameCore.Characters[0].bodyController.states).SetCurrrent(flying1);
    }

    public virtual void Pause()
    {
        bPaused = true;
    }

    #endregion
    #region CUSTOM SPEED
    /// <summary>
    /// Only stores the speed range; Update uses it on the next unpaused frame, blended by the
    /// current customSpeedValue.
    /// </summary>
    public void ChangeSpeedScenario(float sSS, float sES)
    {
        speedStartScenario = sSS;
        speedEndScenario = sES;
    }

    /// <summary>
    /// Runs only while the generator is neither ended nor paused. Each frame it advances the stop
    /// or boost timers, derives speedScenario, applies any brake, moves the scenario and sets the
    /// first character's flying animation speed.
    /// </summary>
    public virtual void Update()
    {
        if (!bEnd && !bPaused)
        {
            #region CUSTOM SPEED
            // While the scenario is stopped, the boost blend is frozen and only the stop timer
            // counts down, clamped so it never goes below zero.
            if (timerStoppedScenario > 0.0f)
            {
                timerStoppedScenario -= Time.smoothDeltaTime;
                timerStoppedScenario = Mathf.Clamp(timerStoppedScenario, 0.0f, float.PositiveInfinity);
            }
            else
            {
                // Each frame the ease lerps from the current value with a growing factor, so
                // customSpeedValue lands exactly on its target once this timer reaches 1, which
                // takes timeLerpCustomSpeed seconds.
                lerpCustomSpeedTimer += Time.smoothDeltaTime / timeLerpCustomSpeed;

                if (lerpCustomSpeedTimer > 1.0f)
                {
                    lerpCustomSpeedTimer = 1.0f;
                }

                if (timerBoost > 0.0f)
                {
                    customSpeedValue = Mathf.Lerp(customSpeedValue, 1.0f, lerpCustomSpeedTimer);
                    timerBoost -= Time.smoothDeltaTime;
                    if (timerBoost <= 0.0f)
                    {
                        // Restarting the ease here makes the fall back toward 0 gradual, instead
                        // of reusing a factor that has already reached 1.
                        lerpCustomSpeedTimer = 0;
                    }
                }
                else
                {
                    customSpeedValue = Mathf.Lerp(customSpeedValue, 0.0f, lerpCustomSpeedTimer);
                }
            }

            // Example: a start speed of 10, an end speed of 20 and a customSpeedValue of 0.5 give
            // a speedScenario of 15.
            speedScenario = Mathf.Lerp(speedStartScenario, speedEndScenario, customSpeedValue);

            if (bBrake)
            {
                timerDecelerate -= Time.smoothDeltaTime;
                if (timerDecelerate < 0)
                {
                    timerDecelerate = 0;
                }

                // Braking eases toward half the start speed over one second as timerDecelerate
                // falls from 1 to 0. With speed 15, start 10 and timerDecelerate 0.5, this gives
                // Lerp(15, 5, 0.5) = 10.
                speedScenario = Mathf.Lerp(speedScenario, speedStartScenario / 2.0f, 1.0f - timerDecelerate);
            }
            else
            {
                timerDecelerate = 0;
            }
            #endregion

            // The scenario moves rather than the characters, and GetMovementVector also applies
            // the stop scaling.
            scenarioToMove.transform.position += GetMovementVector();

            #region ANIMATION CHARACTER
            int i = 0;
            foreach (MLPCharacter item in minigameCore.Characters)
            {
                i++;
                // Only the first character gets its animation speed adjusted.
                if (i == 1)
                {
                    Character.DashThroughTheSkyStates states = (Character.DashThroughTheSkyStates)item.bodyController.states;
                    float valueAnim = 1;

                    if (speedEndScenario != speedStartScenario)
                    {
                        // Maps the speed's place in the start-to-end range onto an animation
                        // multiplier from 1.0 to 1.3, so speed 15 in a 10 to 20 range gives 1.15.
                        // The guard avoids dividing by zero when both speeds are equal, and
                        // braking below the start speed gives values under 1.
                        valueAnim = 1.0f + ((((speedScenario - speedStartScenario) / (speedEndScenario - speedStartScenario)) * 0.3f));
                    }

                    states.flying.MultiplyAnimSpeed(valueAnim);
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Returns this frame's offset along -Z, so the scenario slides backward past the characters.
    /// While a stop is running it scales speedScenario in place, and Update recomputes that value
    /// on the next frame.
    /// </summary>
    public Vector3 GetMovementVector()
    {
        if (timerStoppedScenario > 0.0f)
        {
            // Scales the speed from 0 at the start of a stop back up toward full speed as the
            // timer runs out; with a 0.25 s stop and 0.1 s left, the factor is 0.6.
            // ResetCustomSpeed sets timeStopScenarioValue together with the stop timer.
            speedScenario *= 1.0f - (timerStoppedScenario / timeStopScenarioValue);
        }

        float distToMove = Time.smoothDeltaTime * speedScenario;


        Vector3 movementZ = Vector3.forward * distToMove;

        return -movementZ;
    }
    #endregion
    #region END ROAD
    public bool GetEndedRoad()
    {
        return bEndRoad;
    }

    /// <summary>
    /// Only raises the flag read through GetEndedRoad; movement continues until End is called.
    /// </summary>
    public virtual void TimerEnd()
    {
        bEndRoad = true;
    }

    /// <summary>
    /// Stops Update's movement and makes MoveCharacterFromTrigger ignore triggers; StartGenerator
    /// clears this flag, but FinishGenerator does not.
    /// </summary>
    public void End()
    {
        bEnd = true;
    }
    #endregion
    #region CREATE ROAD
    /// <summary>
    /// Replaces any previous move point object with a fresh copy of roadMovePoints at this
    /// generator's position, under its parent. It takes the first character's move points from that
    /// copy, starts at index 1, and rebuilds the camera target group with the follow point and the
    /// first character at equal weight and radius.
    /// </summary>
    protected virtual void SpawnMovePoints()
    {
        Vector3 spawnPos = transform.position;

        if (roadPoints != null)
        {
            Destroy(roadPoints);
        }

        roadPoints = Instantiate(roadMovePoints, spawnPos, Quaternion.identity, transform.parent);

        RoadMovePoints rMP = roadPoints.GetComponent<RoadMovePoints>();

        character1MovePoints = rMP.character1MovePoints;
        character1MovePointPos = 1;

        #region CINEMACHINE GROUP
        //Cinemachine target group
        targetGroup.m_Targets = new CinemachineTargetGroup.Target[2];
        // Target is a struct, so reusing this variable for the second entry leaves the first
        // stored entry unchanged.
        CinemachineTargetGroup.Target target;
        target.target = rMP.cameraFollowPoint;
        target.weight = 1;
        target.radius = 1;
        targetGroup.m_Targets[0] = target;

        target.target = minigameCore.Characters[0].transform;
        target.weight = 1;
        target.radius = 1;
        targetGroup.m_Targets[1] = target;
        #endregion
    }
    #endregion
    #region CAMERA
    /// <summary>
    /// Cinematic changes wait 1 s and then run for 5 s before returning; other changes start at
    /// once and run for 0.5 s.
    /// </summary>
    public void ChangeVCam(bool cinematic, int nCam)
    {
        StartCoroutine(ChangeVcamIE(cinematic, nCam, (cinematic) ? 1.0f : 0, (cinematic) ? 5.0f : 0.5f));
    }

    /// <summary>
    /// Cut blends make the switch instant, and the intro cameras get priority 100 so they win over
    /// every camera set to 0 here. Multiplayer raises two intro cameras, and other modes raise one.
    /// </summary>
    public void SetIntroCam()
    {
        cam.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;

        if (cam2)
        {
            cam2.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        }

        foreach (CinemachineVirtualCamera item in virtualCinematicCameras)
        {
            item.Priority = 0;
        }

        if (virtualMainCam2)
        {
            virtualMainCam2.Priority = 0;
        }

        if (minigameCore.Mode == MinigamePlayersType.multiplayer)
        { 
            introVirtualCamera21.Priority = 100;
            introVirtualCamera22.Priority = 100;
        }
        else
        {
            introVirtualCamera.Priority = 100;
        }
    }

    /// <summary>
    /// Undoes SetIntroCam with cuts: it drops the intro cameras to 0 and makes the first cinematic
    /// camera, plus virtualMainCam2 when it is assigned, live at priority 10.
    /// </summary>
    public void ExitIntroCam()
    {
        cam.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;

        if (cam2)
        {
            cam2.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        }

        actualVirtualCamera = virtualCinematicCameras[0];

        foreach (CinemachineVirtualCamera item in virtualCinematicCameras)
        {
            item.Priority = 0;
        }

        if (minigameCore.Mode == MinigamePlayersType.multiplayer)
        {
            introVirtualCamera21.Priority = 0;
            introVirtualCamera22.Priority = 0;
        }
        else
        {
            introVirtualCamera.Priority = 0;
        }

        actualVirtualCamera.Priority = 10;

        if (virtualMainCam2)
        {
            virtualMainCam2.Priority = 10;
        }
    }

    /// <summary>
    /// For cinematic changes it pauses the scenario and brakes every character, then waits
    /// timerWait and makes camera nCam of the chosen list live by priority. For
    /// timerReturnNormalCam seconds it drives any tracked dolly on that camera from path position 0
    /// to 1. Cinematic changes then return to the list's first camera and put every character back
    /// into flying, and both kinds end by clearing brake and pause.
    /// </summary>
    public virtual IEnumerator ChangeVcamIE(bool cinematic, int nCam, float timerWait, float timerReturnNormalCam)
    {
        bPaused = cinematic;

        if (cinematic)
        {
            foreach (MLPCharacter player in minigameCore.Characters)
            {
                (((Character.DashThroughTheSkyStates)player.bodyController.states)).OnBrake();
            }
        }

        yield return new WaitForSeconds(timerWait);

        // Cinematic shots cut in, while ordinary view changes blend with ease in and out.
        cam.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = (cinematic) ? CinemachineBlendDefinition.Style.Cut : CinemachineBlendDefinition.Style.EaseInOut;

        if (cam2)
        {
            cam2.GetComponent<CinemachineBrain>().m_DefaultBlend.m_Style = (cinematic) ? CinemachineBlendDefinition.Style.Cut : CinemachineBlendDefinition.Style.EaseInOut;
        }
        List<CinemachineVirtualCamera> cameras = (cinematic) ? virtualCinematicCameras : virtualChangeCameras;

        // nCam must be a valid index into the chosen list.
        actualVirtualCamera = cameras[nCam];

        foreach (CinemachineVirtualCamera item in cameras)
        {
            item.Priority = 0;
        }

        actualVirtualCamera.Priority = 10;

        if (virtualMainCam2)
        {
            virtualMainCam2.Priority = 10;
        }

        var timer = timerReturnNormalCam;

        while (timer > 0.0f)
        {
            timer = Mathf.Clamp(timer - Time.smoothDeltaTime, 0, timerReturnNormalCam);

            // Fraction of the shot that has elapsed; after 2.5 s of a 5 s shot it is 0.5.
            float dif = 1.0f - (timer / timerReturnNormalCam);

            if (actualVirtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>() != null)
            {
                actualVirtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>().m_PathPosition = dif;
            }

            yield return null;
        }

        if (cinematic)
        {
            actualVirtualCamera = cameras[0];

            foreach (CinemachineVirtualCamera item in cameras)
            {
                item.Priority = 0;
            }

            actualVirtualCamera.Priority = 10;

            if (virtualMainCam2)
            {
                virtualMainCam2.Priority = 10;
            }

            foreach (MLPCharacter player in minigameCore.Characters)
            {
                Character.DashThroughTheSkyStates states = (Character.DashThroughTheSkyStates)player.bodyController.states;
                states.SetCurrrent(states.flying);
            }

            yield return new WaitForEndOfFrame();
        }

        bBrake = false;
        bPaused = false;

        yield return null;
    }

    public void ShakeCam(int nCharacter, float intensity, float time)
    {
        StartCoroutine(StartShake(nCharacter, intensity, time));
    }

    /// <summary>
    /// Sets the noise amplitude on the first cinematic camera, whatever nCharacter is, and sets it
    /// back to 0 once time seconds have passed.
    /// </summary>
    public virtual IEnumerator StartShake(int nCharacter, float intensity, float time)
    {
        float shakeTimer = 0;
        CinemachineVirtualCamera cinematicVCam1 = this.virtualCinematicCameras[0];

        CinemachineBasicMultiChannelPerlin perlin = cinematicVCam1.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

        perlin.m_AmplitudeGain = intensity;

        shakeTimer = time;

        while (shakeTimer > 0)
        {
            shakeTimer -= Time.smoothDeltaTime;

            if (shakeTimer <= 0.0f)
            {
                perlin.m_AmplitudeGain = 0.0f;
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Clears the shake on the first cinematic camera and on virtualMainCam2, makes the first
    /// cinematic camera live at priority 10, and drops the intro cameras for the current mode.
    /// </summary>
    private void ResetCameras()
    {
        var virtualCameras = virtualCinematicCameras;
        virtualCameras[0].GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = 0.0f;

        actualVirtualCamera = virtualCameras[0];

        foreach (CinemachineVirtualCamera item in virtualCameras)
        {
            item.Priority = 0;
        }

        actualVirtualCamera.Priority = 10;

        if (minigameCore.Mode == MinigamePlayersType.multiplayer)
        {
            introVirtualCamera21.Priority = 0;
            introVirtualCamera22.Priority = 0;
        }
        else
        {
            introVirtualCamera.Priority = 0;
        }

        if (virtualMainCam2)
        {
            virtualMainCam2.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = 0.0f;

            virtualMainCam2.Priority = 10;
        }
    }
    #endregion

    /// <summary>
    /// Sets or clears braking; in both cases the one-second ramp in Update restarts from 1.
    /// </summary>
    public virtual void Decelerate(int nCharacter, bool decelerate)
    {
        bBrake = decelerate;
        timerDecelerate = 1.0f;
    }

    /// <summary>
    /// Destroys the oldest road for character 1, and for any other value the oldest road of the
    /// second list; that list must not be empty.
    /// </summary>
    protected void DestroyLastRoad(int nCharacter)
    {
        if (nCharacter == 1)
        {
            Destroy(levelRoads1[0]);
            levelRoads1.RemoveAt(0);
        }
        else
        {
            Destroy(levelRoads2[0]);
            levelRoads2.RemoveAt(0);
        }
    }

    /// <summary>
    /// Destroys every road and trigger for both characters, empties the lists and restarts the road
    /// naming at 0.
    /// </summary>
    protected void DestroyAllRoads()
    {
        for (int i = 0; i < levelRoads1.Count; i++)
        {
            Destroy(levelRoads1[i]);
        }

        for (int i = 0; i < levelRoads2.Count; i++)
        {
            Destroy(levelRoads2[i]);
        }

        for (int i = 0; i < levelTriggers1.Count; i++)
        {
            Destroy(levelTriggers1[i]);
        }

        for (int i = 0; i < levelTriggers2.Count; i++)
        {
            Destroy(levelTriggers2[i]);
        }

        levelRoads1.Clear();
        levelRoads2.Clear();
        levelTriggers1.Clear();
        levelTriggers2.Clear();

        nROad = 0;
    }

    /// <summary>
    /// Keeps only the newest nRoads roads of one character's list and destroys the older ones, so
    /// roadsToDestroy is really the count kept. With 5 roads and nRoads 2, indices 0 to 2 are
    /// destroyed and removed, leaving the last 2; if nRoads exceeds the list size, every road is
    /// kept.
    /// </summary>
    protected void DestroyAllRoadsBut(int nCharacter, int nRoads)
    {
        if (nCharacter == 1)
        {
            int roadsToDestroy = Mathf.Min(nRoads, levelRoads1.Count);
            for (int i = 0; i < levelRoads1.Count - roadsToDestroy; i++)
            {
                Destroy(levelRoads1[i]);
            }

            levelRoads1.RemoveRange(0, levelRoads1.Count - roadsToDestroy);
        }
        else
        {
            int roadsToDestroy = Mathf.Min(nRoads, levelRoads2.Count);

            for (int i = 0; i < levelRoads2.Count - roadsToDestroy; i++)
            {
                Destroy(levelRoads2[i]);
            }

            levelRoads2.RemoveRange(0, levelRoads2.Count - roadsToDestroy);
        }
    }

    /// <summary>
    /// Loads the road and trigger prefabs if needed and waits for both. It then places the road at
    /// the end of the character's newest road, or at the scenario parent for the first road, so
    /// roads join end to end. Next it names, layers and dresses the road, appends it to the list
    /// and, when createTrigger is set, places a trigger at that road's end. Both assets are awaited
    /// even when no trigger is created.
    /// </summary>
    protected virtual IEnumerator SpawnRoad(int nCharacter, LevelRoad roadS, int layer, bool createTrigger = false, bool userDetectWhenOnCamera = true)
    {
        // Registered on every call, before loading, so that OnDestroy releases them.
        AddAssetReferenceToRelease(roadS.road);
        AddAssetReferenceToRelease(roadS.trigger);

        Vector3 roadPos = transform.position;
        try
        {
            // An invalid handle means no load has started, while a started load is reused;
            // exceptions are logged so the wait below still runs.
            if (!roadS.road.OperationHandle.IsValid())
            {
                roadS.road.LoadAssetAsync<GameObject>();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        try
        {
            if (!roadS.trigger.OperationHandle.IsValid())
            {
                roadS.trigger.LoadAssetAsync<GameObject>();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        // The coroutine does not continue until both assets exist.
        yield return new WaitUntil(() => { return roadS.road.Asset != null; });
        yield return new WaitUntil(() => { return roadS.trigger.Asset != null; });

        if (nCharacter == 1)
        {
            roadPos = scenarioParent.position;
            if (levelRoads1.Count > 0)
            {
                // The chaining point is the end transform of the last road's RoadUnion.
                roadPos = levelRoads1[levelRoads1.Count - 1].GetComponent<RoadUnion>().unionEndTransform.position;
            }
        }
        else
        {
            roadPos = scenarioParent2.position;
            if (levelRoads2.Count > 0)
            {
                roadPos = levelRoads2[levelRoads2.Count - 1].GetComponent<RoadUnion>().unionEndTransform.position;
            }
        }

        GameObject roadS2 = null;

        if (nCharacter == 1)
        {
            roadS2 = (GameObject)Instantiate(roadS.road.Asset);
            roadS2.transform.parent = scenarioParent.transform;
            roadS2.transform.position = roadPos;
            roadS2.transform.rotation = Quaternion.identity;
        }
        else
        {
            roadS2 = (GameObject)Instantiate(roadS.road.Asset);
            roadS2.transform.parent = scenarioParent2.transform;
            roadS2.transform.position = roadPos;
            roadS2.transform.rotation = Quaternion.identity;
        }

        roadS2.name = "ROAD_" + nROad;

        roadS2.SetLayerRecursively(layer);

        // roadUnion is kept in a field, and the trigger below is parented under its road.
        roadUnion = roadS2.GetComponent<RoadUnion>();
        roadUnion.ChangeDetectWhenOnCamera(userDetectWhenOnCamera);


        nROad++;

        switch (roadS.roadType)
        {
            // Right turns and end pieces get intersection art, and every other road type gets
            // regular art.
            case LevelRoadType.rightTurn:
            case LevelRoadType.end:

                roadArtBase.SetIntersectionArtPieces(roadUnion, roadS.randomGraphicPieces, roadS.upperPiece, roadS.midPiece, roadS.lowPiece);

                break;

            default:
                roadArtBase.SetArtPieces(roadUnion, roadS.randomGraphicPieces, roadS.upperPiece, roadS.midPiece, roadS.lowPiece);
                break;
        }

        if (nCharacter == 1)
        {
            levelRoads1.Add(roadS2);
        }
        else
        {
            levelRoads2.Add(roadS2);
        }

        if (createTrigger)
        {
            Vector3 pos = Vector3.zero;
            GameObject trigger2;

            if (nCharacter == 1)
            {
                // The road has just been appended, so this is its own end point; parenting the
                // trigger to its road keeps it moving with that road.
                pos = levelRoads1[levelRoads1.Count - 1].GetComponent<RoadUnion>().unionEndTransform.position;

                trigger2 = (GameObject)Instantiate(roadS.trigger.Asset);
                trigger2.transform.parent = roadUnion.road.transform;
                trigger2.transform.position = pos;
                trigger2.transform.rotation = Quaternion.identity;

                levelTriggers1.Add(trigger2);
            }
            else
            {
                pos = levelRoads2[levelRoads2.Count - 1].GetComponent<RoadUnion>().unionEndTransform.position;

                pos = levelRoads2[levelRoads2.Count - 1].GetComponent<RoadUnion>().unionEndTransform.position;

                trigger2 = (GameObject)Instantiate(roadS.trigger.Asset);
                trigger2.transform.parent = roadUnion.road.transform;
                trigger2.transform.position = pos;
                trigger2.transform.rotation = Quaternion.identity;

                levelTriggers2.Add(trigger2);
            }
        }

        // Remembers the last spawned road data; StartGenerator and FinishGenerator set it back to
        // null.
        lastRoad = roadS;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Yields one frame and does nothing else here; it is virtual so that it can be overridden.
    /// </summary>
    public virtual IEnumerator SpawnRoadFromTrigger(GameObject character)
    {
        yield return null;
    }

    /// <summary>
    /// Ignored after End, and only the first character moves. The index shifts by triggerAdd and is
    /// clamped to the move point range; at index 1 with 4 points, a triggerAdd of 3 clamps to 3 and
    /// the character flies toward that point.
    /// </summary>
    public virtual void MoveCharacterFromTrigger(int nCharacter,Character.DashThroughTheSkyFlying flying, int triggerAdd)
    {
        if (bEnd)
        {
            return;
        }

        if (nCharacter == 1)
        {
            character1MovePointPos += triggerAdd;
            character1MovePointPos = Mathf.Clamp(character1MovePointPos, 0, character1MovePoints.Count - 1);
            flying.GoTo(character1MovePoints[character1MovePointPos].position);
        }
    }

    public virtual int GetCharacterMovePointPos(int nCharacte)
    {
        return character1MovePointPos;
    }

    #region ITEM METHODS
    /// <summary>
    /// Cancels any boost and restarts the ease so customSpeedValue falls back to 0. With
    /// stopScenario it also starts a stop of timeStopScenario seconds, during which Update freezes
    /// the blend and GetMovementVector scales the movement.
    /// </summary>
    public virtual void ResetCustomSpeed(int nCharacter, float timeStopScenario = 0.25f, bool stopScenario = false)
    {
        lerpCustomSpeedTimer = 0;
        timeStopScenarioValue = timeStopScenario;
        bStopScenario = stopScenario;

        if (bStopScenario)
        {
            timerStoppedScenario = timeStopScenario;
        }

        timerBoost = 0.0f;
    }

    /// <summary>
    /// Adds boost time capped at timerMax and sets the ease duration to tLCS. The ease restarts
    /// only when no boost was running, so stacked boosts keep their current progress; 1.5 s left
    /// plus 1 s with a 2 s cap gives 2 s.
    /// </summary>
    public virtual void AddCustomSpeed(int nCharacter, float timer, float timerMax, float tLCS)
    {
        timeLerpCustomSpeed = tLCS;
        if (timerBoost <= 0.0f)
        {
            lerpCustomSpeedTimer = 0;
        }

        timerBoost += timer;

        if (timerBoost  > timerMax)
        {
            timerBoost = timerMax;
        }
    }

    public virtual float GetCustomSpeedTimer(int nCharacter)
    {
        return timerBoost;
    }

    public virtual float GetSpeedScenario(int nCharacter)
    {
        return speedScenario;
    }

    public virtual float GetCustomSpeedValue(int nCharacter)
    {
        return customSpeedValue;
    }

    public void SetPercentageMinigame(int percentage)
    {
        percentageMinigame = percentage;
    }
    /// <summary>
    /// Tears the level down for reuse: roads and triggers are destroyed, the move point index goes
    /// back to 1 when points exist, the scenario returns to the origin, the cameras are reset and
    /// the generator is paused. The move point object stays until SpawnMovePoints replaces it.
    /// </summary>
    public virtual void FinishGenerator()
    {
        DestroyAllRoads();
        if (character1MovePoints != null && character1MovePoints.Count > 0)
        {
            character1MovePointPos = 1;
        }
        scenarioToMove.transform.position = Vector3.zero;
        ResetCameras();
        bPaused = true;

        lastRoad = null;
    }

    public virtual bool GetScenarioStopped(int nCharacter)
    {
        return timerStoppedScenario > 0.0f;
    }

    /// <summary>
    /// True while more than timerResumePlayerStop seconds of the stop remain; with a 0.25 s stop
    /// and a 0.1 threshold, it holds for the first 0.15 s.
    /// </summary>
    public virtual bool GetPlayerStop(int nCharacter, float timerResumePlayerStop)
    {
        return timerStoppedScenario > timerResumePlayerStop;
    }

    public void AddAssetReferenceToRelease(AssetReference aR)
    {
        assetsToRelease.Add(aR);
    }

    /// <summary>
    /// Releases each registered reference, skipping nulls.
    /// </summary>
    private void OnDestroy()
    {
        foreach (AssetReference item in assetsToRelease)
        {
            if (item != null)
            {
                item.ReleaseAsset();
            }
        }
    }
    #endregion
    #endregion
}
