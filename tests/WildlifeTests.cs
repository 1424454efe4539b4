/*
 * Exercises the game's wildlife behaviours (hopping and fleeing bunnies, a bunny that travels
 * through holes, and crabs that follow in a chain) by building each creature by hand and driving
 * it through its states. The constructor boots the test scenes and places a player character with
 * a collider, which the tests hand to trigger handlers directly through SendMessage instead of
 * waiting for physics contacts. Builder helpers assemble bunnies, holes, crabs and spline paths on
 * inactive objects and wire their fields before activation. Each test then advances time with
 * Seconds, Frames or Until and asserts which state is current and where bodies have moved.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test gets a fresh instance, so the constructor's scene, pony and collider are rebuilt
    /// for every fact.
    /// </summary>
    public class WildlifeTests : GameTest
    {
        /// <summary>
        /// Minimal root node whose GetCharacter returns whatever character the constructor assigns,
        /// so nodes under the level can reach the pony.
        /// </summary>
        public class QuestRoot : GameNode
        {
            public MLPCharacter character;

            public override MLPCharacter GetCharacter()
            {
                return character;
            }
        }

        /// <summary>
        /// Shared by all tests: the level root, the player character, and the spine collider that
        /// stands for the player in simulated trigger messages.
        /// </summary>
        readonly QuestRoot root;
        readonly MLPCharacter pony;
        readonly Collider ponyCollider;

        /// <summary>
        /// Builds the player fixture in a fixed order: boot, level root, pony body, then the
        /// collider link back to the pony's object.
        /// </summary>
        public WildlifeTests()
        {
            Scenes.Boot();
            var level = new GameObject("Level");
            // The level's NodeResources gets an explicitly empty children array instead of being
            // left unset.
            level.AddComponent<NodeResources>().children = new NodeResources[0];
            root = level.AddComponent<QuestRoot>();
            var sunny = new GameObject("Sunny");
            // The pony starts at z = -3, three units behind the bunnies at the origin and inside
            // the 2-unit bunny detection radius only when a trigger is sent by hand.
            sunny.transform.position = new Vector3(0f, 0f, -3f);
            pony = sunny.AddComponent<MLPCharacter>();
            GameObject spine = Child(sunny, "Spine");
            ponyCollider = spine.AddComponent<CapsuleCollider>();
            // CharacterCollider links the spine collider back to the Sunny object, so a trigger
            // receiving ponyCollider can resolve the character from it.
            spine.AddComponent<CharacterCollider>().character = sunny;
            root.character = pony;
        }

        /// <summary>
        /// Creates a named child at local origin; passing false to SetParent keeps local
        /// coordinates instead of preserving world position.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Creates a state component through Scenes.Add with false; the tests later activate only
        /// the chosen starting state by hand.
        /// </summary>
        static T State<T>(GameObject states, string name) where T : Component
        {
            return Scenes.Add<T>(states, name, false);
        }

        /// <summary>
        /// Adds an AnimationEventRemapper and gives its private eventDatas array a zero-length
        /// value of the field's own element type, built with Array.CreateInstance because that type
        /// is only reachable through reflection.
        /// </summary>
        static AnimationEventRemapper Remapper(GameObject owner)
        {
            AnimationEventRemapper remapper = owner.AddComponent<AnimationEventRemapper>();
            FieldInfo field = typeof(AnimationEventRemapper).GetField("eventDatas", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(remapper, Array.CreateInstance(field.FieldType.GetElementType(), 0));
            return remapper;
        }

        /// <summary>
        /// Stands in for an animation event by sending Remap with the event name to the object
        /// carrying the remapper; this requires the component to have been added by Remapper.
        /// </summary>
        static void AnimationEvent(Component animated, string name)
        {
            animated.GetComponent<AnimationEventRemapper>().gameObject.SendMessage("Remap", name);
        }

        /// <summary>
        /// Adds the points to a BGCurve in argument order, so the path runs from the first point to
        /// the last; BGCcMath is added only after the points exist.
        /// </summary>
        static BGCcMath Path(params Vector3[] points)
        {
            var go = new GameObject("Path");
            BGCurve curve = go.AddComponent<BGCurve>();
            foreach (Vector3 point in points)
            {
                curve.AddPoint(new BGCurvePoint(curve, point));
            }
            return go.AddComponent<BGCcMath>();
        }

        /// <summary>
        /// Simulates the player entering a trigger by calling OnTriggerEnter on every script of the
        /// trigger's object with the pony's collider.
        /// </summary>
        void Touch(Component trigger)
        {
            trigger.gameObject.SendMessage("OnTriggerEnter", ponyCollider);
        }

        /// <summary>
        /// Polls the condition once per frame, up to maxSeconds * 60 single frames (600 for the
        /// default 10), then asserts it, so a condition that never holds fails the test instead of
        /// hanging.
        /// </summary>
        static void Until(Func<bool> condition, float maxSeconds = 10f)
        {
            for (int i = 0; i < maxSeconds * 60 && !condition(); i++)
            {
                Frames(1);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// The object stays inactive while every field is wired, so no bunny script is awakened
        /// with unset references; callers activate it after configuring the states under the
        /// returned States child.
        /// </summary>
        static T Bunny<T>(out GameObject states) where T : WildBunny
        {
            var go = new GameObject("Bunny");
            go.SetActive(false);
            T bunny = go.AddComponent<T>();
            // Gravity is off so the rigidbody moves only under the steering and state logic, not
            // by falling.
            bunny.body = go.AddComponent<Rigidbody>();
            bunny.body.useGravity = false;
            bunny.bunnyCollider = go.AddComponent<CapsuleCollider>();
            bunny.bunnyAnimator = go.AddComponent<BunnyAnimatorController>();
            Scenes.Set(bunny.bunnyAnimator, "animator", go.AddComponent<Animator>());
            Scenes.Set(bunny.bunnyAnimator, "eventRemapper", Remapper(go));
            // Detection is a separate child with a 2-unit sphere collider; HoleDetection has no
            // collider and is driven only by sent messages.
            bunny.detectionArea = Scenes.Add<CharacterTrigger>(go, "Detection");
            bunny.detectionArea.gameObject.AddComponent<SphereCollider>().radius = 2f;
            bunny.holeDetectionArea = Scenes.Add<ChildTrigger>(go, "HoleDetection");
            states = Child(go, "States");
            return bunny;
        }

        /// <summary>
        /// Builds the path-following state with a PathSteering that reads the given spline.
        /// </summary>
        static BunnyFollowPath FollowPath(GameObject states, BGCcMath path)
        {
            BunnyFollowPath follow = State<BunnyFollowPath>(states, "FollowPath");
            follow.pathSteering = follow.gameObject.AddComponent<PathSteering>();
            follow.pathSteering.path = path;
            return follow;
        }

        /// <summary>
        /// Idle hop, spook, flee along a path, then self-removal of the bunny and its path.
        /// </summary>
        [Fact]
        public void AWildBunnyHopsIsSpookedByThePlayerAndFleesAlongItsPathUntilRemoved()
        {
            WildBunny bunny = Bunny<WildBunny>(out GameObject statesObject);
            var states = statesObject.AddComponent<WildBunnyStates>();
            states.wildBunny = bunny;
            BunnyJumpingIdle idling = State<BunnyJumpingIdle>(statesObject, "Idling");
            // With timeToJump at 1 second and a 0.5-second jump, the timeline is: still idling at
            // 0.5 s, jumping at 1.1 s, idling again at 1.7 s.
            idling.timeToJump = 1f;
            states.bunnyIdling = idling;
            states.bunnyJump = State<WildBunnyJump>(statesObject, "Jump");
            Animator jumpAnimator = states.bunnyJump.gameObject.AddComponent<Animator>();
            // The jump animator's controller lists three clips with the start, loop and end jump
            // names.
            jumpAnimator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "bunny_jump_start" }, new AnimationClip { name = "bunny_jump" }, new AnimationClip { name = "bunny_jump_end" } }
            };
            Scenes.Set(states.bunnyJump, "bunnyAnimator", jumpAnimator);
            // A linear 0-to-1 curve over 0.5 s moves the bunny to local (0, 0, 1), so one
            // completed hop from the origin leaves it near z = 1.
            states.bunnyJump.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            states.bunnyJump.timeAnimation = 0.5f;
            states.bunnyJump.finalLocalPosition = new Vector3(0f, 0f, 1f);
            states.bunnySpooked = State<BunnySpooked>(statesObject, "Spooked");
            // The flee path starts at the bunny's post-hop position z = 1, runs forward to z = 4,
            // then turns to x = 3.
            BGCcMath path = Path(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, 4f), new Vector3(3f, 0f, 4f));
            states.bunnyFollowPath = FollowPath(statesObject, path);
            // Only the idling state is made active; the others remain inactive until the state
            // machine switches to them.
            states.current = idling;
            idling.gameObject.SetActive(true);
            bunny.gameObject.SetActive(true);

            Seconds(0.5f);
            Assert.True(idling.gameObject.activeSelf);
            Seconds(0.6f);
            Assert.Same(states.bunnyJump, states.current);
            Seconds(0.6f);
            Assert.Same(idling, states.current);
            // Precision 1 compares after rounding to one decimal place, so any z from 0.95 up to
            // 1.05 passes.
            Assert.Equal(1f, bunny.transform.position.z, 1);

            Touch(bunny.detectionArea);
            Assert.Same(states.bunnySpooked, states.current);
            Assert.Same(pony.transform, states.bunnySpooked.lookAtTransform);
            // The spooked state hands over to path following only when the OnSpookedEnd animation
            // event arrives.
            AnimationEvent(bunny, "OnSpookedEnd");
            Assert.Same(states.bunnyFollowPath, states.current);
            Seconds(1.5f);
            // After 1.5 s on the path the bunny must be past z = 2.5, partway along the first leg
            // from z = 1 to z = 4.
            Assert.True(bunny.transform.position.z > 2.5f);
            // Unity's overloaded equality reports a destroyed component as null, so this waits for
            // the bunny to be destroyed; one more frame then lets the path object's destruction be
            // observed too.
            Until(() => bunny == null);
            Frames(1);
            Assert.True(path == null);
        }

        /// <summary>
        /// Builds a hole whose targets list holds the single given exit; for the exit hole that
        /// entry is null.
        /// </summary>
        static BunnyHole Hole(string name, Vector3 position, BunnyHole target = null)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            BunnyHole hole = go.AddComponent<BunnyHole>();
            Scenes.Set(hole, "detectionArea", go.AddComponent<SphereCollider>());
            Scenes.Set(hole, "targets", new List<BunnyHole> { target });
            Scenes.Set(hole, "groundParticles", go.AddComponent<ParticleSystem>());
            Scenes.Set(hole, "audioSource", go.AddComponent<AudioSource>());
            // Each sound is 4410 mono samples at 44100 Hz, i.e. 0.1 seconds long.
            Scenes.Set(hole, "holeIn", new List<AudioClip> { AudioClip.Create("in", 4410, 1, 44100, false) });
            Scenes.Set(hole, "holeOut", new List<AudioClip> { AudioClip.Create("out", 4410, 1, 44100, false) });
            return hole;
        }

        /// <summary>
        /// Spook, path run, hole transit with purse drop, then handing back to path following when
        /// the player reaches the end trigger.
        /// </summary>
        [Fact]
        public void ASpookedTutorialBunnyRunsThroughAHoleDropsThePurseAndRunsOffAtTheEnd()
        {
            TutorialBunny bunny = Bunny<TutorialBunny>(out GameObject statesObject);
            var states = statesObject.AddComponent<TutorialWildBunnyStates>();
            bunny.bunnyStates = states;
            bunny.sunnyPurse = Child(bunny.gameObject, "Purse");
            // The falling purse sits under the level root, created with false, and has a
            // destination at (22, 0, 2) where it is expected to land.
            bunny.fallingObject = Scenes.Add<FallingObject>(root.gameObject, "FallingPurse", false);
            bunny.fallingObject.destination = new GameObject("Ground").transform;
            bunny.fallingObject.destination.position = new Vector3(22f, 0f, 2f);
            bunny.endTrigger = Scenes.Add<Fenmetro.TriggerEventsDetector>(root.gameObject, "EndTrigger");
            states.wildBunny = bunny;
            states.bunnyIdling = State<BunnyIdling>(statesObject, "Idling");
            states.bunnySpooked = State<BunnySpooked>(statesObject, "Spooked");
            states.bunnyFollowPath = FollowPath(statesObject, Path(Vector3.zero, new Vector3(0f, 0f, 10f)));
            states.bunnyUsingHole = State<BunnyUsingHole>(statesObject, "UsingHole");
            // A zero entry time makes the hole transition immediate after detection.
            states.bunnyUsingHole.timeToEnterHole = 0f;
            states.bunnyUsingHole.seek = states.bunnyUsingHole.gameObject.AddComponent<SeekSteering>();
            states.bunnyUsingHole.OnBunnyInsideHole = new UnityEngine.Events.UnityEvent<GameObject>();
            states.bunnyStopping = State<BunnyStopping>(statesObject, "Stopping");
            states.current = states.bunnyIdling;
            states.bunnyIdling.gameObject.SetActive(true);
            BunnyHole exit = Hole("Exit", new Vector3(20f, 0f, 0f));
            // The entry hole at z = 2 targets the exit at x = 20, so passing through moves the
            // bunny twenty units sideways.
            BunnyHole hole = Hole("Hole", new Vector3(0f, 0f, 2f), exit);
            bunny.finalHole = exit;
            BunnyUsesHoleNode holeNode = Scenes.Add<BunnyUsesHoleNode>(root.gameObject, "HoleNode");
            Scenes.Set(holeNode, "bunnyHole", hole.gameObject);
            // The hole node checks each object the bunny reports as inside a hole; holeDone counts
            // its completed steps.
            states.bunnyUsingHole.OnBunnyInsideHole.AddListener(holeNode.CheckHole);
            int holeDone = 0;
            holeNode.onStepDone += n => holeDone++;
            var spook = Scenes.Add<SpookBunnyNode>(root.gameObject, "Spook", false);
            spook.bunny = bunny;
            bunny.gameObject.SetActive(true);
            // One frame lets the activated bunny and states initialise before the spook node is
            // enabled.
            Frames(1);

            // Enabling the spook node switches the bunny to spooked at once, without a frame
            // advancing.
            spook.gameObject.SetActive(true);
            Assert.Same(states.bunnySpooked, states.current);
            AnimationEvent(bunny, "OnSpookedEnd");
            Seconds(0.5f);
            // The hole's own sphere collider is sent to the bunny's hole detection child, as if
            // the bunny ran into it.
            bunny.holeDetectionArea.gameObject.SendMessage("OnTriggerEnter", hole.GetComponent<Collider>());
            Frames(1);

            Assert.Same(states.bunnyUsingHole, states.current);
            // On entry the bunny snaps to the hole's position and its UsingHole state keeps a zero
            // local offset under the bunny.
            Assert.Equal(hole.transform.position, bunny.transform.position);
            Assert.Equal(Vector3.zero, states.bunnyUsingHole.transform.localPosition);
            Assert.Equal(1, holeDone);
            // After 1.1 s the bunny is at the exit, the purse object is hidden, and the exit's
            // detection collider has been turned off.
            Seconds(1.1f);
            Assert.Equal(exit.transform.position, bunny.transform.position);
            Assert.False(bunny.sunnyPurse.activeSelf);
            Assert.False(exit.GetComponent<Collider>().enabled);
            // ChangeToRoam sends the bunny on from the exit; the test waits for idling and checks
            // that the purse has reached its destination.
            AnimationEvent(bunny, "ChangeToRoam");
            Until(() => states.current == states.bunnyIdling);
            Assert.True(bunny.transform.position.z > 1f);
            Assert.Equal(bunny.fallingObject.destination.position, bunny.fallingObject.transform.position);

            // The player entering the end trigger switches the bunny back to path following.
            bunny.endTrigger.gameObject.SendMessage("OnTriggerEnter", ponyCollider);
            Assert.Same(states.bunnyFollowPath, states.current);
        }

        /// <summary>
        /// Flee while the player is near, stop and idle after they leave, then walk the follow path
        /// when the bunny enters its zone.
        /// </summary>
        [Fact]
        public void AQuestBunnyFleesThePlayerStopsAndWalksOffWhenItsZoneIsReached()
        {
            QuestBunny bunny = Bunny<QuestBunny>(out GameObject statesObject);
            var states = statesObject.AddComponent<QuestBunnyStates>();
            states.questBunny = bunny;
            bunny.bunnyStates = states;
            states.bunnyIdling = State<BunnyIdling>(statesObject, "Idling");
            states.bunnyFlee = State<BunnyFlee>(statesObject, "Flee");
            states.bunnyFlee.avoidanceSteering = states.bunnyFlee.gameObject.AddComponent<AvoidanceSteering>();
            states.bunnyFlee.avoidanceSteering.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            states.bunnyFlee.pathSteering = states.bunnyFlee.gameObject.AddComponent<PathSteering>();
            // The flee path spans z = -10 to 10 through the bunny, so with the player behind at z
            // = -3 fleeing means moving toward positive z.
            states.bunnyFlee.pathSteering.path = Path(new Vector3(0f, 0f, -10f), new Vector3(0f, 0f, 10f));
            states.bunnyStopping = State<BunnyStopping>(statesObject, "Stopping");
            states.bunnyUsingHole = State<BunnyUsingHole>(statesObject, "UsingHole");
            // The follow path runs sideways at z = 6 from x = 0 to x = 4; the final check expects
            // x beyond 3.5.
            states.bunnyFollowPath = FollowPath(statesObject, Path(new Vector3(0f, 0f, 6f), new Vector3(4f, 0f, 6f)));
            states.bunnyFall = State<BunnyFall>(statesObject, "Fall");
            states.bunnyJumpingIdle = State<BunnyJumpingIdle>(statesObject, "JumpingIdle");
            states.bunnyJump = State<WildBunnyJump>(statesObject, "Jump");
            states.current = states.bunnyIdling;
            states.bunnyIdling.gameObject.SetActive(true);
            var zone = Scenes.Add<ZoneElementNode>(root.gameObject, "BunnyZone", false);
            zone.element = bunny.gameObject;
            // The zone node's trigger is a separate detector under the root, fired manually with
            // the bunny's collider later.
            zone.zoneTrigger = Scenes.Add<Fenmetro.TriggerEventsDetector>(root.gameObject, "ZoneTrigger");
            bunny.elementNode = zone;
            bunny.questCompleteNode = Scenes.Add<GameNode>(root.gameObject, "QuestComplete");
            zone.gameObject.SetActive(true);
            bunny.gameObject.SetActive(true);
            Frames(1);

            // Entering detection switches to flee in the same call, before any frame runs.
            Touch(bunny.detectionArea);
            Assert.Same(states.bunnyFlee, states.current);
            Seconds(1f);
            Assert.True(bunny.transform.position.z > 1f);
            // Leaving detection goes to stopping, which settles into idling with zero velocity.
            bunny.detectionArea.gameObject.SendMessage("OnTriggerExit", ponyCollider);
            Assert.Same(states.bunnyStopping, states.current);
            Until(() => states.current == states.bunnyIdling);
            Assert.Equal(Vector3.zero, bunny.body.velocity);

            zone.zoneTrigger.gameObject.SendMessage("OnTriggerEnter", bunny.bunnyCollider);
            Assert.Same(states.bunnyFollowPath, states.current);
            // Reaching the end of the follow path disables the bunny collider and makes its body
            // kinematic.
            Until(() => !bunny.bunnyCollider.enabled);
            Assert.True(bunny.body.isKinematic);
            Assert.True(bunny.transform.position.x > 3.5f);
        }

        /// <summary>
        /// Assembles a crab with all six states under a States child, wired while the object is
        /// inactive, with Idle as the only active state.
        /// </summary>
        static WildCrab Crab(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            WildCrab crab = go.AddComponent<WildCrab>();
            // Rigidbody and CrabAnimatorController are read, not added, so they must already exist
            // once WildCrab has been added.
            crab.body = go.GetComponent<Rigidbody>();
            crab.body.useGravity = false;
            crab.crabAnimController = go.GetComponent<CrabAnimatorController>();
            Scenes.Set(crab.crabAnimController, "animator", go.AddComponent<Animator>());
            Scenes.Set(crab.crabAnimController, "eventRemapper", Remapper(go));
            crab.groundCollider = go.AddComponent<BoxCollider>();
            CharacterTrigger detection = Scenes.Add<CharacterTrigger>(go, "Detection");
            detection.gameObject.AddComponent<SphereCollider>();
            Scenes.Set(crab, "detectionArea", detection);
            GameObject statesObject = Child(go, "States");
            crab.states = statesObject.AddComponent<WildCrabStates>();
            Scenes.Set(crab.states, "crab", crab);
            var idle = State<WildCrabIdle>(statesObject, "Idle");
            var follow = State<WildCrabFollow>(statesObject, "Follow");
            // Reuses an ArrivalSteering already on the follow state if one is present, otherwise
            // adds one.
            Scenes.Set(follow, "arrivalSteering", follow.GetComponent<ArrivalSteering>() ?? follow.gameObject.AddComponent<ArrivalSteering>());
            var burrow = State<WildCrabBurrow>(statesObject, "Burrow");
            burrow.timeBurrowed = 1f;
            burrow.arrivalSteering = burrow.gameObject.AddComponent<ArrivalSteering>();
            var delivered = State<WildCrabDelivered>(statesObject, "Delivered");
            delivered.arrivalSteering = delivered.gameObject.AddComponent<ArrivalSteering>();
            delivered.deliveredPosition = new GameObject("Pen").transform;
            delivered.deliveredPosition.position = new Vector3(-5f, 0f, 0f);
            // Pairs each state with its name and passes both to Scenes.Set on the crab's states,
            // so every state is reachable from it.
            foreach (var (field, state) in new (string, Character.State)[] { ("idle", idle), ("follow", follow), ("burrow", burrow), ("delivered", delivered),
                ("celebrate", State<WildCrabCelebrate>(statesObject, "Celebrate")), ("outFromCave", State<WildCrabOutFromCave>(statesObject, "OutFromCave")) })
            {
                Scenes.Set(crab.states, field, state);
            }
            crab.states.current = idle;
            idle.gameObject.SetActive(true);
            return crab;
        }

        /// <summary>
        /// Straight-line world distance between two components' transforms.
        /// </summary>
        static float Distance(Component a, Component b)
        {
            return Vector3.Distance(a.transform.position, b.transform.position);
        }

        /// <summary>
        /// Two crabs form a follow chain, the leader burrows in mud and returns to idle, and the
        /// second is delivered to its pen and celebrates.
        /// </summary>
        [Fact]
        public void WildCrabsJoinTheChainBurrowInMudAndAreDeliveredToTheirZone()
        {
            // The crabs start at x = 4 and x = 8 while the pony is at z = -3.
            WildCrab first = Crab("Crab1", new Vector3(4f, 0f, 0f));
            WildCrab second = Crab("Crab2", new Vector3(8f, 0f, 0f));
            var zone = Scenes.Add<ZoneElementNode>(root.gameObject, "CrabZone", false);
            zone.element = second.gameObject;
            zone.zoneTrigger = Scenes.Add<Fenmetro.TriggerEventsDetector>(root.gameObject, "ZoneTrigger");
            second.elementNode = zone;
            second.startCelebrationNode = Scenes.Add<GameNode>(root.gameObject, "Celebration");
            var chain = Scenes.Add<CrabFollowChain>(root.gameObject, "CrabChain", false);
            Scenes.Set(chain, "wildCrabs", new List<WildCrab> { first, second });
            first.gameObject.SetActive(true);
            second.gameObject.SetActive(true);
            zone.gameObject.SetActive(true);
            chain.gameObject.SetActive(true);
            Frames(1);
            // Passing true lets GetComponentInChildren find the follow state while it is still
            // inactive.
            WildCrabFollow secondFollow = second.GetComponentInChildren<WildCrabFollow>(true);

            // Touching both crabs joins them in chain order: the second follows the first and its
            // detection child is deactivated.
            Touch(first.GetComponentInChildren<CharacterTrigger>());
            Touch(second.GetComponentInChildren<CharacterTrigger>());
            Assert.Same(first.transform, secondFollow.FollowSubject);
            Assert.False(second.GetComponentInChildren<CharacterTrigger>(true).gameObject.activeSelf);
            // After 4 s each link is about one unit behind the one ahead, checked after rounding
            // to one decimal.
            Seconds(4f);
            Assert.Equal(1f, Distance(first, pony), 1);
            Assert.Equal(1f, Distance(second, first), 1);

            // The Mud tag on the collider is what the crab's trigger handler receives; burrowing
            // makes the second crab follow the pony directly.
            var mud = new GameObject("Mud") { tag = "Mud" };
            mud.transform.position = first.transform.position;
            first.gameObject.SendMessage("OnTriggerEnter", mud.AddComponent<BoxCollider>());
            WildCrabBurrow burrow = first.GetComponentInChildren<WildCrabBurrow>();
            Assert.Same(burrow, first.states.current);
            Assert.Same(pony.transform, secondFollow.FollowSubject);
            Seconds(2f);
            Assert.Equal(new Vector3(4f, 0f, 0f), first.transform.position);
            // ChangeToRoam, sent to the animator controller's object, ends the burrow and returns
            // the crab to idle.
            AnimationEvent(first.crabAnimController, "ChangeToRoam");
            Assert.IsType<WildCrabIdle>(first.states.current);

            // The zone trigger receives the second crab's ground collider, switching it to
            // delivered at once.
            zone.zoneTrigger.gameObject.SendMessage("OnTriggerEnter", second.groundCollider);
            Assert.IsType<WildCrabDelivered>(second.states.current);
            Until(() => second.body.isKinematic);
            // Precision 0 rounds to whole units, so the crab only needs to end near the pen at x =
            // -5.
            Assert.Equal(-5f, second.transform.position.x, 0);
            Assert.False(second.groundCollider.enabled);
            // Invoking the celebration node's onStepDone by hand stands in for that node
            // finishing, which moves the crab to celebrate.
            second.startCelebrationNode.onStepDone(second.startCelebrationNode);
            Assert.IsType<WildCrabCelebrate>(second.states.current);
            Assert.True(second.states.current.gameObject.activeSelf);
        }

        /// <summary>
        /// Calls PathSteering and ArrivalSteering directly with chosen positions instead of running
        /// frames.
        /// </summary>
        [Fact]
        public void StrictPathSteeringWalksThePathPointByPointAndArrivalSlowsNearItsTarget()
        {
            var walker = new GameObject("Walker");
            // The walker stays inactive until its steering path is set, then is activated.
            walker.SetActive(false);
            walker.transform.position = new Vector3(0f, 0f, -1f);
            PathSteering path = walker.AddComponent<PathSteering>();
            path.steeringMode = PathSteering.PathSteeringMode.STRICT;
            path.path = Path(Vector3.zero, new Vector3(0f, 0f, 10f));
            walker.SetActive(true);

            // From z = -1 the step points straight along +z; here its length equals the first
            // argument, 0.5.
            Assert.Equal(new Vector3(0f, 0f, 0.5f), path.Steer(0.5f, 1f, Vector3.zero));
            walker.transform.position = new Vector3(1f, 0f, 0.5f);
            // From (1, 0, 0.5) the nearest path point is (0, 0, 1), and (0, 0, 1) minus (1, 0,
            // 0.5) gives (-1, 0, 0.5), normalised here.
            Assert.Equal(new Vector3(-1f, 0f, 0.5f).normalized, path.Steer(1f, 1f, Vector3.zero));
            Assert.Equal(new Vector3(0f, 0f, 1f), path.closestPoint);
            // Moves the walker in 0.5 steps from z = 1 up to at most z = 11 (21 positions),
            // stopping as soon as the path reports it is finished.
            for (float z = 1f; z <= 11f && !path.finishedPath; z += 0.5f)
            {
                walker.transform.position = new Vector3(0f, 0f, z);
                path.Steer(1f, 1f, Vector3.zero);
            }
            Assert.True(path.finishedPath);
            // Reversing a finished path flips the tangent from +z to -z.
            path.SwapDirection();
            Assert.Equal(new Vector3(0f, 0f, -1f), path.tangent);

            walker.transform.position = new Vector3(0f, 0f, 11f);
            ArrivalSteering arrival = walker.AddComponent<ArrivalSteering>();
            // From z = 11 the first target at z = 20 lies 9 units away, outside the 1-unit slowing
            // radius; the second at z = 11.5 lies 0.5 units away, inside it.
            arrival.slowingRadius = 1f;
            Assert.Equal(new Vector3(0f, 0f, 0.5f), arrival.Steer(2f, 0.5f, Vector3.zero, new Vector3(0f, 0f, 20f)));
            Assert.Equal(new Vector3(0f, 0f, 1f), arrival.Steer(2f, 5f, Vector3.zero, new Vector3(0f, 0f, 11.5f)));
        }
    }
}
