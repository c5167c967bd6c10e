using UnityEngine;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The key decision: its own canvas (rendered against the shared camera) and the label prefab,
    /// a text that is its own button.
    /// </summary>
    public static KeyDecision KeyDecision(Transform canvas)
    {
        KeyDecision decision = Build.Make<KeyDecision>("Key Decision", canvas);
        decision.gameObject.AddComponent<Canvas>();
        Host.Set(decision, "toAnimate", new RectTransform[0]);
        GameObject label = Get<GameObject>(decision, "choiceLabelPrefab");
        label.AddComponent<Text>();
        label.AddComponent<Button>();
        return decision;
    }

    /// <summary>
    /// The tutorials panel: the activation prompt with its yes/no buttons and the tutorial text,
    /// all inside the container.
    /// </summary>
    public static DryTutorials Tutorials(Transform canvas)
    {
        DryTutorials tutorials = Build.Make<DryTutorials>("Tutorials", canvas);
        Transform container = Get<CanvasGroup>(tutorials, "container").transform;
        foreach (string field in new[] { "activationText", "tutorialText", "yesButton", "noButton" })
            Get<RectTransform>(tutorials, field).SetParent(container, false);
        Get<RectTransform>(tutorials, "activationText").gameObject.AddComponent<Text>().text = "Do you want to see the tutorials?";
        Get<RectTransform>(tutorials, "tutorialText").gameObject.AddComponent<Text>();
        TutorialButton(Get<RectTransform>(tutorials, "yesButton"), "Yes", tutorials.OnYesButton);
        TutorialButton(Get<RectTransform>(tutorials, "noButton"), "No", tutorials.OnNoButton);
        return tutorials;
    }

    static void TutorialButton(RectTransform rect, string caption, UnityEngine.Events.UnityAction onClick)
    {
        Build.On(rect, onClick);
        Get<Text>(Build.Fill(rect.gameObject.AddComponent<TutorialChoiceButton>()), "text").text = caption;
    }

    /// <summary>
    /// The game-over window with its two choices, continue and give up.
    /// </summary>
    public static DryGameOver GameOver(Transform canvas)
    {
        DryGameOver gameOver = Build.Make<DryGameOver>("Game Over", canvas);
        Host.Set(gameOver, "toAnimate", new RectTransform[0]);
        Button yes = Build.On(gameOver, "Continue", () => gameOver.SelectContinueOption(true));
        Button no = Build.On(gameOver, "Give Up", () => gameOver.SelectContinueOption(false));
        Host.Set(gameOver, "choiceButtons", new[] { (RectTransform)yes.transform, (RectTransform)no.transform });
        return gameOver;
    }
}
