/*
 * Builds one diary document in the running game out of entry, contents and objective components,
 * then opens the viewer from the hub. Each shown row is read back as its texts joined with "|".
 * One test checks which texts, objectives and completion sprites appear, and that a contents entry
 * switched on later shows up on the next open. The other takes a save, flips the flags, and loads
 * each saved bag back to restore the Active and Completed states.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DiaryTests : GameTest
{
    /// <summary>
    /// Kept as fields so the tests can change their flags after StartGame has built them.
    /// </summary>
    DiaryContentsEntry found, hidden;
    DiaryObjective knife, motive;

    /// <summary>
    /// Identifiers repeat across kinds ("1" for both Knife and Found). The save keys used below
    /// pair the object name and a kind with the identifier, e.g. "Knife.Objective.1", so the
    /// repeats do not clash.
    /// </summary>
    static T Part<T>(string name, string id) where T : Component
    {
        T part = Build.Child(name, null).AddComponent<T>();
        Host.Set(part, "identifier", id);
        return part;
    }

    /// <summary>
    /// The game at the hub with one document: an active text with a done and an open objective
    /// (the open one varies with a made decision), a hidden text, and an active objectives-only
    /// contents entry.
    /// </summary>
    void StartGame()
    {
        Scenes.Start(Scenes.Game);
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        knife = Part<DiaryObjective>("Knife", "1");
        Host.Set(knife, "description", "Find the knife");
        knife.Completed = true;
        motive = Part<VariableDiaryObjective>("Motive", "2");
        Host.Set(motive, "description", "Find a motive");
        Host.Set(motive, "alternativeDescription", "Ask about the debt");
        // The trigger is a made decision, so the viewer shows the alternative text "Ask about the
        // debt" in place of "Find a motive".
        Host.Set(motive, "alternativeTrigger", new Decision { name = "Debt", Made = true });
        found = Part<DiaryContentsEntry>("Found", "1");
        Host.Set(found, "contents", "The body was found at dawn.");
        found.Objectives.AddRange(new[] { knife, motive });
        found.Active = true;
        hidden = Part<DiaryContentsEntry>("Hidden", "2");
        Host.Set(hidden, "contents", "Later.");
        // This entry has objectives but no contents text, so its row reads only "Call Ana".
        DiaryContentsEntry todo = Part<DiaryContentsEntry>("Todo", "3");
        DiaryObjective call = Part<DiaryObjective>("Call", "3");
        Host.Set(call, "description", "Call Ana");
        todo.Objectives.Add(call);
        todo.Active = true;
        DiaryEntry entry = Build.Child("Case", null).AddComponent<DiaryEntry>();
        Host.Set(entry, "documentName", "The case");
        entry.ContentsEntries.AddRange(new[] { found, hidden, todo });
    }

    static void Open()
    {
        Click("diaryButton");
        RunUntil(() => Find<DiaryViewer>().GetComponent<CanvasGroup>().interactable);
    }

    static string[] Shown<T>() where T : Component
    {
        // Gives one string for each T under the viewer, its child texts joined with "|". For
        // example, the Found row gives "The body was found at dawn.|Find the knife|Ask about the
        // debt".
        return Find<DiaryViewer>().GetComponentsInChildren<T>()
            .Select(c => string.Join("|", c.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
    }

    [Fact]
    public void TheDiaryShowsItsDocumentsActiveTextsAndObjectives()
    {
        StartGame();
        // The null is present only while the viewer opens. The single document row shows that it
        // is skipped. Removing it keeps later opens and saves free of it.
        Diary.Instance.Entries.Add(null);
        Open();
        Diary.Instance.Entries.Remove(null);

        Assert.Single(Shown<DiaryEntryInstance>());
        Assert.Equal("The case", Find<DiaryEntryInstance>().DocumentName.text);
        Assert.Equal(new[] { "The body was found at dawn.|Find the knife|Ask about the debt", "Call Ana" }, Shown<DiaryContentsInstance>());
        // In order: Knife is completed, while Motive and Call are not.
        Assert.Equal(new[] { "completedImage", "notCompletedImage", "notCompletedImage" },
            Find<DiaryViewer>().GetComponentsInChildren<DiaryObjectiveInstance>().Select(o => o.GetComponentInChildren<Image>().sprite.name));

        Click("Diary Exit");
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        hidden.Active = true;
        Open();
        Assert.Single(Shown<DiaryEntryInstance>());
        // Once Hidden is active, the same single document shows three contents rows.
        Assert.Equal(3, Shown<DiaryContentsInstance>().Length);
    }

    [Fact]
    public void ActiveAndCompletedStatesAreSavedAndRestored()
    {
        StartGame();
        // Saveables are collected first, so the parts built after scene start are in the save.
        DryData.Instance.CollectSaveables();
        DrySaveData save = DryData.Instance.SaveFromAppToData();
        // Every flag is flipped after the save, so each assert below can only pass if Load
        // restored it.
        found.Active = false;
        hidden.Active = true;
        knife.Completed = false;

        foreach (string id in new[] { "Found.Entry.1", "Hidden.Entry.2", "Knife.Objective.1" })
            DryData.Saveables[id].Load(save.dataBags[Array.IndexOf(save.ids, id)]);
        Assert.True(found.Active);
        Assert.False(hidden.Active);
        Assert.True(knife.Completed);
    }
}
