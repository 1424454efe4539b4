/*
 * Runs a timed fashion show minigame in which one or two PlayerCombo controllers are chosen by
 * mode, ticked each frame against a clock tied to the music clip, and stopped once that
 * clip-derived time runs out. Signal events raised by each PlayerCombo come back through the
 * handlers here, which re-raise them on the public actions, pass them to the rewarding component
 * and update the signal combo. Instantiate must run before StartGame, because it fills
 * playerCombos and waiting, which later calls index into. The active flag, reported through
 * Active, is set on start and cleared only after a delay at the end of play.
 */
using System.Collections;
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FashionShowMinigame : MinigameCore<FashionShowScore> {
    public List<PlayerCombo> playerCombos = new List<PlayerCombo>();
    /// <summary>
    /// The public actions default to empty lambdas so they can be invoked without a null check, and
    /// listeners attach with +=.
    /// </summary>
    public System.Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onSignalHit = (a, b, c, d) => { };
    public System.Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onLargeSignalHit = (a, b, c, d) => { };
    public System.Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onSignalFailed = (a, b, c, d) => { };
    public System.Action<PlayerCombo, FashionShowCombo, SignalCombo, Signal> onSignalTimedOut = (a, b, c, d) => { };
    public System.Action onGameFinished = () => { };
    public System.Action onGameStarted = () => { };
    public FashionShowRewarding fashionShowRewarding;
    public PlayerCombo playerCombo_0;
    public PlayerCombo playerCombo_1;
    public PlayerCombo playerCombo_s;
    [SerializeField] private MinigameStarScoreInfo starScoreInfo;
    public FashionShowConfiguration configuration;
    public FashionGUI gui;
    public AudioSource endAudio;
    public AudioSource endBackgroundAudio;
    public AudioSource introSource;
    public float startTime = 0;
    public Beater beater;
    public bool active = false;

    public override bool Active {
        get { return active; }
    }

    /// <summary>
    /// Holds one flag per active combo and is sized in Instantiate to match playerCombos, one in
    /// adventure and two in multiplayer, with every entry starting false.
    /// </summary>
    public List<bool> waiting = new List<bool>();
    /// <summary>
    /// Cleared once the clock passes gameTime, after which UpdateGame returns at once, so the
    /// finish path runs only while this stays true.
    /// </summary>
    internal bool playing = true;

    protected override void OnEnable() {
        base.OnEnable();

        // All three combos are subscribed whatever the mode, including those deactivated in
        // Instantiate, and OnDisable removes the same handlers from the same three so
        // subscriptions stay balanced.
        foreach (var playerCombo in new[] { playerCombo_s, playerCombo_0, playerCombo_1 }) {
            playerCombo.onSignalHit += OnSignalHit;
            playerCombo.onLargeSignalHit += OnLargeSignalHit;
            playerCombo.onSignalFailed += OnSignalFailed;
            playerCombo.onSignalTimedOut += OnSignalTimedOut;
            playerCombo.onFinished += OnPlayerComboFinished;
        }
    }

    protected override void OnDisable() {
        base.OnDisable();

        foreach (var playerCombo in new[] { playerCombo_s, playerCombo_0, playerCombo_1 }) {
            playerCombo.onSignalHit -= OnSignalHit;
            playerCombo.onLargeSignalHit -= OnLargeSignalHit;
            playerCombo.onSignalFailed -= OnSignalFailed;
            playerCombo.onSignalTimedOut -= OnSignalTimedOut;
            playerCombo.onFinished -= OnPlayerComboFinished;
        }
    }

    public override void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters) {
        base.Instantiate(minigameMode, characters);

        // Only the solo combo is shown in adventure and only the two versus combos in multiplayer,
        // and the switch below leaves playerCombos untouched for any other mode.
        playerCombo_s.gameObject.SetActive(minigameMode == MinigamePlayersType.adventure);
        playerCombo_0.gameObject.SetActive(MinigamePlayersType.multiplayer == minigameMode);
        playerCombo_1.gameObject.SetActive(MinigamePlayersType.multiplayer == minigameMode);

        switch (minigameMode) {
            case MinigamePlayersType.adventure:
                playerCombos = new List<PlayerCombo>(new[] { playerCombo_s });
                waiting = new List<bool>(new bool[1]);

                // characters[0] must carry a FashionCharacter, and multiplayer needs at least two
                // characters.
                var playerFashionShow = characters[0].GetComponent<FashionCharacter>();
                playerCombo_s.Initialize(playerFashionShow);
                break;
            case MinigamePlayersType.multiplayer:
                playerCombos = new List<PlayerCombo>(new[] { playerCombo_0, playerCombo_1 });
                waiting = new List<bool>(new bool[2]);

                var p1 = characters[0].GetComponent<FashionCharacter>();
                // Each character and all its children move onto their own named layer before their
                // combo is initialized.
                var p1Layer = LayerMask.NameToLayer("P1");
                p1.gameObject.SetLayerRecursively(p1Layer);

                var p2 = characters[1].GetComponent<FashionCharacter>();
                var p2Layer = LayerMask.NameToLayer("P2");
                p2.gameObject.SetLayerRecursively(p2Layer);

                playerCombo_0.Initialize(p1);
                playerCombo_1.Initialize(p2);
                break;
        }

        // FindObjectsOfTypeAll also returns inactive objects, so every loaded modifier gets its
        // force disabled, not only the ones in the active hierarchy.
        var dynamicBoneModifiers = Resources.FindObjectsOfTypeAll<RunnerSunnyDynamicBoneModifier>();

        foreach (var modifier in dynamicBoneModifiers) {
            modifier.DisableForce();
        }
    }

    public override void StartTutorial() {
        gui.HideUI();
    }

    public override void FinishGame() {
        for (int i = 0; i < playerCombos.Count; i++) {
            playerCombos[i].FinishGame();
        }

        gui.gameObject.SetActive(false);
        onGameFinished();
    }

    public override void StartGame() {
        active = true;
        gui.gameObject.SetActive(true);
        var players = new List<MinigamePJ>();

        // The player list stays empty in adventure, and multiplayer adds session players 1 and 2
        // in the same order as playerCombo_0 and playerCombo_1.
        if (Mode == MinigamePlayersType.multiplayer) {
            var session = BaseSystem.Get().gameSession;
            players.Add(session.GetPjFromPlayer(1));
            players.Add(session.GetPjFromPlayer(2));
        }

        gui.SetGameMode(Mode, players);
        // Game length follows the music, so a 60 s clip gives a gameTime of 59.25 and a timer that
        // starts at (int)59.25 = 59.
        configuration.gameTime = audioSource.clip.length - 0.75f;
        gui.timer.InitializeTimerAnimation((int)configuration.gameTime, true);

        fashionShowRewarding.ResetRewards();

        for (int i = 0; i < playerCombos.Count; i++) {
            var combo = playerCombos[i];
            // Scores is indexed in step with playerCombos, so it must hold at least as many
            // entries.
            var score = this.Scores[i];
            score.CorrectActions = 0;
            score.TotalActions = 0;
            combo.StartGame();
        }

        audioSource.Play();
        introSource.Stop();
        // startTime is taken right after the music starts, so the clock in UpdateGame tracks
        // playback.
        startTime = Time.time;

        gui.points.SetPoints(0);
        gui.timer.SetTime((int)configuration.gameTime);

        onGameStarted();
    }

    public override void UpdateGame() {
        if (!playing) return;

        // Elapsed time since StartGame is pushed into configuration each frame before the combos
        // update.
        var currentTiming = Time.time - startTime;
        configuration.SetTime(currentTiming);
        // Remaining whole seconds, truncated, so with a gameTime of 59.25 and 10.6 s elapsed,
        // 48.65 shows as 48.
        var time = ((int)((configuration.gameTime) - (currentTiming)));

        if (time >= 0) {
            gui.SetTimer(time);
        }

        // The combos tick only while time remains, and the first frame at or past gameTime falls
        // through to the finish path.
        if (currentTiming < configuration.gameTime) {
            for (int i = 0; i < playerCombos.Count; i++) {
                playerCombos[i].UpdateGame();
            }

            return;
        }

        playing = false;
        OnGameFinished();
    }

    void OnGameFinished() {
        for (int i = 0; i < playerCombos.Count; i++) {
            playerCombos[i].OnGameplayFinished();
        }

        // The coroutine hides the UI and waits 0.75 s and then 2 s more before clearing active, so
        // Active stays true for about 2.75 s after gameplay ends.
        StartCoroutine(CoEndGame());
    }

    IEnumerator CoEndGame() {
        gui.HideUI();
        yield return new WaitForSeconds(0.75f);

        yield return new WaitForSeconds(2);
        active = false;
    }

    void OnPlayerComboFinished(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal) { }

    void OnSignalHit(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal) {
        // Outside listeners see the signal before it is removed, and the reward is given before
        // the combo is told through OnRight.
        onSignalHit(playerCombo, fashionShowCombo, signalCombo, signal);
        signalCombo.Remove(signal);

        fashionShowRewarding.NormalReward(playerCombo, fashionShowCombo, signalCombo, signal);
        signalCombo.OnRight(signal);
    }

    void OnLargeSignalHit(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal) {
        // A large hit is rewarded, but here the signal is neither removed nor passed to OnRight.
        onLargeSignalHit(playerCombo, fashionShowCombo, signalCombo, signal);

        fashionShowRewarding.NormalReward(playerCombo, fashionShowCombo, signalCombo, signal);
    }

    void OnSignalFailed(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal) {
        // Failure and timeout take the same path: remove the signal, give a reduced reward, then
        // call OnWrong.
        onSignalFailed(playerCombo, fashionShowCombo, signalCombo, signal);
        signalCombo.Remove(signal);

        fashionShowRewarding.ReducedReward(signal);
        signalCombo.OnWrong(signal);
    }

    void OnSignalTimedOut(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal) {
        onSignalTimedOut(playerCombo, fashionShowCombo, signalCombo, signal);
        signalCombo.Remove(signal);

        fashionShowRewarding.ReducedReward(signal);
        signalCombo.OnWrong(signal);
    }

    public override void FillScores(ScoreScreen scoreScreen) {
        var session = BaseSystem.Get().gameSession;
        session.minigameSession.scene = SceneManager.GetActiveScene().name;

        for (int i = 0; i < playerCombos.Count; i++) {
            // Each player's final score is the combo's points copied into CorrectActions,
            // overwriting the zero set in StartGame.
            Scores[i].CorrectActions = playerCombos[i].points;
        }

        // The score screen is filled with the CorrectActions of the first two score entries.
        var s1 = Scores[0];
        var s2 = Scores[1];

        scoreScreen.Fill(s1.CorrectActions, s2.CorrectActions, starScoreInfo);
    }
}
