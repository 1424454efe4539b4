/*
 * Runs the sky-dash minigame by driving a FlyingLevelGenerator and turning static RoadTrigger
 * events into score, boosts, crashes, camera switches and the finish. Instantiate picks the
 * generator for the player mode. InitializeTutorialAndGame starts the generator, waits three
 * seconds, then subscribes the trigger handlers and sets up the speed particles. StartGame resets
 * the GUI, timer and per-character combo counters, and UpdateGame then runs each frame to count
 * down duration, read lane input and scale particle emission with speed. FinishGame removes the
 * same eight handlers, and OnDestroy runs FinishGame followed by CleanStage. Players are 1-based
 * when passed to the generator and 0-based for scores, combos and vibration.
 */
using System.Collections;
using System.Collections.Generic;
using Character;
using Fenmetro;
using Minigames.DashThroughTheSky;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DashThroughTheSkyMiniGame : MinigameCore<Score>
{
    [SerializeField]
    private Minigame minigame;
    [SerializeField]
    private DashThroughTheSky_GUI gui;

    [SerializeField]
    private FlyingLevelGeneratorSelection flyingLevelGeneratorSelection;
    private FlyingLevelGenerator flyingLevelGenerator;

    [SerializeField]
    private ParticleSystem speedParticles;
    [SerializeField]
    private ParticleSystem speedParticles1P;
    [SerializeField]
    private ParticleSystem speedParticles2P;

    [Header("Fly speed")]
    [SerializeField]
    private float flySpeedNormal = 10f;
    [SerializeField]
    private float flySpeedBoosted = 20f;
    [SerializeField]
    private float timeObstacleStop = 0.25f;
    [SerializeField]
    private float timerResumePlayerStop = 0.125f;

    [Header("Timing")]
    public float gameDuration;
    private float duration;
    public float timeToEnd = 2.5f;
    private bool canEnd = true;

    [Header("Boosts")]
    [SerializeField]
    private float timerMiniBoost = 1f;
    [SerializeField]
    private float timerBoost = 2f;
    [SerializeField]
    private float timerMaxBoost = 3f;
    [SerializeField]
    private float timeLerpCustomSpeed = 1f;

    [Header("Score")]
    [SerializeField]
    private int scoreRingBoost = 10;
    [SerializeField]
    private int scoreMiniBoost = 5;
    [SerializeField]
    private int scoreTimeExtra = 2;

    [Header("Shake")]
    [SerializeField]
    private float shakeBoost = 0.2f;
    [SerializeField]
    private float shakeHit = 5f;

    [SerializeField]
    private MinigameStarScoreInfo starScoreInfo;

    [SerializeField]
    protected GameObject confetti1;
    [SerializeField]
    protected GameObject confetti2;

    [Header("Audio")]
    [SerializeField]
    private List<AudioClip> correctAudioClip;
    [SerializeField]
    private List<AudioClip> incorrectAudioClip;
    [SerializeField]
    private List<AudioClip> incorrectAudioClip2;

    /// <summary>
    /// One counter per character, created in StartGame; it counts boosts since that character's
    /// last obstacle and picks the success clip, so boost and obstacle triggers need StartGame to
    /// have run.
    /// </summary>
    private List<int> combos;


    List<float> farCharacters = new List<float>();
    /// <summary>
    /// Once true, Active reports false.
    /// </summary>
    public bool roadEnd;

    public override bool Active => !roadEnd;
    public FlyingLevelGeneratorSelection GetFlyingLevelGeneratorSelection()
    {
        return flyingLevelGeneratorSelection;
    }

    public FlyingLevelGenerator GetFlyingLevelGenerator()
    {
        return flyingLevelGenerator;
    }

    public override void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters)
    {
        base.Instantiate(minigameMode, characters);

        // Called again in InitializeTutorialAndGame, so the generator in use is the one returned
        // last.
        flyingLevelGenerator = flyingLevelGeneratorSelection.RefreshGenerator(Mode);

        List<MinigamePJ> lpjs = new List<MinigamePJ>();

        // Outside multiplayer the GUI receives an empty list.
        if (Mode == MinigamePlayersType.multiplayer)
        {
            GameSession gameSession = BaseSystem.Get().gameSession;
            lpjs.Add(gameSession.GetPjFromPlayer(1));
            lpjs.Add(gameSession.GetPjFromPlayer(2));
        }

        gui.SetGameMode(Mode, lpjs);
    }

    public override void StartTutorial()
    {
        gui.HideUI();
        gui.PauseTimer();
        flyingLevelGenerator.Pause();
        Debug.Log("MODE: " + Mode);
    }

    public override void StartGame()
    {
        canEnd = true;

        gui.ShowUI();
        gui.PauseTimer();
        flyingLevelGenerator.ExitIntroCam();
        flyingLevelGenerator.StartMovement();

        List<MinigamePJ> lpjs = new List<MinigamePJ>();

        if (Mode == MinigamePlayersType.multiplayer)
        {
            // In multiplayer the first character to reach the end only gets confetti and score,
            // and the second arrival ends the road; see TriggerRoadEnd.
            canEnd = false;
            GameSession gameSession = BaseSystem.Get().gameSession;
            lpjs.Add(gameSession.GetPjFromPlayer(1));
            lpjs.Add(gameSession.GetPjFromPlayer(2));
        }

        gui.SetGameMode(Mode, lpjs);
        gui.SetScore(0, Scores[0].Value);
        gui.SetScore(1, Scores[1].Value);
        gui.SetTimer((int)gameDuration);
        gui.InitializeTimerAnimation((int)gameDuration, true);
        gui.ResumeTimer();

        // Starts the looping music only if it is not already playing, so calling StartGame again
        // does not restart it.
        if (!audioSource.isPlaying)
        {
            audioSource.loop = true;
            audioSource.Play();
        }

        combos = new List<int>();
        foreach (var character in Characters)
        {
            combos.Add(0);
        }
    }

    /// <summary>
    /// Makes InitializeTutorialAndGame do its setup only once until FinishGame clears it.
    /// </summary>
    private bool flyingStarted = false;

    public IEnumerator InitializeTutorialAndGame()
    {
        if (!flyingStarted)
        {
            List<MinigamePJ> lpjs = new List<MinigamePJ>();

            if (Mode == MinigamePlayersType.multiplayer)
            {
                GameSession gameSession = BaseSystem.Get().gameSession;
                lpjs.Add(gameSession.GetPjFromPlayer(1));
                lpjs.Add(gameSession.GetPjFromPlayer(2));
            }


            Scores[0].Value = 0;
            flyingLevelGenerator = flyingLevelGeneratorSelection.RefreshGenerator(Mode);
            StartCoroutine(flyingLevelGenerator.StartGenerator());
            flyingLevelGenerator.SetIntroCam();

            for (int i = 0; i < Characters.Count; i++)
            {
                Characters[i].gameObject.SetActive(true);
            }

            // The break limits this to the first character.
            foreach (var character in Characters)
            {
                character.GetComponent<RunnerSunnyTrails>().EnablePositionParticles(false);
                break;
            }

            // Gives the intro camera three seconds before the fade and before movement starts.
            yield return new WaitForSeconds(3f);

            minigame.FullFadeOut();

            roadEnd = false;

            duration = gameDuration;
            flyingLevelGenerator.ChangeSpeedScenario(flySpeedNormal, flySpeedBoosted);
            flyingLevelGenerator.StartMovement();

            // These are static events, so the handlers stay registered to this instance until
            // FinishGame removes them.
            RoadTrigger.OnRoadExited += TriggerPickAndSpawnRoad;
            RoadTrigger.OnRoadBoost += TriggerBoost;
            RoadTrigger.OnRoadObstacle += TriggerObstacle;
            RoadTrigger.OnRoadEnd += TriggerRoadEnd;
            RoadTrigger.OnRoadCinematic += TriggerRoadCinematic;
            RoadTrigger.OnRoadCameraChange += TriggerRoadCameraChange;
            RoadTrigger.OnRoadGood += TriggerRoadGood;
            RoadTrigger.OnRoadPreCinematic += TriggerRoadPreCinematic;

            foreach (var character in Characters)
            {
                character.GetComponent<RunnerSunnyTrails>().EnablePositionParticles(true);
                break;
            }

            flyingLevelGenerator.ResetCustomSpeed(1, 0.25f, false);
            flyingLevelGenerator.ResetCustomSpeed(2, 0.25f, false);

            var emission1P = speedParticles.emission;
            speedParticles.gameObject.SetActive(Mode == MinigamePlayersType.adventure);
            emission1P.enabled = Mode == MinigamePlayersType.adventure;

            var emissionP1P = speedParticles1P.emission;
            emissionP1P.enabled = Mode == MinigamePlayersType.multiplayer;
            speedParticles1P.gameObject.SetActive(Mode == MinigamePlayersType.multiplayer);

            var emissionP2P = speedParticles2P.emission;
            emissionP2P.enabled = Mode == MinigamePlayersType.multiplayer;
            speedParticles2P.gameObject.SetActive(Mode == MinigamePlayersType.multiplayer);

            // Initial rate is 5 plus ten times the custom speed; a custom speed of 0.5 gives 10
            // particles per second.
            if (Mode == MinigamePlayersType.adventure)
            {
                float emissionRate = 5f + flyingLevelGenerator.GetCustomSpeedValue(1) * 10f;
                emission1P.rateOverTime = emissionRate;
            }
            else
            {
                float emissionRateP1P = 5f + flyingLevelGenerator.GetCustomSpeedValue(2) * 10f;
                emissionP2P.rateOverTime = emissionRateP1P;

            }

            Scores[1].Value = 0;
        }

        // Set even when the guarded block is skipped.
        flyingStarted = true;
    }

    public override void FinishGame()
    {
        RoadTrigger.OnRoadExited -= TriggerPickAndSpawnRoad;
        RoadTrigger.OnRoadBoost -= TriggerBoost;
        RoadTrigger.OnRoadObstacle -= TriggerObstacle;
        RoadTrigger.OnRoadEnd -= TriggerRoadEnd;
        RoadTrigger.OnRoadCinematic -= TriggerRoadCinematic;
        RoadTrigger.OnRoadCameraChange -= TriggerRoadCameraChange;
        RoadTrigger.OnRoadGood -= TriggerRoadGood;
        RoadTrigger.OnRoadPreCinematic -= TriggerRoadPreCinematic;

        foreach (MLPCharacter player in Characters)
        {
            (player.bodyController.states as DashThroughTheSkyStates).Wait(() => { });
        }

        flyingStarted = false;

        if (Mode == MinigamePlayersType.adventure)
        {
            var emission1P = speedParticles.emission;
            emission1P.enabled = false;
        }
        else
        {
            var emissionP1P = speedParticles1P.emission;
            emissionP1P.enabled = false;

            var emissionP2P = speedParticles2P.emission;
            emissionP2P.enabled = false;
        }

        gui.gameObject.SetActive(false);
    }

    public void CleanStage()
    {
        foreach (MLPCharacter player in Characters)
        {
            player.gameObject.SetActive(false);
        }

        flyingLevelGeneratorSelection.FinishGenerator();
    }

    private void OnDestroy()
    {
        // Removing handlers that were never added is a no-op for C# events, so calling this after
        // an earlier FinishGame does no harm.
        FinishGame();
        CleanStage();
    }

    private void TriggerPickAndSpawnRoad(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        StartCoroutine(IETriggerPickAndSpawnRoad(triggerObject, character, triggerAdd));
    }

    private IEnumerator IETriggerPickAndSpawnRoad(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        foreach(MLPCharacter player in Characters)
        {
            // Spawning happens only when the exiting object is one of this minigame's characters.
            if(character.gameObject == player.gameObject)
            {
                yield return StartCoroutine(flyingLevelGenerator.SpawnRoadFromTrigger(character));
            }
        }
    }

    /// <summary>
    /// The bonus is scoreTimeExtra times the whole seconds left; with 2 and 7.8 s remaining it adds
    /// 2 × 7 = 14.
    /// </summary>
    private void TriggerRoadEnd(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        if (Mode == MinigamePlayersType.multiplayer)
        {
            Debug.Log("End? " + canEnd);

            int index = 0;
            // index becomes the 1-based position of the matching character, so index 1 is player
            // 0's score.
            foreach (MLPCharacter player in Characters)
            {
                index++;
                if (character.gameObject == player.gameObject)
                {
                    if(index == 1)
                    {
                        if (!canEnd)
                            confetti1.gameObject.SetActive(true);

                        IncreasePlayerScore(0, scoreTimeExtra * (int)duration);
                    }
                    else
                    {
                        if (!canEnd)
                            confetti2.gameObject.SetActive(true);

                        IncreasePlayerScore(1, scoreTimeExtra * (int)duration);
                    }
                }
            }

            if(canEnd)
            {
                flyingLevelGenerator.End();
                roadEnd = true;
            }
            else
            {
                canEnd = true;
            }
        }
        else
        {
            flyingLevelGenerator.End();
            roadEnd = true;

            IncreasePlayerScore(0, scoreTimeExtra * (int)duration);
        }
    }

    private void TriggerBoost(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int index = 0;
        foreach (MLPCharacter player in Characters)
        {
            index++;
            // triggerAdd 1 means a mini boost; any other value means a full boost.
            float addTimer = triggerAdd == 1 ? timerMiniBoost : timerBoost;
            if (character.gameObject == player.gameObject)
            {
                if(Mode == MinigamePlayersType.multiplayer)
                {
                    if(index == 1)
                    {
                        // The score is chosen by comparing the selected timer with timerMiniBoost
                        // rather than by triggerAdd itself.
                        IncreasePlayerScore(0, addTimer == timerMiniBoost ? GetMiniBoostScore(0) : GetRingBoostScore(0));
                    }
                    else
                    {
                        IncreasePlayerScore(1, addTimer == timerMiniBoost ? GetMiniBoostScore(1) : GetRingBoostScore(1));
                    }
                }
                else
                {
                    IncreasePlayerScore(0, addTimer == timerMiniBoost ? GetMiniBoostScore(0) : GetRingBoostScore(0));
                }

                int combosCount = combos[index - 1];

                // Caps the combo at the last clip; with 3 clips and a combo of 5, clip index 2
                // plays.
                if(combosCount >= correctAudioClip.Count)
                {
                    combosCount = correctAudioClip.Count - 1;
                }

                audioSource.PlayOneShot(correctAudioClip[combosCount]);
                combos[index - 1]++;

                DashThroughTheSkyStates bodyState =(player.bodyController.states as DashThroughTheSkyStates);
                RunnerSunnyTrails runner = character.GetComponent<RunnerSunnyTrails>();
                // The generator takes 1-based player numbers, so index is passed unchanged.
                flyingLevelGenerator.AddCustomSpeed(index, addTimer, timerMaxBoost, timeLerpCustomSpeed);
                bodyState.flying.Boost();

                // Expects the trigger's related object to carry a Rainbow component.
                triggerObject.GetComponent<RoadTrigger>()
                    .relatedObject.GetComponent<Rainbow>()
                    .Collect();

                int movePoint = flyingLevelGenerator.GetCharacterMovePointPos(index);

                flyingLevelGenerator.ShakeCam(index, shakeBoost, addTimer);
                // Stops at the first matching character.
                return;
            }
        }
    }

    private void TriggerObstacle(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int index = 0;
        foreach (MLPCharacter player in Characters)
        {
            index++;
            if (character.gameObject == player.gameObject)
            {
                DashThroughTheSkyStates bodyState = (player.bodyController.states as DashThroughTheSkyStates);
                // Drops the player's boosted speed over timeObstacleStop seconds.
                flyingLevelGenerator.ResetCustomSpeed(index, timeObstacleStop, true);

                RunnerSunnyTrails runner = character.GetComponent<RunnerSunnyTrails>();
                int movePoint = flyingLevelGenerator.GetCharacterMovePointPos(index);

                runner.ThrowObstacleParticles(triggerObject.transform);
                bodyState.flying.Crash();

                triggerObject.GetComponent<RoadTrigger>()
                    .relatedObject.GetComponent<HotAirBalloon>().Explode();

                flyingLevelGenerator.ShakeCam(index, shakeHit, 0.1f);

                BlinkRenderer br = character.GetComponent<BlinkRenderer>();
                int nblinks = 5;
                // Five blinks split timeObstacleStop evenly; with 0.25 s each blink takes 0.05 s.
                StartCoroutine(br.BlinkRendererEffect(nblinks, timeObstacleStop / (float)nblinks));
                // Vibration uses the 0-based controller index.
                BaseSystem.Get().vibrationHandler.Vibrate(0f, 0.2f, index - 1, VibrationType.hit);

                // An obstacle resets the combo, so the next boost plays the first success clip.
                combos[index - 1] = 0;
                break;
            }
        }

        // The hit sounds play even when no character matched.
        audioSource.PlayOneShot(incorrectAudioClip[Random.Range(0, incorrectAudioClip.Count)]);
        audioSource.PlayOneShot(incorrectAudioClip2[Random.Range(0, incorrectAudioClip2.Count)]);
    }

    private void TriggerRoadCinematic(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        // The cinematic and plain camera-change handlers differ only in the first flag passed to
        // ChangeVCam.
        flyingLevelGenerator.ChangeVCam(true, triggerAdd);
    }

    private void TriggerRoadCameraChange(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        flyingLevelGenerator.ChangeVCam(false, triggerAdd);
    }

    private void TriggerRoadGood(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int index = 0;
        foreach (MLPCharacter player in Characters)
        {
            index++;
            if (character.gameObject == player.gameObject)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Only the matching character enters the cinematic, but both players are slowed.
    /// </summary>
    private void TriggerRoadPreCinematic(GameObject triggerObject, GameObject character, int triggerAdd)
    {
        int index = 0;
        foreach (MLPCharacter player in Characters)
        {
            index++;
            if (character.gameObject == player.gameObject)
            {
                DashThroughTheSkyStates bodyState = (player.bodyController.states as DashThroughTheSkyStates);
                bodyState.EnteringCinematic();

                break;
            }
        }

        flyingLevelGenerator.Decelerate(1, true);
        flyingLevelGenerator.Decelerate(2, true);
    }


    /// <summary>
    /// nPlayer is 0-based and indexes both the score list and the GUI.
    /// </summary>
    private void IncreasePlayerScore(int nPlayer, int scoreIncrease)
    {
        Scores[nPlayer].Value += scoreIncrease;
        gui.SetScore(nPlayer, Scores[nPlayer].Value);
    }

    public override void UpdateGame()
    {
        // Progress as a whole percentage; with 45 s left of 60 it is (1 − 0.75) × 100 = 25.
        int PercentageMinigameProgress = (int)(((1f - duration / gameDuration) * 100f));
        flyingLevelGenerator.SetPercentageMinigame(PercentageMinigameProgress);

        UpdateControls();

        float emissionRate = 5f + flyingLevelGenerator.GetCustomSpeedValue(1) * 10f;
        float emissionRateP1P = 5f + flyingLevelGenerator.GetCustomSpeedValue(1) * 10f;
        float emissionRateP2P = 5f + flyingLevelGenerator.GetCustomSpeedValue(2) * 10f;

        if (Mode == MinigamePlayersType.adventure)
        {
            var emission1P = speedParticles.emission;
            // A stopped scenario shows no speed particles, whatever the custom speed is.
            if (flyingLevelGenerator.GetScenarioStopped(1))
                emissionRate = 0f;

            emission1P.rateOverTime = emissionRate;
        }
        else
        {
            var emissionP1P = speedParticles1P.emission;

            if (flyingLevelGenerator.GetScenarioStopped(1))
                emissionRateP1P = 0f;

            emissionP1P.rateOverTime = emissionRateP1P;

            var emissionP2P = speedParticles2P.emission;
            if (flyingLevelGenerator.GetScenarioStopped(2))
                emissionRateP2P = 0f;

            emissionP2P.rateOverTime = emissionRateP2P;
        }

        // The timer is refreshed after the countdown and rounded up, so 4.2 s left shows as 5.
        SubstractDuration(Time.deltaTime);

        gui.SetTimer((int)Mathf.Ceil(duration));

    }

    public void UpdateControls()
    {
        // Input is ignored while the generator reports the player as stopped for
        // timerResumePlayerStop.
        if (!flyingLevelGenerator.GetPlayerStop(1, timerResumePlayerStop))
        {
            MLPCharacter character = Characters[0].GetComponent<MLPCharacter>();
            // Right moves one lane up the list and left one lane down; if both are pressed in the
            // same frame, right wins.
            if (character.input.GetButtonDown(MLPAction.RIGHT))
            {
                DashThroughTheSkyStates bodyState = (character.bodyController.states as DashThroughTheSkyStates);
                flyingLevelGenerator.MoveCharacterFromTrigger(1, bodyState.flying, 1);
            }
            else if (character.input.GetButtonDown(MLPAction.LEFT))
            {
                DashThroughTheSkyStates bodyState = (character.bodyController.states as DashThroughTheSkyStates);
                flyingLevelGenerator.MoveCharacterFromTrigger(1, bodyState.flying, -1);
            }
        }

        if (!flyingLevelGenerator.GetPlayerStop(2, timerResumePlayerStop))
        {
            MLPCharacter character1 = Characters[0].GetComponent<MLPCharacter>();
            // Falls back to the first character in single player, but the Count checks below keep
            // player 2 input from acting on it.
            MLPCharacter character2 = Characters.Count > 1 ? Characters[1].GetComponent<MLPCharacter>() : character1;
            if (Characters.Count > 1 && character2.input.GetButtonDown(MLPAction.RIGHT))
            {
                DashThroughTheSkyStates bodyState = (character2.bodyController.states as DashThroughTheSkyStates);
                flyingLevelGenerator.MoveCharacterFromTrigger(2, bodyState.flying, 1);
            }
            else if (Characters.Count > 1 && character2.input.GetButtonDown(MLPAction.LEFT))
            {
                DashThroughTheSkyStates bodyState = (character2.bodyController.states as DashThroughTheSkyStates);
                flyingLevelGenerator.MoveCharacterFromTrigger(2, bodyState.flying, -1);
            }
        }
    }

    private void Update()
    {
    }

    public void SubstractDuration(float substractN)
    {
        // Subtracts only while time remains and then clamps. For example, 0.01 s minus 0.02 s
        // gives −0.01, which is clamped to 0 that frame. On every later frame duration is exactly
        // 0, so GetEndedRoad is called each frame.
        if(duration > 0f)
        {
            duration -= substractN;
        }

        if(duration < 0f)
        {
            duration = 0f;
        }

        else if(duration <= 0f)
        {
            flyingLevelGenerator.GetEndedRoad();
        }
    }

    public float GetDuration()
    {
        return duration;
    }

    /// <summary>
    /// Ends the generator and the GUI timer, then sets roadEnd after timeToEnd seconds.
    /// </summary>
    private void OnTimerFinished()
    {
        flyingLevelGenerator.TimerEnd();
        flyingLevelGenerator.End();
        gui.OnTimerFinished();
        // Invoke finds the method by its string name, so renaming SetRoadEnd would silently stop
        // roadEnd from being set here.
        Invoke("SetRoadEnd", timeToEnd);
        gui.SetScore(0, Scores[0].Value);

        if (Mode == MinigamePlayersType.multiplayer)
        {
            gui.SetScore(1, Scores[1].Value);
        }
    }

    private void SetRoadEnd()
    {
        roadEnd = true;
    }

    /// <summary>
    /// Both score getters return the same fixed value for every player.
    /// </summary>
    private int GetRingBoostScore(int nPlayer)
    {
        return scoreRingBoost;
    }

    private int GetMiniBoostScore(int nPlayer)
    {
        return scoreMiniBoost;
    }

    public override void FillScores(ScoreScreen scoreScreen)
    {
        // Stores the active scene name in the session before the score screen is filled with both
        // scores.
        BaseSystem.Get().gameSession.minigameSession.scene = SceneManager.GetActiveScene().name;
        scoreScreen.Fill(Scores[0].Value, Scores[1].Value, starScoreInfo);
    }

}
