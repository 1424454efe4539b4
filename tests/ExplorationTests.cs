/*
 * Builds exploration scenes in code and drives them with a virtual gamepad and simulated time. The
 * scenes include a pony with its body, model, props, effects, sounds and exploration states, a
 * level with save data and a pause screen, a guide butterfly system and a look-at head rig. The
 * pony and level builders wire everything under an inactive parent and activate it last, so
 * components start only once their references are set. Ground and LiftOff stand in for floor
 * physics by writing the body controller's ground state directly. The save tests read the
 * PlayerPrefs slot data_0 as MiniJSON dictionaries keyed by level entry and data key.
 */
using System.Collections.Generic;
using System.Reflection;
using Character;
using Example;
using Fenmetro;
using GuideSystemNavigation;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ExplorationTests : GameTest
    {
        /// <summary>
        /// Created by the first Input call and reused by later calls in the same test instance.
        /// </summary>
        Gamepad pad;

        /// <summary>
        /// Removes this test's gamepad before the base teardown, so no device is left in the input
        /// system for the next test.
        /// </summary>
        public override void Dispose()
        {
            if (pad != null)
            {
                InputSystem.RemoveDevice(pad);
            }
            base.Dispose();
        }

        /// <summary>
        /// Child object with the given active flag; SetParent with false keeps its zero local
        /// position, so it sits at the parent's origin.
        /// </summary>
        static GameObject Go(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Audio source with a one-second mono clip (44100 samples at 44100 Hz), enough for
        /// isPlaying checks.
        /// </summary>
        static AudioSource Audio(GameObject parent, string name)
        {
            AudioSource source = Scenes.Add<AudioSource>(parent, name);
            source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            return source;
        }

        /// <summary>
        /// FX player with a single particle system; the unicorn test checks IsPlaying on the magic
        /// one.
        /// </summary>
        static FXPlayer Fx(GameObject parent, string name)
        {
            FXPlayer fx = Scenes.Add<FXPlayer>(parent, name);
            fx.particles = new[] { fx.gameObject.AddComponent<ParticleSystem>() };
            return fx;
        }

        /// <summary>
        /// Two-key curve over times 0 to 1; Keyframe(time, value) has zero tangents, so the curve
        /// eases flat at both ends rather than running straight.
        /// </summary>
        static AnimationCurve Curve(float from, float to)
        {
            return new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to));
        }

        /// <summary>
        /// Walking configurations differ only in maxSpeed: 6 for hooves and 9 for rollerblades in
        /// BuildPony. As two separate instances, they let the rollers test tell by reference which
        /// one is current.
        /// </summary>
        static WalkingConfiguration Walk(float maxSpeed)
        {
            var c = ScriptableObject.CreateInstance<WalkingConfiguration>();
            c.maxSpeed = maxSpeed;
            c.walkSpeed = 1f;
            c.minSpeed = 0.5f;
            c.acceleration = 10f;
            c.deceleration = 8f;
            c.walkingDeceleration = 4f;
            c.maxDeceleration = 20f;
            c.maxAngularSpeed = 6f;
            c.angularVelocityCurve = Curve(1f, 0f);
            c.linearToAngularVelocity = Curve(1f, 1f);
            c.inputDirectionCurve = Curve(0f, 1f);
            return c;
        }

        /// <summary>
        /// State created with the false flag and parented to the Character.State on the parent
        /// object, or to null when the parent carries none.
        /// </summary>
        static T State<T>(GameObject parent, string name) where T : Character.State
        {
            T state = Scenes.Add<T>(parent, name, false);
            state.parent = parent.GetComponent<Character.State>();
            return state;
        }

        /// <summary>
        /// Rotator on the state's own object, with angular speed 6 and the same easing curve as the
        /// walk configuration.
        /// </summary>
        static CurveRotator Rotator(Component state)
        {
            CurveRotator rotator = state.gameObject.AddComponent<CurveRotator>();
            rotator.maxAngularSpeed = 6f;
            rotator.curve = Curve(1f, 0f);
            return rotator;
        }

        // The pony prefab as the scene holds it: body, model, props, effects, sounds and the exploration states.
        static MLPCharacter BuildPony(GameObject parent, Vector3 position)
        {
            // Pony root under parent at the given world position; every other part below hangs off
            // this object.
            GameObject root = Go(parent, "Sunny");
            root.transform.position = position;
            MLPCharacter pony = root.AddComponent<MLPCharacter>();
            pony.inputConverter = root.AddComponent<InputConverter>();
            // Shimmerwing spawn point 1.5 m above the pony's origin.
            pony.shimmerwingSpawn = Go(root, "ShimmerwingSpawn").transform;
            pony.shimmerwingSpawn.localPosition = new Vector3(0f, 1.5f, 0f);

            // Body controller with its rigidbody, a ground caster with 0.5 m rays, a centre of
            // mass, a spine and a model. The model's Animator also goes to the props, so the
            // Jumping, Sliding and Rollerblades bools the tests read all come from this one
            // animator.
            BodyController body = pony.bodyController = root.AddComponent<BodyController>();
            body.body = root.AddComponent<Rigidbody>();
            body.caster = Go(root, "Caster").transform;
            body.rayLength = 0.5f;
            body.centerOfMass = Go(root, "CenterOfMass").transform;
            body.spineCollider = Go(root, "Spine");
            body.characterModel = Scenes.Add<CharacterModel>(root, "Model");
            body.model = body.characterModel.transform;
            Animator animator = body.characterModel.animator = body.model.gameObject.AddComponent<Animator>();
            body.feet = Scenes.Add<Feet>(root, "Feet");
            body.feet.bodyController = body;
            body.feet.feet = new[] { Scenes.Add<Foot>(body.feet.gameObject, "FootL"), Scenes.Add<Foot>(body.feet.gameObject, "FootR") };
            // Each foot points back to the shared Feet and casts from its own transform.
            foreach (Foot foot in body.feet.feet)
            {
                foot.feet = body.feet;
                foot.caster = foot.transform;
            }
            SphereCollider collider = Scenes.Add<SphereCollider>(root, "Collider");
            // CharacterCollider ties this collider to the pony root; tests that fire triggers pass
            // this SphereCollider.
            collider.gameObject.AddComponent<CharacterCollider>().character = root;

            BuiltinProps props = pony.builtinProps = root.AddComponent<BuiltinProps>();
            props.characterAnimator = animator;
            // Props start hidden; the unicorn test expects the horn and folded wings to appear and
            // the horn to be hidden again afterwards.
            props.horns = new[] { Go(root, "Horn", false) };
            props.unflodedWings = new[] { Go(root, "Wings", false) };
            props.foldedWings = new[] { Go(root, "FoldedWings", false) };
            props.rollerProps = new[] { Go(root, "Rollers", false) };
            props.hairs = new SkinnedMeshRenderer[0];
            props.body = new SkinnedMeshRenderer[0];
            // Props and customization reference each other.
            props.mlpCustomization = pony.customization = root.AddComponent<MLPCustomization>();
            pony.customization.builtinProps = props;

            CharacterVSFX vsfx = pony.characterVSFX = Scenes.Add<CharacterVSFX>(root, "VSFX");
            vsfx.driftingParticles = Fx(vsfx.gameObject, "Drifting");
            vsfx.takeOffVFX = Fx(vsfx.gameObject, "TakeOff");
            vsfx.rollersBrakeParticles = Fx(vsfx.gameObject, "RollersBrake");
            vsfx.stepsFX = Fx(vsfx.gameObject, "Steps");
            vsfx.magicFX = Fx(vsfx.gameObject, "Magic");
            vsfx.landingFXs = new LandingFX[0];
            // Sound set hung off the VSFX; each source gets a one-second clip from Audio, so tests
            // can check isPlaying on the skid, kick, unicycling magic and gallop sounds.
            CharacterSFX sfx = vsfx.sfx = Scenes.Add<CharacterSFX>(root, "SFX");
            GameObject s = sfx.gameObject;
            sfx.jumps = Scenes.Add<RandomLocalizedClip>(s, "Jumps");
            sfx.landing = Scenes.Add<RandomLocalizedClip>(s, "Landing");
            sfx.magic = Scenes.Add<RandomLocalizedClip>(s, "MagicVoice");
            sfx.jumpWhosh = Scenes.Add<RandomAudioClip>(s, "Whosh");
            sfx.jumpWhosh.audioSource = Audio(s, "WhoshSource");
            sfx.skidAudio = Audio(s, "Skid");
            sfx.earthMagic = Audio(s, "EarthMagic");
            sfx.unicyclingMagic = Audio(s, "UnicyclingMagic");
            sfx.kick = Audio(s, "Kick");
            sfx.gallop = Scenes.Add<WalkingAudio>(s, "Gallop");
            sfx.gallop.audioSource = Audio(s, "GallopSource");
            sfx.rollers = Scenes.Add<WalkingAudio>(s, "RollersAudio");
            sfx.rollers.audioSource = Audio(s, "RollersSource");
            sfx.guidedJumps = Scenes.Add<GuidedJumpSounds>(s, "GuidedJumps");
            sfx.guidedJumps.randomReactionAudioClip = sfx.jumpWhosh;
            sfx.guidedJumps.jumpingSound = Scenes.Add<SoundSelector>(s, "JumpingSound");
            Scenes.Set(sfx.guidedJumps.jumpingSound, "audioSource", Audio(s, "JumpingSource"));

            ExplorationStates states = Scenes.Add<ExplorationStates>(root, "States");
            body.states = states;
            states.character = pony;
            GameObject st = states.gameObject;
            // Shared configurations: idling, walking and steering use walkCfg (maxSpeed 6) and
            // rollersCfg (9), while braking uses one BrakingConfiguration in all three of its
            // slots.
            WalkingConfiguration walkCfg = Walk(6f), rollersCfg = Walk(9f);
            var brakeCfg = ScriptableObject.CreateInstance<BrakingConfiguration>();
            // Idling is added with the default flag, unlike the states built through State<T>, and
            // is set as the current state at the end.
            states.idling = Scenes.Add<Idling>(st, "Idling");
            states.idling.walkingConfiguration = walkCfg;
            states.idling.rollersConfiguration = rollersCfg;
            states.idling.angularVelocityCurve = Curve(1f, 0f);
            states.walking = State<Walking>(st, "Walking");
            states.walking.walkingConfiguration = states.walking.currentConfiguration = walkCfg;
            states.walking.rollersConfiguration = rollersCfg;
            // Walking gives way to idling once speed drops under 0.1; the rollers test waits 3 s
            // after releasing the stick for that.
            states.walking.minSpeedToIdling = 0.1f;
            states.braking = State<Braking>(st, "Braking");
            states.braking.walkingConfiguration = states.braking.rollersConfiguration = states.braking.currentConfiguration = brakeCfg;
            states.steering = State<Steering>(st, "Steering");
            states.steering.walkingConfiguration = states.steering.currentConfiguration = walkCfg;
            states.steering.rollersConfiguration = rollersCfg;
            states.steering.rotator = Rotator(states.steering);
            states.falling = State<Falling>(st, "Falling");
            // A jump press within 0.2 s after leaving the ground still counts; the falling test
            // checks both sides of this window.
            states.falling.coyoteTime = 0.2f;
            states.jumping = State<Jumping>(st, "Jumping");
            states.jumping.jumpHeight = 1f;
            // Jumping has its own sub-states and starts in TakingOff; the jump test expects Flying
            // once the pony is airborne.
            states.jumping.takingOff = State<TakingOff>(states.jumping.gameObject, "TakingOff");
            states.jumping.flying = State<Flying>(states.jumping.gameObject, "Flying");
            states.jumping.current = states.jumping.takingOff;
            states.waiting = State<Waiting>(st, "Waiting");
            states.kicking = State<Kicking>(st, "Kicking");
            states.kicking.kickStartRotating = State<KickStartRotating>(states.kicking.gameObject, "KickStartRotating");
            // Half-second timing sub-state inside kicking; the kick test's second 0.6 s wait spans
            // it before done fires.
            states.kicking.walkTiming = State<Timing>(states.kicking.gameObject, "WalkTiming");
            states.kicking.walkTiming.delay = 0.5f;
            states.kicking.current = states.kicking.kickStartRotating;
            states.repositioning = State<Repositioning>(st, "Repositioning");
            states.jumpGuided = State<JumpGuided>(st, "JumpGuided");
            states.jumpGuided.jumpHeight = 1f;
            states.jumpGuided.rotator = Rotator(states.jumpGuided);
            states.alicorning = State<Alicorning>(st, "Alicorning");
            states.current = states.idling;
            return pony;
        }

        /// <summary>
        /// Pony and level input are built under an inactive Scene object and switched on together,
        /// so the pony starts with its input already assigned.
        /// </summary>
        MLPCharacter BuildPonyWithPad(Vector3 position)
        {
            var scene = new GameObject("Scene");
            scene.SetActive(false);
            MLPCharacter pony = BuildPony(scene, position);
            pony.input = Input(scene);
            scene.SetActive(true);
            return pony;
        }

        /// <summary>
        /// LevelInput with one gamepad input; the shared pad is created only if this test has none
        /// yet.
        /// </summary>
        LevelInput Input(GameObject parent)
        {
            pad = pad ?? InputSystem.AddDevice<Gamepad>();
            LevelInput input = Scenes.Add<LevelInput>(parent, "LevelInput");
            input.inputs.Add(Scenes.Add<GamePadInput>(input.gameObject, "GamePad"));
            return input;
        }

        // What the floor would do: hold the pony up, report the ground under its hooves.
        static void Ground(MLPCharacter pony, float height = 0f)
        {
            // The controller is switched off and its ground fields are set by hand: grounded, an
            // up normal and gravity off. Projecting onto the ground plane removes vertical speed,
            // so (1, -3, 2) becomes (1, 0, 2), and the pony is snapped to the given height.
            BodyController body = pony.bodyController;
            body.enabled = false;
            body.grounded = true;
            body.normal = Vector3.up;
            body.body.useGravity = false;
            body.body.velocity = Vector3.ProjectOnPlane(body.body.velocity, Vector3.up);
            Vector3 p = pony.transform.position;
            pony.transform.position = new Vector3(p.x, height, p.z);
        }

        /// <summary>
        /// Undoes Ground: not grounded and gravity back on; the controller's enabled flag is left
        /// as Ground set it.
        /// </summary>
        static void LiftOff(MLPCharacter pony)
        {
            pony.bodyController.grounded = false;
            pony.bodyController.body.useGravity = true;
        }

        /// <summary>
        /// Data node with no entries of its own and a new onData event. When dataParent is given,
        /// an entry pointing to the new node under key is appended to the parent's keyValues, by
        /// copying them into a list and back. Each call adds one entry with no duplicate check, and
        /// roots pass null for both parent and key.
        /// </summary>
        static T Data<T>(GameObject parent, string name, DataObject dataParent, string key) where T : DataObject
        {
            T data = Scenes.Add<T>(parent, name);
            data.parent = dataParent;
            data.keyValues = new DataKeyValue[0];
            data.onData = new UnityEvent();
            if (dataParent != null)
            {
                var keyValues = new List<DataKeyValue>(dataParent.keyValues) { new DataKeyValue { key = key, dataObject = data } };
                dataParent.keyValues = keyValues.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Menu screen with its own Animator.
        /// </summary>
        static T Screen<T>(GameObject parent, string name) where T : MenuScreen
        {
            T screen = Scenes.Add<T>(parent, name);
            screen.animator = screen.gameObject.AddComponent<Animator>();
            return screen;
        }

        // The exploration scene: level node with its resources and save tree, playable scene, pause screen, and the pony (or its prefab).
        LevelExploration BuildLevel(Vector3 ponyPosition, bool ponyFromAddressables = false, string entry = "beachcove")
        {
            // The level stays inactive until everything below, the pony included, is wired.
            var level = new GameObject("Level");
            level.SetActive(false);
            level.AddComponent<NodeResources>().children = new NodeResources[0];
            LevelExploration exploration = level.AddComponent<LevelExploration>();
            // The root data node holds the entry key, beachcove by default, which the save slot
            // uses as this level's top-level key. It is disabled and forwards onData to the
            // exploration.
            RootDataObject root = exploration.dataObject = Data<RootDataObject>(level, "LevelExploration", null, null);
            root.key = entry;
            root.enabled = false;
            root.onData.AddListener(exploration.OnData);
            // Spawn point stored under key spawn; SavedSpawn reads its pos back.
            Data<DataObject>(level, "SpawnPoint", root, "spawn");
            // A second root, GameData, holds MLPData under key mlp; the first test reads the saved
            // scene name from its pscene entry.
            DataObject mlp = Data<DataObject>(level, "MLPData", Data<RootDataObject>(level, "GameData", null, null), "mlp");
            mlp.onData.AddListener(exploration.OnMLPData);

            PauseScreen pause = Screen<PauseScreen>(level, "PauseScreen");
            pause.enabled = false;
            pause.background = pause.gameObject.AddComponent<Animator>();
            pause.pauseMenu = Screen<PauseMenu>(pause.gameObject, "PauseMenu");
            // Exit confirmation is routed to the pause screen; the first test triggers it by
            // calling OnExitConfirmed on the menu.
            pause.pauseMenu.onExitConfirmed = new UnityEvent();
            pause.pauseMenu.onExitConfirmed.AddListener(pause.OnExitConfirmed);
            pause.dataObject = mlp;
            exploration.playableScene = Scenes.Add<PlayableScene>(level, "PlayableScene");
            exploration.playableScene.pauseScreen = pause;
            exploration.playableScene.inputs.Add(Input(level));

            // Addressables path: the pony is built under an inactive Prefabs object and wrapped in
            // an AssetReference, so exploration.character stays empty until the level loads it.
            if (ponyFromAddressables)
            {
                GameObject prefabs = Go(level, "Prefabs", false);
                exploration.characterPrefab = new AssetReference(BuildPony(prefabs, ponyPosition).gameObject);
            }
            else
            {
                exploration.character = BuildPony(level, ponyPosition);
            }
            level.SetActive(true);
            return exploration;
        }

        /// <summary>
        /// Parses the save slot data_0 with MiniJSON into nested dictionaries.
        /// </summary>
        static Dictionary<string, object> Saved()
        {
            return (Dictionary<string, object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString("data_0"));
        }

        /// <summary>
        /// Follows beachcove, then spawn, then pos and turns that into a Vector3.
        /// </summary>
        static Vector3 SavedSpawn()
        {
            var spawn = (Dictionary<string, object>)((Dictionary<string, object>)Saved()["beachcove"])["spawn"];
            return MiniJSON.Json.ObjectToVector((Dictionary<string, object>)spawn["pos"]);
        }

        static void Load(string scene)
        {
            // LoadScene switches scenes on the next frame, which is why one frame follows it.
            SceneManager.LoadScene(scene);
            Frames(1);
        }

        [Fact]
        public void TheLevelPlacesThePonyAtItsSpawnSavesTheSceneAndExitsThroughThePauseMenu()
        {
            // Boot and two frames before loading, then two seconds for the level to write its
            // first save.
            Scenes.Boot();
            Frames(2);
            Load("BeachCove");
            LevelExploration level = BuildLevel(new Vector3(1f, 0f, 2f));
            UpdateRespawnPoint respawn = Scenes.Add<UpdateRespawnPoint>(level.gameObject, "UpdateRespawnPoint");
            Seconds(2f);

            // The first save stores the built position as the spawn and the scene name under mlp;
            // the respawn point moves there and the pause screen is enabled.
            Assert.Equal(new Vector3(1f, 0f, 2f), SavedSpawn());
            Assert.Equal("BeachCove", ((Dictionary<string, object>)Saved()["mlp"])["pscene"]);
            Assert.Equal(new Vector3(1f, 0f, 2f), respawn.transform.position);
            Assert.True(level.playableScene.pauseScreen.enabled);

            // A quest checkpoint wired while inactive; activating it must write its spawn (10, 0,
            // 20) into the save and move the respawn point within one frame.
            GameObject checkpoint = Go(level.gameObject, "Checkpoint", false);
            QuestCheckpointDataObject quest = checkpoint.AddComponent<QuestCheckpointDataObject>();
            Scenes.Set(quest, "disableCheckpointNode", Scenes.Add<GameNode>(level.gameObject, "DisableCheckpoint"));
            Scenes.Set(quest, "dataObject", Data<DataObject>(level.gameObject, "CheckpointData", level.dataObject, "checkpoint"));
            Transform checkpointSpawn = Go(checkpoint, "Spawn").transform;
            checkpointSpawn.position = new Vector3(10f, 0f, 20f);
            Scenes.Set(quest, "spawnPoint", checkpointSpawn);
            checkpoint.SetActive(true);
            Frames(1);
            Assert.Equal(new Vector3(10f, 0f, 20f), SavedSpawn());
            Assert.Equal(new Vector3(10f, 0f, 20f), respawn.transform.position);

            PauseScreen pause = level.playableScene.pauseScreen;
            // Exit is confirmed with time paused and the pause menu current; three seconds later
            // the active scene is MenuScene.
            BaseSystem.Get().timeScaler.Pause();
            pause.current = pause.pauseMenu;
            pause.pauseMenu.OnExitConfirmed();
            Seconds(3f);
            Assert.Equal("MenuScene", SceneManager.GetActiveScene().name);

            // After reloading, the pony stands at the saved checkpoint rather than at its built
            // position; PlanarXZ drops y for the comparison.
            Load("BeachCove");
            level = BuildLevel(new Vector3(1f, 0f, 2f));
            Frames(2);
            Assert.Equal(new Vector3(10f, 0f, 20f), level.character.transform.position.PlanarXZ());

            // With a townpark entry whose spawn is null, the pony keeps its built position, and
            // after saving the beachcove spawn is still the checkpoint.
            Dictionary<string, object> slot = Saved();
            slot["townpark"] = new Dictionary<string, object> { { "spawn", null } };
            PlayerPrefs.SetString("data_0", MiniJSON.Json.Serialize(slot));
            Load("TownPark");
            level = BuildLevel(new Vector3(1f, 0f, 2f), false, "townpark");
            Frames(2);
            Assert.Equal(new Vector3(1f, 0f, 2f), level.character.transform.position.PlanarXZ());
            Seconds(1.5f);
            Assert.True(level.playableScene.pauseScreen.enabled);
            Assert.Equal(new Vector3(10f, 0f, 20f), SavedSpawn());
        }

        [Fact]
        public void APonyLoadedThroughAddressablesIsPlacedAtTheSavedSpawnAndItsLoopSoundsJoinThePause()
        {
            Scenes.Boot();
            Frames(2);
            // Hand-written save with spawn position (4, 0, -3) and identity rotation.
            PlayerPrefs.SetString("data_0", "{\"beachcove\":{\"spawn\":{\"pos\":{\"x\":4,\"y\":0,\"z\":-3},\"rot\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1}}}}");
            LevelExploration level = BuildLevel(Vector3.zero, true);
            Assert.Null(level.character);
            // Right after the build the addressable pony is absent. After two seconds it is
            // parented to the level, placed at x 4 and z -3, and given the level's input, and its
            // gallop source is in the pause screen's loop sounds.
            Seconds(2f);

            Assert.NotNull(level.character);
            Assert.Same(level.transform, level.character.transform.parent);
            Assert.Equal(4f, level.character.transform.position.x);
            Assert.Equal(-3f, level.character.transform.position.z);
            Assert.Same(level.playableScene.inputs[0], level.character.input);
            Assert.Contains(level.character.characterVSFX.sfx.gallop.audioSource, level.playableScene.pauseScreen.loopSounds);
        }

        [Fact]
        public void ThePonyWalksOnTheStickJumpsOnJumpAndLandsBackToWalking()
        {
            Scenes.Boot();
            MLPCharacter pony = BuildPonyWithPad(Vector3.zero);
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            // Grounded, and two frames later the pony idles.
            Ground(pony);
            Frames(2);
            Assert.Same(states.idling, states.current);

            // A second of full forward stick gives walking, a forward speed above 3 and more than
            // 1 m covered.
            pad.leftStick.Set(new Vector2(0f, 1f));
            Seconds(1f);
            Assert.Same(states.walking, states.current);
            Assert.True(pony.bodyController.body.velocity.z > 3f);
            Assert.True(pony.transform.position.z > 1f);

            // Two frames with south held start the jump. After 0.2 s LiftOff hands the body to
            // gravity, and 0.3 s later the pony is flying above 0.5 m with Jumping set.
            pad.buttonSouth.Press();
            Frames(2);
            pad.buttonSouth.Release();
            Assert.Same(states.jumping, states.current);
            Seconds(0.2f);
            LiftOff(pony);
            Seconds(0.3f);
            Assert.Same(states.jumping.flying, states.jumping.current);
            Assert.True(pony.transform.position.y > 0.5f);
            Assert.True(pony.bodyController.characterModel.animator.GetBool("Jumping"));

            // Waits for the fall back to y 0, capped at 120 frames so the loop cannot run forever.
            for (int i = 0; i < 120 && pony.transform.position.y > 0f; i++)
            {
                Frames(1);
            }
            // Grounding again with the stick still forward lands the pony in walking and clears
            // Jumping.
            Ground(pony);
            Frames(3);
            Assert.Same(states.walking, states.current);
            Assert.False(pony.bodyController.characterModel.animator.GetBool("Jumping"));
        }

        [Fact]
        public void TurningTheStickAroundAtSpeedBrakesWithASkid()
        {
            Scenes.Boot();
            MLPCharacter pony = BuildPonyWithPad(Vector3.zero);
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            Ground(pony);
            pad.leftStick.Set(new Vector2(0f, 1f));
            Seconds(1f);

            // Reversing the stick after a second at speed brakes within three frames, with Sliding
            // set and the skid sound playing.
            pad.leftStick.Set(new Vector2(0f, -1f));
            Frames(3);
            Assert.Same(states.braking, states.current);
            Assert.True(pony.bodyController.characterModel.animator.GetBool("Sliding"));
            Assert.True(pony.characterVSFX.sfx.skidAudio.isPlaying);
        }

        [Fact]
        public void WithoutGroundThePonyFallsAndCanStillJumpOnlyWithinTheCoyoteTime()
        {
            Scenes.Boot();
            // No Ground call and a start 5 m up, so gravity acts at once and the pony falls.
            MLPCharacter pony = BuildPonyWithPad(new Vector3(0f, 5f, 0f));
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            Frames(3);
            Assert.Same(states.falling, states.current);
            Assert.True(pony.transform.position.y < 5f);

            // A jump press right after the fall starts is inside the 0.2 s coyote time, so the
            // pony jumps.
            pad.buttonSouth.Press();
            Frames(2);
            Assert.Same(states.jumping, states.current);

            // After falling again and waiting 0.5 s, well past the coyote time, the press leaves
            // the pony falling.
            pad.buttonSouth.Release();
            states.Fall();
            Seconds(0.5f);
            pad.buttonSouth.Press();
            Frames(2);
            Assert.Same(states.falling, states.current);
        }

        [Fact]
        public void AKickWalksToTheSpotTurnsAndKicksOnTheAnimationEvent()
        {
            Scenes.Boot();
            MLPCharacter pony = BuildPonyWithPad(Vector3.zero);
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            Ground(pony);
            Frames(2);
            // Kick spot 2 m along +x, facing +x.
            Transform spot = new GameObject("KickSpot").transform;
            spot.position = new Vector3(2f, 0f, 0f);
            spot.rotation = Quaternion.LookRotation(Vector3.right);
            bool kicked = false, done = false;

            // After 0.6 s the pony stands on the spot (x equal to 2 to three decimals), faces -x,
            // opposite the spot's forward, and plays the kick sound, but the kick callback has not
            // run yet.
            states.Kick(spot, () => kicked = true, () => done = true);
            Seconds(0.6f);
            Assert.Same(states.kicking, states.current);
            Assert.Equal(2f, pony.transform.position.x, 3);
            Assert.True(Vector3.Angle(pony.transform.forward, Vector3.left) < 1f);
            Assert.True(pony.characterVSFX.sfx.kick.isPlaying);
            Assert.False(kicked);

            // The kick callback runs only on the model's OnEvent with OnKick, which stands for the
            // animation event; the done callback follows within 0.6 s.
            pony.bodyController.characterModel.gameObject.SendMessage("OnEvent", "OnKick");
            Assert.True(kicked);
            Seconds(0.6f);
            Assert.True(done);
        }

        [Fact]
        public void UnicornMagicStopsThePonyShowsTheHornAndHidesItAfterTheCast()
        {
            Scenes.Boot();
            MLPCharacter pony = BuildPonyWithPad(Vector3.zero);
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            Ground(pony);
            Frames(1);
            bool stopped = false;

            // Moving at 2 m/s along z when the unicycling cast starts.
            pony.bodyController.body.velocity = new Vector3(0f, 0f, 2f);
            states.Alicorn(() => stopped = true, AlicorningMode.UNICYCLING);
            Frames(2);
            // Unicycling mode shows the horn and the folded wings, keeps the unfolded wings hidden
            // and plays both the unicycling sound and the magic effect.
            Assert.Same(states.alicorning, states.current);
            Assert.True(pony.builtinProps.horns[0].activeSelf);
            Assert.True(pony.builtinProps.foldedWings[0].activeSelf);
            Assert.False(pony.builtinProps.unflodedWings[0].activeSelf);
            Assert.True(pony.characterVSFX.sfx.unicyclingMagic.isPlaying);
            Assert.True(pony.characterVSFX.magicFX.IsPlaying());

            // Within a second the stop callback has run and the body is at rest; by 2.5 s the horn
            // is hidden again.
            Seconds(1f);
            Assert.True(stopped);
            Assert.Equal(Vector3.zero, pony.bodyController.body.velocity);
            Seconds(1.5f);
            Assert.False(pony.builtinProps.horns[0].activeSelf);
        }

        [Fact]
        public void AGuidedJumpLaunchesThePonyOnAnArcThatLandsOnItsDestination()
        {
            Scenes.Boot();
            MLPCharacter pony = BuildPonyWithPad(Vector3.zero);
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            Ground(pony);
            // Jump pad built inactive with a trigger and a destination at (0, 1, 4), then switched
            // on.
            var jumpPad = new GameObject("JumpPad");
            jumpPad.SetActive(false);
            GuidedJump jump = jumpPad.AddComponent<GuidedJump>();
            jump.characterTrigger = jumpPad.AddComponent<CharacterTrigger>();
            jump.destination = Go(jumpPad, "Destination").transform;
            jump.destination.position = new Vector3(0f, 1f, 4f);
            jumpPad.SetActive(true);
            Frames(1);

            // The pony's own sphere collider entering the trigger starts the guided jump one frame
            // later: JumpGuided, not grounded, moving upward.
            jumpPad.SendMessage("OnTriggerEnter", pony.GetComponentInChildren<SphereCollider>());
            Frames(1);
            Assert.Same(states.jumpGuided, states.current);
            Assert.False(pony.bodyController.grounded);
            Assert.True(pony.bodyController.body.velocity.y > 0f);
            LiftOff(pony);

            // Expected flight time with g = 9.81. Rising 1.2 m takes sqrt(2·9.81·1.2)/9.81 ≈ 0.495
            // s, and falling 0.2 m takes sqrt(2·0.2/9.81) ≈ 0.202 s, about 0.697 s in all.
            float t = Mathf.Sqrt(2f * 0.2f / 9.81f) + Mathf.Sqrt(2f * 9.81f * 1.2f) / 9.81f;
            // One sixtieth of a second short of that time, the pony is at z 4 and y 1 to zero
            // decimals and its body controller is enabled again.
            Seconds(t - 1f / 60f);
            Assert.True(pony.bodyController.enabled);
            Assert.Equal(4f, pony.transform.position.z, 0);
            Assert.Equal(1f, pony.transform.position.y, 0);

            // Grounded at the destination height, the pony returns to idling and Jumping is
            // cleared.
            Ground(pony, 1f);
            Frames(3);
            Assert.Same(states.idling, states.current);
            Assert.False(pony.bodyController.characterModel.animator.GetBool("Jumping"));
        }

        [Fact]
        public void TheEquipmentButtonPutsOnRollerbladesWhichTheWalkThenUses()
        {
            Scenes.Boot();
            Frames(2);
            // A full level, so the equipment button is read through the level's input; the pad
            // comes from that input.
            LevelExploration level = BuildLevel(Vector3.zero);
            MLPCharacter pony = level.character;
            ExplorationStates states = (ExplorationStates)pony.bodyController.states;
            RollersUI ui = Scenes.Add<RollersUI>(level.gameObject, "RollersUI");
            ui.animatorController = ui.gameObject.AddComponent<Animator>();
            ui.wheelAnimatorController = Scenes.Add<Animator>(ui.gameObject, "Wheel");
            ui.buttonAnimatorController = Scenes.Add<Animator>(ui.gameObject, "Button");
            // Two seconds for the level to finish starting before the button is used.
            Ground(pony);
            Seconds(2f);

            // North toggles rollerblades: afterwards the props report rollers on, and both the UI
            // wheel and the model animator show them.
            pad.buttonNorth.Press();
            Frames(2);
            pad.buttonNorth.Release();
            Seconds(0.5f);
            Assert.True(pony.builtinProps.IsRollersEnabled());
            Assert.True(ui.wheelAnimatorController.GetBool("rollerblades"));
            Assert.True(pony.bodyController.characterModel.animator.GetBool("Rollerblades"));

            // Walking on rollers makes the rollers configuration the walk state's current one.
            pad.leftStick.Set(new Vector2(0f, 1f));
            Seconds(0.5f);
            Assert.Same(states.walking, states.current);
            Assert.Same(states.walking.rollersConfiguration, states.walking.currentConfiguration);

            // Three seconds with the stick released bring the pony back to idling; a second north
            // press then takes the rollers off.
            pad.leftStick.Set(Vector2.zero);
            Seconds(3f);
            Assert.Same(states.idling, states.current);
            pad.buttonNorth.Press();
            Frames(2);
            Seconds(0.5f);
            Assert.False(pony.builtinProps.IsRollersEnabled());
        }

        // The guide: a guide system under the level node, its state machine, and the butterfly navigator with its own.
        static GuideSystem BuildGuide(LevelExploration level)
        {
            // The guide object stays inactive while its two state machines and navigator are
            // wired, and is switched on at the end.
            GameObject go = Go(level.gameObject, "Guide", false);
            GuideSystem guide = go.AddComponent<GuideSystem>();
            FSM_GuideSystem fsm = Scenes.Add<FSM_GuideSystem>(go, "FSM", false);
            Scenes.Set(guide, "FSM", fsm);
            Scenes.Set(fsm, "guideSystem", guide);
            // Guide states: wait signals after 1 s and has a 100 s no-moving signal time, signal
            // repeats every 10 s and idle signals after 10 s; the machine starts in stop.
            var wait = Scenes.Add<GuideSystemWaitingState>(fsm.gameObject, "Wait", false);
            Scenes.Set(wait, "timeToSignal", 1f);
            Scenes.Set(wait, "noMovingSignalTime", 100f);
            var signal = Scenes.Add<GuideSystemSignalingState>(fsm.gameObject, "Signal", false);
            signal.signalInterval = 10f;
            var idle = Scenes.Add<GuideSystemIdleState>(fsm.gameObject, "Idle", false);
            Scenes.Set(idle, "timeToSignal", 10f);
            var stop = Scenes.Add<GuideSystemStoppedState>(fsm.gameObject, "Stop", false);
            Scenes.Set(fsm, "wait", wait);
            Scenes.Set(fsm, "signal", signal);
            Scenes.Set(fsm, "idle", idle);
            Scenes.Set(fsm, "stop", stop);
            fsm.current = stop;

            // Butterfly navigator 50 m behind the guide's origin on z, with a NavMeshAgent at
            // speed 5; its visuals start hidden.
            AINavigator navigator = guide.navigator = Scenes.Add<AINavigator>(go, "Shimmerwing");
            navigator.transform.localPosition = new Vector3(0f, 0f, -50f);
            navigator.navMeshAgent = navigator.gameObject.AddComponent<NavMeshAgent>();
            navigator.navMeshAgent.speed = 5f;
            navigator.trail = navigator.gameObject.AddComponent<TrailRenderer>();
            navigator.visuals = Go(navigator.gameObject, "Visuals", false);
            navigator.animator = Scenes.Add<AINavigatorAnimatorController>(navigator.gameObject, "Animator");
            Scenes.Set(navigator.animator, "animator", navigator.animator.gameObject.AddComponent<Animator>());
            Scenes.Set(navigator, "detectWhenOnCameraButterfly", Scenes.Add<DetectWhenOnCamera>(navigator.gameObject, "ButterflyDetector"));
            Scenes.Set(navigator, "detectWhenOnCameraTrail", Scenes.Add<DetectWhenOnCamera>(navigator.gameObject, "TrailDetector"));
            // Navigator state machine with spawn, adjust-fly, fly, idle and hide states, starting
            // in hide.
            FSM_AINavigator nav = Scenes.Add<FSM_AINavigator>(navigator.gameObject, "FSM");
            Scenes.Set(navigator, "FSM", nav);
            Scenes.Set(nav, "navigator", navigator);
            Scenes.Set(nav, "spawn", Scenes.Add<AINavigatorSpawnState>(nav.gameObject, "Spawn", false));
            Scenes.Set(nav, "adjustFly", Scenes.Add<AINavigatorAdjustFlyingState>(nav.gameObject, "AdjustFly", false));
            nav.fly = Scenes.Add<AINavigatorFlyState>(nav.gameObject, "Fly", false);
            Scenes.Set(nav, "idle", Scenes.Add<AINavigatorIdleState>(nav.gameObject, "Idle", false));
            AINavigatorHideState hide = Scenes.Add<AINavigatorHideState>(nav.gameObject, "Hide", false);
            Scenes.Set(nav, "hide", hide);
            nav.current = hide;
            go.SetActive(true);
            return guide;
        }

        /// <summary>
        /// Adds a game node of type T directly onto the level object.
        /// </summary>
        static T Node<T>(LevelExploration level, string name) where T : GameNode
        {
            return Scenes.Add<T>(level.gameObject, name);
        }

        /// <summary>
        /// Free-standing destination whose GuideDestinationPriority holds a DestinationPoint made
        /// from its own transform and priority.
        /// </summary>
        static Transform Destination(string name, Vector3 position, int priority)
        {
            Transform t = new GameObject(name).transform;
            t.position = position;
            Scenes.Set(t.gameObject.AddComponent<GuideDestinationPriority>(), "destination", new DestinationPoint(t, priority));
            return t;
        }

        [Fact]
        public void TheGuideButterflyFliesToTheTopPriorityDestinationAndStopsOnTheStopNode()
        {
            // Main camera moved to (0, 3, -8) for the butterfly's visibility checks.
            Scenes.Boot().globalReferences.MainCamera.transform.position = new Vector3(0f, 3f, -8f);
            Frames(2);
            LevelExploration level = BuildLevel(Vector3.zero);
            Ground(level.character);
            GuideSystem guide = BuildGuide(level);
            int reached = 0;
            guide.navigator.onDestinationReached += () => reached++;
            Transform low = Destination("Low", new Vector3(3f, 0f, 2f), 1);
            Transform high = Destination("High", new Vector3(-4f, 0f, 6f), 3);

            // A start node, plus one active destination node each for low (priority 1) and high
            // (priority 3).
            Node<StartGuideSystem>(level, "StartGuide");
            foreach (Transform destination in new[] { low, high })
            {
                var node = Node<GuideDestinationNode>(level, "Destination" + destination.name);
                node.active = true;
                node.destination = destination;
            }
            // After 0.5 s both destinations are registered and the guide waits with the butterfly
            // hidden; at 2 s, past the wait state's 1 s, the butterfly shows.
            Seconds(0.5f);
            Assert.Equal(2, guide.destinations.Count);
            Assert.IsType<GuideSystemWaitingState>(FsmOf(guide).current);
            Assert.False(guide.navigator.visuals.activeSelf);

            Seconds(1.5f);
            Assert.True(guide.navigator.visuals.activeSelf);
            // Three seconds later it has reached one destination, the higher-priority one. It
            // stands on it in XZ to two decimals, is visible, and the guide idles.
            Seconds(3f);
            Assert.Equal(1, reached);
            Assert.Same(high, guide.CurrentDestination);
            Assert.Equal(0f, Vector3.Distance(high.position.PlanarXZ(), guide.navigator.transform.position.PlanarXZ()), 2);
            Assert.True(guide.navigator.IsVisible);
            Assert.IsType<GuideSystemIdleState>(FsmOf(guide).current);

            // The stop node switches the guide state machine's object off and hides the butterfly.
            Node<StopGuideSystem>(level, "StopGuide");
            Seconds(1f);
            Assert.False(FsmOf(guide).gameObject.activeSelf);
            Assert.False(guide.navigator.visuals.activeSelf);
        }

        /// <summary>
        /// Reads GuideSystem's non-public FSM field by reflection.
        /// </summary>
        static FSM_GuideSystem FsmOf(GuideSystem guide)
        {
            return (FSM_GuideSystem)typeof(GuideSystem).GetField("FSM", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(guide);
        }

        [Fact]
        public void TheGuidePicksTheHighestPriorityThenTheNearestAndFallsBackToThePony()
        {
            Scenes.Boot();
            Frames(2);
            LevelExploration level = BuildLevel(Vector3.zero);
            GuideSystem guide = BuildGuide(level);
            Frames(1);
            // With no destinations the guide targets the pony itself.
            Assert.Same(level.character.transform, guide.GetDestination());

            Transform far = Destination("Far", new Vector3(0f, 0f, 9f), 2);
            Transform near = Destination("Near", new Vector3(0f, 0f, 3f), 2);
            Transform low = Destination("Low", new Vector3(0f, 0f, 1f), 0);
            // Adding near twice keeps one entry, so three remain. Of the two priority-2 points,
            // the one nearer the pony at the origin wins (z 3 over z 9), and low at priority 0
            // loses despite being closest.
            guide.AddDestination(new DestinationPoint(low));
            guide.AddDestination(new DestinationPoint(far, 2));
            guide.AddDestination(new DestinationPoint(near, 2));
            guide.AddDestination(new DestinationPoint(near, 2));
            Assert.Equal(3, guide.destinations.Count);
            Assert.Same(near, guide.GetDestination());

            // Removing with an equal but new DestinationPoint drops near, which leaves far.
            guide.RemoveDestination(new DestinationPoint(near, 2));
            Assert.Same(far, guide.GetDestination());
        }

        // A head with the rig bones the director drives, inside a level that holds the look-at targets.
        static LookAtTargetDirector BuildHead(GameObject level)
        {
            // Head built inactive; the animator's turn parameters start at 0 and automatic
            // blinking is off.
            GameObject head = Go(level, "Head", false);
            var director = head.AddComponent<LookAtTargetDirector>();
            director.animator = head.AddComponent<Animator>();
            director.animator.SetFloat("HeadTurnHorizontal", 0f);
            director.animator.SetFloat("HeadTurnVertical", 0f);
            director.allowAutomaticBlinking = false;
            // GetFields without flags returns public fields only. Each public Transform field
            // except referenceTransform and lookAtTargetOverride gets a child bone named after it,
            // and each List<SkinnedMeshRenderer> field a new empty list, so bodyMeshList exists
            // before the body is added.
            foreach (FieldInfo field in typeof(LookAtTargetDirector).GetFields())
            {
                if (field.FieldType == typeof(Transform) && field.Name != "referenceTransform" && field.Name != "lookAtTargetOverride")
                {
                    field.SetValue(director, Go(head, field.Name).transform);
                }
                else if (field.FieldType == typeof(List<SkinnedMeshRenderer>))
                {
                    field.SetValue(director, new List<SkinnedMeshRenderer>());
                }
            }
            SkinnedMeshRenderer body = Scenes.Add<SkinnedMeshRenderer>(head, "Body");
            body.isVisible = true;
            director.bodyMeshList.Add(body);
            // The director looks at character targets.
            director.lookAt = LookAtTargetType.CHARACTER;
            head.SetActive(true);
            return director;
        }

        /// <summary>
        /// Look-at target on its own transform with a priority and type, activated after setup.
        /// </summary>
        static LevelLookAtTarget Target(GameObject level, Vector3 position, int priority, LookAtTargetType type = LookAtTargetType.CHARACTER)
        {
            GameObject go = Go(level, "Target", false);
            go.transform.position = position;
            LevelLookAtTarget target = go.AddComponent<LevelLookAtTarget>();
            target.target = go.transform;
            target.priority = priority;
            target.type = type;
            go.SetActive(true);
            return target;
        }

        [Fact]
        public void TheHeadTurnsToTheBestTargetAndFollowsAnOverrideUntilReset()
        {
            var level = new GameObject("Level");
            LevelLookAtTargets targets = level.AddComponent<LevelLookAtTargets>();
            LookAtTargetDirector director = BuildHead(level);
            // Two character targets, priority 1 at +x and priority 5 at -x, plus an environmental
            // one at +x with priority 9. The head must turn toward -x (HeadTurnHorizontal below
            // -0.3), so the higher character priority wins and the environmental target does not
            // compete.
            Target(level, new Vector3(2f, 0f, 0.5f), 1);
            LevelLookAtTarget best = Target(level, new Vector3(-2f, 0f, 0.5f), 5);
            Target(level, new Vector3(3f, 0f, 0.5f), 9, LookAtTargetType.ENVIRONMENTAL);
            Seconds(4f);
            Assert.Same(best, targets.characters[0]);
            Assert.Single(targets.environmentals);
            Assert.True(director.animator.GetFloat("HeadTurnHorizontal") < -0.3f);

            GameObject far = Go(level, "Far");
            far.transform.position = new Vector3(20f, 0f, 0f);
            // An override to a point 20 m along +x turns the head positive, until
            // ResetLookAtOverrides sends it back to the best target.
            director.LookAt(far);
            Seconds(4f);
            Assert.True(director.animator.GetFloat("HeadTurnHorizontal") > 0.3f);

            director.ResetLookAtOverrides();
            Seconds(4f);
            Assert.True(director.animator.GetFloat("HeadTurnHorizontal") < -0.3f);

            // Deactivating the best target removes it from the list, and the head turns to the
            // remaining priority-1 target at +x.
            best.gameObject.SetActive(false);
            Seconds(4f);
            Assert.DoesNotContain(best, targets.characters);
            Assert.True(director.animator.GetFloat("HeadTurnHorizontal") > 0.3f);
        }
    }
}
