/*
 * Boots the game's core systems and checks what comes out of them: module start-up and singleton
 * rules, the save tree and save slots, the disk and JSON save handlers, faded scene loading,
 * events, delayed actions and interpolation. Every test drives the engine through the Frames and
 * Seconds helpers, so each assertion follows a fixed amount of simulated frames or time.
 * BuildSaveTree and AddDataObject build the same data hierarchy on both sides of a restart so that
 * a save can be compared with its reload.
 */
using System.Collections.Generic;
using System.IO;
using Example;
using Fenmetro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class CoreTests : GameTest
    {
        /// <summary>
        /// Minimal event type whose value lets the event test add up exactly which handlers ran.
        /// </summary>
        class Event_Test : IEvent
        {
            public int value;
        }

        /// <summary>
        /// Builds a child DataObject and appends a key-to-child pair to the parent's keyValues. The
        /// parent array is copied into a list and written back, so keys already on the parent stay
        /// in place.
        /// </summary>
        static DataObject AddDataObject(GameObject parent, string name, DataObject dataParent, string key)
        {
            DataObject child = Scenes.Add<DataObject>(parent, name);
            child.parent = dataParent;
            child.keyValues = new DataKeyValue[0];
            child.onData = new UnityEngine.Events.UnityEvent();
            var keyValues = new List<DataKeyValue>(dataParent.keyValues) { new DataKeyValue { key = key, dataObject = child } };
            dataParent.keyValues = keyValues.ToArray();
            return child;
        }

        /// <summary>
        /// Builds Level, then RootData, then LevelData under key "tutorial", then SpawnData under
        /// key "spawn". The tree is assembled while the scene root is inactive and the root
        /// component is disabled. Unity delays Awake on inactive objects, so no component runs
        /// before its fields are set. The root stays disabled until the caller enables it.
        /// </summary>
        static RootDataObject BuildSaveTree(out DataObject level, out DataObject spawn)
        {
            var sceneRoot = new GameObject("Level");
            sceneRoot.SetActive(false);
            RootDataObject root = Scenes.Add<RootDataObject>(sceneRoot, "RootData");
            root.keyValues = new DataKeyValue[0];
            root.onData = new UnityEngine.Events.UnityEvent();
            root.enabled = false;
            level = AddDataObject(sceneRoot, "LevelData", root, "tutorial");
            spawn = AddDataObject(sceneRoot, "SpawnData", level, "spawn");
            sceneRoot.SetActive(true);
            return root;
        }

        [Fact]
        public void StartTurnsOnTheModulesAndInitialisesTheGame()
        {
            BaseSystem baseSystem = Scenes.Boot();
            // Two frames give the boot sequence time to switch on its modules before anything is
            // checked.
            Frames(2);

            Assert.True(baseSystem.GetInitialized());
            Assert.True(baseSystem.eventManager.gameObject.activeInHierarchy);
            Assert.True(baseSystem.platformNativeManager.activeInPlatforms[PlatformType.steam].gameObject.activeSelf);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal("en", I2.Loc.LocalizationManager.CurrentLanguageCode);
            Assert.Same(baseSystem, NonPersistentSingleton<BaseSystem>.Get());
            Assert.Equal("DontDestroyOnLoad", baseSystem.gameObject.scene.name);

            AudioManager audioManager = MainSystem.audioManager;
            Assert.Equal(2, audioManager.musicAudioSources.Length);
            Assert.Equal(50, audioManager.sfxAudioSource.Length);
        }

        [Fact]
        public void ASecondBaseSystemIsDestroyedAndTheFirstStays()
        {
            BaseSystem first = Scenes.BuildBaseSystem();
            Scenes.BuildBaseSystem();
            // Unity runs Destroy at the end of a frame, so the duplicate is still there until one
            // frame has passed.
            Frames(1);

            Assert.Single(Object.FindObjectsOfType<BaseSystem>());
            Assert.Same(first, BaseSystem.Get());
        }

        [Fact]
        public void TheSaveTreeIsWrittenAndReadBackOnANewStart()
        {
            Scenes.Boot();
            RootDataObject root = BuildSaveTree(out DataObject level, out DataObject spawn);
            root.enabled = true;
            Frames(1);
            // The value is stored as a long so that it has the same type as 3L in the equality
            // check after the reload.
            spawn.GetObject()["x"] = 3L;
            bool required = false;
            root.onRequiredSave += () => required = true;
            bool saved = false;
            root.Save(() => saved = true);
            Assert.True(required);
            Assert.True(saved);
            PlayerPrefs.Save();

            // Engine state is cleared and PlayerPrefs is reloaded, so the second boot can only see
            // what PlayerPrefs.Save wrote.
            StandIn.Engine.Reset();
            PlayerPrefs.Reload();
            Scenes.Boot();
            root = BuildSaveTree(out level, out spawn);
            int dataEvents = 0;
            spawn.onData.AddListener(() => dataEvents++);
            root.enabled = true;
            Frames(1);

            // Enabling the rebuilt root loads the save once, and that load raises spawn's onData
            // exactly one time.
            Assert.Equal(1, dataEvents);
            Assert.Equal(3L, spawn.data["x"]);
            // The spawn entry inside level.data is the very dictionary held by spawn, not a copy
            // of it.
            Assert.Same(spawn.data, ((Dictionary<string, object>)level.data["spawn"]));
        }

        [Fact]
        public void SlotsKeepTheirOwnSaves()
        {
            DataHandler handler = Scenes.Boot().saveDataHandler;
            Assert.Equal(0, handler.GetSlot());
            Assert.Empty(handler.GetDataSync());

            handler.SaveData(new Dictionary<string, object> { ["a"] = 1L }, null);
            // Slot 2 starts empty even though slot 0 already has data, which shows that each slot
            // has its own store.
            handler.ChangeSlot(2);
            Assert.Equal(2, handler.GetSlot());
            Assert.Empty(handler.GetDataSync());
            handler.UnlockAllDBG();
            Dictionary<string, object> unlocked = (Dictionary<string, object>)MiniJSON.Json.Deserialize(handler.GetSlotData(2));
            Assert.Equal("BeachCove", ((Dictionary<string, object>)unlocked["zalvevel"])["pscene"]);

            // Deleting slot 0 leaves its stored text as "{}". The current slot is still 2, so
            // GetData below returns data that holds a "scores" key.
            handler.DeleteSlot(0);
            Assert.Equal("{}", handler.GetSlotData(0));
            Dictionary<string, object> read = null;
            handler.GetData(data => read = data);
            Assert.True(read.ContainsKey("scores"));
        }

        [Fact]
        public void DiskAndJsonHandlersKeepTheWholeSave()
        {
            Scenes.Boot();
            var holder = new GameObject("Handlers");
            DataHandler disk = holder.AddComponent<DataHandler_Disk>();
            ((DataHandler_Disk)disk).path = dataFolder;
            DataHandler json = holder.AddComponent<DataHandler_JSON>();
            ((DataHandler_JSON)json).path = dataFolder;

            // Both handlers go through the same round trip: they start empty, then a nested
            // dictionary is saved and read back.
            foreach (DataHandler handler in new[] { disk, json })
            {
                Dictionary<string, object> empty = null;
                handler.GetData(data => empty = data);
                Assert.Empty(empty);
                handler.SaveData(new Dictionary<string, object> { ["mlp"] = new Dictionary<string, object> { ["pscene"] = "TownPark" } }, null);
                Dictionary<string, object> read = null;
                handler.GetData(data => read = data);
                Assert.Equal("TownPark", ((Dictionary<string, object>)read["mlp"])["pscene"]);
            }
            Assert.True(File.Exists(Path.Combine(dataFolder, "pruebaSave.dat")));
            Assert.True(File.Exists(Path.Combine(dataFolder, "pruebaSave.txt")));
        }

        [Fact]
        public void LoadSceneFadesLoadsTheSceneAndKeepsTheSession()
        {
            BaseSystem baseSystem = Scenes.Boot();
            var levelObject = new GameObject("LevelObject");
            baseSystem.gameSession.previousScene = "Level";
            baseSystem.gameSession.SetMinigamePlayer(2, MinigamePJ.Pipp);
            int saveShown = 0;
            baseSystem.sceneLoadFader.onSaveShown += () => saveShown++;
            string loaded = null;
            SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;
            CanvasGroup fade = baseSystem.sceneLoadFader.fullScreenTransition.fadeUI.GetComponent<CanvasGroup>();
            baseSystem.sceneLoadFader.FullFadeOut();
            // One second is enough for FullFadeOut to finish, so the fade overlay is fully clear
            // and its object is switched off.
            Seconds(1f);
            Assert.Equal(0f, fade.alpha);
            Assert.False(fade.gameObject.activeSelf);

            baseSystem.sceneLoadFader.LoadScene("MenuScene");
            Frames(3);
            // Three frames into LoadScene the fade is still partway, and the scene has not loaded
            // yet.
            Assert.Null(loaded);
            Assert.True(fade.alpha > 0f && fade.alpha < 1f);
            Seconds(1f);

            Assert.Equal("MenuScene", loaded);
            Assert.Equal("MenuScene", SceneManager.GetActiveScene().name);
            Assert.Equal(1, saveShown);
            Assert.Equal(1f, fade.alpha);
            // Loading the scene destroyed levelObject, while the game session's previousScene and
            // the minigame player choice carried over.
            Assert.True(levelObject == null);
            Assert.Equal("Level", BaseSystem.Get().gameSession.previousScene);
            Assert.Equal(MinigamePJ.Pipp, BaseSystem.Get().gameSession.GetPjFromPlayer(2));

            baseSystem.sceneLoadFader.FullFadeOut();
            Seconds(1f);
            // After fading out again, the audio transition has brought MasterVolume on the mixer
            // to 0.
            baseSystem.sceneLoadFader.audioTransition.fadeAudio.audioMixer.GetFloat("MasterVolume", out float volume);
            Assert.Equal(0f, volume);
        }

        [Fact]
        public void EventsReachTheirHandlersUntilUnregistered()
        {
            EventManager events = Scenes.Boot().eventManager;
            int received = 0;
            System.Action<Event_Test> handler = e => received += e.value;
            events.Register(handler);
            events.Raise(new Event_Test { value = 2 });
            events.Unregister(handler);
            events.Raise(new Event_Test { value = 5 });

            // Only the first raise reached the handler, so received is 2. The raise with value 5
            // came after Unregister.
            Assert.Equal(2, received);

            System.Action<Event_Test> once = null;
            // This handler unregisters itself while the event is being handled. That checks that
            // unregistering during Raise removes it for every later raise.
            once = e => { received += 10; events.Unregister(once); };
            events.Register(once);
            events.Register(handler);
            events.Raise(new Event_Test { value = 1 });
            events.Raise(new Event_Test { value = 1 });
            // The first raise adds 10 from once and 1 from handler, giving 2 + 11 = 13. The second
            // raise reaches only handler, giving 14.
            Assert.Equal(14, received);
        }

        [Fact]
        public void DelayedActionsFollowTheClockTheyAskFor()
        {
            BaseSystem baseSystem = Scenes.Boot();
            // With scaled time paused, only the unscaled delay and the next-frame action can run.
            baseSystem.timeScaler.Pause();
            bool scaled = false;
            bool unscaled = false;
            bool nextFrame = false;
            baseSystem.asyncUtils.DelayedAction(() => scaled = true, 0.1f);
            baseSystem.asyncUtils.DelayedAction(() => unscaled = true, 0.1f, true);
            baseSystem.asyncUtils.DoNextFrame(() => nextFrame = true);
            Assert.False(nextFrame);
            Seconds(0.5f);

            Assert.True(nextFrame);
            Assert.True(unscaled);
            Assert.False(scaled);
            baseSystem.timeScaler.Resume();
            // After Resume, 0.2 seconds of scaled time passes the 0.1 second delay, so the scaled
            // action runs.
            Seconds(0.2f);
            Assert.True(scaled);
        }

        [Fact]
        public void InterpolatorsReachTheirTargetAndRaiseTheEnd()
        {
            var go = new GameObject("Camera");
            PositionInterpolator position = go.AddComponent<PositionInterpolator>();
            position._interpolationTime = 1f;
            bool finished = false;
            position.onInterpolationFinishedEvent += () => finished = true;
            position.InterpolateTo(new Vector3(10f, 0f, 0f));
            Seconds(0.5f);
            // Halfway through the 1 second interpolation, x should be near 5 out of 10. The 4 to 6
            // range allows for frame steps.
            Assert.InRange(go.transform.position.x, 4f, 6f);
            position.Pause(true);
            Seconds(1f);
            // A full second spent paused does not count toward the interpolation time.
            Assert.False(finished);
            position.Pause(false);
            // The earlier 0.5 seconds plus this 0.6 seconds add up to more than the 1 second
            // duration. So the end event fires and the position lands exactly on the target.
            Seconds(0.6f);

            Assert.True(finished);
            Assert.Equal(new Vector3(10f, 0f, 0f), go.transform.position);
        }
    }
}
