/*
 * Scene-level hub that exposes the game's manager components through static accessors, each of
 * which finds the MainSystem instance and runs one-time setup on first use. A static flag guards
 * the setup, so whichever comes first, Awake or an accessor called during play, activates the
 * child module objects, initializes localization and subscribes to application quit. The quit
 * handler sets a static flag that other code reads through quitting.
 */
using I2.Loc;
using Fenmetro.Platform;
using UnityEngine;


namespace Fenmetro
{
    public class MainSystem : Singleton<MainSystem>
    {
        public AudioManager _audioManager;
        public EffectsManager _effectsManager;
        public TimeScaler _timeScaler;
        public PlatformManager _platformManager;
        public SaveGameAssetProvider _saveGameAssetProvider;
        public AsyncUtils _asyncUtils;
        public ValueModifiedTriggers _valueModifiedTriggers;

        public static AudioManager audioManager
        {
            get
            {
                // Unlike the other accessors, this one also lets the audio manager run its own
                // lazy initialization before returning it.
                AudioManager audioManager = GetMainSystem()._audioManager;
                audioManager.InitIfNeeded();
                return audioManager;
            }
        }

        public static EffectsManager effectsManager
        {
            get
            {
                return GetMainSystem()._effectsManager;
            }
        }

        public static TimeScaler timeScaler
        {
            get
            {
                return GetMainSystem()._timeScaler;
            }
        }

        public static PlatformManager platformManager
        {
            get
            {
                return GetMainSystem()._platformManager;
            }
        }

        public static SaveGameAssetProvider saveGameAssetProvider
        {
            get
            {
                return GetMainSystem()._saveGameAssetProvider;
            }
        }

        public static AsyncUtils asyncUtils
        {
            get
            {
                return GetMainSystem()._asyncUtils;
            }
        }

        public static ValueModifiedTriggers valueModifiedTriggers
        {
            get
            {
                return GetMainSystem()._valueModifiedTriggers;
            }
        }

        /// <summary>
        /// Static, so the guard is shared by all instances and a later MainSystem instance will not
        /// repeat the setup once it is set.
        /// </summary>
        protected static bool _initialized = false;
        protected static bool _quittin = false;

        public static bool quitting { get => _quittin; }

        protected override void Awake()
        {
            base.Awake();
            InitIfNeeded();
        }

        protected virtual void InitIfNeeded()
        {
            if (!_initialized)
            {
                _initialized = true;
                InitMainSystemModules();
                InitLocalization();
                InitLogger();

                Application.quitting += OnApplicationQuitting;
            }
        }

        void InitMainSystemModules()
        {
            // Children are activated only when the first child is inactive; if the first is
            // already active, inactive later children are left as they are.
            if (transform.childCount > 0 && 
                !transform.GetChild(0).gameObject.activeSelf)
            {
                for (int i = 0; i < transform.childCount; i++)
                    transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        void InitLocalization()
        {
            LocalizationManager.InitializeIfNeeded();
        }

        void InitLogger()
        {
        }

        void OnApplicationQuitting()
        {
            _quittin = true;
            HDebug.LogColorWithClassFuncionHeader("", Color.yellow);
        }

        protected static MainSystem GetMainSystem()
        {
            // Setup is skipped outside play mode and when no instance is found, in which case null
            // is returned to the caller.
            MainSystem mainSystem = NonPersistentSingleton<MainSystem>.Get();
            if (Application.isPlaying && mainSystem != null)
            {
                mainSystem.InitIfNeeded();
            }
            return mainSystem;
        }

    }
}
