/*
 * Plays music and sound effects through Unity audio mixer groups. Music uses two looping channels
 * that take turns: a new clip starts on the idle channel and fades in while the other fades out.
 * Stingers are short clips played the same way, followed by a timed return to the earlier music.
 * Sound effects come from a fixed pool of 50 sources. Each sfx call takes the first idle one, and
 * fade-outs queued in a list are ticked by Update. Volume fades run as coroutines that move a
 * mixer's exposed "<group name>Volume" parameter in linear space and write it back in decibels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace Fenmetro
{
    public class AudioManager : MainSystemModule<AudioManager>
    {
        // Serializable
        public AudioMixerGroup                                        _masterMixerGroup;
        public AudioMixerGroup                                        _musicMixerGroup;
        /// <summary>
        /// One group per music channel, by index: channel i outputs to element i. The fade
        /// coroutines find a channel's slot by looking its group up in this array.
        /// </summary>
        public AudioMixerGroup[]                                      _musicsMixerGroup;
        public AudioMixerGroup                                        _sfxMixerGroup;
        /// <summary>
        /// Indexed by the subgroup argument of PlaySfx and by the FadeOut/FadeInSfxSubgroup
        /// methods.
        /// </summary>
        public AudioMixerGroup[]                                      _sfxMixerSubgroups;
        
        private GameObjectPool                                        _audioSourceObjs;
        /// <summary>
        /// Two channels. _musicChannelPlaying holds the index of the one that got the most recent
        /// clip.
        /// </summary>
        private AudioSource[]                                         _musicAudioSource;
        private AudioSource[]                                         _sfxAudioSource;
        /// <summary>
        /// One handle per music channel, at the same index. It holds the fade started last on that
        /// channel, so a new fade can stop the one still running.
        /// </summary>
        private Coroutine[]                                           fadeCoroutines;
        private const int                                             _kNumSfxChannels           =50;
        private int                                                   _musicChannelPlaying       =0;
        /// <summary>
        /// Playback time of the channel that was faded out by the last music switch, or of a
        /// playing channel at the last StopMusic. PlayMusic seeks to it when resumeLastTime is set
        /// and the target channel still holds the same clip.
        /// </summary>
        private float                                                 _lastMusicTime;
        /// <summary>
        /// Non-null while a stinger is waiting to hand back to the earlier music. IsPlayingStinger
        /// reads only this.
        /// </summary>
        private Coroutine                                             _stingerCoroutine;
        private float                                                 _originalMusicVolume;
        public float                                                  _defaultFadeTime =1f;
        /// <summary>
        /// Filled by PlayStinger and read by OnStingerFinished to bring back the earlier clip, its
        /// loop flag and the fade time.
        /// </summary>
        private StingerData                                           _stingerData             =new StingerData();

        private class StingerData
        {
            public AudioClip _musicBeforeStinger;
            public float     _fadeTime;
            public bool      _musicBeforeStingerWasLooping;
        }
        private class AudioSourceFade
        {
            public AudioSource _audioSource;
            public float       _fadeTime;
            public float       _timer;
        }
        /// <summary>
        /// Sfx fade-outs, at most one per source. Update advances them, and GetFreeChannel or a new
        /// StopSfx on the same source drops an old entry.
        /// </summary>
        private List<AudioSourceFade> _sfxFades      =new List<AudioSourceFade>();

        [Header("Debug")] 
        public bool         _traceSfx;
        public bool         _traceMusic;

        public AudioSource[] musicAudioSources => _musicAudioSource;
        public AudioSource[] sfxAudioSource => _sfxAudioSource;
        public float         originalMusicVolume => _originalMusicVolume;

        //parameters name on the mixers
        const string _kExposedMusicVolumeStr = "MusicVolume";
        const string _kExposedSfxVolumeStr   = "SfxVolume"; 
        const float  kMinVolumeDB            = -80;
        const float  kMaxVolumeDB            = 0;


        /// <summary>
        /// Builds the audio source hierarchy under this object. Each music channel gets its mixer
        /// group, and that group's exposed volume is set to -80 dB so the channel starts silent
        /// until a fade-in raises it. The sfx sources come from the pool.
        /// </summary>
        protected override void Init()
        {
            GameObject musicAudioSourcesObj = new GameObject("MusicAudioSources");
            musicAudioSourcesObj.transform.SetParent(transform);
            int       nMusicChannels  = 2;
            _musicAudioSource         = new AudioSource[nMusicChannels];
            fadeCoroutines            = new Coroutine[nMusicChannels];

            for (int i = 0; i < _musicAudioSource.Length; i++)
            {
                GameObject musicAudioObj = new GameObject("MusicChannel "+i);
                musicAudioObj.transform.SetParent(musicAudioSourcesObj.transform);
                _musicAudioSource[i] = musicAudioObj.AddComponent<AudioSource>();
                _musicAudioSource[i].outputAudioMixerGroup = _musicsMixerGroup[i];
                // The exposed parameter must be named after the group plus "Volume".
                // CoFadeMixerGroup uses the same naming.
                string exposedParamText = _musicAudioSource[i].outputAudioMixerGroup.name + "Volume";
                _musicAudioSource[i].outputAudioMixerGroup.audioMixer.SetFloat(exposedParamText, kMinVolumeDB);
                float outValue;
                bool  result = _musicAudioSource[i].outputAudioMixerGroup.audioMixer.GetFloat(exposedParamText, out outValue);
                outValue = DBToLinear(outValue);
                if (!result)
                {

                    Debug.LogError("Error setting volume on exposed param " + exposedParamText);
                }
                _musicAudioSource[i].loop = true;
            }


            GameObject sfxAudioSourcesObj = new GameObject("SfxAudioSources");
            sfxAudioSourcesObj.transform.SetParent(transform);
            // A temporary template with playOnAwake off, so pooled copies stay silent until Play
            // is called. It is destroyed once the pool has made its copies.
            GameObject AudioSourcePrefabObj = new GameObject("AudioSourcePrefab");
            AudioSourcePrefabObj.AddComponent<AudioSource>();
            AudioSourcePrefabObj.GetComponent<AudioSource>().playOnAwake = false;

            _audioSourceObjs = new GameObjectPool(AudioSourcePrefabObj, _kNumSfxChannels, sfxAudioSourcesObj.transform);
            Destroy(AudioSourcePrefabObj); // remove prefab to clean up editor hierarchy.

            _sfxAudioSource = new AudioSource[_kNumSfxChannels];
            // The lambda captures this counter, so the sources fill _sfxAudioSource in the pool's
            // visiting order.
            int audioSourceIdx = 0;
            _audioSourceObjs.DoToEveryObject((audioSourceObj) => 
            { 
                _sfxAudioSource[audioSourceIdx] = audioSourceObj.GetComponent<AudioSource>(); 
                _sfxAudioSource[audioSourceIdx].outputAudioMixerGroup = _sfxMixerGroup;
                audioSourceIdx ++;
            }); 

            // Captured once, after the music mixer parameter has its starting value. It is exposed
            // through originalMusicVolume.
            _originalMusicVolume  = GetGlobalMusicVolume();
        }

        protected override bool IsInitialized()
        {
            return _musicAudioSource!=null;
        }

        public float GetGlobalFXVolume()
        {
            float linearVolume;
            // The mixer stores decibels. The value read here is in dB and is turned into 0..1
            // before it is returned.
            _sfxMixerGroup.audioMixer.GetFloat(_kExposedSfxVolumeStr, out linearVolume);
            return DBToLinear(linearVolume);
        }
        public void SetGlobalSfxVolume(float linearVolume)
        {
            float dBVolume = LinearToDB(linearVolume);
            _sfxMixerGroup.audioMixer.SetFloat(_kExposedSfxVolumeStr, dBVolume);
            if (_traceSfx)
                HDebug.LogWithClassFuncionHeader("linearVolume: "+linearVolume);
        }
        public float GetGlobalMusicVolume()
        {
            float linearVolume;
            // The global music volume lives on the mixer of the first music channel's group, as
            // "MusicVolume". It is a different parameter from the per-channel volumes the
            // crossfades move.
            _musicsMixerGroup[0].audioMixer.GetFloat(_kExposedMusicVolumeStr, out linearVolume);
            return DBToLinear(linearVolume);
        }
        public void SetGlobalMusicVolume(float linearVolume)
        {
            float dBVolume = LinearToDB(linearVolume);
            _musicsMixerGroup[0].audioMixer.SetFloat(_kExposedMusicVolumeStr, dBVolume);
            if (_traceMusic)
                HDebug.LogWithClassFuncionHeader("linearVolume: "+linearVolume);
        }
        private float LinearToDB(float linearVal)
        {
            // Values at or below 0.001 map straight to -80 dB, and anything else is clamped to
            // [-80, 0]. Examples: 0.5 gives about -6.02 dB, and 2 would give +6.02 but is clamped
            // to 0.
            return Mathf.Clamp(linearVal > .001f ? Mathf.Log10(linearVal) * 20f : kMinVolumeDB, kMinVolumeDB, kMaxVolumeDB);
        }
        public float DBToLinear(float dbVal)
        {
            // Inverse of LinearToDB, clamped to 0..1. For example, -6 dB gives about 0.501 and -80
            // dB gives 0.0001.
            return Mathf.Clamp01(Mathf.Pow(10f, dbVal/20f));
        }
        public void SetGlobamMusicVolumeFade(float linearVolume, float fadeTime)
        {
            // This fades the "<name>Volume" parameter of _musicMixerGroup. The
            // Get/SetGlobalMusicVolume methods use "MusicVolume" on the first channel group's
            // mixer instead.
            StartCoroutine(CoFadeMixerGroup(_musicMixerGroup, linearVolume, fadeTime));
        }

        /////
        // SFX
        /////
        private AudioSource GetFreeChannel(AudioClip audioClip, out int nTimesClipIsBeingPLayed, Sfx.SfxProps props=null)
        {
            AudioSource channel = null;

            // The scan does not stop at the first idle source. The count of copies of the clip
            // already playing must cover all sources, and it only counts copies younger than
            // props._sameSfxTimeThrehold seconds. Without props the count stays 0.
            nTimesClipIsBeingPLayed = 0;
            for (int i = 0; i < _sfxAudioSource.Length; i++)
            {
                if (_sfxAudioSource[i].isPlaying)
                {
                    if (props!=null && _sfxAudioSource[i].clip == audioClip && _sfxAudioSource[i].time < props._sameSfxTimeThrehold)
                        nTimesClipIsBeingPLayed ++;
                }
                else if (channel==null)
                {
                    channel = _sfxAudioSource[i];
                }
            }

            // Null means all 50 sources are playing.
            if (channel == null)
                Debug.LogError("PlaySfx: not enough sfx channels");
            else
            {
                channel.gameObject.SetActive(true);
                channel.outputAudioMixerGroup = _sfxMixerGroup;
                // Dropping any pending fade matters here. Otherwise Update would keep lowering the
                // volume and would stop this reused source in the middle of its new sound.
                _sfxFades.RemoveAll(sfxFade => sfxFade._audioSource == channel);
                channel.loop = false;
                channel.pitch = 1f;
                channel.volume = 1f;
                channel.panStereo = 0f;
            }

            return channel;
        }
        /// <summary>
        /// Always returns source 0, which may already be playing. Its settings are reset only when
        /// its object is inactive.
        /// </summary>
        private AudioSource GetFirstChannel(AudioClip audioClip)
        {
            AudioSource channel = null;

            channel = _sfxAudioSource[0];
            if (!channel.gameObject.activeSelf)
            {
                channel.gameObject.SetActive(true);
                channel.loop = false;
                channel.pitch = 1f;
                channel.volume = 1f;
                channel.panStereo = 0f;
            }

            return channel;
        }
        public AudioSource PlaySfx(AudioClip audioClip, bool loop = false, int subgroup = -1)
        {
            if (audioClip == null) {
                HDebug.LogWarningWithClassFuncionHeader("Trying to reproduce null audioClip");
                return null;
            }

            int nTimesClipIsBeingPLayed;
            AudioSource channel = GetFreeChannel(audioClip, out nTimesClipIsBeingPLayed);

            // play sound on the free channel
            if (channel != null)
            {
                // A negative subgroup, the default -1, routes to the main sfx group. Any other
                // value indexes _sfxMixerSubgroups.
                channel.outputAudioMixerGroup = subgroup >=0 ? _sfxMixerSubgroups[subgroup] : _sfxMixerGroup;
                channel.clip = audioClip;
                channel.loop = loop;
                channel.volume = 1f;
                channel.Play();
                if (_traceSfx)
                    HDebug.LogWithClassFuncionHeader(audioClip.name+" loop: "+loop+" subgroup: "+subgroup);
            }
            else
            {
                if (_traceSfx)
                    HDebug.LogWithClassFuncionHeader("No Free channel available. '"+audioClip.name+ "' will not be played");
            }

            return channel;
        }
        

        /// <summary>
        /// PlayOneShot on source 0 lets many sounds overlap on one source. A sound started here and
        /// a PlaySfx sound that lands on source 0 share the volume and the pitch.
        /// </summary>
        public void PlaySfxOneShot(AudioClip audioClip, float volumeScale = 1f)
        {
            AudioSource channel = GetFirstChannel(audioClip);

            // play sound on the free channel
            if (channel != null)
            {
                // The volume is reset only on an idle source, so a scaled or fading volume on a
                // busy source also applies to the new one-shot.
                if (!channel.isPlaying)
                    channel.volume = 1f;
                channel.PlayOneShot(audioClip, volumeScale);
                if (_traceSfx)
                    HDebug.LogWithClassFuncionHeader(audioClip.name);
            }
            else
            {
                if (_traceSfx)
                    HDebug.LogWithClassFuncionHeader(audioClip.name+ "' will not be played");
            }
        }
        public AudioSource PlayCustomSfx(Sfx sfx, Sfx.SfxProps customProps=null, Transform trans=null)
        {
            // Custom props replace the Sfx's own props completely, with no field-by-field merge.
            Sfx.SfxProps props = customProps!=null ? customProps : sfx._props;

            int nTimesClipIsBeingPLayed;
            AudioSource channel = GetFreeChannel(sfx._audioClip, out nTimesClipIsBeingPLayed, props);

            // play sound on the free channel
            if (channel != null && (!props._checkConsecutiveSfx || nTimesClipIsBeingPLayed < props._maxSameSfx))
            {
                channel.clip = sfx._audioClip;
                channel.loop =props._loop;
                if (props._randomPitched)
                    channel.pitch = Random.Range(props._minPitch, props._maxPitch);


                // GetFreeChannel set the volume to 1, so this sets it to _maxVolume. A zero volume
                // skips Play, but the clip is still assigned.
                channel.volume *= props._maxVolume;
                if (channel.volume > 0)
                {
                    channel.Play();
                    if (_traceSfx)
                        HDebug.LogWithClassFuncionHeader(sfx._audioClip.name);
                }
            }
            else
            {
                if (_traceSfx)
                    HDebug.LogWithClassFuncionHeader(sfx._audioClip.name+ "' will not be played"); 
            }

            return channel;
        }
        public AudioSource StopSfx(AudioClip audioClip, float fadeTime = -1f, AudioSource channel = null)
        {
            // With an explicit source, this acts only if that source is playing this clip. Without
            // one, it takes the first source found playing the clip.
            AudioSource channelPlaying = channel != null ? (channel.clip == audioClip && channel.isPlaying ? channel : null) : GetSfxPlaying(audioClip);
            if (channelPlaying!=null)
            {
                // Any fadeTime of 0 or more queues a linear fade to silence in Update. A fade
                // already queued for the same source is replaced, so its timer restarts. A
                // negative value stops at once.
                if (fadeTime >= 0)
                {
                    _sfxFades.RemoveAll(sfxFade => sfxFade._audioSource == channelPlaying);
                    _sfxFades.Add(new AudioSourceFade()
                    {
                        _audioSource = channelPlaying,
                        _fadeTime    = fadeTime
                    });
                }
                else
                {
                    channelPlaying.Stop(); 
                }
            }

            if (_traceSfx)
                HDebug.LogWithClassFuncionHeader("audioClip: "+audioClip);  
            
            return channelPlaying;
        }

        public void StopAllSfx()
        {
            if (_traceSfx)
                HDebug.LogWithClassFuncionHeader("");      
            for (int i = 0; i < _sfxAudioSource.Length; i++)
                _sfxAudioSource[i].Stop();
        }
        public void PauseAllSfx()
        {
            if (_traceSfx)
                HDebug.LogWithClassFuncionHeader("");      
            for (int i = 0; i < _sfxAudioSource.Length; i++)
                _sfxAudioSource[i].Pause();
        }
        public void UnpauseAllSfx()
        {
            if (_traceSfx)
                HDebug.LogWithClassFuncionHeader("");      
            for (int i = 0; i < _sfxAudioSource.Length; i++)
                _sfxAudioSource[i].UnPause();
        }
        /// <summary>
        /// Changes the source only if it is one of the pool sources and is still playing the given
        /// clip, so a reused source is left alone.
        /// </summary>
        public void ModifyPitchSfx(AudioClip audioClip, float pitch, AudioSource channel)
        {
            foreach (AudioSource ch in _sfxAudioSource)
            {
                if (ch == channel && ch.clip == audioClip && ch.isPlaying)
                    ch.pitch = pitch;
            }
        }
        public void ModifyVolumeSfx(AudioClip audioClip, float volume, AudioSource channel)
        {
            foreach (AudioSource ch in _sfxAudioSource)
            {
                if (ch == channel && ch.clip == audioClip && ch.isPlaying)
                    ch.volume = volume;
            }
        }
        private AudioSource GetSfxPlaying(AudioClip audioClip)
        {
            foreach (AudioSource ch in _sfxAudioSource)
            {
                if (ch.clip == audioClip && ch.isPlaying)
                    return ch;
            }

            return null;
        }
        public bool IsPlayingSfx(AudioClip audioClip)
        {
            AudioSource channel = GetSfxPlaying(audioClip);

            // ignore the ones fading out
            return channel != null && !_sfxFades.Exists(sfxfade => sfxfade._audioSource.clip==audioClip);
        }
        public float GetSfxTime(AudioClip audioClip)
        {
            AudioSource channel = GetSfxPlaying(audioClip);
            if (channel != null)
                return channel.time;
            // -1 means no source is playing the clip.
            return -1;
        }

        public void FadeOutSfxSubgroup(int sfxSubgroupIdx, float fadeTime=-1)
        {
            // The default fadeTime of -1 makes CoFadeMixerGroup jump to the target on its first
            // frame.
            StartCoroutine(CoFadeMixerGroup(_sfxMixerSubgroups[sfxSubgroupIdx], 0, fadeTime));
        }
        public void FadeInSfxSubgroup(int sfxSubgroupIdx, float fadeTime=-1)
        {
            StartCoroutine(CoFadeMixerGroup(_sfxMixerSubgroups[sfxSubgroupIdx], 1, fadeTime));
        }

        ///
        // Music
        ///
        public AudioSource PlayMusic(AudioClip audioClip, float fadeTime=-1, bool loop=true, float offset=0f, bool resumeLastTime=false)
        {  
            // The two channel indices are always opposite: the new clip goes to the idle channel.
            InitIfNeeded();
            int newChannelIdx;
            if (_musicChannelPlaying==0)
            {
                newChannelIdx = 1;
            }
            else
            {
                newChannelIdx = 0;
            }
            
            // This is simply the index of the current channel, 0 or 1.
            int oldChannelIdx = _musicChannelPlaying==0 ? 0:1;

            // Asking for the clip that is already playing does nothing and returns its channel, so
            // the music does not restart.
            if (_musicAudioSource[oldChannelIdx].clip == audioClip && _musicAudioSource[oldChannelIdx].isPlaying)
            {
                return _musicAudioSource[oldChannelIdx];
            }

            // Seeking only makes sense if the idle channel still holds this clip from before. The
            // seek reads _lastMusicTime before it is overwritten below.
            bool restoreLastClip = resumeLastTime && _musicAudioSource[newChannelIdx].clip == audioClip;
            _musicAudioSource[newChannelIdx].clip = audioClip;
            _musicAudioSource[newChannelIdx].time = restoreLastClip ? _lastMusicTime : offset;
            _musicAudioSource[newChannelIdx].loop = loop;
            // The fade-in coroutine runs up to its first yield at once, so Play is called before
            // this method returns. The old channel is stopped only after its fade-out ends. A
            // negative fadeTime swaps instantly, because PlayMusic does not turn it into
            // _defaultFadeTime.
            StartCoroutine(CoFadeInMixerGroup(_musicAudioSource[newChannelIdx], fadeTime));
            StartCoroutine(CoFadeOutMixerGroup(_musicAudioSource[oldChannelIdx], fadeTime, true));
            _musicChannelPlaying = newChannelIdx;
            // This records how far the outgoing clip got, so a later resume on that channel, such
            // as a stinger's return, can continue from there.
            _lastMusicTime       = _musicAudioSource[oldChannelIdx].time;
            // A new music request cancels any pending stinger return. PlayStinger sets its own
            // coroutine only after this call.
            StopStingerCoroutine();

            if (_traceMusic)
               HDebug.LogWithClassFuncionHeader(audioClip!=null? audioClip.name : "null"); 

            return _musicAudioSource[newChannelIdx];
        }
        public void StopMusic(float fadeTime=-1)
        {   
            // A negative fade time falls back to _defaultFadeTime.
            float fecr = fadeTime >=0 ? fadeTime : _defaultFadeTime;
            for (int i = 0; i < _musicAudioSource.Length; i++)
            {
                if (_musicAudioSource[i].isPlaying)
                    _lastMusicTime = _musicAudioSource[i].time;
                StartCoroutine(CoFadeOutMixerGroup(_musicAudioSource[i], fecr));
            }

            if (_traceMusic)
               HDebug.LogWithClassFuncionHeader(""); 
        }
        /// <summary>
        /// The channels are faded to silence but not stopped. They keep playing, and isPlaying
        /// stays true for ResumeMusic to find.
        /// </summary>
        public void PauseMusic()
        {
            for (int i = 0; i < _musicAudioSource.Length; i++)
                StartCoroutine(CoFadeOutMixerGroup(_musicAudioSource[i], _defaultFadeTime, false));
        }
        public void ResumeMusic()
        {
            // Fades in the first channel still playing, which after PauseMusic is the silenced
            // one.
            AudioSource playingChannel = System.Array.Find(_musicAudioSource, mas => mas.isPlaying);
            if (playingChannel != null)
                StartCoroutine(CoFadeInMixerGroup(playingChannel, _defaultFadeTime));
        }
        public AudioSource GetMusicPlayingAudioSource()
        {       
            // The index points at the latest target channel even when that channel has stopped.
            return _musicAudioSource[_musicChannelPlaying];
        }
        public float GetMusicCurrentTime()
        {
            AudioSource playingChannel = System.Array.Find(_musicAudioSource, mas => mas.isPlaying);

            if (playingChannel != null)
                return playingChannel.time;

            return 0;
        }
        public bool IsPlayingMusicClip(AudioClip audioClip)
        {   
            // If channel 0 is not playing, this compares against channel 1's clip whether or not
            // channel 1 is playing.
            AudioSource playingChannel = _musicAudioSource[0].isPlaying? _musicAudioSource[0] : _musicAudioSource[1];
            return audioClip == playingChannel.clip;
        }
        public bool IsPlayingMusic()
        {
            foreach(AudioSource channel in _musicAudioSource)
            {
                if(channel.isPlaying)
                    return true;
            }

            return false;
        }
        ///
        // Stinger
        ///
        public AudioSource PlayStinger(AudioClip stingerClip, float fadeTime=-1, float offset = 0, bool resumeLastTime= false)
        {   
            AudioSource playingMusicChannel = _musicAudioSource[_musicChannelPlaying];
            AudioClip   musicClipPLaying    = playingMusicChannel!=null ? playingMusicChannel.clip : null;

            if (musicClipPLaying!=null)
            {
                AudioSource stingerChannel = PlayMusic(stingerClip, fadeTime, false, offset, resumeLastTime);
                _stingerData._musicBeforeStinger = musicClipPLaying;
                _stingerData._fadeTime = fadeTime;
                _stingerData._musicBeforeStingerWasLooping = playingMusicChannel.loop;
                // Assigned after PlayMusic, because PlayMusic clears the stinger handle.
                _stingerCoroutine                          = StartCoroutine(CoRestoreMusicAfterStinger(stingerClip, offset));
                    
                return stingerChannel;
            }
            else
            {
                HDebug.LogErrorWithClassFuncionHeader("Playing stinger with no music is not supported yet!");
                return null;
            }
        }

        IEnumerator CoRestoreMusicAfterStinger(AudioClip stingerClip, float offset=0)
        {
            // WaitForSeconds uses scaled time, so a changed timeScale shifts the return. A 5 s
            // stinger started at an offset of 1 waits 4 s.
            yield return new WaitForSeconds(stingerClip.length-offset);

            OnStingerFinished();
        }
        private void OnStingerFinished()
        {
            // PlayMusic here also calls StopStingerCoroutine, which clears the handle, so
            // IsPlayingStinger turns false.
            PlayMusic(_stingerData._musicBeforeStinger, _stingerData._fadeTime, _stingerData._musicBeforeStingerWasLooping, 0, true);
        }
        public void CancelStinger()
        {
            // Returns to the earlier music at once, without waiting for the stinger to finish.
            if (IsPlayingStinger())
            {
                StopStingerCoroutine();
                OnStingerFinished();
            }
        }
        private void StopStingerCoroutine()
        {   
            if (_stingerCoroutine!=null)
            {
                StopCoroutine(_stingerCoroutine);
                _stingerCoroutine = null;
            }
        }
        public bool IsPlayingStinger()
        {
            return _stingerCoroutine!=null;
        }

        ///
        // Pitch
        ///
        public void SetGeneralPitch(float newPitch)
        { 
            // The value goes to the exposed "MasterPitch" parameter unchanged, with no dB
            // conversion.
            _masterMixerGroup.audioMixer.SetFloat("MasterPitch", newPitch);
        }

        ///
        // Coroutines 
        //////
        IEnumerator CoFadeMixerGroup(AudioMixerGroup audioMixerGroup, float targetVolume, float fadeTime)
        {
            float srcVolume;
            float timer         =0;
            string exposedVolName = audioMixerGroup.name+"Volume";
            bool  result = audioMixerGroup.audioMixer.GetFloat(exposedVolName, out srcVolume);
            if (!result)
            {
                HDebug.LogError("Error setting volume on exposed param " + exposedVolName);
            }
            srcVolume           =DBToLinear(srcVolume);
            
             yield return new WaitUntil(() => 
            {
                // Unscaled time keeps fades running while the game is paused. The cap means a long
                // frame advances the fade by at most 33 ms: a 0.5 s stall moves a 1 s fade only
                // 3.3%.
                float deltaTime = Mathf.Min(Time.unscaledDeltaTime, 0.033f); // For low frameratess such a breakpoints
                timer=Mathf.Min(timer+deltaTime, fadeTime);
                float currentVolume   =Mathf.Lerp(srcVolume, targetVolume, timer/fadeTime);
                float currentVolumeDB = LinearToDB(currentVolume);
                audioMixerGroup.audioMixer.SetFloat(exposedVolName, currentVolumeDB);
                return timer>=fadeTime;
            });

            // Writes the exact target at the end, so float steps leave no remainder.
            audioMixerGroup.audioMixer.SetFloat(exposedVolName, LinearToDB(targetVolume));
        }

        /// <summary>
        /// Starts the source if needed and fades its channel group to full. Any fade still running
        /// on that channel is stopped first, so two fades never fight over one parameter.
        /// </summary>
        IEnumerator CoFadeInMixerGroup(AudioSource audioSourceToPlay, float fadeTime)
        {
            AudioMixerGroup musicMixerGroup = audioSourceToPlay.outputAudioMixerGroup;
            // Init gave channel i the group _musicsMixerGroup[i], so this index is the channel
            // index into fadeCoroutines.
            int             audioSourceIdx  = System.Array.IndexOf(_musicsMixerGroup, musicMixerGroup);

            if (fadeCoroutines[audioSourceIdx] != null)
            {  
                StopCoroutine(fadeCoroutines[audioSourceIdx]);
            }

            if (!audioSourceToPlay.isPlaying)
                audioSourceToPlay.Play();

            fadeCoroutines[audioSourceIdx] = StartCoroutine(CoFadeMixerGroup(musicMixerGroup, 1 , fadeTime));
            yield return fadeCoroutines[audioSourceIdx];
        }

        /// <summary>
        /// Fades the channel group to silence after stopping any fade still running on it. Stopping
        /// the source afterwards is optional: PauseMusic skips it so playback can resume.
        /// </summary>
        IEnumerator CoFadeOutMixerGroup(AudioSource audioSourceToStop, float fadeTime, bool stopAfterFade = true)
        {
            AudioMixerGroup musicMixerGroup = audioSourceToStop.outputAudioMixerGroup;
            int             audioSourceIdx  = System.Array.IndexOf(_musicsMixerGroup, musicMixerGroup);

            if (fadeCoroutines[audioSourceIdx] != null)
            {  
                StopCoroutine(fadeCoroutines[audioSourceIdx]);
            }

            fadeCoroutines[audioSourceIdx] = StartCoroutine(CoFadeMixerGroup(musicMixerGroup, 0, fadeTime));
            yield return fadeCoroutines[audioSourceIdx];


            if (stopAfterFade)
            {
                audioSourceToStop.Stop();
            }
        }

        /// <summary>
        /// Advances the queued sfx fades in unscaled time. Each ramp is linear from 1, whatever the
        /// volume was before. With a 2 s fade, after 0.5 s the volume is 1 - 0.25 = 0.75. When the
        /// timer reaches fadeTime, the source is stopped and its entry is removed.
        /// </summary>
        void Update()
        {
            int i = 0;
            while (i < _sfxFades.Count)
            {
                _sfxFades[i]._timer += Time.unscaledDeltaTime;
                _sfxFades[i]._audioSource.volume = 1-Mathf.Clamp01(_sfxFades[i]._timer/_sfxFades[i]._fadeTime);

                if (_sfxFades[i]._timer >= _sfxFades[i]._fadeTime)
                {
                    _sfxFades[i]._audioSource.Stop();
                    // After RemoveAt the next entry moves into slot i, so i is not advanced on
                    // this path.
                    _sfxFades.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }
}
