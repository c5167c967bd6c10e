// Stand-in for UnityEngine's audio types (AudioClip, AudioSource) and UnityEngine.Audio (AudioMixer,
// AudioMixerGroup): no sound is made, but a source "plays" for its clip's length in simulated time and a
// mixer keeps the float parameters set on it.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; the host sets it with Host.Set(clip, "m_Length", seconds).
        [SerializeField] private float m_Length = 1f;

        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;

        [NonSerialized] private bool playing;
        [NonSerialized] private double position;
        // Seconds left for each one-shot still sounding.
        [NonSerialized] private readonly List<double> oneShots = new List<double>();

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return m_OutputAudioMixerGroup; }
            set { m_OutputAudioMixerGroup = value; }
        }

        // The playback position in seconds, within the clip.
        public float time
        {
            get { return (float)position; }
            set { position = m_Clip == null ? 0 : Math.Max(0, Math.Min(value, m_Clip.length)); }
        }

        public bool isPlaying { get { return playing || oneShots.Count > 0; } }

        // Starts the clip: from the set time when stopped, from the beginning when already playing.
        public void Play()
        {
            if (m_Clip == null) return;
            if (playing) position = 0;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            position = 0;
            oneShots.Clear();
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            oneShots.Add(clip.length);
        }

        void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void Update()
        {
            double step = Time.deltaTime;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= step;
                if (oneShots[i] <= 1e-6) oneShots.RemoveAt(i);
            }
            if (!playing) return;
            float length = m_Clip != null ? m_Clip.length : 0f;
            position += step;
            if (position < length - 1e-6) return;
            if (m_Loop && length > 0)
            {
                position %= length;
            }
            else
            {
                playing = false;
                position = 0;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        // A name never set gives 0 and false.
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        // The host sets it with Host.Set(group, "m_AudioMixer", mixer).
        [SerializeField] private AudioMixer m_AudioMixer;

        public AudioMixer audioMixer { get { return m_AudioMixer; } }
    }
}
