using UnityEngine;

public static partial class Screens
{
    public static DryPrompt Prompt(Transform canvas)
    {
        return Build.Make<DryPrompt>("Prompt", canvas);
    }

    public static DryChoice Choice(Transform canvas)
    {
        return Build.Make<DryChoice>("Choice", canvas);
    }
}
