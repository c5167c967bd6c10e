/*
 * Checks the dialogue log. Lines said by a character are listed with the speaker's name and
 * colour, and a narrated line is not. The log is saved and loaded with the game, and its save
 * keeps only the newest fifty entries. The localization file is replaced with a small table, so
 * the log text comes from known strings.
 */
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LogTests : GameTest
{
    const string Lines = "Key,Description,Standard,it,en\nSAY.Chart.50,,Hi,Ciao,Hi {color=red}you{/color} {dd=x}there{/dd}\nSAY.Chart.51,,Rain.,Pioggia.,Rain.\n";

    static AnimatedCharacter Cast()
    {
        var ana = Build.Child("Ana", null).AddComponent<AnimatedCharacter>();
        Host.Set(ana, "nameText", "ANA");
        Host.Set(ana, "nameColor", new Color(1f, 0f, 0f, 1f));
        return ana;
    }

    /// <summary>
    /// The game scene at the hub, with Ana in it (also when a save loads it again), and the lines'
    /// texts in the localization.
    /// </summary>
    static AnimatedCharacter StartGame()
    {
        Scenes.Start(Scenes.Game);
        // The builder makes a later load of the game scene create Ana again. It is registered
        // after the first start, so in that scene Ana comes from the Cast call at the end.
        Host.RegisterScene(Scenes.Game, () => { GameScene.Create(); Cast(); });
        Host.Set(Find<Localization>(), "localizationFile", new TextAsset(Lines));
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        return Cast();
    }

    /// <summary>
    /// Ana says line 50, then a narrator (no character) says line 51; the player clicks through.
    /// </summary>
    static void Talk(AnimatedCharacter ana)
    {
        Block talk = GameScene.Block(DryState.ActiveChart, "Talk");
        foreach (int id in new[] { 50, 51 })
        {
            DrySay say = GameScene.Add<DrySay>(talk);
            say.ItemId = id;
            Host.Set(say, "character", id == 50 ? ana : null);
            Host.Set(say, "storyText", "Line " + id);
        }
        bool done = false;
        DryState.ActiveChart.ExecuteBlock(talk, 0, () => done = true);
        Host.Run(1f);
        // The dialog shows the command's story text, not the localized line.
        Assert.Equal("Line 50", DryState.ActiveChart.DefaultDryDialog.GetComponentInChildren<Text>().text);
        // The first Submit moves on to the narrator line; after the second, the block's callback
        // is seen set two frames later.
        Host.Press("Submit");
        Host.Run(1f);
        Assert.False(done);
        Host.Press("Submit");
        Host.Frame();
        Host.Frame();
        Assert.True(done);
    }

    static string[] Entries()
    {
        // One string per entry: its texts joined with colons.
        return Find<DryLog>().GetComponentsInChildren<LogEntry>()
            .Select(e => string.Join(":", e.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
    }

    [Fact]
    public void SpokenLinesAreListedWithTheirSpeakerInTheLog()
    {
        Talk(StartGame());

        Click("logButton");
        RunUntil(() => Find<DryLog>().GetComponent<CanvasGroup>().interactable);
        // Only Ana's line is listed, with the en text's brace tags removed, and the first text
        // takes her name colour.
        Assert.Equal(new[] { "ANA:Hi you there" }, Entries());
        Assert.Equal(new Color(1f, 0f, 0f, 1f), Find<LogEntry>().GetComponentInChildren<Text>().color);

        Click("Log Exit");
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        Assert.False(Find<DryLog>().GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void TheLogIsSavedAndRestoredWithTheGame()
    {
        Talk(StartGame());
        DrySaveData save = DryData.Instance.SaveFromAppToData();

        // After a reload the log is empty until the saved DRY.LOG bag, found by its id, is loaded.
        Host.LoadScene(Scenes.Game);
        Host.Frame();
        Assert.Empty(Entries());
        DryData.Instance.CollectSaveables();
        DryData.Saveables["DRY.LOG"].Load(save.dataBags[System.Array.IndexOf(save.ids, "DRY.LOG")]);
        Assert.Equal(new[] { "ANA:Hi you there" }, Entries());
    }

    [Fact]
    public void SavingKeepsTheLast50EntriesAndLoadingSkipsEmptyOnes()
    {
        StartGame();
        DryLog log = Find<DryLog>();
        for (int i = 0; i < 52; i++)
        {
            LogEntry entry = DryLog.CreateEntry();
            entry.CharacterName = "Ana";
            entry.StringID = "S" + i;
        }

        log.Save(out DataBag bag);
        // The logs value holds each entry as name:id, with entries joined by slashes.
        string[] saved = bag.values[bag.keys.IndexOf("logs")].Split('/');
        Assert.Equal(50, saved.Length);
        // Of the 52 entries the two oldest are dropped, so the save starts at S2.
        Assert.Equal("Ana:S2", saved[0]);

        // Loading a single empty entry adds nothing and leaves the 52 existing entries in place.
        log.Load(new DataBag { keys = { "logs" }, values = { "" } });
        Assert.Equal(52, log.GetComponentsInChildren<LogEntry>().Length);
    }
}
