/*
 * Exercises four screen effects in the running game, each driven by building a Fungus block,
 * executing it and stepping simulated time with Host.Run. The glitch dialog shakes the camera,
 * turns on the glitch effect and swaps the staged portrait's animation while a line is written.
 * The scan dialog shows a translated line, highlights its tagged spans and runs the clicked span's
 * block. The demon eyes damage command closes or reopens eyes, runs the demon chart's blocks,
 * saves the remaining count and runs a block when all are closed. The eyelid command plays its
 * clips and fades.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : CommandTest
{
    /// <summary>
    /// Builds a character whose portrait prefab has a skeleton child and shows it on the active
    /// chart's stage. The callback does nothing, so the test reads the result from julie.State.
    /// </summary>
    AnimatedCharacter Staged()
    {
        StartGame();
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
        // A fresh save each call, so the bag holds the value at the moment of the call.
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
        // The chart's default dialog is set to the glitch dialog used below.
        Host.Set(Chart, "defaultDryDialog", dialog);
        // The log shows each spoken line again from the localization.
        Host.Set(Find<Localization>(), "localizationFile", new TextAsset("Key,Description,Standard\nSAY.Chart.70,,a\n"));
        // Each call builds a new "Glitch" block: the glitch options, then a DrySay whose ItemId 70
        // matches the "SAY.Chart.70" key. waitForClick is off, so the block ends once the line is
        // written.
        System.Action<string, (string, object)[]> say = (line, options) =>
        {
            Block block = GameScene.Block(Chart, "Glitch");
            Command<GlitchDialogOptions>(block, options);
            Command<DrySay>(block, ("character", julie), ("storyText", line), ("waitForClick", false)).ItemId = 70;
            Execute(block);
        };

        // The two names are used in turn. The first burst, 0.7 s in, shows glitch1 with the camera
        // shifted past x 10. By 1.7 s the effect is off and the portrait is back on idle. By 2.35
        // s the next burst shows glitch2.
        say(new string('a', 240), new (string, object)[] { ("dialog", dialog), ("glitchedAnimations", new List<string> { "glitch1", "glitch2" }) });
        Host.Run(0.7f);
        Assert.True(glitch.enabled && camera.localPosition.x > 10);
        Assert.Equal("glitch1", portrait.AnimationName);
        Host.Run(1f);
        Assert.Equal((false, "idle"), (glitch.enabled, portrait.AnimationName));
        Host.Run(0.65f);
        Assert.Equal("glitch2", portrait.AnimationName);
        RunUntil(() => Done);
        Host.Frame();
        Assert.Equal((false, "idle"), (glitch.enabled, portrait.AnimationName));
        Assert.Equal(new string('a', 240), Screens.Get<Text>(dialog, "storyText").text);

        Host.Run(1f);
        // With glitchLength 0.3 the burst that is on at 0.7 s is off by 1.0 s. With
        // restorePortrait off, glitch1 stays on the portrait after the block ends, while the
        // camera returns to x 0.
        say(new string('a', 240), new (string, object)[] { ("dialog", dialog), ("glitchedAnimations", new List<string> { "glitch1" }),
            ("glitchLength", 0.3f), ("restorePortrait", false) });
        Host.Run(0.7f);
        Assert.Equal((true, "glitch1"), (glitch.enabled, portrait.AnimationName));
        Host.Run(0.3f);
        Assert.Equal((false, "glitch1"), (glitch.enabled, portrait.AnimationName));
        RunUntil(() => Done);
        Host.Run(1f);
        Assert.Equal(("glitch1", 0f), (portrait.AnimationName, camera.localPosition.x));

        // No names: the next line glitches the screen but not the portrait, and nothing fails.
        say(new string('a', 60), new (string, object)[] { ("dialog", dialog) });
        Host.Run(0.7f);
        Assert.Equal((true, "glitch1"), (glitch.enabled, portrait.AnimationName));
        Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
    }

    [Fact]
    public void ScanDialogSaysTheTranslatedLineHighlightsEachSpanAndRunsTheBlockOfTheClickedOne()
    {
        StartGame();
        DryScanDialog dialog = Find<DryScanDialog>();
        var blocks = new List<DryScanDialog.SentenceBlock>();
        var marks = new List<Mark>();
        foreach (string id in new[] { "door", "bell" })
        {
            blocks.Add(new DryScanDialog.SentenceBlock { id = id, block = Marked(id, out Mark mark) });
            marks.Add(mark);
        }
        // Nine filler words push the tagged spans toward the end of the text, and each {dd=id} tag
        // names the sentence block to run.
        string line = string.Concat(Enumerable.Repeat("aaaaaaa ", 9)) + "{dd=door}red doors{/dd} and {dd=bell}bell{/dd}.";
        Block scan = GameScene.Block(Chart, "Scan");
        // ItemId 71 matches the "SCAN.Chart.71" key. Its Italian column starts with "Ci" and not
        // "Hi", so the assert on the shown text proves that the translation was used.
        Command<DryScanSay>(scan, ("storyText", "Hi\n" + line), ("blocks", blocks),
            ("colors", new List<Color32> { new Color32(255, 0, 0, 255) })).ItemId = 71;
        Mark after = Command<Mark>(scan);
        Host.Set(Find<Localization>(), "localizationFile", new TextAsset("Key,Description,Standard,it,en\nSCAN.Chart.71,,Hi,\"Ci\n" + line + "\",\n"));
        Find<DryLocalization>().ActiveLanguage = DryLocalization.Language.Italian;
        Execute(scan);

        Transform parent = Screens.Get<GameObject>(dialog, "highlightsParent").transform;
        // Two children, one per tagged span, hold three image pieces, each tinted with the single
        // listed color.
        RunUntil(() => parent.childCount == 2);
        Assert.StartsWith("Ci\n", Screens.Get<Text>(dialog, "storyText").text);
        Assert.Equal(1, dialog.GetComponent<CanvasGroup>().alpha);
        var pieces = new List<RectTransform>();
        foreach (Image image in parent.GetComponentsInChildren<Image>())
        {
            Assert.True(new Color(1, 0, 0, 1) == image.color);
            pieces.Add(image.rectTransform);
        }
        Assert.Equal(3, pieces.Count);
        // The first two pieces sit at the right end of one text line and the left of the line
        // below (y -34, then -58).
        Assert.True(new Vector3(740, -34, 0) == pieces[0].localPosition && new Vector2(64, 42) == pieces[0].sizeDelta);
        Assert.True(new Vector3(25, -58, 0) == pieces[1].localPosition && new Vector2(74, 42) == pieces[1].sizeDelta);

        // Clicking the last piece runs only the bell block. The scan block's trailing Mark stays
        // at zero while the block still counts as done, and the highlights and dialog are cleared.
        pieces[2].GetComponent<Button>().onClick.Invoke();
        Host.Run(0.6f);
        Assert.Equal((0, 1, 0, true), (marks[0].Runs, marks[1].Runs, after.Runs, Done));
        Assert.Equal((0, 0f), (parent.childCount, dialog.GetComponent<CanvasGroup>().alpha));
    }

    [Fact]
    public void DamageClosesEyesRunsTheDemonBlocksSavesTheRestAndRunsTheAllClosedBlockAtZero()
    {
        StartGame();
        DryDemonEyes demon = Find<DryDemonEyes>();
        Flowchart chart = demon.GetComponent<Flowchart>();
        var damage = GameScene.Add<Mark>(chart.FindBlock("Damage"));
        var toNormal = GameScene.Add<Mark>(chart.FindBlock("ToNormal"));
        Block allClosed = Marked("All Closed", out Mark closed);
        // Shows one character per eye: "-" when its closed object is active and its opened one is
        // not, "o" otherwise.
        System.Func<string> eyes = () => string.Concat(demon.Eyes.Select(e => e.Closed.activeSelf && !e.Opened.activeSelf ? "-" : "o"));
        // Each hit builds a new block with the damage command followed by a Mark, and returns that
        // Mark so its runs show whether the block went past the command.
        System.Func<int, Mark> hit = amount =>
        {
            Block block = GameScene.Block(Chart, "Hit");
            Command<DemonEyesDamage>(block, ("damage", amount), ("allClosedBlock", allClosed));
            Mark after = Command<Mark>(block);
            Execute(block);
            Host.Frame();
            return after;
        };

        Assert.Equal(1, hit(1).Runs);
        // One point of damage closes the first eye, runs both demon blocks once and saves "2"
        // remaining, without reaching the all-closed block.
        Assert.Equal((1, 1, "-oo", "2", 0), (damage.Runs, toNormal.Runs, eyes(), Saved("DemonEyes.Remaining").values[0], closed.Runs));
        DrySaveData save = DryData.Instance.SaveFromAppToData();
        // 5 damage on 2 remaining stops at "0" with every eye closed. The all-closed block runs in
        // place of the trailing Mark, which stays at zero.
        Assert.Equal(0, hit(5).Runs);
        Assert.Equal(("---", "0", 1, true), (eyes(), Saved("DemonEyes.Remaining").values[0], closed.Runs, Done));
        // Negative damage reopens eyes; -5 from zero leaves all three open. The trailing Mark runs
        // again and the all-closed block is not run again.
        Assert.Equal(1, hit(-5).Runs);
        Assert.Equal(("ooo", 3, 1), (eyes(), demon.EyesOpened, closed.Runs));

        bool loaded = false;
        DryData.Instance.StartCoroutine(DryData.Instance.Load(save, null, () => loaded = true));
        RunUntil(() => loaded);
        // eyes() captures this variable, so reassigning it makes the check read the instance
        // present after the load.
        demon = DryDemonEyes.Instance;
        Assert.Equal("-oo", eyes());
    }

    [Fact]
    public void EyelidsOpenAndCloseWhenTheirClipEndsAndFadeInAndOut()
    {
        StartGame();
        FirstPersonEye eye = FirstPersonEye.Instance;
        // The eyelid object starts inactive until a command uses it.
        Assert.False(eye.gameObject.activeSelf);
        System.Action<FirstPersonEyeOptions.Action> run = action =>
        {
            Block block = GameScene.Block(Chart, action.ToString());
            Command<FirstPersonEyeOptions>(block, ("action", action), ("duration", 0.5f));
            Execute(block);
        };

        // Each clip is a second long; its closing event lets the block go on.
        run(FirstPersonEyeOptions.Action.Close);
        Host.Run(0.9f);
        // During the clip the eyelid canvas renders with the game camera, and the block is still
        // held at 0.9 s.
        Assert.Same(DryCamera.Instance.GetComponent<Camera>(), eye.GetComponent<Canvas>().worldCamera);
        Assert.Equal(("Close", false), (Screens.Get<string>(eye.GetComponent<Animator>(), "lastTrigger"), Done));
        Host.Run(0.2f);
        Assert.True(Done);
        run(FirstPersonEyeOptions.Action.Open);
        Host.Run(0.9f);
        Assert.Equal(("Open", false), (Screens.Get<string>(eye.GetComponent<Animator>(), "lastTrigger"), Done));
        Host.Run(0.2f);
        Assert.True(Done);

        run(FirstPersonEyeOptions.Action.Show);
        // Show and Hide fade over the 0.5 s duration, so by 0.6 s alpha has reached 1 or 0 and the
        // block has ended.
        Host.Run(0.6f);
        Assert.Equal((1f, true), (eye.GetComponent<CanvasGroup>().alpha, Done));
        run(FirstPersonEyeOptions.Action.Hide);
        Host.Run(0.6f);
        Assert.Equal((0f, true), (eye.GetComponent<CanvasGroup>().alpha, Done));
    }
}
