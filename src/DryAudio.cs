/*
 * Plays music and sound effects through one shared instance. Each music clip gets its own
 * AudioSource, routed to the music mixer group and tracked by clip, so looping, fading and
 * stopping look it up by clip and a clip plays only once at a time. One-shot effects share the
 * required AudioSource on the effects group. The volume properties convert a 0–1 value to and from
 * decibels on exposed mixer parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;


[RequireComponent(typeof(AudioSource))]
public class DryAudio : MonoBehaviour {

    #region Attributes

    /// <summary>
    /// Created in Awake and holds one entry per clip from PlayMusic until Stop removes it.
    /// </summary>
    [SerializeField, HideInInspector]
    Dictionary<AudioClip, PlayingAudio> playing;

    [SerializeField]
    AudioMixerGroup musicGroup;
    [SerializeField]
    AudioMixerGroup sfxGroup;
    AudioSource soundsSource;

    public List<PlayingAudio> PlayingAudioList {
        // Returns a copy, so changing this list leaves the tracked clips unchanged.
        get { return new List<PlayingAudio>(playing.Values); }
    }
    public float MusicVolume {
        get {
            float retval;
            musicGroup.audioMixer.GetFloat("MusicVolume",out retval);
            // This reverses the setter: -80 dB gives -1, then (10^0 - 1)/99 = 0, and 0 dB gives 1,
            // then (100 - 1)/99 = 1.
            retval = (retval + 40f) / 40f;
            retval = (Mathf.Pow(10, retval + 1) - 1) / 99f;
            return retval;
        }
        set
        {
            // An input of 0 gives log10(0.1) = -1, so -80 dB, and 1 gives 0 dB. An input of 0.5
            // gives log10(5.05) ≈ 0.70, so about -11.9 dB.
            float newValue = Mathf.Log10((0.1f) + (value * 9.9f));
            musicGroup.audioMixer.SetFloat("MusicVolume", (newValue) * 40f - 40f);
        }
    }
    public float SFXVolume {
        get {
            float retval;
            // This uses the same conversion as MusicVolume, but on the effects mixer's "SFXVolume"
            // parameter.
            sfxGroup.audioMixer.GetFloat("SFXVolume",out retval);
            retval = (retval + 40f) / 40f;
            retval = (Mathf.Pow(10, retval + 1) - 1) / 99f;
            return retval;
        }
        set
        {
            float newValue = Mathf.Log10((0.1f) + (value*9.9f));
            sfxGroup.audioMixer.SetFloat("SFXVolume", (newValue) * 40f - 40f);
        }
    }

    static DryAudio instance;
    public static DryAudio Instance {
        get { return instance; }
    }

    #endregion

    #region Class Definition

    public class PlayingAudio {
        AudioClip clip;
        AudioSource source;
        
        public PlayingAudio(AudioClip clip, AudioSource source) {
            this.clip = clip;
            this.source = source;
        }

        public AudioClip Clip {
            get { return clip; }
        }

        public AudioSource Source {
            get { return source; }
        }

        
    }

    #endregion

    #region Constructor Methods

    void Awake() {
        if (instance == null) {
            instance = this;
        } else
            Destroy(this.gameObject);

        playing = new Dictionary<AudioClip, PlayingAudio>();
        soundsSource = GetComponent<AudioSource>();
        soundsSource.outputAudioMixerGroup = sfxGroup;

    }

    #endregion

    #region Media Control Methods

    public void PlayMusic(AudioClip clip, float startAt, float startVolume, bool loop) {
        PlayingAudio current;
        playing.TryGetValue(clip, out current);
        // A clip that is already tracked only logs a warning, so it is neither restarted nor
        // reconfigured.
        if (current == null) {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = musicGroup;
            source.clip = clip;
            source.volume = startVolume;
            source.loop = loop;
            source.time = startAt;
            source.playOnAwake = false;
            PlayingAudio newPlaying = new PlayingAudio(clip, source);
            playing.Add(clip, newPlaying);
            source.Play();
        } else {
            Debug.LogWarning(clip.ToString() + " is already playing");
        }
    }

    public void SetLooping(AudioClip clip, bool loop) {
        PlayingAudio current;
        playing.TryGetValue(clip, out current);
        if (current != null) {
            current.Source.loop = loop;
        } else {
            Debug.LogWarning(clip.ToString() + " not currently playing");
        }
    }

    public void SetLooping(bool loop) {
        foreach (var playingaudio in playing.Values) {
            playingaudio.Source.loop = loop;
        }
    }

    public Sequence SetVolume(AudioClip clip, float volume, float duration) {
        PlayingAudio current;
        playing.TryGetValue(clip, out current);
        Sequence seq = null;
        // When the clip is not tracked the method returns null, so callers must check before using
        // the sequence.
        if (current != null) {
            seq = DOTween.Sequence();
            seq.SetAutoKill();
            seq.Append(current.Source.DOFade(volume, duration));
            seq.Play();
            
        } else {
            Debug.LogWarning(clip.ToString() + " not currently playing");
        }
        return seq;
    }

    public Sequence SetVolume(float volume, float duration) {
        
        Sequence seq = DOTween.Sequence();
        seq.SetAutoKill();
        foreach (var playingaudio in playing.Values) {
            // Inserting every fade at time 0 runs them together, and with no music playing the
            // sequence is empty.
            seq.Insert(0,playingaudio.Source.DOFade(volume, duration));
        }
        seq.Play();
        
        return seq;
    }

    public void Stop(AudioClip clip) {
        PlayingAudio current;
        playing.TryGetValue(clip, out current);
        if (current != null) {
            // Removing the entry lets PlayMusic start this clip again; only the AudioSource
            // component is destroyed.
            playing.Remove(clip);
            Destroy(current.Source);
        } else {
            Debug.LogWarning(clip.ToString() + " not currently playing");
        }
    }

    public void Stop(bool sounds = true) {
        foreach (var playingaudio in playing.Values) {

            Destroy(playingaudio.Source);

        }
        // The dictionary is cleared after the loop because it cannot be changed while it is being
        // enumerated.
        playing.Clear();
        if (sounds) {
            soundsSource.Stop();
        }
    }

    

    public void PlaySound(AudioClip clip, float volume = 1f) {
        // One-shots overlap on the shared source and are not tracked, so only Stop(true) cuts them
        // off.
        soundsSource.PlayOneShot(clip, volume );
    }

    #endregion

}
