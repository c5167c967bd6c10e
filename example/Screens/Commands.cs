using UnityEngine;

public static partial class Screens
{
    public static KeyDecision KeyDecision(Transform canvas)
    {
        return Build.Make<KeyDecision>("Key Decision", canvas);
    }

    public static DryTutorials Tutorials(Transform canvas)
    {
        return Build.Make<DryTutorials>("Tutorials", canvas);
    }

    public static DryGameOver GameOver(Transform canvas)
    {
        return Build.Make<DryGameOver>("Game Over", canvas);
    }
}
