/*
 * Reacts to minigame and player combo events while enabled, switching between camera objects on
 * each correct hit. Initialize, in multiplayer only, filters the background canvas so that only
 * children whose name contains the player character's code stay active. Subscriptions are tied to
 * OnEnable and OnDisable, so fashionShowMinigame and playerCombo must be assigned before the
 * component is enabled.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.Playables;

public class FashionBackgroundAnimations : MonoBehaviour
{
    public FashionShowMinigame fashionShowMinigame;
    public PlayerCombo playerCombo;
    public PlayableDirector director;
    public Transform backgroundCanvas;
    public GameObject[] cameras;
    int currentIndex;

    void OnEnable()
    {
        fashionShowMinigame.onGameStarted += OnGameStarted;
        fashionShowMinigame.onGameFinished += OnGameFinished;
        playerCombo.onSignalHit += OnSignalHit;
        playerCombo.onLargeSignalHit += OnSignalLargeHit;
        playerCombo.onSignalFailed += OnSomethingHappenedWithASignal;
        playerCombo.onSignalTimedOut += OnSomethingHappenedWithASignal;
    }

    void OnDisable()
    {
        fashionShowMinigame.onGameStarted -= OnGameStarted;
        fashionShowMinigame.onGameFinished -= OnGameFinished;
        playerCombo.onSignalHit -= OnSignalHit;
        playerCombo.onLargeSignalHit -= OnSignalLargeHit;
        playerCombo.onSignalFailed -= OnSomethingHappenedWithASignal;
        playerCombo.onSignalTimedOut -= OnSomethingHappenedWithASignal;
    }

    public void Initialize()
    {
        // In other modes the background canvas children keep whatever active state they already
        // had.
        if (fashionShowMinigame.Mode == MinigamePlayersType.multiplayer)
        {
            MLPCharacter mlpCharacter = playerCombo.fashionCharacter.GetComponent<MLPCharacter>();

            foreach (Transform item in backgroundCanvas)
            {
                // Contains is a substring test, so any child whose name includes the code anywhere
                // stays active.
                item.gameObject.SetActive(item.name.Contains(mlpCharacter.code));
            }
        }
    }

    void OnGameStarted()
    {
    }

    void OnSomethingHappenedWithASignal(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal)
    {
        Animator animator = this.playerCombo.fashionCharacter.animator;
    }

    void OnGameFinished()
    {
    }

    void OnSignalHit(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal)
    {
        // Advances to the next camera slot and activates only that one; null slots are skipped but
        // still take their turn in the cycle. Example: with 3 slots and currentIndex 0, a hit
        // activates slot 1.
        currentIndex = Math3d.Mod(currentIndex + 1, cameras.Length);

        for (int i = 0; i < cameras.Length; i++)
        {
            GameObject camera = cameras[i];

            if (null != camera)
                camera.SetActive(i == currentIndex);
        }
    }

    void OnSignalLargeHit(PlayerCombo playerCombo, FashionShowCombo fashionShowCombo, SignalCombo signalCombo, Signal signal)
    {
        Animator animator = this.playerCombo.fashionCharacter.animator;
    }
}
