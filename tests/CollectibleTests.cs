/*
 * Builds a small playable zone in code and checks collectibles end to end: magic bits, pinatas,
 * popping bombs, obstacle-course pickups, rewards of bits, rollers and vanity items, achievements,
 * the magic mirror and the magic plant. BuildZone creates the pony, level, data objects,
 * collectible manager and level UI with most parts inactive. A test then adds its own objects,
 * calls Start to activate the level and run two frames, and simulates contact with Touch.
 * Persistence is checked by saving, calling Quit to reset the engine and reload PlayerPrefs, and
 * building the zone again from scratch. The static prefabs object holds inactive templates and is
 * recreated on each BuildZone.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Fenmetro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CollectibleTests : GameTest
    {
        /// <summary>
        /// Handles to one built zone; each BuildZone returns a new one, and tests rebuild it after
        /// Quit instead of reusing the old one.
        /// </summary>
        internal class Zone
        {
            public GameObject level;
            public LevelExploration exploration;
            /// <summary>
            /// Data root of the level, keyed "tutorial"; Start activates it and SaveAndQuit saves
            /// it.
            /// </summary>
            public RootDataObject root;
            /// <summary>
            /// Separate data root for data kept outside the level, holding "scores" and, in mirror
            /// tests, the customization and mirror data.
            /// </summary>
            public RootDataObject gameData;
            public DataObject zoneData;
            public DataObject scores;
            public CollectibleManager manager;
            public MLPCharacter pony;
            public LevelUI levelUI;
            /// <summary>
            /// Bits in creation order, so index i sits at x = 2i.
            /// </summary>
            public List<MagicBit> bits = new List<MagicBit>();
            public List<Pinata> pinatas = new List<Pinata>();
        }

        /// <summary>
        /// Inactive holder for templates; components on its inactive children do not run, so copies
        /// made from them start fresh.
        /// </summary>
        static GameObject prefabs;

        /// <summary>
        /// Creates a named child; active is set before parenting, and under an inactive parent such
        /// as prefabs the child stays inactive in the hierarchy either way.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static Text Label(GameObject parent, string name)
        {
            return Scenes.Add<Text>(parent, name);
        }

        /// <summary>
        /// Creates a DataObject with empty keyValues and a new onData event, and appends it to
        /// dataParent's keyValues under key, so its values sit under that key of the parent's data.
        /// </summary>
        static DataObject Data(GameObject parent, string name, DataObject dataParent, string key)
        {
            DataObject data = Scenes.Add<DataObject>(parent, name);
            data.parent = dataParent;
            data.keyValues = new DataKeyValue[0];
            data.onData = new UnityEngine.Events.UnityEvent();
            dataParent.keyValues = dataParent.keyValues.Append(new DataKeyValue { key = key, dataObject = data }).ToArray();
            return data;
        }

        /// <summary>
        /// Character trigger with a sphere trigger collider, so its object can receive the
        /// OnTriggerEnter that Touch sends.
        /// </summary>
        static CharacterTrigger Trigger(GameObject parent, string name, bool active = true)
        {
            CharacterTrigger trigger = Scenes.Add<CharacterTrigger>(parent, name, active);
            trigger.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            return trigger;
        }

        /// <summary>
        /// Simulates the pony entering a trigger by sending OnTriggerEnter directly with the pony's
        /// spine collider; no physics step is involved, and the message reaches every component on
        /// that object.
        /// </summary>
        static void Touch(Component trigger, MLPCharacter pony)
        {
            trigger.gameObject.SendMessage("OnTriggerEnter", pony.bodyController.spineCollider.GetComponent<Collider>());
        }

        static MLPCharacter Pony()
        {
            var sunny = new GameObject("Sunny");
            // The pony is assembled inactive and activated only once every part is assigned.
            sunny.SetActive(false);
            MLPCharacter pony = sunny.AddComponent<MLPCharacter>();
            pony.bodyController = sunny.AddComponent<BodyController>();
            // The body controller is disabled and gravity is off, so the pony stays where the test
            // puts it.
            pony.bodyController.enabled = false;
            pony.bodyController.body = sunny.AddComponent<Rigidbody>();
            pony.bodyController.body.useGravity = false;
            pony.bodyController.spineCollider = Child(sunny, "Spine");
            pony.bodyController.spineCollider.AddComponent<CapsuleCollider>();
            // The spine collider's CharacterCollider points back to the pony's object; this
            // collider is the one Touch passes along.
            pony.bodyController.spineCollider.AddComponent<CharacterCollider>().character = sunny;
            GameObject statesObject = Child(sunny, "States");
            var states = statesObject.AddComponent<Character.ExplorationStates>();
            states.enabled = false;
            // The exploration states get an inactive Waiting state.
            states.waiting = Child(statesObject, "Waiting", false).AddComponent<Character.Waiting>();
            pony.bodyController.states = states;
            sunny.SetActive(true);
            return pony;
        }

        static GameObject Fx()
        {
            return Child(prefabs, "Fx");
        }

        static MagicBit MagicBitPrefab()
        {
            GameObject go = Child(prefabs, "MagicBit");
            MagicBit bit = go.AddComponent<MagicBit>();
            bit.collectionTrigger = Trigger(go, "Collect");
            // The collection collider starts disabled in the template; Touch still reaches the
            // trigger because SendMessage does not depend on colliders.
            bit.collectionTrigger.GetComponent<Collider>().enabled = false;
            bit.followTrigger = Trigger(go, "Follow");
            // Private fields are filled through Scenes.Set; the template gets a kinematic body
            // without gravity, a collection effect, visuals for both collected and not-collected
            // states, a trail and a speed of 2.
            Scenes.Set(bit, "physicsCollider", go.AddComponent<SphereCollider>());
            Scenes.Set(bit, "body", go.AddComponent<Rigidbody>());
            bit.Body.isKinematic = true;
            bit.Body.useGravity = false;
            Scenes.Set(bit, "fxPrefab", Fx());
            Scenes.Set(bit, "collectedMagicBitVisual", Child(go, "Collected", false));
            Scenes.Set(bit, "notCollectedMagicBitVisual", Child(go, "NotCollected"));
            Scenes.Set(bit, "trail", Scenes.Add<TrailRenderer>(go, "Trail"));
            Scenes.Set(bit, "speed", 2f);
            bit.animator = go.AddComponent<Animator>();
            bit.shadowBlob = Child(go, "Shadow");
            bit.particlesNotCollected = Scenes.Add<ParticleSystem>(go, "Particles", false);
            return bit;
        }

        static Pinata PinataIn(GameObject parent, MagicBit bitPrefab, int bits)
        {
            // Added inactive and activated only once fully wired.
            Pinata pinata = Scenes.Add<Pinata>(parent, "Pinata", false);
            GameObject go = pinata.gameObject;
            // Placed at (5, 0, 0), five units from the pony at the origin; the ring and chase
            // checks measure from here.
            go.transform.position = new Vector3(5f, 0f, 0f);
            Scenes.Set(pinata, "body", go.AddComponent<Rigidbody>());
            Scenes.Set(pinata, "magicBitsPrefab", bitPrefab.gameObject);
            Scenes.Set(pinata, "fxPrefab", Fx());
            Scenes.Set(pinata, "collectionTrigger", Trigger(go, "Trigger"));
            var sound = Scenes.Add<AutoDestroyAudioSource>(prefabs, "PinataSound");
            sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
            // 22050 samples at 44100 Hz make a 0.5 s sound.
            sound.audioSource.clip = AudioClip.Create("pop", 22050, 1, 44100, false);
            Scenes.Set(pinata, "autoDestroyAudioSource", sound);
            Scenes.Set(pinata, "characterOnly", true);
            // The pinata holds the given number of bits; with radius 1 the test expects them
            // thrown onto a circle of that radius.
            Scenes.Set(pinata, "howManyMagicBits", bits);
            pinata.radius = 1f;
            go.SetActive(true);
            return pinata;
        }

        internal static Zone BuildZone(int bits, int pinataBits = 0)
        {
            // Each call boots again and replaces prefabs, so templates from an earlier zone are
            // not reused.
            Scenes.Boot();
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            MagicBit bitPrefab = MagicBitPrefab();

            var zone = new Zone { pony = Pony() };
            zone.level = new GameObject("Level");
            zone.level.SetActive(false);
            // NodeResources with no children, set before the level is activated.
            zone.level.AddComponent<NodeResources>().children = new NodeResources[0];
            zone.exploration = zone.level.AddComponent<LevelExploration>();
            zone.exploration.character = zone.pony;
            zone.exploration.playableScene = zone.level.AddComponent<PlayableScene>();
            // The pause screen and level input exist but stay inactive.
            zone.exploration.playableScene.pauseScreen = Scenes.Add<PauseScreen>(zone.level, "PauseScreen", false);
            zone.exploration.playableScene.inputs.Add(Scenes.Add<LevelInput>(zone.level, "LevelInput", false));
            zone.root = Scenes.Add<RootDataObject>(zone.level, "LevelExploration", false);
            zone.root.key = "tutorial";
            zone.root.keyValues = new DataKeyValue[0];
            zone.root.onData = new UnityEngine.Events.UnityEvent();
            // The level data root stays disabled and inactive until Start.
            zone.root.enabled = false;
            zone.exploration.dataObject = zone.root;
            // zoneData sits under the root's "collectibles" key and becomes the manager's data.
            zone.zoneData = Data(zone.level, "ZoneData", zone.root, "collectibles");
            zone.gameData = Scenes.Add<RootDataObject>(zone.level, "GameData", false);
            zone.gameData.keyValues = new DataKeyValue[0];
            zone.gameData.onData = new UnityEngine.Events.UnityEvent();
            // scores sits under gameData's "scores" key and feeds the level UI.
            zone.scores = Data(zone.level, "ScoresDataObject", zone.gameData, "scores");

            // Bits are copied from the template into the level 2 apart along x at z = 4; with 3
            // bits they sit at x = 0, 2 and 4.
            for (int i = 0; i < bits; i++)
            {
                MagicBit bit = Object.Instantiate(bitPrefab.gameObject, zone.level.transform).GetComponent<MagicBit>();
                bit.transform.position = new Vector3(i * 2f, 0f, 4f);
                zone.bits.Add(bit);
            }
            if (pinataBits > 0)
            {
                zone.pinatas.Add(PinataIn(zone.level, bitPrefab, pinataBits));
            }

            // The manager is added only after the bits and pinata exist; the tests expect bit
            // index 1 to carry ID 1 and the first pinata ID 0. A test that adds collectibles later
            // calls BakeIDs again.
            zone.manager = Scenes.Add<CollectibleManager>(zone.level, "CollectibleManager");
            Scenes.Set(zone.manager, "dataObject", zone.zoneData);
            var sounds = Scenes.Add<RandomSoundSelector>(zone.manager.gameObject, "BitSounds");
            Scenes.Set(sounds, "audioSource", sounds.gameObject.AddComponent<AudioSource>());
            // One 0.1 s clip (4410 samples at 44100 Hz) each for single and special bit sounds.
            Scenes.Set(sounds, "randomAudios", new List<AudioClip> { AudioClip.Create("bit", 4410, 1, 44100, false) });
            Scenes.Set(sounds, "specialAudios", new List<AudioClip> { AudioClip.Create("bits", 4410, 1, 44100, false) });
            Scenes.Set(zone.manager, "magicBitsAudio", sounds);
            zone.manager.zoneMinigameStarScores = new List<MinigameStarScoreInfo>();
            zone.manager.BakeIDs();
            // onData is wired here so data loaded into zoneData reaches the manager.
            zone.zoneData.onData.AddListener(zone.manager.OnData);

            zone.levelUI = Scenes.Add<LevelUI>(zone.level, "LevelUI");
            // The bits text doubles as the bits panel, and the rollers HUD starts inactive.
            zone.levelUI.bitsText = Label(zone.levelUI.gameObject, "Bits");
            zone.levelUI.bitsPanel = zone.levelUI.bitsText.gameObject;
            zone.levelUI.scoresDataObject = zone.scores;
            zone.levelUI.rollersUI = Scenes.Add<RollersUI>(zone.levelUI.gameObject, "RollersUI", false);
            return zone;
        }

        /// <summary>
        /// Activates the level, then the game data root, then the level data root, and runs two
        /// frames before the test goes on.
        /// </summary>
        internal static void Start(Zone zone)
        {
            zone.level.SetActive(true);
            zone.gameData.gameObject.SetActive(true);
            zone.root.gameObject.SetActive(true);
            Frames(2);
        }

        static void SaveAndQuit(Zone zone)
        {
            // Saves the level's data root before quitting; Quit alone keeps only what already
            // reached PlayerPrefs.
            zone.root.Save();
            Quit();
        }

        /// <summary>
        /// Flushes PlayerPrefs, resets the engine and reloads the prefs, so the next BuildZone sees
        /// only what was written to them.
        /// </summary>
        static void Quit()
        {
            PlayerPrefs.Save();
            StandIn.Engine.Reset();
            PlayerPrefs.Reload();
        }

        [Fact]
        public void TouchedMagicBitsAreCountedShownSavedAndStayCollected()
        {
            Zone zone = BuildZone(3);
            // The HUD pieces are added inactive, wired, and then activated together in the loop
            // below.
            ZoneBitsUI zoneBits = Scenes.Add<ZoneBitsUI>(zone.level, "ZoneBitsUI", false);
            Scenes.Set(zoneBits, "bitsText", Label(zoneBits.gameObject, "Text"));
            TotalBitsUI totalBits = Scenes.Add<TotalBitsUI>(zone.level, "TotalBitsUI", false);
            Scenes.Set(totalBits, "bitsText", Label(totalBits.gameObject, "Text"));
            VanityItem crown = ScriptableObject.CreateInstance<VanityItem>();
            // The crown's 50 required bits is the total shown by the total-bits text.
            crown.requiredBits = 50;
            Scenes.Set(totalBits, "maxBitsUnlock", crown);
            var street = Scenes.Add<MainStreet>(zone.level, "MainStreet", false);
            street.collectibleManager = zone.manager;
            street.objectiveNodes = new List<GameNode>();
            street.UI = Scenes.Add<Exploration.Exploration_Level_UI>(zone.level, "ExplorationUI");
            street.UI.text = Label(street.UI.gameObject, "Text");
            foreach (GameObject hud in new[] { zoneBits.gameObject, totalBits.gameObject, street.gameObject })
            {
                hud.SetActive(true);
            }
            var collected = new List<int>();
            // Records the ID carried by each collected-bit event.
            BaseSystem.Get().eventManager.Register<Event_MagicBitCollected>(e => collected.Add(e.ID));
            Start(zone);

            MagicBit touched = zone.bits[1];
            Touch(touched.collectionTrigger, zone.pony);
            Frames(1);

            // Bit 1 reports ID 1 and destroys itself (Unity's == null), and every counter shows
            // one: the zone "1/3", the total "1/50", the level UI "1" and the main street "1/3".
            Assert.Equal(new[] { 1 }, collected);
            Assert.True(touched == null);
            Assert.Equal(1, zone.manager.GetCurrentBitsAmount());
            Assert.Equal("1/3", zoneBits.GetComponentInChildren<Text>().text);
            Assert.Equal("1/50", totalBits.GetComponentInChildren<Text>().text);
            Assert.Equal("1", zone.levelUI.bitsText.text);
            Assert.Equal("1/3", street.UI.text.text);

            // After saving and a fresh start only the collected bit is inactive, and the amount is
            // restored to 1 in both the manager and the level UI.
            SaveAndQuit(zone);
            zone = BuildZone(3);
            Start(zone);

            Assert.True(zone.bits[0].gameObject.activeSelf);
            Assert.False(zone.bits[1].gameObject.activeSelf);
            Assert.True(zone.bits[2].gameObject.activeSelf);
            Assert.Equal(1, zone.manager.GetCurrentBitsAmount());
            Assert.Equal(1, zone.levelUI.GetAmountOfBits());
        }

        [Fact]
        public void ANotCollectedStatusLeavesAClearBitClear()
        {
            Zone zone = BuildZone(2);
            Start(zone);
            // cstatus is the string kept in the zone data for the bits' state.
            string status = (string)zone.zoneData.GetObject()["cstatus"];

            // A false event for a bit never collected must leave the string unchanged.
            BaseSystem.Get().eventManager.Raise(new Event_MagicBitCollected(1, false));
            Assert.Equal(status, (string)zone.zoneData.GetObject()["cstatus"]);

            // A true event followed by a false one for the same ID must bring the string back to
            // its starting value.
            BaseSystem.Get().eventManager.Raise(new Event_MagicBitCollected(1, true));
            BaseSystem.Get().eventManager.Raise(new Event_MagicBitCollected(1, false));
            Assert.Equal(status, (string)zone.zoneData.GetObject()["cstatus"]);
        }

        [Fact]
        public void ABrokenPinataThrowsARingOfBitsAndIsCollectedWithTheLast()
        {
            // No loose bits and one pinata holding three; the manager's maximum counts the
            // pinata's contents.
            Zone zone = BuildZone(0, 3);
            var pinatasCollected = new List<int>();
            BaseSystem.Get().eventManager.Register<Event_PinataCollected>(e => pinatasCollected.Add(e.ID));
            Start(zone);
            Pinata pinata = zone.pinatas[0];
            Assert.Equal(3, zone.manager.GetMaxZoneBits());

            // GetComponentInChildren finds the trigger that PinataIn created.
            Touch(pinata.GetComponentInChildren<CharacterTrigger>(), zone.pony);
            Frames(1);
            MagicBit[] thrown = Object.FindObjectsOfType<MagicBit>();

            // Breaking hides the pinata and throws three bits, each 1 (to one decimal) from a
            // centre 0.1 forward of the pinata.
            Assert.False(pinata.gameObject.activeSelf);
            Assert.Equal(3, thrown.Length);
            Assert.All(thrown, b => Assert.Equal(1f, Vector3.Distance(b.transform.position, new Vector3(5f, 0f, 0f) + 0.1f * Vector3.forward), 1));
            // After 1.5 s every bit is closer than 4.9 to the pony, which started 5 from the
            // pinata, so the bits have moved toward it.
            Seconds(1.5f);
            Assert.All(thrown, b => Assert.True(Vector3.Distance(b.transform.position, zone.pony.transform.position) < 4.9f));

            // The pinata counts as collected only when its last bit is; the event then carries ID
            // 0.
            Touch(thrown[0].collectionTrigger, zone.pony);
            Touch(thrown[1].collectionTrigger, zone.pony);
            Assert.Empty(pinatasCollected);
            Touch(thrown[2].collectionTrigger, zone.pony);
            Frames(1);

            Assert.Equal(new[] { 0 }, pinatasCollected);
            Assert.Equal(3, zone.manager.GetCurrentBitsAmount());
            SaveAndQuit(zone);
            // After saving and rebuilding, the collected pinata starts inactive.
            zone = BuildZone(0, 3);
            Start(zone);
            Assert.False(zone.pinatas[0].gameObject.activeSelf);
        }

        static PoppingBombs Bombs(GameObject parent)
        {
            // The chain of templates: a popping collectible, a spawner that makes qty = 2 of them,
            // and a bomb that carries the spawner.
            GameObject collectible = Child(prefabs, "PoppingCollectible");
            PoppingCollectible popped = collectible.AddComponent<PoppingCollectible>();
            popped.characterTrigger = Trigger(collectible, "Trigger");
            popped.fxPrefab = Fx();
            popped.bodyCollider = collectible.AddComponent<SphereCollider>();
            popped.body = collectible.AddComponent<Rigidbody>();
            popped.renderer = collectible.AddComponent<MeshRenderer>();
            // Speed 3 is the figure behind the 1.5 step checked over 0.5 s in the bombs test.
            popped.speed = 3f;
            popped.clip = AudioClip.Create("pop", 4410, 1, 44100, false);
            PoppingCollectibles pop = Child(prefabs, "PoppingCollectibles").AddComponent<PoppingCollectibles>();
            pop.collectiblePrefab = collectible;
            pop.qty = 2;
            // Minimum and maximum speeds are equal and upward speed is zero, so the spread of
            // popped collectibles is the same on every run.
            pop.minPlanarSpeed = pop.maxPlanarSpeed = 1f;
            pop.minUpVelocity = pop.maxUpVelocity = 0f;
            pop.popAudioSource = pop.gameObject.AddComponent<AudioSource>();
            GameObject bombObject = Child(prefabs, "PoppingBomb");
            PoppingBomb bomb = bombObject.AddComponent<PoppingBomb>();
            bomb.body = bombObject.AddComponent<Rigidbody>();
            bomb.body.useGravity = false;
            bomb.poppingCollectiblesPrefab = pop.gameObject;
            bomb.fxPrefab = Fx();
            bomb.characterTrigger = Trigger(bombObject, "Trigger");
            bomb.renderer = bombObject.AddComponent<MeshRenderer>();
            bomb.clip = AudioClip.Create("blop", 4410, 1, 44100, false);

            PoppingBombs bombs = Scenes.Add<PoppingBombs>(parent, "PoppingBombs");
            bombs.poppingBombPrefab = bombObject;
            bombs.allColliders = true;
            return bombs;
        }

        [Fact]
        public void PoppingBombsThrowBombsWhoseBitsFollowThePlayerAndCount()
        {
            Zone zone = BuildZone(0);
            PoppingBombs bombs = Bombs(zone.level);
            // The area trigger is added inactive and activated once its bombs, trigger, character
            // and clip are set.
            PoppingBombsTrigger trigger = Scenes.Add<PoppingBombsTrigger>(zone.level, "BombsTrigger", false);
            trigger.poppingBombs = bombs;
            trigger.characterTrigger = Trigger(trigger.gameObject, "Area");
            trigger.characterObject = zone.pony.gameObject;
            trigger.clip = AudioClip.Create("throw", 4410, 1, 44100, false);
            trigger.gameObject.SetActive(true);
            int thrown = 0;
            // onThown counts throws.
            bombs.onThown += () => thrown++;
            Start(zone);
            // The pony is moved to z = -3 after Start, before the area is entered.
            zone.pony.transform.position = new Vector3(0f, 0f, -3f);

            // Entering the area throws once and leaves three bombs in flight after 10 frames; the
            // count of three is not set in this test.
            Touch(trigger.characterTrigger, zone.pony);
            Frames(10);
            PoppingBomb[] flying = Object.FindObjectsOfType<PoppingBomb>();

            Assert.Equal(1, thrown);
            Assert.Equal(3, flying.Length);
            // A collision message on the first bomb pops it into the two collectibles set by qty.
            flying[0].gameObject.SendMessage("OnCollisionEnter", new Collision());
            Frames(1);
            PoppingCollectible[] popped = Object.FindObjectsOfType<PoppingCollectible>();
            Assert.Equal(2, popped.Length);
            // Between 1.5 s and 2 s the collectible must close on the pony by 1.4 to 1.6: speed 3
            // over 0.5 s gives 1.5.
            Seconds(1.5f);
            float before = Vector3.Distance(popped[0].transform.position, zone.pony.transform.position);
            Seconds(0.5f);
            Assert.InRange(Vector3.Distance(popped[0].transform.position, zone.pony.transform.position), before - 1.6f, before - 1.4f);

            // Touching it destroys it and counts as one magic bit in both the manager and the
            // level UI.
            Touch(popped[0].characterTrigger, zone.pony);
            Frames(1);

            Assert.True(popped[0] == null);
            Assert.Equal(1, zone.manager.GetCurrentBitsAmount());
            Assert.Equal("1", zone.levelUI.bitsText.text);
        }

        /// <summary>
        /// Builds an inactive obstacle course with count empty position children and a
        /// FollowingCollectible template; the tests activate it and expect one pickup per position.
        /// </summary>
        internal static Collectibles Course(Zone zone, int count)
        {
            GameObject prefab = Child(prefabs, "FollowingCollectible");
            FollowingCollectible following = prefab.AddComponent<FollowingCollectible>();
            following.characterTrigger = Trigger(prefab, "Trigger");
            following.particlesPrefab = Fx();
            following.body = prefab.AddComponent<Rigidbody>();
            Collectibles course = Scenes.Add<Collectibles>(zone.level, "Collectibles", false);
            course.collectiblePrefab = prefab;
            course.audioSource = course.gameObject.AddComponent<AudioSource>();
            course.audioSource.clip = AudioClip.Create("pick", 4410, 1, 44100, false);
            course.positions = Enumerable.Range(0, count).Select(i => Child(course.gameObject, "Position" + i)).ToList();
            return course;
        }

        /// <summary>
        /// Touches each active FollowingCollectible; FindObjectsOfType skips inactive objects, so
        /// pickups already taken are not touched again.
        /// </summary>
        static void PickAll(Collectibles course, MLPCharacter pony)
        {
            foreach (FollowingCollectible c in Object.FindObjectsOfType<FollowingCollectible>())
            {
                Touch(c.characterTrigger, pony);
            }
        }

        [Fact]
        public void AnObstacleCourseCountsItsPickupsDownToAllCollected()
        {
            Zone zone = BuildZone(0);
            Collectibles course = Course(zone, 3);
            Start(zone);
            int finished = 0;
            course.onAllCollected += () => finished++;
            course.gameObject.SetActive(true);
            Frames(1);

            // One pickup out of three leaves total at 2 and hides that pickup.
            FollowingCollectible first = Object.FindObjectsOfType<FollowingCollectible>()[0];
            Touch(first.characterTrigger, zone.pony);
            Assert.Equal(2, course.total);
            Assert.False(first.gameObject.activeSelf);
            // Taking the rest brings total to 0 and fires onAllCollected exactly once.
            PickAll(course, zone.pony);

            Assert.Equal(0, course.total);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void ARestartedCourseCountsEachPickupOnceAndAClearedOneIsBuiltAnew()
        {
            Zone zone = BuildZone(0);
            Collectibles course = Course(zone, 3);
            Start(zone);
            int finished = 0;
            course.onAllCollected += () => finished++;
            course.gameObject.SetActive(true);
            Frames(1);
            Touch(Object.FindObjectsOfType<FollowingCollectible>()[0].characterTrigger, zone.pony);

            // After one pickup, disabling and enabling the course brings back three pickups, yet
            // total ends at 0 and onAllCollected fires once, so no pickup is counted twice.
            course.gameObject.SetActive(false);
            course.gameObject.SetActive(true);
            Frames(1);
            Assert.Equal(3, Object.FindObjectsOfType<FollowingCollectible>().Length);
            PickAll(course, zone.pony);
            Assert.Equal(0, course.total);
            Assert.Equal(1, finished);

            // ClearCollectibles followed by a disable, a frame, an enable and a frame builds the
            // course anew with three pickups and total back at 3.
            course.ClearCollectibles();
            course.gameObject.SetActive(false);
            Frames(1);
            course.gameObject.SetActive(true);
            Frames(1);
            Assert.Equal(3, Object.FindObjectsOfType<FollowingCollectible>().Length);
            Assert.Equal(3, course.total);
        }

        [Fact]
        public void AMagicBitsRewardEndsItsNodeWhenAllItsBitsAreCollected()
        {
            Zone zone = BuildZone(0);
            MagicBitsReward reward = Scenes.Add<MagicBitsReward>(zone.level, "Reward");
            reward.magicBitsAmount = 2;
            // The template is found with includeInactive true because the prefabs holder is
            // inactive.
            reward.magicBitPrefab = prefabs.GetComponentInChildren<MagicBit>(true).gameObject;
            RewardNode node = Scenes.Add<RewardNode>(zone.level, "RewardNode", false);
            int done = 0;
            node.onStepDone += n => done++;
            Start(zone);

            // Activating the node spawns the reward's two bits.
            node.gameObject.SetActive(true);
            Frames(1);
            MagicBit[] bits = Object.FindObjectsOfType<MagicBit>();
            Assert.Equal(2, bits.Length);
            Touch(bits[0].collectionTrigger, zone.pony);
            Frames(1);
            // One bit out of two must not finish the node.
            Assert.Equal(0, done);
            Touch(bits[1].collectionTrigger, zone.pony);
            Frames(1);

            // With both bits taken the node is done and both count as collected bits.
            Assert.True(done > 0);
            Assert.Equal(2, zone.manager.GetCurrentBitsAmount());
            Assert.Equal("2", zone.levelUI.bitsText.text);
        }

        [Fact]
        public void ARestartedBitsRewardListensAgainAndFinishesWithItsBits()
        {
            Zone zone = BuildZone(0);
            var node = Scenes.Add<GameNode>(zone.level, "RewardNode");
            // The reward sits under a GameNode and starts inactive; origin points it at the node's
            // transform.
            MagicBitsReward_2 reward = Scenes.Add<MagicBitsReward_2>(node.gameObject, "Reward", false);
            reward.magicBitsAmount = 2;
            reward.magicBitPrefab = prefabs.GetComponentInChildren<MagicBit>(true).gameObject;
            Scenes.Set(reward, "origin", node.transform);
            Start(zone);

            // Enabling, disabling and enabling again spawns a pair each time, four bits in all.
            reward.gameObject.SetActive(true);
            reward.gameObject.SetActive(false);
            reward.gameObject.SetActive(true);
            MagicBit[] bits = Object.FindObjectsOfType<MagicBit>();
            Assert.Equal(4, bits.Length);
            // The restarted reward must finish after any two bits are collected, and not before;
            // the flag is checked before each touch.
            foreach (MagicBit bit in bits.Take(2))
            {
                Assert.False(reward.finished);
                Touch(bit.collectionTrigger, zone.pony);
            }
            Assert.True(reward.finished);
        }

        [Fact]
        public void ARollersRewardSavesTheRollersAndFliesTheIconToTheHud()
        {
            Zone zone = BuildZone(0);
            // The pony gets BuiltinProps, which it does not have in BuildZone.
            zone.pony.builtinProps = zone.pony.gameObject.AddComponent<BuiltinProps>();
            // The rollers HUD's position is where the flying icon ends up.
            zone.levelUI.rollersUI.transform.position = new Vector3(100f, 50f, 0f);
            var extras = Scenes.Add<QuestExtrasCanvas>(zone.level, "QuestExtrasCanvas");
            extras.rewardsPivot = extras.transform;
            RollersReward reward = Scenes.Add<RollersReward>(zone.level, "Rollers");
            GameObject icon = Child(prefabs, "RollersIcon");
            icon.AddComponent<Animator>();
            Scenes.Set(reward, "rollersUIPrefab", icon);
            // A linear curve for the icon's flight.
            Scenes.Set(reward, "animationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            RewardNode node = Scenes.Add<RewardNode>(zone.level, "RewardNode", false);
            // rewardName "Rollers" names the reward the node hands out.
            node.rewardName = "Rollers";
            int done = 0;
            node.onStepDone += n => done++;
            Start(zone);

            // Within two frames the node is done and scores holds "rollers" true, but the rollers
            // HUD stays hidden while the icon flies.
            node.gameObject.SetActive(true);
            Frames(2);
            Assert.True(done > 0);
            Assert.Equal(true, zone.scores.GetObject()["rollers"]);
            Assert.False(zone.levelUI.rollersUI.gameObject.activeSelf);
            // After 3.5 s the HUD is shown and the flying icon has been removed from the extras
            // canvas.
            Seconds(3.5f);
            Assert.True(zone.levelUI.rollersUI.gameObject.activeSelf);
            Assert.Empty(extras.GetComponentsInChildren<Animator>());

            // Quit alone, with no root.Save, is enough for the rollers HUD to show at once on the
            // next start.
            Quit();
            zone = BuildZone(0);
            zone.pony.builtinProps = zone.pony.gameObject.AddComponent<BuiltinProps>();
            Start(zone);
            Assert.True(zone.levelUI.rollersUI.gameObject.activeSelf);
        }

        [Fact]
        public void AchievementNodesUnlockAndSaveTheirAchievement()
        {
            Zone zone = BuildZone(0);
            AchievementNode node = Scenes.Add<AchievementNode>(zone.level, "Achievement", false);
            // The node's achievement is set through its private "_achivements" field.
            Scenes.Set(node, "_achivements", AchievementManager.Achievements.MAGIC_MIRROR);
            var bitsNode = Scenes.Add<AchievementBitsNode>(zone.level, "BitsAchievement", false);
            // Thresholds of 1 and 100 bits, so one is reached in this test and the other is not.
            bitsNode.bitAchievements = new List<AchievementBitsNode.BitAchievement>
            {
                new AchievementBitsNode.BitAchievement { achievement = AchievementManager.Achievements.FIRST_MAGIC_BITS, bitsValue = 1 },
                new AchievementBitsNode.BitAchievement { achievement = AchievementManager.Achievements.MAGIC_BITS_100, bitsValue = 100 }
            };
            int done = 0;
            node.onStepDone += n => done++;
            bitsNode.onStepDone += n => done++;
            Start(zone);

            // The plain achievement node is done within one frame; the bits node is not.
            node.gameObject.SetActive(true);
            bitsNode.gameObject.SetActive(true);
            Frames(1);
            node.gameObject.SetActive(false);
            Assert.Equal(1, done);
            // OnCollected starts the bits check; it is not done after 1 s and is done after 2 s.
            zone.levelUI.OnCollected();
            Seconds(1f);
            Assert.Equal(1, done);
            Seconds(1f);
            Assert.Equal(2, done);

            Quit();
            zone = BuildZone(0);
            Start(zone);
            // Only reached achievements are saved: MAGIC_MIRROR and FIRST_MAGIC_BITS are true and
            // MAGIC_BITS_100 has no entry.
            Dictionary<string, object> saved = BaseSystem.Get().achievementManager.rootDataObject.GetObject();
            Assert.Equal(true, saved["MAGIC_MIRROR"]);
            Assert.Equal(true, saved["FIRST_MAGIC_BITS"]);
            Assert.False(saved.ContainsKey("MAGIC_BITS_100"));
        }

        /// <summary>
        /// Handles to one built mirror setup: the mirror, its node, three items, their selectable
        /// entries in list order and the pony's customization.
        /// </summary>
        class Mirror
        {
            public MagicMirror mirror;
            public MagicMirrorNode node;
            public VanityItem hat, bow, crown;
            public SelectableItem[] items;
            public MLPCustomization sunny;
        }

        /// <summary>
        /// Builds a HEAD-slot vanity item with its unlock method, default unlocked state, required
        /// bits and a model template under prefabs.
        /// </summary>
        static VanityItem Item(string id, VanityItem.UnlockMethod method, bool unlocked, int bits = 0)
        {
            VanityItem item = ScriptableObject.CreateInstance<VanityItem>();
            item.itemIdentifier = id;
            item.itemSlot = CustomizationSlot.HEAD;
            item.unlockMethod = method;
            item.defaultUnlockedState = unlocked;
            item.requiredBits = bits;
            item.itemPrefab = Child(prefabs, id + "Model");
            return item;
        }

        static MLPCustomization Customization(GameObject owner, VanityItemList list, DataObject data)
        {
            MLPCustomization customization = owner.AddComponent<MLPCustomization>();
            customization.vanityItemsList = list;
            customization.dataObject = data;
            // Four pivots in slot order; index 0, Head, is where the HEAD item's model is
            // expected.
            customization.itemPivots = new[] { "Head", "Glasses", "Neck", "Body" }.Select(n => Child(owner, n).transform).ToArray();
            // BuiltinProps points back to this customization and gets an animator, an inactive
            // rollers prop and empty hair and body renderer lists.
            customization.builtinProps = owner.AddComponent<BuiltinProps>();
            customization.builtinProps.mlpCustomization = customization;
            customization.builtinProps.characterAnimator = owner.AddComponent<Animator>();
            customization.builtinProps.rollerProps = new[] { Child(owner, "Rollers", false) };
            customization.builtinProps.hairs = new SkinnedMeshRenderer[0];
            customization.builtinProps.body = new SkinnedMeshRenderer[0];
            return customization;
        }

        static Mirror BuildMirror(Zone zone)
        {
            // The hat is unlocked from the start, the bow is locked until a quest reward, and the
            // crown is locked until 2 bits.
            var m = new Mirror
            {
                hat = Item("hat", VanityItem.UnlockMethod.QUEST, true),
                bow = Item("bow", VanityItem.UnlockMethod.QUEST, false),
                crown = Item("crown", VanityItem.UnlockMethod.BITS, false, 2)
            };
            VanityItemList list = ScriptableObject.CreateInstance<VanityItemList>();
            list.vanityItems = new List<VanityItem> { m.hat, m.bow, m.crown };
            // The pony and the mirror pony share one list and one outfit data object under
            // "customization"; the mirror's unlocks sit under "mirror".
            DataObject outfit = Data(zone.level, "Customization", zone.gameData, "customization");
            DataObject unlocks = Data(zone.level, "MagicMirrorData", zone.gameData, "mirror");
            m.sunny = Customization(zone.pony.gameObject, list, outfit);
            outfit.onData.AddListener(m.sunny.OnData);

            m.mirror = Scenes.Add<MagicMirror>(zone.level, "MagicMirror", false);
            GameObject go = m.mirror.gameObject;
            m.mirror.mirrorCustomization = Customization(Child(go, "MirrorPony"), list, outfit);
            m.mirror.vanityItemsList = list;
            m.mirror.dataObject = unlocks;
            unlocks.onData.AddListener(m.mirror.OnData);
            m.mirror.animator = go.AddComponent<Animator>();
            m.mirror.renderTextureCamera = Scenes.Add<Camera>(go, "MirrorCamera");
            m.mirror.audioSource = go.AddComponent<AudioSource>();
            // Two clips for the mirror's audio source.
            m.mirror.clipList = new List<AudioClip> { AudioClip.Create("equip", 4410, 1, 44100, false), AudioClip.Create("locked", 4410, 1, 44100, false) };

            ItemCategoriesSelector selector = Scenes.Add<ItemCategoriesSelector>(go, "Categories");
            Selectable tab = Scenes.Add<Selectable>(selector.gameObject, "HeadTab");
            selector.selectables = new List<Selectable> { tab };
            selector.randomAudioClip = selector.gameObject.AddComponent<RandomAudioClip>();
            selector.randomAudioClip.audioSource = selector.gameObject.AddComponent<AudioSource>();
            SelectableItems category = Scenes.Add<SelectableItems>(selector.gameObject, "Head", false);
            // One SelectableItem per vanity item in a single inactive Head category, with an
            // image, a locked text and an inactive equipped mark.
            m.items = new[] { m.hat, m.bow, m.crown }.Select(item =>
            {
                SelectableItem selectable = Scenes.Add<SelectableItem>(category.gameObject, item.itemIdentifier);
                selectable.vanityItem = item;
                selectable.selectAnimator = selectable.gameObject.AddComponent<Animator>();
                selectable.itemImage = Scenes.Add<Image>(selectable.gameObject, "Image");
                selectable.lockedText = Scenes.Add<TMPro.TextMeshProUGUI>(Child(selectable.gameObject, "Locked"), "Text");
                selectable.equippedMark = Child(selectable.gameObject, "Equipped", false);
                return selectable;
            }).ToArray();
            // Links neighbours for navigation: with three items hat↔bow and bow↔crown, so dpad
            // down from the hat reaches the bow.
            for (int i = 1; i < m.items.Length; i++)
            {
                m.items[i - 1].nextDown = m.items[i];
                m.items[i].nextUp = m.items[i - 1];
            }
            category.items = m.items;
            selector.itemCategories = new[] { category };
            m.mirror.categoriesSelector = selector;

            m.node = Scenes.Add<MagicMirrorNode>(zone.level, "MagicMirrorNode", false);
            // The mirror is activated last, once the categories selector is assigned.
            go.SetActive(true);
            return m;
        }

        /// <summary>
        /// Press and release each get their own frame so both edges are seen in separate updates.
        /// </summary>
        static void Tap(UnityEngine.InputSystem.Controls.ButtonControl button)
        {
            button.Press();
            Frames(1);
            button.Release();
            Frames(1);
        }

        [Fact]
        public void TheMagicMirrorDressesBothPoniesAndTheOutfitComesBackOnANewStart()
        {
            // Adds a gamepad device whose buttons the test presses.
            var pad = UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Gamepad>();
            Zone zone = BuildZone(0);
            Mirror m = BuildMirror(zone);
            int done = 0;
            m.node.onStepDone += n => done++;
            Start(zone);
            // Before opening, the hat is unlocked, the bow locked, and the crown's locked text
            // shows its 2 required bits.
            Assert.True(m.items[0].unlocked);
            Assert.False(m.items[1].unlocked);
            Assert.Equal("2", m.items[2].lockedText.text);

            // Activating the node opens the mirror ("in" true) and makes the mirror camera the
            // main camera.
            m.node.gameObject.SetActive(true);
            Assert.True(m.mirror.animator.GetBool("in"));
            Assert.Same(m.mirror.renderTextureCamera, BaseSystem.Get().globalReferences.MainCamera);
            // OnMirrorFinishedEntering is sent by hand before the button taps.
            m.mirror.gameObject.SendMessage("OnMirrorFinishedEntering");
            // South equips the selected hat on both the mirror pony and the pony; the mirror's
            // model is on the MagicMirror layer and the hat shows its equipped mark.
            Tap(pad.buttonSouth);

            Assert.Same(m.hat, m.mirror.mirrorCustomization.equippedItems[(int)CustomizationSlot.HEAD]);
            Assert.Same(m.hat, m.sunny.equippedItems[(int)CustomizationSlot.HEAD]);
            Assert.Equal(LayerMask.NameToLayer("MagicMirror"), m.mirror.mirrorCustomization.instantiatedModels[0].layer);
            Assert.True(m.items[0].equippedMark.activeSelf);

            // Down then south selects the locked bow, which is not equipped, so the pony keeps the
            // hat and the bow shows no mark.
            Tap(pad.dpad.down);
            Tap(pad.buttonSouth);
            Assert.Same(m.hat, m.sunny.equippedItems[(int)CustomizationSlot.HEAD]);
            Assert.Same(m.items[1], m.items[1].GetComponentInParent<SelectableItems>().selectedItem);
            Assert.False(m.items[1].equippedMark.activeSelf);

            // East closes the mirror; after OnMirrorExiting the node is done once and the mirror
            // camera is no longer the main camera.
            Tap(pad.buttonEast);
            Assert.False(m.mirror.animator.GetBool("in"));
            m.mirror.gameObject.SendMessage("OnMirrorExiting");
            Assert.Equal(1, done);
            Assert.NotSame(m.mirror.renderTextureCamera, BaseSystem.Get().globalReferences.MainCamera);

            // After Quit and a rebuild both ponies wear the hat again, with the pony's model under
            // its Head pivot.
            Quit();
            zone = BuildZone(0);
            m = BuildMirror(zone);
            Start(zone);
            Assert.Same(m.hat, m.sunny.equippedItems[(int)CustomizationSlot.HEAD]);
            Assert.Same(m.sunny.itemPivots[0], m.sunny.instantiatedModels[0].transform.parent);
            Assert.Same(m.hat, m.mirror.mirrorCustomization.equippedItems[(int)CustomizationSlot.HEAD]);
        }

        [Fact]
        public void MirrorItemsUnlockByRewardAndByBitsOnceTheMirrorIsOn()
        {
            // Seeds save slot data_0 with the hat already in the mirror's unlockableItems before
            // the zone loads.
            PlayerPrefs.SetString("data_0", "{\"mirror\":{\"unlockableItems\":{\"hat\":true}}}");
            Zone zone = BuildZone(0);
            Mirror m = BuildMirror(zone);
            // A reward node hands out the bow, and an unlock node switches the mirror on.
            var reward = Scenes.Add<VanityItemReward>(zone.level, "Reward");
            reward.rewardItems = new List<VanityItem> { m.bow };
            RewardNode rewardNode = Scenes.Add<RewardNode>(zone.level, "RewardNode", false);
            var unlockNode = Scenes.Add<UnlockMagicMirrorNode>(zone.level, "UnlockMirror", false);
            Start(zone);
            zone.levelUI.OnCollected();

            // One frame after both nodes run, the bow is unlocked and the crown is still locked.
            rewardNode.gameObject.SetActive(true);
            unlockNode.gameObject.SetActive(true);
            Frames(1);
            Assert.True(m.items[1].unlocked);
            Assert.False(m.items[2].unlocked);

            // On the next start the bow stays unlocked; after OnCollected the crown is still
            // locked at 1 s and unlocked at 2 s.
            Quit();
            zone = BuildZone(0);
            m = BuildMirror(zone);
            Start(zone);
            Assert.True(m.items[1].unlocked);
            zone.levelUI.OnCollected();
            Seconds(1f);
            Assert.False(m.items[2].unlocked);
            Seconds(1f);
            Assert.True(m.items[2].unlocked);

            // The crown stays unlocked after another restart.
            Quit();
            zone = BuildZone(0);
            m = BuildMirror(zone);
            Start(zone);
            Assert.True(m.items[2].unlocked);
        }

        [Fact]
        public void AMagicPlantThrowsItsBitsAgainWhenRestartedAndIsCollectedWithTheLast()
        {
            Zone zone = BuildZone(0);
            // The plant's conditional flow uses MagicPlantCondition: the pass branch goes to an
            // empty AlreadyCollected node, the fail branch to a node spawning 2 bits.
            MagicPlant plant = Scenes.Add<MagicPlant>(zone.level, "MagicPlant", false);
            plant.gameObject.AddComponent<GameNode>();
            plant.conditionalFlow = Scenes.Add<ConditionalFlowNode>(plant.gameObject, "Flow", false);
            plant.conditionalFlow.conditionObject = ScriptableObject.CreateInstance<MagicPlantCondition>();
            plant.conditionalFlow.passConditionNode = Scenes.Add<GameNode>(plant.conditionalFlow.gameObject, "AlreadyCollected", false);
            SpawnMagicBitsNode spawn = Scenes.Add<SpawnMagicBitsNode>(plant.conditionalFlow.gameObject, "SpawnBits", false);
            Scenes.Set(spawn, "magicBitsPrefab", prefabs.GetComponentInChildren<MagicBit>(true).gameObject);
            Scenes.Set(spawn, "howManyMagicBits", 2);
            plant.conditionalFlow.failConditionNode = spawn;
            plant.gameObject.SetActive(true);
            // BakeIDs runs again because the plant was added after BuildZone; the zone's maximum
            // then includes the plant's 2 bits.
            zone.manager.BakeIDs();
            var plantsCollected = new List<int>();
            BaseSystem.Get().eventManager.Register<Event_MagicPlantCollected>(e => plantsCollected.Add(e.ID));
            Start(zone);
            Assert.Equal(2, zone.manager.GetMaxZoneBits());
            // With the pony moving at 1 on x, every spawned bit is expected to start at 1.2 on x.
            zone.pony.bodyController.body.velocity = new Vector3(1f, 0f, 0f);

            // Activating the flow takes the fail branch, since the plant is not collected yet, and
            // spawns the bits.
            plant.conditionalFlow.gameObject.SetActive(true);
            Assert.True(spawn.gameObject.activeSelf);
            Assert.All(Object.FindObjectsOfType<MagicBit>(), b => Assert.Equal(1.2f, b.Body.velocity.x, 2));
            // One bit is taken, then the spawn node restarts: one bit left plus two new ones gives
            // three.
            Touch(Object.FindObjectsOfType<MagicBit>()[0].collectionTrigger, zone.pony);
            spawn.gameObject.SetActive(false);
            spawn.gameObject.SetActive(true);
            Frames(2);
            Assert.Empty(plantsCollected);
            MagicBit[] left = Object.FindObjectsOfType<MagicBit>();
            Assert.Equal(3, left.Length);
            // The plant's event must not fire before its last bit is taken.
            foreach (MagicBit bit in left)
            {
                Assert.Empty(plantsCollected);
                Touch(bit.collectionTrigger, zone.pony);
                Frames(1);
            }

            // The event carries ID 0 and the plant is marked collected, so resetting the flow now
            // takes the pass branch.
            Assert.Equal(new[] { 0 }, plantsCollected);
            Assert.True(plant.collected);
            plant.conditionalFlow.ResetNode();
            Assert.True(plant.conditionalFlow.passConditionNode.gameObject.activeSelf);
        }
    }
}
