/*
 * Builds a whole fashion-show minigame scene in code, drives it with a virtual gamepad and checks
 * scoring, the tutorial and the screen flow. Build creates every component under inactive roots
 * and wires them together, then activates the scene last so components wake up only once all
 * references are set. Helpers such as Until, Arriving and Tap step frames until a condition holds
 * or press pad controls. The constructor adds a gamepad and listens to the log, and Dispose undoes
 * both. Logged exceptions are collected so that most tests can assert none occurred.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Example;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FashionTests : GameTest
    {
        /// <summary>
        /// Bundle of references that Build returns, so tests can read and poke the scene's parts
        /// without searching the hierarchy.
        /// </summary>
        class Show
        {
            public Minigame minigame;
            public FashionShowMinigame game;
            public MagicMirror mirror;
            public GameNode countdown;
            public GameNode tutorial;
            public GameNode intro;
            public GameNode firstItem;
            public PlayerCombo combo;
            public FashionShowCombo fashionCombo;
            public SignalLauncher launcher;
            public Puncher puncher;
            public FashionShowConfiguration configuration;
            public FashionGUI gui;
            public ScoreScreen scoreScreen;
            public DataObject scores;
            public GameObject[] backgrounds;
            public GameObject[] cameras;
        }

        /// <summary>
        /// Texts of log messages of type Exception, filled by OnLog while the test runs.
        /// </summary>
        readonly List<string> exceptions = new List<string>();
        /// <summary>
        /// Virtual gamepad owned by this test instance and removed again in Dispose.
        /// </summary>
        readonly Gamepad pad;

        public FashionTests()
        {
            // Added before any Build call, because Build points the player's pad input at the last
            // entry of Gamepad.all.
            pad = InputSystem.AddDevice<Gamepad>();
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            // Unsubscribing and removing the device keeps later tests from seeing this pad or
            // filling this instance's exception list.
            Application.logMessageReceived -= OnLog;
            InputSystem.RemoveDevice(pad);
            base.Dispose();
        }

        /// <summary>
        /// Keeps only the message text of exceptions; the stack and every other log type are
        /// dropped.
        /// </summary>
        void OnLog(string text, string stack, LogType type)
        {
            if (LogType.Exception == type)
            {
                exceptions.Add(text);
            }
        }

        /// <summary>
        /// The active state is set before parenting, and worldPositionStays is false, so the child
        /// keeps a local identity transform under its parent.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Scenes.Add<T>(parent, name);
        }

        /// <summary>
        /// Assigns a field by reflection, including private ones. GetField with these flags does
        /// not return private fields declared on a base class, so the loop walks up BaseType until
        /// some type declares the field. A name that no type in the chain declares makes the walk
        /// pass System.Object and end in a NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type type = target.GetType();
            while (null == type.GetField(field, flags))
            {
                type = type.BaseType;
            }
            type.GetField(field, flags).SetValue(target, value);
        }

        /// <summary>
        /// The clip is mono at 1000 samples per second with seconds * 1000 samples, so its length
        /// in seconds equals the argument; 8.75 gives 8750 samples. playOnAwake is off so nothing
        /// sounds until the game plays it.
        /// </summary>
        static AudioSource Source(GameObject parent, string name, float seconds)
        {
            AudioSource source = Add<AudioSource>(parent, name);
            source.playOnAwake = false;
            source.clip = AudioClip.Create(name, (int)(seconds * 1000f), 1, 1000, false);
            return source;
        }

        /// <summary>
        /// Places a marker on the x axis with y and z at zero; Build uses these for the launcher
        /// track and the combo area separators.
        /// </summary>
        static Transform Point(GameObject parent, string name, float x)
        {
            Transform point = Child(parent, name).transform;
            point.position = new Vector3(x, 0f, 0f);
            return point;
        }

        /// <summary>
        /// One scoring tier. The tests' configuration uses ("Fashion/Nice", 0, 1, 2) and
        /// ("Fashion/Great", 2, 2, 3), and their assertions expect a centred hit to gain the inside
        /// multiplier and an off-centre hit the outside one.
        /// </summary>
        static FashionShowHitProgression Progression(string term, int minHits, int outside, int inside)
        {
            var progression = ScriptableObject.CreateInstance<FashionShowHitProgression>();
            progression.term = term;
            progression.minHits = minHits;
            progression.outsideMultiplier = outside;
            progression.insideMultiplier = inside;
            return progression;
        }

        /// <summary>
        /// Creates an inactive item category holding a single item. The item gets a fresh
        /// VanityItem, an animator, an image and an inactive equipped mark.
        /// </summary>
        static SelectableItems Category(GameObject parent, string name)
        {
            SelectableItems category = Add<SelectableItems>(parent, name);
            category.gameObject.SetActive(false);
            SelectableItem item = Add<SelectableItem>(category.gameObject, "Item");
            item.vanityItem = ScriptableObject.CreateInstance<VanityItem>();
            item.selectAnimator = item.gameObject.AddComponent<Animator>();
            item.itemImage = Add<Image>(item.gameObject, "Image");
            item.equippedMark = Child(item.gameObject, "Equipped", false);
            category.items = new[] { item };
            return category;
        }

        /// <summary>
        /// Builds the signal template under the inactive holder, so it stays inactive until the
        /// launcher copies it. The Wrong and Right exits get lower-case parameter names, "wrong"
        /// and "right", and start inactive; tests read their activeSelf to see which outcome
        /// played.
        /// </summary>
        static GameObject SignalPrefab(GameObject holder)
        {
            GameObject prefab = Child(holder, "Signal");
            Signal signal = prefab.AddComponent<Signal>();
            signal.traveling = Add<Traveling>(prefab, "Traveling");
            signal.traveling.signal = signal;
            signal.wronging = Add<Exiting>(prefab, "Wrong");
            signal.righting = Add<Exiting>(prefab, "Right");
            foreach (Exiting exiting in new[] { signal.wronging, signal.righting })
            {
                exiting.signal = signal;
                exiting.parameterName = exiting.name.ToLower();
                exiting.gameObject.SetActive(false);
            }
            signal.buttonFashion = Add<ButtonFashion>(prefab, "Button");
            signal.buttonFashion.model = Add<CharacterModel>(signal.buttonFashion.gameObject, "Model");
            signal.buttonFashion.model.animator = signal.buttonFashion.model.gameObject.AddComponent<Animator>();
            RectTransform background = (RectTransform)Add<Image>(signal.buttonFashion.gameObject, "Background").transform;
            background.sizeDelta = new Vector2(300f, 100f);
            signal.buttonFashion.backgroundImages = new[] { background };
            var pairs = new List<IconPair>();
            // One icon child per action, ANY included, stored in the signal's private pairs array.
            foreach (MLPAction action in new[] { MLPAction.UP, MLPAction.DOWN, MLPAction.LEFT, MLPAction.RIGHT, MLPAction.INTERACT, MLPAction.ANY })
            {
                pairs.Add(new IconPair { action = action, icon = Child(signal.buttonFashion.gameObject, action.ToString()) });
            }
            Set(signal, "pairs", pairs.ToArray());
            return prefab;
        }

        /// <summary>
        /// savedScore decides whether the mirror runs the tutorial, and previousScene "MenuScene"
        /// makes the show start without the mirror. musicSeconds sets the music length and the beat
        /// list, and punches go to the Puncher. The holder and root stay inactive until the final
        /// SetActive, so no component wakes up before it is fully wired.
        /// </summary>
        static Show Build(bool savedScore, string previousScene = "Town", float musicSeconds = 8.75f, params BeatType[] punches)
        {
            BaseSystem baseSystem = Scenes.Boot();
            baseSystem.gameSession.previousScene = previousScene;
            // Selects the Sunny entry that is registered in the pony arranger further down.
            baseSystem.gameSession.minigameP1 = MinigamePJ.Sunny;
            var show = new Show();
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var root = new GameObject("FashionShow");
            root.SetActive(false);
            root.AddComponent<NodeResources>().children = new NodeResources[0];
            PauseScreen pauseScreen = Add<PauseScreen>(root, "PauseScreen");
            pauseScreen.gameObject.SetActive(false);

            // The data objects are filled by hand with the root disabled. rootData.data["scores"]
            // and show.scores.data are the same dictionary instance, so a score written through
            // either one is visible through both.
            RootDataObject rootData = Add<RootDataObject>(root, "RootData");
            rootData.enabled = false;
            rootData.onData = new UnityEvent();
            show.scores = Add<DataObject>(root, "ScoresDataObject");
            show.scores.parent = rootData;
            rootData.keyValues = new[] { new DataKeyValue { key = "scores", dataObject = show.scores } };
            show.scores.keyValues = new DataKeyValue[0];
            show.scores.data = new Dictionary<string, object>();
            rootData.data = new Dictionary<string, object> { ["scores"] = show.scores.data };
            if (savedScore)
            {
                // A stored fashion score counts as saved progress; the tests without it expect the
                // tutorial.
                show.scores.data["fashion"] = new Dictionary<string, object> { ["score"] = 3L };
            }

            var configuration = show.configuration = ScriptableObject.CreateInstance<FashionShowConfiguration>();
            // One speed of 5, and min and max curves held constant at 0 and 0.2 over the range 0
            // to 1.
            configuration.speeds = new[] { 5f };
            configuration.min = AnimationCurve.Constant(0f, 1f, 0f);
            configuration.max = AnimationCurve.Constant(0f, 1f, 0.2f);
            configuration.hitsProgression = new[] { Progression("Fashion/Nice", 0, 1, 2), Progression("Fashion/Great", 2, 2, 3) };

            show.minigame = Add<Minigame>(root, "Minigame");
            var init = Add<FashionShowInitializationPhase>(show.minigame.gameObject, "Initialization");
            var gameplay = Add<GameplayPhase>(show.minigame.gameObject, "Gameplay");
            var score = Add<FashionShowScorePhase>(show.minigame.gameObject, "Score");
            // Phases run initialization, then gameplay, then score; the links live in private
            // fields, so they are set by reflection.
            Set(show.minigame, "initialPhase", init);
            Set(init, "nextState", gameplay);
            Set(gameplay, "nextState", score);
            Transform ponies = Child(show.minigame.gameObject, "Ponies").transform;
            Set(show.minigame, "parentOfPonies", ponies);
            Set(show.minigame, "parentsOfPonies", new Transform[0]);
            GameObject pony = Child(holder, "Sunny");
            pony.AddComponent<MLPCharacter>();
            FashionCharacter fashionCharacter = pony.AddComponent<FashionCharacter>();
            fashionCharacter.animator = pony.AddComponent<Animator>();
            fashionCharacter.playableDirector = pony.AddComponent<PlayableDirector>();
            show.minigame.ponies = new MinigamePJMinigamePonyArranger();
            show.minigame.ponies[MinigamePJ.Sunny] = new MinigamePony { ponyPrefab = new AssetReference(pony), ponyName = "Sunny" };

            show.mirror = Add<MagicMirror>(show.minigame.gameObject, "MagicMirror");
            show.mirror.minigame = show.minigame;
            show.mirror.animator = show.mirror.gameObject.AddComponent<Animator>();
            show.mirror.renderTextureCamera = Add<Camera>(show.mirror.gameObject, "MirrorCamera");
            ItemCategoriesSelector selector = show.mirror.categoriesSelector = Add<ItemCategoriesSelector>(show.mirror.gameObject, "Categories");
            selector.selectables = new List<Selectable>();
            var categories = new List<SelectableItems>();
            // Three tabs with matching categories. The tutorial test expects default category 2
            // and the third category to be disabled.
            for (int i = 0; i < 3; i++)
            {
                selector.selectables.Add(Add<Selectable>(selector.gameObject, "Tab" + i));
                categories.Add(Category(selector.gameObject, "Category" + i));
            }
            selector.itemCategories = categories.ToArray();

            var countdown = Add<MinigameCountDownNode>(show.minigame.gameObject, "Countdown");
            countdown.timer = Add<HerdingTimer>(countdown.gameObject, "Timer");
            countdown.timer.timeText = Add<TextMeshProUGUI>(countdown.timer.gameObject, "Text");
            // The countdown starts inactive, and tests wait for it to turn on as the sign that the
            // mirror step reached the countdown.
            countdown.gameObject.SetActive(false);
            show.countdown = countdown;
            // Tutorial with three steps (intro, first item, change category), inactive until the
            // initialization phase runs it.
            show.tutorial = Add<GameNode>(show.minigame.gameObject, "Tutorial");
            show.intro = Add<GameNode>(show.tutorial.gameObject, "Intro");
            show.firstItem = Add<GameNode>(show.tutorial.gameObject, "FirstItem");
            var changeCategory = Add<GameNode>(show.tutorial.gameObject, "ChangeCategory");
            show.tutorial.gameObject.SetActive(false);
            SkipButton skip = Add<SkipButton>(show.minigame.gameObject, "Skip");
            skip.fillingBackground = skip.gameObject.AddComponent<Image>();
            skip.enabled = false;
            init.minigame = show.minigame;
            init.scoreDataObject = show.scores;
            init.magicMirror = show.mirror;
            init.countdownNode = countdown;
            init.skipButton = skip;
            init.tutorialSequence = show.tutorial;
            init.introSequence = show.intro;
            init.firstItemSequence = show.firstItem;
            init.changeCategorySequence = changeCategory;

            FashionShowMinigame game = show.game = Add<FashionShowMinigame>(show.minigame.gameObject, "FashionShowMinigame");
            PlayableScene playableScene = game.gameObject.AddComponent<PlayableScene>();
            playableScene.pauseScreen = pauseScreen;
            // A single player input fed by one GamePadInput whose index is the last gamepad, the
            // pad added in the constructor.
            LevelInput input = Add<LevelInput>(root, "Player1Input");
            GamePadInput padInput = Add<GamePadInput>(input.gameObject, "GamePad");
            padInput.index = Gamepad.all.Count - 1;
            input.inputs.Add(padInput);
            playableScene.inputs.Add(input);
            show.minigame.playableScene = game.playableScene = playableScene;
            init.minigameBase = game;
            Set(gameplay, "minigameBase", game);
            Set(score, "minigameBase", game);
            gameplay.minigame = score.minigame = show.minigame;
            // The score sequence starts inactive. The score screen gets its texts and three stars
            // that start hidden.
            score.sequenceNode = Add<SequenceNode>(score.gameObject, "ScoreSequence");
            score.sequenceNode.gameObject.SetActive(false);
            show.scoreScreen = score.scoreScreen = Add<ScoreScreen>(score.gameObject, "ScoreScreen");
            show.scoreScreen.scoreP1Text = Add<TextMeshProUGUI>(show.scoreScreen.gameObject, "P1");
            show.scoreScreen.scoreP2Text = Add<TextMeshProUGUI>(show.scoreScreen.gameObject, "P2");
            show.scoreScreen.magicBitsText = Add<TextMeshProUGUI>(show.scoreScreen.gameObject, "Bits");
            show.scoreScreen.stars = new[] { Child(show.scoreScreen.gameObject, "Star1", false), Child(show.scoreScreen.gameObject, "Star2", false), Child(show.scoreScreen.gameObject, "Star3", false) };
            show.scoreScreen.scoresDataObject = show.scores;
            // Bronze needs 1 point and pays 10 magic bits, silver needs 100 and gold 200. The
            // first test ends well below 100 and so expects "10" bits and only the first star.
            var stars = ScriptableObject.CreateInstance<MinigameStarScoreInfo>();
            stars.keyId = "fashion";
            stars.bronzeScore.score = 1;
            stars.bronzeScore.magicBitsReward = 10;
            stars.silverScore.score = 100;
            stars.silverScore.magicBitsReward = 20;
            stars.goldScore.score = 200;
            Set(game, "starScoreInfo", stars);

            // Music lasts musicSeconds. The beat list runs from 0.5 in steps of 0.5 and stays
            // below musicSeconds, so 8.75 gives the 17 beats 0.5 through 8.5.
            game.audioSource = Source(game.gameObject, "Music", musicSeconds);
            game.introSource = Source(game.gameObject, "Intro", 1f);
            game.configuration = configuration;
            game.beater = Add<Beater>(game.gameObject, "Beater");
            for (float beat = 0.5f; beat < musicSeconds; beat += 0.5f)
            {
                game.beater.beats.Add(beat);
            }
            game.fashionShowRewarding = Add<FashionShowRewarding>(game.gameObject, "Rewarding");
            game.fashionShowRewarding.fashionShowMinigame = game;
            game.fashionShowRewarding.rightAudio = Source(game.fashionShowRewarding.gameObject, "Right", 0.5f);
            game.fashionShowRewarding.wrongAudio = Source(game.fashionShowRewarding.gameObject, "Wrong", 0.5f);

            // The GUI starts inactive; the first test expects it shown once gameplay starts and
            // hidden again on the score screen.
            FashionGUI gui = show.gui = game.gui = Add<FashionGUI>(game.gameObject, "GUI");
            gui.timer = Add<HerdingTimer>(gui.gameObject, "Timer");
            gui.timer.timeText = Add<TextMeshProUGUI>(gui.timer.gameObject, "Text");
            gui.timer.fillImage = Add<Image>(gui.timer.gameObject, "Fill");
            gui.singlePlayerPanel = Child(gui.gameObject, "SinglePlayer");
            gui.multiplayerPanel = Child(gui.gameObject, "Multiplayer");
            gui.points = Add<HerdingPoints>(gui.singlePlayerPanel, "Points");
            gui.points.pointsText = Add<TextMeshProUGUI>(gui.points.gameObject, "Text");
            gui.playerImages = new Image[0];
            gui.ponySprites = new Sprite[0];
            gui.gameObject.SetActive(false);

            // The two per-player combos get no further wiring. Only playerCombo_s is fully
            // configured, and the tests read points and correct from it.
            game.playerCombo_0 = Scenes.Add<PlayerCombo>(game.gameObject, "PlayerCombo_0", false);
            game.playerCombo_1 = Scenes.Add<PlayerCombo>(game.gameObject, "PlayerCombo_1", false);
            PlayerCombo combo = show.combo = game.playerCombo_s = Add<PlayerCombo>(game.gameObject, "PlayerCombo_s");
            combo.fashionShowMinigame = game;
            combo.configuration = configuration;
            combo.gui = Child(combo.gameObject, "PanelGameplay", false);
            combo.panelGameplayAnimator = combo.gui.AddComponent<Animator>();
            combo.areaSeparator_0 = Point(combo.gameObject, "Separator0", -1f);
            combo.areaSeparator_1 = Point(combo.gameObject, "Separator1", 1f);
            combo.fashionPoints = gui.points;
            // Only the first background and the first camera start active. The first test expects
            // a centred hit to switch to the second camera and turn off background 0.
            show.backgrounds = combo.backgrounds = new[] { Child(combo.gameObject, "Background0"), Child(combo.gameObject, "Background1", false), Child(combo.gameObject, "Background2", false) };
            combo.virtualCameraEnd = Child(combo.gameObject, "EndCamera", false);
            FashionBackgroundAnimations backgroundAnimations = combo.fashionBackgroundAnimations = Add<FashionBackgroundAnimations>(combo.gameObject, "BackgroundAnimations");
            backgroundAnimations.fashionShowMinigame = game;
            backgroundAnimations.playerCombo = combo;
            backgroundAnimations.backgroundCanvas = Child(backgroundAnimations.gameObject, "Canvas").transform;
            show.cameras = backgroundAnimations.cameras = new[] { Child(backgroundAnimations.gameObject, "Camera0"), Child(backgroundAnimations.gameObject, "Camera1", false) };

            FashionShowCombo fashionCombo = show.fashionCombo = combo.fashionShowCombo = Add<FashionShowCombo>(combo.gameObject, "FashionShowCombo");
            fashionCombo.playerCombo = combo;
            fashionCombo.input = input;
            fashionCombo.sms = Add<Animator>(fashionCombo.gameObject, "Sms");
            // The Localize component on the sms animator is where tests read the tier term shown
            // after a hit.
            fashionCombo.sms.gameObject.AddComponent<Localize>();
            fashionCombo.smsPivote = fashionCombo.sms.transform;
            fashionCombo.fxOk = Add<Animator>(fashionCombo.gameObject, "FxOk");
            fashionCombo.good = new[] { Add<ParticleSystem>(fashionCombo.gameObject, "Good") };
            fashionCombo.super = new[] { Add<ParticleSystem>(fashionCombo.gameObject, "Super") };
            fashionCombo.repeat = Add<ParticleSystem>(fashionCombo.gameObject, "Repeat");
            fashionCombo.emojisLarge = Add<ParticleSystem>(fashionCombo.gameObject, "EmojisLarge");
            fashionCombo.emojisPerfect = Add<ParticleSystem>(fashionCombo.gameObject, "EmojisPerfect");
            fashionCombo.emojisMedium = Add<ParticleSystem>(fashionCombo.gameObject, "EmojisMedium");
            fashionCombo.kids = Source(fashionCombo.gameObject, "Kids", 1f);

            SignalCombo signalCombo = fashionCombo.signalCombo = Add<SignalCombo>(fashionCombo.gameObject, "SignalCombo");
            signalCombo.fashionShowCombo = fashionCombo;
            // The signal combo reads the game's music source, so signal timing follows that clip.
            signalCombo.source = game.audioSource;
            signalCombo.configuration = configuration;
            signalCombo.comboPack = signalCombo.gameObject.AddComponent<BasicComboPack>();
            show.puncher = signalCombo.puncher = signalCombo.gameObject.AddComponent<Puncher>();
            // Beats passed to Build become the punches, and each one yields a signal in the tests.
            show.puncher.punches.AddRange(punches);
            SignalLauncher launcher = show.launcher = signalCombo.signalLauncher = Add<SignalLauncher>(root, "SignalLauncher");
            launcher.configuration = configuration;
            launcher.signalCombo = signalCombo;
            launcher.signalPrefab = SignalPrefab(holder);
            // Track layout: signals start at -10 (the first test checks initialPosition), the hit
            // area begins at -2, hit and centre share 0, and the end is at 4.
            launcher.start = Point(launcher.gameObject, "Start", -10f);
            launcher.hitAreaStart = Point(launcher.gameObject, "HitArea", -2f);
            launcher.hit = Point(launcher.gameObject, "Hit", 0f);
            launcher.center = launcher.hit;
            launcher.end = Point(launcher.gameObject, "End", 4f);

            // Activating the root last wakes the whole wired scene in one step.
            root.SetActive(true);
            return show;
        }

        /// <summary>
        /// A large beat yields a signal with action ANY that is held rather than tapped, as the
        /// first test shows.
        /// </summary>
        static BeatType Beat(float time, bool large = false)
        {
            return new BeatType { time = time, large = large };
        }

        /// <summary>
        /// Polls up to maxSeconds * 60 frame steps, 900 with the default 15, stopping early once
        /// the condition holds. The final assert turns a timeout into a test failure instead of a
        /// hang.
        /// </summary>
        static void Until(Func<bool> condition, float maxSeconds = 15f)
        {
            for (int i = 0; i < maxSeconds * 60f && !condition(); i++)
            {
                Frames(1);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// The four directions map to the d-pad; INTERACT, ANY and any other action map to
        /// buttonEast.
        /// </summary>
        ButtonControl Control(MLPAction action)
        {
            switch (action)
            {
                case MLPAction.UP: return pad.dpad.up;
                case MLPAction.DOWN: return pad.dpad.down;
                case MLPAction.LEFT: return pad.dpad.left;
                case MLPAction.RIGHT: return pad.dpad.right;
                default: return pad.buttonEast;
            }
        }

        /// <summary>
        /// Holds the control for two frame steps before releasing and waits two more, so the press
        /// and the release each land on their own frames.
        /// </summary>
        void Tap(MLPAction action)
        {
            Control(action).Press();
            Frames(2);
            Control(action).Release();
            Frames(2);
        }

        /// <summary>
        /// Gives a wrong answer for the second signal in the first test: INTERACT maps to UP on the
        /// d-pad, and each direction maps to INTERACT on buttonEast.
        /// </summary>
        static MLPAction Other(MLPAction action)
        {
            return MLPAction.INTERACT == action ? MLPAction.UP : MLPAction.INTERACT;
        }

        /// <summary>
        /// Waits for the countdown, then for the mirror animator's "in" flag to clear. It then
        /// sends OnMirrorExiting by hand and waits until the game reports active.
        /// </summary>
        static void PlayFromTheMirror(Show show)
        {
            Until(() => show.countdown.gameObject.activeSelf);
            Until(() => !show.mirror.animator.GetBool("in"));
            show.mirror.gameObject.SendMessage("OnMirrorExiting");
            Until(() => show.game.active);
        }

        /// <summary>
        /// Waits until a signal exists and the oldest one, index 0, has reached x, then returns it.
        /// The tests tap at -0.3 for a centred hit and at -1.8 for an off-centre hit inside the
        /// area that starts at -2.
        /// </summary>
        static Signal Arriving(Show show, float x)
        {
            Until(() => 0 < show.launcher.signals.Count && show.launcher.signals[0].transform.position.x >= x);
            return show.launcher.signals[0];
        }

        [Fact]
        public void AShowFromTheMirrorScoresTheBeatsHitAndEndsOnTheScoreScreen()
        {
            // Beats at 3 s and 4.5 s are ordinary; the one at 6 s is large.
            Show show = Build(true, "Town", 8.75f, Beat(3f), Beat(4.5f), Beat(6f, true));
            Until(() => show.mirror.animator.GetBool("in"));
            Assert.False(show.tutorial.gameObject.activeSelf);
            Until(() => show.countdown.gameObject.activeSelf);
            Assert.True(show.mirror.categoriesSelector.inputAllowed);
            // While the mirror is up, its render camera is expected to be the main camera.
            Assert.Equal(show.mirror.renderTextureCamera, BaseSystem.Get().globalReferences.MainCamera);

            PlayFromTheMirror(show);
            Assert.True(show.game.audioSource.isPlaying);
            Assert.True(show.gui.singlePlayerPanel.activeSelf);
            Assert.Equal("8", show.gui.timer.timeText.text);
            Assert.Equal(1f, show.gui.timer.fillImage.fillAmount);
            Assert.Equal("0", show.gui.points.pointsText.text);
            Assert.Empty(show.launcher.signals);

            Until(() => 0 < show.launcher.signals.Count);
            // A launch near 1 s fits the beat at 3 s minus the 2 s a signal needs at speed 5 to
            // cover the 10 units from start to hit.
            Assert.InRange(show.game.audioSource.time, 1f, 1.05f);
            Signal first = Arriving(show, -0.3f);
            Assert.Equal(new Vector3(-10f, 0f, 0f), first.initialPosition);
            // A centred first hit is expected to score 2, the inside multiplier of the
            // "Fashion/Nice" tier.
            Tap(first.action);
            Assert.Equal(2, show.combo.points);
            Assert.Equal("2", show.gui.points.pointsText.text);
            Assert.Equal("Fashion/Nice", show.fashionCombo.sms.GetComponent<Localize>().Term);
            Assert.True(first.righting.gameObject.activeSelf);
            Assert.False(show.backgrounds[0].activeSelf);
            Assert.True(show.cameras[1].activeSelf);
            // The model's OnEnd event finishes the exit and deactivates the signal.
            first.buttonFashion.model.OnEvent("OnEnd");
            Assert.False(first.gameObject.activeSelf);

            Signal second = Arriving(show, -0.3f);
            // A wrong button keeps the points but resets the run of correct hits to 0, and plays
            // the wrong sound.
            Tap(Other(second.action));
            Assert.Equal(2, show.combo.points);
            Assert.Equal(0, show.combo.correct);
            Assert.True(second.wronging.gameObject.activeSelf);
            Assert.True(show.game.fashionShowRewarding.wrongAudio.isPlaying);

            Signal large = Arriving(show, -0.3f);
            Assert.Equal(MLPAction.ANY, large.action);
            // Holding south on the large signal keeps it alive and plays the repeat effect,
            // reaching at least 5 points within half a second. More points arrive after release as
            // the signal leaves.
            pad.buttonSouth.Press();
            Seconds(0.5f);
            Assert.True(large.gameObject.activeSelf);
            Assert.True(show.fashionCombo.repeat.isPlaying);
            Assert.True(show.combo.points >= 5);
            pad.buttonSouth.Release();
            int held = show.combo.points;
            Until(() => !large.gameObject.activeSelf);
            Assert.True(show.combo.points > held);
            Assert.Empty(show.launcher.signals);
            int points = show.combo.points;

            Until(() => !show.gui.timer.gameObject.activeSelf);
            Assert.Equal("0", show.gui.timer.timeText.text);
            // The score screen shows the final points, and the saved fashion score is expected to
            // equal them, replacing the 3 stored by Build.
            Until(() => show.scoreScreen.scoreP1Text.text == points.ToString());
            Assert.False(show.game.gui.gameObject.activeSelf);
            Assert.False(show.game.audioSource.isPlaying);
            Assert.Equal("10", show.scoreScreen.magicBitsText.text);
            Assert.True(show.scoreScreen.stars[0].activeSelf);
            var saved = (Dictionary<string, object>)BaseSystem.Get().saveDataHandler.GetDataSync()["scores"];
            Assert.Equal(points, MiniJSON.Json.GetInt((Dictionary<string, object>)saved["fashion"], "score"));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void WithoutASavedScoreTheMirrorRunsTheTutorial()
        {
            // No saved score means the mirror is expected to run the tutorial instead of the
            // countdown.
            Show show = Build(false);
            Until(() => show.mirror.animator.GetBool("in"));
            // Two extra frames let the tutorial activation follow the mirror's "in" flag.
            Frames(2);
            Assert.True(show.tutorial.gameObject.activeSelf);
            Assert.False(show.countdown.gameObject.activeSelf);
            Assert.False(show.mirror.categoriesSelector.inputAllowed);
            Assert.Equal(2, show.mirror.categoriesSelector.defaultCategory);
            Assert.False(show.mirror.categoriesSelector.itemCategories[2].enabled);

            // The step callbacks are called directly. Finishing the intro unlocks the selected
            // category, and finishing the first item unlocks the selector.
            show.intro.onStepDone(show.intro);
            Assert.True(show.mirror.categoriesSelector.selectedCategory.inputAllowed);
            show.firstItem.onStepDone(show.firstItem);
            Assert.True(show.mirror.categoriesSelector.inputAllowed);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void FromTheMenuTheShowStartsWithoutTheMirror()
        {
            // Coming from "MenuScene", the game becomes active with the mirror never raised and no
            // tutorial.
            Show show = Build(false, "MenuScene");
            Until(() => show.game.active);
            Assert.False(show.mirror.animator.GetBool("in"));
            Assert.False(show.tutorial.gameObject.activeSelf);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void AHitOutsideTheCentreScoresLessAndAMissedSignalBreaksTheCombo()
        {
            Show show = Build(true, "Town", 8.75f, Beat(3f), Beat(4.5f), Beat(6f));
            PlayFromTheMirror(show);

            // At -1.8 the signal is inside the hit area but off centre, so the tap gains the
            // outside multiplier, 1, and opens the run of correct hits.
            Signal first = Arriving(show, -1.8f);
            Tap(first.action);
            Assert.Equal(1, show.combo.points);
            Assert.Equal(1, show.combo.correct);
            Assert.True(show.fashionCombo.good[0].isPlaying);

            // This centred hit brings correct hits to 2, the minHits of "Fashion/Great", and the
            // test expects its inside multiplier 3: 1 + 3 = 4.
            Signal second = Arriving(show, -0.3f);
            Tap(second.action);
            Assert.Equal(4, show.combo.points);
            Assert.Equal(2, show.combo.correct);
            Assert.Equal("Fashion/Great", show.fashionCombo.sms.GetComponent<Localize>().Term);

            // The third signal gets no input, so it is expected to leave as wrong, reset correct
            // to 0, keep the 4 points and empty the launcher.
            Signal third = Arriving(show, -0.3f);
            Until(() => third.wronging.gameObject.activeSelf);
            Assert.Equal(0, show.combo.correct);
            Assert.Equal(4, show.combo.points);
            Assert.Empty(show.launcher.signals);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ADestroyedComboNoLongerAnswersTheStick()
        {
            Show show = Build(true, "Town", 8.75f, Beat(3f));
            PlayFromTheMirror(show);
            Signal signal = Arriving(show, -0.3f);
            // The action is forced to UP so the tap below would match if the combo still listened.
            signal.action = MLPAction.UP;
            UnityEngine.Object.Destroy(show.fashionCombo);
            // Destroy takes effect at the end of the frame, so one frame is stepped before
            // tapping.
            Frames(1);

            // With the FashionShowCombo gone, the tap must neither score nor log an exception.
            Tap(MLPAction.UP);
            Assert.Equal(0, show.combo.points);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TheComboFeedbackIsPink()
        {
            // Builds a lone ComboProgression on an inactive object and wires its private fields by
            // reflection before activating it.
            var go = new GameObject("Combo");
            go.SetActive(false);
            ComboProgression progression = Add<ComboProgression>(go, "Feedback");
            TextMeshProUGUI text = progression.gameObject.AddComponent<TextMeshProUGUI>();
            // The nested ComboData type is private, so it is created with Activator and stored in
            // an array of that exact element type. requiredHits of 1 lets a single Hit reach the
            // first entry.
            Type dataType = typeof(ComboProgression).GetNestedType("ComboData", BindingFlags.NonPublic);
            object data = Activator.CreateInstance(dataType);
            dataType.GetField("requiredHits").SetValue(data, 1);
            Array infos = Array.CreateInstance(dataType, 1);
            infos.SetValue(data, 0);
            Set(progression, "comboInfo", infos);
            Set(progression, "localizeText", progression.gameObject.AddComponent<Localize>());
            Set(progression, "text", text);
            Set(progression, "animatorCombo", progression.gameObject.AddComponent<Animator>());
            go.SetActive(true);

            progression.Hit();
            // After one hit the text colour is expected to be RGB 237, 55, 142 out of 255, fully
            // opaque.
            Assert.Equal(new Color(237f / 255f, 55f / 255f, 142f / 255f, 1f), text.color);
        }
    }
}
