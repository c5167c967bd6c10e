/*
 * Stage-related Fungus commands are checked by building them into a block, running it under the
 * simulated host clock, and reading back the scene objects they produce. ImageOptions and
 * TextOptions put named children under the DryImages layers and the DryText root. StageOptions
 * changes the chart's location, reactions, dialog options, background and background glitch.
 * StateOptions switches charts or scenes. Each test builds its block, starts it with Run, and
 * advances time with Host.Frame or Host.Run before asserting. Commands whose fields are not all
 * set show which defaults the command falls back to.
 */
using System;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageCommandTests : StartedCommandTest
{
    /// <summary>
    /// Returns the layer transform with this name under the scene's DryImages object, such as
    /// "layer0" or "layer3".
    /// </summary>
    static Transform Layer(string name)
    {
        return Child(Find<DryImages>().transform, name);
    }

    /// <summary>
    /// Looks only at direct children and returns null when none has the name, so tests can assert
    /// that an image was removed.
    /// </summary>
    static Transform Child(Transform parent, string name)
    {
        return parent.Cast<Transform>().FirstOrDefault(c => c != null && c.name == name);
    }

    [Fact]
    public void ImageOptionsShowsAnImageAndTweensItInShowsUnits()
    {
        // Command positions are fractions of the stage, and the expected numbers show the scale: x
        // 0.3 gives 288 (0.3 × 960) and y 0.2 gives 108 (0.2 × 540).
        Sprite sprite = Build.BlankSprite("Map");
        Block block = NewBlock();
        Command<ImageOptions>(block, ("id", "map"), ("newImage", true), ("image", sprite), ("layer", DryImages.Layer.Layer3),
            ("startPosition", new Vector2(0.3f, -0.2f)), ("startAlpha", 0f), ("move", true), ("position", new Vector2(0.3f, 0.2f)),
            ("changeAlpha", true), ("alpha", 1f), ("duration", 1f));
        Func<bool> ended = Run(block);
        // One frame lets the command create the image before it is looked up.
        Host.Frame();

        Transform image = Child(Layer("layer3"), "map");
        Assert.Same(sprite, image.GetComponent<Image>().sprite);
        Assert.Equal(288f, image.localPosition.x, 1);
        // With a duration of 1, the tween is still running at 0.5 seconds and has ended by 1.1
        // seconds, so the block finishes only with it.
        Host.Run(0.5f);
        Assert.False(ended());
        Host.Run(0.6f);
        Assert.True(ended());
        Assert.Equal(new Vector3(288f, 108f, 0f), image.localPosition);
        Assert.Equal(1f, image.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ImageOptionsPresetsShowAnItemAndHideItWithoutWaitingWhenAsked()
    {
        Block block = NewBlock();
        // Only id and image are given, so the ShowItem preset must supply the layer, the position
        // and the tween; the image is later expected on layer0.
        Command<ImageOptions>(block, ("id", "key"), ("image", Build.BlankSprite("Key"))).PresetOptions = ImageOptions.Preset.ShowItem;
        ImageOptions hide = Command<ImageOptions>(block, ("id", "key"));
        hide.PresetOptions = ImageOptions.Preset.HideItem;
        // The hide command is set not to wait, so the block can end while the hide tween is still
        // moving the item out.
        Host.Set(hide, "waitUntilFinished", false);
        Func<bool> ended = Run(block);
        Host.Run(0.65f);

        Transform image = Child(Layer("layer0"), "key");
        Assert.True(ended());
        // After 0.65 seconds the block has ended but the item is still present at a negative x,
        // which means it is still on its way out.
        Assert.True(image.localPosition.x < 0f);
        Host.Run(0.6f);
        // About 1.25 seconds in all is enough for the hide to finish and the item to be destroyed.
        Assert.Null(Child(Layer("layer0"), "key"));
    }

    [Fact]
    public void ImageOptionsInterferenceShakesWithASoundAndGoesAway()
    {
        Block block = NewBlock();
        Command<ImageOptions>(block, ("type", ImageOptions.Type.Interference), ("layer", DryImages.Layer.Layer0));
        // An Interference command with no duration ends the block as soon as it runs, while its
        // object stays up for a short time.
        Assert.True(Run(block)());
        Host.Frame();

        Assert.NotNull(Child(Layer("layer0"), "Interference"));
        // The interference sound is checked on the AudioSource attached to Fungus's MusicManager.
        Assert.True(FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);
        Host.Run(1f);
        Assert.Null(Child(Layer("layer0"), "Interference"));
    }

    [Fact]
    public void ImageOptionsBlackScreenReusesItsScreenAndDropsItAtZero()
    {
        // Both fades use a duration of 0.5, so two fades in a row take a little over one second.
        Func<Block, float, ImageOptions> fade = (block, alpha) => Command<ImageOptions>(block, ("type", ImageOptions.Type.BlackScreen),
            ("layer", DryImages.Layer.Layer3), ("alpha", alpha), ("duration", 0.5f));
        Block block = NewBlock();
        fade(block, 0.5f);
        fade(block, 1f);
        Func<bool> ended = Run(block);
        Host.Run(0.55f);
        // The screen is captured between the two fades, so the Same assertion can show that the
        // second fade reused this object and did not create a new one.
        Transform black = Child(Layer("layer3"), "Black Screen");
        Host.Run(0.55f);

        Assert.True(ended());
        Assert.Same(black, Child(Layer("layer3"), "Black Screen"));
        Assert.Equal(1f, black.GetComponent<CanvasGroup>().alpha);
        Block clear = NewBlock("Clear");
        // Fading to alpha 0 in a separate block is expected to destroy the black screen, not leave
        // it transparent.
        fade(clear, 0f);
        Run(clear);
        Host.Run(0.6f);
        Assert.Null(Child(Layer("layer3"), "Black Screen"));
    }

    [Fact]
    public void TextOptionsTypesATextThenMovesFadesAndRemovesIt()
    {
        Block block = NewBlock();
        // Typed mode reveals the caption gradually, and startPosition y 0.5 puts it at 270 (0.5 ×
        // 540).
        Command<TextOptions>(block, ("id", "t"), ("newText", true), ("type", DryText.Type.Caption), ("mode", DryText.Mode.Typed),
            ("text", "Night falls"), ("fontSize", 30), ("startPosition", new Vector2(0f, 0.5f)));
        // The second command targets the same id, so it moves and fades the existing text instead
        // of creating a new one.
        Command<TextOptions>(block, ("id", "t"), ("move", true), ("position", new Vector2(0.5f, 0.5f)), ("changeAlpha", true),
            ("alpha", 0.2f), ("duration", 0.5f));
        Func<bool> ended = Run(block);
        // After 0.05 seconds only part of the text is revealed, and it starts with the first
        // letter.
        Host.Run(0.05f);
        Text text = Child(Find<DryText>().transform, "t").GetComponent<Text>();
        Assert.StartsWith("N", text.text);
        Assert.NotEqual("Night falls", text.text);
        Assert.Equal(270f, text.transform.localPosition.y);

        Host.Run(0.5f);
        Assert.Equal("Night falls", text.text);
        Host.Run(0.6f);
        Assert.True(ended());
        // After typing, the move tween ends at x 0.5 → 480 and keeps y at 270, with alpha 0.2.
        Assert.Equal(new Vector3(480f, 270f, 0f), text.transform.localPosition);
        Assert.Equal(0.2f, text.GetComponent<CanvasGroup>().alpha, 3);
    }

    [Fact]
    public void TextOptionsShowsTheTranslationKeyedByChartAndItemId()
    {
        Block block = NewBlock();
        // The command text "Draft" should be replaced by the localized row whose key contains the
        // chart name and itemId 7.
        Command<TextOptions>(block, ("itemId", 7), ("id", "t"), ("newText", true), ("text", "Draft"));
        // The CSV columns are Key, Description, Standard, then one per language, and Italian reads
        // the "it" column.
        Host.Set(Find<Localization>(), "localizationFile",
            new TextAsset("Key,Description,Standard,it,en\nTEXT.Chart.7,,Night falls,Scende la notte,Night falls\n"));
        Find<DryLocalization>().ActiveLanguage = DryLocalization.Language.Italian;

        Assert.True(Run(block)());
        Assert.Equal("Scende la notte", Child(DryText.Instance.transform, "t").GetComponent<Text>().text);
    }

    [Fact]
    public void StageOptionsSetsLocationReactionsAndDialogOptionsAndWithoutAChartJustGoesOn()
    {
        Location port = GameScene.Place("Port", "Port");
        var reactions = Chart.gameObject.AddComponent<ItemReactions>();
        var options = Chart.gameObject.AddComponent<DialogOptions>();
        Block block = NewBlock();
        Command<StageOptions>(block, ("type", StageOptions.Type.Location), ("location", port));
        Command<StageOptions>(block, ("type", StageOptions.Type.ItemReactions), ("itemReactions", reactions));
        Command<StageOptions>(block, ("type", StageOptions.Type.DialogOptions), ("dialogOptions", options));

        Assert.True(Run(block)());
        Assert.Same(port, Chart.Location);
        Assert.Same(reactions, Chart.ItemReactions);
        Assert.Same(options, Chart.DialogOptions);

        // With no active chart, the same block still completes and leaves Location unset, so the
        // commands skip their work instead of failing.
        Chart.Location = null;
        DryState.ActiveChart = null;
        Assert.True(Run(block)());
        Assert.Null(Chart.Location);
    }

    [Fact]
    public void StageOptionsChangesTheBackgroundThenItsVersion()
    {
        Background night = GameScene.Background("Night", "Square");
        Host.Set(night, "version", "night");
        Block block = NewBlock();
        // The first command waits for its one-second transition, but the second does not wait, so
        // the block ends once the first transition is over.
        Command<StageOptions>(block, ("type", StageOptions.Type.Background), ("background", night), ("duration", 1f), ("waitUntilFinished", true));
        Command<StageOptions>(block, ("type", StageOptions.Type.Background), ("backgroundType", StageOptions.BackgroundType.Image),
            ("background", night), ("version", "rain"), ("duration", 1f));
        Func<bool> ended = Run(block);
        Host.Run(0.4f);
        // At 0.4 seconds the chart still shows the old background, because the switch happens at
        // the end of the transition.
        Assert.NotSame(night, Chart.Background);
        Host.Run(0.5f);
        Assert.False(ended());

        // By 1.1 seconds the night background is set with its stored version, and the block has
        // ended because the second command did not wait.
        Host.Run(0.2f);
        Assert.Same(night, Chart.Background);
        Assert.Equal("night", Chart.BackgroundObject.AnimationName);
        Assert.True(ended());
        // The second command's "rain" version is applied one second later, and it is written back
        // onto the Background asset as well.
        Host.Run(1f);
        Assert.Equal("rain", Chart.BackgroundObject.AnimationName);
        Assert.Equal("rain", night.Version);

        Block none = NewBlock();
        // A Background command with no background still waits out its duration and then clears
        // both the background and its object.
        Command<StageOptions>(none, ("type", StageOptions.Type.Background), ("duration", 1f), ("waitUntilFinished", true));
        ended = Run(none);
        Host.Run(1.1f);
        Assert.True(ended());
        Assert.True(Chart.Background == null && Chart.BackgroundObject == null);
    }

    [Fact]
    public void StageOptionsDistortionStartsAndStopsTheBackgroundGlitch()
    {
        GlitchImage glitch = DryCamera.Instance.BackgroundGlitch;
        Func<Block, StageOptions> effect = block => Command<StageOptions>(block, ("type", StageOptions.Type.Background),
            ("backgroundType", StageOptions.BackgroundType.Effect), ("duration", 0.5f));
        Block block = NewBlock();
        // The effect command waits for its 0.5-second duration, and the glitch is enabled from the
        // first frame.
        Host.Set(effect(block), "waitUntilFinished", true);
        Func<bool> ended = Run(block);
        Host.Frame();
        Assert.True(glitch.enabled);
        Assert.False(ended());
        Host.Run(0.6f);
        Assert.True(ended());

        Block stop = NewBlock("Stop");
        // Stop mode does not wait, so the block ends at once, and the glitch is disabled within
        // the following 0.6 seconds.
        Host.Set(effect(stop), "effectMode", StageOptions.EffectMode.Stop);
        Assert.True(Run(stop)());
        Host.Run(0.6f);
        Assert.False(glitch.enabled);
    }

    [Fact]
    public void StateOptionsChangeChartStartsTheOtherChartAtItsCheckpoint()
    {
        Location port = GameScene.Place("Port", "Port");
        // The office chart's checkpoint block sets its location to Desk, so a Desk location proves
        // that the checkpoint ran after the switch.
        DryChart office = GameScene.Chart("Office", Find<DryImages>().transform.parent, port);
        office.Checkpoint = GameScene.Block(office, "Start");
        Command<StageOptions>(office.Checkpoint, ("type", StageOptions.Type.Location), ("location", GameScene.Place("Desk", "Desk")));
        Block block = NewBlock();
        Command<StateOptions>(block, ("chart", office));

        Assert.True(Run(block)());
        Host.Frame();
        Assert.Same(office, DryState.ActiveChart);
        // Switching charts deactivates the test's own chart as well as activating the target.
        Assert.False(Chart.Active);
        Assert.Equal("Desk", office.Location.name);
    }

    [Fact]
    public void StateOptionsChangeSceneFadesTheMusicThenStartsTheAlternative()
    {
        // The Game scene builder sets DryState's alternative block and chart, and that block moves
        // the location to Dock.
        Host.RegisterScene(Scenes.Game, () =>
        {
            GameScene.Create();
            DryChart chart = Build.Find<DryChart>();
            Block alternative = GameScene.Block(chart, "Alternative");
            Command<StageOptions>(alternative, ("type", StageOptions.Type.Location), ("location", GameScene.Place("Dock", "Dock")));
            Host.Set(Build.Find<DryState>(), "alternativeBlock", alternative);
            Host.Set(Build.Find<DryState>(), "alternativeChart", chart);
        });
        var music = new AudioClip { name = "Theme" };
        DryAudio.Instance.PlayMusic(music, 0f, 1f, true);
        AudioSource source = DryAudio.Instance.PlayingAudioList[0].Source;
        Block block = NewBlock();
        Command<StateOptions>(block, ("type", StateOptions.Type.ChangeScene), ("scene", Scenes.Game), ("alternative", true),
            ("musicFadeOut", true), ("fadeOutDuration", 1f));

        Assert.True(Run(block)());
        Host.Run(0.5f);
        // Halfway through the one-second fade-out, the volume must have started to drop but not
        // yet reached zero.
        Assert.InRange(source.volume, 0.1f, 0.9f);
        Host.Run(0.6f);
        // Once the fade ends, the music is stopped and removed from the playing list.
        Assert.Empty(DryAudio.Instance.PlayingAudioList);
        // The scene load finishes only when the alternative block has run on the new active chart.
        RunUntil(() => DryState.ActiveChart != null && DryState.ActiveChart.Location.name == "Dock");
    }

    [Fact]
    public void StateOptionsAlternativeToASceneWithoutStateOnlyLoadsIt()
    {
        Block block = NewBlock();
        Command<StateOptions>(block, ("type", StateOptions.Type.ChangeScene), ("scene", Scenes.Title), ("alternative", true));
        // Counting log lines first means only lines written after the command ran are checked.
        int logged = Host.Log.Count;
        Run(block);
        RunUntil(() => Build.Find<LoadSceneButton>() != null);
        Host.Run(2f);
        Assert.False(DryState.IsAvailable);
        // The Title scene has no DryState, so the alternative load must give up its state step
        // without DryLoading logging anything.
        Assert.DoesNotContain(Host.Log.Skip(logged), line => line.Contains("DryLoading"));
    }
}
