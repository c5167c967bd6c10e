using System;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageCommandTests : CommandTest
{
    static Transform Layer(string name)
    {
        return Child(Find<DryImages>().transform, name);
    }

    protected static Transform Child(Transform parent, string name)
    {
        return parent.Cast<Transform>().FirstOrDefault(c => c != null && c.name == name);
    }

    [Fact]
    public void ImageOptionsShowsAnImageAndTweensItInShowsUnits()
    {
        Sprite sprite = Build.BlankSprite("Map");
        Block block = NewBlock();
        Add<ImageOptions>(block, "id", "map", "newImage", true, "image", sprite, "layer", DryImages.Layer.Layer3, "startPosition", new Vector2(0.3f, -0.2f),
            "startAlpha", 0f, "move", true, "position", new Vector2(0.3f, 0.2f), "changeAlpha", true, "alpha", 1f, "duration", 1f);
        Func<bool> ended = Run(block);
        Host.Frame();

        Transform image = Child(Layer("layer3"), "map");
        Assert.Same(sprite, image.GetComponent<Image>().sprite);
        Assert.Equal(288f, image.localPosition.x, 1);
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
        Add<ImageOptions>(block, "id", "key", "image", Build.BlankSprite("Key")).PresetOptions = ImageOptions.Preset.ShowItem;
        ImageOptions hide = Add<ImageOptions>(block, "id", "key");
        hide.PresetOptions = ImageOptions.Preset.HideItem;
        Host.Set(hide, "waitUntilFinished", false);
        Func<bool> ended = Run(block);
        Host.Run(0.65f);

        Transform image = Child(Layer("layer0"), "key");
        Assert.True(ended());
        Assert.True(image.localPosition.x < 0f);
        Host.Run(0.6f);
        Assert.Null(Child(Layer("layer0"), "key"));
    }

    [Fact]
    public void ImageOptionsInterferenceShakesWithASoundAndGoesAway()
    {
        Block block = NewBlock();
        Add<ImageOptions>(block, "type", ImageOptions.Type.Interference, "layer", DryImages.Layer.Layer0);
        Assert.True(Run(block)());
        Host.Frame();

        Assert.NotNull(Child(Layer("layer0"), "Interference"));
        Assert.True(FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);
        Host.Run(1f);
        Assert.Null(Child(Layer("layer0"), "Interference"));
    }

    [Fact]
    public void ImageOptionsBlackScreenReusesItsScreenAndDropsItAtZero()
    {
        Block block = NewBlock();
        Add<ImageOptions>(block, "type", ImageOptions.Type.BlackScreen, "layer", DryImages.Layer.Layer3, "alpha", 0.5f, "duration", 0.5f);
        Add<ImageOptions>(block, "type", ImageOptions.Type.BlackScreen, "layer", DryImages.Layer.Layer3, "alpha", 1f, "duration", 0.5f);
        Func<bool> ended = Run(block);
        Host.Run(0.55f);
        Transform black = Child(Layer("layer3"), "Black Screen");
        Host.Run(0.55f);

        Assert.True(ended());
        Assert.Same(black, Child(Layer("layer3"), "Black Screen"));
        Assert.Equal(1f, black.GetComponent<CanvasGroup>().alpha);
        Block clear = NewBlock("Clear");
        Add<ImageOptions>(clear, "type", ImageOptions.Type.BlackScreen, "layer", DryImages.Layer.Layer3, "alpha", 0f, "duration", 0.5f);
        Run(clear);
        Host.Run(0.6f);
        Assert.Null(Child(Layer("layer3"), "Black Screen"));
    }

    [Fact]
    public void TextOptionsTypesATextThenMovesFadesAndRemovesIt()
    {
        Block block = NewBlock();
        Add<TextOptions>(block, "id", "t", "newText", true, "type", DryText.Type.Caption, "mode", DryText.Mode.Typed, "text", "Night falls", "fontSize", 30, "startPosition", new Vector2(0f, 0.5f));
        Add<TextOptions>(block, "id", "t", "move", true, "position", new Vector2(0.5f, 0.5f), "changeAlpha", true, "alpha", 0.2f, "duration", 0.5f);
        Func<bool> ended = Run(block);
        Host.Run(0.05f);
        Text text = Child(Find<DryText>().transform, "t").GetComponent<Text>();
        Assert.StartsWith("N", text.text);
        Assert.NotEqual("Night falls", text.text);
        Assert.Equal(270f, text.transform.localPosition.y);

        Host.Run(0.5f);
        Assert.Equal("Night falls", text.text);
        Host.Run(0.6f);
        Assert.True(ended());
        Assert.Equal(new Vector3(480f, 270f, 0f), text.transform.localPosition);
        Assert.Equal(0.2f, text.GetComponent<CanvasGroup>().alpha, 3);
    }

    [Fact]
    public void TextOptionsShowsTheTranslationKeyedByChartAndItemId()
    {
        Block block = NewBlock();
        Add<TextOptions>(block, "itemId", 7, "id", "t", "newText", true, "text", "Draft");
        Host.Set(Find<Localization>(), "localizationFile", new TextAsset("Key,Description,Standard,it,en\nTEXT.Chart.7,,Night falls,Scende la notte,Night falls\n"));
        Find<DryLocalization>().ActiveLanguage = DryLocalization.Language.Italian;

        Assert.True(Run(block)());
        Assert.Equal("Scende la notte", Child(DryText.Instance.transform, "t").GetComponent<Text>().text);
    }
}
