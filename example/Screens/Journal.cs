using UnityEngine;

public static partial class Screens
{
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
