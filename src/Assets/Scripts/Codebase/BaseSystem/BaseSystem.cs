/*
 * Holds references to the game's system modules under one singleton and initializes them once.
 * Awake runs the base singleton setup, then InitIfNeeded activates the child module objects,
 * initializes I2 localization, sets the static flag and applies frame rate settings. Because the
 * flag is static, any later instance skips this work.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Fenmetro.sceneManagement;

public class BaseSystem : Fenmetro.Singleton<BaseSystem>
{
    /// <summary>
    /// Static, so it is shared by all instances and stays true once the first initialization
    /// finishes.
    /// </summary>
    protected static bool _initialized = false;

    public SceneLoadFader sceneLoadFader;
    public AsyncUtils asyncUtils;
    public DataHandler saveDataHandler;
    public AudioClipChannels audioClipChannel;
    public PlayerInput[] inputs;
    public GameSession gameSession;
    public MLPInputs mlpInputs;
    public GlobalReferences globalReferences;
    public VisibleObjectsMonitor visibleObjectsMonitor;
    public EventManager eventManager;
    public Fenmetro.TimeScaler timeScaler;
    public FrameRateSet frameRateSet;
    public VibrationHandler vibrationHandler;
    public AddressablesManager addressablesManager;
    public I2LManager i2LManager;
    public PlatformNativeManager platformNativeManager;
    public AchievementManager achievementManager;

    protected override void Awake()
    {
        base.Awake();
        InitIfNeeded();
    }
    /// <summary>
    /// Frame rate is applied only on the first pass, after the flag is set.
    /// </summary>
    protected virtual void InitIfNeeded()
    {
        if (!_initialized)
        {
            InitMainSystemModules();
            I2.Loc.LocalizationManager.InitializeIfNeeded();
            _initialized = true;
            frameRateSet.SetFrameRate();
        }
    }

    void InitMainSystemModules()
    {
        // Only the first child's state is checked: if it is active, inactive siblings stay
        // inactive.
        if (transform.childCount > 0)
        {
            if (!transform.GetChild(0).gameObject.activeSelf)
            {
                for (var i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Waits one frame and does nothing else.
    /// </summary>
    System.Collections.IEnumerator InitLocalization()
    {
        yield return null;
    }
    
    public bool GetInitialized()
    {
        return _initialized;
    }
}
