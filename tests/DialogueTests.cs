/*
 * Builds a small level in code and checks how dialogue quest nodes drive the popup HUD. The level
 * holds a quest root with a keyboard-driven character and a hand-wired HUD: conversation panels,
 * avatars and two voice sources. The constructor writes a small English term file and points the
 * localization manager at it, so every term used below resolves to known text. Each test creates a
 * node with Scenes.Add, counts onStepDone, activates the node and advances time with Frames and
 * Seconds, then checks what the popup shows and when the node reports done.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using Example;
using I2.Loc;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DialogueTests : GameTest
    {
        /// <summary>
        /// Game node whose GetCharacter hands back whatever is stored in the character field; the
        /// constructor gives it a character with keyboard input, a speaker and a look-at director.
        /// </summary>
        public class QuestRoot : GameNode
        {
            public MLPCharacter character;

            public override MLPCharacter GetCharacter()
            {
                return character;
            }
        }

        readonly Keyboard keyboard;
        readonly QuestRoot root;
        readonly PopupsUI popups;
        /// <summary>
        /// Mono clip of 44100 samples at 44100 Hz, so one second long; each popup voice source's
        /// Localize is given it as a translated object, which lets tests compare the played clip by
        /// reference.
        /// </summary>
        readonly AudioClip helloVoice = AudioClip.Create("sn_hello", 44100, 1, 44100, false);

        public DialogueTests()
        {
            // Term source written for each test instance: Audio_Q_SN_Hello is the only audio term
            // in it, while Sprout, Yes and No are plain labels used for an NPC title and for
            // options.
            Directory.CreateDirectory(dataFolder);
            string terms = Path.Combine(dataFolder, "I2Languages.json");
            File.WriteAllText(terms, @"{ ""languages"": [ { ""name"": ""English"", ""code"": ""en"" } ], ""terms"": {
                ""Q_SN_Hello"": [""Hello, Hitch!""], ""Audio_Q_SN_Hello"": [""Audio/en/sn_hello""], ""Q_HC_QUESTION_Help"": [""Will you help?""],
                ""Q_Sprout_Hi"": [""Hi there.""], ""Sprout"": [""Sprout""], ""Yes"": [""Yes""], ""No"": [""No""] } }");
            LocalizationManager.sourcePath = terms;
            // Virtual keyboard the tests press keys on; the character's KeyboardInput reads E,
            // Enter and Escape from it.
            keyboard = InputSystem.AddDevice<Keyboard>();

            var level = new GameObject("Level");
            level.AddComponent<NodeResources>().children = new NodeResources[0];
            root = level.AddComponent<QuestRoot>();
            root.character = BuildCharacter();
            popups = BuildPopups(level);
        }

        static MLPCharacter BuildCharacter()
        {
            var sunny = new GameObject("Sunny");
            // Deactivated first, so the components added below run no Awake or OnEnable while they
            // are wired to one another.
            sunny.SetActive(false);
            MLPCharacter character = sunny.AddComponent<MLPCharacter>();
            // Keys the tests press: E (interact) ends the question in the sequence test, Enter
            // (select) takes the accept branch and Escape (back) the decline branch in the choice
            // test.
            KeyboardInput keys = sunny.AddComponent<KeyboardInput>();
            keys.interact = Key.E;
            keys.select = Key.Enter;
            keys.back = Key.Escape;
            character.input = sunny.AddComponent<PlayerInput>();
            character.input.inputs.Add(keys);
            // The camera test sets this director's override flag and expects a skip to clear it.
            character.speakerCharacter = sunny.AddComponent<SpeakerCharacter>();
            character.speakerCharacter.lookAtTargetDirector = sunny.AddComponent<LookAtTargetDirector>();
            return character;
        }

        /// <summary>
        /// Wires the HUD as the dialogue nodes use it: a conversation with a text panel and a
        /// selection panel with two option labels, one avatar per main pony plus an NPC avatar with
        /// a title, and a two-source voice player. Only options[0] and options[1] exist, and the
        /// tests use no more than two options.
        /// </summary>
        PopupsUI BuildPopups(GameObject level)
        {
            PopupsUI ui = Scenes.Add<PopupsUI>(level, "PopupsUI");
            ui.popupHud = Scenes.Add<PopupHud>(ui.gameObject, "PopupHud");
            ui.popupHud.animator = ui.popupHud.gameObject.AddComponent<Animator>();
            // Created with the false flag; the no-text test expects this conversation object to be
            // inactive when nothing is shown.
            PopupHudConversation conversation = Scenes.Add<PopupHudConversation>(ui.popupHud.gameObject, "Conversation", false);
            ui.popupHud.normalConversation = conversation;
            conversation.panelConversation = Scenes.Add<RectTransform>(conversation.gameObject, "Conversation").gameObject;
            conversation.localize = Label(conversation.panelConversation, "Text");
            conversation.panelSelection = Scenes.Add<RectTransform>(conversation.gameObject, "Selection").gameObject;
            conversation.localizeSelection = Label(conversation.panelSelection, "Text");
            conversation.options = new[] { Label(conversation.panelSelection, "Option1"), Label(conversation.panelSelection, "Option2") };
            CharacterAvatars avatars = Scenes.Add<CharacterAvatars>(conversation.gameObject, "Avatars");
            // Avatar order matters: index 0 is Sunny and index 1 is Hitch, read through
            // Avatar(index) for SpeakerTitle.SUNNY and SpeakerTitle.HITCH.
            avatars.avatars = new[] { "Sunny", "Hitch", "Izzy", "Pipp", "Zipp" }.Select(n => Scenes.Add<Image>(avatars.gameObject, n).gameObject).ToArray();
            avatars.npcAvatar = Scenes.Add<Image>(avatars.gameObject, "NPC").gameObject;
            avatars.npcTitle = Label(avatars.npcAvatar, "Title");
            conversation.characterAvatars = avatars;

            ui.popupAudio = Scenes.Add<PopupAudio>(ui.gameObject, "PopupAudio");
            ui.popupAudio.audioSources = new[] { Scenes.Add<AudioSource>(ui.popupAudio.gameObject, "Voice1"), Scenes.Add<AudioSource>(ui.popupAudio.gameObject, "Voice2") };
            // Each voice source gets its own Localize holding the one-second hello clip.
            ui.popupAudio.localizes = ui.popupAudio.audioSources.Select(source =>
            {
                Localize localize = source.gameObject.AddComponent<Localize>();
                localize.TranslatedObjects.Add(helloVoice);
                return localize;
            }).ToArray();
            return ui;
        }

        /// <summary>
        /// Creates a Text child under parent and returns a Localize on it; Shown reads that Text
        /// back to see what localization wrote.
        /// </summary>
        static Localize Label(GameObject parent, string name)
        {
            return Scenes.Add<Text>(parent, name).gameObject.AddComponent<Localize>();
        }

        static string Shown(Localize label)
        {
            return label.GetComponent<Text>().text;
        }

        /// <summary>
        /// The audio term is the text term with an Audio_ prefix, so Q_SN_Hello gives
        /// Audio_Q_SN_Hello, the one term with an audio path. Each option string becomes its own
        /// LocalizedTerm asset, and no options gives an empty array. npcName starts empty; only the
        /// NPC test fills it.
        /// </summary>
        static MessageObject Message(string term, SpeakerTitle title, params string[] options)
        {
            MessageObject message = ScriptableObject.CreateInstance<MessageObject>();
            message.textTerm = term;
            message.audioTerm = "Audio_" + term;
            message.title = title;
            message.npcName = "";
            message.options = options.Select(option =>
            {
                LocalizedTerm localizedTerm = ScriptableObject.CreateInstance<LocalizedTerm>();
                localizedTerm.term = option;
                return localizedTerm;
            }).ToArray();
            return message;
        }

        /// <summary>
        /// Sequence node created with the false flag and given a new MessageSequence that lists the
        /// messages in playing order; tests activate it only after subscribing to onStepDone.
        /// </summary>
        static MessageSequenceQuestNode SequenceNode(GameObject parent, params MessageObject[] messages)
        {
            MessageSequenceQuestNode node = Scenes.Add<MessageSequenceQuestNode>(parent, "Talk", false);
            node.messageSequence = ScriptableObject.CreateInstance<MessageSequence>();
            node.messageSequence.messages = messages;
            return node;
        }

        /// <summary>
        /// Timer node whose total is in seconds, used for accept and decline branches and for waits
        /// before a conversation.
        /// </summary>
        static TimerNode Timer(GameObject parent, string name, float total)
        {
            TimerNode timer = Scenes.Add<TimerNode>(parent, name, false);
            timer.total = total;
            return timer;
        }

        GameObject Avatar(int index)
        {
            return popups.popupHud.normalConversation.characterAvatars.avatars[index];
        }

        /// <summary>
        /// True while the popup animator's "in" flag is set, which the tests read as the dialogue
        /// box being open.
        /// </summary>
        bool BoxShown => popups.popupHud.animator.GetBool("in");

        [Fact]
        public void AMessageSequenceShowsEachMessageInTurnAndEndsAfterTheLast()
        {
            MessageObject hello = Message("Q_SN_Hello", SpeakerTitle.SUNNY);
            MessageObject question = Message("Q_HC_QUESTION_Help", SpeakerTitle.HITCH, "Yes", "No");
            MessageSequenceQuestNode node = SequenceNode(root.gameObject, hello, question);
            int done = 0;
            node.onStepDone += n => done++;
            // Activation starts the sequence, and one frame later the first message must be up.
            node.gameObject.SetActive(true);
            Frames(1);

            PopupHudConversation conversation = popups.popupHud.normalConversation;
            AudioSource voice = popups.popupAudio.audioSources[0];
            Assert.True(BoxShown);
            Assert.Equal("Hello, Hitch!", Shown(conversation.localize));
            Assert.True(conversation.panelConversation.activeSelf);
            // Sunny speaks first, so only avatar 0 is on; Hitch's question later turns avatar 1
            // on.
            Assert.True(Avatar(0).activeSelf);
            Assert.False(Avatar(1).activeSelf);
            // The greeting has an audio term, so the first voice source plays the one-second clip.
            Assert.Same(helloVoice, voice.clip);
            Assert.True(voice.isPlaying);

            // At 1.4 s the greeting is still current and by 1.6 s the question has replaced it,
            // which pins the first message's time on screen between those two marks.
            Seconds(1.4f);
            Assert.Same(hello, popups.popupHud.messageObject);
            Seconds(0.2f);
            Assert.Same(question, popups.popupHud.messageObject);
            Assert.Equal("Will you help?", Shown(conversation.localizeSelection));
            Assert.Equal("No", Shown(conversation.options[1]));
            Assert.True(conversation.panelSelection.activeSelf);
            Assert.True(Avatar(1).activeSelf);
            // By 1.6 s the one-second hello clip has run out, and the question, whose audio term
            // the file lacks, starts no other voice.
            Assert.False(voice.isPlaying);

            // A message with options does not time out: three more seconds pass with done still 0,
            // and only the interact key E ends it. The two frames let the input system and the
            // node react.
            Seconds(3f);
            Assert.Equal(0, done);
            keyboard[Key.E].Press();
            Frames(2);
            Assert.True(done > 0);
            Assert.False(BoxShown);

            // A sequence node with no MessageSequence assigned must still finish at once; its
            // handler writes -1 so the earlier increments cannot satisfy the check.
            MessageSequenceQuestNode empty = Scenes.Add<MessageSequenceQuestNode>(root.gameObject, "Empty", false);
            empty.onStepDone += n => done = -1;
            empty.gameObject.SetActive(true);
            Frames(1);
            Assert.Equal(-1, done);
        }

        [Fact]
        public void ATimedMessageEndsAndHidesAfterItsTime()
        {
            MessageTimedQuestNode node = Scenes.Add<MessageTimedQuestNode>(root.gameObject, "Timed", false);
            node.messageObject = Message("Q_SN_Hello", SpeakerTitle.SUNNY);
            node.minTime = 2f;
            int done = 0;
            node.onStepDone += n => done++;
            node.gameObject.SetActive(true);
            Frames(1);
            Assert.True(BoxShown);

            // The time is checked on both sides of minTime 2 s: nothing at 1.8 s, then done with
            // the box closed by 2.1 s.
            Seconds(1.8f);
            Assert.Equal(0, done);
            Seconds(0.3f);
            Assert.True(done > 0);
            Assert.False(BoxShown);
        }

        /// <summary>
        /// Enter is the character's select key and picks the first option, the accept branch;
        /// Escape is its back key and leads to the decline branch.
        /// </summary>
        [Theory]
        [InlineData(Key.Enter, true)]
        [InlineData(Key.Escape, false)]
        public void AChoiceTakesTheBranchOfTheOptionChosen(Key key, bool accepted)
        {
            // The options node sits under the flow node and serves as both its options source and
            // its dialogue node; its spoken message points back at the quest root.
            DialogueOptionFlowNode flow = Scenes.Add<DialogueOptionFlowNode>(root.gameObject, "Choice", false);
            MessageOptionsQuestNode options = Scenes.Add<MessageOptionsQuestNode>(flow.gameObject, "Options");
            options.messageOptions = ScriptableObject.CreateInstance<MessageOptions>();
            options.messageOptions.messageObject = Message("Q_HC_QUESTION_Help", SpeakerTitle.HITCH, "Yes", "No");
            options.spokenMessage = root.gameObject.AddComponent<SpokenMessage>();
            options.spokenMessage.questNode = root;
            flow.messageOptions = options;
            flow.dialogueNode = options;
            // Both branches are 0.1 s timers, so the flow reports done only after the chosen timer
            // runs out: nothing two frames after the key, done by 0.2 s.
            flow.acceptNode = Timer(flow.gameObject, "Accept", 0.1f);
            flow.declineNode = Timer(flow.gameObject, "Decline", 0.1f);
            int done = 0;
            flow.onStepDone += n => done++;
            flow.gameObject.SetActive(true);
            Frames(1);
            Assert.True(BoxShown);
            Assert.Equal("Yes", Shown(popups.popupHud.normalConversation.options[0]));

            keyboard[key].Press();
            Frames(2);
            Assert.False(BoxShown);
            Assert.Equal(accepted, flow.acceptNode.gameObject.activeSelf);
            Assert.Equal(!accepted, flow.declineNode.gameObject.activeSelf);
            Assert.Equal(0, done);
            Seconds(0.2f);
            Assert.True(done > 0);
        }

        [Fact]
        public void ACameraSequenceShowsTheShotOfEachMessageAndSkipsToTheLast()
        {
            // Brain on a main camera, so ActiveVirtualCamera tells which shot is live.
            CinemachineBrain brain = new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<CinemachineBrain>();
            CameraShots shots = Scenes.Add<CameraShots>(root.gameObject, "CameraShots");
            // Three virtual camera shots, created with the false flag, each with a framing
            // transposer for the screen-X check.
            shots.cameras = Enumerable.Range(0, 3).Select(i =>
            {
                CinemachineVirtualCamera shot = Scenes.Add<CinemachineVirtualCamera>(shots.gameObject, "Shot" + i, false);
                shot.AddCinemachineComponent<CinemachineFramingTransposer>();
                return shot.gameObject;
            }).ToArray();
            CameraMessageSequenceNode node = Scenes.Add<CameraMessageSequenceNode>(root.gameObject, "CameraTalk", false);
            // The sequence sits behind a 0.2 s timer. Right after activation the first message's
            // shot (index 2) is live while the sequence node is still off, and by 0.3 s the box is
            // open.
            node.timerNode = Timer(node.gameObject, "Wait", 0.2f);
            MessageObject[] messages = { Message("Q_HC_QUESTION_Help", SpeakerTitle.HITCH), Message("Q_Sprout_Hi", SpeakerTitle.NONE), Message("Q_HC_QUESTION_Help", SpeakerTitle.HITCH) };
            // Camera indices 2, 0, 1 do not follow message order, so each asserted shot can only
            // belong to one message.
            messages[0].cameraIndex = 2;
            messages[1].cameraIndex = 0;
            messages[2].cameraIndex = 1;
            node.messageSequenceNode = SequenceNode(node.gameObject, messages);
            node.gameObject.SetActive(true);
            Frames(1);
            Assert.Same(shots.cameras[2], brain.ActiveVirtualCamera.VirtualCameraGameObject);
            Assert.False(node.messageSequenceNode.gameObject.activeSelf);

            Seconds(0.3f);
            Assert.True(BoxShown);
            // At 1.4 s the second message is up and its shot, index 0, is live.
            Seconds(1.1f);
            Assert.Same(messages[1], popups.popupHud.messageObject);
            Assert.Same(shots.cameras[0], brain.ActiveVirtualCamera.VirtualCameraGameObject);
            // Activating ChangeScreenXNode must write xValue into the live shot's framing
            // transposer right away, with no frame in between.
            ChangeScreenXNode screenX = Scenes.Add<ChangeScreenXNode>(root.gameObject, "ScreenX", false);
            screenX.xValue = 0.3f;
            screenX.gameObject.SetActive(true);
            Assert.Equal(0.3f, shots.cameras[0].GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineFramingTransposer>().m_ScreenX);

            bool skipped = false;
            // The override is set here so that the skip can be seen clearing it.
            root.character.speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = true;
            // A skip ends the dialogue within one frame: the callback runs, the box closes, the
            // look-at override is reset and the live shot jumps to the last message's camera,
            // index 1.
            node.Skip(() => skipped = true);
            Frames(1);
            Assert.True(skipped);
            Assert.False(BoxShown);
            Assert.False(root.character.speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride);
            Assert.Same(shots.cameras[1], brain.ActiveVirtualCamera.VirtualCameraGameObject);
        }

        [Fact]
        public void WaitAndSpeakHoldsThePonyForTheConversationThenLetsItGoAndEnds()
        {
            // Sunny starts in a Waiting state inside ExplorationStates; after the conversation the
            // node is expected to put it back to Idling.
            MLPCharacter sunny = root.character;
            sunny.bodyController = sunny.gameObject.AddComponent<BodyController>();
            var states = Scenes.Add<Character.ExplorationStates>(sunny.gameObject, "States");
            states.character = sunny;
            states.idling = Scenes.Add<Character.Idling>(states.gameObject, "Idling", false);
            states.current = states.waiting = Scenes.Add<Character.Waiting>(states.gameObject, "Waiting");
            sunny.bodyController.states = states;
            // A collider whose CharacterCollider points at Sunny; sending it to the trigger acts
            // as the pony walking into the spot.
            SphereCollider sunnyCollider = Scenes.Add<SphereCollider>(root.gameObject, "SunnyCollider");
            sunnyCollider.gameObject.AddComponent<CharacterCollider>().character = sunny.gameObject;
            WaitAndSpeakNode node = Scenes.Add<WaitAndSpeakNode>(root.gameObject, "WaitAndSpeak", false);
            node.characterTrigger = Scenes.Add<CharacterTrigger>(node.gameObject, "Spot");
            node.waitNode = Timer(node.gameObject, "Wait", 0.2f);
            node.messageSequenceQuestNode = SequenceNode(node.gameObject, Message("Q_Sprout_Hi", SpeakerTitle.NONE));
            node.shotCamera = Scenes.Add<CinemachineVirtualCamera>(node.gameObject, "Shot", false).gameObject;
            int done = 0;
            node.onStepDone += n => done++;
            node.gameObject.SetActive(true);
            Frames(1);

            // Entering the trigger turns the shot camera on and switches the trigger object off.
            node.characterTrigger.gameObject.SendMessage("OnTriggerEnter", sunnyCollider);
            Assert.True(node.shotCamera.activeSelf);
            Assert.False(node.characterTrigger.gameObject.activeSelf);
            // After the 0.2 s wait the one-message sequence opens the box. By 1.4 s the box has
            // closed, the shot is off, Sunny is idling and done has fired exactly once.
            Seconds(0.3f);
            Assert.True(BoxShown);
            Seconds(1.1f);
            Assert.False(BoxShown);
            Assert.False(node.shotCamera.activeSelf);
            Assert.Same(states.idling, states.current);
            Assert.Equal(1, done);
        }

        [Fact]
        public void ATimelineNodePlaysItsCutsceneAndEndsWhenItStopsOrIsSkipped()
        {
            var timeline = ScriptableObject.CreateInstance<UnityEngine.Timeline.TimelineAsset>();
            // One material track with a 2 s clip makes the timeline two seconds long;
            // extrapolation None keeps the director from holding or looping past the end.
            timeline.CreateTrack<Fenmetro.MaterialTrack>("Glow").CreateClip<Fenmetro.MaterialClip>().duration = 2d;
            TimelineNode[] nodes = new TimelineNode[2];
            int[] done = new int[2];
            for (int i = 0; i < 2; i++)
            {
                TimelineNodeAsset cutscene = Scenes.Add<TimelineNodeAsset>(root.gameObject, "Cutscene" + i);
                cutscene.director = cutscene.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
                cutscene.director.playableAsset = timeline;
                cutscene.director.playOnAwake = false;
                cutscene.director.extrapolationMode = UnityEngine.Playables.DirectorWrapMode.None;
                nodes[i] = Scenes.Add<TimelineNode>(root.gameObject, "Timeline" + i, false);
                nodes[i].timelineNodeAsset = cutscene;
                // Copy of the loop variable: every lambda would share the single i and read it
                // after the loop, when it equals 2, past the end of done.
                int index = i;
                nodes[i].onStepDone += n => done[index]++;
                nodes[i].gameObject.SetActive(true);
            }
            Frames(1);
            bool skipped = false;
            // Skipping node 1 runs the callback and turns the node off without raising onStepDone.
            nodes[1].Skip(() => skipped = true);
            Frames(2);
            Assert.True(skipped);
            Assert.False(nodes[1].gameObject.activeSelf);
            Assert.Equal(0, done[1]);

            // Node 0 plays through: it is not done at about 1.5 s and is done exactly once by 2.1
            // s, which matches the two-second clip.
            Seconds(1.5f);
            Assert.Equal(0, done[0]);
            Seconds(0.6f);
            Assert.Equal(1, done[0]);
        }

        [Fact]
        public void AnNpcSpeakerShowsTheNpcAvatarWithItsName()
        {
            // An NPC message (SpeakerTitle.NONE with an npcName) shows the NPC avatar, hides all
            // five pony avatars and puts the localized name into the title.
            MessageObject message = Message("Q_Sprout_Hi", SpeakerTitle.NONE);
            message.npcName = "Sprout";
            popups.Show(message);

            CharacterAvatars avatars = popups.popupHud.normalConversation.characterAvatars;
            Assert.True(avatars.npcAvatar.activeSelf);
            Assert.All(avatars.avatars, avatar => Assert.False(avatar.activeSelf));
            Assert.Equal("Sprout", Shown(avatars.npcTitle));
        }

        [Fact]
        public void AMessageWithoutTextKeepsTheBoxClosedAndTheVoiceSilent()
        {
            popups.Show(Message("Q_SN_Hello", SpeakerTitle.SUNNY));
            Assert.True(BoxShown);

            // A text term of "-" counts as no text: Show returns 0, closes the box opened just
            // before, deactivates the conversation and leaves both voice sources silent.
            float duration = popups.Show(Message("-", SpeakerTitle.SUNNY));
            Assert.Equal(0f, duration);
            Assert.False(BoxShown);
            Assert.False(popups.popupHud.normalConversation.gameObject.activeSelf);
            Assert.All(popups.popupAudio.audioSources, source => Assert.False(source.isPlaying));
        }

        [Fact]
        public void ASequenceEndsWhenAnotherNodeTakesThePopup()
        {
            // Showing another message through PopupsUI right after activation, before any frame,
            // takes the popup away from the sequence. Within 1.1 s the sequence reports done,
            // while the popup keeps the other message.
            MessageSequenceQuestNode node = SequenceNode(root.gameObject, Message("Q_HC_QUESTION_Help", SpeakerTitle.HITCH), Message("Q_SN_Hello", SpeakerTitle.SUNNY));
            int done = 0;
            node.onStepDone += n => done++;
            node.gameObject.SetActive(true);
            MessageObject other = Message("Q_Sprout_Hi", SpeakerTitle.NONE);
            popups.Show(other);

            Seconds(1.1f);
            Assert.True(done > 0);
            Assert.Same(other, popups.popupHud.messageObject);
        }
    }
}
