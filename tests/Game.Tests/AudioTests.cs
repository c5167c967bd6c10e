using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class AudioTests : GameTest
{
    [Fact]
    public void MusicVolumeReachesTheMixerInDecibels()
    {
        var mixer = new AudioMixer();
        Host.RegisterScene(0, () =>
        {
            var music = new AudioMixerGroup();
            Host.Set(music, "m_AudioMixer", mixer);
            var audio = new GameObject("Audio").AddComponent<DryAudio>();
            Host.Set(audio, "musicGroup", music);
            Host.Set(audio, "sfxGroup", new AudioMixerGroup());
        });
        Host.LoadScene(0);

        DryAudio.Instance.MusicVolume = 0.5f;

        mixer.GetFloat("MusicVolume", out float decibels);
        Assert.Equal(40f * Mathf.Log10(0.1f + 0.5f * 9.9f) - 40f, decibels, 3);
        Assert.Equal(0.5f, DryAudio.Instance.MusicVolume, 3);
    }
}
