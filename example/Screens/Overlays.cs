using Fungus;
using UnityEngine;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// A say dialog: its story text, and the writer that types into it.
    /// </summary>
    public static DryDialog Dialog(Transform canvas, string name)
    {
        DryDialog dialog = Build.Make<DryDialog>(name, canvas);
        Text story = Build.Child("Story Text", dialog.transform).AddComponent<Text>();
        Writer writer = story.gameObject.AddComponent<Writer>();
        Host.Set(dialog, "storyText", story);
        Host.Set(dialog, "writer", writer);
        return dialog;
    }

    public static DryImages Images(Transform canvas)
    {
        return Build.Make<DryImages>("Images", canvas);
    }

    public static DryText Text(Transform canvas)
    {
        return Build.Make<DryText>("Texts", canvas);
    }

    public static DryInspect Inspect(Transform canvas)
    {
        DryInspect inspect = Build.Make<DryInspect>("Inspect", canvas);
        Text caption = Build.Child("Caption", inspect.transform).AddComponent<Text>();
        Host.Set(inspect, "writer", caption.gameObject.AddComponent<Writer>());
        return inspect;
    }
}
