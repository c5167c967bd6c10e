using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class AudioTests : GameTest
{
    [Fact]
    public void MusicVolumeReachesTheMixerInDecibels()
    {
        // The mixer is made outside the scene builder so the test can read the exposed parameter
        // back after the load.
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

        // The setter is expected to write MusicVolume to the mixer in decibels.
        DryAudio.Instance.MusicVolume = 0.5f;

        mixer.GetFloat("MusicVolume", out float decibels);
        // The expected value traces the mapping: for 0.5 it is 40·log10(0.1 + 4.95) − 40 =
        // 40·log10(5.05) − 40, about −11.87 dB. The next assertion checks that the getter turns
        // this back into 0.5.
        Assert.Equal(40f * Mathf.Log10(0.1f + 0.5f * 9.9f) - 40f, decibels, 3);
        Assert.Equal(0.5f, DryAudio.Instance.MusicVolume, 3);
    }

    /// <summary>
    /// Builds a named clip and gives it a 30-second length through its private field.
    /// </summary>
    static AudioClip Clip(string name)
    {
        var clip = new AudioClip { name = name };
        Host.Set(clip, "m_Length", 30f);
        return clip;
    }

    [Fact]
    public void AChartsMusicFadesInOnItsOwnSourceAndReplayingItOnlyWarns()
    {
        Scenes.Start(Scenes.Game);
        DryChart chart = DryState.ActiveChart;
        AudioClip theme = Clip("Theme");
        chart.PlayingMusic = theme;
        chart.MusicVolume = 0.8f;

        chart.StartChart();
        // Starting the chart leaves exactly one playing entry; its source loops, outputs to the
        // music group and starts silent for the fade-in.
        AudioSource source = DryAudio.Instance.PlayingAudioList.Single().Source;
        Assert.True(source.isPlaying && source.loop);
        Assert.Same(Screens.Get<AudioMixerGroup>(DryAudio.Instance, "musicGroup"), source.outputAudioMixerGroup);
        Assert.Equal(0f, source.volume);
        // After 1.1 s of simulated time the fade has brought the volume up to the chart's 0.8.
        Host.Run(1.1f);
        Assert.Equal(0.8f, source.volume, 3);

        // Playing the clip that is already playing reuses the same source, keeps it looping near
        // its start and only logs a warning that names the clip.
        DryAudio.Instance.PlayMusic(theme, 10, 1, false);
        Assert.Same(source, DryAudio.Instance.PlayingAudioList.Single().Source);
        Assert.True(source.loop && source.time < 2f);
        Assert.Contains(Host.Log, line => line.StartsWith("Warning: Theme"));
    }

    [Fact]
    public void StopEndsTheMusicAndTheSoundsOnlyWhenAsked()
    {
        Scenes.Start(Scenes.Title);
        AudioSource sounds = DryAudio.Instance.GetComponent<AudioSource>();
        // The two music clips get separate entries, while the click plays on the component's own
        // AudioSource routed to the sfx group.
        DryAudio.Instance.PlayMusic(Clip("A"), 0, 1, true);
        AudioClip b = Clip("B");
        DryAudio.Instance.PlayMusic(b, 0, 1, true);
        DryAudio.Instance.PlaySound(Clip("Click"));
        Assert.True(sounds.isPlaying);
        Assert.Same(Screens.Get<AudioMixerGroup>(DryAudio.Instance, "sfxGroup"), sounds.outputAudioMixerGroup);

        // After the 1.1 s run, every playing music source has reached the target volume of 0.5.
        DryAudio.Instance.SetVolume(0.5f, 1f);
        Host.Run(1.1f);
        Assert.All(DryAudio.Instance.PlayingAudioList, p => Assert.Equal(0.5f, p.Source.volume, 3));

        // Stopping one clip removes only its entry and leaves A playing.
        DryAudio.Instance.Stop(b);
        Assert.Equal("A", DryAudio.Instance.PlayingAudioList.Single().Clip.name);
        // Stop(false) clears all music but spares the sound source. The list and the extra
        // AudioSource components are checked only after a frame, which lets the removal take
        // effect.
        DryAudio.Instance.Stop(false);
        Host.Frame();
        Assert.Empty(DryAudio.Instance.PlayingAudioList);
        Assert.Single(DryAudio.Instance.GetComponents<AudioSource>());
        Assert.True(sounds.isPlaying);
        // A plain Stop also stops the sound source.
        DryAudio.Instance.Stop();
        Assert.False(sounds.isPlaying);
    }
}
