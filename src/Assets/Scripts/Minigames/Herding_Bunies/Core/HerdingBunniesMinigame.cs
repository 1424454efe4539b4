/*
 * Runs a timed bunny-herding minigame in which players steer pooled bunnies into a yard, score
 * points as bunnies reach the yard's exit point, and start a new round once every active bunny has
 * been scored. Instantiate wires the characters and starts loading and pooling bunnies, and
 * StartGame waits for that pool before resetting scores and setting up the first round. When the
 * last bunny exits with time left, NextRound resets a sequence node, and its step-done event runs
 * a screen transition that calls SetUpRound with the next scripted or randomly chosen round.
 * Update counts the shared round timer down, and pumpkins reaching the exit point add time to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fenmetro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class HerdingBunniesMinigame : MinigameCore<Score>
{
    [SerializeField]
    private MinigamePhase minigamePhase;
    [SerializeField]
    private HerdingMinigames_GUI gui;

    [SerializeField]
    private float timeToEnd = 2.5f;

    [SerializeField] 
    private List<HerdingBunniesCharacter> herdingCharacters;
    
    /// <summary>
    /// Bunnies currently in play; each scored bunny moves from here back to bunniesPool, and an
    /// empty list means the round is cleared.
    /// </summary>
    public List<Bunny> bunnies = new List<Bunny>();
    /// <summary>
    /// Inactive bunnies ready for reuse, created with capacity BunnyPoolMaxCapacity so
    /// InitializeBunnies fills it with 90 instances.
    /// </summary>
    private readonly List<Bunny> bunniesPool = new List<Bunny>(BunnyPoolMaxCapacity);
    
    [Header("Prefabs")]
    [SerializeField] private AssetReference bunnyPrefab;
    
    [Space]
    [SerializeField] private Transform[] floors;
    private Transform floor;
    
    /// <summary>
    /// Flag set of positions already taken this round (yard, bunny holes), rebuilt in SetUpRound so
    /// mud avoids them.
    /// </summary>
    [SerializeField] private HerdingMinigames_Positions occupiedPositions;
    [Header("Yard")]
    [SerializeField] private YardSet yards;
    [SerializeField] private Transform bunniesParent;

    [Header("Mud")]
    [SerializeField] private BunnyMudsPositions mudPositions;
    
    [Header("Bunny Holes")]
    [SerializeField] private BunnyHolesPositions bunnyHolePositions;
    [Header("Pumpkins")]
    [SerializeField] private BunniesPumpkin[] pumpkins;

    [Header("Scores")] 
    [SerializeField] private int bunnyScore;
    [SerializeField] private int bunnySpecialScore;
    [SerializeField] private int pumpkinExtraTime;
    /// <summary>
    /// Seconds allowed between two scored bunnies for the combo count to keep growing rather than
    /// restart.
    /// </summary>
    [SerializeField] private float maxTimeBetweenPointsForBonus;
    [Header("Audio")]
    [SerializeField] private AudioClip nextRound;
    [SerializeField] private AudioClip pumpkinIn;
    [SerializeField] private AudioClip transition;
    /// <summary>
    /// Seconds left before another bunny-in sound may play; Update counts it down to zero.
    /// </summary>
    private float bunnyInTimer;
    [SerializeField] private List<AudioClip> bunnyIn;
    public MinigameStarScoreInfo startScoreInfo;
    /// <summary>
    /// Time.time of the last scored bunny, compared against maxTimeBetweenPointsForBonus.
    /// </summary>
    private float lastTimeBetweenPointsForBonus;
    /// <summary>
    /// Sorted by numberOfBunnys, highest first, in StartGameIE so the first limit reached gives the
    /// largest applicable multiplier.
    /// </summary>
    [SerializeField] private List<BonusLimit> bonusLimits;
    private int bonusCount;
    public override bool Active => active;

    [Header("Rounds")]
    [SerializeField] private float roundsDuration;
    /// <summary>
    /// Rounds 0 to this count minus one are taken from roundsPrefabs in order; later rounds are
    /// drawn from roundPosibilities.
    /// </summary>
    [SerializeField] private int numberOfRoundsInOrder;
    private int roundCounter;
    /// <summary>
    /// Seconds left on the shared timer, kept between 0 and roundsDuration by Update.
    /// </summary>
    private float roundsCurrentDuration;
    private bool timerActive;
    [SerializeField] private HerdingBunniesRoundInfo[] roundsPrefabs;
    /// <summary>
    /// Rounds eligible for random selection, refreshed by UpdateRoundPosibilities from the
    /// remaining time.
    /// </summary>
    private List<HerdingBunniesRoundInfo> roundPosibilities;

    [System.Serializable] public struct BonusLimit
    {
        public int numberOfBunnys;
        public int bonusModifier;
    }
    
    [System.Serializable]
    private struct HerdingBunniesRoundInfo
    {
        [Range(0,90)] public int numOfBunnies;
        [Range(0,90)] public int numOfSpecialBunnies;
        [Range(0,5)]public int numOfPumpkins;
        [Range(0,4)]public int numOfMud;
        public bool bunnyHoles;
        /// <summary>
        /// A round becomes eligible once remaining time drops to this value or below.
        /// </summary>
        public float timeToAddToPosibilities;
        /// <summary>
        /// A round stops being eligible once remaining time drops to this value or below; with add
        /// 40 and remove 10 it can be drawn while 10 &lt; remaining &lt;= 40.
        /// </summary>
        public float timeToRemoveFromPosibilities;
    }

    public const int BunnyPoolMaxCapacity = 90;

    public bool active;
    public SequenceNode changePhaseSequenceNode;
    public SequenceNode initPhaseSequenceNode;
    private bool bunniesInitialized;

    public override void StartTutorial()
    {
        gui.HideUI();
        gui.PauseTimer();
    }

    public override void StartGame()
    {
        StartCoroutine(StartGameIE());
    }

    /// <summary>
    /// Setup must wait for InitializeBunnies, started from Instantiate, because SetUpRound takes
    /// bunnies from the pool.
    /// </summary>
    IEnumerator StartGameIE()
    {
        active = true;
        yield return new WaitUntil(() => bunniesInitialized);
        List<MinigamePJ> pjs = new List<MinigamePJ>();
        if (Mode == MinigamePlayersType.multiplayer)
        {
            GameSession gameSession = BaseSystem.Get().gameSession;
            pjs.Add(gameSession.GetPjFromPlayer(1));
            pjs.Add(gameSession.GetPjFromPlayer(2));
        }

        gui.SetGameMode(Mode, true, pjs);
        gui.PauseTimer();
        // Descending order lets IncreaseBunnyScore stop at the first limit the combo count has
        // reached.
        bonusLimits = bonusLimits.OrderByDescending(t => t.numberOfBunnys).ToList();
        RestartGame();
        // The first round always uses roundsPrefabs[0]; in multiplayer a second call with player 1
        // adds holes, mud and pumpkins but leaves the yard and bunnies in place.
        SetUpRound(ref roundsPrefabs[0],0,true);
        if (Mode == MinigamePlayersType.multiplayer)
        {
            SetUpRound(ref roundsPrefabs[0],1, true);
        }
        gui.ShowGUI();
        // Clears the loading flag set in OnEnable, now that the bunny asset is loaded and the
        // round is built.
        minigamePhase.minigame.SetAddressablesLoading(false);
        if (!audioSource.isPlaying)
        {
            audioSource.loop = true;
            audioSource.Play();
        }

        herdingCharacters = GetHerdingCharacters();
    }
    
    public override void FinishGame()
    {
        foreach (var character in minigamePhase.minigame.Characters)
        {
            character.bodyController.states.Wait(() => { });
        }
        gui.HideGUI();
    }

    /// <summary>
    /// Returns the stage to an empty state: bunnies back to the pool, scores and timer reset, and
    /// pumpkins, holes and mud hidden.
    /// </summary>
    public void CleanStage()
    {
        RestartGame();
        gui.HideGUI();
        foreach (var character in
            minigamePhase.minigame.Characters)
        {
            character.bodyController.states.Walk();
        }

        for (int i = 0; i < pumpkins.Length; i++)
        {
            pumpkins[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < bunnyHolePositions.BunnyHolePositions.Length; i++)
        {
            bunnyHolePositions.BunnyHolePositions[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < mudPositions.MudPositions.Length; i++)
        {
            mudPositions.MudPositions[i].gameObject.SetActive(false);
        }
    }
    
    public override void UpdateGame()
    {
    }

    /// <summary>
    /// Only clears active; Update invokes it timeToEnd seconds after the timer runs out, so Active
    /// stays true during that delay.
    /// </summary>
    void SetActive()
    {
        active = false;
    }
    void Update()
    {
        bunnyInTimer -= Time.deltaTime;
        if (bunnyInTimer < 0)
        {
            bunnyInTimer = 0;
        }
        if (timerActive)
        {
            // The clamp also caps time added by pumpkins: with roundsDuration 60, 58 left and
            // pumpkinExtraTime 5, the 63 becomes 60 on the next running frame.
            roundsCurrentDuration = Mathf.Clamp(roundsCurrentDuration - Time.deltaTime, 0,roundsDuration);

            // Ceiling keeps the display from reading zero early, so 2.3 seconds left shows 3.
            gui.SetTimer(0, (int) Mathf.Ceil(roundsCurrentDuration));
            
            if (Mode == MinigamePlayersType.multiplayer)
            {
                gui.SetTimer(1,(int)Mathf.Ceil(roundsCurrentDuration));
            }

            if (roundsCurrentDuration <= 0)
            {
                StopTime();
                gui.OnTimerFinished();
                for (int i = 0; i < Characters.Count; i++)
                {
                    Characters[i].bodyController.states.Wait(() => { });
                }
                Invoke(nameof(SetActive), timeToEnd);
            }
        }
    }

    /// <summary>
    /// Both score entries are reset even in single player, so Scores must hold at least two.
    /// </summary>
    private void RestartGame()
    {
        active = true;
        roundsCurrentDuration = roundsDuration;
        gui.SetTimer(0,(int)roundsCurrentDuration);
        Scores[0].Value = 0;
        Scores[1].Value = 0;
        gui.SetScore(0,Scores[0].Value);
        if (Mode == MinigamePlayersType.multiplayer)
        {
            gui.SetTimer(1,(int)roundsCurrentDuration);
            gui.SetScore(1,Scores[1].Value);
        }
        
        roundCounter = 0;
        if (roundPosibilities == null)
        {
            roundPosibilities = new List<HerdingBunniesRoundInfo>();
        }
        else
        {
            roundPosibilities.Clear();
        }

        // Active bunnies are returned to the pool before the list is cleared so none are lost
        // between games.
        bunniesPool.AddRange(bunnies);
        for (int i = 0; i < bunnies.Count; i++)
        {
            bunnies[i].gameObject.SetActive(false);
        }
        bunnies.Clear();

        herdingCharacters = GetHerdingCharacters();
    }

    
    /// <summary>
    /// The nPlayer argument is not used here; the round change continues when
    /// changePhaseSequenceNode reports its step done.
    /// </summary>
    void NextRound(int nPlayer)
    {
        minigamePhase.minigame.Characters[0].bodyController.states.Wait(() => { });
        if (Mode == MinigamePlayersType.multiplayer)
        {
            minigamePhase.minigame.Characters[1].bodyController.states.Wait(() => { });
        }
        gui.ShowNextRoundSign(1.5f);
        changePhaseSequenceNode.ResetNode();
        audioSource.PlayOneShot(nextRound);
    }

    /// <summary>
    /// Matches the onStepDone handler signature and continues with player 0.
    /// </summary>
    void OnChangingPhaseSequenceDone(GameNode questNode)
    {
        OnChangingPhaseSequenceDone(questNode,0);
    }
    void OnChangingPhaseSequenceDone(GameNode questNode, int nPlayer)
    {
        GameplayPhase game = (GameplayPhase) this.minigamePhase;
        // The next round is built only once the transition screen has fully covered the view;
        // SetUpRound later calls GoOut to reveal it.
        game.setShotScreen.GoIn(()=>{ ActionOnShotIn(nPlayer); });
        audioSource.PlayOneShot(transition);
    }

    void ActionOnShotIn(int nPlayer)
    {
        StartCoroutine(OnSetShotIn(nPlayer));
    }

    IEnumerator OnSetShotIn(int nPlayer)
    {
        // If the timer expired during the transition, the game ends instead of starting another
        // round.
        if (roundsCurrentDuration <= 0)
        {
            active = false;
            yield break;
        }
        roundCounter++;
        if (roundCounter < numberOfRoundsInOrder)
        {
            yield return new WaitUntil(() => bunniesInitialized);
            SetUpRound(ref roundsPrefabs[roundCounter],nPlayer);
        }
        else
        {
            yield return new WaitUntil(() => bunniesInitialized);
            UpdateRoundPosibilities();
            // Random.Range with integers excludes the upper bound, so any entry can be picked; the
            // list must hold at least one round here.
            var info = roundPosibilities[Random.Range(0, roundPosibilities.Count)];
            SetUpRound(ref info, nPlayer);
        }
    }

    private void UpdateRoundPosibilities()
    {
        // Entries selected by this predicate have a removal time at or above the remaining time,
        // so they are taken out before new ones are added.
        roundPosibilities.Remove(t => t.timeToRemoveFromPosibilities >= roundsCurrentDuration);
        // Adds rounds whose window contains the remaining time and that are not already listed;
        // Contains compares the structs by value.
        roundPosibilities.AddRange(roundsPrefabs.FindAll(
                t => t.timeToAddToPosibilities >= roundsCurrentDuration && 
                t.timeToRemoveFromPosibilities < roundsCurrentDuration && 
                !roundPosibilities.Contains(t))
            .ToList());
    }

    void StartTime()
    {
        timerActive = true;
        gui.ResumeTimer();
    }
    void StopTime()
    {
        timerActive = false;
        gui.PauseTimer();
    }

    #region EventIncrementScore

    /// <summary>
    /// The first character in the list is player 0 and every other character is player 1.
    /// </summary>
    public override void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters)
    {
        base.Instantiate(minigameMode, characters);
        foreach (var mlpCharacter in characters)
        {
            var herdingBunniesCharacter = mlpCharacter.GetComponent<HerdingBunniesCharacter>();
            herdingBunniesCharacter.herdingBunniesMinigame = this;
            if (characters.IndexOf(mlpCharacter) == 0)
                herdingBunniesCharacter.playerIndex = 0;
            else
                herdingBunniesCharacter.playerIndex = 1;
        }
        this.Characters[0].gameObject.SetActive(true);
        if (Mode == MinigamePlayersType.multiplayer)
        {
            this.Characters[1].gameObject.SetActive(true);
        }
        StartCoroutine(InitializeBunnies());
    }
    
    /// <summary>
    /// Loads the bunny prefab only if no load was started, then creates the pool and hooks the yard
    /// callbacks before signalling readiness.
    /// </summary>
    IEnumerator InitializeBunnies()
    {
        bunniesInitialized = false;
        if (!bunnyPrefab.OperationHandle.IsValid())
        {
            bunnyPrefab.LoadAssetAsync<GameObject>();
        }

        yield return new WaitUntil(() => bunnyPrefab.Asset != null);
        // Capacity is 90 here because the pool was created with that capacity and is still empty.
        for (int i = 0; i < bunniesPool.Capacity; i++)
        {
            var bunny = Instantiate(bunnyPrefab.Asset as GameObject).GetComponent<Bunny>();
            bunny.gameObject.SetActive(false);
            bunniesPool.Add(bunny);
            bunny.transform.parent = bunniesParent;
            bunny.transform.position = floors[0].position;
            bunny.transform.rotation = Quaternion.identity;
        }
        // The yard reports bunnies and pumpkins entering it, while the exit reports them reaching
        // the scoring point.
        yards.yard.Initialize(OnBunnyEnterYard, OnPumpkinEnterYard);
        yards.yardExit.Initialize(OnBunnyEnterExitPoint, OnPumpkinEnterExitPoint);
        bunniesInitialized = true;
        yield return null;
    }
    
    /// <summary>
    /// Player 0 picks the yard and spawns bunnies; a second player only marks the existing yard as
    /// occupied. Holes must be placed before mud because mud skips positions they occupy.
    /// </summary>
    void SetUpRound(ref HerdingBunniesRoundInfo info, int nPlayer, bool firstRound = false)
    {
        GameplayPhase gameplayPhase = (GameplayPhase) this.minigamePhase;
        gameplayPhase.setShotScreen.GoOut();
        occupiedPositions = 0;
        if (nPlayer == 0)
        {
            InstantiateYard(nPlayer);
        }
        else
        {
            occupiedPositions |= this.yards.yard.Position;
        }
        if (nPlayer == 0)
        {
            InstantiateBunnies(ref info, nPlayer);
        }
        InstantiateBunnyHoles(ref info, nPlayer);
        InstantiateMud(ref info, nPlayer);
        InstantiatePumpkins(ref info, nPlayer);
        
        var mLpCharacter = minigamePhase.minigame.Characters[0];
        mLpCharacter.bodyController.states.Walk();
        mLpCharacter.transform.rotation = this.yards.yard.transform.rotation;
        // Player 1 starts one unit in front of the yard and one unit to its left; player 2 uses
        // the mirrored spot to the right.
        mLpCharacter.transform.position = this.yards.yard.transform.position + this.yards.yard.transform.forward * 1 -
                                          this.yards.yard.transform.right * 1;
        if (Mode == MinigamePlayersType.multiplayer)
        {
            var mLpCharacter2 = minigamePhase.minigame.Characters[1];
            mLpCharacter2.bodyController.states.Walk();
            mLpCharacter2.transform.rotation = this.yards.yard.transform.rotation;
            mLpCharacter2.transform.position = this.yards.yard.transform.position + this.yards.yard.transform.forward * 1 +
                                              this.yards.yard.transform.right * 1;
        }

        gui.ShowGUI();
        gui.SetScore(0,Scores[0].Value);
        gui.InitializeTimerAnimation((int)roundsDuration, true);
        StartTime();
        if (!firstRound)
        {
            gui.ShowGoSign(1.5f);
            initPhaseSequenceNode.ResetNode();
        }

    }

    /// <summary>
    /// One random yard option is opened and the others closed; floors is indexed by the same
    /// choice, so it must line up with the yard options.
    /// </summary>
    void InstantiateYard(int nPlayer)
    {
        var positionOptions = yards.yardPositions.positions;
        int select = UnityEngine.Random.Range(0, positionOptions.Length);
        for (int i = 0; i < positionOptions.Length; i++)
        {
            positionOptions[i].SetOpen(i == select);
        }
        
        for (int i = 0; i < floors.Length; i++)
        {
            floors[i].gameObject.SetActive(i == select);
        }

        floor = floors[select];
        yards.yard.SetYard(positionOptions[select].transform.position,positionOptions[select].transform.rotation, positionOptions[select].Position);
        occupiedPositions |= this.yards.yard.Position;
        gui.SetYardPosition(positionOptions[select].transform.position,positionOptions[select].Position);
    }
    
    /// <summary>
    /// The normal and special bunny counts together must not exceed the pooled bunnies, since each
    /// takes the first pool entry.
    /// </summary>
    void InstantiateBunnies(ref HerdingBunniesRoundInfo info, int nPlayer)
    {
        Vector3 position = Vector3.zero;
        Bunny ObtainBunnyFromPool()
        {
            var result = bunniesPool[0];
            result.gameObject.SetActive(true);
            bunnies.Add(result);
            bunniesPool.RemoveAt(0);
            return result;
        }

        int totalBunnies = info.numOfBunnies;
        for (int i = 0; i < totalBunnies; i++)
        {
            var bunny = ObtainBunnyFromPool();
            // Each yard side uses its own spawn box passed to GetRandomPoint; for a North yard
            // normal bunnies use x from -5 to 5 and z from -3 to 0.
            switch (yards.yard.Position)
            {
                case HerdingMinigames_Positions.North:
                    NavMeshUtils.GetRandomPoint(floor,new Vector3(-5,1,-3),new Vector3(5,1,0), out  position);
                    break;
                case HerdingMinigames_Positions.East:
                    NavMeshUtils.GetRandomPoint(floor,new Vector3(-5,1,-3),new Vector3(0,1,3), out  position);
                    break;
                case HerdingMinigames_Positions.South:
                    NavMeshUtils.GetRandomPoint(floor,new Vector3(-5,1,0),new Vector3(5,1,3), out  position);
                    break;
                case HerdingMinigames_Positions.West:
                    NavMeshUtils.GetRandomPoint(floor, new Vector3(0,1,-3),new Vector3(5,1,3), out  position);
                    break;
            }
            
            bunny.Initialize(position,false);
        }

        // Special bunnies use different boxes for the South and West yards, and are initialized
        // with the special flag so they score bunnySpecialScore.
        for (int i = 0; i < info.numOfSpecialBunnies; i++)
        {
            var bunny = ObtainBunnyFromPool();
            switch (yards.yard.Position)
            {
                case HerdingMinigames_Positions.North:
                    NavMeshUtils.GetRandomPoint(floor,new Vector3(-5,1,-3),new Vector3(5,1,0), out  position);
                    break;
                case HerdingMinigames_Positions.East:
                    NavMeshUtils.GetRandomPoint(floor,new Vector3(-5,1,-3),new Vector3(0,1,3), out  position);
                    break;
                case HerdingMinigames_Positions.South:
                    NavMeshUtils.GetRandomPoint(floor,new Vector3(-5,1,-3),new Vector3(0,1,0), out  position);
                    break;
                case HerdingMinigames_Positions.West:
                    NavMeshUtils.GetRandomPoint(floor, new Vector3(-5,1,0),new Vector3(5,1,3), out  position);
                    break;
            }
            bunny.Initialize(position,true);
        }
    }

    /// <summary>
    /// When enabled, exactly two holes are activated and linked so each one targets the other.
    /// </summary>
    void InstantiateBunnyHoles(ref HerdingBunniesRoundInfo info, int nPlayer)
    {
        if (info.bunnyHoles)
        {
            
            for (int i = 0; i < bunnyHolePositions.BunnyHolePositions.Length; i++)
            {
                bunnyHolePositions.BunnyHolePositions[i].Initialize();
            }

            List<BunnyHole> bunnyHoles = new List<BunnyHole>();
            int count = 0;
            while (count < 2)
            {
                int rnd = Random.Range(0, bunnyHolePositions.BunnyHolePositions.Length);
                // A repeated index is skipped only while unused holes remain, so two distinct
                // holes are chosen when at least two exist.
                if (bunnyHoles.Contains(bunnyHolePositions.BunnyHolePositions[rnd]) &&
                    bunnyHoles.Count < bunnyHolePositions.BunnyHolePositions.Length)
                {
                    continue;
                }
                bunnyHoles.Add(bunnyHolePositions.BunnyHolePositions[rnd]);
                bunnyHolePositions.BunnyHolePositions[rnd].gameObject.SetActive(true);
                count++;
            }

            // Each hole gets SetTarget for every other hole in the list; with two holes each
            // targets its partner.
            for (int i = 0; i < bunnyHoles.Count; i++)
            {
                for (int j = 0; j < bunnyHoles.Count; j++)
                {
                    if (bunnyHoles[i] != bunnyHoles[j])
                    {
                        bunnyHoles[i].SetTarget(bunnyHoles[j]);
                    }
                }

                occupiedPositions |= bunnyHoles[i].Position;
            }
        }
    }

    void InstantiateMud(ref HerdingBunniesRoundInfo info, int nPlayer)
    {
        List<int> queueRnd = new List<int>();
        // Candidates are mud spots whose position flags do not overlap occupiedPositions, computed
        // before all mud is hidden.
        var mudRemaining = mudPositions.MudPositions.Where(t => (t.Position & occupiedPositions) == 0).ToList();
        for (int i = 0; i < mudPositions.MudPositions.Length; i++)
        {
            mudPositions.MudPositions[i].gameObject.SetActive(false);
        }
        int count = 0;
        while (count < info.numOfMud)
        {
            int rnd = Random.Range(0, mudRemaining.Count);
            // Indices are redrawn until every candidate has been used once, so repeats only happen
            // when numOfMud exceeds the candidates.
            if (queueRnd.Contains(rnd) && queueRnd.Count < mudRemaining.Count)
            {
                continue;
            }
            mudRemaining[rnd].Initialize();
            queueRnd.Add(rnd);
            count++;
        }
    }

    /// <summary>
    /// The first numOfPumpkins pumpkins are enabled and the rest disabled, each told the yard's
    /// side.
    /// </summary>
    void InstantiatePumpkins(ref HerdingBunniesRoundInfo info, int nPlayer)
    {
        for (int i = 0; i < pumpkins.Length; i++)
        {
            pumpkins[i].SetPumpkin(i < info.numOfPumpkins, yards.yard.Position);
        }
    }

    /// <summary>
    /// Points count only while time remains. The combo restarts at 1 after a gap longer than
    /// maxTimeBetweenPointsForBonus; otherwise it grows and takes the first limit reached, so with
    /// limits sorted [5 gives 3, 3 gives 2], a fourth quick bunny worth 10 scores 20.
    /// </summary>
    void IncreaseBunnyScore(bool special, int nPlayer)
    {
        if (roundsCurrentDuration > 0)
        {
            int multiplier = 1;
            if (Time.time - lastTimeBetweenPointsForBonus > maxTimeBetweenPointsForBonus)
            {
                gui.ComboBunnyRestart();
                bonusCount = 1;
                gui.ComboBunnyHit();
            }
            else
            {
                bonusCount++;
                gui.ComboBunnyHit();
                for (int i = 0; i < bonusLimits.Count; i++)
                {
                    if (bonusLimits[i].numberOfBunnys <= bonusCount)
                    {
                        multiplier = bonusLimits[i].bonusModifier;
                        break;
                    }
                }
            }


            Scores[nPlayer].Value = special ? (Scores[nPlayer].Value + bunnySpecialScore * multiplier) : (Scores[nPlayer].Value + bunnyScore * multiplier);
            gui.SetScore(nPlayer, Scores[nPlayer].Value);
            lastTimeBetweenPointsForBonus = Time.time;
        }
    }
    void IncreasePumpkinTimer()
    {
        // Only player 0's timer display is refreshed here; Update refreshes both while the timer
        // runs.
        roundsCurrentDuration += pumpkinExtraTime;
        gui.SetTimer(0, (int) Mathf.Ceil(roundsCurrentDuration));
    }
    #endregion
    
    #region Actions
    /// <summary>
    /// The bunny-in sound is limited to one per second, and it stops the characters' own audio
    /// before playing a random clip.
    /// </summary>
    void OnBunnyEnterYard(Bunny bunny,Vector3 positionToExit )
    {
        bunny.GoToExit(positionToExit);
        if (bunnyInTimer <= 0)
        {
            bunnyInTimer = 1;
            for (int i = 0; i < herdingCharacters.Count; i++)
            {
                herdingCharacters[i].AudioSource.Stop();
            }
            audioSource.PlayOneShot(bunnyIn[Random.Range(0, bunnyIn.Count)]);
        }
    }

    private List<MLPCharacter> GetCharacters()
    {
        // Reads the character list from the Minigame component on this object's parent.
        return transform.parent.gameObject.GetComponent<Minigame>().Characters;
    }

    private List<HerdingBunniesCharacter> GetHerdingCharacters()
    {
        List<HerdingBunniesCharacter> result = new List<HerdingBunniesCharacter>();
        var characters = GetCharacters();
        for (int i = 0; i < characters.Count; i++)
        {
            result.Add(characters[i].GetComponent<HerdingBunniesCharacter>());
        }

        return result;
    }
    
    
    /// <summary>
    /// A scored bunny goes back to the pool at once; when the active list empties the timer stops,
    /// and a new round starts only if time remains.
    /// </summary>
    void OnBunnyEnterExitPoint(Bunny bunny, int nPlayer)
    {
        bunnies.Remove(bunny);
        bunny.gameObject.SetActive(false);
        bunniesPool.Add(bunny);
        IncreaseBunnyScore(bunny.Special, nPlayer);

        if (bunnies.Count == 0)
        {
            StopTime();
            if (roundsCurrentDuration > 0)
            {
                NextRound(nPlayer);
            }
        }
    }

    void OnPumpkinEnterYard(BunniesPumpkin pumpkin,Vector3 positionToExit)
    {
        pumpkin.SetDestination(positionToExit);
        audioSource.PlayOneShot(pumpkinIn);
    }
    
    void OnPumpkinEnterExitPoint(BunniesPumpkin pumpkin, int nPlayer)
    {
        pumpkin.gameObject.SetActive(false);
        gui.ShowPumpkinSign(1.5f);
        IncreasePumpkinTimer();
    }
    #endregion

    public override void FillScores(ScoreScreen scoreScreen)
    {
        // Stores the active scene name in the minigame session before the score screen is filled.
        BaseSystem.Get().gameSession.minigameSession.scene = SceneManager.GetActiveScene().name;
        scoreScreen.Fill(Scores[0].Value, Scores[1].Value, startScoreInfo);
    }

    public void CleanForScoreScreen()
    {
        for (int i = 0; i < bunnies.Count; i++)
        {
            bunnies[i].gameObject.SetActive(false);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // OnDisable removes this same handler, so enabling again does not register it twice.
        this.changePhaseSequenceNode.onStepDone += OnChangingPhaseSequenceDone;
        minigamePhase.minigame.SetAddressablesLoading(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.changePhaseSequenceNode.onStepDone -= OnChangingPhaseSequenceDone;
    }
}
