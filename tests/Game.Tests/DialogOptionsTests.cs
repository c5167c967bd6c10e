/*
 * Drives the dialog topics menu opened from the hub. Each test puts a fresh DialogOptions set on
 * the active chart and fills it with DialogOption components that point at marked blocks, so their
 * runs can be counted. It then clicks the dialog button and invokes the buttons of the shown
 * OptionContainer rows. A pick runs that topic's block. The handler's block runs once no mandatory
 * topic is left. While one remains, the menu comes back after each pick.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using Xunit;
using static InvestigationTests;

public class DialogOptionsTests : GameTest
{
    static DialogOption Option(DialogOptions topics, string block, bool mandatory, bool active = true)
    {
        // The option goes on the topics object itself, so each call adds one more option to the
        // same set.
        DialogOption option = topics.gameObject.AddComponent<DialogOption>();
        option.Block = Marked(DryState.ActiveChart, block);
        option.Mandatory = mandatory;
        option.Active = active;
        return option;
    }

    /// <summary>
    /// The game at the hub with the chart's topics switched to a new set (as Stage Options does), and
    /// the handler's block for when no mandatory topic is left.
    /// </summary>
    static DialogOptions Topics(out Block after)
    {
        Scenes.Start(Scenes.Game);
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        DialogOptions topics = new GameObject("Topics").AddComponent<DialogOptions>();
        // The new set replaces the chart's topics, so only the options added by the test exist.
        DryState.ActiveChart.DialogOptions = topics;
        after = Marked(DryState.ActiveChart, "After");
        // The handler's block is set to a marked block, so a test can count when the "nothing
        // mandatory left" path fires.
        Host.Set(DryState.ActiveChart.DialogOptionsHandler, "block", after);
        return topics;
    }

    static List<OptionContainer> Shown()
    {
        DialogOptionsMenu menu = Find<DialogOptionsMenu>();
        // Rows are read only after the menu turns interactable, so they exist by the time they are
        // read.
        RunUntil(() => menu.GetComponent<CanvasGroup>().interactable);
        return new List<OptionContainer>(Screens.Get<RectTransform>(menu, "optionsPanel").GetComponentsInChildren<OptionContainer>());
    }

    [Fact]
    public void APickRunsItsTopicAndTheHandlerBlockOnceNoMandatoryIsLeft()
    {
        DialogOptions topics = Topics(out Block after);
        DialogOption victim = Option(topics, "La vittima", true);
        Option(topics, "L'ingaggio", false);
        Option(topics, "Hidden", true, false);
        Host.Frame();
        Click("dialogButton");
        List<OptionContainer> shown = Shown();
        // The inactive "Hidden" option gets no row. The labels are not the block names passed in.
        Assert.Equal(new[] { "The victim", "The job" }, shown.ConvertAll(o => o.ButtonText.text));
        // Mandatory rows get a reddish halo and a visible mark. Optional rows get a blue halo and
        // a clear mark.
        Assert.True(shown[0].Halo.color == new Color(1f, 0.6f, 0.6f, 1f) && shown[0].MandatoryMark.color == Color.white);
        Assert.True(shown[1].Halo.color == new Color(0.65f, 0.92f, 1f, 1f) && shown[1].MandatoryMark.color == Color.clear);

        shown[0].ActionButton.onClick.Invoke();
        RunUntil(() => Runs(after) == 1);
        Assert.True(victim.Done);
        Assert.Equal(1, Runs(victim.Block));
    }

    [Fact]
    public void TheMenuComesBackWhileAMandatoryTopicIsLeftAndExitGoesBackToTheHub()
    {
        DialogOptions topics = Topics(out Block after);
        DialogOption victim = Option(topics, "La vittima", true);
        DialogOption job = Option(topics, "L'ingaggio", false);
        Option(topics, "Hidden", true, false);
        // With onlyActive off, the inactive mandatory "Hidden" counts as left, so After never runs
        // even after the victim is picked.
        Host.Set(DryState.ActiveChart.DialogOptionsHandler, "onlyActive", false);
        Host.Frame();
        Click("dialogButton");

        Shown()[1].ActionButton.onClick.Invoke();
        RunUntil(() => Runs(job.Block) == 1);
        List<OptionContainer> shown = Shown();
        // After its pick, the job row's halo turns fully transparent.
        Assert.True(shown[1].Halo.color == new Color(1f, 1f, 1f, 0f));
        shown[0].ActionButton.onClick.Invoke();
        RunUntil(() => Runs(victim.Block) == 1);
        Shown();
        Assert.Equal(0, Runs(after));

        Click("Close Dialog Options");
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        Assert.False(Find<DialogOptionsMenu>().GetComponent<CanvasGroup>().interactable);
    }
}
