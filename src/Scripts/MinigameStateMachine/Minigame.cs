/*
 * Runs a minigame as a chain of phases. Start enters the initial phase, Update ticks the current
 * phase only while it reports loading done, and MoveToNextPhase waits for that before exiting the
 * current phase and entering its Next. It also picks single-player or multiplayer cameras by
 * player count and spawns the player ponies from addressable prefabs. When the pause screen
 * confirms exit, it releases those prefabs and loads the previous scene. The
 * initializingAddressables flag, shared with the phases, blocks both ticking and phase changes
 * while ponies load.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using I2.Loc;

public class Minigame : GameNode
{
    public MinigamePlayersType miniGameType;
    public MinigameMultiplayerType multiplayerType;
    public MinigamePJ unlockingPony;
    public MinigamesTypes miniGamesTypes;

    [SerializeField] bool fadeOutAfterInitializePonies = true;

    [SerializeField] protected Transform parentOfPonies;
    [SerializeField] protected Transform[] parentsOfPonies;

    public List<MLPCharacter> Characters;
    public MinigamePJMinigamePonyArranger ponies;
    
    [SerializeField]
    private MinigamePhase initialPhase;

    private MinigamePhase currentPhase;

    public bool manualType = false;
    public bool playerActive = false;
    public Action onTimerFinished = () => { };

    [SerializeField] internal List<GameObject> singlePlayerCams = new List<GameObject>();
    [SerializeField] internal List<GameObject> multiplayerCams = new List<GameObject>();

    public PlayableScene playableScene;
    public GameObject gameGlobalVolume;

    /// <summary>
    /// Starts true, so no phase is ticked or advanced until InitializePonies finishes or
    /// SetAddressablesLoading(false) is called.
    /// </summary>
    private bool initializingAddressables = true;

    [SerializeField]
    public string cutsceneName;

    /// <summary>
    /// The initial phase is cast to InitializationPhase to reach the pause screen, so it must be
    /// one or this cast throws.
    /// </summary>
    private void OnEnable()
    {
        ((InitializationPhase)initialPhase).minigameBase.playableScene.pauseScreen.onExitConfirmed += OnExitConfirmed;
    }

    private void OnDisable()
    {
        ((InitializationPhase)initialPhase).minigameBase.playableScene.pauseScreen.onExitConfirmed -= OnExitConfirmed;
    }

    public void StopIntroLoop()
    {
        ((InitializationPhase)initialPhase).StopIntroLoop();
    }

    public void InitializeCameras()
    {
        int numOfPlayers = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().gameSession.GetNumPlayers();
        // manualType is set to false right here, so the mode always follows the player count: one
        // player gives adventure, any other count gives multiplayer.
        manualType = false;
        if (!manualType)
        {
            if (numOfPlayers == 1)
            {
                miniGameType = MinigamePlayersType.adventure;
            }
            else
            {
                miniGameType = MinigamePlayersType.multiplayer;
            }
        }

        // Adventure turns multiplayer cameras off and single-player cameras on; multiplayer does
        // the reverse.
        if (miniGameType == MinigamePlayersType.adventure)
        {
            if (multiplayerCams.Count > 0)
            {
                foreach (GameObject cam in multiplayerCams)
                {
                    cam.SetActive(false);
                }
            }

            if (singlePlayerCams.Count > 0)
            {
                foreach (GameObject cam in singlePlayerCams)
                {
                    cam.SetActive(true);
                }
            }
        }
        else
        {
            if (singlePlayerCams.Count > 0)
            {
                foreach (GameObject cam in singlePlayerCams)
                {
                    cam.SetActive(false);
                }
            }

            if (multiplayerCams.Count > 0)
            {
                foreach (GameObject cam in multiplayerCams)
                {
                    cam.SetActive(true);
                }
            }
        }
    }

    public void ScoreScreenCameraConfig()
    {
        // Turns off every multiplayer camera but only the first single-player camera, plus the
        // global volume if one is assigned.
        foreach (GameObject cam in multiplayerCams)
        {
            cam.SetActive(false);
        }

        if (singlePlayerCams.Count > 0)
            singlePlayerCams[0].SetActive(false);

        if (gameGlobalVolume)
            gameGlobalVolume.SetActive(false);
    }

    public void SetAddressablesLoading(bool bLoading)
    {
        initializingAddressables = bLoading;
    }

    public bool AdressablesLoaded()
    {      
        return !initializingAddressables;
    }

    /// <summary>
    /// Coroutine that spawns the ponies. Multiplayer spawns players 1 and 2 with inputs[0] and
    /// inputs[1]; adventure spawns player 0 with inputs[0]. A prefab with no valid handle is loaded
    /// first, then the coroutine waits until its asset is present. The callback runs once
    /// Characters is filled, and the loading flag is cleared only after it.
    /// </summary>
    public IEnumerator InitializePonies(List<LevelInput> inputs, Action action)
    {
        initializingAddressables = true;
        Characters = new List<MLPCharacter>();
        string name = "Player_";
        switch (miniGameType)
        {
            case MinigamePlayersType.multiplayer:
                for (int i = 0; i < 2; i++)
                {
                    MinigamePJ pj = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().gameSession.GetPjFromPlayer(i + 1);

                    var operationHandle = ponies[pj].ponyPrefab.OperationHandle;
                    if (!operationHandle.IsValid())
                        ponies[pj].ponyPrefab.LoadAssetAsync<GameObject>();

                    yield return new WaitUntil(() => ponies[pj].ponyPrefab.Asset != null);

                    // Player i goes under parentsOfPonies[i] if that entry exists, otherwise under
                    // the shared parent. With one entry, the second player falls back to
                    // parentOfPonies.
                    Transform _parentOfPonies = i < parentsOfPonies.Length ? parentsOfPonies[i] : parentOfPonies;

                    GameObject instantiatedPrefab = (GameObject)Instantiate(ponies[pj].ponyPrefab.Asset, _parentOfPonies);
                    // Spawned ponies stay inactive unless playerActive is set.
                    instantiatedPrefab.SetActive(playerActive);
                    instantiatedPrefab.transform.localPosition = Vector3.zero;
                    instantiatedPrefab.transform.localRotation = Quaternion.identity;

                    MLPCharacter mLPCharacter = instantiatedPrefab.GetComponent<MLPCharacter>();
                    mLPCharacter.input = inputs[i];
                    instantiatedPrefab.name = name + I2.Loc.LocalizationManager.GetTermTranslation(ponies[pj].ponyName);

                    Characters.Add(mLPCharacter);
                }

                action.Invoke();
                break;
            case MinigamePlayersType.adventure:
                MinigamePJ playerPj = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().gameSession.GetPjFromPlayer(0);

                var _operationHandle = ponies[playerPj].ponyPrefab.OperationHandle;
                if (!_operationHandle.IsValid())
                    ponies[playerPj].ponyPrefab.LoadAssetAsync<GameObject>();

                yield return new WaitUntil(() => ponies[playerPj].ponyPrefab.Asset != null);

                GameObject instantiatedPrefabPJ = (GameObject)Instantiate(ponies[playerPj].ponyPrefab.Asset, parentOfPonies);
                instantiatedPrefabPJ.transform.localPosition = Vector3.zero;
                instantiatedPrefabPJ.transform.localRotation = Quaternion.identity;

                MLPCharacter mLPCharacterPJ = instantiatedPrefabPJ.GetComponent<MLPCharacter>();
                mLPCharacterPJ.input = inputs[0];
                instantiatedPrefabPJ.SetActive(playerActive);
                instantiatedPrefabPJ.name = name + I2.Loc.LocalizationManager.GetTermTranslation(ponies[playerPj].ponyName);

                Characters.Add(mLPCharacterPJ);

                action.Invoke();
                break;
            // Any other mode spawns no ponies and leaves Characters empty, but the callback still
            // runs, so the phase flow continues.
            default:
                action.Invoke();
                break;
        }

        if (fadeOutAfterInitializePonies)
            FullFadeOut();
        initializingAddressables = false;      
    }

    private void Start()
    {
        currentPhase = initialPhase;
        currentPhase.EnterPhase();
    }

    public void FullFadeOut()
    {
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().sceneLoadFader.FullFadeOut();
        // The pause screen is enabled half a second after the fade starts.
        StartCoroutine(CoEnablePauseScreen());
    }

    private IEnumerator CoEnablePauseScreen()
    {
        yield return new WaitForSeconds(0.5f);
        playableScene.pauseScreen.enabled = true;
    }

    void Update()
    {
        // Ticking is skipped while the current phase reports loading.
        if (currentPhase.AdressablesLoaded())
        {
            currentPhase.UpdatePhase();
        }
    }

    public MinigamePlayersType GetMinigamePlayersType()
    {
        return miniGameType;
    }

    protected virtual void OnTimerFinished()
    {
        onTimerFinished();
    }

    public void MoveToNextPhase()
    {
        StartCoroutine(MoveToNextPhaseIE());
    }

    IEnumerator MoveToNextPhaseIE()
    {
        // A call made during loading is held until the flag clears, not dropped. Each call
        // advances one phase.
        yield return new WaitUntil(() => AdressablesLoaded());
        currentPhase.ExitPhase();
        currentPhase = currentPhase.Next;
        currentPhase.EnterPhase();
    }

    private void OnExitConfirmed()
    {
        ReleasePonies();

        BaseSystem baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();

        baseSystem.sceneLoadFader.LoadScene(baseSystem.gameSession.previousScene);
    }

    /// <summary>
    /// Does the same as a confirmed exit: releases the ponies and loads the previous scene.
    /// </summary>
    public void ReturnToMinigame()
    {
        OnExitConfirmed();
    }

    public Transform GetParentOfPonies()
    {
        return parentOfPonies;
    }

    public override MLPCharacter GetCharacter()
    {
        //for now only one character for minigame is used
        return Characters[0];
    }

    /// <summary>
    /// Uses the same player mapping as InitializePonies: player 0 in adventure, players 1 and 2 in
    /// multiplayer. Nothing is released when the singleton lookup tests false.
    /// </summary>
    public void ReleasePonies()
    {
        switch (miniGameType)
        {
            case MinigamePlayersType.adventure:
                if (Fenmetro.NonPersistentSingleton<BaseSystem>.Get())
                {
                    MinigamePJ playerPj = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().gameSession.GetPjFromPlayer(0);
                    ponies[playerPj].ponyPrefab.ReleaseAsset();
                }
                    
                break;
            case MinigamePlayersType.multiplayer:
                for (int i = 0; i < 2; i++)
                {
                    if (Fenmetro.NonPersistentSingleton<BaseSystem>.Get())
                    {
                        MinigamePJ pj = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().gameSession.GetPjFromPlayer(i + 1);
                        ponies[pj].ponyPrefab.ReleaseAsset();
                    }                   
                }

                break;
        }
    }
}
