/*
 * Drives the save slots in the options menu: selecting a slot, then saving over it, loading it or
 * deleting it. Select fires a slot's button the way a click would. Each test first makes one save
 * through SaveTests.Start and SaveNew.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveSlotTests : GameTest
{
    static void Select(SavedGameButton slot)
    {
        slot.Button.onClick.Invoke();
    }

    [Fact]
    public void SavingOverTheSelectedSlotRewritesItsFile()
    {
        SaveTests.Start(Scenes.Game);
        SaveTests.SaveNew();
        SavedGameButton slot = SaveTests.Slots()[0];
        Find<DryChart>().SetIntegerVariable("clues", 5);
        Select(slot);
        Click("saveButton");
        // The slot's in-memory data shows clues 5 before anything is read back, and one frame
        // later the listing is checked.
        RunUntil(() => slot.SaveData.charts[0].intVariables[0].value == 5);
        Host.Frame();

        Assert.Single(SaveTests.Slots());
        // Overwriting keeps one slot and one .dd file, at the slot's own path.
        Assert.Equal(new[] { slot.SaveName }, Directory.GetFiles(DataPath, "*.dd"));
        bool read = false;
        // Reading back through LoadFromFileToData checks the new value on disk, not only in the
        // slot.
        DryData.Instance.StartCoroutine(DryData.Instance.LoadFromFileToData(slot.SaveName, data => read = data.charts[0].intVariables[0].value == 5));
        RunUntil(() => read);
    }

    [Fact]
    public void LoadingTheSelectedSlotBringsItsGameBack()
    {
        SaveTests.Start(Scenes.Game);
        Find<DryChart>().SetIntegerVariable("clues", 2);
        SaveTests.SaveNew();
        Find<DryChart>().SetIntegerVariable("clues", 8);
        Select(SaveTests.Slots()[0]);
        Click("loadButton");
        // Loading resumes in the game at Start with the saved clues value 2, not the later 8.
        RunUntil(() => SaveTests.InGameAt("Start") && SaveTests.Clues() == 2);
    }

    [Fact]
    public void DeleteTakesTwoPressesAndLeavingTheButtonDisarmsIt()
    {
        SaveTests.Start(Scenes.Game);
        SaveTests.SaveNew();
        SavedGameButton slot = SaveTests.Slots()[0];
        Select(slot);
        Click("deleteButton");
        // Leaving the button disarms it, so the next press only arms it again and the file stays.
        Find<DeleteButton>().OnPointerExit(null);
        Click("deleteButton");
        Host.Frame();
        Assert.True(File.Exists(slot.SaveName));

        Click("deleteButton");
        Host.Frame();
        Assert.False(File.Exists(slot.SaveName));
        Assert.Empty(SaveTests.Slots());
    }

    [Fact]
    public void LoadAndDeleteWithNothingSelectedDoNothing()
    {
        SaveTests.Start(Scenes.Game);
        SaveTests.SaveNew();
        // Picking the add-save entry leaves no saved slot selected, so load and delete have
        // nothing to act on.
        Click("addSaveButtonPrefab(Clone)");
        Click("loadButton");
        Click("deleteButton");
        Click("deleteButton");
        Host.Run(1);
        Assert.Single(Directory.GetFiles(DataPath, "*.dd"));
        Assert.Single(SaveTests.Slots());
        // Neither routine leaves a log line, which would name LoadRoutine or OnDeleteSelected.
        Assert.DoesNotContain(Host.Log, line => line.Contains("LoadRoutine") || line.Contains("OnDeleteSelected"));
    }
}
