/*
 * Runs decision commands on the started game and answers them as a player would, through Tap. Key
 * Choice is checked for the clicked decision, its block, its music and the camera's return to its
 * size. Prompt Dialog is checked for its yes and no blocks under both call modes. Tutorials
 * Options is checked for the saved tutorials flag and for tutorials that wait for Submit.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DecisionCommandTests : CommandTest
{
    static Button Label(string text)
    {
        // Only a Text on the button's own object counts, and FirstOrDefault gives null when none
        // matches.
        return Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.GetComponent<Text>()?.text == text);
    }

    [Fact]
    public void KeyDecisionMakesTheClickedDecisionAndRunsItsBlock()
    {
        StartGame();
        var stay = new Decision { DecisionName = "Stay" };
        var leave = new Decision { DecisionName = "Leave" };
        Block stayBlock = Marked("Stay", out Mark stayed);
        Block leaveBlock = Marked("Leave", out Mark left);
        Block block = GameScene.Block(Chart, "Key");
        var music = new AudioClip { name = "Choice" };
        Command<KeyChoice>(block, ("mode", CallMode.WaitUntilFinished), ("choiceMusic", music), ("decisions", new[]
        {
            new KeyChoice.ChoiceBlock { decision = stay, block = stayBlock },
            new KeyChoice.ChoiceBlock { decision = leave, block = leaveBlock },
        }));
        Camera camera = Find<DryCamera>().GetComponent<Camera>();
        float size = camera.orthographicSize;
        Execute(block);
        // RunUntil keeps retrying until the Leave button exists and its tap gets through, so the
        // click lands as soon as the panel accepts input.
        RunUntil(() => Label("Leave") != null && Tap(Label("Leave")));
        Assert.Contains(DryAudio.Instance.PlayingAudioList, a => a.Clip == music);
        Host.Frame();
        // One frame after the first click, the panel no longer accepts a second one.
        Assert.False(Tap(Label("Stay")));
        RunUntil(() => Done);
        Assert.True(leave.Made);
        Assert.False(stay.Made);
        Assert.Equal((1, 0), (left.Runs, stayed.Runs));
        Assert.Null(Label("Leave"));
        // The camera's orthographic size returns to its value from before the decision, within
        // three decimal places.
        Assert.Equal(size, camera.orthographicSize, 3);
    }

    [Fact]
    public void AChoiceWithNoBlockGoesOnAndThePanelsOwnEntriesStayForTheNextDecision()
    {
        StartGame();
        KeyDecision panel = KeyDecision.Instance;
        RectTransform title = (RectTransform)Build.Child("Title", panel.transform).transform;
        // A title added to the panel's toAnimate list must survive both rounds and be back at
        // local zero each time.
        Screens.Get<List<RectTransform>>(panel, "toAnimate").Add(title);
        var alone = new Decision { DecisionName = "Alone" };
        Block block = GameScene.Block(Chart, "Key");
        Command<KeyChoice>(block, ("mode", CallMode.WaitUntilFinished), ("choiceMusic", new AudioClip { name = "Choice" }),
            ("decisions", new[] { new KeyChoice.ChoiceBlock { decision = alone } }));
        // Two rounds check that a decision with no block still lets the command end, and that the
        // panel can be used again.
        for (int round = 0; round < 2; round++)
        {
            Execute(block);
            RunUntil(() => Label("Alone") != null && Tap(Label("Alone")));
            RunUntil(() => Done);
            Assert.True(alone.Made);
            Assert.True(title != null);
            Assert.Equal(Vector3.zero, title.localPosition);
        }
    }

    [Fact]
    public void PromptDialogRunsTheLeftBlockOnYesAndTheRightOnNo()
    {
        StartGame();
        Block yes = Marked("Yes", out Mark saidYes);
        Block no = Marked("No", out Mark saidNo);
        Block block = GameScene.Block(Chart, "Ask");
        // With CallMode.Stop, the asking block ends in the first frame without running the Mark
        // after it, and the prompt then opens on its own.
        Command<PromptDialog>(block, ("mode", CallMode.Stop), ("promptText", "Open the door?"), ("leftBlock", yes), ("rightBlock", no));
        Mark after = Command<Mark>(block);
        DryPrompt prompt = DryPrompt.Instance;
        CanvasGroup container = Screens.Get<CanvasGroup>(prompt, "container");
        Execute(block);
        Host.Frame();
        Assert.True(Done);
        Assert.Equal(0, after.Runs);
        RunUntil(() => container.interactable);
        Assert.Equal("Open the door?", Screens.Get<Text>(prompt, "promptText").text);
        Assert.True(Tap(Screens.Get<RectTransform>(prompt, "yesButton").GetComponent<Button>()));
        Host.Frame();
        // Once Yes is tapped, No no longer gets through, so only the left block runs.
        Assert.False(Tap(Screens.Get<RectTransform>(prompt, "noButton").GetComponent<Button>()));
        RunUntil(() => saidYes.Runs == 1);
        Host.Run(1f);
        Assert.Equal(0, saidNo.Runs);

        Block again = GameScene.Block(Chart, "Ask Again");
        Command<PromptDialog>(again, ("mode", CallMode.WaitUntilFinished), ("promptText", "Really?"), ("leftBlock", yes), ("rightBlock", no));
        Execute(again);
        RunUntil(() => container.interactable);
        // OnNoButton answers without a tap. With WaitUntilFinished, the block ends only after the
        // right block has run.
        prompt.OnNoButton();
        RunUntil(() => Done);
        Assert.Equal((1, 1), (saidYes.Runs, saidNo.Runs));
    }

    DryTutorials Tutorials(out Button yes, out Button no)
    {
        DryTutorials tutorials = DryTutorials.Instance;
        yes = Screens.Get<RectTransform>(tutorials, "yesButton").GetComponent<Button>();
        no = Screens.Get<RectTransform>(tutorials, "noButton").GetComponent<Button>();
        return tutorials;
    }

    Block Tutorial(string text, bool onlyIfActive)
    {
        Block block = GameScene.Block(Chart, text);
        Command<TutorialsOptions>(block, ("type", TutorialsOptions.Type.Tutorial), ("tutorialText", text), ("onlyIfTutorialsActive", onlyIfActive));
        return block;
    }

    [Fact]
    public void TutorialsPromptSetsTheSavedFlagAndTutorialsWaitForInput()
    {
        StartGame();
        DryTutorials tutorials = Tutorials(out Button yes, out Button no);
        Block ask = GameScene.Block(Chart, "Tutorials?");
        Command<TutorialsOptions>(ask);
        Execute(ask);
        Host.Frame();
        // The prompt does not accept input in the first frame; the tap lands only once it has
        // faded in.
        Assert.False(Tap(yes));
        RunUntil(() => Tap(yes));
        RunUntil(() => Done);
        Assert.True(tutorials.TutorialsActive);
        Assert.True(DryData.Instance.SaveFromAppToData().tutorialsActive);

        Text shown = Screens.Get<RectTransform>(tutorials, "tutorialText").GetComponent<Text>();
        // With tutorials on, the text is fully shown and the block keeps waiting past 3 seconds
        // until Submit.
        Execute(Tutorial("Press Submit to go on.", true));
        Host.Run(3f);
        Assert.False(Done);
        Assert.Equal("Press Submit to go on.", shown.text);
        Assert.True(Shown(shown));
        Host.Press("Submit");
        RunUntil(() => Done);

        Execute(ask);
        RunUntil(() => Tap(no));
        RunUntil(() => Done);
        Assert.False(DryData.Instance.SaveFromAppToData().tutorialsActive);
        // After No, a tutorial limited to active tutorials ends within a frame, while one without
        // that limit still shows and waits.
        Execute(Tutorial("Skipped.", true));
        Host.Frame();
        Assert.True(Done);
        Execute(Tutorial("Shown anyway.", false));
        Host.Run(3f);
        Assert.False(Done);
        Assert.Equal("Shown anyway.", shown.text);
    }
}
