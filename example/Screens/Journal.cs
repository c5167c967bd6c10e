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

    public static DryLog Log(Transform canvas)
    {
        DryLog log = Build.Make<DryLog>("Log", canvas);
        Host.Set(log, "logsContainer", Build.Make<FileViewer>("Logs", log.transform));
        return log;
    }

    public static DiaryViewer Diary(Transform canvas)
    {
        DiaryViewer diary = Build.Make<DiaryViewer>("Diary", canvas);
        Host.Set(diary, "diaryContainer", Build.Make<FileViewer>("Diary Page", diary.transform));
        return diary;
    }
}
