/*
 * Sets up an exploration level around one player character. The character is either assigned in
 * the Inspector or loaded asynchronously from an addressable prefab, then bound to the scene's
 * first input, after which the root data object is enabled. OnData places the character at the
 * saved spawn pose, or records its current pose as the spawn, then starts a coroutine that
 * restores the camera brain and dynamic bones, fades in the scene and enables the pause screen.
 * Pause events pause or resume the background music, and confirming exit saves data before the
 * menu scene is loaded. FixedUpdate plays the loop clip a set number of times before switching to
 * a looping background clip.
 */
using Cinemachine;
using Fenmetro;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

public class LevelExploration : GameNode
{
    /// <summary>
    /// Only loaded when no character is assigned; the loaded Asset is instantiated as a child of
    /// this object.
    /// </summary>
    public AssetReference characterPrefab;
    public MLPCharacter character;
    public PlayableScene playableScene;
    /// <summary>
    /// Kept disabled until a character exists; enabling it is the last setup step on both the
    /// direct path and the loaded path.
    /// </summary>
    public RootDataObject dataObject;

    public AudioSource backgroundMusic;
    [Header("Music")]
    public int numLoopMusic = 1;
    public AudioClip backgroundMusicLoopClip;
    public AudioClip backgroundMusicClip;

    private PauseScreen pauseScreen;

    /// <summary>
    /// Counted up in FixedUpdate and never reset here, so the loop-clip sequence runs once per
    /// component lifetime.
    /// </summary>
    private int numLM; //Number of Loops to Repeat Loop Music

    /// <summary>
    /// Subscribes through playableScene.pauseScreen, so playableScene must be assigned before this
    /// component is enabled; OnDisable removes the same two handlers.
    /// </summary>
    void OnEnable()
    {
        playableScene.pauseScreen.onPauseToggled += OnPauseToggled;
        playableScene.pauseScreen.onExitConfirmed += OnExitConfirmed;
    }

    void OnDisable()
    {
        playableScene.pauseScreen.onPauseToggled -= OnPauseToggled;
        playableScene.pauseScreen.onExitConfirmed -= OnExitConfirmed;
    }


    void Awake()
    {
#pragma warning disable IDE1005
        // With a character already assigned, setup finishes synchronously; otherwise it waits for
        // the addressable load, and Handle_Completed finishes it.
        if (null == character)
#pragma warning restore IDE1005
        {
            AsyncOperationHandle sz = characterPrefab.LoadAssetAsync<GameObject>();
            sz.Completed += Handle_Completed;
        }
        else
        {
            var s = BaseSystem.Get();
            s.timeScaler.Resume();
            // The character always takes the first input of the playable scene.
            character.input = playableScene.inputs[0];
            ActivateRootDataObject();
        }
    }

    private void Handle_Completed(AsyncOperationHandle obj)
    {
        var s = BaseSystem.Get();

        // On failure only an error is logged: character stays null, so Start keeps waiting and the
        // data object is never enabled.
        if (obj.Status == AsyncOperationStatus.Succeeded)
        {
            InstantiateCharacter();
            ActivateRootDataObject();
        }
        else
        {
            Debug.LogError("AssetReference " + obj.ToString() + " failed to load.");
        }
    }

    void ActivateRootDataObject()
    {
        dataObject.enabled = true;
    }

    void InstantiateCharacter()
    {
        var s = BaseSystem.Get();

        s.timeScaler.Resume();
        GameObject instance = (GameObject)Instantiate(characterPrefab.Asset, transform);

        character = instance.GetComponent<MLPCharacter>();
        character.input = playableScene.inputs[0];
    }

    IEnumerator Start()
    {
        // Waits frame by frame until Awake or the async load supplies a character, because
        // everything below dereferences it.
        yield return new WaitUntil(() => character != null);
        var s = BaseSystem.Get();
        // The camera brain stays off until CoEnableThings turns it back on, after OnData has
        // placed the character.
        s.globalReferences.MainCamera.GetComponent<CinemachineBrain>().enabled = false;

        pauseScreen = FindObjectOfType<PauseScreen>();
        // The pause screen is optional; without one, the character's looping sounds are simply not
        // registered.
        if (pauseScreen != null)
        {
            //Global Loop Sounds that escape the Oneshot Rule here:
            pauseScreen.loopSounds.Add(character.characterVSFX.sfx.gallop.audioSource);
            pauseScreen.loopSounds.Add(character.characterVSFX.sfx.rollers.audioSource);
            pauseScreen.loopSounds.Add(character.characterVSFX.sfx.skidAudio);
            pauseScreen.loopSounds.Add(character.characterVSFX.sfx.earthMagic);
            pauseScreen.loopSounds.Add(character.characterVSFX.sfx.unicyclingMagic);
            pauseScreen.loopSounds.Add(character.characterVSFX.sfx.kick);
        }
    }

    /// <summary>
    /// The music is paused rather than stopped, so Play resumes from the same position; with no
    /// AudioSource the toggle is ignored.
    /// </summary>
    void OnPauseToggled(bool pause)
    {
        if (null != backgroundMusic)
        {
            if (pause)
            {
                backgroundMusic.Pause();
            }
            else
            {
                backgroundMusic.Play();
            }
        }
    }

