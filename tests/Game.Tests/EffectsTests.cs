using System.Collections.Generic;
using System.Linq;
using Fungus;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : GameTest
{
    static AnimatedCharacter Staged()
    {
        Scenes.Start(Scenes.Game);
        AnimatedCharacter julie = new GameObject("Julie").AddComponent<AnimatedCharacter>();
        GameObject portrait = Build.Prefab<StageCharacter>("Julie Portrait").gameObject;
        Build.Child("Skeleton", portrait.transform).AddComponent<SkeletonAnimation>();
        Host.Set(julie, "characterPrefab", portrait);
        Host.Set(julie, "defaultAnimation", "idle");
        DryState.ActiveChart.Stage.RunAnimatedPortraitCommand(new AnimatedPortrait.AnimatedPortraitOptions(true) { character = julie, display = DisplayType.Show }, () => { });
        return julie;
    }

    static DataBag Saved(string id)
    {
        DrySaveData save = DryData.Instance.SaveFromAppToData();
        return save.dataBags[System.Array.IndexOf(save.ids, id)];
    }

    [Fact]
    public void GlitchDialogShakesAndGlitchesThePortraitWhileTheLineIsWritten()
    {
        AnimatedCharacter julie = Staged();
        StageCharacter portrait = julie.State.character;
        DryGlitchDialog dialog = Find<DryGlitchDialog>();
        GlitchEffect glitch = DryCamera.Instance.GetComponent<GlitchEffect>();
        Transform camera = DryCamera.Instance.transform;
        dialog.SpeakingCharacter = julie;
        dialog.SetGlitchedPortraits(new List<string> { "glitch1", "glitch2" });
        bool said = false;
        dialog.StartCoroutine(dialog.DoSay(new string('a', 240), true, false, false, "TITLE.NEW.GAME", () => said = true));

        Host.Run(0.7f);
        Assert.True(glitch.enabled && camera.localPosition.x > 10);
        Assert.Equal("glitch1", portrait.AnimationName);
        Host.Run(1f);
        Assert.Equal((false, "idle"), (glitch.enabled, portrait.AnimationName));
        Host.Run(0.65f);
        Assert.Equal("glitch2", portrait.AnimationName);
        RunUntil(() => said);
        Host.Frame();
        Assert.Equal((false, "idle"), (glitch.enabled, portrait.AnimationName));
        Assert.Equal(new string('a', 240), Screens.Get<Text>(dialog, "storyText").text);

        Host.Run(1f);
        dialog.SetRestorePortrait(false);
        said = false;
        dialog.StartCoroutine(dialog.DoSay("a short line that ends after the first glitch", true, false, false, "TITLE.NEW.GAME", () => said = true));
        RunUntil(() => said);
        Host.Run(1f);
        Assert.Equal(("glitch1", 0f), (portrait.AnimationName, camera.localPosition.x));
    }

    [Fact]
    public void ScanDialogHighlightsEachSpanAndReturnsTheBlockOfTheClickedOne()
    {
        Scenes.Start(Scenes.Game);
        DryScanDialog dialog = Find<DryScanDialog>();
        var blocks = new List<DryScanDialog.SentenceBlock>();
        foreach (string id in new[] { "door", "bell" })
            blocks.Add(new DryScanDialog.SentenceBlock { id = id, block = GameScene.Block(DryState.ActiveChart, id) });
        string words = string.Concat(Enumerable.Repeat("aaaaaaa ", 9));
        Block chosen = null;
        dialog.StartCoroutine(dialog.Execute("Hi\n" + words + "{dd=door}red doors{/dd} and {dd=bell}bell{/dd}.", blocks,
            new List<Color32> { new Color32(255, 0, 0, 255) }, true, true, "SCAN", b => chosen = b));

        Transform parent = Screens.Get<GameObject>(dialog, "highlightsParent").transform;
        RunUntil(() => parent.childCount == 2);
        Assert.Equal(1, dialog.GetComponent<CanvasGroup>().alpha);
        var pieces = new List<RectTransform>();
        foreach (Image image in parent.GetComponentsInChildren<Image>())
        {
            Assert.True(new Color(1, 0, 0, 1) == image.color);
            pieces.Add(image.rectTransform);
        }
        Assert.Equal(3, pieces.Count);
        Assert.True(new Vector3(740, -34, 0) == pieces[0].localPosition && new Vector2(64, 42) == pieces[0].sizeDelta);
        Assert.True(new Vector3(25, -58, 0) == pieces[1].localPosition && new Vector2(74, 42) == pieces[1].sizeDelta);

        pieces[2].GetComponent<Button>().onClick.Invoke();
        Host.Run(0.6f);
        Assert.Same(blocks[1].block, chosen);
        Assert.Equal((0, 0f), (parent.childCount, dialog.GetComponent<CanvasGroup>().alpha));
    }

    [Fact]
    public void DamageClosesEyesRunsTheDemonBlocksSavesTheRestAndGivesTheAllClosedBlockAtZero()
    {
        Scenes.Start(Scenes.Game);
        DryDemonEyes demon = Find<DryDemonEyes>();
        Flowchart chart = demon.GetComponent<Flowchart>();
        var damage = GameScene.Add<Mark>(chart.FindBlock("Damage"));
        var toNormal = GameScene.Add<Mark>(chart.FindBlock("ToNormal"));
        Block allClosed = GameScene.Block(DryState.ActiveChart, "All Closed");
        var given = new List<Block>();
        System.Func<string> eyes = () => string.Concat(demon.Eyes.Select(e => e.Closed.activeSelf && !e.Opened.activeSelf ? "-" : "o"));

        demon.StartCoroutine(demon.Damage(allClosed, 1, given.Add));
        Host.Frame();
        Assert.Equal((1, 1, "-oo", "2"), (damage.Runs, toNormal.Runs, eyes(), Saved("DemonEyes.Remaining").values[0]));
        Assert.Equal(new Block[] { null }, given);
        DrySaveData save = DryData.Instance.SaveFromAppToData();
        bool loaded = false;
        DryData.Instance.StartCoroutine(DryData.Instance.Load(save, null, () => loaded = true));
        RunUntil(() => loaded);
        demon = DryDemonEyes.Instance;
        Assert.Equal("-oo", eyes());
        demon.StartCoroutine(demon.Damage(allClosed, 5, given.Add));
        Host.Frame();
        Assert.Equal(("---", "0"), (eyes(), Saved("DemonEyes.Remaining").values[0]));
        Assert.Same(allClosed, given[1]);
        demon.StartCoroutine(demon.Damage(allClosed, -5, given.Add));
        Host.Frame();
        Assert.Equal(("ooo", 3), (eyes(), demon.EyesOpened));
        Assert.Null(given[2]);
    }

    [Fact]
    public void EyelidsOpenAndCloseWhenTheirAnimationEndsAndFadeInAndOut()
    {
        Scenes.Start(Scenes.Game);
        FirstPersonEye eye = FirstPersonEye.Instance;
        Assert.False(eye.gameObject.activeSelf);
        eye.gameObject.SetActive(true);
        Host.Frame();
        Assert.Same(DryCamera.Instance.GetComponent<Camera>(), eye.GetComponent<Canvas>().worldCamera);
        var events = new List<string>();

        eye.StartCoroutine(eye.Close(() => events.Add("closed")));
        Host.Run(1f);
        Assert.Equal("Close", Screens.Get<string>(eye.GetComponent<Animator>(), "lastTrigger"));
        Assert.Empty(events);
        eye.AnimationFinished();
        Host.Frame();
        eye.StartCoroutine(eye.Open(() => events.Add("opened")));
        Host.Run(1f);
        eye.AnimationFinished();
        Host.Frame();
        Assert.Equal(new[] { "closed", "opened" }, events);

        eye.StartCoroutine(eye.Show(0.5f, () => events.Add("shown")));
        Host.Run(0.6f);
        Assert.Equal(1, eye.GetComponent<CanvasGroup>().alpha);
        eye.StartCoroutine(eye.Hide(0.5f, () => events.Add("hidden")));
        Host.Run(0.6f);
        Assert.Equal((0f, 4), (eye.GetComponent<CanvasGroup>().alpha, events.Count));
    }
}
