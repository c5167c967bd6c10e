/*
 * Checks a decision pair screen and the command that opens it. On the first frame the setter
 * leaves exactly one decision of its pair made and labels both sides. A DecisionsSelection block
 * then waits on the selector while clicks switch between the two decisions. Start then closes the
 * selector and lets the block end.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DecisionTests : CommandTest
{
    [Fact]
    public void TheSelectorSetsExactlyOneOfEachPairAndContinuesOnStart()
    {
        StartGame();
        var help = new Decision { name = "Help", DecisionName = "Help him" };
        // Refuse starts made, so the assert after one frame shows that the setter clears it and
        // makes the left decision.
        var refuse = new Decision { name = "Refuse", DecisionName = "Refuse", Made = true };
        DecisionsSelector selector = Find<DecisionsSelector>();
        DecisionSetter setter = Screens.DecisionPair(selector, help, refuse);
        // The summary takes the place of the right decision's name, so the second label reads
        // "Turn him away" and not "Refuse".
        Host.Set(setter, "rightDecisionSummary", "Turn him away");
        Host.Frame();
        Assert.True(help.Made && !refuse.Made);
        Assert.Equal(new[] { "Help him", "Turn him away" }, System.Array.ConvertAll(setter.GetComponentsInChildren<Text>(), t => t.text));

        Block block = GameScene.Block(Chart, "Decide");
        Command<DecisionsSelection>(block);
        Execute(block);
        RunUntil(() => selector.GetComponent<CanvasGroup>().interactable);
        Click("Refuse");
        Assert.True(!help.Made && refuse.Made);
        Click("Help");
        // A second click on the chosen side leaves it made; it does not switch back.
        Click("Help");
        Assert.True(help.Made && !refuse.Made);

        Assert.False(Done);
        Click("Start Button");
        RunUntil(() => Done);
        // Once the block has ended, the selector is faded to zero and the pair's setter is
        // inactive.
        Assert.Equal(0f, selector.GetComponent<CanvasGroup>().alpha);
        Assert.False(setter.gameObject.activeInHierarchy);
    }
}
