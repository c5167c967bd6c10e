using UnityEngine;

public static partial class Screens
{
    public static DryImages Images(Transform canvas)
    {
        return Build.Make<DryImages>("Images", canvas);
    }

    public static DryText Text(Transform canvas)
    {
        return Build.Make<DryText>("Texts", canvas);
    }
}
