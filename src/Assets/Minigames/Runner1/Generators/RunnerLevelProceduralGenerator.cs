/*
 * Builds a runner track procedurally by picking road pieces from levelRoadsData and spawning them
 * through the base generator's coroutines. StartGenerator lays an opening stretch, and each later
 * call to SpawnRoadFromTrigger adds another batch. Each pick goes through GetPossibleRoadTypes,
 * then GetAllowedRoads, then PickNextPossibleRoads, then SpawnRoadFromList. These steps share
 * working lists and the actualExcludedRoads counters kept as fields, so they must run in that
 * order. The rule set in force depends on percentageMinigame, and a second character's position is
 * tracked along its own move points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class RunnerLevelProceduralGenerator : RunnerLevelGenerator
{
    /// <summary>
    /// One rule set per third of the minigame; GetActualRules chooses among them from
    /// percentageMinigame.
    /// </summary>
    [Header("Rules")] [SerializeField] protected LevelRoadRules firstPartRules;
    [SerializeField] protected LevelRoadRules secondPartRules;
    [SerializeField] protected LevelRoadRules thirdPartRules;

    /// <summary>
    /// Compared against Runner1MiniGame.GetDuration in GetAllowedRoads: while that value is not
    /// greater than this, only normal roads can be picked.
    /// </summary>
    [SerializeField] private int timerStopGeneration = 10; 

    [Header("Road Data")] 
    public ProceduralRoadData levelRoadsData;
    
    
    /// <summary>
    /// Road types currently blocked, each with a count of picks left; SpawnRoadFromList ages and
    /// adds entries, and GetAllowedRoads filters on them.
    /// </summary>
    private List<ExcludedRoadType> actualExcludedRoads = new List<ExcludedRoadType>();
    
    /// <summary>
    /// Batch size: StartGenerator and SpawnRoadFromTrigger spawn numRoadsSpawn roads per batch,
    /// with a trigger only on the last one.
    /// </summary>
    [Header("Size Scenario")]
    private int numRoadsSpawn = 4;

    private List<Transform> character2MovePoints = new List<Transform>();

    /// <summary>
    /// Index into character2MovePoints; starts at the middle (Count / 2 - 1) and is clamped on each
    /// move.
    /// </summary>
    private int character2MovePointPos;

    private List<LevelRoadType> availableRoadTypes = new List<LevelRoadType>();
    private List<LevelRoad> allowedRoads = new List<LevelRoad>();

    /// <summary>
    /// Counts SpawnRoadFromTrigger calls made before bEndRoad is set, whether or not a character
    /// matched; from the second call on, each new road is preceded by DestroyLastRoad.
    /// </summary>
    private int startToDestroyN = 0;
    
    /// <summary>
    /// Waits for the base setup, then spawns one first-type road, numRoadsSpawn normal roads with a
    /// trigger on the last, and numRoadsSpawn rule-based roads with a trigger on the last; with
    /// numRoadsSpawn of 4 that is 1 + 4 + 4 = 9 roads. Each spawn is awaited, so lastRoad and the
    /// exclusion counters are current for the next pick.
    /// </summary>
    public override IEnumerator StartGenerator()
    {
        startToDestroyN = 0;
        yield return StartCoroutine(base.StartGenerator());
        
        actualExcludedRoads.Clear();
        availableRoadTypes.Clear();
        availableRoadTypes.Add(LevelRoadType.first);
        allowedRoads = GetAllowedRoads(availableRoadTypes);
        // The opening road is drawn straight from the allowed list, skipping the weighting in
        // PickNextPossibleRoads.
        yield return StartCoroutine(SpawnRoadFromList(allowedRoads, false, false));

        for (int i = 0; i < numRoadsSpawn - 1; i++)
        {
            availableRoadTypes.Clear();
            availableRoadTypes.Add(LevelRoadType.normal);
            allowedRoads = GetAllowedRoads(availableRoadTypes);
            yield return StartCoroutine(SpawnRoadFromList(PickNextPossibleRoads(allowedRoads), false, false));
        }

        availableRoadTypes.Clear();
        availableRoadTypes.Add(LevelRoadType.normal);
        allowedRoads = GetAllowedRoads(availableRoadTypes);
        yield return StartCoroutine(SpawnRoadFromList(PickNextPossibleRoads(allowedRoads), true, false));

        for (int i = 0; i < numRoadsSpawn - 1; i++)
        {
            availableRoadTypes.Clear();
            // GetPossibleRoadTypes returns the availableRoadTypes field itself, so this assignment
            // keeps the same list object.
            availableRoadTypes = GetPossibleRoadTypes();
            allowedRoads = GetAllowedRoads(availableRoadTypes);
            yield return StartCoroutine(SpawnRoadFromList(PickNextPossibleRoads(allowedRoads), false, false));
        }
        
        availableRoadTypes.Clear();
        availableRoadTypes = GetPossibleRoadTypes();
        allowedRoads = GetAllowedRoads(availableRoadTypes);
        yield return StartCoroutine(SpawnRoadFromList(PickNextPossibleRoads(allowedRoads), true, false));

        Debug.Log("Constuido");
    }

    /// <summary>
    /// After the base starts movement, the character at index 1 is switched to its racing state.
    /// </summary>
    public override void StartMovement()
    {
        base.StartMovement();
        MLPCharacter character = minigameCore.Characters[1];
        runnerStates = (Character.RunnerStates) character.bodyController.states;
        runnerStates.SetCurrrent(runnerStates.racing);
    }

    /// <summary>
    /// Flags that decide which super boost variant PickNextPossibleRoads prefers.
    /// </summary>
    private bool superBoostAvailable1 = true;
    private bool superBoostAvailable2 = true;

    /// <summary>
    /// Picks a random entry of roads and spawns it unless bEndRoad is set. Exclusions are aged
    /// before the chosen road's own exclusions are added, so a new exclusion with numRoads 2 blocks
    /// its type for the next two picks: it drops to 1 after the first, then to 0 after the second
    /// and is removed.
    /// </summary>
    private IEnumerator SpawnRoadFromList( List<LevelRoad> roads, bool createTrigger = false, bool userDetectWhenOnCamera = true)
    {
        if (!bEndRoad)
        {
            int random = UnityEngine.Random.Range( 0, roads.Count);
            
            // if pieces exluded, reduce counter or remove
            if (actualExcludedRoads.Count > 0)
            {
                // Iterates over a copy because removing from actualExcludedRoads while enumerating
                // it would throw.
                List<ExcludedRoadType> actualClone = new List<ExcludedRoadType>(actualExcludedRoads);
                foreach (ExcludedRoadType excluded in actualClone)
                {
                    excluded.numRoads -= 1;
                    if (excluded.numRoads <= 0)
                    {
                        actualExcludedRoads.Remove(excluded);
                    }
                }
            }
            
            // if road has exclusion add to actual Exclude
            if (roads[random].excludedRoads.Count > 0)
            {
                foreach (var excludedRoad in roads[random].excludedRoads)
                {
                    // A new entry is built from the road's values, so the decrements above act on
                    // it rather than on the road's configured exclusion.
                    ExcludedRoadType newExcluded = new ExcludedRoadType();
                        newExcluded.numRoads = excludedRoad.numRoads;
                        newExcluded.roadType = excludedRoad.roadType;
                    actualExcludedRoads.Add(newExcluded);
                }
            }

            // createTrigger and userDetectWhenOnCamera are passed through to the base SpawnRoad
            // unchanged.
            yield return SpawnRoad(roads[random], createTrigger, userDetectWhenOnCamera);
        }
        yield return null;
    }
    
    /// <summary>
    /// Fills the shared availableRoadTypes list with the types from the current rule set that may
    /// come next. First and end are dropped. Obstacle and bunny need a positive obstacleProbability
    /// and, right after an obstacle or bunny road, also a positive obstacleCombinationProbability.
    /// Boost needs a positive boostProbability, super boosts need superBoostAvailable, and any
    /// other type passes.
    /// </summary>
    private List<LevelRoadType> GetPossibleRoadTypes()
    {
        availableRoadTypes.Clear ();
        LevelRoadRules actualRules = GetActualRules();

        foreach (var roadType in actualRules.roadTypes)
        {
            
            switch (roadType)
            {
                case LevelRoadType.first:
                    break;
                
                case LevelRoadType.end:
                    break;
                
                default:

                    if (roadType == LevelRoadType.obstacle || roadType == LevelRoadType.bunny)
                    {
                        if (actualRules.obstacleProbability > 0)
                        {
                            if (lastRoad != null)
                            {
                                if (lastRoad.roadType == LevelRoadType.obstacle || lastRoad.roadType == LevelRoadType.bunny )
                                {
                                    if (actualRules.obstacleCombinationProbability > 0)
                                    {
                                        availableRoadTypes.Add(roadType);
                                    }    
                                }
                                else
                                {
                                    availableRoadTypes.Add(roadType);
                                }
                            }
                            else
                            {
                                // With no previous road there is no combination to limit.
                                availableRoadTypes.Add(roadType);    
                            }
                        }
                    }
                    else if (roadType == LevelRoadType.boost)
                    {
                        if (actualRules.boostProbability > 0)
                        {
                            availableRoadTypes.Add(roadType);
                        }
                    }
                    else if (roadType == LevelRoadType.superBoost1 || roadType == LevelRoadType.superBoost2 ||
                             roadType == LevelRoadType.superBoostAll)
                    {
                        if (actualRules.superBoostAvailable)
                        {
                            availableRoadTypes.Add(roadType);
                        }
                    }
                    else
                    {
                        // Types with no rule of their own, such as normal, always pass.
                        availableRoadTypes.Add(roadType);    
                    }
                    break;
            }
        }
        
        return availableRoadTypes;
    }

    /// <summary>
    /// Reused result list for PickNextPossibleRoads; callers get this field back, so its contents
    /// hold only until the next call.
    /// </summary>
    private List<LevelRoad> nextPossibleRoads = new List<LevelRoad>();

    /// <summary>
    /// Narrows availableR to the group the next road is drawn from. Any super boost road wins
    /// outright, and the result then holds exactly that one road. Otherwise a single random draw
    /// chooses among obstacle or bunny, boost, and normal, using percentages from the current
    /// rules.
    /// </summary>
    private List<LevelRoad> PickNextPossibleRoads(List<LevelRoad> availableR)
    {
        nextPossibleRoads.Clear();
        LevelRoadRules actualRules = GetActualRules();
        List<LevelRoad> findSuperBoostRoads =
            availableR.FindAll(findRoads => findRoads.roadType == LevelRoadType.superBoost2 || 
                                            findRoads.roadType == LevelRoadType.superBoost1 || 
                                            findRoads.roadType == LevelRoadType.superBoostAll );
        List<LevelRoad> findBunnyRoads =
            availableR.FindAll(findRoads => findRoads.roadType == LevelRoadType.bunny );
        List<LevelRoad> findObstacleRoads =
            availableR.FindAll(findRoads => findRoads.roadType == LevelRoadType.obstacle );
        List<LevelRoad> findBoostRoads =
            availableR.FindAll( findRoads => findRoads.roadType == LevelRoadType.boost );

        bool needSuperBoost = findSuperBoostRoads.Count > 0;
        bool needBunny = findBunnyRoads.Count > 0;
        bool needObstacle = findObstacleRoads.Count > 0;
        bool needBoost = findBoostRoads.Count > 0;
        
        if (needSuperBoost)
        {
            if (superBoostAvailable1 && superBoostAvailable2)
            {
                LevelRoad suerBoostRoad;
                // With both flags set a superBoostAll road is preferred; if there is none, the
                // first super boost road found is used.
                suerBoostRoad = availableR.Find(findRoad => findRoad.roadType == LevelRoadType.superBoostAll) ?? findSuperBoostRoads[0];
                nextPossibleRoads.Add(suerBoostRoad);
            }
            else if (superBoostAvailable1)
            {
                LevelRoad suerBoostRoad;
                suerBoostRoad = availableR.Find(findRoad => findRoad.roadType == LevelRoadType.superBoost1) ?? findSuperBoostRoads[0];
                nextPossibleRoads.Add(suerBoostRoad);
            }
            else
            {
                LevelRoad suerBoostRoad;
                suerBoostRoad = availableR.Find(findRoad => findRoad.roadType == LevelRoadType.superBoost2) ?? findSuperBoostRoads[0];
                nextPossibleRoads.Add(suerBoostRoad);
            }
        }
        else
        {
            // Example: obstacleProbability 30, obstacleCombinationProbability 50, boostProbability
            // 20, previous road an obstacle: actual = 0.5 * 0.3 = 0.15 and boostActual = 0.2. A
            // draw of 0.1 then gives obstacle or bunny roads, 0.25 gives boost roads and 0.4 gives
            // normal roads.
            float random = UnityEngine.Random.Range( 0f, 1.0f);
            
            float obstacleProb = actualRules.obstacleProbability / 100f;
            float combinationProb = actualRules.obstacleCombinationProbability / 100f;
            float boostProb = actualRules.boostProbability / 100f;
            float actual = 0;
            
            if (needBunny || needObstacle)
            {
                if (combinationProb > 0)
                {
                    if (lastRoad.roadType == LevelRoadType.bunny || lastRoad.roadType == LevelRoadType.obstacle)
                    {
                        actual = combinationProb * obstacleProb;
                    }
                    else
                    {
                        actual = obstacleProb;
                    }
                }
                else
                {
                    // With no combination chance, an obstacle or bunny road never directly follows
                    // another one.
                    if (lastRoad.roadType == LevelRoadType.bunny || lastRoad.roadType == LevelRoadType.obstacle)
                    {
                        actual = 0;
                    }
                    else
                    {
                        actual = obstacleProb;
                    }
                }
            }
            
            // The boost share only counts when a boost road is actually in availableR.
            float boostActual = ( needBoost ) ? boostProb : 0;

            if (random < actual + boostActual)
            {
                if ((needBunny || needObstacle) && random < actual )
                {
                    foreach (var road in availableR)
                    {
                        if (road.roadType == LevelRoadType.bunny || road.roadType == LevelRoadType.obstacle)
                        {    
                            nextPossibleRoads.Add(road);
                        }
                    }
                }
                else
                {
                    //Check Boost
                    foreach (var road in availableR)
                    {
                        if (road.roadType == LevelRoadType.boost)
                        {    
                            nextPossibleRoads.Add(road);
                        }
                    }
                }
            }
            else
            {
                // Draws above both thresholds fall back to normal roads; this replaces the field
                // with a new list, which the next call clears.
                List<LevelRoad> findBoostRoadtoCheck =
                    availableR.FindAll(
                        findRoads => findRoads.roadType == LevelRoadType.normal );
                nextPossibleRoads = findBoostRoadtoCheck;
            }
        }

        return nextPossibleRoads;
    }

    private List<LevelRoad> allowerRoads = new List<LevelRoad>();
    /// <summary>
    /// Maps road types to road pieces in levelRoadsData. Past the duration threshold, a road passes
    /// when its type is in availableRoadTypes and not in actualExcludedRoads; exclusions are
    /// ignored while lastRoad is null. Below the threshold, only normal roads are returned whatever
    /// types are asked for. The result is the shared allowerRoads field.
    /// </summary>
    private List<LevelRoad> GetAllowedRoads( List<LevelRoadType> availableRoadTypes)
    {
        allowerRoads.Clear();

        if (((Runner1MiniGame) minigameCore).GetDuration() > timerStopGeneration)
        {
            foreach (var road in levelRoadsData.levelRoads)
            {
                List<ExcludedRoadType> findExcluded =
                    actualExcludedRoads.FindAll(findRoads => findRoads.roadType == road.roadType);

                // A road is added once per matching entry in availableRoadTypes, so a duplicated
                // type doubles that road's chance in the random pick.
                if (lastRoad == null || (lastRoad != null && findExcluded.Count == 0))
                {
                    foreach (var roadType in availableRoadTypes)
                    {
                        if (road.roadType == roadType)
                        {
                            allowerRoads.Add(road);             
                        }
                    }
                }
            }
        }
        else
        {
            foreach (var road in levelRoadsData.levelRoads)
            {
                if (road.roadType == LevelRoadType.normal)
                {
                    allowerRoads.Add(road);
                }
            }
        }
        
        return allowerRoads;
    }

    private List<float> farCharacters = new List<float>();

    /// <summary>
    /// Example: percentageMinigame 20 gives firstPartRules, 33 or 50 gives secondPartRules, and 66
    /// or more gives thirdPartRules.
    /// </summary>
    protected LevelRoadRules GetActualRules()
    {
        LevelRoadRules actualRules = firstPartRules;

        if (percentageMinigame < 33)
        {
            actualRules = firstPartRules;
        } 
        else if (percentageMinigame >= 33 && percentageMinigame < 66)
        {
            actualRules = secondPartRules;
        }
        else
        {
            actualRules = thirdPartRules;
        }

        return actualRules;
    }
    
    /// <summary>
    /// Ends the track by spawning the first road allowed for the end type, with camera detection
    /// on. It then records each character's z position in farCharacters, in Characters order, and
    /// tells the minigame the road has ended.
    /// </summary>
    public override void TimerEnd()
    {
        base.TimerEnd();

        availableRoadTypes.Clear();
        availableRoadTypes.Add(LevelRoadType.end);
        allowedRoads = GetAllowedRoads(availableRoadTypes);
        StartCoroutine(SpawnRoad (allowedRoads[0], false, true));
        
        farCharacters.Clear();
        foreach (var character in minigameCore.Characters)
        {
           farCharacters.Add(character.transform.position.z);
        }

        ( (Runner1MiniGame) minigameCore).RoadEnd();
    }

    /// <summary>
    /// Instantiates the move point set at the generator's position under its parent, puts both
    /// characters at the middle index and sets up the camera group.
    /// </summary>
    protected override void SpawnMovePoints()
    {
        Vector3 vecPos = transform.position;
        roadPoints = Instantiate(roadMovePoints, vecPos,
            Quaternion.identity, transform.parent);
        
        RoadMovePoints movePoints = roadPoints.GetComponent<RoadMovePoints>();
        character1MovePoints = movePoints.character1MovePoints;
        // Example: 10 points give index 10 / 2 - 1 = 4.
        character1MovePointPos = character1MovePoints.Count / 2 - 1;
        character2MovePoints = movePoints.character2MovePoints;
        character2MovePointPos = character2MovePoints.Count / 2 - 1;

        // Slot 0 follows the road's camera point; slots 1 and 2 follow the characters at index 0
        // and 1, each with weight 1 and radius 0.1.
        targetGroup.m_Targets = new CinemachineTargetGroup.Target[minigameCore.Characters.Count + 1];
        var targetTransform = new CinemachineTargetGroup.Target();
        targetTransform.target = movePoints.cameraFollowPoint;
        targetTransform.weight = 1;
        targetTransform.radius = 0.1f;
        targetGroup.m_Targets[0] = targetTransform;
        targetTransform.target = minigameCore.Characters[0].transform;
        targetTransform.weight = 1;
        targetTransform.radius = 0.1f;
        targetGroup.m_Targets[1] = targetTransform;
        targetTransform.target = minigameCore.Characters[1].transform;
        targetTransform.weight = 1;
        targetTransform.radius = 0.1f;
        targetGroup.m_Targets[2] = targetTransform;
    }

    /// <summary>
    /// Returns the type of a random road without spawning it or touching the exclusions.
    /// </summary>
    private LevelRoadType SimulateSpawnRoad(List<LevelRoad> roads)
    {
        var rand = UnityEngine.Random.Range(0, roads.Count);
        return roads[rand].roadType;
    }


    /// <summary>
    /// Acts only for a GameObject that belongs to one of the characters, adding one batch of
    /// numRoadsSpawn roads with a trigger on the last. The spawns are started, not awaited.
    /// SpawnRoadFromList does its exclusion bookkeeping before its first yield, so each following
    /// pick in the loop already sees it.
    /// </summary>
    public override IEnumerator SpawnRoadFromTrigger( GameObject character)
    {
        if (!bEndRoad)
        {
            foreach ( MLPCharacter charact in minigameCore.Characters)
            {
                if ( character.gameObject == charact.gameObject )
                {
                    availableRoadTypes.Clear();
                    allowedRoads.Clear();
                    for (int i = 0; i < numRoadsSpawn - 1; i++)
                    {
                        availableRoadTypes = GetPossibleRoadTypes();
                        allowedRoads = GetAllowedRoads(availableRoadTypes);
                        // From the second call on, DestroyLastRoad is called once for each new
                        // road.
                        if ( startToDestroyN >= 1)
                        {
                            DestroyLastRoad();
                        }
                        StartCoroutine(SpawnRoadFromList( PickNextPossibleRoads(allowedRoads), false, false));
                    }
                    availableRoadTypes = GetPossibleRoadTypes();
                    allowedRoads = GetAllowedRoads(availableRoadTypes);
                    if ( startToDestroyN >= 1)
                    {
                        DestroyLastRoad();
                    }
                    StartCoroutine(SpawnRoadFromList( PickNextPossibleRoads(allowedRoads), true, false));
                    // Stops after the first matching character, so at most one batch is spawned
                    // per call.
                    break;
                }
            }
            
            startToDestroyN++;
        }
        yield return null;
    }

    /// <summary>
    /// Runs the base move first, and once bEnd is set nothing more changes. For nCharacter 2 the
    /// index moves by triggerAdd and is clamped; with 10 points, 8 plus 3 gives 9 and 0 minus 1
    /// gives 0.
    /// </summary>
    public override void MoveCharacterFromTrigger(int nCharacter, Character.Racing racing, int triggerAdd)
    {
        base.MoveCharacterFromTrigger(nCharacter, racing, triggerAdd);

        if (bEnd)
        {
            return;
        }

        switch (nCharacter)
        {
            case 2:
                character2MovePointPos += triggerAdd;

                character2MovePointPos = Mathf.Clamp(character2MovePointPos,
                    0,
                    character2MovePoints.Count - 1);

                racing.GoTo(character2MovePoints[character2MovePointPos].position);
                break;
        }
    }

    /// <summary>
    /// Index 0 reports the base class's first-character index and 1 this class's second-character
    /// index; other values defer to the base.
    /// </summary>
    public override int GetCharacterMovePointPos(int nCharacter)
    {
        switch (nCharacter)
        {
            case 0:
                return character1MovePointPos;
            case 1:
                return character2MovePointPos;
        }

        return base.GetCharacterMovePointPos(nCharacter);
    }

    /// <summary>
    /// Resets the second character to the middle move point, as SpawnMovePoints does, and clears
    /// all exclusions so the next run starts unrestricted.
    /// </summary>
    public override void FinishGenerator()
    {
        base.FinishGenerator();

        if (character2MovePoints != null && character2MovePoints.Count > 0)
        {
            character2MovePointPos = character2MovePoints.Count / 2 - 1;
        }
        
        actualExcludedRoads.Clear();
    }
}
