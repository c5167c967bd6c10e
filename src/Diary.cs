using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The diary's contents: the diary entries enabled at the moment, in the order they were enabled.
/// </summary>
public class Diary : MonoBehaviour
{
    private static Diary instance;

    public static Diary Instance
    {
        get { return instance; }
    }

    public List<DiaryEntry> Entries => DiaryEntry.ActiveDiaryEntries;

    /// <summary>
    /// The scene's diary replaces the one of the scene before.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
}
