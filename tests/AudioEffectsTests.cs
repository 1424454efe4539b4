/*
 * Exercises the audio manager, clip channel, pooled effects, timeline tracks, platform switcher,
 * pause handling, NPC culling and localized character sounds in a booted scene. Each test builds
 * the objects it needs at runtime, advances time with Frames and Seconds, and asserts on the
 * resulting state. The Clip helper supplies the audio, and Volume reads a mixer group's exposed
 * gain back as a linear value. One test sets the static Steam client flag, and Dispose clears it
 * before the base teardown so the next test starts without a running client.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Fenmetro;
using I2.Loc;
using Steamworks;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Timeline;
using Xunit;

namespace Game.Tests
{
    public class AudioEffectsTests : GameTest
    {
        /// <summary>
        /// Builds a mono clip at 44.1 kHz whose sample count is seconds times 44100, truncated, so
        /// 0.3 seconds gives 13230 samples. Sample data is written only when hertz is positive, so
        /// the default call leaves the created clip untouched.
        /// </summary>
        static AudioClip Clip(string name, float seconds, float hertz = 0f)
        {
            AudioClip clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
            if (hertz > 0f)
            {
                // Sample i holds 0.8·sin(2π·hertz·i/44100). At 120 Hz one period spans 367.5
                // samples, and the peak stays below full scale.
                clip.SetData(Enumerable.Range(0, clip.samples).Select(i => 0.8f * Mathf.Sin(2f * Mathf.PI * hertz * i / 44100f)).ToArray(), 0);
            }
            return clip;
        }

        /// <summary>
        /// Looks up the parameter named after the mixer group plus "Volume" and converts its
        /// decibels to linear gain, so a result of 1 means the channel is at full volume.
        /// </summary>
        static float Volume(AudioManager audioManager, int channel)
        {
            audioManager._musicsMixerGroup[channel].audioMixer.GetFloat(audioManager._musicsMixerGroup[channel].name + "Volume", out float db);
            return audioManager.DBToLinear(db);
        }

        [Fact]
        public void MusicCrossfadesBetweenTwoChannelsWhileEffectsAndStingersPlayOnTop()
        {
            Scenes.Boot();
            Frames(1);
            AudioManager audio = MainSystem.audioManager;
            AudioSource[] channels = audio.musicAudioSources;
            AudioClip town = Clip("Town", 20f), beach = Clip("Beach", 20f), fanfare = Clip("Fanfare", 1f), pop = Clip("Pop", 0.3f);

            // The first track is expected on channel 1. After 0.6 s its 0.5 s fade has finished,
            // leaving channel 1 at 1 and channel 0 at 0 to three decimals.
            Assert.Same(channels[1], audio.PlayMusic(town, 0.5f));
            Seconds(0.6f);
            Assert.Equal(1f, Volume(audio, 1));
            Assert.Equal(0f, Volume(audio, 0), 3);

            // The next track goes to the other channel, channel 0, and fades in while channel 1
            // fades out.
            audio.PlayMusic(beach, 0.5f);
            Seconds(0.25f);
            // 0.25 s into the 0.5 s crossfade the incoming channel is mid-fade, hence the loose
            // 0.3 to 0.7 window, and the outgoing channel must still be playing.
            Assert.InRange(Volume(audio, 0), 0.3f, 0.7f);
            Assert.True(channels[1].isPlaying);
            // 0.6 s after the switch the fade is done, and the old channel has to be stopped
            // rather than merely silent.
            Seconds(0.35f);
            Assert.Same(beach, channels[0].clip);
            Assert.True(channels[0].isPlaying);
            Assert.False(channels[1].isPlaying);

            AudioSource sfx = audio.PlaySfx(pop);
            Assert.Contains(sfx, audio.sfxAudioSource);
            Assert.True(audio.IsPlayingSfx(pop));
            // The 0.3 s pop has ended by 0.4 s, so the sfx query must turn false.
            Seconds(0.4f);
            Assert.False(audio.IsPlayingSfx(pop));

            // The beach track has run for about 1 s when the 1 s stinger starts. The 1.1 to 1.5 s
            // window for its position afterwards fits the track resuming near where it was. Had it
            // kept running under the stinger it would sit near 2.2 s.
            audio.PlayStinger(fanfare, 0.1f);
            Assert.True(audio.IsPlayingStinger());
            Seconds(0.2f);
            Assert.True(audio.IsPlayingMusicClip(fanfare));
            Seconds(1f);
            Assert.True(audio.IsPlayingMusicClip(beach));
            Assert.InRange(audio.GetMusicCurrentTime(), 1.1f, 1.5f);

            audio.SetGlobalMusicVolume(0.5f);
            audio.SetGlobalSfxVolume(0.25f);
            // Each getter must return the value given to its setter, compared to three decimals.
            Assert.Equal(0.5f, audio.GetGlobalMusicVolume(), 3);
            Assert.Equal(0.25f, audio.GetGlobalFXVolume(), 3);
        }

        [Fact]
        public void AOneShotLeavesTheVolumeOfTheSoundPlayingOnItsChannel()
        {
            Scenes.Boot();
            Frames(1);
            AudioManager audio = MainSystem.audioManager;
            AudioClip wind = Clip("Wind", 5f), chime = Clip("Chime", 0.2f);
            // A looping sfx is expected to take the first sfx source, and its volume is then
            // lowered to 0.4 on that source.
            AudioSource channel = audio.PlaySfx(wind, true);
            Assert.Same(audio.sfxAudioSource[0], channel);
            audio.ModifyVolumeSfx(wind, 0.4f, channel);

            // The one-shot must neither reset the looping source's 0.4 volume nor stop the wind.
            audio.PlaySfxOneShot(chime);
            Assert.Equal(0.4f, channel.volume);
            Assert.True(audio.IsPlayingSfx(wind));
        }

        [Fact]
        public void AskingForTheMusicThatPlaysKeepsItsChannel()
        {
            Scenes.Boot();
            Frames(1);
            AudioManager audio = MainSystem.audioManager;
            AudioClip town = Clip("Town", 20f);
            AudioSource playing = audio.PlayMusic(town, 0.2f);
            Seconds(0.5f);

            // Asking again for the clip already playing must return the same source instead of
            // starting a crossfade to the other channel. Half a second later that source is still
            // the one playing, with channel 1 at full volume.
            Assert.Same(playing, audio.PlayMusic(town, 0.2f));
            Seconds(0.5f);
            Assert.Same(playing, audio.GetMusicPlayingAudioSource());
            Assert.Equal(1f, Volume(audio, 1));
        }

        [Fact]
        public void TheAmplitudeCalculatorFollowsTheBandsOfTheMusic()
        {
            Scenes.Boot();
            Frames(1);
            // Init runs before any music starts, so the meter tracks the output from the first
            // frame of the tone.
            AmplitudeAverageCalculator meter = MainSystem.audioManager.gameObject.AddComponent<AmplitudeAverageCalculator>();
            meter.Init();
            // A 120 Hz sine at 0.8 amplitude should drive valueL and value2 to between 0.9 and 1
            // within half a second.
            MainSystem.audioManager.PlayMusic(Clip("Drums", 5f, 120f), 0.1f);
            Seconds(0.5f);
            Assert.InRange(meter.valueL, 0.9f, 1f);
            Assert.InRange(meter.value2, 0.9f, 1f);

            // After a 0.1 s fade and a second with no music, valueL and valueT must fall back to
            // between valueMin and 0.15.
            MainSystem.audioManager.StopMusic(0.1f);
            Seconds(1f);
            Assert.InRange(meter.valueL, meter.valueMin, 0.15f);
            Assert.InRange(meter.valueT, meter.valueMin, 0.15f);
        }

        [Fact]
        public void SoundsOfTheSameClipShareOneChannelAndARepeatedRequestReplaysIt()
        {
            BaseSystem baseSystem = Scenes.Boot();
            Frames(1);
            AudioClip pop = Clip("Pop", 0.5f);
            baseSystem.audioClipChannel.Play(pop);
            Frames(1);
            // Single makes the test fail unless the first request created exactly one child
            // source.
            AudioSource source = baseSystem.audioClipChannel.GetComponentsInChildren<AudioSource>().Single();
            Assert.True(source.isPlaying);

            Seconds(0.3f);
            // A second request for the same clip while it plays must not add a source. The same
            // source is expected to keep playing past the first play's 0.5 s length, with its
            // position reported in 0 to 0.2 s. It has stopped by 0.6 s later.
            baseSystem.audioClipChannel.Play(pop);
            Assert.Single(baseSystem.audioClipChannel.GetComponentsInChildren<AudioSource>());
            Seconds(0.3f);
            Assert.True(source.isPlaying);
            Assert.InRange(source.time, 0f, 0.2f);
            Seconds(0.6f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void AnAnimationEventLaunchesAPooledEffectThatFollowsAndReturnsAfterItsTime()
        {
            Scenes.Boot();
            var sparkles = new GameObject("Sparkles");
            sparkles.SetActive(false);
            var main = sparkles.AddComponent<ParticleSystem>().main;
            main.startLifetime = 0.5f;
            // With _timeToKill at 1 s, tracksPosition on and a launch offset of one unit up, the
            // effect keeps following its bone after launch.
            Effect effect = new GameObject("SparklesFX").AddComponent<Effect>();
            effect.effectPrefab = sparkles;
            effect._timeToKill = 1f;
            effect.tracksPosition = true;
            effect.launchOffset = new Vector3(0f, 1f, 0f);
            EffectPack pack = ScriptableObject.CreateInstance<EffectPack>();
            // Two pooled instances are requested, and the test later expects exactly two particle
            // objects in the pool with only one active.
            pack.effectResources = new[] { new EffectPack.Effect { resource = effect.gameObject, numPoolesObjects = 2 } };
            MainSystem.effectsManager.LoadPack(pack);
            var pony = new GameObject("Pony");
            pony.AddComponent<EffectLauncher>();
            var hoof = new GameObject("Hoof");
            hoof.transform.SetParent(pony.transform, false);
            hoof.transform.localPosition = new Vector3(2f, 0f, 0f);
            Frames(1);

            // Sends the message an animation event would. The object parameter picks the effect,
            // and the string names the child bone to launch from.
            pony.SendMessage("launchEffect", new AnimationEvent { objectReferenceParameter = effect.gameObject, stringParameter = "Hoof" });
            GameObject[] pooled = MainSystem.effectsManager.GetEffectComponentsOfType<ParticleSystem>().Select(p => p.gameObject).ToArray();
            GameObject launched = pooled.Single(p => p.activeSelf);
            Assert.Equal(2, pooled.Length);
            // The spawn point is the Hoof's world position (2,0,0) plus launchOffset (0,1,0),
            // which gives (2,1,0).
            Assert.Equal(new Vector3(2f, 1f, 0f), launched.transform.position);
            Assert.True(launched.GetComponent<ParticleSystem>().isPlaying);

            pony.transform.position = new Vector3(0f, 0f, 5f);
            Frames(1);
            // Because the effect tracks position, moving the pony to z = 5 moves the instance to
            // (2,1,5) one frame later.
            Assert.Equal(new Vector3(2f, 1f, 5f), launched.transform.position);
            // Past _timeToKill the system must stop emitting while the object stays active, so
            // particles with a 0.5 s lifetime can fade out. By 1.6 s it is deactivated and
            // parented back under the pool container named after the prefab.
            Seconds(1.1f);
            Assert.False(launched.GetComponent<ParticleSystem>().isEmitting);
            Assert.True(launched.activeSelf);
            Seconds(0.5f);
            Assert.False(launched.activeSelf);
            Assert.Equal("Sparkles Instances", launched.transform.parent.name);
        }

        /// <summary>
        /// Creates a clip of type T on the track and sets where and how long it plays, which lets
        /// tests build overlapping clips.
        /// </summary>
        static TimelineClip AddClip<T>(TrackAsset track, double start, double duration) where T : PlayableAsset
        {
            TimelineClip clip = track.CreateClip<T>();
            clip.start = start;
            clip.duration = duration;
            return clip;
        }

        /// <summary>
        /// Builds clip parameters holding the _Glow and _Power floats and the _Tint colour that the
        /// timeline test reads back from the material.
        /// </summary>
        static MaterialBehaviour.Params Glow(float glow, float power, Color tint)
        {
            return new MaterialBehaviour.Params
            {
                keyValueFloats = new List<MaterialBehaviour.KeyValueFloat>
                {
                    new MaterialBehaviour.KeyValueFloat { parameterKey = "_Glow", parameterValue = glow },
                    new MaterialBehaviour.KeyValueFloat { parameterKey = "_Power", parameterValue = power }
                },
                keyValueColors = new List<MaterialBehaviour.KeyValueColor> { new MaterialBehaviour.KeyValueColor { parameterKey = "_Tint", parameterValue = tint } }
            };
        }

        [Fact]
        public void TimelineTracksPlayTheirMusicAndBlendMaterialValuesByTheClipsWeights()
        {
            Scenes.Boot();
            Frames(1);
            var material = new Material((Shader)null);
            // These starting values are what the material must show again once the timeline has
            // finished.
            material.SetFloat("_Glow", 0.25f);
            material.SetColor("_Tint", Color.white);
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            MaterialTrack materialTrack = timeline.CreateTrack<MaterialTrack>("Glow");
            TimelineClip first = AddClip<MaterialClip>(materialTrack, 0d, 2d);
            // The clips overlap from 1 s to 2 s. With a 1 s blend-out on the first and a 1 s
            // blend-in on the second, both weigh 0.5 at t = 1.5.
            TimelineClip second = AddClip<MaterialClip>(materialTrack, 1d, 2d);
            first.blendOutDuration = 1d;
            second.blendInDuration = 1d;
            ((MaterialClip)first.asset).parameters.parameters = Glow(1f, 2f, Color.red);
            ((MaterialClip)second.asset).parameters.parameters = Glow(3f, 4f, Color.blue);
            MusicTrack musicTrack = timeline.CreateTrack<MusicTrack>("Music");
            AudioClip theme = Clip("Theme", 20f);
            ((MusicClip)AddClip<MusicClip>(musicTrack, 0d, 3d).asset).parameters.parameters = new MusicBehaviour.Params { audioClip = theme };
            PlayableDirector director = new GameObject("Cutscene").AddComponent<PlayableDirector>();
            director.playableAsset = timeline;
            // With no wrap the director stops after its last clip at 3 s, and by 3.5 s the
            // material must be back at its starting values.
            director.extrapolationMode = DirectorWrapMode.None;
            director.SetGenericBinding(materialTrack, material);
            // The music track drives the audio manager's first music source, so the manager's own
            // query sees the theme.
            director.SetGenericBinding(musicTrack, MainSystem.audioManager.musicAudioSources[0]);
            director.Play();

            Seconds(0.5f);
            Assert.True(MainSystem.audioManager.IsPlayingMusicClip(theme));
            // At 0.5 s only the first clip has weight, so its values arrive unblended as _Glow 1
            // and _Power 2.
            Assert.Equal(1f, material.GetFloat("_Glow"), 2);
            Assert.Equal(2f, material.GetFloat("_Power"), 2);
            Seconds(1f);
            // At 1.5 s the equal weights blend _Glow 1 and 3 into 2 and _Power 2 and 4 into 3. Red
            // and blue blend into a tint with r and b of 0.5.
            Assert.Equal(2f, material.GetFloat("_Glow"), 1);
            Assert.Equal(3f, material.GetFloat("_Power"), 1);
            Color tint = material.GetColor("_Tint");
            Assert.Equal(0.5f, tint.r, 1);
            Assert.Equal(0.5f, tint.b, 1);

            Seconds(2f);
            Assert.Equal(0.25f, material.GetFloat("_Glow"));
            Assert.Equal(Color.white, material.GetColor("_Tint"));
        }
            /// <summary>
            /// An empty feature added to the renderer data so the test can see the switcher
            /// deactivate it when pcAO is false.
            /// </summary>
            class AmbientOcclusionFeature : ScriptableRendererFeature
        {
        }

        [Fact]
        public void ThePlatformSwitcherAppliesThePcSettingsAndLowersTheResolutionWhenFramesDrop()
        {
            // The switcher is added inactive so every field is set before it starts, and
            // SetActive(true) below starts it with them.
            PlatformSwitcher switcher = Scenes.Add<PlatformSwitcher>(new GameObject("Graphics"), "PlatformSwitcher", false);
            switcher.pcTargetFPS = 60;
            switcher.pcAO = false;
            switcher.pcDof = false;
            switcher.pcDynamicRes = true;
            switcher.DynamicResSteps = new List<float> { 1f, 0.8f, 0.6f };
            switcher.urpAsset = ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>();
            switcher.rendererData = ScriptableObject.CreateInstance<ForwardRendererData>();
            switcher.rendererData.rendererFeatures.Add(ScriptableObject.CreateInstance<AmbientOcclusionFeature>());
            switcher.globalVolumeObject = switcher.gameObject.AddComponent<Volume>();
            VolumeProfile profile = switcher.globalVolumeObject.profile;
            // The order matters for the checks below: index 0 is bloom, 1 is depth of field and 2
            // is motion blur.
            profile.components.AddRange(new VolumeComponent[] { ScriptableObject.CreateInstance<Bloom>(), ScriptableObject.CreateInstance<DepthOfField>(), ScriptableObject.CreateInstance<MotionBlur>() });
            switcher.gameObject.SetActive(true);
            Frames(1);

            // The PC settings give a 60 fps target with vSync off. They also switch off the
            // feature, depth of field and motion blur while bloom stays on, and start at full
            // render scale.
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.False(switcher.rendererData.rendererFeatures[0].isActive);
            Assert.True(profile.components[0].active);
            Assert.False(profile.components[1].active);
            Assert.False(profile.components[2].active);
            Assert.Equal(1f, switcher.urpAsset.renderScale);

            // Three 50 ms frames, at 20 fps against the 60 fps target, must push the render scale
            // down to the lowest step, 0.6. Then 150 frames at 60 fps must bring it back to 1.
            Frames(3, 1f / 20f);
            Assert.Equal(0.6f, switcher.urpAsset.renderScale);
            Frames(150, 1f / 60f);
            Assert.Equal(1f, switcher.urpAsset.renderScale);
        }

        /// <summary>
        /// Builds the pause canvas inactive and wires its animator, background and a menu whose
        /// only selectable, Resume, calls OnPauseClicked. It activates the canvas last, so the
        /// components start with every reference set.
        /// </summary>
        static PauseScreen BuildPauseScreen()
        {
            var root = new GameObject("PauseCanvas");
            root.SetActive(false);
            PauseScreen pause = root.AddComponent<PauseScreen>();
            pause.animator = root.AddComponent<Animator>();
            pause.background = Scenes.Add<Animator>(root, "Background");
            pause.pauseMenu = Scenes.AddScreen<PauseMenu>(root, "PauseMenu", pause);
            pause.pauseMenu.menuScreensToDontShowBack = new List<MenuScreen>();
            pause.pauseMenu.selectables = Scenes.AddSelectables(pause.pauseMenu, null, ("Resume", pause.OnPauseClicked));
            root.SetActive(true);
            return pause;
        }

        [Fact]
        public void TheSteamFunctionsTurnOnAndADisconnectedControllerOrTheOverlayPausesTheGame()
        {
            // Set before Boot, so the platform manager finds a running client when it picks its
            // native functions, together with the SteamManager created next.
            SteamAPI.clientRunning = true;
            new GameObject("SteamManager").AddComponent<SteamManager>();
            BaseSystem baseSystem = Scenes.Boot();
            PlatformNativeManager platform = baseSystem.platformNativeManager;
            platform.canvasControllerDisconnected.AddComponent<ControllerDisconnectedCanvas>();
            PauseScreen pause = BuildPauseScreen();
            Frames(2);
            Assert.IsType<PlatformNativeFunctionsSteam>(platform.GetPlatformNativeFunctions());
            Assert.True(platform.GetPlatformNativeFunctions().gameObject.activeSelf);

            // A disconnected controller must show its canvas and pause the game with timeScale 0.
            // Reconnecting must hide the canvas, unpause and restore timeScale 1.
            baseSystem.eventManager.Raise(new Event_ShowCanvasControllerDisconnected());
            Assert.True(platform.canvasControllerDisconnected.activeSelf);
            Assert.True(pause.IsPause());
            Assert.Equal(0f, Time.timeScale);
            baseSystem.eventManager.Raise(new Event_HideCanvasControllerDisconnected());
            Assert.False(platform.canvasControllerDisconnected.activeSelf);
            Assert.False(pause.IsPause());
            Assert.Equal(1f, Time.timeScale);

            // Overlay callbacks with m_bActive 1 and 0 must pause and resume the game.
            Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = 1 });
            Assert.True(pause.IsPause());
            Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = 0 });
            Assert.False(pause.IsPause());
        }

        [Fact]
        public void WithoutASteamClientTheOverlayIsNotFollowed()
        {
            Scenes.Boot();
            PauseScreen pause = BuildPauseScreen();
            Frames(2);

            // Without the client flag, the same overlay callback must leave the game unpaused.
            Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = 1 });
            Assert.False(pause.IsPause());
        }

        public override void Dispose()
        {
            // Clears the static flag that the Steam test sets, so it does not carry into later
            // tests.
            SteamAPI.clientRunning = false;
            base.Dispose();
        }

        [Fact]
        public void AnNpcIsDrawnOnlyWhileTheCameraSeesItOrItTakesPartInTheConversation()
        {
            BaseSystem baseSystem = Scenes.Boot();
            var npc = new GameObject("Sprout");
            npc.SetActive(false);
            npc.transform.position = new Vector3(0f, 0f, 10f);
            DetectWhenOnCamera detector = npc.AddComponent<DetectWhenOnCamera>();
            OnlyRenderNPCInsideCamera culling = npc.AddComponent<OnlyRenderNPCInsideCamera>();
            MeshRenderer body = Scenes.Add<MeshRenderer>(npc, "Body");
            Animator animator = npc.AddComponent<Animator>();
            // The culling component gets its detector and its lists of renderers, animators,
            // scripts and particles by name before the NPC is activated. Empty arrays mean those
            // kinds have nothing to toggle.
            Scenes.Set(culling, "detector", detector);
            Scenes.Set(culling, "skinnedMeshRenderers", new SkinnedMeshRenderer[0]);
            Scenes.Set(culling, "meshRenderers", new[] { body });
            Scenes.Set(culling, "animators", new[] { animator });
            Scenes.Set(culling, "scripts", new MonoBehaviour[0]);
            Scenes.Set(culling, "particles", new ParticleSystem[0]);
            npc.SetActive(true);
            Frames(1);
            Assert.True(body.enabled);

            // At z = -10 the detector must report the NPC as not visible, and both its mesh
            // renderer and animator must be disabled. At x = 3, z = 10 it is drawn again.
            npc.transform.position = new Vector3(0f, 0f, -10f);
            Frames(1);
            Assert.False(detector.visible);
            Assert.False(body.enabled);
            Assert.False(animator.enabled);
            npc.transform.position = new Vector3(3f, 0f, 10f);
            Frames(1);
            Assert.True(body.enabled);

            // The conversation lists only another character, so this NPC is hidden even though it
            // is in view. It reappears once that conversation ends.
            baseSystem.eventManager.Raise(new CameraMessageStartedEvent(new List<string> { "Hitch" }));
            Frames(1);
            Assert.False(body.enabled);
            baseSystem.eventManager.Raise(new CameraMessageEndedEvent(new List<string> { "Hitch" }));
            Frames(1);
            Assert.True(body.enabled);
        }

        [Fact]
        public void AJumpPlaysAWhooshAndARandomVoiceInTheCurrentLanguage()
        {
            Directory.CreateDirectory(dataFolder);
            string terms = Path.Combine(dataFolder, "I2Languages.json");
            // The localization source has English and Spanish and maps the voice term to one clip
            // path per language, in the same order as the languages.
            File.WriteAllText(terms, @"{ ""languages"": [ { ""name"": ""English"", ""code"": ""en"" }, { ""name"": ""Spanish"", ""code"": ""es"" } ],
                ""terms"": { ""Voice/SN_Jump"": [""Audio/en/sn_jump"", ""Audio/es/sn_jump_es""] } }");
            LocalizationManager.sourcePath = terms;
            // Spanish is selected, so the jump voice must resolve to sn_jump_es.
            LocalizationManager.CurrentLanguageCode = "es";
            var sunny = new GameObject("Sunny");
            CharacterSFX sfx = sunny.AddComponent<CharacterSFX>();
            sfx.jumps = Scenes.Add<RandomLocalizedClip>(sunny, "Jumps");
            sfx.jumps.audioSource = sfx.jumps.gameObject.AddComponent<AudioSource>();
            sfx.jumps.localize = sfx.jumps.gameObject.AddComponent<Localize>();
            // The clip names match the last segment of each translation path in the term.
            sfx.jumps.localize.TranslatedObjects.AddRange(new[] { Clip("sn_jump", 1f), Clip("sn_jump_es", 1f) });
            sfx.jumps.terms = new[] { "Voice/SN_Jump" };
            sfx.jumpWhosh = Scenes.Add<RandomAudioClip>(sunny, "Whoosh");
            sfx.jumpWhosh.audioSource = sfx.jumpWhosh.gameObject.AddComponent<AudioSource>();
            sfx.jumpWhosh.randomSfx = ScriptableObject.CreateInstance<Fenmetro.RandomSfx>();
            sfx.jumpWhosh.randomSfx._audioClips = new[] { Clip("whoosh1", 0.5f), Clip("whoosh2", 0.5f) };

            sfx.PlayJump();
            Assert.Equal("sn_jump_es", sfx.jumps.audioSource.clip.name);
            Assert.True(sfx.jumps.audioSource.isPlaying);
            // The whoosh must be one of the random sfx list's clips. After 1.1 s the 1 s voice
            // clip must have stopped.
            Assert.Contains(sfx.jumpWhosh.audioSource.clip, sfx.jumpWhosh.randomSfx._audioClips);
            Assert.True(sfx.jumpWhosh.audioSource.isPlaying);
            Seconds(1.1f);
            Assert.False(sfx.jumps.audioSource.isPlaying);
        }
    }
}
