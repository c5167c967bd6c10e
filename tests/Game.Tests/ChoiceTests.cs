/*
 * Checks a Fork of type Choice from start to finish. The choice menu shows one button per choice
 * in list order, and clicking one runs that branch's block and closes the menu. Option makes a
 * Choice whose object name and choiceName field both hold the given text.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChoiceTests : GameTest
{
    static Choice Option(string text)
    {
        var choice = new Choice { name = text };
        Host.Set(choice, "choiceName", text);
        return choice;
    }

    [Fact]
    public void AForkShowsTheChoicesAndRunsThePickedOnesBlock()
    {
        Scenes.Start(Scenes.Game);
        // Waiting for the main menu lets the scene's own start-up finish first.
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        DryChart chart = DryState.ActiveChart;
        var branches = new List<Fork.ChoiceBlock>();
        foreach (string text in new[] { "Stay", "Go" })
        {
            Block branch = GameScene.Block(chart, text);
            // A WaitInput keeps each branch block running, so IsExecuting shows which branch was
            // picked.
            GameScene.Add<WaitInput>(branch);
            branches.Add(new Fork.ChoiceBlock { choice = Option(text), block = branch });
        }
        Block ask = GameScene.Block(chart, "Ask");
        Fork fork = GameScene.Add<Fork>(ask);
        Host.Set(fork, "type", Fork.Type.Choice);
        Host.Set(fork, "choices", branches);
        DryChoice menu = Find<DryChoice>();
        ChoiceHandler handler = menu.Handler;
        CanvasGroup group = menu.GetComponent<CanvasGroup>();

        chart.ExecuteBlock(ask);
        RunUntil(() => group.interactable);
        Button[] labels = menu.GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "Stay", "Go" }, labels.Select(b => b.GetComponentInChildren<Text>().text));

        // The click disables the group at once. Afterwards the buttons are removed, the menu fades
        // to alpha 0 and the same handler stays attached.
        labels[1].onClick.Invoke();
        Assert.False(group.interactable);
        RunUntil(() => chart.FindBlock("Go").IsExecuting());
        Assert.False(chart.FindBlock("Stay").IsExecuting());
        Assert.Same(handler, menu.Handler);
        Assert.Empty(menu.GetComponentsInChildren<Button>());
        Assert.Equal(0f, group.alpha);
    }
}
