/*
 * Checks the title's settings screen: audio sliders, brightness, resolution and window mode,
 * quality, autosave, language and the option highlight. OpenSettings opens it from a fresh title.
 * Restart resets the Host and reopens it, so a value seen after Restart must have come back from
 * PlayerPrefs. Named finds the single component of a type with a given name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class SettingsTests : GameTest
{
    static void OpenSettings()
    {
        Scenes.Start(Scenes.Title);
        Click("Options");
        Host.Run(1f);
    }

    static void Restart()
    {
        Host.Reset();
        OpenSettings();
    }

    static T Named<T>(string name) where T : Component
    {
        // Single throws when no component, or more than one, has the name.
        return Object.FindObjectsOfType<T>().Single(c => c.name == name);
    }

    static float Decibels(string parameter)
    {
        // Both MusicVolume and SFXVolume are read from the mixer behind the music group.
        Screens.Get<AudioMixerGroup>(DryAudio.Instance, "musicGroup").audioMixer.GetFloat(parameter, out float value);
        return value;
    }

    [Fact]
    public void VolumeSlidersSetTheMixerThePrefsAndThePercentage()
    {
        OpenSettings();
        Assert.Equal("100%", Named<Text>("Music Volume Value").text);

        Named<Slider>("Music Volume Slider").value = 0.25f;
        Named<Slider>("SFX Volume Slider").value = 0f;

        // The slider maps to 40·log10(0.1 + v·9.9) − 40 decibels: 1 gives log10(10) = 1 and 0 dB,
        // 0.25 gives log10(2.575) ≈ 0.411 and about −23.6 dB, and 0 gives log10(0.1) = −1 and −80
        // dB.
        Assert.Equal(40f * Mathf.Log10(0.1f + 0.25f * 9.9f) - 40f, Decibels("MusicVolume"), 3);
        Assert.Equal(-80f, Decibels("SFXVolume"), 3);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("musicVolume"), 3);
        // The default of 1 makes this check fail unless the key was written as 0.
        Assert.Equal(0f, PlayerPrefs.GetFloat("sfxVolume", 1f));
        // The label is the slider value as a whole percent.
        Assert.Equal("25%", Named<Text>("Music Volume Value").text);
        Assert.Equal("0%", Named<Text>("SFX Volume Value").text);

        Restart();
        Assert.Equal(0.25f, Named<Slider>("Music Volume Slider").value, 3);
        Assert.Equal("25%", Named<Text>("Music Volume Value").text);
    }

    [Fact]
    public void BrightnessDrivesTheOverlayAndIsRestoredAtStart()
    {
        OpenSettings();
        ScreenOverlay overlay = Find<ScreenOverlay>();
        Assert.Equal(1f, overlay.intensity);
        Assert.Equal("100%", Named<Text>("Brightness Value").text);

        Named<Slider>("Brightness Slider").value = 1.2f;
        // The overlay intensity takes the slider value directly, and 1.2 shows as 120%.
        Assert.Equal(1.2f, overlay.intensity);
        Assert.Equal(1.2f, PlayerPrefs.GetFloat("brightness"));
        Assert.Equal("120%", Named<Text>("Brightness Value").text);

        Restart();
        Assert.Equal(1.2f, Find<ScreenOverlay>().intensity);
        Assert.Equal("120%", Named<Text>("Brightness Value").text);
    }

    [Fact]
    public void AChangedSizeOrModeEnablesApplyWhichSetsTheScreen()
    {
        OpenSettings();
        CanvasGroup apply = Named<CanvasGroup>("Apply");
        Text size = Named<Text>("Resolution Value");
        Assert.Equal("1920x1080", size.text);
        Assert.False(apply.interactable);

        // Sizes wrap around: three Next presses from 1920x1080 come back to it, and Previous from
        // it lands on 1600x900.
        Click("Next Resolution");
        Assert.Equal("1280x720", size.text);
        Assert.True(apply.interactable);
        Click("Next Resolution");
        Click("Next Resolution");
        Assert.Equal("1920x1080", size.text);
        // Back on the current size with the mode unchanged, Apply is disabled again.
        Assert.False(apply.interactable);

        Click("Previous Resolution");
        Click("Windowed");
        Click("Apply");
        Assert.Equal(1600, Screen.width);
        Assert.Equal(900, Screen.height);
        Assert.False(Screen.fullScreen);
        // Apply sets the screen to the pending size and mode, then disables itself again.
        Assert.False(apply.interactable);

        Click("High");
        // High is stored as quality 2 and comes back in DryData after a restart.
        Assert.Equal(2, PlayerPrefs.GetInt("graphicsQuality"));
        Restart();
        Assert.Equal(2, DryData.Instance.GraphicsQuality);
    }

    [Fact]
    public void TheAutosaveSwitchIsKeptAndGatesTheHubsSave()
    {
        OpenSettings();
        Assert.True(DryData.Instance.Autosave);

        Click("Autosave Off");
        Assert.Equal(0, PlayerPrefs.GetInt("autosave", 1));

        Restart();
        Assert.False(DryData.Instance.Autosave);
        // After the restart the switch's BooleanSetter shows its Right side, matching autosave
        // off.
        Assert.Equal(BooleanSetter.Side.Right, Screens.Get<BooleanSetter.Side>(Find<AutoSaveSwitch>().GetComponent<BooleanSetter>(), "selected"));
        Click("New Game");
        RunUntil(() => DryState.IsAvailable);
        Host.Run(3f);
        // With autosave off, starting a new game leaves no .dd file after three seconds.
        Assert.Empty(Directory.GetFiles(DataPath, "*.dd"));
    }

    [Fact]
    public void APickedLanguageIsAskedForThenSavedAndTheTextsFollow()
    {
        OpenSettings();
        Assert.Equal(1, PlayerPrefs.GetInt("language"));
        Assert.Equal("Music volume", Named<Text>("Music Volume Label").text);

        Click("Italian");
        Host.Run(1.5f);
        // Picking a language only asks; the preference stays 1 until the answer.
        Assert.Equal(1, PlayerPrefs.GetInt("language"));
        Click("yesButton");
        Host.Run(2f);
        // Yes stores 0 for Italian and relabels the open screen.
        Assert.Equal(0, PlayerPrefs.GetInt("language"));
        Assert.Equal("Volume musica", Named<Text>("Music Volume Label").text);

        Host.Reset();
        Scenes.Start(Scenes.Title);
        // After a reset the title already shows its texts in Italian.
        Assert.Equal("Nuova partita", Named<Text>("New Game").text);
    }

    [Fact]
    public void DecliningKeepsTheLanguageWithoutAskingAgain()
    {
        OpenSettings();
        CanvasGroup prompt = Screens.Get<CanvasGroup>(DryPrompt.Instance, "container");

        Click("Italian");
        Host.Run(1.5f);
        Click("noButton");
        Host.Run(3f);
        Assert.Equal(0f, prompt.alpha);
        Assert.Equal(1, PlayerPrefs.GetInt("language"));
        Assert.Equal("Music volume", Named<Text>("Music Volume Label").text);
        // No keeps the setter on option 1 as well as the preference.
        Assert.Equal(1, Screens.Get<int>(Find<OptionSetter>(), "selected"));
    }

    [Fact]
    public void TheHighlightMovesOntoThePickedOptionsLabel()
    {
        OpenSettings();
        GameObject chooser = new GameObject("Chooser");
        // The chooser starts inactive, so its fields are set before the OptionSetter's Awake and
        // OnEnable run on activation.
        chooser.SetActive(false);
        OptionSetter setter = chooser.AddComponent<OptionSetter>();
        var options = new List<SettableOption>();
        for (int i = 0; i < 2; i++)
        {
            SettableOption option = Build.Child("Option " + i, chooser.transform).AddComponent<SettableOption>();
            Text label = Build.Child("Label", option.transform).AddComponent<Text>();
            label.transform.localPosition = new Vector3(100 * i, 40, 0);
            Host.Set(option, "optionName", label);
            options.Add(option);
        }
        RectTransform highlight = (RectTransform)Build.Child("Highlight", chooser.transform).transform;
        Host.Set(setter, "settableOptions", options);
        Host.Set(setter, "highlightImage", highlight);
        chooser.SetActive(true);
        Host.Frame();
        // Once shown, the highlight sits on the first option's label at (0, 40, 0).
        Assert.Equal(new Vector3(0, 40, 0), highlight.localPosition);

        setter.OnOptionSelected(options[1]);
        Host.Run(1f);
        // Selecting the second option moves the highlight to its label at (100, 40, 0) within a
        // second.
        Assert.Equal(new Vector3(100, 40, 0), highlight.localPosition);
    }

    [Fact]
    public void ATextWithNoStringForItsIdKeepsItsText()
    {
        OpenSettings();
        // The caption is tied to an id with no string, so the text set below must survive the next
        // frame unchanged.
        Text text = Screens.Caption(Build.Child("Caption", null).transform, "OPTIONS.NO.SUCH.STRING");
        text.text = "Original";
        Host.Frame();
        Assert.Equal("Original", text.text);
    }
}
