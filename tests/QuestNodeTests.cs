/*
 * Tests for the quest-graph nodes, each building a small tree of nodes in a fresh scene, switching
 * it on, advancing frames or seconds, and checking which nodes are active, what was reported done
 * and what changed in the world. The constructor boots the game, adds a virtual keyboard and
 * builds a level object with a fully wired test character whose exploration states the tests read
 * and sometimes swap. Helpers create nodes, triggers, timers, save data and a mission screen with
 * its guide system. Enter and Press stand in for the player walking into triggers and pressing
 * keys, and Done records every completion a node reports.
 */
using System.Collections.Generic;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so the constructor rebuilds the level,
    /// character and keyboard each time and no node state carries over between tests.
    /// </summary>
    public class QuestNodeTests : GameTest
    {
        /// <summary>
        /// Overrides GetCharacter to hand back whatever the character field holds; the constructor
        /// sets it to the test character, so the level object exposes that character.
        /// </summary>
        public class LevelRoot : GameNode
        {
            public MLPCharacter character;

            public override MLPCharacter GetCharacter()
            {
                return character;
            }
        }

        /// <summary>
        /// Comes from Scenes.Boot; tests read its save data handler and its first PlayerInput.
        /// </summary>
        readonly BaseSystem baseSystem;
        /// <summary>
        /// Virtual keyboard device that Press and the direct Press/Release calls drive.
        /// </summary>
        readonly Keyboard keyboard;
        /// <summary>
        /// Root object that every node, trigger and UI piece built through the helpers is parented
        /// to.
        /// </summary>
        readonly GameObject level;
        readonly MLPCharacter sunny;
        /// <summary>
        /// Sphere collider on a separate object carrying a CharacterCollider that points at the
        /// character; Enter and the zone tests pass it as the "other" collider.
        /// </summary>
        readonly Collider sunnyCollider;
        /// <summary>
        /// Shared with tests that compare or overwrite current to check which state a node put the
        /// character in.
        /// </summary>
        readonly Character.ExplorationStates states;

        public QuestNodeTests()
        {
            // Two frames after booting before anything else is built, so the booted system has run
            // before the level is added.
            baseSystem = Scenes.Boot();
            Frames(2);
            keyboard = InputSystem.AddDevice<Keyboard>();
            level = new GameObject("Level");
            // The empty children array is set before LevelRoot is added to the same object.
            level.AddComponent<NodeResources>().children = new NodeResources[0];
            LevelRoot root = level.AddComponent<LevelRoot>();

            var go = new GameObject("Sunny");
            // The character object is kept inactive while its components are added and filled in
            // directly below.
            go.SetActive(false);
            sunny = root.character = go.AddComponent<MLPCharacter>();
            KeyboardInput keys = go.AddComponent<KeyboardInput>();
            // Press(Key.E) in the tests means interact and Press(Key.Space) means jump because of
            // these two bindings.
            keys.interact = Key.E;
            keys.jump = Key.Space;
            sunny.input = go.AddComponent<PlayerInput>();
            sunny.input.inputs.Add(keys);
            sunny.bodyController = go.AddComponent<BodyController>();
            sunny.bodyController.grounded = true;
            sunny.bodyController.body = go.AddComponent<Rigidbody>();
            sunny.bodyController.characterModel = Scenes.Add<CharacterModel>(go, "Model");
            sunny.bodyController.characterModel.animator = sunny.bodyController.characterModel.gameObject.AddComponent<Animator>();
            sunny.builtinProps = go.AddComponent<BuiltinProps>();
            // Only one roller prop, created with its active flag passed as false.
            sunny.builtinProps.rollerProps = new[] { Scenes.Add<Transform>(go, "Rollers", false).gameObject };
            states = Scenes.Add<Character.ExplorationStates>(go, "States");
            states.character = sunny;
            // Idling is both the starting state and the one tests restore after a temporary swap.
            states.current = states.idling = Scenes.Add<Character.Idling>(states.gameObject, "Idling");
            // The other states are added with their active flag false; tests check states.current,
            // not which objects are active, to see a switch.
            states.walking = Scenes.Add<Character.Walking>(states.gameObject, "Walking", false);
            states.repositioning = Scenes.Add<Character.Repositioning>(states.gameObject, "Repositioning", false);
            states.kicking = Scenes.Add<Character.Kicking>(states.gameObject, "Kicking", false);
            sunny.bodyController.states = states;
            // The collider lives on its own object under the level, linked back to the character
            // through CharacterCollider.character.
            var body = Scenes.Add<SphereCollider>(level, "SunnyCollider");
            body.gameObject.AddComponent<CharacterCollider>().character = go;
            sunnyCollider = body;
        }

        /// <summary>
        /// Creates a node under another node's object; the default false active flag means the
        /// parent decides when it starts, and tests pass true for start nodes and branches that
        /// must already be active.
        /// </summary>
        static T Node<T>(Component parent, string name, bool active = false) where T : GameNode
        {
            return Scenes.Add<T>(parent.gameObject, name, active);
        }

        /// <summary>
        /// Creates a top-level inactive node under the level; the test switches it on once wiring
        /// is finished.
        /// </summary>
        T Node<T>(string name) where T : GameNode
        {
            return Scenes.Add<T>(level, name, false);
        }

        /// <summary>
        /// A CharacterTrigger needs a collider on its object, so a SphereCollider is added next to
        /// it.
        /// </summary>
        CharacterTrigger Trigger(string name)
        {
            CharacterTrigger trigger = Scenes.Add<CharacterTrigger>(level, name);
            trigger.gameObject.AddComponent<SphereCollider>();
            return trigger;
        }

        /// <summary>
        /// SendMessage calls OnTriggerEnter on every script on the trigger's object with the
        /// character collider, so a trigger fires without any physics step.
        /// </summary>
        void Enter(CharacterTrigger trigger)
        {
            trigger.gameObject.SendMessage("OnTriggerEnter", sunnyCollider);
        }

        /// <summary>
        /// The press and the release each get their own frame, so code polling for a button going
        /// down and then up sees both edges; each call advances two frames.
        /// </summary>
        void Press(Key key)
        {
            keyboard[key].Press();
            Frames(1);
            keyboard[key].Release();
            Frames(1);
        }

        /// <summary>
        /// Subscribe before the node is activated so no completion is missed; the list gets one
        /// entry per onStepDone call, which lets tests assert single or repeated reports.
        /// </summary>
        static List<GameNode> Done(GameNode node)
        {
            var done = new List<GameNode>();
            node.onStepDone += n => done.Add(n);
            return done;
        }

        /// <summary>
        /// Timer node created inactive with its duration in seconds; the parent activates it.
        /// </summary>
        static TimerNode Timer(Component parent, string name, float total)
        {
            TimerNode timer = Node<TimerNode>(parent, name);
            timer.total = total;
            return timer;
        }

        /// <summary>
        /// Builds save data with the holder inactive so the root and quest objects are fully linked
        /// before activation: the root maps the key "quest" to the quest object, whose parent is
        /// the root.
        /// </summary>
        DataObject QuestData()
        {
            var holder = new GameObject("Save");
            holder.SetActive(false);
            RootDataObject root = Scenes.Add<RootDataObject>(holder, "Root");
            root.onData = new UnityEngine.Events.UnityEvent();
            DataObject quest = Scenes.Add<DataObject>(holder, "QuestData");
            quest.parent = root;
            quest.keyValues = new DataKeyValue[0];
            quest.onData = new UnityEngine.Events.UnityEvent();
            root.keyValues = new[] { new DataKeyValue { key = "quest", dataObject = quest } };
            // Activated last, after the key table and events exist.
            holder.SetActive(true);
            return quest;
        }

        /// <summary>
        /// Builds the mission screen inactive, fills every reference the quest nodes touch, then
        /// activates it; a guide system is built alongside and tests find it with FindObjectOfType.
        /// </summary>
        MissionScreen BuildMissionScreen()
        {
            MissionScreen screen = Scenes.Add<MissionScreen>(level, "MissionScreen", false);
            screen.animator = screen.gameObject.AddComponent<Animator>();
            screen.pickElementsAnimator = Scenes.Add<Animator>(screen.gameObject, "PickElements");
            screen.pickElementsPivotes = new[] { Scenes.Add<Transform>(screen.gameObject, "Slot1"), Scenes.Add<Transform>(screen.gameObject, "Slot2") };
            screen.cluesAnimator = Scenes.Add<Animator>(screen.gameObject, "Clues");
            screen.cluesCount = Scenes.Add<TextMeshProUGUI>(screen.cluesAnimator.gameObject, "Count");
            screen.cluesAmount = Scenes.Add<TextMeshProUGUI>(screen.cluesAnimator.gameObject, "Amount");
            screen.obstacleCourseUI = Scenes.Add<Transform>(screen.gameObject, "Course").gameObject;
            screen.simpleObstacleCourseUI = Scenes.Add<Transform>(screen.gameObject, "SimpleCourse").gameObject;
            screen.simpleCountdownText = Scenes.Add<TextMeshProUGUI>(screen.simpleObstacleCourseUI, "Countdown");
            screen.elementCountText = Scenes.Add<TextMeshProUGUI>(screen.obstacleCourseUI, "Count");
            screen.worldToGUIAnimationNode = Scenes.Add<WorldToGUIAnimationNode>(screen.gameObject, "WorldToGUI", false);
            screen.gameObject.SetActive(true);

            GuideSystem guide = Scenes.Add<GuideSystem>(level, "GuideSystem", false);
            guide.navigator = Scenes.Add<AINavigator>(guide.gameObject, "Butterfly", false);
            var fsm = Scenes.Add<GuideSystemNavigation.FSM_GuideSystem>(guide.gameObject, "FSM", false);
            // Each name is a non-public instance field of FSM_GuideSystem; its declared type
            // decides which state component goes on a child object of that name.
            foreach (string state in new[] { "wait", "signal", "idle", "stop" })
            {
                // If one of these fields is renamed, GetField returns null and reading FieldType
                // throws, failing the test before it starts.
                System.Type type = typeof(GuideSystemNavigation.FSM_GuideSystem).GetField(state, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
                GameObject go = Scenes.Add<Transform>(fsm.gameObject, state, false).gameObject;
                // Scenes.Set stores the new component in the private field of the same name.
                Scenes.Set(fsm, state, go.AddComponent(type));
            }
            // Starts the state machine in the component just stored in its stop field.
            fsm.current = (GuideSystemNavigation.GuideSystemState)fsm.GetType().GetField("stop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(fsm);
            // The FSM is attached to the guide before the guide object is activated.
            Scenes.Set(guide, "FSM", fsm);
            guide.gameObject.SetActive(true);
            return screen;
        }

        /// <summary>
        /// Silhouette and icon prefabs are named after the element so tests can recognise the
        /// copies, which Unity names with a "(Clone)" suffix, on the mission screen.
        /// </summary>
        static PickElementData Element(string name)
        {
            PickElementData data = ScriptableObject.CreateInstance<PickElementData>();
            data.siloutePrefab = new GameObject(name + "Silhouette");
            data.iconPrefab = new GameObject(name + "Icon");
            return data;
        }

        [Fact]
        public void AQuestRunsItsStartObjectivesAndCompletedNodesAndSavesItIsCompleted()
        {
            QuestNode quest = Node<QuestNode>("Quest");
            quest.dataObject = QuestData();
            // Only the start node is created active; the objectives and the completed node wait
            // for the quest to turn them on.
            quest.startNode = Node<InteractionQuestNode>(quest, "TalkToHitch", true);
            TriggerNode reach = Node<TriggerNode>(quest, "ReachTheGate");
            CharacterTrigger gate = Trigger("Gate");
            reach.characterTrigger = gate;
            SequenceNode steps = Node<SequenceNode>(quest, "Steps");
            TimerNode wait = Timer(steps, "Wait", 1f);
            InputNode jump = Node<InputNode>(steps, "Jump");
            jump.actions = new List<MLPAction> { MLPAction.JUMP };
            // Objectives run in list order: reaching the gate first, then the wait-and-jump
            // sequence.
            quest.objectiveNodes = new List<GameNode> { reach, steps };
            quest.completedNode = Timer(quest, "Celebrate", 0.5f);
            var started = new List<GameNode>();
            quest.onStepStarted += n => started.Add(n);
            List<GameNode> done = Done(quest);
            quest.gameObject.SetActive(true);
            Frames(2);

            // Entering the gate before the start interaction is finished leaves the objective
            // inactive.
            Enter(gate);
            Assert.False(reach.gameObject.activeSelf);
            // Finishing the start interaction reports the quest as started once and hands over to
            // the first objective.
            Press(Key.E);
            Assert.Equal(new GameNode[] { quest }, started);
            Assert.False(quest.startNode.gameObject.activeSelf);
            Assert.True(reach.gameObject.activeSelf);

            // The second entry completes the first objective, so the sequence starts with the
            // timer and keeps the jump input off.
            Enter(gate);
            Assert.False(reach.gameObject.activeSelf);
            Assert.True(wait.gameObject.activeSelf);
            Assert.False(jump.gameObject.activeSelf);
            // 1.1 s is past the 1 s timer, so the sequence moves on to the jump input.
            Seconds(1.1f);
            Assert.False(wait.gameObject.activeSelf);
            Assert.True(jump.gameObject.activeSelf);
            Assert.False(quest.completedNode.gameObject.activeSelf);

            // Jumping ends the last objective and turns on the 0.5 s completed node; after 0.6 s
            // the quest reports done once.
            Press(Key.Space);
            Assert.True(quest.completedNode.gameObject.activeSelf);
            Seconds(0.6f);
            Assert.Equal(new GameNode[] { quest }, done);
            Assert.False(quest.completedNode.gameObject.activeSelf);
            // Completion is written to the quest data and reaches the saved data under the "quest"
            // key set up in QuestData.
            Assert.Equal(true, quest.dataObject.data["completed"]);
            var saved = (Dictionary<string, object>)baseSystem.saveDataHandler.GetDataSync()["quest"];
            Assert.Equal(true, saved["completed"]);

            QuestNode together = Node<QuestNode>("Together");
            // With all objectives enabled both timers run together; the quest has no data object
            // here.
            together.enableAllObjectives = true;
            together.startNode = Timer(together, "Begin", 0.1f);
            together.startNode.gameObject.SetActive(true);
            TimerNode slow = Timer(together, "Slow", 2f);
            TimerNode quick = Timer(together, "Quick", 1f);
            together.objectiveNodes = new List<GameNode> { slow, quick };
            together.completedNode = Timer(together, "Cheer", 0.5f);
            together.gameObject.SetActive(true);
            // Trace: the 0.1 s start ends, then both objectives start; the 1 s one ends at about
            // 1.1 s and the 2 s one at about 2.1 s, so at 1.3 s only the slow one is still active.
            Seconds(1.3f);
            Assert.False(quick.gameObject.activeSelf);
            Assert.True(slow.gameObject.activeSelf);
            Assert.False(together.completedNode.gameObject.activeSelf);
            // At about 2.3 s the slow objective has ended and the completed node is active.
            Seconds(1f);
            Assert.True(together.completedNode.gameObject.activeSelf);
        }
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AConditionalFlowTakesTheBranchItsConditionPicks(bool metHitch)
        {
            // Data object named "Progress", the name the condition's resourceName points at.
            DataObject progress = Scenes.Add<DataObject>(level, "Progress");
            progress.data = new Dictionary<string, object>();
            // When metHitch is false the key is absent, not false, and the fail branch must be
            // chosen.
            if (metHitch)
            {
                progress.data["hitch"] = true;
            }
            ConditionalFlowNode flow = Node<ConditionalFlowNode>("MetHitch");
            var condition = ScriptableObject.CreateInstance<ProgressionCondition>();
            condition.resourceName = "Progress";
            condition.dataKey = "hitch";
            flow.conditionObject = condition;
            flow.passConditionNode = Timer(flow, "Greet", 0.5f);
            flow.failConditionNode = Timer(flow, "Introduce", 0.5f);
            List<GameNode> done = Done(flow);
            flow.gameObject.SetActive(true);
            Frames(1);

            // Exactly one branch is active, picked by the condition.
            Assert.Equal(metHitch, flow.passConditionNode.gameObject.activeSelf);
            Assert.Equal(!metHitch, flow.failConditionNode.gameObject.activeSelf);
            // The chosen 0.5 s branch ends within 0.6 s and the flow reports done.
            Seconds(0.6f);
            Assert.NotEmpty(done);
        }

        [Fact]
        public void ASplitFlowKeepsTheBranchChosenAndEndsWithIt()
        {
            SplitFlowNode split = Node<SplitFlowNode>("Split");
            // Both branches start active so either trigger can be the one taken.
            SequenceNode left = Node<SequenceNode>(split, "Left", true);
            TriggerNode goLeft = Node<TriggerNode>(left, "GoLeft");
            goLeft.characterTrigger = Trigger("LeftPath");
            TimerNode walkLeft = Timer(left, "WalkLeft", 0.5f);
            SequenceNode right = Node<SequenceNode>(split, "Right", true);
            TriggerNode goRight = Node<TriggerNode>(right, "GoRight");
            goRight.characterTrigger = Trigger("RightPath");
            // splitNodes is set through Scenes.Set by name: the first node of each branch, in
            // branch order.
            Scenes.Set(split, "splitNodes", new List<GameNode> { goLeft, goRight });
            List<GameNode> done = Done(split);
            split.gameObject.SetActive(true);
            Frames(1);

            // Taking the left path keeps the left branch, turns the right one off and continues
            // the left sequence.
            Enter(goLeft.characterTrigger);
            Assert.True(left.gameObject.activeSelf);
            Assert.False(right.gameObject.activeSelf);
            Assert.True(walkLeft.gameObject.activeSelf);
            Assert.Empty(done);
            // The flow reports done only after the rest of the chosen branch, the 0.5 s walk, has
            // ended.
            Seconds(0.6f);
            Assert.Equal(new GameNode[] { split }, done);
        }

        [Fact]
        public void ResetNodesStartTheirQuestOrSequenceOver()
        {
            QuestNode quest = Node<QuestNode>("Quest");
            quest.startNode = Node<InteractionQuestNode>(quest, "Start", true);
            // A 10 s objective stays active for the whole test, so only the reset can switch it
            // off.
            quest.objectiveNodes = new List<GameNode> { Timer(quest, "Objective", 10f) };
            // A zero-length completed node.
            quest.completedNode = Timer(quest, "Completed", 0f);
            ResetNode reset = Node<ResetNode>("ResetQuest");
            reset.nodeToReset = quest;
            quest.gameObject.SetActive(true);
            Frames(1);
            Press(Key.E);
            Assert.True(quest.objectiveNodes[0].gameObject.activeSelf);

            // Subscribed before activation so the reset's own done report is captured.
            List<GameNode> resetDone = Done(reset);
            reset.gameObject.SetActive(true);
            Frames(1);
            // The reset runs within one frame: it reports done, turns the quest's start node back
            // on and the objective off, and pressing E again restarts the quest.
            Assert.NotEmpty(resetDone);
            Assert.True(quest.startNode.gameObject.activeSelf);
            Assert.False(quest.objectiveNodes[0].gameObject.activeSelf);
            Press(Key.E);
            Assert.True(quest.objectiveNodes[0].gameObject.activeSelf);

            SequenceNode loop = Node<SequenceNode>("Loop");
            TimerNode step = Timer(loop, "Step", 0.5f);
            // A reset-parent node as the last step makes the sequence loop.
            Node<ResetParentNode>(loop, "Again");
            List<GameNode> loopDone = Done(loop);
            loop.gameObject.SetActive(true);
            Frames(1);
            // Trace: the 0.5 s step ends, the reset-parent restarts the sequence, and the step is
            // active again at 0.6 s and again at 1.2 s; the loop never reports done.
            Seconds(0.6f);
            Assert.True(step.gameObject.activeSelf);
            Seconds(0.6f);
            Assert.True(step.gameObject.activeSelf);
            Assert.Empty(loopDone);
        }

        [Fact]
        public void AProgressionNodeTurnsOnTheNextNodeWhenItsRequirementIsDone()
        {
            ProgressionNode progression = Node<ProgressionNode>("Progression");
            // Two triggers on one multi-trigger node; entering either one satisfies it.
            MultiTriggerNode anyBridge = Node<MultiTriggerNode>(progression, "AnyBridge", true);
            anyBridge.characterTriggers = new List<CharacterTrigger> { Trigger("NorthBridge"), Trigger("SouthBridge") };
            progression.requirementNode = anyBridge;
            // The activated node sits under the level, not under the progression node.
            progression.activatedNode = Timer(level.transform, "Next", 1f);
            List<GameNode> done = Done(progression);
            progression.gameObject.SetActive(true);
            Frames(1);

            // Entering only the second bridge is enough: the progression reports done, turns on
            // the next node and switches itself off.
            Enter(anyBridge.characterTriggers[1]);
            Assert.Equal(new GameNode[] { progression }, done);
            Assert.True(progression.activatedNode.gameObject.activeSelf);
            Assert.False(progression.gameObject.activeSelf);
        }

        [Fact]
        public void WaitingForAUniqueInputBlocksTheOthersAndReportsOnce()
        {
            WaitForUniqueInputNode node = Node<WaitForUniqueInputNode>("PressJump");
            node.requiredInput = new List<MLPAction> { MLPAction.JUMP };
            List<GameNode> done = Done(node);
            node.gameObject.SetActive(true);
            Frames(1);
            // The first input handler held by the booted system, read to see whether the node lets
            // other actions through.
            PlayerInput input = baseSystem.inputs[0];

            // While the node waits for jump, holding Enter must not register as interact on that
            // handler.
            keyboard[Key.Enter].Press();
            Frames(1);
            Assert.False(input.GetButtonDown(MLPAction.INTERACT));
            keyboard[Key.Enter].Release();
            // One jump press plus extra frames gives exactly one done report.
            Press(Key.Space);
            Frames(3);
            Assert.Single(done);

            // Switching the node off and on re-arms it without a new report until jump is pressed
            // again, which raises the count to two.
            node.gameObject.SetActive(false);
            node.gameObject.SetActive(true);
            Frames(3);
            Assert.Single(done);
            Press(Key.Space);
            Assert.Equal(2, done.Count);
        }

        [Fact]
        public void AnInteractableNodeShowsItsPromptNearAndEndsOnInteract()
        {
            InteractableQuestNode node = Node<InteractableQuestNode>("TalkToHitch");
            node.characterTrigger = Trigger("Near");
            // Two triggers: one for being in sight, which shows the prompt, and one for being
            // near, which allows interaction.
            node.characterTriggerVisible = Trigger("InSight");
            InteractableIndicator indicator = Scenes.Add<InteractableIndicator>(level, "Indicator");
            indicator.gui3DParentA = Scenes.Add<Transform>(indicator.gameObject, "Prompt").gameObject;
            node.interactableIndicator = indicator;
            List<GameNode> done = Done(node);
            node.gameObject.SetActive(true);
            Frames(1);
            Assert.False(indicator.gui3DParentA.activeSelf);

            Enter(node.characterTriggerVisible);
            Assert.True(indicator.gui3DParentA.activeSelf);
            // Interacting while only in sight does nothing.
            Press(Key.E);
            Assert.Empty(done);

            Enter(node.characterTrigger);
            // Put the character in a waiting state; interact presses are ignored until it is back
            // in idling.
            states.waiting = Scenes.Add<Character.Waiting>(states.gameObject, "Waiting", false);
            states.current = states.waiting;
            Press(Key.E);
            Assert.Empty(done);
            states.current = states.idling;
            // In idling and near, interact ends the node once, hides the prompt, disables the
            // indicator's input and switches the near trigger off.
            Press(Key.E);
            Assert.Equal(new GameNode[] { node }, done);
            Assert.False(indicator.gui3DParentA.activeSelf);
            Assert.False(indicator.IsInputEnabled());
            Assert.False(node.characterTrigger.gameObject.activeSelf);
        }

        [Fact]
        public void SkippingANodeAppliesWhatItDoesAndHandsBack()
        {
            var gate = new GameObject("Gate");
            gate.SetActive(false);
            EnableGameObjectNode open = Node<EnableGameObjectNode>("OpenGate");
            open.enablingObject = gate;
            Animator hitch = Scenes.Add<Animator>(level, "Hitch");
            AnimatorParameterNode wave = Node<AnimatorParameterNode>("Wave");
            wave.animator = hitch;
            wave.name = "Waving";
            wave.value = true;
            WalkingNode walk = Node<WalkingNode>("Walk");
            // Counts how many times the Skip callbacks are called; each node should call its
            // callback once.
            int skipped = 0;

            // Each node is skipped without being activated, so the test checks that skipping still
            // applies the node's effect: gate shown, "Waving" bool set, character in the walking
            // state.
            open.Skip(() => skipped++);
            wave.Skip(() => skipped++);
            walk.Skip(() => skipped++);

            Assert.Equal(3, skipped);
            Assert.True(gate.activeSelf);
            Assert.True(hitch.GetBool("Waving"));
            Assert.Same(states.walking, states.current);
        }
        [Fact]
        public void CharacterNodesMoveRepositionWalkAndKickSunnyInTurn()
        {
            // The move node is expected to place the character at the object named
            // "CharacterPosition" with its rotation.
            Transform spot = Scenes.Add<Transform>(level, "CharacterPosition");
            spot.position = new Vector3(4f, 0f, 2f);
            spot.rotation = Quaternion.Euler(0f, 90f, 0f);
            // A non-zero starting velocity, so the test can see that the move node zeroes it.
            sunny.bodyController.body.velocity = Vector3.one;
            SequenceNode scene = Node<SequenceNode>("Scene");
            Node<MoveCharacterNode>(scene, "Move");
            RepositionQuestNode reposition = Node<RepositionQuestNode>(scene, "Reposition");
            reposition.destination = Scenes.Add<Transform>(level, "Destination");
            BoxCollider area = Scenes.Add<BoxCollider>(level, "Area");
            area.transform.position = new Vector3(10f, 0f, 0f);
            // A 2 by 0 by 2 box centred at x 10, so a random point in it has x between 9 and 11
            // and z between -1 and 1.
            area.size = new Vector3(2f, 0f, 2f);
            reposition.destinationArea = area;
            reposition.randomized = true;
            // Not waiting means the reposition node reports done at once, while the character is
            // still in the repositioning state.
            reposition.waitUntilRepositioned = false;
            KickingNode kick = Node<KickingNode>(scene, "KickTheTree");
            kick.sequenceNode = Node<SequenceNode>(kick, "KickSequence", true);
            kick.stampingNode = Node<StampingNode>(kick.sequenceNode, "Stamp");
            kick.stampingNode.destination = Scenes.Add<Transform>(level, "Tree");
            // The stamping node is expected to place itself 1 unit from this tree position and
            // hand its own transform to the kicking state as the destination.
            kick.stampingNode.destination.position = new Vector3(10f, 0f, 5f);
            int kicks = 0;
            kick.onKick += () => kicks++;
            var during = new List<object>();
            // Records the character's state at the moment each of these nodes reports done.
            reposition.onStepDone += n => during.Add(states.current);
            kick.stampingNode.onStepDone += n => during.Add(states.current);
            List<GameNode> done = Done(scene);

            scene.gameObject.SetActive(true);
            // After three frames the move has happened, repositioning has started and reported,
            // and the kick is under way.
            Frames(3);
            Assert.Equal(spot.position, sunny.transform.position);
            Assert.Equal(spot.rotation, sunny.transform.rotation);
            Assert.Equal(Vector3.zero, sunny.bodyController.body.velocity);
            Assert.Equal(new object[] { states.repositioning }, during);
            Assert.Same(reposition.destination, states.repositioning.destination);
            Assert.InRange(reposition.destination.position.x, 9f, 11f);
            Assert.InRange(reposition.destination.position.z, -1f, 1f);
            Assert.Same(states.kicking, states.current);
            Assert.Same(kick.stampingNode.transform, states.kicking.destination);
            Assert.Equal(1f, Vector3.Distance(kick.stampingNode.destination.position, kick.stampingNode.transform.position), 3);

            // After 3.1 s the kick has fired once, stamping has reported while kicking, the
            // character is back to walking and the whole scene has reported once.
            Seconds(3.1f);
            Assert.Equal(1, kicks);
            Assert.Equal(new object[] { states.repositioning, states.kicking }, during);
            Assert.False(kick.stampingNode.gameObject.activeSelf);
            Assert.Same(states.walking, states.current);
            Assert.Equal(new GameNode[] { scene }, done);
        }

        [Fact]
        public void WorldNodesChangeWhatTheyNameAndThenReport()
        {
            sunny.speakerCharacter = sunny.gameObject.AddComponent<SpeakerCharacter>();
            sunny.speakerCharacter.lookAtTargetDirector = sunny.gameObject.AddComponent<LookAtTargetDirector>();
            // Starts true so the test can see the look-at node change it.
            sunny.speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = true;
            GameObject fence = Scenes.Add<Transform>(level, "Fence").gameObject;
            Animator hitch = Scenes.Add<Animator>(level, "Hitch");
            AudioSource chime = Scenes.Add<AudioSource>(level, "Chime");
            chime.playOnAwake = false;
            // 44100 samples at 44100 Hz make a one-second clip.
            chime.clip = AudioClip.Create("chime", 44100, 1, 44100, false);
            TextMeshProUGUI clock = Scenes.Add<TextMeshProUGUI>(level, "Clock");

            SequenceNode scene = Node<SequenceNode>("Scene");
            EnableGameObjectsNode hide = Node<EnableGameObjectsNode>(scene, "HideFence");
            hide.enableObject = false;
            hide.enablingObjects = new[] { fence };
            Node<EnableLookAtNode>(scene, "LookAt").enable = true;
            AnimatorParameterNode wave = Node<AnimatorParameterNode>(scene, "Wave");
            wave.animator = hitch;
            wave.parameterType = AnimatorParameterNode.AnimatorParameterType.TRIGGER;
            wave.name = "Wave";
            PlaySoundNode sound = Node<PlaySoundNode>(scene, "Chime");
            sound.audioSource = chime;
            // Half-second delay before the chime starts, set through Scenes.Set by field name.
            Scenes.Set(sound, "delay", 0.5f);
            CountDownNode countDown = Node<CountDownNode>(scene, "CountDown");
            countDown.total = 3f;
            countDown.text = clock;
            List<GameNode> done = Done(scene);

            scene.gameObject.SetActive(true);
            // After six frames the instant steps have all run and the 3 s countdown shows "3"; the
            // delayed sound has not started yet.
            Frames(6);
            Assert.False(fence.activeSelf);
            Assert.False(sunny.speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride);
            Assert.True(hitch.GetBool("Wave"));
            Assert.Equal("3", clock.text);
            Assert.False(chime.isPlaying);
            // Trace: the chime starts after its 0.5 s delay, so it plays at 0.6 s and has ended by
            // 1.6 s (0.5 s delay plus a 1 s clip), when the countdown shows "2".
            Seconds(0.6f);
            Assert.True(chime.isPlaying);
            Seconds(1f);
            Assert.False(chime.isPlaying);
            Assert.Equal("2", clock.text);
            Assert.Empty(done);
            // Only after the 3 s countdown ends does the sequence report done.
            Seconds(1.5f);
            Assert.Equal(new GameNode[] { scene }, done);
        }
        [Fact]
        public void PickingElementsFliesEachToItsSlotAndEndsWhenAllAreInAndReacted()
        {
            MissionScreen screen = BuildMissionScreen();
            RandomAudioClip pickSounds = Scenes.Add<RandomAudioClip>(level, "PickSounds");
            pickSounds.audioSource = pickSounds.gameObject.AddComponent<AudioSource>();
            pickSounds.randomSfx = ScriptableObject.CreateInstance<Fenmetro.RandomSfx>();
            pickSounds.randomSfx._audioClips = new[] { AudioClip.Create("pick", 44100, 1, 44100, false) };
            Scenes.Add<LevelSounds>(level, "LevelSounds").pickSounds = pickSounds;
            PickElementsQuestNode quest = Node<PickElementsQuestNode>("FindTheApples");
            quest.missionScreenData = ScriptableObject.CreateInstance<PickElementsMissionScreenData>();
            quest.missionScreenData.pickElementsData = new[] { Element("RedApple"), Element("GreenApple") };
            var picks = new List<PickTriggerNode>();
            for (int i = 0; i < 2; i++)
            {
                PickTriggerNode pick = Node<PickTriggerNode>(quest, "Apple" + i, true);
                pick.characterTrigger = Trigger("AppleTrigger" + i);
                pick.visuals = Scenes.Add<Transform>(pick.gameObject, "Visuals").gameObject;
                // Visual positions at x 0 and 5, so the icon's start point can be checked per
                // pick.
                pick.visuals.transform.position = new Vector3(5f * i, 1f, 0f);
                pick.pickupVFX = new GameObject("Sparkles");
                picks.Add(pick);
            }
            // Two reaction sequences, a 0.2 s one and a 2 s one; the longer one must end before
            // the quest reports done.
            quest.reactionNodes = new List<GameNode> { Node<SequenceNode>("Yay"), Node<SequenceNode>("AllFound") };
            Timer(quest.reactionNodes[0], "Jump", 0.2f);
            Timer(quest.reactionNodes[1], "Dance", 2f);
            List<GameNode> done = Done(quest);
            quest.gameObject.SetActive(true);
            Frames(1);
            // Switching the quest off and on again must not duplicate its setup: still one
            // silhouette per slot and two guide destinations.
            quest.gameObject.SetActive(false);
            quest.gameObject.SetActive(true);
            Frames(1);

            Assert.True(screen.animator.GetBool("in"));
            Assert.Equal("RedAppleSilhouette(Clone)", screen.pickElementsPivotes[0].GetChild(0).name);
            Assert.Equal(2, GameObject.FindObjectOfType<GuideSystem>().destinations.Count);

            // Picking the second apple first: it is marked picked, hides its visuals, plays a pick
            // sound, leaves one guide destination and spawns its icon.
            Enter(picks[1].characterTrigger);
            Assert.True(picks[1].picked);
            Assert.False(picks[1].visuals.activeSelf);
            Assert.True(pickSounds.audioSource.isPlaying);
            Assert.Single(GameObject.FindObjectOfType<GuideSystem>().destinations);
            // Child 0 of each slot is the silhouette, so the icon is child 1.
            Transform icon = screen.pickElementsPivotes[1].GetChild(1);
            Assert.Equal("GreenAppleIcon(Clone)", icon.name);
            // The icon starts at the picked object's world position and within 1 s reaches its
            // slot, after which the fly animation node is off.
            Assert.Equal(picks[1].visuals.transform.position, icon.position);
            Assert.True(quest.reactionNodes[0].gameObject.activeSelf);
            Seconds(1f);
            Assert.Equal(screen.pickElementsPivotes[1].position, icon.position);
            Assert.False(screen.worldToGUIAnimationNode.gameObject.activeSelf);

            Enter(picks[0].characterTrigger);
            // The last pick sets "allItems"; the quest waits for the 2 s reaction: nothing at 1 s,
            // done by 2.2 s.
            Assert.True(screen.pickElementsAnimator.GetBool("allItems"));
            Seconds(1f);
            Assert.Empty(done);
            Seconds(1.2f);
            Assert.NotEmpty(done);
        }

        [Fact]
        public void BringingElementsToTheZoneCountsEachAndEndsWhenAllAreIn()
        {
            // Added up front because bringing in the last element is expected to switch the
            // character into waiting.
            states.waiting = Scenes.Add<Character.Waiting>(states.gameObject, "Waiting", false);
            MissionScreen screen = BuildMissionScreen();
            ElementsToZoneNode node = Node<ElementsToZoneNode>("BringTheBunnies");
            node.missionData = ScriptableObject.CreateInstance<PickElementsMissionScreenData>();
            node.missionData.pickElementsData = new[] { Element("Bunny"), Element("Chick") };
            var zone = Scenes.Add<Fenmetro.TriggerEventsDetector>(level, "Pen");
            var animals = new List<Collider>();
            for (int i = 0; i < 2; i++)
            {
                ZoneElementNode element = Node<ZoneElementNode>(node, "Animal" + i, true);
                element.zoneTrigger = zone;
                animals.Add(Scenes.Add<SphereCollider>(level, "Animal" + i));
                // Each element node watches the same zone detector for its own collider object.
                element.element = animals[i].gameObject;
            }
            List<GameNode> done = Done(node);
            node.gameObject.SetActive(true);
            Frames(1);

            // The first animal entering the pen puts its icon into the first slot.
            zone.gameObject.SendMessage("OnTriggerEnter", animals[0]);
            Assert.Equal("BunnyIcon(Clone)", screen.pickElementsPivotes[0].GetChild(1).name);
            Seconds(1f);
            Assert.Empty(done);
            // The character's own collider entering the pen counts for nothing; only the second
            // animal completes the set, sets "allItems" and reports done one second later.
            zone.gameObject.SendMessage("OnTriggerEnter", sunnyCollider);
            zone.gameObject.SendMessage("OnTriggerEnter", animals[1]);
            Assert.Same(states.waiting, states.current);
            Assert.True(screen.pickElementsAnimator.GetBool("allItems"));
            Seconds(1f);
            Assert.Equal(new GameNode[] { node }, done);
        }

        [Fact]
        public void FindingCluesCountsThemOnTheMissionScreenAgainOnEachRun()
        {
            MissionScreen screen = BuildMissionScreen();
            FindCluesNode node = Node<FindCluesNode>("FindClues");
            node.cluesMissionData = ScriptableObject.CreateInstance<CluesMissionScreenData>();
            // Two clues needed, shown on the screen as "/2".
            node.cluesMissionData.cluesAmount = 2;
            CharacterTrigger footprints = Trigger("Footprints");
            CharacterTrigger feather = Trigger("Feather");
            foreach (CharacterTrigger clue in new[] { footprints, feather })
            {
                TriggerNode look = Node<TriggerNode>(node, clue.name + "Clue", true);
                look.characterTrigger = clue;
                node.interactionNodes.Add(look);
            }
            List<GameNode> done = Done(node);

            // Two full runs on the same node, checking the count and the done reports start over
            // each time.
            for (int run = 0; run < 2; run++)
            {
                foreach (GameNode clue in node.interactionNodes)
                {
                    // Found clue nodes end up inactive, so every clue node is switched back on
                    // before the next run.
                    clue.gameObject.SetActive(true);
                }
                node.gameObject.SetActive(true);
                Frames(1);
                Assert.Equal("/2", screen.cluesAmount.text);
                Assert.Equal("0", screen.cluesCount.text);

                Enter(footprints);
                Assert.Equal("1", screen.cluesCount.text);
                Assert.False(node.interactionNodes[0].gameObject.activeSelf);
                // Before the second clue, done holds one entry per earlier run; after it, one
                // more.
                Assert.Equal(run, done.Count);
                Enter(feather);
                Assert.Equal("2", screen.cluesCount.text);
                Assert.True(screen.cluesAnimator.GetBool("finished"));
                Assert.Equal(run + 1, done.Count);
                // Switching the node off ends the run, so the next activation starts counting
                // again from "0".
                node.gameObject.SetActive(false);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnObstacleCourseEndsAtTheFinishOrOnTimeOut(bool reachTheFinish)
        {
            MissionScreen screen = BuildMissionScreen();
            MagicObstacleCourseConfiguration config = Scenes.Add<MagicObstacleCourseConfiguration>(level, "CourseConfiguration", false);
            config.obstaclesParent = Scenes.Add<Transform>(config.gameObject, "Obstacles", false).gameObject;
            GameObject bench = Scenes.Add<Transform>(level, "Bench").gameObject;
            // The bench is hidden while the course runs and shown again when the course node is
            // switched off.
            config.objectsToHide.Add(bench);
            // A five-second course, shown as "5" at the start.
            config.courseTime = 5;
            config.missionData = ScriptableObject.CreateInstance<ElementCountMissionScreenData>();
            config.gameObject.SetActive(true);
            SimpleObstacleCourseNode course = Node<SimpleObstacleCourseNode>("Course");
            CharacterTrigger finish = Trigger("FinishLine");
            Scenes.Set(course, "courseFinishTrigger", finish);
            course.setupSequenceNode = Timer(course, "Ready", 1f);
            course.setupSequenceNode.gameObject.SetActive(true);
            // Zero-length time-out and completion nodes, so only activation matters.
            course.timeOutNode = Timer(course, "TooSlow", 0f);
            course.completionNode = Timer(course, "WellDone", 0f);
            List<GameNode> done = Done(course);
            course.gameObject.SetActive(true);
            Frames(1);

            Assert.True(config.obstaclesParent.activeSelf);
            Assert.False(bench.activeSelf);
            Assert.True(screen.simpleObstacleCourseUI.activeSelf);
            Assert.Equal("5", screen.simpleCountdownText.text);
            // Trace: the 1 s setup ends, then the countdown runs, so at 2.1 s about 1.1 s has
            // passed and "4" is shown.
            Seconds(2.1f);
            Assert.False(course.setupSequenceNode.gameObject.activeSelf);
            Assert.Equal("4", screen.simpleCountdownText.text);

            if (reachTheFinish)
            {
                // Reaching the finish turns on the completion node and the course reports done.
                Enter(finish);
                Frames(2);
                Assert.True(course.completionNode.gameObject.activeSelf);
                Assert.NotEmpty(done);
            }
            else
            {
                // Running out of time shows "0" and the time-out node but gives no done report.
                Seconds(4f);
                Assert.Equal("0", screen.simpleCountdownText.text);
                Assert.True(course.timeOutNode.gameObject.activeSelf);
                Assert.False(course.completionNode.gameObject.activeSelf);
                Assert.Empty(done);
            }
            // Switching the course off hides the obstacles and brings the bench back in both
            // cases.
            course.gameObject.SetActive(false);
            Assert.False(config.obstaclesParent.activeSelf);
            Assert.True(bench.activeSelf);
        }

        [Fact]
        public void ACollectibleCourseTimesOutAndOnceResetCountsEachPickupOnceToTheEnd()
        {
            MissionScreen screen = BuildMissionScreen();
            screen.countdownText = Scenes.Add<TextMeshProUGUI>(screen.obstacleCourseUI, "Countdown");
            screen.elementAnimator = screen.elementCountText.gameObject.AddComponent<Animator>();
            // A zone and a course of two collectibles built by the shared CollectibleTests
            // helpers.
            var zone = CollectibleTests.BuildZone(0);
            MagicObstacleCourseConfiguration config = Scenes.Add<MagicObstacleCourseConfiguration>(level, "CourseConfiguration", false);
            config.obstaclesParent = Scenes.Add<Transform>(config.gameObject, "Obstacles", false).gameObject;
            config.collectiblesParent = CollectibleTests.Course(zone, 2);
            config.courseCollectiblesAmount = 2;
            config.courseTime = 3;
            config.missionData = ScriptableObject.CreateInstance<ElementCountMissionScreenData>();
            config.gameObject.SetActive(true);
            ObstacleCourseGameNode course = Node<ObstacleCourseGameNode>("Course");
            course.setupSequenceNode = Timer(course, "Ready", 0.5f);
            course.setupSequenceNode.gameObject.SetActive(true);
            // A 10 s time-out node, so it is still active when the test checks it.
            course.timeOutNode = Timer(course, "TooSlow", 10f);
            ResetNode retry = Node<ResetNode>("TryAgain");
            retry.nodeToReset = course;
            course.completionNode = Timer(course, "WellDone", 0f);
            List<GameNode> done = Done(course);
            CollectibleTests.Start(zone);
            course.gameObject.SetActive(true);
            Frames(1);
            FollowingCollectible[] pickups = config.collectiblesParent.GetComponentsInChildren<FollowingCollectible>();

            Assert.Equal("3", screen.countdownText.text);
            Enter(pickups[0].characterTrigger);
            Assert.Equal("1/2", screen.elementCountText.text);
            Assert.False(pickups[0].gameObject.activeSelf);
            // The 3 s course runs out, showing "0", with one of two pickups taken.
            Seconds(4f);
            Assert.Equal("0", screen.countdownText.text);
            Assert.True(course.timeOutNode.gameObject.activeSelf);
            Assert.Empty(done);

            // The retry is checked with no frame in between, so the reset is expected to take
            // effect during activation: the pickup returns, the count goes to "0/2" and the
            // time-out node turns off.
            retry.gameObject.SetActive(true);
            Assert.True(pickups[0].gameObject.activeSelf);
            Assert.Equal("0/2", screen.elementCountText.text);
            Assert.False(course.timeOutNode.gameObject.activeSelf);

            // The first pickup counts again after the reset, and both make "2/2".
            Enter(pickups[0].characterTrigger);
            Enter(pickups[1].characterTrigger);
            Assert.Equal("2/2", screen.elementCountText.text);
            // The course reports done only after two more frames, together with turning on its
            // completion node.
            Assert.Empty(done);
            Frames(2);
            Assert.True(course.completionNode.gameObject.activeSelf);
            Assert.Same(course, done[0]);
        }
        [Fact]
        public void EachGoCountDownNodeEndsOnlyOnItsOwnCountdown()
        {
            GoCountDown countdown = Scenes.Add<GoCountDown>(level, "GoCountDown", false);
            Canvas canvas = countdown.gameObject.AddComponent<Canvas>();
            TextMeshProUGUI text = Scenes.Add<TextMeshProUGUI>(countdown.gameObject, "Text");
            // The canvas and text fields are set through Scenes.Set by name.
            Scenes.Set(countdown, "canvas", canvas);
            Scenes.Set(countdown, "text", text);
            countdown.gameObject.SetActive(true);
            SequenceNode race = Node<SequenceNode>("Races");
            // Both nodes drive the same countdown object, one after the other in the sequence.
            GoCountDownNode first = Node<GoCountDownNode>(race, "FirstRace");
            GoCountDownNode second = Node<GoCountDownNode>(race, "SecondRace");
            List<GameNode> firstDone = Done(first);
            List<GameNode> raceDone = Done(race);
            race.gameObject.SetActive(true);
            Frames(1);

            Assert.True(canvas.enabled);
            Assert.Equal("3", text.text);
            // Trace: "3" at start, "2" after 1.1 s, and by 3.3 s the first countdown is over, the
            // first node has reported once and the second node is running with the canvas still
            // on.
            Seconds(1.1f);
            Assert.Equal("2", text.text);
            Seconds(2.2f);
            Assert.Single(firstDone);
            Assert.True(second.gameObject.activeSelf);
            Assert.True(canvas.enabled);
            // By 6.6 s the second countdown is over: the first node has not reported again, the
            // sequence reports once and the canvas is off.
            Seconds(3.3f);
            Assert.Single(firstDone);
            Assert.Single(raceDone);
            Assert.False(canvas.enabled);
        }

        [Fact]
        public void AZoneNoticeSlidesInWhileTheBitsAreHiddenAndNeedsTheLevelUI()
        {
            var exceptions = new List<string>();
            // Collects logged exceptions, because the notice must not throw when the level UI is
            // missing.
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                // The notice moves its UI through a RectTransform, so one is added to the group's
                // object.
                CanvasGroup zoneUI = Scenes.Add<CanvasGroup>(level, "ZoneName", false);
                zoneUI.gameObject.AddComponent<RectTransform>();
                ZoneEntryNoticeNode alone = Node<ZoneEntryNoticeNode>("NoUI");
                Scenes.Set(alone, "zoneUI", zoneUI);
                alone.gameObject.SetActive(true);
                // With no LevelUI the notice must run without exceptions and leave its UI hidden
                // afterwards.
                Seconds(2f);
                Assert.Empty(exceptions);
                Assert.False(zoneUI.gameObject.activeSelf);

                LevelUI levelUI = Scenes.Add<LevelUI>(level, "LevelUI", false);
                levelUI.bitsText = Scenes.Add<UnityEngine.UI.Text>(levelUI.gameObject, "Bits");
                levelUI.bitsPanel = levelUI.bitsText.gameObject;
                levelUI.scoresDataObject = Scenes.Add<DataObject>(levelUI.gameObject, "Scores");
                levelUI.scoresDataObject.data = new Dictionary<string, object>();
                levelUI.rollersUI = Scenes.Add<RollersUI>(levelUI.gameObject, "RollersUI", false);
                levelUI.gameObject.SetActive(true);
                ZoneEntryNoticeNode notice = Node<ZoneEntryNoticeNode>("Notice");
                Scenes.Set(notice, "zoneUI", zoneUI);
                List<GameNode> done = Done(notice);
                notice.gameObject.SetActive(true);
                // Trace: at 1.6 s the notice is showing and the bits panel is hidden, by 2.6 s it
                // is fully opaque, and by 6.5 s it has reported once, hidden itself and restored
                // the bits panel.
                Seconds(1.6f);
                Assert.True(zoneUI.gameObject.activeSelf);
                Assert.False(levelUI.bitsPanel.activeSelf);
                Seconds(1f);
                Assert.Equal(1f, zoneUI.alpha);
                Seconds(3.9f);
                Assert.Equal(new GameNode[] { notice }, done);
                Assert.False(zoneUI.gameObject.activeSelf);
                Assert.True(levelUI.bitsPanel.activeSelf);
                Assert.Empty(exceptions);

                CanvasGroup firstUI = Scenes.Add<CanvasGroup>(level, "FirstZoneName", false);
                firstUI.gameObject.AddComponent<RectTransform>();
                CanvasGroup nextUI = Scenes.Add<CanvasGroup>(level, "NextZoneName", false);
                nextUI.gameObject.AddComponent<RectTransform>();
                ZoneEntryNoticeNode first = Node<ZoneEntryNoticeNode>("First");
                Scenes.Set(first, "zoneUI", firstUI);
                ZoneEntryNoticeNode next = Node<ZoneEntryNoticeNode>("Next");
                Scenes.Set(next, "zoneUI", nextUI);
                List<GameNode> firstDone = Done(first);
                first.gameObject.SetActive(true);
                Seconds(2f);
                // The second notice starts 2 s into the first, while the first is still showing.
                next.gameObject.SetActive(true);
                Seconds(13f);
                Assert.Equal(new GameNode[] { first }, firstDone);
                // The first notice still reports only once, and its UI ends at x 800.
                Assert.Equal(new Vector3(800f, 0f, 0f), firstUI.GetComponent<RectTransform>().anchoredPosition3D);
            }
            finally
            {
                // logMessageReceived is a static event, so the handler is removed even when an
                // assertion fails, keeping it out of later tests.
                Application.logMessageReceived -= log;
            }
        }
        [Fact]
        public void AFallNodeDropsTheObjectAndWaitsUntilItLands()
        {
            FallingObject apple = Scenes.Add<FallingObject>(level, "Apple");
            apple.transform.position = new Vector3(0f, 3f, 0f);
            apple.destination = Scenes.Add<Transform>(level, "Ground");
            // The apple falls from (0, 3, 0) to (2, 0, 0).
            apple.destination.position = new Vector3(2f, 0f, 0f);
            MakeObjectFallNode fall = Node<MakeObjectFallNode>("ShakeTheTree");
            fall.fallingObject = apple;
            // Waiting for the fall means the node reports only once the object has landed.
            fall.waitForFall = true;
            List<GameNode> done = Done(fall);
            fall.gameObject.SetActive(true);
            Seconds(0.2f);
            Assert.Empty(done);
            // After 0.2 s the apple is still on its way, strictly between its start and end x.
            Assert.InRange(apple.transform.position.x, 0.01f, 1.99f);

            Seconds(2f);
            Assert.Equal(new GameNode[] { fall }, done);
            // After 2 more seconds the node has reported once and the apple sits exactly on its
            // destination.
            Assert.Equal(apple.destination.position, apple.transform.position);
        }

        [Fact]
        public void APickInteractionIsPickedOnceItsInteractionEnds()
        {
            // Built only for the guide system it creates; the pick node registers its visuals as
            // the guide's first destination.
            BuildMissionScreen();
            GuideSystem guide = GameObject.FindObjectOfType<GuideSystem>();
            PickInteractionNode pick = Node<PickInteractionNode>("PickTheFlower");
            pick.visuals = Scenes.Add<Transform>(level, "Flower");
            pick.interactionSequence = Node<InteractionQuestNode>(pick, "Interact", true);
            List<GameNode> done = Done(pick);
            pick.gameObject.SetActive(true);
            Frames(1);
            Assert.Same(pick.visuals, guide.destinations[0].transform);

            // The interaction node ends on interact, which marks the pick done: picked set, one
            // report, the guide destination removed and the interaction turned off.
            Press(Key.E);
            Assert.True(pick.picked);
            Assert.Single(done);
            Assert.Empty(guide.destinations);
            Assert.False(pick.interactionSequence.gameObject.activeSelf);
        }
    }
}
