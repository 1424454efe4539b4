/*
 * Runs the runner minigame. It loads an enemy prefab through Addressables, sets up a level
 * generator for the current play mode, and turns road trigger events into scores, boosts, crashes,
 * camera changes and the end of the race. Instantiate picks the generator and starts loading the
 * enemy. InitializeTutorialAndGame starts the generator, places the characters and subscribes to
 * the static RoadTrigger events, StartGame waits for the enemy and starts movement and music, and
 * FinishGame unsubscribes from those events. UpdateGame counts down the shown timer each frame.
 * Setting roadEnd makes Active false, which marks the race as over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Fenmetro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Character;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering.Universal;

public class Runner1MiniGame : MinigameCore<Score>
{
    [SerializeField] private Minigame minigame;
    [SerializeField] private MinigamePhase minigamePhase;
    [SerializeField] private RunnerGame_GUI gui;

    [SerializeField] private RunnerLevelGeneratorSelection runnerLevelGeneratorSelection;
    /// <summary>
    /// Replaced by RefreshGenerator in Instantiate and again in InitializeTutorialAndGame; every
    /// trigger handler and UpdateGame call into it, so it must be set before the race starts.
    /// </summary>
    private RunnerLevelGenerator runnerLevelGenerator;


    /// <summary>
    /// Copied into duration when a race is initialized and used as the divisor for the progress
    /// percentage in UpdateGame, so it should be non-zero.
    /// </summary>
    [Header("Timing")] public float gameDuration;
    /// <summary>
    /// Remaining time. In multiplayer it follows fakeTimer while positive and is then set to
    /// negative infinity, which records that OnTimerFinished has already run; SubstractDuration can
    /// also lower it.
    /// </summary>
    public float duration;
    
    [Header("Speed Scenario")]
    public float speedStartScenario = 5.0f;
    public float speedEndScenario = 12.0f;
    /// <summary>
    /// These three values are passed unchanged to the generator's ChangeSpeedScenario when the race
    /// is initialized.
    /// </summary>
    public float timeSpeedChange = 60.0f;

    /// <summary>
    /// Whole seconds shown on the countdown in single player, used instead of duration; only in
    /// multiplayer does the countdown reaching zero finish the timer.
    /// </summary>
    [SerializeField] private int fakeTimerSinglePlayer = 145;

    [Header("Score")] 
    [SerializeField] private int scoreBoost = 10;
    [SerializeField] private int scoreBunny = 5;
    [SerializeField] private int scorePosMultiply2 = 1;
    [SerializeField] private int scorePosMultiply3 = 2;
    [SerializeField] private int scorePosMultiply4 = 3;
    /// <summary>
    /// Multipliers are chosen by move point position 0 to 3 in GetPositionMultiplyScore; this one
    /// also covers any other position and is 0 unless set in the inspector, so by default those
    /// positions score nothing.
    /// </summary>
    [SerializeField] private int scorePosMultiply1;
    /// <summary>
    /// Delay in seconds before roadEnd is set when RoadEnd runs in multiplayer.
    /// </summary>
    [SerializeField] public float timeToEnd = 2.5f;

    [SerializeField] private MinigameStarScoreInfo starScoreInfo;

    [Header("Score UI")]
    [SerializeField] private ComboProgression comboProgression1;
    [SerializeField] private ComboProgression comboProgression21;
    [SerializeField] private ComboProgression comboProgression22;

    public float shadowDistance = 60.0f;

    public override bool Active => !roadEnd;

    [Header("Audio")]
    [SerializeField] private List<AudioClip> correctAudioClip;
    [SerializeField] private List<AudioClip> incorrectAudioClip;

    /// <summary>
    /// Set by the end-of-race paths (RoadEnd, TriggerRoadEnd, CinematicEndGame) and cleared in
    /// InitializeTutorialAndGame.
    /// </summary>
    public bool roadEnd;

    [SerializeField] private AssetReference enemyPrefab;

    private GameObject enemy;

    /// <summary>
    /// Z positions of the characters, refilled on each multiplayer road-end trigger to pick the
    /// farthest runner.
    /// </summary>
    private List<float> farCharacters = new List<float>();

    /// <summary>
    /// Counts down in UpdateGame, never below zero; its rounded-up value is what the GUI shows.
    /// </summary>
    private float fakeTimer;

    /// <summary>
    /// Its shadow distance is overridden while this component is enabled and restored on disable.
    /// </summary>
    public UniversalRenderPipelineAsset universalRenderPipelineAsset;

    private bool enemyInitialized;
    private bool runnerStarted;

    private float initialShadowDistance;

    /// <summary>
    /// Set when Boost or TriggerObstacle matches a player character; TriggerObstacle clears it
    /// first so that a miss can fall through to the enemy check.
    /// </summary>
    private bool found;

    public RunnerLevelGeneratorSelection GetRunnerLevelGeneratorSelection()
    {
        return runnerLevelGeneratorSelection;
    }

    public RunnerLevelGenerator GetRunnerLevelGenerator()
    {
        return runnerLevelGenerator;
    }

    #region Unity Methods

    /// <summary>
    /// Runs the base setup first, then selects the generator for this.Mode; the enemy loads in a
    /// coroutine, and StartGameIE waits on enemyInitialized before using it.
    /// </summary>
    public override void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters)
	{
        base.Instantiate(minigameMode, characters);
        runnerLevelGenerator = runnerLevelGeneratorSelection.RefreshGenerator(this.Mode);

        StartCoroutine(InitializeEnemy(minigameMode));
    }
    
    public bool IsEnemyInitialized()
    {
        return enemyInitialized;
    }

    /// <summary>
    /// A load starts only if the handle is not already valid, and the coroutine then polls every
    /// frame, with no timeout, until Asset is non-null. The instance is placed at the local origin
    /// under the ponies' parent and hidden, and only then is it flagged as initialized.
    /// </summary>
    private IEnumerator InitializeEnemy(MinigamePlayersType minigameMode)
    {
        // A missing enemy forces the load path even if the flag was left true by an earlier run.
        if(enemy == null)
        {
            enemyInitialized = false;
        }

        if (!enemyInitialized)
        {
            if(enemyPrefab.OperationHandle.IsValid() == false)
            {
                // The returned handle is not kept; the result is read through enemyPrefab.Asset
                // below.
                enemyPrefab.LoadAssetAsync<GameObject>();
            }
            yield return new WaitUntil(() => enemyPrefab.Asset != null);

            enemy = Instantiate(enemyPrefab.Asset, minigame.GetParentOfPonies()) as GameObject;

            enemy.transform.localPosition = Vector3.zero;
            enemy.transform.localRotation = Quaternion.identity;

            // Kept hidden here; whether it is shown depends on the mode when the game starts.
            enemy.SetActive(false);

            enemy.name = "Enemy";
            enemyInitialized = true;
        }

        yield return null;
    }

    /// <summary>
    /// Freezes the race while the tutorial plays by hiding the UI and pausing both the timer and
    /// the generator.
    /// </summary>
    public override void StartTutorial()
    {
        gui.HideUI();
        gui.PauseTimer();

        runnerLevelGenerator.Pause();
    }

    public override void StartGame()
    {
        StartCoroutine(StartGameIE());
    }

    /// <summary>
    /// Waits for the enemy, since it is shown or hidden below. In multiplayer the GUI receives the
    /// characters of players 1 and 2; other modes pass an empty list.
    /// </summary>
    IEnumerator StartGameIE()
    {
        yield return new WaitUntil(() => enemyInitialized);

        List<MinigamePJ> minigamePJs = new List<MinigamePJ>();
        if (this.Mode == MinigamePlayersType.multiplayer)
        {
            GameSession gameSession = NonPersistentSingleton<BaseSystem>.Get().gameSession;
            minigamePJs.Add(gameSession.GetPjFromPlayer(1));
            minigamePJs.Add(gameSession.GetPjFromPlayer(2));
        }
        gui.SetGameMode(this.Mode, minigamePJs);
        gui.PauseTimer();

        // Resets the countdown so the value shown matches the one set during initialization.
        if (this.Mode == MinigamePlayersType.singlePlayer)
        {
            fakeTimer = fakeTimerSinglePlayer;
        }
        else
        {
            fakeTimer = duration;
        }

        // The enemy is visible only in adventure mode.
        enemy.gameObject.SetActive(this.Mode == MinigamePlayersType.adventure);

        runnerLevelGenerator.ExitIntroCam();
        runnerLevelGenerator.StartMovement();

        // Turns jumping back on, after InitializeTutorialAndGame turned it off for the intro.
        foreach(MLPCharacter bunny in Characters)
        {
            (bunny.bodyController.states as Character.RunnerStates).racing.EnableJump(true);
        }

        gui.ShowUI();

        // Ends the Addressables loading state that OnEnable turned on.
        minigamePhase.minigame.SetAddressablesLoading(false);

        // Music on
        if (!audioSource.isPlaying)
        {
            audioSource.loop = true;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Guarded by runnerStarted, so a repeat call does nothing until FinishGame clears the flag.
    /// The flag is still set true at the end even when the body was skipped.
    /// </summary>
    public IEnumerator InitializeTutorialAndGame()
    {
        if (!runnerStarted)
        {
            runnerLevelGenerator = runnerLevelGeneratorSelection.RefreshGenerator(this.Mode);
            Debug.Log("InitializeTutorialAndGame");
            // Not yielded: the generator starts alongside this coroutine while it waits the fixed
            // five seconds below.
            StartCoroutine(runnerLevelGenerator.StartGenerator());
            Debug.Log("InitializeTutorialAndGame2");

            runnerLevelGenerator.SetIntroCam();

            yield return new WaitForSeconds(5.0f);
            Debug.Log("InitializeTutorialAndGame3");

            minigame.FullFadeOut();

            for (int i = 0; i < Characters.Count; i++)
            {
                Characters[i].gameObject.SetActive(true);
            }
            enemy.gameObject.SetActive(this.Mode == MinigamePlayersType.adventure);

            // Jumping and position particles stay off until the race actually starts.
            foreach (MLPCharacter bunny in Characters)
            {
                bunny.GetComponent<RunnerSunnyTrails>().EnablePositionParticles(false);
                (bunny.bodyController.states as Character.RunnerStates).racing.EnableJump(false);
            }

            RunnerSunnyTrails runnerSunnyTrailsEnemy = enemy.GetComponent<RunnerSunnyTrails>();
            runnerSunnyTrailsEnemy.EnablePositionParticles(false);
            runnerSunnyTrailsEnemy.EnableBoostParticles(false);

            // Clears the end flag so Active becomes true again, and restores the full duration.
            roadEnd = false;
            duration = gameDuration;

            runnerLevelGenerator.ChangeSpeedScenario(speedStartScenario, speedEndScenario, timeSpeedChange);

            runnerLevelGenerator.StartMovement();

            // These are static events, so the handlers stay attached until FinishGame removes
            // them; the runnerStarted guard keeps a second call from subscribing them twice.
            RoadTrigger.OnRoadExited += TriggerPickAndSpawnRoad;
            RoadTrigger.OnRoadBoost += TriggerBoost;
            RoadTrigger.OnRoadObstacle += TriggerObstacle;
            RoadTrigger.OnRoadEnd += TriggerRoadEnd;
            RoadTrigger.OnRoadGood += TriggerRoadGood;
            RoadTrigger.OnAutoJump += TriggerRoadAutoJump;
            RoadTrigger.OnRoadObstacleBoost += TriggerObstacleBoost;
            RoadTrigger.OnRoadPreCinematic += TriggerRoadPreCinematic;
            RoadTrigger.OnRoadCinematic += TriggerRoadCinematic;

            foreach (MLPCharacter bunny in Characters)
            {
                bunny.GetComponent<RunnerSunnyTrails>().EnablePositionParticles(true);
                break;
            }

            Scores[0].Value = 0;
            gui.SetScore(0, Scores[0].Value);

            if (this.Mode == MinigamePlayersType.multiplayer)
            {
                gui.SetScore(1, Scores[1].Value);
            }

            if (this.Mode == MinigamePlayersType.singlePlayer)
            {
                fakeTimer = fakeTimerSinglePlayer;
            }
            else
            {
                fakeTimer = duration;
            }
            // The animation and the display both start from whole seconds, for example 145 in
            // single player with the default setting.
            gui.InitializeTimerAnimation((int)fakeTimer, fill: true);
            gui.SetTimer((int)fakeTimer);
            gui.ResumeTimer();
        }

        runnerStarted = true;
    }

    /// <summary>
    /// Detaches all nine trigger handlers and puts every character and the enemy into the wait
    /// state with an empty callback. It then clears runnerStarted so a new race can be initialized.
    /// OnDestroy also calls it; removing a C# event handler that was never added has no effect.
    /// </summary>
    public override void FinishGame()
    {
        RoadTrigger.OnRoadExited -= TriggerPickAndSpawnRoad;
        RoadTrigger.OnRoadBoost -= TriggerBoost;
        RoadTrigger.OnRoadObstacle -= TriggerObstacle;
        RoadTrigger.OnRoadEnd -= TriggerRoadEnd;
        RoadTrigger.OnRoadGood -= TriggerRoadGood;
        RoadTrigger.OnAutoJump -= TriggerRoadAutoJump;
        RoadTrigger.OnRoadObstacleBoost -= TriggerObstacleBoost;
        RoadTrigger.OnRoadPreCinematic -= TriggerRoadPreCinematic;
        RoadTrigger.OnRoadCinematic -= TriggerRoadCinematic;

        gui.StopTimerAnimation();

        foreach (MLPCharacter bunny in Characters)
        {
            (bunny.bodyController.states as Character.RunnerStates).Wait(() =>
            {
            });
        }

        (enemy.GetComponent<BodyController>().states as Character.RunnerStates).Wait(() =>
        {
        });

        runnerStarted = false;

        gui.HideUI();
    }


    /// <summary>
    /// Hides every runner and the enemy, then lets the generator selection finish its generator; it
    /// uses enemy, so the enemy must already exist.
    /// </summary>
    public void CleanStage()
    {
        foreach (MLPCharacter bunny in Characters)
        {
            bunny.gameObject.SetActive(false);
        }

        enemy.gameObject.SetActive(false);

        runnerLevelGeneratorSelection.FinishGenerator();
    }

    public void DeactivateGenerator()
    {
        runnerLevelGeneratorSelection.DeasctivateGenerator();
    }

    /// <summary>
    /// Runs the full shutdown even if the game never reached a normal finish; both calls use enemy.
    /// </summary>
    private void OnDestroy()
    {
        FinishGame();
        CleanStage();
    }

    /// <summary>
    /// The old shadow distance is saved before the override because the change is made on the
    /// pipeline asset itself, and OnDisable writes the saved value back.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        initialShadowDistance = universalRenderPipelineAsset.shadowDistance;
        universalRenderPipelineAsset.shadowDistance = shadowDistance;
        minigamePhase.minigame.SetAddressablesLoading(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        universalRenderPipelineAsset.shadowDistance = initialShadowDistance;
    }
    #endregion

    #region Trigger Actions

    /// <summary>
    /// Road spawning is done in a coroutine so the generator can take several frames without
    /// blocking the trigger callback.
    /// </summary>
    private void TriggerPickAndSpawnRoad(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        StartCoroutine(IETriggerPickAndSpawnRoad(triggerObject, character, triggerAdd));
    }

    /// <summary>
    /// Only player characters spawn new road; the enemy crossing the same trigger spawns nothing.
    /// </summary>
    private IEnumerator IETriggerPickAndSpawnRoad(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        foreach (MLPCharacter bunny in Characters)
        {
            if (character.gameObject == bunny.gameObject)
            {
                yield return StartCoroutine(runnerLevelGenerator.SpawnRoadFromTrigger(character));
            }
        }
    }

    /// <summary>
    /// In multiplayer, roadEnd is set after timeToEnd through Invoke by method name, so renaming
    /// SetRoadEnd would silently stop the race from ending; other modes end at once.
    /// </summary>
    public void RoadEnd()
    {
        gui.SetScore(0, Scores[0].Value);
        if (this.Mode == MinigamePlayersType.multiplayer)
        {
            gui.SetScore(1, Scores[1].Value);
            Invoke("SetRoadEnd", timeToEnd);
        }
        else
        {
            roadEnd = true;
        }
        runnerLevelGenerator.End();
    }

    /// <summary>
    /// In multiplayer, every character enters its end state, not just the one that hit the trigger,
    /// and the farthest z decides the winner, which is only logged. With two runners at z 10 and 12
    /// the count reaches 2 and player 2 wins; at 12 and 11.95 it becomes 3, a tie.
    /// </summary>
    private void TriggerRoadEnd(GameObject triggerObject, GameObject character, int triggerAdd)
    {

        if (this.Mode == MinigamePlayersType.multiplayer)
        {
            int i = 0;
            farCharacters.Clear();
            foreach (MLPCharacter bunny in Characters)
            {
                i++;
                (bunny.bodyController.states as Character.RunnerStates).OnEnd();

                bool isCharacter = character.gameObject == bunny.gameObject;
                farCharacters.Add(bunny.transform.position.z);
            }

            int playerNumber = 0;
            float distance = float.MinValue;
            foreach (float f in farCharacters)
            {
                if (f > distance)
                {
                    Debug.Log("far: " + f.ToString() + " distance: " + distance.ToString());
                    playerNumber++;
                    distance = f;
                }
                else
                {
                    if (Mathf.Abs(f - distance) < 0.1f)
                    {
                        playerNumber = 3;
                    }
                }
            }

            if (playerNumber == 3)
            {
                Debug.Log("Tie!");
            }
            else
            {
                Debug.Log("Player " + playerNumber.ToString() + " wins!");
            }
            gui.SetScore(0, Scores[0].Value);
            gui.SetScore(1, Scores[1].Value);
            runnerLevelGenerator.End();
            roadEnd = true;
        }
        else
        {
            // Outside multiplayer this trigger ends the race only when the previous scene was
            // MenuScene; otherwise it changes nothing.
            if (NonPersistentSingleton<BaseSystem>.Get().gameSession.previousScene.Equals("MenuScene") == true)
            {
                gui.SetScore(0, Scores[0].Value);
                runnerLevelGenerator.End();
                roadEnd = true;
            }
        }
    }

    private void TriggerBoost(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        Boost(triggerObject, character, triggerAdd, throwBoostParticles:true);
    }

    private void TriggerObstacleBoost(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        Boost(triggerObject, character, triggerAdd, throwBoostParticles: false);
    }

    /// <summary>
    /// The counter i is 1-based: in multiplayer the first character scores as player 0 and any
    /// later one as player 1, while other modes always score player 0. The score is added before
    /// the move, so the multiplier uses the old position. For example, scoreBoost 10 at position 2
    /// with scorePosMultiply3 of 2 gives 20.
    /// </summary>
    private void Boost(GameObject triggerObject, GameObject character, int triggerAdd, bool throwBoostParticles=false)
    {
        int i = 0;
        foreach (MLPCharacter bunny in Characters)
        {
            i++;

            if (character.gameObject == bunny.gameObject)
            {
                found = true;
                int nPlayer = 0;
                if (this.Mode == MinigamePlayersType.multiplayer)
                {
                    if(i == 1)
                    {
                        IncreasePlayerScore(nPlayer, GetBoostScore(nPlayer));
                    }
                    else
                    {
                        nPlayer = 1;
                        IncreasePlayerScore(nPlayer, GetBoostScore(nPlayer));
                    }
                }
                else
                {
                    IncreasePlayerScore(nPlayer, GetBoostScore(nPlayer));
                }

                Character.RunnerStates states = character.GetComponent<MLPCharacter>().bodyController.states as Character.RunnerStates;
                RunnerSunnyTrails runnerTrails = character.GetComponent<RunnerSunnyTrails>();

                // MoveCharacterFromTrigger takes the 1-based counter, while position lookups below
                // use i - 1.
                runnerLevelGenerator.MoveCharacterFromTrigger(i, states.racing, triggerAdd);

                if (throwBoostParticles)
                {
                    runnerTrails.ThrowBoostParticles(triggerObject.transform);
                    // A random clip is picked, so correctAudioClip must not be empty whenever
                    // particles are thrown.
                    audioSource.PlayOneShot(correctAudioClip[UnityEngine.Random.Range(0, correctAudioClip.Count)]);
                }
                // Boost receives the player's position after the move above.
                states.racing.Boost(GetPlayerPos(nPlayer));
                int movePointPos = runnerLevelGenerator.GetCharacterMovePointPos(i - 1);
                runnerTrails.PositionParticlesSet(movePointPos);

                break;
            }
        }
    }

    private int GetPlayerPos(int nPlayer)
    {
        return runnerLevelGenerator.GetCharacterMovePointPos(nPlayer);
    }

    /// <summary>
    /// Checks player characters first. If none matches, it treats the object as the enemy when it
    /// is the enemy, so enemy crashes get no vibration, camera shake or position particles.
    /// </summary>
    private void TriggerObstacle(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int i = 0;
        this.found = false;

        foreach (MLPCharacter bunny in Characters)
        {
            i++;

            if (character.gameObject == bunny.gameObject)
            {
                found = true;

                Character.RunnerStates states = character.GetComponent<MLPCharacter>().bodyController.states as Character.RunnerStates;
                runnerLevelGenerator.MoveCharacterFromTrigger(i, states.racing, triggerAdd);
                RunnerSunnyTrails runnerTrails = character.GetComponent<RunnerSunnyTrails>();
                int movePointPos = runnerLevelGenerator.GetCharacterMovePointPos(i - 1);
                runnerTrails.PositionParticlesSet(movePointPos);
                runnerTrails.ThrowObstacleParticles(triggerObject.transform);
                states.racing.Crash();
                BlinkRenderer blinkRenderer = character.GetComponent<BlinkRenderer>();
                // The first argument is five times the size of triggerAdd, so -2 and 2 both pass
                // 10.
                StartCoroutine(blinkRenderer.BlinkRendererEffect(Mathf.Abs(triggerAdd) * 5, 0.1f));

                // Vibration goes to the controller at the 0-based index i - 1.
                BaseSystem.Get().vibrationHandler.Vibrate(0f, 0.2f, i - 1, VibrationType.hit);

                runnerLevelGenerator.ShakeCam(1.0f, 0.1f);

                audioSource.PlayOneShot(incorrectAudioClip[0]);

                break;
            }
        }

        if (!found)
        {
            if(character.gameObject == enemy.gameObject)
            {
                Character.RunnerStates states = character.GetComponent<BodyController>().states as Character.RunnerStates;
                runnerLevelGenerator.MoveEnemyFromTrigger(states.racing, triggerAdd, false);

                RunnerSunnyTrails runnerTrails = enemy.GetComponent<RunnerSunnyTrails>();
                runnerTrails.ThrowObstacleParticles(triggerObject.transform);
                states.racing.Crash();
                BlinkRenderer blinkRenderer = enemy.GetComponent<BlinkRenderer>();
                StartCoroutine(blinkRenderer.BlinkRendererEffect(Mathf.Abs(triggerAdd) * 5, 0.1f));

                // The enemy uses the second clip, so incorrectAudioClip needs at least two
                // entries.
                audioSource.PlayOneShot(incorrectAudioClip[1]);
            }
        }
    }

    /// <summary>
    /// Auto-jump triggers act only on the enemy, by invoking its jump event directly.
    /// </summary>
    private void TriggerRoadAutoJump(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        if (character.gameObject == enemy.gameObject)
        {
            Character.RunnerStates states = character.GetComponent<BodyController>().states as Character.RunnerStates;
            states.racing.onJump.Invoke();
        }
    }

    /// <summary>
    /// Not subscribed to RoadTrigger; reached only through EnemyReposition. A matching player moves
    /// the enemy, not the player, to the trigger.
    /// </summary>
    private void TriggerRoadReposition(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int i = 0;

        foreach (MLPCharacter bunny in Characters)
        {
            i++;

            if (character.gameObject == bunny.gameObject)
            {
                Character.RunnerStates states = enemy.GetComponent<BodyController>().states as Character.RunnerStates;
                runnerLevelGenerator.MoveEnemyToTrigger(states.racing, triggerAdd);
            }
        }
    }

    /// <summary>
    /// With specialBool set, the player and trigger are stored so the camera change can call
    /// EnemyReposition when it is done; otherwise the camera changes back with no callback.
    /// </summary>
    private void TriggerRoadCinematic(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        if (triggerObject.GetComponent<RoadTrigger>().specialBool)
        {
            Debug.Log("ChangeVCam");
            foreach (MLPCharacter bunny in Characters)
            {
                if (character.gameObject == bunny.gameObject)
                {
                    enemyCharacter = character;
                    triggerEnemyObject = triggerObject;

                    Debug.Log("ChangeVCam");
                    runnerLevelGenerator.ChangeVCam(true, triggerAdd, true, EnemyReposition);
                }
            }
        }
        else
        {
            runnerLevelGenerator.ChangeVCam(false, triggerAdd, false, null);
        }
    }

    /// <summary>
    /// Same as RoadEnd except that roadEnd is set at once in every mode.
    /// </summary>
    public void CinematicEndGame()
    {
        gui.SetScore(0, Scores[0].Value);
        if (this.Mode == MinigamePlayersType.multiplayer)
        {
            gui.SetScore(1, Scores[1].Value);
        }
        runnerLevelGenerator.End();
        roadEnd = true;
    }

    /// <summary>
    /// Uses the objects stored by the last special cinematic trigger, with a fixed triggerAdd of
    /// 100.
    /// </summary>
    private void EnemyReposition()
    {
        TriggerRoadReposition(triggerEnemyObject, enemyCharacter, 100);
    }

    GameObject triggerEnemyObject;
    GameObject enemyCharacter;

    /// <summary>
    /// Scores like Boost but without moving anyone: scoreBunny 5 at position 3 with
    /// scorePosMultiply4 of 3 gives 15. In multiplayer the first character scores as player 0 and
    /// any other as player 1.
    /// </summary>
    private void TriggerRoadGood(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int i = 0;

        foreach (MLPCharacter bunny in Characters)
        {
            i++;

            if (character.gameObject == bunny.gameObject)
            {
                if (this.Mode == MinigamePlayersType.multiplayer)
                {
                    if (i == 1)
                    {
                        IncreasePlayerScore(0, GetBunnyScore(0));
                    }
                    else
                    {
                        IncreasePlayerScore(1, GetBunnyScore(1));
                    }
                }
                else
                {
                    Debug.Log(runnerLevelGenerator.GetCharacterMovePointPos(1));
                    IncreasePlayerScore(0, GetBunnyScore(0));
                }
            }
        }
    }

    /// <summary>
    /// The runner enters its cinematic state, and the generator decelerates for any object that
    /// crosses, including the enemy.
    /// </summary>
    private void TriggerRoadPreCinematic(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        foreach (MLPCharacter bunny in Characters)
        {
            if (character.gameObject == bunny.gameObject)
            {
                Character.RunnerStates states = character.GetComponent<MLPCharacter>().bodyController.states as Character.RunnerStates;
                states.EnteringCinematic();

                break;
            }
        }

        runnerLevelGenerator.Decelerate(true);
    }

    /// <summary>
    /// Updates the stored score and the GUI together so the two never drift apart; Scores must have
    /// an entry at nPlayer.
    /// </summary>
    private void IncreasePlayerScore(int nPlayer, int scoreIncrease)
    {
        Scores[nPlayer].Value += scoreIncrease;
        gui.SetScore(nPlayer, Scores[nPlayer].Value);
    }

    #endregion

    public GameObject GetEnemy()
    {
        return enemy;
    }

    /// <summary>
    /// Progress is the elapsed fraction of gameDuration in percent: gameDuration 60 with duration
    /// 45 gives (1 - 0.75) * 100 = 25. Outside multiplayer, duration changes only through
    /// SubstractDuration.
    /// </summary>
    public override void UpdateGame()
    {
        int Percentage = (int)((1.0f - (duration / gameDuration))*100);
        runnerLevelGenerator.SetPercentageMinigame(Percentage);

        fakeTimer = Mathf.Max(fakeTimer - Time.deltaTime, 0);
        // Rounded up so that 3.2 seconds left shows as 4 and the display reads 0 only when time is
        // fully gone.
        gui.SetTimer((int)Mathf.Ceil(fakeTimer));

        if (this.Mode == MinigamePlayersType.multiplayer)
        {
            if (duration > 0)
            {
                duration = fakeTimer;
            }

            // Negative infinity marks that the timer has already finished, so OnTimerFinished runs
            // once and not on every later frame.
            if (duration <= 0 && duration != float.NegativeInfinity)
            {
                // this only triggers one time for the infinity to be set, avoiding some update issues eventually
                duration = float.NegativeInfinity;
                OnTimerFinished();
            }
        }
    }

    /// <summary>
    /// Clamps at zero; every call that leaves duration at zero calls OnTimerFinished, including
    /// calls made after it has already reached zero.
    /// </summary>
    public void SubstractDuration(float substractN)
    {
        duration = Mathf.Max(duration - substractN, 0);
        if (duration <= 0)
        {
            duration = 0;
            OnTimerFinished();
        }
    }

    public float GetDuration()
    {
        return duration;
    }

    /// <summary>
    /// Called through Invoke by name from RoadEnd.
    /// </summary>
    private void SetRoadEnd()
    {
        roadEnd = true;
    }

    /// <summary>
    /// Only multiplayer tells the GUI; the generator call is skipped when no generator has been
    /// selected.
    /// </summary>
    private void OnTimerFinished()
    {
        if (this.Mode == MinigamePlayersType.multiplayer)
        {
            gui.OnTimerFinished();
        }

        if(runnerLevelGenerator != null)
            runnerLevelGenerator.TimerEnd();
    }


    #region Score Process

    private int GetBunnyScore(int nPlayer)
    {
        return scoreBunny * GetPositionMultiplyScore(nPlayer);
    }

    private int GetBoostScore(int nPlayer)
    {
        return scoreBoost * GetPositionMultiplyScore(nPlayer);
    }

    /// <summary>
    /// Maps the player's move point position 0 to 3 to the four multipliers; any other value falls
    /// back to scorePosMultiply1.
    /// </summary>
    private int GetPositionMultiplyScore(int nPlayer)
    {
        switch (runnerLevelGenerator.GetCharacterMovePointPos(nPlayer))
        {
            case 0: return scorePosMultiply1;
            case 1: return scorePosMultiply2;
            case 2: return scorePosMultiply3;
            case 3: return scorePosMultiply4;
        }

        return scorePosMultiply1;
    }

    /// <summary>
    /// Stores the active scene's name in the minigame session before filling the score screen with
    /// both players' scores and the star thresholds.
    /// </summary>
    public override void FillScores(ScoreScreen scoreScreen)
    {
        NonPersistentSingleton<BaseSystem>.Get().gameSession.minigameSession.scene = SceneManager.GetActiveScene().name;
        scoreScreen.Fill(Scores[0].Value, Scores[1].Value, starScoreInfo);
    }

    #endregion
}
