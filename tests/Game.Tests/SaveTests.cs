/*
 * Round-trips a game through save files and checks how loading copes with bad input. Content
 * builds a game scene holding one of each piece of state a save keeps. Start registers Content as
 * the game scene's builder, sets the autosave preference, then loads Intro and the wanted scene.
 * SaveNew saves through the options menu, and Slots, Clues and InGameAt read back the listing, the
 * clues variable and the running block. Host.Reset between a save and a load stands for a new run,
 * so only what reached the file can come back. Other tests feed broken files, foreign objects,
 * missing saveables and failing writes.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Fungus;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// The game scene with what a save keeps: an item, a decision, variables, a second place, music,
    /// a later checkpoint, an area, a dialog option, an item reaction, a character, a diary objective.
    /// </summary>
    static void Content()
    {
        GameScene.Create();
        DryChart chart = Build.Find<DryChart>();
        // A Key that Resources.Load already finds is reused; otherwise one is registered under the
        // same path.
        var key = Resources.Load("Items/Key") as Item;
        if (key == null) Host.RegisterResource("Items/Key", key = new Item { name = "Key" });
        Build.Find<Decisions>().DecisionsList.Add(new Decision { name = "Helped" });
        Var<IntegerVariable>(chart, "clues", VariableScope.Public);
        Var<BooleanVariable>(chart, "met", VariableScope.Public);
        // secret is private, so the round trip can show that private variables are not restored.
        Var<IntegerVariable>(chart, "secret", VariableScope.Private);
        GameScene.Add<WaitInput>(GameScene.Block(chart, "Later"));
        GameScene.Add<Fork>(GameScene.Block(chart, "Choose"));
        Host.Set(Build.Find<DryMusic>(), "musicTracks", new[] { new AudioClip { name = "Theme" } });
        Build.Find<Locations>().LocationsList.Add(new Locations.LocationInfo { location = GameScene.Place("Harbour", "Harbour") });

        Background background = Build.Find<Background>();
        InspectableArea area = Build.Child("Area", background.transform).AddComponent<InspectableArea>();
        // The area's block lives on the background's own flowchart, not on the chart.
        area.Block = GameScene.Block(background.GetComponent<Flowchart>(), "Door");
        area.Position = (RectTransform)Build.Child("Door", background.transform).transform;
        background.InspectableAreas.Add(area);

        chart.DialogOptions.gameObject.AddComponent<DialogOption>().Block = GameScene.Block(chart, "Ask");
        var reaction = new ItemReactions.ItemReaction();
        Host.Set(reaction, "item", key);
        chart.ItemReactions.Reactions.Add(reaction);
        GameScene.Block(chart, "Show");

        // The portrait prefab carries a StageCharacter and a SkeletonAnimation, and Ann points at
        // it, so the stage can show her in the main test.
        GameObject portrait = Build.Prefab("Ann Portrait");
        portrait.AddComponent<StageCharacter>();
        portrait.AddComponent<Spine.Unity.SkeletonAnimation>();
        AnimatedCharacter ann = Build.Child("Ann", null).AddComponent<AnimatedCharacter>();
        Host.Set(ann, "characterPrefab", portrait);
        Host.Set(Build.Child("Goal", null).AddComponent<DiaryObjective>(), "identifier", "find");
    }

    static void Var<T>(Flowchart chart, string key, VariableScope scope) where T : Variable
    {
        // The variable lives on the flowchart's object, and its key and scope are written as
        // serialized fields.
        T v = chart.gameObject.AddComponent<T>();
        Host.Set(v, "key", key);
        Host.Set(v, "scope", scope);
    }

    /// <summary>
    /// Starts the game at a scene (as Scenes.Start does), with the test's content in the game scene.
    /// </summary>
    internal static void Start(int scene, bool autosave = false)
    {
        // This is written before any scene loads; with the default false, starting the game writes
        // no autosave, which the tests counting .dd files rely on.
        PlayerPrefs.SetInt("autosave", autosave ? 1 : 0);
        Scenes.Register();
        Host.RegisterScene(Scenes.Game, Content);
        Host.LoadScene(Scenes.Intro);
        // Intro always loads first, then the target scene when it differs.
        if (scene != Scenes.Intro) Host.LoadScene(scene);
        Host.Frame();
    }

    internal static SavedGameButton[] Slots()
    {
        // The add-save entry is a SavedGameButton with an empty SaveName, so filtering it out
        // leaves only real slots.
        return Object.FindObjectsOfType<SavedGameButton>().Where(s => s.SaveName != "").ToArray();
    }

    internal static int Clues()
    {
        return ((IntegerVariable)Build.Find<DryChart>().GetVariable("clues")).Value;
    }

    internal static bool InGameAt(string block)
    {
        // True only while the game scene is active and the named block is executing, which is
        // where a load resumes.
        return SceneManager.GetActiveScene().buildIndex == Scenes.Game && Build.Find<DryChart>().FindBlock(block).IsExecuting();
    }

    /// <summary>
    /// Saves from the game's options to a new slot.
    /// </summary>
    internal static void SaveNew()
    {
        // The count of existing files lets the waits tell first that the listing has loaded, then
        // that exactly one slot was added.
        int files = Directory.GetFiles(Application.persistentDataPath, "*.dd").Length;
        Click("optionsButton");
        RunUntil(() => Slots().Length == files);
        Click("addSaveButtonPrefab(Clone)");
        Click("saveButton");
        RunUntil(() => Slots().Length == files + 1);
    }

    [Fact]
    public void AGameSavedInOneRunLoadsInTheNext()
    {
        Start(Scenes.Game);
        DryChart chart = Find<DryChart>();
        // Each value set below has a matching assertion after the reload.
        Inventory.Instance.Items.Add(Resources.LoadAll<Item>("")[0]);
        Decisions.Instance.DecisionsList[0].Made = true;
        chart.SetIntegerVariable("clues", 3);
        chart.SetBooleanVariable("met", true);
        chart.SetIntegerVariable("secret", 9);
        chart.Checkpoint = chart.FindBlock("Later");
        chart.PlayingMusic = DryMusic.Instance.MusicTracks[0];
        chart.MusicVolume = 0.5f;
        Locations.Instance.LocationsList[1].visitable = true;
        Locations.Instance.CanTravel = true;
        chart.Location = Locations.Instance.LocationsList[1].location;
        chart.Background.Version = "night";
        chart.Background.InspectableAreas[0].Investigated = true;
        chart.DialogOptions.Options[0].Done = true;
        chart.ItemReactions.Reactions[0].Block = chart.FindBlock("Show");
        DryTutorials.Instance.TutorialsActive = true;
        DryData.Instance.GamePlusGame = true;
        Find<DiaryObjective>().Completed = true;
        // Ann is put on stage at Positions[0], named Left, playing "talk", with zero fade and move
        // times so one frame settles her.
        chart.Stage.RunAnimatedPortraitCommand(new AnimatedPortrait.AnimatedPortraitOptions(true) { character = Find<AnimatedCharacter>(),
            display = DisplayType.Show, animationName = "talk", toPosition = chart.Stage.Positions[0], fadeDuration = 0, moveDuration = 0 }, () => { });
        Host.Frame();
        SaveNew();
        // The save file name is Save followed by fourteen digits.
        Assert.Matches(@"/Save\d{14}\.dd$", Directory.GetFiles(DataPath, "Save*.dd").Single());

        // Host.Reset drops the running game, so the title below lists only what is on disk.
        Host.Reset();
        Start(Scenes.Title);
        Click("Options");
        RunUntil(() => Slots().Length == 1);
        Assert.Equal("Chapter 1: Square", Slots()[0].SaveNameText.text);
        // The slot shows the chapter name, a 128-pixel-wide screenshot and a date such as
        // year/month/day - h:m:s.
        Assert.Equal(128, Slots()[0].SaveImage.sprite.texture.width);
        Assert.Matches(@"^\d{4}/\d+/\d+ - \d+:\d+:\d+$", Slots()[0].Date.text);
        Click("loadButton");
        // The load resumes at the checkpoint block Later rather than at Start.
        RunUntil(() => InGameAt("Later"));

        chart = Find<DryChart>();
        Assert.Equal("Key", Inventory.Instance.Items.Single().name);
        Assert.True(Decisions.Instance.DecisionsList[0].Made);
        Assert.Equal(3, Clues());
        Assert.True(((BooleanVariable)chart.GetVariable("met")).Value);
        // The private variable comes back at its default 0, while the public ones keep 3 and true.
        Assert.Equal(0, ((IntegerVariable)chart.GetVariable("secret")).Value);
        Assert.Equal("Theme", chart.PlayingMusic.name);
        Assert.Equal(0.5f, chart.MusicVolume);
        Assert.True(Locations.Instance.LocationsList[1].visitable && Locations.Instance.CanTravel);
        Assert.Equal("Harbour", chart.Location.name);
        Assert.Equal("Chart OptionsMenuHandler", chart.OptionsHandler.HandlerName);
        Assert.Equal("night", chart.BackgroundObject.AnimationName);
        Assert.True(chart.Background.InspectableAreas[0].Investigated);
        Assert.True(chart.DialogOptions.Options[0].Done);
        Assert.Equal("Show", chart.ItemReactions.Reactions[0].Block.BlockName);
        Assert.True(DryTutorials.Instance.TutorialsActive && DryData.Instance.GamePlusGame);
        Assert.True(Find<DiaryObjective>().Completed);
        AnimatedCharacter ann = chart.Stage.AnimatedCharactersOnStage.Single();
        Assert.Equal("talk", ann.State.animation);
        Assert.Equal("Left", ann.State.position.name);
    }

    [Fact]
    public void UnreadableSavesAndScenesOutsideTheBuildAreNotListed()
    {
        Start(Scenes.Game);
        SaveNew();
        DrySaveData data = DryData.Instance.SaveFromAppToData();
        // Scene 7 is outside the build, so this otherwise well-formed save must still be left out
        // of the listing.
        data.activeScene = 7;
        bool written = false;
        DryData.Instance.StartCoroutine(DryData.Instance.Save(data, DataPath + "/Far.dd", () => written = true));
        RunUntil(() => written);
        File.WriteAllText(DataPath + "/Broken.dd", "not a save");
        // Planted.dd holds another serializable type, so listing the folder tries it as a save
        // too.
        Plant();

        Host.Reset();
        Start(Scenes.Title);
        Click("Options");
        RunUntil(() => Slots().Length > 0);
        Host.Frame();
        // Of the four .dd files, only the one made by SaveNew is listed.
        Assert.StartsWith(DataPath + "/Save", Slots().Single().SaveName);
        Assert.Contains(Host.Log, line => line.Contains("inexistend scene"));
        // A count of 0 shows the foreign object was never rebuilt from its file.
        Assert.Equal(0, Planted.Built);
    }

    /// <summary>
    /// An object of another kind than a save, which counts the times it is built from a file.
    /// </summary>
    [System.Serializable]
    public class Planted
    {
        /// <summary>
        /// Static, so the count does not depend on which instance the formatter creates; Plant
        /// resets it.
        /// </summary>
        public static int Built;

        /// <summary>
        /// Runs each time a Planted has been rebuilt from a serialized stream.
        /// </summary>
        [OnDeserialized]
        void Read(StreamingContext context) { Built++; }
    }

    void Plant()
    {
        Planted.Built = 0;
        // BinaryFormatter writes a Planted into a .dd file in the data folder.
        using (FileStream file = File.Create(DataPath + "/Planted.dd")) new BinaryFormatter().Serialize(file, new Planted());
    }

    [Fact]
    public void ABrokenFileOrOneOfOtherObjectsLoadsAsNoSave()
    {
        Start(Scenes.Game);
        File.WriteAllText(DataPath + "/Broken.dd", "not a save");
        Plant();
        foreach (string name in new[] { "Broken", "Planted" })
        {
            bool read = false;
            // data starts non-null, so Assert.Null proves the callback ran and handed back null.
            DrySaveData data = new DrySaveData();
            DryData.Instance.StartCoroutine(DryData.Instance.LoadFromFileToData(DataPath + "/" + name + ".dd", d => (data, read) = (d, true)));
            RunUntil(() => read);
            Assert.Null(data);
        }
        Assert.Equal(0, Planted.Built);
    }

    [Fact]
    public void ASaveableMissingFromTheSceneOnlyWarns()
    {
        Start(Scenes.Game);
        Find<DryChart>().SetIntegerVariable("clues", 4);
        DrySaveData data = DryData.Instance.SaveFromAppToData();
        // An id with no matching object and an empty bag are appended together, keeping ids and
        // dataBags the same length.
        data.ids = data.ids.Append("Gone").ToArray();
        data.dataBags = data.dataBags.Append(new DataBag()).ToArray();
        Find<DryChart>().SetIntegerVariable("clues", 1);
        DryData.Instance.StartCoroutine(DryData.Instance.Load(data));
        // The load still restores clues to 4 despite the unknown id and only logs a warning.
        RunUntil(() => InGameAt("Start") && Clues() == 4);
        Assert.Contains("Warning: Failed to find saveable Gone", Host.Log);
    }

    static Block SaveBlock(bool onlyIfAutosave)
    {
        Block block = GameScene.Block(Find<DryChart>(), "Save");
        Host.Set(GameScene.Add<SaveGame>(block), "onlyIfAutosave", onlyIfAutosave);
        return block;
    }

    [Fact]
    public void SaveGameContinuesOnceTheFileIsWritten()
    {
        Start(Scenes.Game);
        Block block = SaveBlock(false);
        string[] whenDone = null;
        // The completion callback takes the file list at the moment the block ends, so an Autosave
        // file there shows the write finished first.
        block.GetFlowchart().ExecuteBlock(block, 0, () => whenDone = Directory.GetFiles(DataPath, "Autosave*.dd"));
        RunUntil(() => whenDone != null);
        Assert.Single(whenDone);
        Assert.Matches(@"/Autosave\d{14}\.dd$", whenDone[0]);
        Assert.True(new FileInfo(whenDone[0]).Length > 0);
    }

    [Fact]
    public void AnAutosaveThatCannotBeWrittenKeepsTheLastSaveAndGoesOn()
    {
        Start(Scenes.Game, true);
        // With autosave on, starting the game writes an autosave, and a non-empty CurrentSave name
        // shows it is done.
        RunUntil(() => DryData.Instance.CurrentSave.Name != "");
        string autosave = Directory.GetFiles(DataPath, "Autosave*.dd").Single();
        DryData.SaveState saved = DryData.Instance.CurrentSave;
        File.Delete(autosave);
        // A directory at the autosave's path makes the write there fail.
        Directory.CreateDirectory(autosave);
        Block block = SaveBlock(false);
        bool done = false;
        block.GetFlowchart().ExecuteBlock(block, 0, () => done = true);
        RunUntil(() => done);
        // CurrentSave is still the same object and a warning naming the path is logged, yet the
        // block still finishes.
        Assert.Same(saved, DryData.Instance.CurrentSave);
        Assert.Contains(Host.Log, line => line.StartsWith("Warning: ") && line.Contains(autosave));
    }

    [Fact]
    public void SaveGameOnlyIfAutosaveWithAutosaveOffContinuesWithoutSaving()
    {
        Start(Scenes.Game);
        Block block = SaveBlock(true);
        bool done = false;
        block.GetFlowchart().ExecuteBlock(block, 0, () => done = true);
        // With autosave off the block finishes within one frame and no file is written.
        Host.Frame();
        Assert.True(done);
        Assert.Empty(Directory.GetFiles(DataPath, "*.dd"));
    }
}
