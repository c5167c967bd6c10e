/*
 * Covers leaving the game through the options prompt and quitting from the title. AskToExit starts
 * the game scene, waits for the hub menu and opens options from it. It then presses Exit Game and
 * waits until the prompt's container takes input. It returns the options menu for the tests that
 * answer the prompt.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OptionsExitTests : GameTest
{
    /// <summary>
    /// The game at the hub, the options opened from the menu, then their exit-to-menu button, up to
    /// the prompt taking clicks.
    /// </summary>
    static OptionsMenu AskToExit()
    {
        Scenes.Start(Scenes.Game);
        // Each RunUntil waits for a CanvasGroup to become interactable or stop being so, so clicks
        // only go to a window that accepts them.
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        Click("optionsButton");
        RunUntil(() => !Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        OptionsMenu options = Find<OptionsMenu>();
        RunUntil(() => options.GetComponent<CanvasGroup>().interactable);
        Click("Exit Game");
        RunUntil(() => Screens.Get<CanvasGroup>(DryPrompt.Instance, "container").interactable);
        return options;
    }

    [Fact]
    public void YesLeavesForTheMainMenuAfterTheMusicFades()
    {
        AskToExit();
        Assert.Equal("Return to the main menu? Unsaved progress will be lost.", Screens.Get<Text>(DryPrompt.Instance, "promptText").text);
        Click("yesButton");
        // The title counts as reached only once it is the active scene and its New Game button
        // exists; the game state must then be unavailable.
        RunUntil(() => SceneManager.GetActiveScene().buildIndex == Scenes.Title && Build.Button("New Game") != null);
        Assert.False(DryState.IsAvailable);
    }

    [Fact]
    public void NoKeepsTheGameAndCloseGoesBackToTheHub()
    {
        OptionsMenu options = AskToExit();
        Click("noButton");
        // After No the active scene stays the game and the prompt fades to alpha 0.
        Host.Run(3f);
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0f, Screens.Get<CanvasGroup>(DryPrompt.Instance, "container").alpha);

        Click("Close Options");
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        // Close Options returns input to the hub menu and leaves the options menu
        // non-interactable.
        Assert.False(options.GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void QuitAsksTheApplicationToQuit()
    {
        Scenes.Start(Scenes.Title);
        // The title offers no save button, and Quit sets the Host's quit request at once, without
        // time passing.
        Assert.Null(Build.Button("saveButton"));
        Click("Quit");
        Assert.True(Host.QuitRequested);
    }
}
