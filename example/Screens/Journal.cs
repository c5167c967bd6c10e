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
        Host.Set(dialog, "writer", Get<Text>(dialog, "storyText").gameObject.AddComponent<Writer>());
        return dialog;
    }

    /// <summary>
    /// The log: its page, an entry (speaker and line) per spoken line, and its exit button.
    /// </summary>
    public static DryLog Log(Transform canvas)
    {
        DryLog log = Build.Make<DryLog>("Log", canvas);
        Host.Set(log, "logsContainer", Build.Make<FileViewer>("Logs", log.transform));
        Host.Set(log, "entryPrefab", Build.Prefab<LogEntry>("Log Entry").gameObject);
        Build.On(log, "Log Exit", log.OnExitButton);
        return log;
    }

    /// <summary>
    /// The diary: its page, a document per entry holding its active contents, each with its
    /// objectives' checkboxes, and its exit button.
    /// </summary>
    public static DiaryViewer Diary(Transform canvas)
    {
        DiaryViewer diary = Build.Make<DiaryViewer>("Diary", canvas);
        Host.Set(diary, "diaryContainer", Build.Make<FileViewer>("Diary Page", diary.transform));
        DiaryObjectiveInstance objective = Build.Prefab<DiaryObjectiveInstance>("Diary Objective");
        Host.Set(objective, "completedColor", new Color(0.5f, 0.5f, 0.5f, 1f));
        Host.Set(objective, "notCompletedColor", Color.white);
        DiaryContentsInstance contents = Build.Prefab<DiaryContentsInstance>("Diary Contents");
        Host.Set(contents, "objectivePrefab", objective.gameObject);
        DiaryEntryInstance entry = Build.Prefab<DiaryEntryInstance>("Diary Entry");
        Host.Set(entry, "contentPrefab", contents.gameObject);
        Host.Set(diary, "diaryEntryPrefab", entry.gameObject);
        Build.On(diary, "Diary Exit", diary.OnExitButton);
        return diary;
    }
}
