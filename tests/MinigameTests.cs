/*
 * Assembles herding minigame scenes in code and runs them frame by frame, checking phases, HUD,
 * scoring, rounds, timers, the score screen and saved scores. Build creates the frame every
 * minigame shares: pause screen, set shot, score data, cameras, pony prefabs and the phase loop
 * Initialization → CountDown → Gameplay → Score → CountDown. BuildBunnies and BuildCrabs add each
 * game's own parts and activate the root last. Private fields are filled by reflection through
 * Set. Collisions are simulated by sending OnTriggerEnter messages. Unity exception logs are
 * collected, reported by Until when it gives up, and checked empty at the end of each game test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MinigameTests : GameTest
    {
        /// <summary>
        /// Holds the parts of a built scene that tests read or drive.
        /// </summary>
        class Scene
        {
            public Minigame minigame;
            public MinigameBase game;
            public PauseScreen pauseScreen;
            public SetShotScreen setShot;
            public MinigameCountDownNode countdown;
            public ScoreScreen scoreScreen;
            public DataObject scores;
            public HerdingMinigames_GUI gui;
            public GameObject singleCamera;
            public GameObject multiplayerCamera;
        }

        /// <summary>
        /// Stores the text of every log entry of type Exception received while the test runs.
        /// </summary>
        readonly List<string> exceptions = new List<string>();

        /// <summary>
        /// Subscribed in the constructor. xUnit creates a new instance for each test, so each test
        /// starts with an empty list.
        /// </summary>
        public MinigameTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            // The handler is removed before the base teardown runs.
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        void OnLog(string text, string stack, LogType type)
        {
            if (LogType.Exception == type)
            {
                exceptions.Add(text);
            }
        }

        /// <summary>
        /// The active state is set before parenting. worldPositionStays false keeps the new
        /// object's local transform at its defaults under the parent.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Type.GetField does not return private fields declared on base classes, so this walks up
        /// BaseType until some type declares the field, then sets it. If no type in the chain
        /// declares the name, type ends up null and the next GetField call throws.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            Type type = target.GetType();
            while (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
            {
                type = type.BaseType;
            }
            type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Scenes.Add<T>(parent, name);
        }

        static TextMeshProUGUI Text(GameObject parent, string name)
        {
            return Add<TextMeshProUGUI>(parent, name);
        }

        /// <summary>
        /// Returns a one-clip list. Each clip has 500 mono samples at 1000 Hz, so it lasts half a
        /// second.
        /// </summary>
        static List<AudioClip> Clips(string name)
        {
            return new List<AudioClip> { AudioClip.Create(name, 500, 1, 1000, false) };
        }

        /// <summary>
        /// Advances one frame at a time until the condition holds, for at most maxFrames frames
        /// (3000 by default). It then checks the condition once more. A failure message lists each
        /// distinct exception logged so far, so a hang shows its cause.
        /// </summary>
        void Until(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Frames(1);
            }
            Assert.True(condition(), string.Join("\n", new HashSet<string>(exceptions)));
        }

        /// <summary>
        /// The round type is a non-public nested type found by name. An array of that type is
        /// filled with new instances, and each instance gets the dictionary's entries set on public
        /// fields of the same name. The result is returned as Array so Set can assign it to the
        /// game's typed array field.
        /// </summary>
        static Array Rounds(Type game, string type, params Dictionary<string, object>[] rounds)
        {
            Type roundType = game.GetNestedType(type, BindingFlags.NonPublic);
            Array array = Array.CreateInstance(roundType, rounds.Length);
            for (int i = 0; i < rounds.Length; i++)
            {
                object round = Activator.CreateInstance(roundType);
                foreach (var field in rounds[i])
                {
                    roundType.GetField(field.Key).SetValue(round, field.Value);
                }
                array.SetValue(round, i);
            }
            return array;
        }

        /// <summary>
        /// Every SpeakerTitle gets an inactive child in the group's arranger, so nothing is shown
        /// until the set shot selects a title.
        /// </summary>
        static SetShotImagesGroup ImagesGroup(GameObject parent, string name)
        {
            SetShotImagesGroup group = Add<SetShotImagesGroup>(parent, name);
            group.setShotImagesGroupArranger = new SetShotImagesGroupArranger();
            foreach (SpeakerTitle title in Enum.GetValues(typeof(SpeakerTitle)))
            {
                group.setShotImagesGroupArranger[title] = Child(group.gameObject, title.ToString(), false);
            }
            return group;
        }

        /// <summary>
        /// Builds the herding HUD. The HUD root starts inactive, and tests treat its activation as
        /// the start of gameplay. Each of the two players gets a timer and a points display, and
        /// the second player's points are that player's only extra element. The signs start hidden.
        /// </summary>
        static HerdingMinigames_GUI Gui(GameObject parent)
        {
            HerdingMinigames_GUI gui = Add<HerdingMinigames_GUI>(parent, "GUI");
            gui.gui = Child(gui.gameObject, "HUD", false);
            gui.timers = new HerdingTimer[2];
            gui.points = new HerdingPoints[2];
            for (int i = 0; i < 2; i++)
            {
                gui.timers[i] = Add<HerdingTimer>(gui.gui, "Timer" + i);
                gui.timers[i].timeText = Text(gui.timers[i].gameObject, "Text");
                gui.timers[i].fillImage = Add<Image>(gui.timers[i].gameObject, "Fill");
                gui.points[i] = Add<HerdingPoints>(gui.gui, "Points" + i);
                gui.points[i].pointsText = Text(gui.points[i].gameObject, "Text");
            }
            gui.secondPlayerElements = new[] { gui.points[1].gameObject };
            gui.playerPortraits = new[] { Add<Image>(gui.gui, "Portrait1"), Add<Image>(gui.gui, "Portrait2") };
            gui.ponyPortraits = new Sprite[6];
            for (int i = 0; i < gui.ponyPortraits.Length; i++)
            {
                // Sprites are named after MinigamePJ values 0 to 5, so a test can tell which
                // pony's portrait was picked by its name.
                gui.ponyPortraits[i] = new Sprite { name = ((MinigamePJ)i).ToString() };
            }
            gui.goSign = Child(gui.gameObject, "Go", false);
            gui.nextRoundSign = Child(gui.gameObject, "NextRound", false);
            gui.pumpkinSign = Child(gui.gameObject, "Pumpkin", false);
            gui.timeUpSign = Child(gui.gameObject, "TimeUp", false);
            gui.pumpkinSignMarker = Child(gui.gameObject, "PumpkinMarker").transform;
            gui.caveMarker = Child(gui.gameObject, "CaveMarker").transform;
            gui.yardMarker = Child(gui.gameObject, "YardMarker").transform;
            // The arrows are stored in North, East, South, West order. The bunny test expects
            // index 0 active, since its only yard position is North, and index 2 (South) inactive.
            gui.yardArrows = new[] { Child(gui.gameObject, "North"), Child(gui.gameObject, "East"), Child(gui.gameObject, "South"), Child(gui.gameObject, "West") };
            gui.bunnyComboText = Text(gui.gui, "BunnyCombo");
            gui.crabComboText = Text(gui.gui, "CrabCombo");
            return gui;
        }

        // A pony prefab as the herding scenes load it: its body and states stay unsimulated (no physics world), the herding part is live.
        static GameObject Pony<TStates, THerding>(GameObject holder, string name) where TStates : Character.State where THerding : Component
        {
            // The Body child is inactive, so the body and its states stay inactive while the
            // pony's herding component is live.
            GameObject pony = Child(holder, name);
            MLPCharacter character = pony.AddComponent<MLPCharacter>();
            character.inputConverter = pony.AddComponent<PlayerInputConverter>();
            pony.AddComponent<SphereCollider>();
            GameObject body = Child(pony, "Body", false);
            character.bodyController = body.AddComponent<BodyController>();
            character.bodyController.body = pony.AddComponent<Rigidbody>();
            TStates states = Add<TStates>(body, "States");
            character.bodyController.states = states;
            foreach (var (field, type) in new[] { ("idling", typeof(Character.Idling)), ("braking", typeof(Character.Braking)), ("walking", typeof(Character.Walking)), ("steering", typeof(Character.Steering)), ("waiting", typeof(Character.Waiting)) })
            {
                // Each of the five states lives on its own inactive child and is also stored in
                // the states field of the same name.
                var state = (Character.State)Child(states.gameObject, field, false).AddComponent(type);
                Set(states, field, state);
                // The null-coalescing assignment keeps the first state assigned, idling, as
                // current.
                states.current = states.current ?? state;
            }
            THerding herding = pony.AddComponent<THerding>();
            Set(herding, "bodyController", character.bodyController);
            Set(herding, "convergencePoint", Child(pony, "Convergence").transform);
            Set(herding, "minimalPoint", Child(pony, "Minimal").transform);
            Set(herding, "leftCollider", Add<BoxCollider>(pony, "Left"));
            Set(herding, "rightCollider", Add<BoxCollider>(pony, "Right"));
            Set(herding, "audioSource", pony.AddComponent<AudioSource>());
            // A constant curve of 1 over times 0 to 1, so the turn force never changes with its
            // input.
            Set(herding, "turnForce", AnimationCurve.Constant(0f, 1f, 1f));
            return pony;
        }

        /// <summary>
        /// The remapper gets an empty array of its private EventData type, so it has no event
        /// mappings.
        /// </summary>
        static AnimationEventRemapper Remapper(GameObject go)
        {
            AnimationEventRemapper remapper = go.AddComponent<AnimationEventRemapper>();
            Type data = typeof(AnimationEventRemapper).GetNestedType("EventData", BindingFlags.NonPublic);
            Set(remapper, "eventDatas", Array.CreateInstance(data, 0));
            return remapper;
        }

        /// <summary>
        /// Builds a roaming animal prefab: the component T with a sphere collider, a Rigidbody, a
        /// NavMeshAgent, and a controller of type TController on a Model child. That controller
        /// gets an Animator and an event remapper.
        /// </summary>
        static GameObject Animal<T, TController>(GameObject holder, string name) where T : Component where TController : Component
        {
            GameObject prefab = Child(holder, name);
            T animal = prefab.AddComponent<T>();
            prefab.AddComponent<SphereCollider>();
            Set(animal, "body", prefab.AddComponent<Rigidbody>());
            Set(animal, "agent", prefab.AddComponent<NavMeshAgent>());
            TController controller = Add<TController>(prefab, "Model");
            Set(controller, "animator", controller.gameObject.AddComponent<Animator>());
            Set(controller, "eventRemapper", Remapper(controller.gameObject));
            return prefab;
        }

        /// <summary>
        /// The Bunny's tuning values are set here. The materials use a null shader and are told
        /// apart only by name.
        /// </summary>
        static GameObject BunnyPrefab(GameObject holder)
        {
            GameObject prefab = Animal<Bunny, BunnyAnimatorController>(holder, "Bunny");
            Bunny bunny = prefab.GetComponent<Bunny>();
            Set(bunny, "collider", prefab.GetComponent<SphereCollider>());
            Set(bunny, "bunnyAnimController", prefab.GetComponentInChildren<BunnyAnimatorController>(true));
            Set(bunny, "bunnyRenderer", Add<SkinnedMeshRenderer>(prefab, "Mesh"));
            Set(bunny, "normalBunny", new Material((Shader)null) { name = "Normal" });
            Set(bunny, "specialBunny", new Material((Shader)null) { name = "Special" });
            Set(bunny, "specialSpeedModifier", 2f);
            Set(bunny, "timeToFindNewSpot", 1f);
            Set(bunny, "innerRadius", 1f);
            Set(bunny, "outerRadius", 3f);
            Set(bunny, "movementDistance", 4f);
            Set(bunny, "exitingSpeed", 4f);
            Set(bunny, "postHerdingTime", 1f);
            Set(bunny, "timeToEnterHole", 1f);
            // The cooldown decides when CanUseHole becomes true. The hole test waits for it before
            // it touches a hole.
            Set(bunny, "bunnyHoleCooldown", 5f);
            return prefab;
        }

        /// <summary>
        /// The Crab's tuning values are set here. The crab test expects agent speeds of 2 while
        /// roaming and 6 while following, which are roamSpeed 1 and followSpeed 3 each multiplied
        /// by specialSpeedModifier 2.
        /// </summary>
        static GameObject CrabPrefab(GameObject holder)
        {
            GameObject prefab = Animal<Crab, CrabAnimatorController>(holder, "Crab");
            Crab crab = prefab.GetComponent<Crab>();
            Set(crab, "crabAnimController", prefab.GetComponentInChildren<CrabAnimatorController>(true));
            Set(crab, "crabRenderer", Add<SkinnedMeshRenderer>(prefab, "Mesh"));
            Set(crab, "normalCrab", new Material((Shader)null) { name = "Normal" });
            Set(crab, "specialCrab", new Material((Shader)null) { name = "Special" });
            Set(crab, "specialSpeedModifier", 2f);
            Set(crab, "specialSizeModifier", 1.5f);
            Set(crab, "roamSpeed", 1f);
            Set(crab, "followSpeed", 3f);
            Set(crab, "timeToFindNewSpot", 1f);
            Set(crab, "innerRadius", 1f);
            Set(crab, "outerRadius", 5f);
            Set(crab, "exitingSpeed", 4f);
            Set(crab, "audioSource", prefab.AddComponent<AudioSource>());
            return prefab;
        }

        // The frame every minigame scene shares: the pause screen, the set shot, the saved scores, the minigame and its phases.
        static Scene Build<TGame, TScorePhase, TStates, THerding>(GameObject root, GameObject holder, int players)
            where TGame : MinigameBase where TScorePhase : ScorePhase where TStates : Character.State where THerding : Component
        {
            // The session sets Town as the previous scene, which the exit test expects to return
            // to. Sunny and Hitch are players 1 and 2, and the ponies are expected to be named
            // Player_Sunny and Player_Hitch.
            BaseSystem baseSystem = Scenes.Boot();
            baseSystem.gameSession.previousScene = "Town";
            baseSystem.gameSession.numPlayersMinigame = players;
            baseSystem.gameSession.minigameP1 = MinigamePJ.Sunny;
            baseSystem.gameSession.minigameP2 = MinigamePJ.Hitch;
            var scene = new Scene();
            // The pause screen starts inactive and disabled. The first game test expects it
            // enabled once gameplay runs.
            scene.pauseScreen = Add<PauseScreen>(root, "PauseScreen");
            scene.pauseScreen.gameObject.SetActive(false);
            scene.pauseScreen.enabled = false;

            // The root data object is disabled. Its data stores the very dictionary that scores
            // uses, so anything the score screen writes into scores shows up under the root's
            // "scores" key.
            RootDataObject rootData = Add<RootDataObject>(root, "RootData");
            rootData.enabled = false;
            rootData.onData = new UnityEvent();
            scene.scores = Add<DataObject>(root, "ScoresDataObject");
            scene.scores.parent = rootData;
            rootData.keyValues = new[] { new DataKeyValue { key = "scores", dataObject = scene.scores } };
            scene.scores.keyValues = new DataKeyValue[0];
            scene.scores.data = new Dictionary<string, object>();
            rootData.data = new Dictionary<string, object> { ["scores"] = scene.scores.data };

            SetShotScreen setShot = scene.setShot = Add<SetShotScreen>(root, "SetShotScreen");
            setShot.activationPanel = Child(setShot.gameObject, "Panel", false);
            setShot.animationEventCallbacks = setShot.gameObject.AddComponent<AnimationEventCallbacks>();
            setShot.animationEventCallbacks.animator = setShot.gameObject.AddComponent<Animator>();
            setShot.maskGroup = ImagesGroup(setShot.gameObject, "Mask");
            setShot.patternGroup = ImagesGroup(setShot.gameObject, "Pattern");
            setShot.logoGroup = ImagesGroup(setShot.gameObject, "Logo");

            Minigame minigame = scene.minigame = Add<Minigame>(root, "Minigame");
            var init = Add<InitializationPhase>(minigame.gameObject, "Initialization");
            var countdown = Add<CountDownPhase>(minigame.gameObject, "CountDown");
            var gameplay = Add<GameplayPhase>(minigame.gameObject, "Gameplay");
            var score = Add<TScorePhase>(minigame.gameObject, "Score");
            // Score's next state is CountDown, not Initialization, so repeating a game or starting
            // a new round goes back through the countdown without reloading the ponies.
            Set(minigame, "initialPhase", init);
            Set(init, "nextState", countdown);
            Set(countdown, "nextState", gameplay);
            Set(gameplay, "nextState", score);
            Set(score, "nextState", countdown);
            init.minigame = countdown.minigame = gameplay.minigame = score.minigame = minigame;
            // Both cameras start inactive. The game mode decides which one is turned on: the
            // single camera for one player, the multiplayer camera for two.
            scene.singleCamera = Child(minigame.gameObject, "SingleCamera", false);
            scene.multiplayerCamera = Child(minigame.gameObject, "MultiplayerCamera", false);
            Set(minigame, "singlePlayerCams", new List<GameObject> { scene.singleCamera });
            Set(minigame, "multiplayerCams", new List<GameObject> { scene.multiplayerCamera });
            Transform ponies = Child(minigame.gameObject, "Ponies").transform;
            Set(minigame, "parentOfPonies", ponies);
            Set(minigame, "parentsOfPonies", new[] { Child(ponies.gameObject, "P1").transform, Child(ponies.gameObject, "P2").transform });
            minigame.ponies = new MinigamePJMinigamePonyArranger();
            foreach (MinigamePJ pj in new[] { MinigamePJ.Sunny, MinigamePJ.Hitch })
            {
                // ponyName values are the terms that Terms defines, "Ponies/Sunny" and
                // "Ponies/Hitch".
                minigame.ponies[pj] = new MinigamePony { ponyPrefab = new AssetReference(Pony<TStates, THerding>(holder, pj.ToString())), ponyName = "Ponies/" + pj };
            }

            countdown.sequenceNode = Add<SequenceNode>(countdown.gameObject, "CountDownSequence");
            scene.countdown = Add<MinigameCountDownNode>(countdown.sequenceNode.gameObject, "CountDownNode");
            scene.countdown.timer = Add<HerdingTimer>(scene.countdown.gameObject, "Timer");
            scene.countdown.timer.timeText = Text(scene.countdown.timer.gameObject, "Text");
            // The countdown timer and sequence start inactive. The first game test waits for the
            // countdown node to become active in the hierarchy, with the timer showing "3".
            scene.countdown.timer.gameObject.SetActive(false);
            countdown.sequenceNode.gameObject.SetActive(false);

            TGame game = Add<TGame>(minigame.gameObject, "Game");
            scene.game = game;
            PlayableScene playableScene = game.gameObject.AddComponent<PlayableScene>();
            playableScene.pauseScreen = scene.pauseScreen;
            // inputs[0] and inputs[1] are the inputs the tests expect the first and second ponies
            // to receive.
            playableScene.inputs.Add(Add<LevelInput>(root, "Player1Input"));
            playableScene.inputs.Add(Add<LevelInput>(root, "Player2Input"));
            minigame.playableScene = game.playableScene = playableScene;
            game.audioSource = game.gameObject.AddComponent<AudioSource>();
            // 60000 samples at 1000 Hz make 60 seconds of music, longer than any round duration
            // used here, so the music is still playing when the tests check it.
            game.audioSource.clip = AudioClip.Create("Music", 60000, 1, 1000, false);
            init.minigameBase = game;
            Set(countdown, "minigameBase", game);
            Set(gameplay, "minigameBase", game);
            Set(score, "minigameBase", game);
            gameplay.setShotScreen = setShot;
            Set(score, "setShotScreen", setShot);
            Set(game, "minigamePhase", gameplay);
            scene.gui = Gui(game.gameObject);
            Set(game, "gui", scene.gui);
            // The two sequence nodes the game uses are added inactive.
            foreach (string node in new[] { "changePhaseSequenceNode", "initPhaseSequenceNode" })
            {
                Set(game, node, Scenes.Add<SequenceNode>(game.gameObject, node, false));
            }

            score.sequenceNode = Add<SequenceNode>(score.gameObject, "ScoreSequence");
            score.sequenceNode.gameObject.SetActive(false);
            ScoreScreen scoreScreen = scene.scoreScreen = score.scoreScreen = Add<ScoreScreen>(score.gameObject, "ScoreScreen");
            scoreScreen.scoreP1Text = Text(scoreScreen.gameObject, "P1");
            scoreScreen.scoreP2Text = Text(scoreScreen.gameObject, "P2");
            scoreScreen.magicBitsText = Text(scoreScreen.gameObject, "Bits");
            // Bronze, silver and gold are stored in this order. The number of active stars is the
            // star count a test checks.
            scoreScreen.stars = new[] { Child(scoreScreen.gameObject, "Bronze", false), Child(scoreScreen.gameObject, "Silver", false), Child(scoreScreen.gameObject, "Gold", false) };
            scoreScreen.scoresDataObject = scene.scores;
            return scene;
        }

        /// <summary>
        /// Star thresholds are 10, 30 and 60, with rewards of 5, 10 and 20 bits. Scores are saved
        /// under keyId. In the score test the bits are the sum of every reached reward, so 45
        /// reaches silver and gives 5 + 10 = 15.
        /// </summary>
        static MinigameStarScoreInfo Stars(string key)
        {
            var stars = ScriptableObject.CreateInstance<MinigameStarScoreInfo>();
            stars.keyId = key;
            stars.bronzeScore = new MinigameStarScoreInfo.StarScoreInfo { score = 10, magicBitsReward = 5 };
            stars.silverScore = new MinigameStarScoreInfo.StarScoreInfo { score = 30, magicBitsReward = 10 };
            stars.goldScore = new MinigameStarScoreInfo.StarScoreInfo { score = 60, magicBitsReward = 20 };
            return stars;
        }

        /// <summary>
        /// Writes a language file with English and the two pony terms into dataFolder and points
        /// the I2 LocalizationManager at it. This runs before the scene is built, so the pony names
        /// can be localized.
        /// </summary>
        void Terms()
        {
            string path = Path.Combine(dataFolder, "I2Languages.json");
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(path, "{\"languages\":[{\"name\":\"English\",\"code\":\"en\"}],\"terms\":{\"Ponies/Sunny\":[\"Sunny\"],\"Ponies/Hitch\":[\"Hitch\"]}}");
            I2.Loc.LocalizationManager.sourcePath = path;
        }

        class Bunnies
        {
            public Scene scene;
            public HerdingBunniesMinigame game;
            public BunnyYard yard;
            public BunnyYardExit yardExit;
            public BunniesPumpkin pumpkin;
            public BunnyHole[] holes;
        }

        /// <summary>
        /// Creates the inactive prefab holder and the inactive scene root, builds the shared frame,
        /// and adds the bunny game. The bunny game has one yard position North at z = 4, two
        /// inactive holes at x = 3 (East) and x = -3 (West) with z = -3, one pumpkin, and the
        /// scoring, combo and round settings. The root is activated last, so every reference is set
        /// before the components start.
        /// </summary>
        Bunnies BuildBunnies(int players, float duration, params Dictionary<string, object>[] rounds)
        {
            Terms();
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var root = new GameObject("HerdingBunnies");
            root.SetActive(false);
            var bunnies = new Bunnies();
            bunnies.scene = Build<HerdingBunniesMinigame, HerdingScorePhase, Character.HerdingBunniesStates, HerdingBunniesCharacter>(root, holder, players);
            HerdingBunniesMinigame game = bunnies.game = (HerdingBunniesMinigame)bunnies.scene.game;
            GameObject go = game.gameObject;
            // One second between time up and the end phase.
            Set(game, "timeToEnd", 1f);
            Set(game, "bunnyPrefab", new AssetReference(BunnyPrefab(holder)));
            Set(game, "floors", new[] { Child(go, "Floor").transform });
            YardSet yards = Add<YardSet>(go, "Yards");
            yards.yard = bunnies.yard = Add<BunnyYard>(yards.gameObject, "Yard");
            Set(yards.yard, "pointToExit", Child(yards.yard.gameObject, "PointToExit").transform);
            yards.yardExit = bunnies.yardExit = Add<BunnyYardExit>(yards.gameObject, "YardExit");
            yards.yardPositions = Add<YardPositions>(yards.gameObject, "Positions");
            YardPosition north = Add<YardPosition>(yards.yardPositions.gameObject, "North");
            Set(north, "position", HerdingMinigames_Positions.North);
            north.transform.position = new Vector3(0f, 0f, 4f);
            north.fence = Child(north.gameObject, "Fence");
            north.collider = north.gameObject.AddComponent<BoxCollider>();
            yards.yardPositions.positions = new[] { north };
            Set(game, "yards", yards);
            Set(game, "bunniesParent", Child(go, "Bunnies").transform);
            BunnyMudsPositions muds = Add<BunnyMudsPositions>(go, "Muds");
            Set(muds, "mudPositions", new BunnyMudSelector[0]);
            Set(game, "mudPositions", muds);
            BunnyHolesPositions holes = Add<BunnyHolesPositions>(go, "Holes");
            bunnies.holes = new BunnyHole[2];
            for (int i = 0; i < 2; i++)
            {
                BunnyHole hole = bunnies.holes[i] = Add<BunnyHole>(holes.gameObject, "Hole" + i);
                hole.transform.position = new Vector3(i == 0 ? 3f : -3f, 0f, -3f);
                Set(hole, "position", i == 0 ? HerdingMinigames_Positions.East : HerdingMinigames_Positions.West);
                Set(hole, "detectionArea", hole.gameObject.AddComponent<SphereCollider>());
                Set(hole, "groundParticles", hole.gameObject.AddComponent<ParticleSystem>());
                Set(hole, "audioSource", hole.gameObject.AddComponent<AudioSource>());
                Set(hole, "holeIn", Clips("HoleIn"));
                Set(hole, "holeOut", Clips("HoleOut"));
                // Holes start inactive. The hole test expects both active once its round has
                // bunnyHoles set.
                hole.gameObject.SetActive(false);
            }
            Set(holes, "bunnyHolePositions", bunnies.holes);
            Set(game, "bunnyHolePositions", holes);
            bunnies.pumpkin = Add<BunniesPumpkin>(go, "Pumpkin");
            bunnies.pumpkin.gameObject.AddComponent<SphereCollider>();
            Set(bunnies.pumpkin, "rigidBody", bunnies.pumpkin.gameObject.AddComponent<Rigidbody>());
            Set(game, "pumpkins", new[] { bunnies.pumpkin });
            Set(game, "bunnyScore", 10);
            Set(game, "bunnySpecialScore", 25);
            // A pumpkin through the yard adds 5 seconds. The clamp test shows the timer never goes
            // above the round duration.
            Set(game, "pumpkinExtraTime", 5);
            Set(game, "maxTimeBetweenPointsForBonus", 2f);
            // Two scorings in a row, each within 2 seconds of the last, double the second one. For
            // example, 10 for the first bunny and then 10 × 2 = 20 gives the 30 the bunny test
            // expects.
            Set(game, "bonusLimits", new List<HerdingBunniesMinigame.BonusLimit> { new HerdingBunniesMinigame.BonusLimit { numberOfBunnys = 2, bonusModifier = 2 } });
            Set(game, "bunnyIn", Clips("BunnyIn"));
            game.startScoreInfo = Stars("bunnies");
            foreach (string clip in new[] { "nextRound", "pumpkinIn", "transition" })
            {
                Set(game, clip, Clips(clip)[0]);
            }
            Set(game, "roundsDuration", duration);
            // The number of rounds to play in order matches the number of rounds passed in.
            Set(game, "numberOfRoundsInOrder", rounds.Length);
            Set(game, "roundsPrefabs", Rounds(typeof(HerdingBunniesMinigame), "HerdingBunniesRoundInfo", rounds));
            // Every pony in the holder that has the bunny herding component gets its herding
            // clips.
            foreach (Transform pony in holder.transform)
            {
                if (pony.GetComponent<HerdingBunniesCharacter>())
                {
                    Set(pony.GetComponent<HerdingBunniesCharacter>(), "herding", Clips("Herding"));
                }
            }
            root.SetActive(true);
            return bunnies;
        }

        /// <summary>
        /// Turns (field, value) pairs into a dictionary for Rounds. A repeated field name keeps its
        /// last value.
        /// </summary>
        static Dictionary<string, object> Round(params (string field, object value)[] fields)
        {
            var round = new Dictionary<string, object>();
            foreach (var (field, value) in fields)
            {
                round[field] = value;
            }
            return round;
        }

        /// <summary>
        /// Gives the pony a forward velocity of 3 and delivers OnTriggerEnter with the animal's
        /// collider, the way a physics contact would. The clamp test uses 0.5 and expects no
        /// herding, so the speed matters here.
        /// </summary>
        static void Herd(MLPCharacter pony, Component animal)
        {
            pony.bodyController.body.velocity = new Vector3(0f, 0f, 3f);
            pony.gameObject.SendMessage("OnTriggerEnter", animal.GetComponent<Collider>());
        }

        /// <summary>
        /// One player, one 3-second round with one bunny. The pony loads under the ponies' parent
        /// with input 0, in adventure mode on the single camera. The countdown shows 3 and keeps
        /// the game inactive. Gameplay then shows the HUD, plays the music and spawns the bunny. At
        /// time up the pony waits, the score screen reads 0 and the score is saved under "bunnies".
        /// Repeat runs the set shot, hides the bunny, and returns through the countdown with one
        /// new bunny.
        /// </summary>
        [Fact]
        public void AMinigameRunsItsPhasesFromTheLoadedPonyToTheScoreScreen()
        {
            Bunnies bunnies = BuildBunnies(1, 3f, Round(("numOfBunnies", 1)));
            Scene scene = bunnies.scene;
            // The null-conditional check keeps polling while Characters is still null.
            Until(() => scene.minigame.Characters?.Count == 1);
            MLPCharacter pony = scene.minigame.Characters[0];
            Assert.Equal("Player_Sunny", pony.name);
            Assert.Same(scene.minigame.GetParentOfPonies(), pony.transform.parent);
            Assert.Same(scene.game.playableScene.inputs[0], pony.input);
            Assert.Equal(MinigamePlayersType.adventure, scene.game.Mode);
            Assert.True(scene.singleCamera.activeSelf);
            Assert.False(scene.multiplayerCamera.activeSelf);

            Until(() => scene.countdown.gameObject.activeInHierarchy);
            Assert.Equal("3", scene.countdown.timer.timeText.text);
            Assert.False(bunnies.game.active);
            Until(() => bunnies.game.active);
            Until(() => scene.gui.gui.activeSelf);
            Assert.False(scene.countdown.gameObject.activeInHierarchy);
            Assert.True(scene.game.audioSource.isPlaying);
            Assert.Single(bunnies.game.bunnies);
            Assert.Equal("3", scene.gui.timers[0].timeText.text);
            Assert.Equal("0", scene.gui.points[0].pointsText.text);
            Assert.True(scene.pauseScreen.enabled);

            Until(() => scene.gui.timeUpSign.activeSelf);
            Assert.IsType<Character.Waiting>(pony.bodyController.states.current);
            Until(() => scene.scoreScreen.scoreP1Text.text == "0");
            Assert.False(scene.gui.gui.activeSelf);
            Assert.False(scene.game.audioSource.isPlaying);
            Assert.False(scene.setShot.animationEventCallbacks.animator.GetBool("in"));
            Assert.Equal("0", scene.scoreScreen.magicBitsText.text);
            Assert.Equal(SceneManager.GetActiveScene().name, BaseSystem.Get().gameSession.minigameSession.scene);
            // "bunnies" is the keyId from Stars. The value saved under it is a dictionary holding
            // score.
            Assert.Equal(0, MiniJSON.Json.GetInt((Dictionary<string, object>)scene.scores.data["bunnies"], "score"));

            Bunny bunny = bunnies.game.bunnies[0];
            // Repeat raises the set shot first. The next countdown waits until OnScreenShotIn is
            // delivered.
            scene.scoreScreen.OnRepeatButtonClicked();
            Assert.True(scene.setShot.animationEventCallbacks.animator.GetBool("in"));
            Assert.False(bunny.gameObject.activeSelf);
            scene.setShot.gameObject.SendMessage("OnScreenShotIn");
            Until(() => scene.countdown.gameObject.activeInHierarchy);
            Until(() => scene.gui.gui.activeSelf);
            Assert.Single(bunnies.game.bunnies);
            Assert.True(scene.game.audioSource.isPlaying);
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// A 30-second round runs with its music. Toggling pause off and on stops and resumes the
        /// music. After the time scaler is paused, confirming exit releases the pony's asset handle
        /// at once and later returns to Town, the previous scene.
        /// </summary>
        [Fact]
        public void PauseHoldsTheMusicAndExitReleasesThePonyAndReturnsToThePreviousScene()
        {
            Bunnies bunnies = BuildBunnies(1, 30f, Round(("numOfBunnies", 1)));
            Scene scene = bunnies.scene;
            Until(() => scene.game.audioSource.isPlaying);
            // Thirty extra frames of playback pass before pausing.
            Frames(30);

            scene.pauseScreen.onPauseToggled(true);
            Assert.False(scene.game.audioSource.isPlaying);
            scene.pauseScreen.onPauseToggled(false);
            Assert.True(scene.game.audioSource.isPlaying);

            AssetReference pony = scene.minigame.ponies[MinigamePJ.Sunny].ponyPrefab;
            BaseSystem.Get().timeScaler.Pause();
            scene.pauseScreen.onExitConfirmed();
            Assert.False(pony.OperationHandle.IsValid());
            Until(() => SceneManager.GetActiveScene().name == "Town");
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// Two players, two rounds. Mode is multiplayer, and both ponies load in order with the
        /// second input and player index 1. The multiplayer camera, the second points display and
        /// Hitch's portrait are shown, and the second timer reads the 30-second duration. Player 0
        /// scores a bunny for 10. Player 1 scores the next one for 20, which is bunnyScore 10
        /// doubled by the two-bunny combo. The score screen carries both totals.
        /// </summary>
        [Fact]
        public void InMultiplayerBothPoniesJoinAndTheSecondPlayerHudShows()
        {
            Bunnies bunnies = BuildBunnies(2, 30f, Round(("numOfBunnies", 2)), Round(("numOfBunnies", 1)));
            Scene scene = bunnies.scene;
            Until(() => scene.gui.gui.activeSelf);

            Assert.Equal(MinigamePlayersType.multiplayer, scene.game.Mode);
            Assert.Equal(new[] { "Player_Sunny", "Player_Hitch" }, scene.minigame.Characters.ConvertAll(c => c.name));
            Assert.Same(scene.game.playableScene.inputs[1], scene.minigame.Characters[1].input);
            Assert.Equal(1, scene.minigame.Characters[1].GetComponent<HerdingBunniesCharacter>().playerIndex);
            Assert.True(scene.multiplayerCamera.activeSelf);
            Assert.True(scene.gui.points[1].gameObject.activeSelf);
            Assert.Equal("Hitch", scene.gui.playerPortraits[1].sprite.name);
            Assert.Equal("30", scene.gui.timers[1].timeText.text);

            for (int player = 0; player < 2; player++)
            {
                // Both passes read index 0. Each pass is expected to score a different one of the
                // round's two bunnies.
                Bunny bunny = bunnies.game.bunnies[0];
                Herd(scene.minigame.Characters[player], bunny);
                bunnies.yard.gameObject.SendMessage("OnTriggerEnter", bunny.GetComponent<Collider>());
                bunnies.yardExit.gameObject.SendMessage("OnTriggerEnter", bunny.GetComponent<Collider>());
            }
            Assert.Equal("10", scene.gui.points[0].pointsText.text);
            Assert.Equal("20", scene.gui.points[1].pointsText.text);
            // Delivering the set shot's in event starts round two. Until then waits out that round
            // until the score screen shows player 2's total.
            scene.setShot.gameObject.SendMessage("OnScreenShotIn");
            Until(() => scene.scoreScreen.scoreP2Text.text == "20");
            Assert.Equal("10", scene.scoreScreen.scoreP1Text.text);
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// One player. Round one has two bunnies and a pumpkin; round two has one special bunny.
        /// After 6 seconds the pumpkin adds 5 seconds. Herding goes RoamState → HerdingState →
        /// ExitingState and then scores: 10, then 30 with the x2 combo. Round two removes the
        /// pumpkin and starts the pony walking. The final 30 reaches silver but not gold, for 5 +
        /// 10 = 15 bits.
        /// </summary>
        [Fact]
        public void HerdedBunniesScoreWithTheComboPumpkinsAddTimeAndTheTimerEndsTheGame()
        {
            Bunnies bunnies = BuildBunnies(1, 20f, Round(("numOfBunnies", 2), ("numOfPumpkins", 1)), Round(("numOfSpecialBunnies", 1)));
            Scene scene = bunnies.scene;
            HerdingBunniesMinigame game = bunnies.game;
            Until(() => scene.gui.gui.activeSelf);
            MLPCharacter pony = scene.minigame.Characters[0];
            Assert.Equal(2, game.bunnies.Count);
            Assert.True(bunnies.pumpkin.gameObject.activeSelf);
            Assert.True(scene.gui.yardArrows[0].activeSelf);
            Assert.False(scene.gui.yardArrows[2].activeSelf);

            // Waiting 6 seconds takes the timer from 20 to about 14, which leaves room below the
            // 20-second cap for the pumpkin's +5 to show up in full.
            Seconds(6f);
            int before = int.Parse(scene.gui.timers[0].timeText.text);
            Collider pumpkin = bunnies.pumpkin.GetComponent<Collider>();
            bunnies.yard.gameObject.SendMessage("OnTriggerEnter", pumpkin);
            bunnies.yardExit.gameObject.SendMessage("OnTriggerEnter", pumpkin);
            Assert.False(bunnies.pumpkin.gameObject.activeSelf);
            Assert.True(scene.gui.pumpkinSign.activeSelf);
            Assert.Equal(before + 5, int.Parse(scene.gui.timers[0].timeText.text));

            Bunny first = game.bunnies[0];
            Bunny second = game.bunnies[1];
            Herd(pony, first);
            Assert.Equal("HerdingState", first.FSM.CurrentState.StateID);
            bunnies.yard.gameObject.SendMessage("OnTriggerEnter", first.GetComponent<Collider>());
            Assert.Equal("ExitingState", first.FSM.CurrentState.StateID);
            bunnies.yardExit.gameObject.SendMessage("OnTriggerEnter", first.GetComponent<Collider>());
            Assert.Equal("10", scene.gui.points[0].pointsText.text);
            Assert.False(first.gameObject.activeSelf);

            Herd(pony, second);
            bunnies.yard.gameObject.SendMessage("OnTriggerEnter", second.GetComponent<Collider>());
            bunnies.yardExit.gameObject.SendMessage("OnTriggerEnter", second.GetComponent<Collider>());
            Assert.Equal("30", scene.gui.points[0].pointsText.text);
            Assert.Equal("x2", scene.gui.bunnyComboText.text);
            Assert.True(scene.gui.nextRoundSign.activeSelf);
            Assert.IsType<Character.Waiting>(pony.bodyController.states.current);
            Assert.True(scene.setShot.animationEventCallbacks.animator.GetBool("in"));

            scene.setShot.gameObject.SendMessage("OnScreenShotIn");
            Frames(2);
            // Assert.Single also returns the one bunny, which round two's numOfSpecialBunnies made
            // special.
            Bunny special = Assert.Single(game.bunnies);
            Assert.True(special.Special);
            Assert.IsType<Character.Walking>(pony.bodyController.states.current);
            Assert.True(scene.gui.goSign.activeSelf);
            Assert.False(bunnies.pumpkin.gameObject.activeSelf);

            Until(() => scene.gui.timeUpSign.activeSelf);
            Until(() => scene.scoreScreen.scoreP1Text.text == "30");
            Assert.True(scene.scoreScreen.stars[1].activeSelf);
            Assert.False(scene.scoreScreen.stars[2].activeSelf);
            Assert.Equal("15", scene.scoreScreen.magicBitsText.text);
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// A roaming bunny that reaches the yard on its own stays in RoamState, and so does one
        /// touched by a pony moving at only 0.5. A pumpkin reaching the exit at the start of the
        /// round leaves the timer at 20, because the extra time cannot go above the round duration.
        /// </summary>
        [Fact]
        public void ABunnyOnlyLeavesThroughTheYardWhileHerdedAndAPumpkinCannotPassTheClampedTime()
        {
            Bunnies bunnies = BuildBunnies(1, 20f, Round(("numOfBunnies", 1), ("numOfPumpkins", 1)));
            Scene scene = bunnies.scene;
            Until(() => scene.gui.gui.activeSelf);
            Bunny bunny = bunnies.game.bunnies[0];

            bunnies.yard.gameObject.SendMessage("OnTriggerEnter", bunny.GetComponent<Collider>());
            Assert.Equal("RoamState", bunny.FSM.CurrentState.StateID);
            scene.minigame.Characters[0].bodyController.body.velocity = new Vector3(0f, 0f, 0.5f);
            scene.minigame.Characters[0].gameObject.SendMessage("OnTriggerEnter", bunny.GetComponent<Collider>());
            Assert.Equal("RoamState", bunny.FSM.CurrentState.StateID);

            Collider pumpkin = bunnies.pumpkin.GetComponent<Collider>();
            bunnies.yardExit.gameObject.SendMessage("OnTriggerEnter", pumpkin);
            Frames(2);
            Assert.Equal("20", scene.gui.timers[0].timeText.text);
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// With bunnyHoles on, both holes are active and hole 0 leads to hole 1. Once the cooldown
        /// allows it, a bunny touching hole 0 enters HoleState and turns toward the hole. The
        /// OnHole event plays the hole's particles. The bunny then moves to hole 1, and
        /// ChangeToRoam puts it back in RoamState with the cooldown restarted, so touching hole 1
        /// does nothing.
        /// </summary>
        [Fact]
        public void ABunnyTouchingAHoleJumpsInFacingItAndComesOutOfTheLinkedHole()
        {
            Bunnies bunnies = BuildBunnies(1, 20f, Round(("numOfBunnies", 1), ("bunnyHoles", true)));
            Until(() => bunnies.scene.gui.gui.activeSelf);
            Assert.True(bunnies.holes[0].gameObject.activeSelf && bunnies.holes[1].gameObject.activeSelf);
            Assert.Same(bunnies.holes[1], bunnies.holes[0].Target);
            Bunny bunny = bunnies.game.bunnies[0];
            GameObject model = bunny.GetComponentInChildren<BunnyAnimatorController>().gameObject;

            Until(() => bunny.CanUseHole);
            bunny.transform.position = new Vector3(0f, 0f, -3f);
            bunny.transform.forward = Vector3.forward;
            bunny.gameObject.SendMessage("OnTriggerEnter", bunnies.holes[0].GetComponent<Collider>());
            Assert.Equal("HoleState", bunny.FSM.CurrentState.StateID);
            Frames(10);
            // Hole 0 is at (3, 0, -3) and the bunny is at (0, 0, -3), so facing the hole means
            // facing +x. The bunny is expected within 30 degrees of that after 10 frames.
            Assert.True(Vector3.Angle(Vector3.right, bunny.transform.forward) < 30f);
            // Animation events are replayed by name through the remapper on the model.
            model.SendMessage("Remap", "OnHole");
            Assert.True(bunnies.holes[0].GetComponent<ParticleSystem>().isPlaying);

            Until(() => bunny.transform.position == bunnies.holes[1].transform.position);
            Frames(2);
            model.SendMessage("Remap", "ChangeToRoam");
            Assert.Equal("RoamState", bunny.FSM.CurrentState.StateID);
            Assert.False(bunny.CanUseHole);
            bunny.gameObject.SendMessage("OnTriggerEnter", bunnies.holes[1].GetComponent<Collider>());
            Assert.Equal("RoamState", bunny.FSM.CurrentState.StateID);
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// Holds the crab scene and the In and Out triggers of the lair and yard entrances, which
        /// tests fire directly.
        /// </summary>
        class Crabs
        {
            public Scene scene;
            public HerdingCrabsMinigame game;
            public CrabLairEntrance lair;
            public BunnyYardEntrance yard;
            public CrabsPumpkin pumpkin;
            public ChildTrigger lairIn, lairOut, yardIn, yardOut;
        }

        /// <summary>
        /// A ChildTrigger with a Rigidbody and a BoxCollider.
        /// </summary>
        static ChildTrigger Trigger(GameObject parent, string name)
        {
            ChildTrigger trigger = Add<ChildTrigger>(parent, name);
            trigger.gameObject.AddComponent<Rigidbody>();
            trigger.gameObject.AddComponent<BoxCollider>();
            return trigger;
        }

        /// <summary>
        /// Collects component T from direct children only, in sibling order. Inactive children are
        /// skipped, so scored animals that were deactivated drop out of the list.
        /// </summary>
        static List<T> Components<T>(Transform parent) where T : Component
        {
            var list = new List<T>();
            foreach (Transform child in parent)
            {
                if (child.gameObject.activeSelf && child.GetComponent<T>())
                {
                    list.Add(child.GetComponent<T>());
                }
            }
            return list;
        }

        /// <summary>
        /// One player. Exits are built at North and South, with a crab lair and a bunny yard that
        /// each have In and Out triggers. There are no holes or muds, and one pumpkin. A crab
        /// scores 10, a bunny 5 and a special bunny 15. Special crabs add 3 seconds and pumpkins
        /// add 5. Two crabs in a row double the second crab's score, while bunnies have no combo.
        /// The root is activated last.
        /// </summary>
        Crabs BuildCrabs(float duration, params Dictionary<string, object>[] rounds)
        {
            Terms();
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var root = new GameObject("HerdingCrabs");
            root.SetActive(false);
            var crabs = new Crabs();
            crabs.scene = Build<HerdingCrabsMinigame, HerdingCrabsScorePhase, Character.HerdingCrabsStates, HerdingCrabsCharacter>(root, holder, 1);
            HerdingCrabsMinigame game = crabs.game = (HerdingCrabsMinigame)crabs.scene.game;
            GameObject go = game.gameObject;
            Set(game, "timeToEnd", 1f);
            Set(game, "crabPrefab", new AssetReference(CrabPrefab(holder)));
            Set(game, "bunnyPrefab", new AssetReference(BunnyPrefab(holder)));
            Set(game, "floor", Child(go, "Floor").transform);
            Set(game, "crabs", Child(go, "Crabs").transform);
            Set(game, "bunnies", Child(go, "Bunnies").transform);

            HerdingCrabs_Exits exits = Add<HerdingCrabs_Exits>(go, "Exits");
            var positions = new List<ExitPosition>();
            foreach (HerdingMinigames_Positions side in new[] { HerdingMinigames_Positions.North, HerdingMinigames_Positions.South })
            {
                ExitPosition position = Add<ExitPosition>(exits.gameObject, side.ToString());
                Set(position, "position", side);
                position.entrance = Child(position.gameObject, "Closed");
                position.collider = position.gameObject.AddComponent<BoxCollider>();
                positions.Add(position);
            }
            Set(exits, "positions", positions.ToArray());
            CrabLair lair = Add<CrabLair>(exits.gameObject, "CrabLair");
            crabs.lair = Add<CrabLairEntrance>(lair.gameObject, "Entrance");
            Set(lair, "entrance", crabs.lair);
            Set(crabs.lair, "entranceChildTrigger", crabs.lairIn = Trigger(crabs.lair.gameObject, "In"));
            Set(crabs.lair, "exitChildTrigger", crabs.lairOut = Trigger(crabs.lair.gameObject, "Out"));
            Set(crabs.lair, "exitPoint", Child(crabs.lair.gameObject, "ExitPoint").transform);
            Set(crabs.lair, "auxiliarExitPoint", Child(crabs.lair.gameObject, "AuxiliarPoint").transform);
            Set(exits, "crabLair", lair);
            Crab_BunnyYard yard = Add<Crab_BunnyYard>(exits.gameObject, "BunnyYard");
            crabs.yard = Add<BunnyYardEntrance>(yard.gameObject, "Entrance");
            Set(yard, "entrance", crabs.yard);
            Set(crabs.yard, "entranceChildTrigger", crabs.yardIn = Trigger(crabs.yard.gameObject, "In"));
            Set(crabs.yard, "exitChildTrigger", crabs.yardOut = Trigger(crabs.yard.gameObject, "Out"));
            Set(crabs.yard, "exitPoint", Child(crabs.yard.gameObject, "ExitPoint").transform);
            Set(exits, "bunnyYard", yard);
            Set(game, "herdingCrabsExits", exits);

            BunnyHolesPositions holes = Add<BunnyHolesPositions>(go, "Holes");
            Set(holes, "bunnyHolePositions", new BunnyHole[0]);
            Set(game, "bunnyHolePositions", holes);
            CrabsMudsPositions muds = Add<CrabsMudsPositions>(go, "Muds");
            Set(muds, "mudPositions", new CrabsMudSelector[0]);
            Set(game, "mudPositions", muds);
            CrabsPumpkinsPositions pumpkins = Add<CrabsPumpkinsPositions>(go, "Pumpkins");
            crabs.pumpkin = Add<CrabsPumpkin>(pumpkins.gameObject, "Pumpkin");
            crabs.pumpkin.gameObject.AddComponent<SphereCollider>();
            Set(crabs.pumpkin, "rigidBody", crabs.pumpkin.gameObject.AddComponent<Rigidbody>());
            Set(pumpkins, "pumpkins", new[] { crabs.pumpkin });
            Set(game, "pumpkinPositions", pumpkins);

            Set(game, "crabScore", 10);
            Set(game, "bunnyScore", 5);
            Set(game, "bunnySpecialScore", 15);
            Set(game, "crabSpecialExtraTime", 3);
            Set(game, "pumpkinExtraTime", 5);
            Set(game, "maxTimeBetweenPointsForCrabsBonus", 2f);
            Set(game, "maxTimeBetweenPointsForBunniesBonus", 2f);
            Set(game, "crabsBonusLimits", new List<HerdingCrabsMinigame.BonusLimit> { new HerdingCrabsMinigame.BonusLimit { numberOfAnimals = 2, bonusModifier = 2 } });
            // An empty list, so a bunny never gets a combo. In the crab test the bunny adds a
            // plain 5, taking 30 to 35.
            Set(game, "bunniesBonusLimits", new List<HerdingCrabsMinigame.BonusLimit>());
            Set(game, "bunnyIn", Clips("BunnyIn"));
            Set(game, "crabIn", Clips("CrabIn"));
            foreach (string clip in new[] { "nextRound", "pumpkinIn", "timends", "transition" })
            {
                Set(game, clip, Clips(clip)[0]);
            }
            game.scoreInfos = Stars("crabs");
            Set(game, "roundsDuration", duration);
            Set(game, "numberOfRoundsInOrder", rounds.Length);
            Set(game, "roundsPrefabs", Rounds(typeof(HerdingCrabsMinigame), "HerdingCrabsRoundInfo", rounds));
            foreach (Transform pony in holder.transform)
            {
                if (pony.GetComponent<HerdingCrabsCharacter>())
                {
                    Set(pony.GetComponent<HerdingCrabsCharacter>(), "herdingCrab", Clips("HerdingCrab"));
                    Set(pony.GetComponent<HerdingCrabsCharacter>(), "herdingBunny", Clips("HerdingBunny"));
                }
            }
            root.SetActive(true);
            return crabs;
        }

        /// <summary>
        /// Round one has a crab, a special crab, a bunny and a pumpkin; round two has one crab. The
        /// pumpkin through the lair adds 5 seconds after 6 have passed: 20 - 6 + 5 = 19. The two
        /// chained crabs score 10 + 20 = 30 with the combo, and the bunny through the yard makes
        /// 35. That total earns 15 bits and is saved under "crabs".
        /// </summary>
        [Fact]
        public void CrabsChainedToTheLairAndBunniesHerdedToTheYardScoreUntilTheTimerEnds()
        {
            Crabs crabs = BuildCrabs(20f, Round(("numOfCrabs", 1), ("numOfSpecialCrabs", 1), ("numOfBunnies", 1), ("numOfPumpkins", 1)), Round(("numOfCrabs", 1)));
            Scene scene = crabs.scene;
            Until(() => scene.gui.gui.activeSelf);
            // Two more frames pass after the HUD shows before the spawned crabs are collected.
            Frames(2);
            MLPCharacter pony = scene.minigame.Characters[0];
            HerdingCrabsCharacter herder = pony.GetComponent<HerdingCrabsCharacter>();
            List<Crab> inGame = Components<Crab>(crabs.game.transform.Find("Crabs"));
            Assert.Equal(2, inGame.Count);
            Crab crab = inGame.Find(c => !c.Special);
            Crab special = inGame.Find(c => c.Special);
            Assert.Equal(2f, special.GetComponent<NavMeshAgent>().speed);
            Bunny bunny = Assert.Single(Components<Bunny>(crabs.game.transform.Find("Bunnies")));
            Assert.NotEqual(crabs.lair.Position, crabs.yard.Position);

            Seconds(6f);
            Collider pumpkin = crabs.pumpkin.GetComponent<Collider>();
            crabs.lairIn.gameObject.SendMessage("OnTriggerEnter", pumpkin);
            crabs.lairOut.gameObject.SendMessage("OnTriggerEnter", pumpkin);
            Assert.False(crabs.pumpkin.gameObject.activeSelf);
            Assert.True(scene.gui.pumpkinSign.activeSelf);
            Assert.Equal(crabs.lair.transform.position, scene.gui.pumpkinSignMarker.position);
            Assert.Equal("19", scene.gui.timers[0].timeText.text);

            // Herding the plain crab first makes it follow the herder. The special crab then joins
            // behind it, and its speed rises to 6 while following.
            Herd(pony, crab);
            Herd(pony, special);
            Assert.Same(crab, herder.crabFollower);
            Assert.Same(special, crab.CrabThatIsFollowing);
            Assert.Equal(6f, special.GetComponent<NavMeshAgent>().speed);
            // The pony entering the lair hands its chain over, leaving the herder with no
            // follower. The crabs then score as they reach the Out trigger.
            crabs.lairIn.gameObject.SendMessage("OnTriggerEnter", pony.GetComponent<Collider>());
            Assert.Null(herder.crabFollower);
            crabs.lairOut.gameObject.SendMessage("OnTriggerEnter", crab.GetComponent<Collider>());
            crabs.lairOut.gameObject.SendMessage("OnTriggerEnter", special.GetComponent<Collider>());
            Assert.Equal("30", scene.gui.points[0].pointsText.text);
            Assert.Equal("x2", scene.gui.crabComboText.text);
            Assert.False(crab.gameObject.activeSelf);

            Herd(pony, bunny);
            crabs.yardIn.gameObject.SendMessage("OnTriggerEnter", bunny.GetComponent<Collider>());
            Assert.Equal("ExitingState", bunny.FSM.CurrentState.StateID);
            crabs.yardOut.gameObject.SendMessage("OnTriggerEnter", bunny.GetComponent<Collider>());
            Assert.Equal("35", scene.gui.points[0].pointsText.text);
            Assert.True(scene.gui.nextRoundSign.activeSelf);

            scene.setShot.gameObject.SendMessage("OnScreenShotIn");
            Frames(2);
            Assert.Single(Components<Crab>(crabs.game.transform.Find("Crabs")));
            Until(() => scene.gui.timeUpSign.activeSelf);
            Until(() => scene.scoreScreen.scoreP1Text.text == "35");
            Assert.Equal("15", scene.scoreScreen.magicBitsText.text);
            Assert.Equal(35, MiniJSON.Json.GetInt((Dictionary<string, object>)scene.scores.data["crabs"], "score"));
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// Three crabs herded one after another form a chain: pony, crab 0, crab 1, crab 2. Setting
        /// the middle crab's TransformIFollow to null takes it out of the chain, so crab 0 gets
        /// crab 2 as its follower and crab 2 follows crab 0. When crab 2 also leaves, crab 0 is
        /// left with no follower.
        /// </summary>
        [Fact]
        public void ACrabLeavingTheChainHandsItsFollowerOnAndACrabWithNoFollowerLeavesCleanly()
        {
            Crabs crabs = BuildCrabs(20f, Round(("numOfCrabs", 3)));
            Until(() => crabs.scene.gui.gui.activeSelf);
            Frames(2);
            MLPCharacter pony = crabs.scene.minigame.Characters[0];
            List<Crab> inGame = Components<Crab>(crabs.game.transform.Find("Crabs"));
            foreach (Crab crab in inGame)
            {
                Herd(pony, crab);
            }
            Assert.Same(inGame[2], inGame[1].CrabThatIsFollowing);

            inGame[1].TransformIFollow = null;
            Frames(1);
            Assert.Same(inGame[2], inGame[0].CrabThatIsFollowing);
            Assert.Same(inGame[0].transform, inGame[2].TransformIFollow);

            inGame[2].TransformIFollow = null;
            Frames(2);
            Assert.Null(inGame[0].CrabThatIsFollowing);
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// Builds only the shared frame and never activates it, so the game does not run and Fill
        /// is called directly. For example, 9 gives no stars and 0 bits, 10 gives bronze and 5, 45
        /// gives silver and 15, and 60 gives gold and 35. A later 20 leaves the saved best score at
        /// 60.
        /// </summary>
        [Fact]
        public void TheScoreScreenShowsStarsAndBitsAndKeepsTheBestScore()
        {
            var root = new GameObject("Score");
            root.SetActive(false);
            // The root doubles as the prefab holder, since the ponies are never loaded here.
            Scene scene = Build<HerdingBunniesMinigame, HerdingScorePhase, Character.HerdingBunniesStates, HerdingBunniesCharacter>(root, root, 1);
            MinigameStarScoreInfo stars = Stars("bunnies");
            ScoreScreen screen = scene.scoreScreen;

            var expected = new[] { (9, 0, "0"), (10, 1, "5"), (45, 2, "15"), (60, 3, "35"), (20, 1, "5") };
            foreach (var (score, wonStars, bits) in expected)
            {
                screen.Fill(score, 0, stars);
                Assert.Equal(score.ToString(), screen.scoreP1Text.text);
                Assert.Equal(bits, screen.magicBitsText.text);
                Assert.Equal(wonStars, Array.FindAll(screen.stars, s => s.activeSelf).Length);
            }
            Assert.Equal(60, MiniJSON.Json.GetInt((Dictionary<string, object>)scene.scores.data["bunnies"], "score"));
        }
    }
}
