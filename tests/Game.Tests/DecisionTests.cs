using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DecisionTests : GameTest
{
    [Fact]
    public void TheSelectorSetsExactlyOneOfEachPairAndContinuesOnStart()
    {
        Scenes.Start(Scenes.Game);
        var help = new Decision { name = "Help", DecisionName = "Help him" };
        var refuse = new Decision { name = "Refuse", DecisionName = "Refuse", Made = true };
        DecisionsSelector selector = Screens.DecisionsPanel(Find<DryMenu>().transform.parent, help, refuse);
        DecisionSetter setter = selector.GetComponentInChildren<DecisionSetter>();
        Host.Set(setter, "rightDecisionSummary", "Turn him away");
        Host.Frame();
        Assert.True(help.Made && !refuse.Made);
        Assert.Equal(new[] { "Help him", "Turn him away" }, System.Array.ConvertAll(setter.GetComponentsInChildren<Text>(), t => t.text));

        bool continued = false;
        selector.ShowSelection(() => continued = true);
        RunUntil(() => selector.GetComponent<CanvasGroup>().interactable);
        Click("Refuse");
        Assert.True(!help.Made && refuse.Made);
        Click("Help");
        Click("Help");
        Assert.True(help.Made && !refuse.Made);

        Click("Start Button");
        RunUntil(() => continued);
        Assert.Equal(0f, selector.GetComponent<CanvasGroup>().alpha);
        Assert.False(setter.gameObject.activeInHierarchy);
    }
}
