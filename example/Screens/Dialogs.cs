using UnityEngine;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The yes/no prompt, its text and buttons inside the container, the buttons wired to its answers.
    /// </summary>
    public static DryPrompt Prompt(Transform canvas)
    {
        DryPrompt prompt = Build.Make<DryPrompt>("Prompt", canvas);
        Transform container = Get<CanvasGroup>(prompt, "container").transform;
        foreach (string field in new[] { "activationText", "yesButton", "noButton" })
            Get<RectTransform>(prompt, field).SetParent(container, false);
        Get<Text>(prompt, "promptText").transform.SetParent(Get<RectTransform>(prompt, "activationText"), false);
        Build.On(Get<RectTransform>(prompt, "yesButton"), prompt.OnYesButton);
        Build.On(Get<RectTransform>(prompt, "noButton"), prompt.OnNoButton);
        return prompt;
    }

    /// <summary>
    /// The choice menu: a label button per choice, and the handler it tells the pick when nothing
    /// (a Fork) has put its own.
    /// </summary>
    public static DryChoice Choice(Transform canvas)
    {
        DryChoice choice = Build.Make<DryChoice>("Choice", canvas);
        GameObject label = Build.Prefab("Choice Label");
        label.AddComponent<Button>();
        Build.Child("Label", label.transform).AddComponent<Text>();
        Host.Set(choice, "choiceLabelPrefab", label);
        choice.Handler = choice.gameObject.AddComponent<ChoiceHandler>();
        return choice;
    }

    /// <summary>
    /// The decisions panel with its start button; DecisionPair adds its setters.
    /// </summary>
    public static DecisionsSelector DecisionsPanel(Transform canvas)
    {
        DecisionsSelector selector = Build.Make<DecisionsSelector>("Decisions Selector", canvas);
        Build.On(selector, "Start Button", selector.OnStartPressed);
        return selector;
    }

    /// <summary>
    /// A setter on the panel for a pair of exclusive decisions, a button on each side.
    /// </summary>
    public static DecisionSetter DecisionPair(DecisionsSelector selector, Decision left, Decision right)
    {
        Transform container = Get<RectTransform>(selector, "selectorsContainer");
        DecisionSetter setter = Build.Make<DecisionSetter>(left.name + " Setter", container);
        Host.Set(setter, "leftDecision", left);
        Host.Set(setter, "rightDecision", right);
        DecisionButton(setter, "leftText", left, setter.OnLeftDecisionSelected);
        DecisionButton(setter, "rightText", right, setter.OnRightDecisionSelected);
        return setter;
    }

    /// <summary>
    /// One side of a setter: its text, clicked as a button named after the decision.
    /// </summary>
    static void DecisionButton(DecisionSetter setter, string field, Decision decision, UnityEngine.Events.UnityAction onClick)
    {
        RectTransform text = Get<RectTransform>(setter, field);
        text.gameObject.AddComponent<Text>();
        text.gameObject.name = decision.name;
        Build.On(text, onClick);
    }
}
