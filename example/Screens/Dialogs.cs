using UnityEngine;

public static partial class Screens
{
    /// <summary>
    /// The yes/no prompt, its buttons wired to its answers.
    /// </summary>
    public static DryPrompt Prompt(Transform canvas)
    {
        DryPrompt prompt = Build.Make<DryPrompt>("Prompt", canvas);
        Build.On(Get<RectTransform>(prompt, "yesButton"), prompt.OnYesButton);
        Build.On(Get<RectTransform>(prompt, "noButton"), prompt.OnNoButton);
        return prompt;
    }

    public static DryChoice Choice(Transform canvas)
    {
        return Build.Make<DryChoice>("Choice", canvas);
    }
}
