/*
 * Drives the game's menus through simulated keyboard and gamepad input and direct handler calls,
 * then checks the active screen, PlayerPrefs saves, scene loads and localized texts. StartMenu
 * boots the game and loads the menu scene. The Add helpers then attach extra screens to the live
 * MenuScene, each wired with the child objects and events its code reads. Screens change only when
 * their animation messages arrive, so tests deliver those messages with Animated or Open before
 * they expect a new screen to take input. Gamepads a test adds are kept in pads and removed in
 * Dispose before the base teardown runs.
 */
using System.Collections.Generic;
using Example;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Every Gamepad a test adds to the input system goes in this list, so Dispose can take it
        /// back out and later tests do not see leftover devices.
        /// </summary>
        readonly List<Gamepad> pads = new List<Gamepad>();

        public override void Dispose()
        {
            // The devices are removed before the base Dispose runs.
            pads.ForEach(InputSystem.RemoveDevice);
            base.Dispose();
        }

        /// <summary>
        /// Boots the game, registers a builder under the name passed to LoadScene on the next
        /// lines, loads the scene, waits one simulated second and returns the MenuScene it finds.
        /// Tests that seed PlayerPrefs do so before calling this, so the saves are already there
        /// while the menu loads.
        /// </summary>
        static MenuScene StartMenu()
        {
            Scenes.Boot();
            StandIn.Engine.sceneContents["MenuScene"] = () => Scenes.BuildMenuScene();
            SceneManager.LoadScene("MenuScene");
            // The wait gives the load time to finish, so FindObjectOfType searches the newly
            // loaded scene.
            Seconds(1f);
            return Object.FindObjectOfType<MenuScene>();
        }

        /// <summary>
        /// Presses the key, advances one frame, releases it and advances another. The press and the
        /// release land in separate frames, and both are processed before Tap returns.
        /// </summary>
        static void Tap(Key key)
        {
            Keyboard.current[key].Press();
            Frames(1);
            Keyboard.current[key].Release();
            Frames(1);
        }

        /// <summary>
        /// SendMessage calls the named method on every component of the screen's GameObject, and
        /// one frame follows. This stands in for animation events, and screens wait for it before
        /// they take input. The default name is the end-of-in-animation message.
        /// </summary>
        static void Animated(Component screen, string message = "OnAnimationIn")
        {
            screen.SendMessage(message);
            Frames(1);
        }

        /// <summary>
        /// Reads menu.current before SetAsCurrent, because that call replaces it. The out message
        /// goes to the old screen first, then the in message goes to the new one, which is the
        /// order the tests rely on when they switch screens.
        /// </summary>
        static MenuScreen Open(MenuScene menu, MenuScreen screen)
        {
            MenuScreen previous = menu.current;
            screen.SetAsCurrent();
            Animated(previous, "OnAnimationOut");
            Animated(screen);
            return screen;
        }

        /// <summary>
        /// Creates a DataObject on a child named key, with no children of its own and a fresh
        /// onData event. It then registers the new object in the parent's keyValues. That array has
        /// a fixed length, so it is copied into a list, extended by one entry and turned back into
        /// a new array.
        /// </summary>
        static DataObject AddData(DataObject parent, string key)
        {
            DataObject data = Scenes.Add<DataObject>(parent.gameObject, key);
            data.parent = parent;
            data.keyValues = new DataKeyValue[0];
            data.onData = new UnityEvent();
            parent.keyValues = new List<DataKeyValue>(parent.keyValues) { new DataKeyValue { key = key, dataObject = data } }.ToArray();
            return data;
        }

        /// <summary>
        /// Adds a component of type T on a new child GameObject with the given name, under parent's
        /// GameObject.
        /// </summary>
        static T Child<T>(Component parent, string name) where T : Component
        {
            return Scenes.Add<T>(parent.gameObject, name);
        }

        /// <summary>
        /// Goes through RectTransform, so the plain child is still a UI object under a canvas.
        /// </summary>
        static GameObject Child(Component parent, string name)
        {
            return Child<RectTransform>(parent, name).gameObject;
        }

        /// <summary>
        /// Builds a SetShotScreen under parent, with an activation panel, animation callbacks that
        /// own an Animator (tests read its "in" bool) and the mask, pattern and logo image groups.
        /// </summary>
        static SetShotScreen AddSetShotScreen(GameObject parent)
        {
            SetShotScreen shot = Scenes.Add<SetShotScreen>(parent, "SetShotScreen");
            shot.activationPanel = Child(shot, "Panel");
            shot.animationEventCallbacks = Child<AnimationEventCallbacks>(shot, "Animation");
            shot.animationEventCallbacks.animator = shot.animationEventCallbacks.gameObject.AddComponent<Animator>();
            // Each group's arranger gets one child per SpeakerTitle value, named after that value,
            // so a test can check which title's image is active.
            SetShotImagesGroup Group(string name)
            {
                SetShotImagesGroup group = Child<SetShotImagesGroup>(shot, name);
                group.setShotImagesGroupArranger = new SetShotImagesGroupArranger();
                foreach (SpeakerTitle title in System.Enum.GetValues(typeof(SpeakerTitle)))
                {
                    group.setShotImagesGroupArranger[title] = Child(group, title.ToString());
                }
                return group;
            }
            shot.maskGroup = Group("Mask");
            shot.patternGroup = Group("Pattern");
            shot.logoGroup = Group("Logo");
            return shot;
        }

        /// <summary>
        /// Creates a ConfirmationMenu screen under parentScreen. It gets new UnityEvents, so the
        /// only listeners on confirm and back are the two actions passed in.
        /// </summary>
        static ConfirmationMenu AddConfirmation(GameObject parent, string name, MenuScreen parentScreen, UnityAction confirmed, UnityAction back)
        {
            ConfirmationMenu confirmation = Scenes.AddScreen<ConfirmationMenu>(parent, name, parentScreen);
            confirmation.audioSource = confirmation.gameObject.AddComponent<AudioSource>();
            confirmation.onConfirmedClicked = new UnityEvent();
            confirmation.onConfirmedClicked.AddListener(confirmed);
            confirmation.onBackClicked = new UnityEvent();
            confirmation.onBackClicked.AddListener(back);
            return confirmation;
        }

        /// <summary>
        /// With a saved scene in data_0, the menu opens with the fader fully transparent and
        /// MainMenu animating in. After the in message, Play is selected. S moves down to Settings,
        /// W moves back, and Enter loads the saved scene for one non-multiplayer player who plays
        /// Sunny.
        /// </summary>
        [Fact]
        public void TheStartShowsTheMainMenuWhoseEntriesAreWalkedAndPlayLoadsTheSavedScene()
        {
            // Seeds the save that the menu reads at startup, with BeachCove as the scene Play
            // should load.
            PlayerPrefs.SetString("data_0", "{\"mlp\":{\"pscene\":\"BeachCove\"}}");
            MenuScene menu = StartMenu();
            BaseSystem baseSystem = BaseSystem.Get();

            Assert.Equal("MenuScene", SceneManager.GetActiveScene().name);
            Assert.Equal(0f, baseSystem.sceneLoadFader.fullScreenTransition.fadeUI.GetComponent<CanvasGroup>().alpha);
            var main = (MainMenu)menu.current;
            Assert.True(main.animator.GetBool("in"));
            // The selection is only checked after the in message arrives.
            Animated(main);
            Assert.Equal("Play", main.selectables.current.name);
            Assert.True(main.selectables.current.IsSelected());

            Tap(Key.S);
            Assert.Equal("Settings", main.selectables.current.name);
            // The entry above Settings is Play, which must have lost its selected state when S
            // moved the selection.
            Assert.False(main.selectables.current.nextUp.IsSelected());
            Tap(Key.W);
            Assert.Equal("Play", main.selectables.current.name);
            Tap(Key.Enter);
            // Two simulated seconds let the fade and the scene load finish before the active scene
            // is read.
            Seconds(2f);

            Assert.Equal("BeachCove", SceneManager.GetActiveScene().name);
            Assert.Equal(1, baseSystem.gameSession.GetNumPlayers());
            Assert.Equal(MinigamePJ.Sunny, baseSystem.gameSession.GetPjFromPlayer(1));
            Assert.False(baseSystem.mlpInputs.GetMultiplayerMode());
        }

        /// <summary>
        /// No save is seeded, so data_0 holds no saved scene and Play is expected to load Tutorial.
        /// </summary>
        [Fact]
        public void PlayWithoutASavedSceneStartsTheTutorial()
        {
            StartMenu().PlayClicked();
            Seconds(2f);

            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Adds a SlotsMenu with two slots, Slot0 and Slot1, on top of the menu's current screen.
        /// Both confirmations close through HideConfirmations, and Back is the back action. Every
        /// Selectable under the selectables gets a GameSlot with the child widgets the slot code
        /// writes to.
        /// </summary>
        static SlotsMenu AddSlotsMenu(MenuScene menu)
        {
            SlotsMenu slots = Scenes.AddScreen<SlotsMenu>(menu.gameObject, "SlotsMenu", menu.current);
            slots.changeConfirmationMenu = AddConfirmation(slots.gameObject, "Change", slots, slots.OnSlotChangedConfirmed, slots.HideConfirmations);
            slots.deleteConfirmationMenu = AddConfirmation(slots.gameObject, "Delete", slots, slots.OnSlotDeletedConfirmed, slots.HideConfirmations);
            // The one image entry carries BeachCove as its pscene.
            slots.slotsImageData = new List<SlotImageData> { ScriptableObject.CreateInstance<SlotImageData>() };
            slots.slotsImageData[0].pscene = "BeachCove";
            slots.deleteButton = Child(slots, "DeleteButton");
            slots.emptyTitle = "Audio/HITCH_GO";
            slots.selectables = Scenes.AddSelectables(slots, slots.Back, ("Slot0", slots.OnSlotChanged), ("Slot1", slots.OnSlotChanged));
            // The current selection is cleared, so one is chosen when the screen becomes current.
            // The slot test then expects Slot0 to be selected.
            slots.selectables.current = null;
            slots.gameSlots = new List<GameSlot>();
            // GetComponentsInChildren returns Slot0 before Slot1, so gameSlots[0] and gameSlots[1]
            // follow the order of the selectables.
            foreach (Selectable selectable in slots.selectables.GetComponentsInChildren<Selectable>())
            {
                GameSlot slot = selectable.gameObject.AddComponent<GameSlot>();
                slot.selectable = selectable;
                slot.contextImage = Child<Image>(slot, "Context");
                slot.title = Child<Text>(slot, "Title");
                slot.mbits = Child<Text>(slot, "Bits");
                slot.date = Child<Text>(slot, "Date");
                slot.current = Child<Text>(slot, "Current");
                slot.pS = Child<ParticleSystem>(slot, "Particles");
                slot.mbitsIcon = Child(slot, "BitsIcon");
                slot.savedGamePanel = Child(slot, "Saved");
                slot.emptyPanel = Child(slot, "Empty");
                slots.gameSlots.Add(slot);
            }
            return slots;
        }

        /// <summary>
        /// Slot 1 holds a save with 120 bits and a date string. Slot 0 is expected to be the
        /// current slot and empty, showing emptyTitle localized to English. Slot 1 shows its saved
        /// panel, bits, date and context image. Choosing Slot1 and confirming sets slot 1 and
        /// reloads the menu with that slot's data. Play then loads BeachCove exactly once.
        /// </summary>
        [Fact]
        public void SlotsShowTheirSavedDataAndChangingSlotReloadsWithIt()
        {
            PlayerPrefs.SetString("data_1", "{\"mlp\":{\"pscene\":\"BeachCove\"},\"scores\":{\"bits\":120,\"date\":\"1 / 2 / 2026\"}}");
            MenuScene menu = StartMenu();
            SlotsMenu slots = AddSlotsMenu(menu);
            slots.SetAsCurrent();
            GameSlot slot0 = slots.gameSlots[0];
            GameSlot slot1 = slots.gameSlots[1];

            Assert.True(slot0.selectable.IsSelected());
            Assert.True(slot0.current.gameObject.activeSelf);
            Assert.True(slot0.emptyPanel.activeSelf);
            Assert.Equal("HITCH_GO_en", slot0.title.text);
            Assert.True(slot1.savedGamePanel.activeSelf);
            Assert.Equal("120", slot1.mbits.text);
            Assert.Equal("1 / 2 / 2026", slot1.date.text);
            Assert.True(slot1.contextImage.gameObject.activeSelf);

            // menu.current is still the main menu here, so it gets the out message before the
            // slots get their in message.
            Animated(menu.current, "OnAnimationOut");
            Animated(slots);
            Tap(Key.S);
            Tap(Key.Enter);
            // Enter on Slot1 opens the change confirmation, which accepts input only after its own
            // in message.
            Assert.True(slots.changeConfirmationMenu.animator.GetBool("in"));
            Animated(slots.changeConfirmationMenu);
            Tap(Key.Enter);
            Seconds(2f);

            Assert.Equal(1, BaseSystem.Get().saveDataHandler.GetSlot());
            MenuScene reloaded = Object.FindObjectOfType<MenuScene>();
            // A different MenuScene instance shows that confirming the change reloaded the menu
            // scene.
            Assert.NotSame(menu, reloaded);
            Assert.Equal("BeachCove", reloaded.dataObject.data["pscene"]);

            // This subscribes after the reload, so only loads started by the following Play are
            // recorded. The single entry rules out a second load.
            var loads = new List<string>();
            SceneManager.sceneLoaded += (scene, mode) => loads.Add(scene.name);
            Animated(reloaded.current);
            Tap(Key.Enter);
            Seconds(2f);
            Assert.Equal(new[] { "BeachCove" }, loads);
        }

        /// <summary>
        /// Slot 1 is deleted while slot 0 is still current. The save becomes "{}", the slot
        /// switches to its empty panel, the confirmation closes, and the same MenuScene instance is
        /// still loaded, so the menu was not reloaded.
        /// </summary>
        [Fact]
        public void DeletingAnotherSlotEmptiesItWithoutReloading()
        {
            PlayerPrefs.SetString("data_1", "{\"mlp\":{\"pscene\":\"BeachCove\"}}");
            MenuScene menu = StartMenu();
            SlotsMenu slots = AddSlotsMenu(menu);
            slots.SetAsCurrent();
            // The selection is set directly and OnSlotSelected is called, so the delete acts on
            // slot 1 without any key taps.
            slots.selectables.SetSelection(slots.gameSlots[1].selectable);
            slots.OnSlotSelected();
            slots.OnDeleteClicked();
            Animated(slots.deleteConfirmationMenu);
            Tap(Key.Enter);

            Assert.Equal("{}", PlayerPrefs.GetString("data_1"));
            Assert.True(slots.gameSlots[1].emptyPanel.activeSelf);
            Assert.False(slots.deleteConfirmationMenu.animator.GetBool("in"));
            Assert.Same(menu, Object.FindObjectOfType<MenuScene>());
        }

        /// <summary>
        /// Five language names are children of langNames, and only the one for the selected
        /// language is active. OnValueDown from en (index 0) wraps to it (index 4). Two OnValueUp
        /// calls go through en to es. OnSelected writes lang es into data_0 and starts the set
        /// shot. The language and the label only change when OnScreenShotIn arrives, and then the
        /// set shot starts going out.
        /// </summary>
        [Fact]
        public void SelectingALanguageSavesItLoadsItAndChangesTheTexts()
        {
            MenuScene menu = StartMenu();
            AudioMenu audio = Scenes.AddScreen<AudioMenu>(menu.gameObject, "AudioMenu", menu.current);
            audio.dataObject = AddData(menu.dataObject, "settings");
            // The label is an I2 Localize on a Text. Its expected texts are the term's name
            // followed by the language code.
            Localize label = Child<Text>(menu, "Label").gameObject.AddComponent<Localize>();
            label.SetTerm("Audio/HITCH_GO");
            // The selector is activated further down, only after audioMenu, setShotScreen and
            // langNames are assigned.
            LanguageSelector selector = Scenes.Add<LanguageSelector>(audio.gameObject, "Language", false);
            selector.audioMenu = audio;
            selector.setShotScreen = AddSetShotScreen(menu.gameObject);
            selector.langNames = Child<RectTransform>(selector, "Names");
            foreach (string code in new[] { "en", "es", "fr", "de", "it" })
            {
                Child(selector.langNames, code);
            }
            selector.gameObject.SetActive(true);
            Assert.True(selector.langNames.Find("en").gameObject.activeSelf);

            // Stepping down from the first entry wraps to the last one.
            selector.OnValueDown();
            Assert.True(selector.langNames.Find("it").gameObject.activeSelf);
            selector.OnValueUp();
            selector.OnValueUp();
            Assert.True(selector.langNames.Find("es").gameObject.activeSelf);
            Assert.False(selector.langNames.Find("en").gameObject.activeSelf);
            selector.OnSelected();
            Assert.Contains("\"lang\":\"es\"", PlayerPrefs.GetString("data_0"));
            Assert.True(selector.setShotScreen.animationEventCallbacks.animator.GetBool("in"));
            // Right after selection the label still reads English, because the change waits for
            // the set shot's in event.
            Assert.Equal("HITCH_GO_en", label.GetComponent<Text>().text);

            Animated(selector.setShotScreen, "OnScreenShotIn");

            Assert.Equal("es", LocalizationManager.CurrentLanguageCode);
            Assert.Equal("HITCH_GO_es", label.GetComponent<Text>().text);
            Assert.False(selector.setShotScreen.animationEventCallbacks.animator.GetBool("in"));
        }

        /// <summary>
        /// S and then Enter on the main menu opens SettingsMenu, after the main menu's out message
        /// and the settings in message. Enter on the first settings entry writes unlockableItems
        /// into data_0. S and Enter on the next entry asks the engine to quit.
        /// </summary>
        [Fact]
        public void SettingsUnlockAllAndExitQuitTheGame()
        {
            MenuScene menu = StartMenu();
            var main = (MainMenu)menu.current;
            Animated(main);
            Tap(Key.S);
            Tap(Key.Enter);
            var settings = (SettingsMenu)menu.current;
            // The main menu's out message is delivered before the settings screen is expected to
            // animate in.
            Animated(main, "OnAnimationOut");
            Assert.True(settings.animator.GetBool("in"));
            Animated(settings);

            Tap(Key.Enter);
            Assert.Contains("unlockableItems", PlayerPrefs.GetString("data_0"));
            Tap(Key.S);
            Tap(Key.Enter);
            Assert.True(StandIn.Engine.quitRequested);
        }

        /// <summary>
        /// Opens Controls and then Remap Controls. Space on the remap screen saves a gamepad
        /// configuration into data_0, keeps the existing scores and beachcove sections exactly as
        /// they were, and returns to Controls. Space again returns to the main menu.
        /// </summary>
        [Fact]
        public void BackFromRemapControlsSavesTheGamepadMapAndControlsGoesBack()
        {
            // Adds one gamepad so a gamepad is present while the remap test runs.
            pads.Add(InputSystem.AddDevice<Gamepad>());
            PlayerPrefs.SetString("data_0", "{\"scores\":{\"bits\":7},\"beachcove\":{\"spawn\":{}}}");
            MenuScene menu = StartMenu();
            var main = (MainMenu)menu.current;
            // The gamepad data object is created inactive. It is activated only once its key,
            // keyValues and onData are in place.
            RootDataObject gamepadData = Scenes.Add<RootDataObject>(menu.gameObject, "GamepadData", false);
            gamepadData.key = "gamepad";
            gamepadData.keyValues = new DataKeyValue[0];
            gamepadData.onData = new UnityEvent();
            gamepadData.gameObject.SetActive(true);
            Scenes.Add<ConfigurableGamepadInput>(menu.gameObject, "ConfigurableGamepadInput").rootDataObject = gamepadData;
            ControlsMenu controls = Scenes.AddScreen<ControlsMenu>(menu.gameObject, "ControlsMenu", main);
            RemapControlsMenu remap = Scenes.AddScreen<RemapControlsMenu>(menu.gameObject, "RemapControlsMenu", controls);
            // The only entry, Jump, has an empty action, so the screen's Back is what moves the
            // test back to Controls.
            remap.selectables = Scenes.AddSelectables(remap, remap.Back, ("Jump", () => { }));

            Open(menu, controls);
            Open(menu, remap);
            Assert.True(remap.selectables.current.IsSelected());
            Tap(Key.Space);
            Assert.Contains("\"PrimaryConfiguration\":{\"up\":\"J_UP\"", PlayerPrefs.GetString("data_0"));
            // The rewritten save must still contain the untouched sections in the same order and
            // form as the seeded JSON.
            Assert.Contains("\"scores\":{\"bits\":7},\"beachcove\":{\"spawn\":{}}", PlayerPrefs.GetString("data_0"));
            Assert.Same(controls, menu.current);

            Animated(remap, "OnAnimationOut");
            Animated(controls);
            Tap(Key.Space);
            Assert.Same(main, menu.current);
        }

        /// <summary>
        /// Builds a tutorial config with a single step. Its title, description and audio all use
        /// one term, and the step has a video path, a control animation and a 5-second
        /// timeAnimation.
        /// </summary>
        static TutorialScreenConfig Tutorial(string title, string video, TutorialControlEnum control)
        {
            var config = ScriptableObject.CreateInstance<TutorialScreenConfig>();
            config.tuturialSteps.Add(new TutorialStep { titleTerm = title, descriptionTerm = title, audioTerm = title, videoURL = video, controlsAnimation = control, timeAnimation = 5f });
            return config;
        }

        /// <summary>
        /// Private fields are set through Scenes.Set. The screen is created inactive and activated
        /// after the wiring. Each tutorial sets the localized title and description, a video URL
        /// under streamingAssetsPath and the Control integer on the controller Animator.
        /// NextTutorial moves to the second config, and PreviousTutorial returns to the first.
        /// </summary>
        [Fact]
        public void TutorialsNextAndPreviousSetTheLocalizedTextsVideoAndControls()
        {
            MenuScene menu = StartMenu();
            TutorialsMenu tutorials = Scenes.AddScreen<TutorialsMenu>(menu.gameObject, "TutorialsMenu", menu.current, false);
            Scenes.Set(tutorials, "canvasGroupVideoReady", Child<CanvasGroup>(tutorials, "VideoReady"));
            Scenes.Set(tutorials, "tutorialConfigs", new List<TutorialScreenConfig> { Tutorial("Audio/HITCH_GO", "Tutorials/Herding.mp4", TutorialControlEnum.joystick), Tutorial("Audio/IZZY_GO", "Tutorials/Dash.mp4", TutorialControlEnum.jump) });
            tutorials.title = Child<Text>(tutorials, "Title").gameObject.AddComponent<Localize>();
            tutorials.description = Child<TextMeshProUGUI>(tutorials, "Description").gameObject.AddComponent<Localize>();
            tutorials.localizedAudio = Child<AudioSource>(tutorials, "Voice").gameObject.AddComponent<Localize>();
            Scenes.Set(tutorials, "spriteAssets", new PlatformTypeSpriteAssetArranger());
            Scenes.Set(tutorials, "audioSource", tutorials.localizedAudio.GetComponent<AudioSource>());
            var video = Child<UnityEngine.Video.VideoPlayer>(tutorials, "Video");
            Scenes.Set(tutorials, "videoPlayer", video);
            var platforms = Child<GameObjectPlatformHandler>(tutorials, "Controllers");
            // The handler has one platform entry, so GetCurrent is expected to return this
            // Keyboard child, and its Animator receives the Control value.
            platforms.platformObjects[PlatformType.steam] = Child<Animator>(platforms, "Keyboard").gameObject;
            Scenes.Set(tutorials, "gameObjectPlatformHandler", platforms);
            Scenes.Set(tutorials, "sunnyList", new List<GameObject> { Child(tutorials, "Sunny") });
            tutorials.gameObject.SetActive(true);
            Animator controller = platforms.GetCurrent().GetComponent<Animator>();

            tutorials.ShowTutorial(0);
            Frames(1);
            Assert.Equal("HITCH_GO_en", tutorials.title.GetComponent<Text>().text);
            Assert.Equal("HITCH_GO_en", tutorials.description.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Application.streamingAssetsPath + "/Tutorials/Herding.mp4", video.url);
            Assert.Equal((int)TutorialControlEnum.joystick, controller.GetInteger("Control"));

            tutorials.NextTutorial();
            // The next tutorial is only checked after 1.5 simulated seconds, while the first one
            // shown needs a single frame.
            Seconds(1.5f);
            Assert.Equal("IZZY_GO_en", tutorials.title.GetComponent<Text>().text);
            Assert.Equal("IZZY_GO_en", tutorials.description.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Application.streamingAssetsPath + "/Tutorials/Dash.mp4", video.url);
            Assert.Equal((int)TutorialControlEnum.jump, controller.GetInteger("Control"));
            // The audio Localize holds the raw term, not a translated text.
            Assert.Equal("Audio/IZZY_GO", tutorials.localizedAudio.Term);

            tutorials.PreviousTutorial();
            Frames(1);
            Assert.Equal("HITCH_GO_en", tutorials.title.GetComponent<Text>().text);
            Assert.Equal((int)TutorialControlEnum.joystick, controller.GetInteger("Control"));
        }

        /// <summary>
        /// Builds a pause canvas with a PauseMenu offering Resume and Exit. Exit opens a
        /// confirmation whose back action returns to the pause menu. Escape pauses, setting
        /// timeScale to 0. Enter on Resume unpauses, and the toggles record true and then false.
        /// Choosing Exit raises nothing until the confirmation is accepted. After that,
        /// onExitConfirmed fires once and the confirmation closes.
        /// </summary>
        [Fact]
        public void PauseShowsThePauseMenuStopsTimeAndExitNeedsConfirmation()
        {
            Scenes.Boot();
            var root = new GameObject("PauseCanvas");
            // The root stays inactive while its components are added, and it is activated only
            // after every reference is set.
            root.SetActive(false);
            PauseScreen pause = root.AddComponent<PauseScreen>();
            pause.animator = root.AddComponent<Animator>();
            pause.background = Child<Animator>(pause, "Background");
            PauseMenu pauseMenu = Scenes.AddScreen<PauseMenu>(root, "PauseMenu", pause);
            pauseMenu.onExitConfirmed = new UnityEvent();
            pauseMenu.menuScreensToDontShowBack = new List<MenuScreen>();
            ConfirmationMenu confirmation = AddConfirmation(root, "ExitConfirmation", pauseMenu, pause.OnExitConfirmed, pauseMenu.SetAsCurrent);
            // OnPauseClicked is both the back action and the Resume action, so backing out also
            // resumes.
            pauseMenu.selectables = Scenes.AddSelectables(pauseMenu, pauseMenu.OnPauseClicked, ("Resume", pauseMenu.OnPauseClicked), ("Exit", confirmation.SetAsCurrent));
            pause.pauseMenu = pauseMenu;
            root.SetActive(true);
            var toggles = new List<bool>();
            int exits = 0;
            pause.onPauseToggled += toggles.Add;
            pause.onExitConfirmed += () => exits++;
            // One simulated second passes before the first key press.
            Seconds(1f);

            Tap(Key.Escape);
            Assert.True(pause.IsPause());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(pauseMenu.animator.GetBool("in"));
            Animated(pauseMenu);
            Tap(Key.Enter);
            Assert.False(pause.IsPause());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(pauseMenu.animator.GetBool("in"));
            Assert.Equal(new[] { true, false }, toggles);

            Tap(Key.Escape);
            Animated(pauseMenu);
            Tap(Key.S);
            Tap(Key.Enter);
            Assert.Equal(0, exits);
            Animated(pauseMenu, "OnAnimationOut");
            Assert.True(confirmation.animator.GetBool("in"));
            Animated(confirmation);
            Tap(Key.Enter);
            Assert.Equal(1, exits);
            Assert.False(confirmation.animator.GetBool("in"));
        }

        /// <summary>
        /// GoIn raises the animator's in flag, shows the activation panel and activates only the
        /// IZZY logo image. Its callback is held until OnScreenShotIn arrives. Two GoOut calls
        /// before one OnScreenShotOut run both callbacks, in the order they were registered, and
        /// then hide the panel.
        /// </summary>
        [Fact]
        public void SetShotScreenRunsEachCallbackOnceWhenItsAnimationEventArrives()
        {
            Scenes.Boot();
            SetShotScreen shot = AddSetShotScreen(new GameObject("Canvas"));
            var log = new List<string>();

            shot.GoIn(() => log.Add("in"), SpeakerTitle.IZZY);
            Assert.True(shot.animationEventCallbacks.animator.GetBool("in"));
            Assert.True(shot.activationPanel.activeSelf);
            Assert.True(shot.logoGroup.setShotImagesGroupArranger[SpeakerTitle.IZZY].activeSelf);
            Assert.False(shot.logoGroup.setShotImagesGroupArranger[SpeakerTitle.NONE].activeSelf);
            Assert.Empty(log);
            Animated(shot, "OnScreenShotIn");
            Assert.Equal(new[] { "in" }, log);

            shot.GoOut(() => log.Add("out1"));
            shot.GoOut(() => log.Add("out2"));
            Assert.False(shot.animationEventCallbacks.animator.GetBool("in"));
            Animated(shot, "OnScreenShotOut");
            Assert.Equal(new[] { "in", "out1", "out2" }, log);
            Assert.False(shot.activationPanel.activeSelf);
        }

        /// <summary>
        /// Adds a MinigamesMenu whose list pivot holds two elements, each with a score of 100. One
        /// OneTwoPlayersMenu instance is shared by the menu and its list. Its One and Two entries
        /// set the player count and go to GoToPlayersReady. It has no back action. A
        /// PlayerSelection screen sits under the minigames menu.
        /// </summary>
        static MinigamesMenu AddMinigamesMenu(MenuScene menu)
        {
            MinigamesMenu games = Scenes.AddScreen<MinigamesMenu>(menu.gameObject, "MinigamesMenu", menu.current);
            games.minigamesList = Child<MinigamesList>(games, "List");
            games.minigamesList.pivote = Child<ListPivote>(games.minigamesList, "Pivote");
            games.minigamesList.pivote.rectTransform = games.minigamesList.pivote.gameObject.AddComponent<RectTransform>();
            games.minigamesList.pivote.K = 10f;
            games.minigamesList.pivote.elements = new List<MinigameListElement>();
            foreach (string scene in new[] { "HerdingBunnies", "DashThroughTheSky" })
            {
                MinigameListElement element = Child<MinigameListElement>(games.minigamesList.pivote, scene);
                element.sceneName = scene;
                element.dataObject = element.gameObject.AddComponent<DataObject>();
                element.dataObject.data = new Dictionary<string, object> { { "score", 100L } };
                element.image = Child<Image>(element, "Image");
                element.title = Child<Text>(element, "Title");
                games.minigamesList.pivote.elements.Add(element);
            }
            // The same instance goes into both fields, so the list and the menu open and close the
            // same screen.
            games.oneTwoPlayers = games.minigamesList.oneTwoPlayers = Child<OneTwoPlayersMenu>(games, "OneTwoPlayers");
            games.oneTwoPlayers.gameObject.AddComponent<Animator>();
            games.oneTwoPlayers.selectables = Scenes.AddSelectables(games.oneTwoPlayers, null,
                ("One", () => { games.SetNPlayers(1); games.GoToPlayersReady(); }),
                ("Two", () => { games.SetNPlayers(2); games.GoToPlayersReady(); }));
            games.playerSelection = Scenes.AddScreen<PlayerSelection>(menu.gameObject, "PlayerSelection", games);
            return games;
        }

        /// <summary>
        /// D moves the list to index 1, and after a second the pivot is expected at x = -600. Enter
        /// opens the players menu. Enter on One closes it, sets one player and shows
        /// PlayerSelection. Selecting Izzy and confirming loads DashThroughTheSky with Izzy as
        /// player 1.
        /// </summary>
        [Fact]
        public void PickingAMinigameAndItsPlayersLoadsItsScene()
        {
            MenuScene menu = StartMenu();
            MinigamesMenu games = AddMinigamesMenu(menu);
            BaseSystem baseSystem = BaseSystem.Get();
            Open(menu, games);

            Tap(Key.D);
            Seconds(1f);
            Assert.Equal(1, games.minigamesList.index);
            Assert.Equal(-600f, games.minigamesList.pivote.rectTransform.localPosition.x, 0);
            Tap(Key.Enter);
            Assert.True(games.oneTwoPlayers.GetComponent<Animator>().GetBool("in"));
            Animated(games.oneTwoPlayers);
            Tap(Key.Enter);

            Assert.False(games.oneTwoPlayers.GetComponent<Animator>().GetBool("in"));
            Assert.Same(games.playerSelection, menu.current);
            Assert.Equal(1, baseSystem.gameSession.GetNumPlayers());
            // SendMessage reaches the handler by name on the menu's GameObject. OnPlayerSelected
            // then starts the load.
            games.SendMessage("IzzySelected1");
            games.OnPlayerSelected();
            Seconds(2f);

            Assert.Equal("DashThroughTheSky", SceneManager.GetActiveScene().name);
            Assert.Equal(MinigamePJ.Izzy, baseSystem.gameSession.GetPjFromPlayer(1));
        }

        /// <summary>
        /// With only one gamepad added, asking for two players leaves multiplayer mode off, sets
        /// the count to one, and keeps the current screen instead of moving to the ready screen.
        /// </summary>
        [Fact]
        public void TwoPlayersWithoutASecondDeviceFallBackToOnePlayer()
        {
            pads.Add(InputSystem.AddDevice<Gamepad>());
            MenuScene menu = StartMenu();
            MinigamesMenu games = AddMinigamesMenu(menu);
            MenuScreen current = menu.current;

            games.SetNPlayers(2);
            games.GoToPlayersReady();

            Assert.False(BaseSystem.Get().mlpInputs.GetMultiplayerMode());
            Assert.Equal(1, BaseSystem.Get().gameSession.GetNumPlayers());
            Assert.Same(current, menu.current);
        }

        /// <summary>
        /// With two gamepads, multiplayer on and two players set, the ready screen shows the
        /// two-player widgets. Enter readies player 1 and shows readyText localized, while the
        /// screen stays. The south button on the second gamepad readies player 2, shows
        /// continueText localized and moves on to PlayerSelection.
        /// </summary>
        [Fact]
        public void BothPlayersReadyGoOnToThePlayerSelection()
        {
            pads.Add(InputSystem.AddDevice<Gamepad>());
            pads.Add(InputSystem.AddDevice<Gamepad>());
            MenuScene menu = StartMenu();
            MinigamesMenu games = AddMinigamesMenu(menu);
            PlayersReady ready = Scenes.AddScreen<PlayersReady>(menu.gameObject, "PlayersReady", games);
            ready.playerSelection = games.playerSelection;
            ready.multiplayerText = Child(ready, "Multiplayer");
            ready.player1Rdy = Child<Animator>(ready, "P1");
            ready.player21Rdy = Child<Animator>(ready, "P21");
            ready.player22Rdy = Child<Animator>(ready, "P22");
            ready.localizeAcceptButton1 = Child<Text>(ready, "Accept1").gameObject.AddComponent<Localize>();
            ready.localizeAcceptButton21 = Child<Text>(ready, "Accept21").gameObject.AddComponent<Localize>();
            ready.localizeAcceptButton22 = Child<Text>(ready, "Accept22").gameObject.AddComponent<Localize>();
            ready.readyText = "Audio/HITCH_ONE";
            ready.continueText = "Audio/HITCH_GO";
            BaseSystem.Get().mlpInputs.SetMultiplayerMode(true);
            BaseSystem.Get().gameSession.SetMinigameNumPlayers(2);

            Open(menu, ready);
            Assert.True(ready.player22Rdy.gameObject.activeSelf);
            Assert.False(ready.player1Rdy.gameObject.activeSelf);
            Tap(Key.Enter);
            Assert.True(ready.player21Rdy.GetBool("Selected"));
            Assert.Equal("HITCH_ONE_en", ready.localizeAcceptButton21.GetComponent<Text>().text);
            Assert.Same(ready, menu.current);

            // Press and release are one frame apart, and the assertions follow right after the
            // release.
            pads[1].buttonSouth.Press();
            Frames(1);
            pads[1].buttonSouth.Release();

            Assert.True(ready.player22Rdy.GetBool("Selected"));
            Assert.Equal("HITCH_GO_en", ready.localizeAcceptButton22.GetComponent<Text>().text);
            Assert.Same(games.playerSelection, menu.current);
        }
    }
}
