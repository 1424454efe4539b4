/*
 * Builds by hand the object trees that Boot and BuildMenuScene return, and wires each component's
 * fields directly or, by field name, through Set. Each builder creates its root inactive, hangs
 * children under it with Add, fills their references, and only then activates the root. That way,
 * components on children created active wake up with their fields already set. Boot builds
 * BaseSystem before MainSystem, and Program calls it before it loads MenuScene, whose builder
 * Program registers under that scene's name. AddScreen and AddSelectables give each menu screen an
 * animator, a parent screen and a vertically linked list of entries.
 */
using System.Collections.Generic;
using System.Reflection;
using Fenmetro;
using Fenmetro.Platform;
using Fenmetro.sceneManagement;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    // Builds the objects that the game's scenes hold and fills the fields the scenes fill, as Unity would on loading them.
    public static class Scenes
    {
        /// <summary>
        /// Creates a child object named name under parent and returns a new T component on it. The
        /// active flag is set before parenting, so an object made with active false stays inactive
        /// even after its parent is activated. SetParent with false keeps the local position,
        /// rotation and scale as they are instead of preserving world placement.
        /// </summary>
        public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Writes an instance field, public or not, looked up by name on the target's runtime type.
        /// If the name matches no field, GetField returns null and the call throws, so renaming
        /// such a field breaks the build at startup.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Makes a named mixer group that points back at mixer; all of MainSystem's groups share
        /// one mixer this way.
        /// </summary>
        static AudioMixerGroup Group(AudioMixer mixer, string name)
        {
            return new AudioMixerGroup { name = name, audioMixer = mixer };
        }

        /// <summary>
        /// BaseSystem is built first and then MainSystem, each under its own root object; only the
        /// BaseSystem is returned.
        /// </summary>
        public static BaseSystem Boot()
        {
            BaseSystem baseSystem = BuildBaseSystem();
            BuildMainSystem();
            return baseSystem;
        }

        public static BaseSystem BuildBaseSystem()
        {
            // The root stays inactive while the tree is built, so no component below it wakes
            // before its references are filled.
            var root = new GameObject("BaseSystem");
            root.SetActive(false);
            BaseSystem bs = root.AddComponent<BaseSystem>();
            // This mixer belongs to the base system alone: FadeAudio drives its "MasterVolume"
            // parameter, and it is separate from the mixer that BuildMainSystem creates.
            var mixer = new AudioMixer { name = "MasterMixer" };

            // Every transition (full-screen fade, audio fade, save icon, logo) is parented under
            // the SceneLoadFader object, which itself is created inactive.
            bs.sceneLoadFader = Add<SceneLoadFader>(root, "SceneLoadFader", false);
            GameObject fader = bs.sceneLoadFader.gameObject;
            // The fade UI's CanvasGroup and FloatInterpolator are found with GetComponent rather
            // than added, and both start at 1.
            var fullScreen = Add<FullScreenTransition>(fader, "FullScreenTransition");
            fullScreen.fadeUI = Add<FadeUI>(fullScreen.gameObject, "Fade");
            fullScreen.fadeUI.GetComponent<CanvasGroup>().alpha = 1f;
            fullScreen.fadeUI.GetComponent<FloatInterpolator>().value = 1f;
            fullScreen.fadeUI.GetComponent<FloatInterpolator>()._useUnescaled = true;
            bs.sceneLoadFader.fullScreenTransition = fullScreen;
            var audioTransition = Add<AudioTransition>(fader, "AudioTransition");
            audioTransition.fadeAudio = Add<FadeAudio>(audioTransition.gameObject, "FadeAudio");
            audioTransition.fadeAudio.audioMixer = mixer;
            audioTransition.fadeAudio.volumeParameter = "MasterVolume";
            // FadeAudio's interpolator is added to its object here instead of being looked up.
            audioTransition.fadeAudio.floatInterpolator = audioTransition.fadeAudio.gameObject.AddComponent<FloatInterpolator>();
            audioTransition.fadeAudio.floatInterpolator._useUnescaled = true;
            bs.sceneLoadFader.audioTransition = audioTransition;
            var saveTransition = Add<SaveTransition>(fader, "SaveTransition");
            // SaveTransition's canvas and icon animator are filled by field name through Set, each
            // on its own child object.
            Set(saveTransition, "fullScreenTransitionCanvasSave", Add<Canvas>(saveTransition.gameObject, "SaveCanvas"));
            Set(saveTransition, "saveIconAnimator", Add<Animator>(saveTransition.gameObject, "SaveIcon"));
            bs.sceneLoadFader.saveTransition = saveTransition;
            bs.sceneLoadFader.logoTransitionAnimator = Add<Animator>(fader, "LogoTransition");
            bs.sceneLoadFader.logoTransitionAnimator.gameObject.AddComponent<Canvas>();

            // Each service below sits on its own inactive child object and is stored in a
            // BaseSystem field.
            bs.asyncUtils = Add<AsyncUtils>(root, "AsyncUtils", false);
            bs.saveDataHandler = Add<DataHandler_PlayerPrefs>(root, "SaveDataHandler", false);
            bs.audioClipChannel = Add<AudioClipChannels>(root, "AudioClipChannels", false);
            // Player index 0 reads the keyboard and gamepad 0; player index 1 reads only gamepad
            // 1. VibrationHandler indexes this array by player number.
            bs.inputs = new[] { BuildPlayerInput(root, "Player1Input", 0, true), BuildPlayerInput(root, "Player2Input", 1, false) };
            bs.gameSession = Add<GameSession>(root, "GameSession", false);
            // MinigameSession is added to the GameSession object itself, not to a child.
            bs.gameSession.minigameSession = bs.gameSession.gameObject.AddComponent<MinigameSession>();
            bs.mlpInputs = Add<MLPInputs>(root, "MLPInputs", false);
            bs.globalReferences = Add<GlobalReferences>(root, "GlobalReferences", false);
            // The camera is tagged MainCamera, given a Cinemachine brain and kept by
            // GlobalReferences as its MainCamera.
            var camera = Add<Camera>(root, "Main Camera", false);
            camera.tag = "MainCamera";
            camera.gameObject.AddComponent<Cinemachine.CinemachineBrain>();
            bs.globalReferences.MainCamera = camera;
            bs.visibleObjectsMonitor = Add<VisibleObjectsMonitor>(root, "VisibleObjectsMonitor", false);
            bs.eventManager = Add<EventManager>(root, "EventManager", false);
            bs.timeScaler = Add<TimeScaler>(root, "TimeScaler", false);
            bs.frameRateSet = Add<FrameRateSet>(root, "FrameRateSet", false);
            bs.vibrationHandler = Add<VibrationHandler>(root, "VibrationHandler", false);
            bs.addressablesManager = Add<AddressablesManager>(root, "AddressablesManager", false);
            bs.i2LManager = Add<I2LManager>(root, "I2LManager", false);
            // The language list is a ScriptableObject created at runtime that holds five language
            // codes.
            bs.i2LManager.supportedLanguages = ScriptableObject.CreateInstance<SupportedLanguages>();
            bs.i2LManager.supportedLanguages.supportedLanguages = new[]
            {
                new SupportedLanguageParams { code = "en" },
                new SupportedLanguageParams { code = "es" },
                new SupportedLanguageParams { code = "fr" },
                new SupportedLanguageParams { code = "de" },
                new SupportedLanguageParams { code = "it" }
            };
            bs.platformNativeManager = Add<PlatformNativeManager>(root, "PlatformNativeManager", false);
            // Only the steam slot of the per-platform table is filled here.
            bs.platformNativeManager.activeInPlatforms = new PlatformTypeFunctionsArranger();
            bs.platformNativeManager.activeInPlatforms[PlatformType.steam] = Add<PlatformNativeFunctionsSteam>(bs.platformNativeManager.gameObject, "Steam", false);
            bs.platformNativeManager.canvasControllerDisconnected = Add<Canvas>(bs.platformNativeManager.gameObject, "ControllerDisconnectedCanvas", false).gameObject;
            bs.achievementManager = Add<AchievementManager>(root, "AchievementManager", false);
            // The achievements data root has the key "achievements", no key values and an empty
            // event.
            bs.achievementManager.rootDataObject = Add<RootDataObject>(bs.achievementManager.gameObject, "AchievementsData");
            bs.achievementManager.rootDataObject.key = "achievements";
            bs.achievementManager.rootDataObject.keyValues = new DataKeyValue[0];
            bs.achievementManager.rootDataObject.onData = new UnityEvent();

            // Activating last wakes every child created active, with all references above already
            // assigned; children created with active false stay inactive.
            root.SetActive(true);
            return bs;
        }

        /// <summary>
        /// Builds one player's inactive PlayerInput. When keyboard is true, the keyboard source is
        /// added before the gamepad, so inputs holds [keyboard, gamepad 0] for the first player and
        /// [gamepad 1] for the second.
        /// </summary>
        static PlayerInput BuildPlayerInput(GameObject root, string name, int pad, bool keyboard)
        {
            PlayerInput playerInput = Add<PlayerInput>(root, name, false);
            if (keyboard)
            {
                playerInput.inputs.Add(playerInput.gameObject.AddComponent<ConfigurableKeyboardInput>());
            }
            GamePadInput gamePadInput = playerInput.gameObject.AddComponent<GamePadInput>();
            gamePadInput.index = pad;
            playerInput.inputs.Add(gamePadInput);
            return playerInput;
        }

        /// <summary>
        /// Uses the same inactive-root order as BuildBaseSystem; its mixer, TimeScaler and
        /// AsyncUtils are separate instances from the base system's.
        /// </summary>
        public static MainSystem BuildMainSystem()
        {
            var root = new GameObject("MainSystem");
            root.SetActive(false);
            MainSystem ms = root.AddComponent<MainSystem>();
            var mixer = new AudioMixer { name = "AudioMixer" };

            ms._audioManager = Add<AudioManager>(root, "AudioManager", false);
            // All groups belong to one mixer: master, music, two music tracks and sfx, with an
            // empty sfx subgroup array.
            ms._audioManager._masterMixerGroup = Group(mixer, "Master");
            ms._audioManager._musicMixerGroup = Group(mixer, "Music");
            ms._audioManager._musicsMixerGroup = new[] { Group(mixer, "Music1"), Group(mixer, "Music2") };
            ms._audioManager._sfxMixerGroup = Group(mixer, "Sfx");
            ms._audioManager._sfxMixerSubgroups = new AudioMixerGroup[0];
            ms._effectsManager = Add<EffectsManager>(root, "EffectsManager", false);
            // EffectsManager gets an empty _effectPacks array through Set.
            Set(ms._effectsManager, "_effectPacks", new EffectPack[0]);
            ms._timeScaler = Add<TimeScaler>(root, "TimeScaler", false);
            ms._platformManager = Add<PlatformManager>(root, "PlatformManager", false);
            ms._saveGameAssetProvider = Add<SaveGameAssetProvider>(root, "SaveGameAssetProvider", false);
            ms._asyncUtils = Add<AsyncUtils>(root, "AsyncUtils", false);
            ms._valueModifiedTriggers = Add<ValueModifiedTriggers>(root, "ValueModifiedTriggers", false);

            root.SetActive(true);
            return ms;
        }
    
        /// <summary>
        /// Adds a menu screen of type T with its own Animator and records parentScreen as its
        /// parent; in the menu scene, MainMenu's parent is the MenuScene and SettingsMenu's parent
        /// is MainMenu.
        /// </summary>
        public static T AddScreen<T>(GameObject parent, string name, MenuScreen parentScreen, bool active = true) where T : MenuScreen
        {
            T screen = Add<T>(parent, name, active);
            screen.animator = screen.gameObject.AddComponent<Animator>();
            screen.parent = parentScreen;
            return screen;
        }

        /// <summary>
        /// Binds one MLPAction to a callback through a FocusableAction that targets this
        /// Selectables. Each call adds another component, so binding the same action twice yields
        /// two bindings.
        /// </summary>
        static void AddAction(Selectables selectables, MLPAction action, UnityAction onAction)
        {
            FocusableAction focusableAction = selectables.gameObject.AddComponent<FocusableAction>();
            focusableAction.focusable = selectables;
            focusableAction.action = action;
            focusableAction.onAction = new UnityEvent();
            focusableAction.onAction.AddListener(onAction);
        }

        // A screen's Selectables with one entry per name (top to bottom), UP/DOWN walking them as the scene's FocusableActions do.
        public static Selectables AddSelectables(Component owner, UnityAction onBack, params (string name, UnityAction onExecuted)[] entries)
        {
            // The Selectables lives on its own child of owner and gets an AudioSource of its own.
            Selectables selectables = Add<Selectables>(owner.gameObject, "Selectables");
            selectables.gameObject.AddComponent<AudioSource>();
            // Both events are always created, but onBack is attached only when it is not null, so
            // MainMenu's back event has no listener.
            selectables.onBackClicked = new UnityEvent();
            selectables.onPauseClicked = new UnityEvent();
            if (onBack != null)
            {
                selectables.onBackClicked.AddListener(onBack);
            }
            var navigation = selectables.gameObject.AddComponent<SelectablesNavigation>();
            navigation.selectables = selectables;
            // UP steps to the previous entry through SelectUp and DOWN to the next through
            // SelectDown.
            AddAction(selectables, MLPAction.UP, navigation.SelectUp);
            AddAction(selectables, MLPAction.DOWN, navigation.SelectDown);
            // The entries are chained in both directions: for Play then Settings, Play.nextDown is
            // Settings and Settings.nextUp is Play, while Play.nextUp and Settings.nextDown stay
            // unset.
            Selectable previous = null;
            foreach (var entry in entries)
            {
                Selectable selectable = Add<Selectable>(selectables.gameObject, entry.name);
                selectable.onExecuted = new UnityEvent();
                selectable.onValueUp = new UnityEvent();
                selectable.onValueDown = new UnityEvent();
                selectable.onExecuted.AddListener(entry.onExecuted);
                if (previous != null)
                {
                    previous.nextDown = selectable;
                    selectable.nextUp = previous;
                }
                else
                {
                    // The first entry becomes current; with no entries, current stays unset.
                    selectables.current = selectable;
                }
                previous = selectable;
            }
            return selectables;
        }

        // The menu scene: its save data ("mlp"), the MenuScene root and its screens (main menu, settings).
        public static MenuScene BuildMenuScene()
        {
            // The root stays inactive until every screen and data object below it is linked.
            var root = new GameObject("MenuScene");
            root.SetActive(false);
            // The save data has one root key, "mlp", pointing at mlpData; mlpData's parent is the
            // root, it has no keys of its own, and MenuScene uses it as its dataObject.
            RootDataObject rootData = Add<RootDataObject>(root, "RootData");
            rootData.onData = new UnityEvent();
            DataObject mlpData = Add<DataObject>(root, "MlpData");
            mlpData.parent = rootData;
            mlpData.onData = new UnityEvent();
            mlpData.keyValues = new DataKeyValue[0];
            rootData.keyValues = new[] { new DataKeyValue { key = "mlp", dataObject = mlpData } };

            MenuScene menuScene = root.AddComponent<MenuScene>();
            menuScene.animator = root.AddComponent<Animator>();
            menuScene.onPreviousMinigame = new UnityEvent();
            menuScene.cameraAnimator = Add<Animator>(root, "MenuCamera");
            menuScene.background = Add<Animator>(root, "Background");
            menuScene.dataObject = mlpData;

            // The back button object, version text and xbox user are filled through Set by field
            // name.
            MainMenu mainMenu = AddScreen<MainMenu>(root, "MainMenu", menuScene);
            Set(mainMenu, "backButton", Add<Image>(mainMenu.gameObject, "BackButton").gameObject);
            Set(mainMenu, "versionNumber", Add<Text>(mainMenu.gameObject, "VersionNumber"));
            Set(mainMenu, "xboxUser", Add<MenuXboxUser>(mainMenu.gameObject, "XboxUser"));
            SettingsMenu settingsMenu = AddScreen<SettingsMenu>(root, "SettingsMenu", mainMenu);
            settingsMenu.menuScreensToDontShowBack = new List<MenuScreen>();
            // MainMenu has no back action: Play calls PlayClicked and Settings makes the settings
            // menu current. The settings menu offers UnlockAll and Exit, and its back action calls
            // Back.
            mainMenu.selectables = AddSelectables(mainMenu, null, ("Play", menuScene.PlayClicked), ("Settings", settingsMenu.SetAsCurrent));
            settingsMenu.selectables = AddSelectables(settingsMenu, settingsMenu.Back, ("UnlockAll", settingsMenu.UnlockAllDBG), ("Exit", settingsMenu.ExitGame));
            // MainMenu is the screen the MenuScene starts on.
            menuScene.current = mainMenu;

            root.SetActive(true);
            return menuScene;
        }
    }
}