    public void OnData()
    {
        Dictionary<string, System.Object> dict = dataObject.GetObject();
        Dictionary<string, System.Object> charSpawnObj = null;
        // A missing or null "spawn" entry means no saved position: the character's current pose
        // becomes the spawn and is written into the dictionary returned by GetObject.
        if (!dict.ContainsKey("spawn") || dict["spawn"] == null)
        {
            charSpawnObj = DefaultSpawnPoint();
            dict["spawn"] = charSpawnObj;
        }
        else
        {
            // A saved spawn has the form {"pos": vector object, "rot": quaternion object}, the
            // same shape DefaultSpawnPoint builds; a malformed entry throws on these casts.
            charSpawnObj = (Dictionary<string, System.Object>)dict["spawn"];

            Vector3 pos = Json.ObjectToVector((Dictionary<string, System.Object>)charSpawnObj["pos"]);
            Quaternion rot = Json.ObjectToQuaternion((Dictionary<string, System.Object>)charSpawnObj["rot"]);

            var dbones = character.gameObject.GetComponentsInChildren<DynamicBone>();

            // Dynamic bones are turned off before the teleport and turned on again at the end of
            // the frame in CoEnableThings, so the jump to the spawn is not simulated as motion.
            foreach (var b in dbones) b.enabled = false;

            float SpawnHeightOffset = 2.0f;
            // For example, a spawn at y = 10 casts from y = 12 downward for 4 units, down to y =
            // 8.
            Vector3 OriginFinal = pos + SpawnHeightOffset * Vector3.up;
            Vector3 DirectionFinal = -Vector3.up;
            LayerMask LayerChar = LayerMask.NameToLayer("Character");
            RaycastHit hit;
            Physics.Raycast(OriginFinal, DirectionFinal, out hit, 2.0f*SpawnHeightOffset, ~(int)LayerChar);

            character.transform.position = pos;
            character.transform.rotation = rot;
        }

        var s = BaseSystem.Get();
        // Rollerblades are applied on both paths, whether or not a spawn was saved.
        if (s.gameSession.wearRollers)
        {
            character.builtinProps.EnableRollerblades(true);
        }

        StartCoroutine(CoEnableThings());
    }

    IEnumerator CoEnableThings()
    {
        // Waiting to the end of the frame lets the new transform settle before the camera brain
        // and dynamic bones resume.
        yield return new WaitForEndOfFrame();

        var s = BaseSystem.Get();
        s.globalReferences.MainCamera.GetComponent<CinemachineBrain>().enabled = true;
        var dbones = character.gameObject.GetComponentsInChildren<DynamicBone>();
        foreach(var b in dbones) {
            b.enabled = true;
        }

        // After 0.75 s the loading fader fades out, and 0.5 s after that the pause screen is
        // enabled, so pausing is unavailable during the transition.
        yield return new WaitForSeconds(0.75f);

        s.sceneLoadFader.FullFadeOut();

        yield return new WaitForSeconds(0.5f);

        playableScene.pauseScreen.enabled = true;
    }


    public void OnMLPData()
    {
        // Both branches leave "pscene" equal to the active scene's name before the pause screen's
        // data object is saved.
        var sceneLoaded = SceneManager.GetActiveScene();

        Dictionary<string, System.Object> dataD = playableScene.pauseScreen.dataObject.data;

        if (!dataD.ContainsKey("pscene"))
        {
            dataD.Add("pscene", sceneLoaded.name);
        }
        else
        {
            dataD["pscene"] = sceneLoaded.name;
        }

        playableScene.pauseScreen.dataObject.Save();
    }


    /// <summary>
    /// Builds the {"pos","rot"} shape that OnData reads back, taken from the character's current
    /// transform.
    /// </summary>
    Dictionary<string, System.Object> DefaultSpawnPoint()
    {
        Dictionary<string, System.Object> spawn = new Dictionary<string, System.Object>();
        Dictionary<string, System.Object> charPos = Json.ToJSONObject(character.transform.position);
        Dictionary<string, System.Object> charRot = Json.ToJSONObject(character.transform.rotation);
        spawn.Add("pos", charPos);
        spawn.Add("rot", charRot);
        return spawn;
    }

    public override MLPCharacter GetCharacter()
    {
        return character;
    }

    void OnExitConfirmed()
    {
        var s = BaseSystem.Get();
        var gameS = s.gameSession;
        // previousScene is set to the menu and then used as the scene to load, but only once the
        // save callback runs.
        gameS.previousScene = "MenuScene";
        dataObject.Save(()=> {
            s.sceneLoadFader.LoadScene(gameS.previousScene);
        });
    }

    void Update()
    {
    
    }

    void FixedUpdate()
    {
        // Runs only when a loop clip is set and the AudioSource is enabled. For example, with
        // numLoopMusic = 2 the loop clip starts, and each time it stops it is replayed and numLM
        // rises. When numLM reaches 2, the same tick switches to backgroundMusicClip, so the loop
        // clip is heard twice in full. With 0, the switch happens at once.
        if (backgroundMusicLoopClip != null && backgroundMusic.enabled)
        {
            if (numLM < numLoopMusic) //Only Plays when Loop counter is lower than Desired Number of Loops
            {
                if (backgroundMusic.clip != backgroundMusicLoopClip) //Given Safeguard to Only run if the Music that is playing it's the Looping ONE
                {
                    backgroundMusic.clip = backgroundMusicLoopClip;
                    backgroundMusic.loop = false;
                    backgroundMusic.Play();
                }
                
                if (!backgroundMusic.isPlaying) //Checks if the Loop Music has done its loops
                {
                    backgroundMusic.Play();
                    numLM++;
                }
            }

            // The clip check makes this switch happen once, instead of restarting the background
            // music on every tick.
            if (numLM >= numLoopMusic && backgroundMusic.clip != backgroundMusicClip) //When Loop Conditional is done it Switches to Real Background Music to Play
            {
                backgroundMusic.clip = backgroundMusicClip;
                backgroundMusic.loop = true;
                backgroundMusic.Play();
            }
        }
    }
}
