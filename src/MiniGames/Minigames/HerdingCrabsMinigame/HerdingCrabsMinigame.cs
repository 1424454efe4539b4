/*
 * Runs a round-based herding game in which players drive crabs into a lair and bunnies into a yard
 * before a shared countdown runs out. A coroutine preloads pooled crab and bunny instances, and
 * StartGame waits for it, resets state and builds the first round. Each round picks entrance
 * sides, places bunny holes, mud, pumpkins and animals, then starts the timer. Entrance callbacks
 * return animals to their pools and award score with combo multipliers. Clearing every animal
 * plays a transition sequence whose completion builds the next round, while the timer reaching
 * zero ends play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fenmetro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;

public class HerdingCrabsMinigame : MinigameCore<Score>
{
    /// <summary>
    /// Per-round spawn recipe. Counts are capped by the inspector ranges, and the two time values
    /// are thresholds on the remaining round time, used by UpdateRoundPosibilities.
    /// </summary>
    [System.Serializable]
    private struct HerdingCrabsRoundInfo
    {
        [Range(0, 40)]
        public int numOfCrabs;
        [Range(0, 40)]
        public int numOfSpecialCrabs;
        [Range(0, 40)]
        public int numOfBunnies;
        [Range(0, 40)]
        public int numOfSpecialBunnies;
        [Range(0, 5)]
        public int numOfPumpkins;
        [Range(0, 9)]
        public int numOfMud;

        /// <summary>
        /// When both flags are set, complexBunnyHoles wins and three holes open; simpleBunnyHoles
        /// alone opens two.
        /// </summary>
        public bool simpleBunnyHoles;
        public bool complexBunnyHoles;

        /// <summary>
        /// A round joins the random pool once remaining time is at or below this value, and leaves
        /// it once remaining time is at or below timeToRemoveFromPosibilities.
        /// </summary>
        public float timeToAddToPosibilities;
        public float timeToRemoveFromPosibilities;
    }

    /// <summary>
    /// One combo tier: once a streak reaches numberOfAnimals, each score is multiplied by
    /// bonusModifier. Tiers are sorted from the largest threshold down when a game starts.
    /// </summary>
    [Serializable]
    public struct BonusLimit
    {
        public int numberOfAnimals;
        public int bonusModifier;
    }

    /// <summary>
    /// Seconds between the timer hitting zero and Active turning false through SetActive.
    /// </summary>
    [SerializeField] private float timeToEnd = 2.5f;

    /// <summary>
    /// Set true when a game starts or restarts. Cleared by SetActive after the timer expires, or
    /// when a round transition finds no time left.
    /// </summary>
    private bool active;
    public override bool Active
    {
        get
        {
            return active;
        }
    }

    [SerializeField]
    private MinigamePhase minigamePhase;
    [SerializeField]
    private HerdingCrabs_Exits herdingCrabsExits;

    [SerializeField]
    private HerdingMinigames_GUI gui;

    [SerializeField]
    private List<HerdingCrabsCharacter> herdingCharacters;

    [Header("SpawnPoints")] [SerializeField]
    private Transform spawnPoint1;
    [SerializeField]
    private Transform spawnPoint2;

    [Header("Prefabs")] [SerializeField]
    private AssetReference crabPrefab;
    [SerializeField]
    private AssetReference bunnyPrefab;

    [Header("Floor")]
    [SerializeField]
    private Transform floor;

    [Header("Crabs")]
    [SerializeField]
    private Transform  crabs;
    /// <summary>
    /// Crab and special crab counts of a round both draw from this one pool.
    /// </summary>
    [SerializeField]
    private const int maxCrabsPool = 40;
    private Queue<Crab> crabsPool;
    private List<Crab> crabsInGame;

    [Header("Bunnies")]
    [SerializeField]
    private Transform bunnies;
    [SerializeField]
    private const int maxBunniesPool = 40;
    private Queue<Bunny> bunniesPool;
    private List<Bunny> bunniesInGame;

    /// <summary>
    /// Flag set of sides already used by entrances and bunny holes this round. Mud skips any
    /// position sharing a flag with it.
    /// </summary>
    [SerializeField]
    private HerdingMinigames_Positions occupiedPositions;

    [Header("BunnyHole")]
    [SerializeField]
    private BunnyHolesPositions bunnyHolePositions;

    [Header("Mud")]
    [SerializeField]
    private CrabsMudsPositions mudPositions;

    [Header("Pumpkin")]
    [SerializeField]
    private CrabsPumpkinsPositions pumpkinPositions;

    [Header("Score")]
    [SerializeField]
    private int crabScore;
    [SerializeField]
    private int bunnyScore;
    [SerializeField]
    private int bunnySpecialScore;
    [SerializeField]
    private int crabSpecialExtraTime;
    [SerializeField]
    private float maxTimeBetweenPointsForCrabsBonus;
    [SerializeField]
    private float maxTimeBetweenPointsForBunniesBonus;
    [SerializeField]
    private int pumpkinExtraTime;

    /// <summary>
    /// Time.time of the last scored crab or bunny. A gap longer than the matching max time restarts
    /// that combo.
    /// </summary>
    private float lastTimeBetweenPointsForCrabsBonus;
    private float lastTimeBetweenPointsForBunniesBonus;

    [Header("Audio")]
    [SerializeField]
    private AudioClip nextRound;
    [SerializeField]
    private AudioClip pumpkinIn;
    [SerializeField]
    private AudioClip timends;
    [SerializeField]
    private AudioClip transition;

    /// <summary>
    /// Seconds left before another bunny-in clip may play; Update counts it down to zero.
    /// </summary>
    private float bunnyInTimer;
    [SerializeField]
    private List<AudioClip> bunnyIn;

    private float crabsInTimer;
    [SerializeField]
    private List<AudioClip> crabIn;

    [SerializeField]
    public MinigameStarScoreInfo scoreInfos;

    [SerializeField]
    private List<BonusLimit> crabsBonusLimits;
    private int crabsBonusCount;

    [SerializeField]
    private List<BonusLimit> bunniesBonusLimits;
    private int bunniesBonusCount;

    [Header("Rounds")]
    [SerializeField]
    private float roundsDuration;
    /// <summary>
    /// Rounds with an index below this value come from roundsPrefabs in order. Later rounds are
    /// drawn at random from roundPosibilities.
    /// </summary>
    [SerializeField]
    private int numberOfRoundsInOrder;
    private int roundCounter;

    /// <summary>
    /// Remaining seconds of play. One countdown is shared across rounds, extended by special crabs
    /// and pumpkins, and reset only by RestartGame.
    /// </summary>
    private float roundsCurrentDuration;

    /// <summary>
    /// Update counts the time down only while this is true.
    /// </summary>
    private bool timerActive;

    [SerializeField]
    private HerdingCrabsRoundInfo[] roundsPrefabs;

    /// <summary>
    /// Rounds currently eligible for random selection, rebuilt by UpdateRoundPosibilities from the
    /// remaining time.
    /// </summary>
    [SerializeField]
    private List<HerdingCrabsRoundInfo> roundPosibilities;

    [Header("Sequences")]
    public SequenceNode changePhaseSequenceNode;
    public SequenceNode initPhaseSequenceNode;

    /// <summary>
    /// Raised once both pools are filled. The start and round-setup coroutines wait on it.
    /// </summary>
    private bool bunniesCrabsInitialized = false;

    private void Awake()
    {
        StartCoroutine(InitializeBunniesAndCrabs());
    }

    /// <summary>
    /// Loads each prefab only when its handle is not yet valid and waits until the asset is
    /// present. It then fills both pools with inactive instances parked at the floor position and
    /// parented under crabs or bunnies.
    /// </summary>
    IEnumerator InitializeBunniesAndCrabs()
    {
        bunniesCrabsInitialized = false;

        crabsInGame = new List<Crab>();
        crabsPool = new Queue<Crab>(maxCrabsPool);
        if (!crabPrefab.OperationHandle.IsValid())
        {
            crabPrefab.LoadAssetAsync<GameObject>();
        }
        // Waits on the asset itself, so it also covers a load that was already under way.
        yield return new WaitUntil(()=> crabPrefab.Asset != null);
        if (!bunnyPrefab.OperationHandle.IsValid())
        {
            bunnyPrefab.LoadAssetAsync<GameObject>();
        }
        yield return new WaitUntil(()=>bunnyPrefab.Asset != null);
        for (int i = 0; i < maxCrabsPool; i++)
        {
            var instanciatedCrab =
                ((GameObject) Instantiate(crabPrefab.Asset)).GetComponent<Crab>();
            instanciatedCrab.gameObject.SetActive(false);
            instanciatedCrab.transform.parent = crabs;
            instanciatedCrab.transform.position = floor.position;
            instanciatedCrab.transform.rotation = Quaternion.identity;

            crabsPool.Enqueue(instanciatedCrab);
        }

        bunniesInGame = new List<Bunny>();
        bunniesPool = new Queue<Bunny>(roundsPrefabs.Max(t => t.numOfBunnies));
        for (int i = 0; i < maxBunniesPool; i++)
        {
            var instanciatedBunny = ((GameObject) Instantiate(bunnyPrefab.Asset)).GetComponent<Bunny>();
            instanciatedBunny.gameObject.SetActive(false);
            instanciatedBunny.transform.parent = bunnies;
            instanciatedBunny.transform.position = floor.position;
            instanciatedBunny.transform.rotation = Quaternion.identity;

            bunniesPool.Enqueue(instanciatedBunny);
        }
        bunniesCrabsInitialized = true;
    }

    /// <summary>
    /// Counts the two sound throttles down and, while the timer runs, the round time, mirroring it
    /// to one timer, or two in multiplayer.
    /// </summary>
    void Update()
    {
        bunnyInTimer -= Time.deltaTime;
        if (bunnyInTimer < 0)
        {
            bunnyInTimer = 0;
        }

        crabsInTimer -= Time.deltaTime;
        if (crabsInTimer < 0)
        {
            crabsInTimer = 0;
        }

        if (timerActive)
        {
            // The clamp caps remaining time at roundsDuration, so bonus seconds above it are
            // trimmed on the next ticking frame. With roundsDuration 60 and 58 left, a pumpkin
            // worth 10 gives 68, which becomes 60 here.
            roundsCurrentDuration = Mathf.Clamp(roundsCurrentDuration - Time.deltaTime, 0f, roundsDuration);
            // Ceil shows 0.2 seconds as 1, so the display reads 0 only when the time is fully out.
            gui.SetTimer(0, (int)Mathf.Ceil(roundsCurrentDuration));
            if (Mode == MinigamePlayersType.multiplayer)
                gui.SetTimer(1, (int)Mathf.Ceil(roundsCurrentDuration));

            // On expiry play freezes: the timer stops, characters enter a waiting state, and
            // Active turns false after timeToEnd seconds.
            if (roundsCurrentDuration <= 0f)
            {
                StopTime();
                gui.OnTimerFinished();

                foreach (var character in Characters)
                {
                    character.bodyController.states.Wait(() => { });
                }
                Invoke("SetActive", timeToEnd);

            }
        }
    }

    /// <summary>
    /// Freezes every character, hides the GUI and plays the time-end clip; animals are left where
    /// they are.
    /// </summary>
    public override void FinishGame()
    {
        foreach (var c in minigamePhase.minigame.Characters)
        {
            c.bodyController.states.Wait(() => { });
        }
        gui.HideGUI();
        audioSource.PlayOneShot(timends);
    }

    public override void StartGame()
    {
        StartCoroutine(StartGameIE());
    }

    /// <summary>
    /// Marks the game active at once and waits for the pools. It then sets up the GUI for the mode,
    /// sorts the combo tiers, resets state and builds round 0 from roundsPrefabs.
    /// </summary>
    IEnumerator StartGameIE()
    {
        active = true;

        yield return new WaitUntil(() => bunniesCrabsInitialized);

        var minigamePJs = new List<MinigamePJ>();
        // In multiplayer the GUI receives the characters of players 1 and 2 from the current
        // session; otherwise it gets an empty list.
        if (Mode == MinigamePlayersType.multiplayer)
        {
            var baseSystem = NonPersistentSingleton<BaseSystem>.Get();
            var session = baseSystem.gameSession;
            minigamePJs.Add(session.GetPjFromPlayer(1));
            minigamePJs.Add(session.GetPjFromPlayer(2));
        }
        gui.SetGameMode(Mode, true, minigamePJs);
        gui.PauseTimer();

        // Sorting tiers from the largest threshold down lets the score methods take the first tier
        // a streak reaches as the highest one.
        crabsBonusLimits = crabsBonusLimits.OrderByDescending(t => t.numberOfAnimals).ToList();
        bunniesBonusLimits = bunniesBonusLimits.OrderByDescending(t => t.numberOfAnimals).ToList();

        RestartGame();
        SetUpRound(ref roundsPrefabs[0], true);
        gui.ShowGUI();

        // Ends the loading state that OnEnable switched on.
        minigamePhase.minigame.SetAddressablesLoading(false);

        // Starts the looping track only if the source is idle, so a restart does not cut the music
        // off and begin it again.
        if (!audioSource.isPlaying)
        {
            audioSource.loop = true;
            audioSource.Play();
        }
        herdingCharacters = GetHerdingCharacters();
    }

    public override void UpdateGame()
    {

    }

    void SetActive()
    {
        active = false;
    }

    public override void StartTutorial()
    {
        gui.HideUI();
        gui.PauseTimer();
    }

    /// <summary>
    /// Links each character to this minigame, giving the first one player index 0 and every other
    /// one index 1. It enables the second character only in multiplayer and wires each entrance to
    /// its sound and arrival callbacks.
    /// </summary>
    public override void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters)
    {
        base.Instantiate(minigameMode, characters);
        foreach (var character in characters)
        {
            var herdingCrabsCharacter = character.GetComponent<HerdingCrabsCharacter>();
            herdingCrabsCharacter.herdingCrabsMinigame = this;
            if(characters.IndexOf(character) == 0)
            {
                herdingCrabsCharacter.playerIndex = 0;
            }
            else
            {
                herdingCrabsCharacter.playerIndex = 1;
            }
        }

        Characters[0].gameObject.SetActive(true);

        if (Mode == MinigamePlayersType.multiplayer)
        {
            Characters[1].gameObject.SetActive(true);
        }

        // Both entrances share OnPumpkinEnterExitPoint, so a pumpkin pushed into either one adds
        // time.
        herdingCrabsExits.CrabLair.Entrance.Initialize(CrabSounds, OnCrabEnterExitPoint, OnPumpkinEnterExitPoint);
        herdingCrabsExits.BunnyYard.Entrance.Initialize(BunnySounds, OnBunnyEnterExitPoint, OnPumpkinEnterExitPoint);
    }

    /// <summary>
    /// Returns all animals to their pools and resets scores and time. It also hides the GUI,
    /// pumpkins, bunny holes and mud, and lets the characters walk again.
    /// </summary>
    public void CleanStage()
    {
        RestartGame();
        gui.HideGUI();
       
        foreach (var c in minigamePhase.minigame.Characters)
        {
            c.bodyController.states.Walk();
        }

        for (int i = 0; i < pumpkinPositions.Pumpkins.Length; i++)
        {
            pumpkinPositions.Pumpkins[i].gameObject.SetActive(false);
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

    /// <summary>
    /// Builds one round, and the order matters. Exits and bunny holes record their sides in
    /// occupiedPositions before mud is placed. Mud is placed before crabs so crab placement can
    /// avoid it, and bunnies need the yard side chosen first. Players are then placed at the yard
    /// and the timer resumes.
    /// </summary>
    void SetUpRound(ref HerdingCrabsRoundInfo info, bool firstRound = false)
    {
        ((GameplayPhase)minigamePhase).setShotScreen.GoOut();
        // Cleared so the sides used by the previous round do not block mud this round.
        occupiedPositions = HerdingMinigames_Positions.None;
        InstantiateExits();
        InstantiateBunnyHoles(ref info);
        InstantiateMud(ref info);
        InstantiatePumpkins(ref info);
        InstantiateCrabs(ref info);
        InstantiateBunnies(ref info);

        int i = 0;
        foreach (var c in minigamePhase.minigame.Characters)
        {
            c.bodyController.states.Walk();
            c.GetComponent<HerdingCrabsCharacter>().CleanCrab();
            // Player 0 stands one unit in front and one unit left of the yard entrance, and every
            // other player one unit in front and one unit right. All of them face the way the
            // entrance faces.
            if (i == 0)
            {
                c.transform.rotation = herdingCrabsExits.BunnyYard.Entrance.transform.rotation;
                c.transform.position = herdingCrabsExits.BunnyYard.Entrance.transform.position + herdingCrabsExits.BunnyYard.Entrance.transform.forward*1.0f - herdingCrabsExits.BunnyYard.Entrance.transform.right*1.0f;
            }
            else
            {
                c.transform.rotation = herdingCrabsExits.BunnyYard.Entrance.transform.rotation;
                c.transform.position = herdingCrabsExits.BunnyYard.Entrance.transform.position + herdingCrabsExits.BunnyYard.Entrance.transform.forward * 1.0f + herdingCrabsExits.BunnyYard.Entrance.transform.right * 1.0f;
            }
            i++;
        }
        gui.ShowGUI();
        gui.InitializeTimerAnimation((int)roundsDuration, true);
        StartTime();
        // The first round skips the go sign and the init sequence.
        if (!firstRound)
        {
            gui.ShowGoSign(1.5f);
            initPhaseSequenceNode.ResetNode(true);
        }
    }

    /// <summary>
    /// Freezes the characters, shows the next-round sign and replays the change-phase sequence.
    /// OnChangingPhaseSequenceDone handles its completion.
    /// </summary>
    private void NextRound()
    {
        foreach (var c in minigamePhase.minigame.Characters)
        {
            c.bodyController.states.Wait(() => { });
        }

        gui.ShowNextRoundSign(1.5f);
        changePhaseSequenceNode.ResetNode(true);
        audioSource.PlayOneShot(nextRound);
    }

    /// <summary>
    /// Uses the remaining time as the clock. Rounds whose removal threshold is at or above it are
    /// dropped. Prefabs whose add threshold is at or above it and whose removal threshold is below
    /// it are then added, unless already present. With 30 seconds left, a prefab with add 45 and
    /// remove 20 is eligible, and one with remove 35 is dropped.
    /// </summary>
    private void UpdateRoundPosibilities()
    {
        roundPosibilities.Remove(t => t.timeToRemoveFromPosibilities >= roundsCurrentDuration);
        roundPosibilities.AddRange(roundsPrefabs.FindAll(t => t.timeToAddToPosibilities >= roundsCurrentDuration
            && t.timeToRemoveFromPosibilities < roundsCurrentDuration && !roundPosibilities.Contains(t)).ToList());
    }

    /// <summary>
    /// Runs when the change-phase sequence finishes: the transition screen closes in, then
    /// OnSetShotIn follows.
    /// </summary>
    void OnChangingPhaseSequenceDone(GameNode questNode)
    {
        ((GameplayPhase)minigamePhase).setShotScreen.GoIn(OnSetShotIn);
        audioSource.PlayOneShot(transition);
    }

    void OnSetShotIn()
    {
        StartCoroutine(OnSetShotInIE());
    }

    /// <summary>
    /// With no time left the game just ends; otherwise the counter moves on and the next round is
    /// built once the pools are ready. With numberOfRoundsInOrder 3, rounds 0, 1 and 2 come from
    /// roundsPrefabs in order, and round 3 onward is drawn at random.
    /// </summary>
    IEnumerator OnSetShotInIE()
    {
        if (roundsCurrentDuration <= 0f)
        {
            active = false;
        }
        else
        {
            roundCounter++;
            if (roundCounter < numberOfRoundsInOrder)
            {
                yield return new WaitUntil(() => bunniesCrabsInitialized);
                SetUpRound(ref roundsPrefabs[roundCounter]);
            }
            else
            {
                yield return new WaitUntil(() => bunniesCrabsInitialized);
                
                UpdateRoundPosibilities();
                // Integer Random.Range excludes its upper bound, so the index covers every entry
                // of the list.
                var roundToChange = roundPosibilities[UnityEngine.Random.Range(0, roundPosibilities.Count)];
                SetUpRound(ref roundToChange);
            }
        }
    }

    #region [Rounds Functions]

    /// <summary>
    /// Restores the full round time, zeroes both scores, sets the round counter back to 0 and
    /// empties the random round list. Every animal still in play goes back to its pool, disabled.
    /// </summary>
    void RestartGame()
    {
        active = true;
        roundsCurrentDuration = roundsDuration;
        gui.SetTimer(0, (int)roundsCurrentDuration);
        // Both slots are reset, including the second player's in single player.
        Scores[0].Value = 0;
        Scores[1].Value = 0;
        gui.SetScore(0, Scores[0].Value);
        roundCounter = 0;
        if (roundPosibilities == null)
            roundPosibilities = new List<HerdingCrabsRoundInfo>();
        else
            roundPosibilities.Clear();

        for (int i = 0; i < crabsInGame.Count; i++)
        {
            crabsPool.Enqueue(crabsInGame[i]);
            crabsInGame[i].gameObject.SetActive(false);
        }
        crabsInGame.Clear();


        for (int i = 0; i < bunniesInGame.Count; i++)
        {
            bunniesPool.Enqueue(bunniesInGame[i]);
            bunniesInGame[i].gameObject.SetActive(false);
        }
        bunniesInGame.Clear();


        herdingCharacters = GetHerdingCharacters();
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
    #endregion

    #region [Instantiate Objects Functions]
    /// <summary>
    /// The crab lair must be placed first because the yard excludes its side.
    /// </summary>
    void InstantiateExits()
    {
        InstantiateCrabsLair();
        InstantiateBunniesYard();
    }

    /// <summary>
    /// Opens one randomly chosen exit point, closes the rest and moves the lair entrance there.
    /// </summary>
    void InstantiateCrabsLair()
    {
        var positions = herdingCrabsExits.Positions;
        var indexPos = UnityEngine.Random.Range(0, positions.Length);

        for (int i = 0; i < positions.Length; i++)
        {
            positions[i].SetOpen(i == indexPos);
        }
        herdingCrabsExits.CrabLair.Entrance.SetEntrance(positions[indexPos].transform.position, 
            positions[indexPos].transform.rotation, positions[indexPos].Position);

        occupiedPositions |= herdingCrabsExits.CrabLair.Entrance.Position;
        gui.SetCavePosition(positions[indexPos].transform.position, positions[indexPos].Position);
    }

    void InstantiateBunniesYard()
    {
        // Excluding the lair's side keeps the two entrances apart. SetOpen below touches only the
        // remaining points, so the lair's point stays open.
        var positions = herdingCrabsExits.Positions.Where(t => t.Position != herdingCrabsExits.CrabLair.Entrance.Position).ToArray();
        var indexPos = UnityEngine.Random.Range(0, positions.Length);

        for (int i = 0; i < positions.Length; i++)
        {
            positions[i].SetOpen(i == indexPos);
        }
        herdingCrabsExits.BunnyYard.Entrance.SetEntrance(positions[indexPos].transform.position,
            positions[indexPos].transform.rotation, positions[indexPos].Position);

        occupiedPositions |= herdingCrabsExits.BunnyYard.Entrance.Position;
        gui.SetYardPosition(positions[indexPos].transform.position,positions[indexPos].Position);
    }

    /// <summary>
    /// Spawns regular crabs, then special crabs, anywhere in a 10 by 8 area around the floor,
    /// avoiding mud.
    /// </summary>
    void InstantiateCrabs(ref HerdingCrabsRoundInfo info)
    {
        var point = Vector3.zero;
        var offsetMin = Vector3.zero;
        var offsetMax = Vector3.zero;

        for (int i = 0; i < info.numOfCrabs; i++)
        {
            var crab = crabsPool.Dequeue();
            crab.gameObject.SetActive(true);
            crabsInGame.Add(crab);

            offsetMin.Set(-5, 0, -4);
            offsetMax.Set(5, 0, 4);
            GetRandomPointWithoutMud(floor, offsetMin, offsetMax, out point);
            
            crab.Initialize(point);
        }

        for (int i = 0; i < info.numOfSpecialCrabs; i++)
        {
            var crab = crabsPool.Dequeue();
            crab.gameObject.SetActive(true);
            crabsInGame.Add(crab);

            offsetMin.Set(-5, 0, -4);
            offsetMax.Set(5, 0, 4);
            GetRandomPointWithoutMud(floor, offsetMin, offsetMax, out point);

            crab.Initialize(point, true);
        }
    }

    /// <summary>
    /// Bunnies spawn on one half of the area, chosen by the yard's side. With a North yard, x
    /// ranges from -5 to 5 and z from -4 to 0.
    /// </summary>
    void InstantiateBunnies(ref HerdingCrabsRoundInfo info)
    {
        var point = Vector3.zero;
        var offsetMin = Vector3.zero;
        var offsetMax = Vector3.zero;
        for (int i = 0; i < info.numOfBunnies; i++)
        {
            var bunny = bunniesPool.Dequeue();
            bunny.gameObject.SetActive(true);
            bunniesInGame.Add(bunny);
            // For any side other than the four cases, the offsets keep their earlier values.
            switch (herdingCrabsExits.BunnyYard.Entrance.Position)
            {
                case HerdingMinigames_Positions.North:
                    offsetMin.Set(-5, 0, -4);
                    offsetMax.Set(5, 0, 0);
                    break;
                case HerdingMinigames_Positions.East:
                    offsetMin.Set(-5, 0, -4);
                    offsetMax.Set(0, 0, 4);
                    break;
                case HerdingMinigames_Positions.South:
                    offsetMin.Set(-5, 0, 0);
                    offsetMax.Set(5, 0, 4);
                    break;
                case HerdingMinigames_Positions.West:
                    offsetMin.Set(0, 0, -4);
                    offsetMax.Set(5, 0, 4);
                    break;
            }
            GetRandomPoint(floor, offsetMin,offsetMax, out point);
            bunny.Initialize(point);
        }

        for (int i = 0; i < info.numOfSpecialBunnies; i++)
        {
            var bunny = bunniesPool.Dequeue();
            bunny.gameObject.SetActive(true);
            bunniesInGame.Add(bunny);
            // Special bunnies use a raised y of 1 and a narrower z span of 3 instead of 4 before
            // NavMesh snapping.
            switch (herdingCrabsExits.BunnyYard.Entrance.Position)
            {
                case HerdingMinigames_Positions.North:
                    offsetMin.Set(-5, 1, -3);
                    offsetMax.Set(5, 1, 0);
                    break;
                case HerdingMinigames_Positions.East:
                    offsetMin.Set(-5, 1, -3);
                    offsetMax.Set(0, 1, 3);
                    break;
                case HerdingMinigames_Positions.South:
                    offsetMin.Set(-5, 1, 0);
                    offsetMax.Set(5, 1, 3);
                    break;
                case HerdingMinigames_Positions.West:
                    offsetMin.Set(0, 1, -3);
                    offsetMax.Set(5, 1, 3);
                    break;
            }
            GetRandomPoint(floor, offsetMin,offsetMax, out point);
            bunny.Initialize(point, true);
        }
    }

    /// <summary>
    /// Resets every hole, then opens three for complex rounds or two for simple ones. The holes are
    /// picked at random without repeats and linked to one another.
    /// </summary>
    void InstantiateBunnyHoles(ref HerdingCrabsRoundInfo info)
    {
        for (int i = 0; i < bunnyHolePositions.BunnyHolePositions.Length; i++)
        {
            bunnyHolePositions.BunnyHolePositions[i].Initialize();
        }

        var numberToInstantiate = 0;
        if (info.complexBunnyHoles)
            numberToInstantiate = 3;
        else if (info.simpleBunnyHoles)
            numberToInstantiate = 2;

        if (info.complexBunnyHoles || info.simpleBunnyHoles)
        {
            List<BunnyHole> bhInstantiated = new List<BunnyHole>();

            int bhRandom;
            int bhInstanstiated = 0;
            do
            {
                bhRandom = UnityEngine.Random.Range(0, bunnyHolePositions.BunnyHolePositions.Length);
                // A repeat pick is skipped without counting. Once every hole is in the list,
                // repeats are accepted so the loop can still finish.
                if (bhInstantiated.Contains(bunnyHolePositions.BunnyHolePositions[bhRandom]) && bhInstantiated.Count < bunnyHolePositions.BunnyHolePositions.Length)
                    continue;

                bhInstantiated.Add(bunnyHolePositions.BunnyHolePositions[bhRandom]);
                bunnyHolePositions.BunnyHolePositions[bhRandom].gameObject.SetActive(true);
                bhInstanstiated++;

            } while (bhInstanstiated < numberToInstantiate);

            // SetTarget is called on each chosen hole once for every other chosen hole, in list
            // order, and each hole's side is added to occupiedPositions.
            for (int i = 0; i < bhInstantiated.Count; i++)
            {
                for (int j = 0; j < bhInstantiated.Count; j++)
                {
                    if (bhInstantiated[i]!= bhInstantiated[j])
                    {
                        bhInstantiated[i].SetTarget(bhInstantiated[j]);
                    }
                }
                occupiedPositions |= bhInstantiated[i].Position;
            }
        }
    }

    /// <summary>
    /// Hides all mud, then initializes numOfMud spots picked at random from positions whose side
    /// flags do not overlap occupiedPositions.
    /// </summary>
    void InstantiateMud(ref HerdingCrabsRoundInfo info)
    {
        List<int> indicesMud = new List<int>();

        var availablePositions = mudPositions.MudPositions.Where(t => (t.Position & occupiedPositions) == 0).ToList();

        for (int i = 0; i < mudPositions.MudPositions.Length; i++)
        {
            mudPositions.MudPositions[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < info.numOfMud; i++)
        {
            int mudComponentRandom;
            // Redraws while the index is already used, until every available index has been used;
            // after that, repeats are allowed.
            do
            {
                mudComponentRandom = UnityEngine.Random.Range(0, availablePositions.Count);
            } while (indicesMud.Contains(mudComponentRandom) && indicesMud.Count < availablePositions.Count);

            availablePositions[mudComponentRandom].Initialize();
            indicesMud.Add(mudComponentRandom);
        }
    }

    /// <summary>
    /// Enables the first numOfPumpkins pumpkins and passes the lair's side to every pumpkin.
    /// </summary>
    void InstantiatePumpkins(ref HerdingCrabsRoundInfo info)
    {
        for (int i = 0; i < pumpkinPositions.Pumpkins.Length; i++)
        {
            pumpkinPositions.Pumpkins[i].SetPumpkin(i < info.numOfPumpkins, herdingCrabsExits.CrabLair.Entrance.Position);
        }
    }

    /// <summary>
    /// Plays a random crab-in clip at most once per second, silencing the herding characters' own
    /// audio first.
    /// </summary>
    void CrabSounds()
    {
        if (crabsInTimer > 0)
        {
            return;
        }

        crabsInTimer = 1;
        for (int i = 0; i < herdingCharacters.Count; i++)
        {
            herdingCharacters[i].AudioSource.Stop();
        }
        audioSource.PlayOneShot(crabIn[UnityEngine.Random.Range(0, crabIn.Count)]);
    }

    /// <summary>
    /// Returns the crab to its pool and scores it for the herder. When no crabs or bunnies remain,
    /// it stops the timer and starts the round transition.
    /// </summary>
    void OnCrabEnterExitPoint(Crab crab, int playerIndex)
    {
        crabsInGame.Remove(crab);
        crab.gameObject.SetActive(false);
        crabsPool.Enqueue(crab);

        IncreaseCrabScore(crab.Special, playerIndex);
        if (crabsInGame.Count == 0 && bunniesInGame.Count == 0)
        {
            StopTime();
            NextRound();
        }
    }

    void BunnySounds()
    {
        if (bunnyInTimer > 0)
        {
            return;
        }

        bunnyInTimer = 1;
        for (int i = 0; i < herdingCharacters.Count; i++)
        {
            herdingCharacters[i].AudioSource.Stop();
        }
        audioSource.PlayOneShot(bunnyIn[UnityEngine.Random.Range(0, bunnyIn.Count)]);
    }

    /// <summary>
    /// Same flow as crabs, with the scoring player read from the bunny's herder. The transition
    /// starts only while time remains.
    /// </summary>
    void OnBunnyEnterExitPoint(Bunny bunny)
    {
        bunniesInGame.Remove(bunny);
        bunny.gameObject.SetActive(false);
        bunniesPool.Enqueue(bunny);

        IncreaseBunnyScore(bunny.Special, bunny.herder);
        if (bunniesInGame.Count == 0 && crabsInGame.Count == 0)
        {
            StopTime();
            if (roundsCurrentDuration > 0f)
                NextRound();
        }
    }

    /// <summary>
    /// Hides the pumpkin, shows the pumpkin sign at the entrance it went into and adds
    /// pumpkinExtraTime.
    /// </summary>
    void OnPumpkinEnterExitPoint(CrabsPumpkin pumpkin, Vector3 worldPosition, HerdingMinigames_Positions position)
    {
        pumpkin.gameObject.SetActive(false);
        audioSource.PlayOneShot(pumpkinIn);

        gui.SetPumpkinSignPosition(worldPosition, position);
        gui.ShowPumpkinSign(1.5f);
        IncreasePumpkinTimer();
    }
    #endregion

    /// <summary>
    /// Scores only while time remains. A hit within maxTimeBetweenPointsForCrabsBonus of the
    /// previous one extends the streak and takes the modifier of the highest tier reached;
    /// otherwise the streak restarts at 1 with modifier 1. With tiers 5→3 and 3→2, the fourth quick
    /// crab gets modifier 2 and the fifth gets 3.
    /// </summary>
    void IncreaseCrabScore(bool special, int playerIndex)
    {
        if (roundsCurrentDuration > 0f)
        {
            int bonusModifier = 1;
            if (Time.time - lastTimeBetweenPointsForCrabsBonus > maxTimeBetweenPointsForCrabsBonus)
            {
                // RESTART
                gui.ComboCrabRestart();
                crabsBonusCount = 1;
                gui.ComboCrabHit();
            }
            else
            {
                // NO RESTART
                crabsBonusCount++;
                gui.ComboCrabHit();
                for (int i = 0; i < crabsBonusLimits.Count; i++)
                {
                    if (crabsBonusLimits[i].numberOfAnimals <= crabsBonusCount)
                    {
                        bonusModifier = crabsBonusLimits[i].bonusModifier;
                        break;
                    }
                }
            }
            Scores[playerIndex].Value += crabScore * bonusModifier;

            if (special)
            {
                // A special crab adds crabSpecialExtraTime seconds and shows the pumpkin sign at
                // the lair.
                roundsCurrentDuration += crabSpecialExtraTime;
                gui.SetPumpkinSignPosition(herdingCrabsExits.CrabLair.Entrance.transform.position,
                    herdingCrabsExits.CrabLair.Entrance.Position);
                gui.ShowPumpkinSign(1.5f);
            }
            gui.SetScore(playerIndex, Scores[playerIndex].Value);
            lastTimeBetweenPointsForCrabsBonus = Time.time;
            Debug.Log("CRAB BONUS " + bonusModifier);
        }
    }

    /// <summary>
    /// Same streak rules as crabs, on their own counter and tiers. A special bunny uses
    /// bunnySpecialScore in place of bunnyScore.
    /// </summary>
    void IncreaseBunnyScore(bool special, int playerIndex)
    {

        if (roundsCurrentDuration > 0f)
        {
            int bonusModifier = 1;
            if (Time.time - lastTimeBetweenPointsForBunniesBonus > maxTimeBetweenPointsForBunniesBonus)
            {
                // RESTART
                gui.ComboBunnyRestart();
                bunniesBonusCount = 1;
                gui.ComboBunnyHit();
            }
            else
            {
                // NO RESTART
                bunniesBonusCount++;
                gui.ComboBunnyHit();
                for (int i = 0; i < bunniesBonusLimits.Count; i++)
                {
                    if (bunniesBonusLimits[i].numberOfAnimals <= bunniesBonusCount)
                    {
                        bonusModifier = bunniesBonusLimits[i].bonusModifier;
                        break;
                    }
                }
            }

            Scores[playerIndex].Value = special ? Scores[playerIndex].Value + bunnySpecialScore * bonusModifier
                : Scores[playerIndex].Value + bunnyScore * bonusModifier;
            gui.SetScore(playerIndex, Scores[playerIndex].Value);
            lastTimeBetweenPointsForBunniesBonus = Time.time;
            Debug.Log("BUNNY BONUS " + bonusModifier);
        }
    }

    /// <summary>
    /// Displays only player 0's timer here; Update refreshes both on the next ticking frame.
    /// </summary>
    void IncreasePumpkinTimer()
    {
        roundsCurrentDuration += pumpkinExtraTime;
        gui.SetTimer(0, (int)Mathf.Ceil(roundsCurrentDuration));
    }

    /// <summary>
    /// Stores the active scene's name in the minigame session before filling the score screen with
    /// both scores.
    /// </summary>
    public override void FillScores(ScoreScreen scoreScreen)
    {
        NonPersistentSingleton<BaseSystem>.Get().gameSession.minigameSession.scene = SceneManager.GetActiveScene().name;
        scoreScreen.Fill(Scores[0].Value, Scores[1].Value, scoreInfos);
    }

    private List<MLPCharacter> GetCharacters()
    {
        // Reads the characters from a Minigame component on this object's parent.
        return transform.parent.gameObject.GetComponent<Minigame>().Characters;
    }

    private List<HerdingCrabsCharacter> GetHerdingCharacters()
    {
        List<HerdingCrabsCharacter> result = new List<HerdingCrabsCharacter>();
        List<MLPCharacter> chars = GetCharacters();

        for (int i = 0; i < chars.Count; i++)
        {
            result.Add(chars[i].GetComponent<HerdingCrabsCharacter>());
        }
        return result;
    }

    /// <summary>
    /// Only hides the animals; they stay in the in-game lists until RestartGame returns them to the
    /// pools.
    /// </summary>
    public void CleanForScoreScreen()
    {
        for (int i = 0; i < bunniesInGame.Count; i++)
        {
            bunniesInGame[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < crabsInGame.Count; i++)
        {
            crabsInGame[i].gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Draws a point in the given box around origin, flattens it to y 0, and redraws while a 1-unit
    /// sphere touches an object whose name contains Mud. The sphere counts triggers on every layer,
    /// and up to 21 redraws are made; the last draw is kept even if it is still on mud. The point
    /// is then snapped to the NavMesh within 5 units. If that fails, randomPos is Vector3.zero and
    /// false is returned.
    /// </summary>
    private bool GetRandomPointWithoutMud(Transform origin, Vector3 minRange, Vector3 maxRange, out Vector3 randomPos)
    {
        int att = 0;
        Vector3 randomPoint = origin.position + new Vector3(UnityEngine.Random.Range(minRange.x, maxRange.x),
            UnityEngine.Random.Range(minRange.y, maxRange.y), UnityEngine.Random.Range(minRange.z, maxRange.z));
        randomPoint.Set(randomPoint.x, 0, randomPoint.z);
        Collider[] hitColliders = Physics.OverlapSphere(randomPoint, 1, ~0, QueryTriggerInteraction.Collide);
        while (att<=20 && hitColliders.ToList().Exists(t => t.gameObject.name.Contains("Mud")))
        {
            randomPoint = origin.position + new Vector3(UnityEngine.Random.Range(minRange.x, maxRange.x),
            UnityEngine.Random.Range(minRange.y, maxRange.y), UnityEngine.Random.Range(minRange.z, maxRange.z));
            randomPoint.Set(randomPoint.x, 0, randomPoint.z);
            hitColliders = Physics.OverlapSphere(randomPoint, 1, ~0, QueryTriggerInteraction.Collide);
            att++;
        }
        randomPos = Vector3.zero;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(randomPoint, out hit, 5.0f, NavMesh.AllAreas))
        {
            randomPos = hit.position;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Like GetRandomPointWithoutMud but without the mud check or the flattening, so the y offset
    /// reaches the NavMesh sample.
    /// </summary>
    private bool GetRandomPoint(Transform origin, Vector3 minRange, Vector3 maxRange, out Vector3 randomPos)
    {
        Vector3 randomPoint = origin.position + new Vector3(UnityEngine.Random.Range(minRange.x, maxRange.x), 
            UnityEngine.Random.Range(minRange.y, maxRange.y), UnityEngine.Random.Range(minRange.z, maxRange.z));
        
        randomPos = Vector3.zero;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(randomPoint, out hit, 5.0f, NavMesh.AllAreas))
        {
            randomPos = hit.position;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subscribes to the change-phase sequence and switches addressable loading on. OnDisable
    /// removes the subscription, so a disabled minigame gets no round transitions.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        changePhaseSequenceNode.onStepDone += OnChangingPhaseSequenceDone;        
        minigamePhase.minigame.SetAddressablesLoading(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        changePhaseSequenceNode.onStepDone -= OnChangingPhaseSequenceDone;
    }
}
