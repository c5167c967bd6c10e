/*
 * The game's start-up flow is driven through the registered scenes: the logos intro and its skip
 * rules, the title's New Game load, alternative loads, a second loader, stored settings, and
 * DryProxy defaults. Tests load a scene and then advance the host clock, waiting with RunUntil
 * where the timing is not fixed. PlayerPrefs, the host log and the data folder are read back to
 * see what each step stored, loaded or saved.
 */
using System.IO;
using System.Linq;
using Fungus;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    /// <summary>
    /// Reads the intro's private blackScreenGroup, whose alpha shows whether a skip fade has begun.
    /// </summary>
    static CanvasGroup Black(LogosIntro intro)
    {
        return Screens.Get<CanvasGroup>(intro, "blackScreenGroup");
    }

    /// <summary>
    /// The tests treat each "Saveables collected" log line as one scene load.
    /// </summary>
    static int Loads()
    {
        return Host.Log.Count(line => line == "Saveables collected");
    }

    [Fact]
    public void TheFirstIntroPlaysToItsEndWithoutSkipThenTheTitle()
    {
        Scenes.Register();
        Host.LoadScene(Scenes.Intro);
        LogosIntro intro = Find<LogosIntro>();
        Host.Run(7f);
        // On a first viewing, Submit at seven seconds must not skip: the black screen stays clear
        // and the cursor stays hidden.
        Host.Press("Submit");
        Host.Run(1f);

        Assert.Equal(0f, Black(intro).alpha);
        Assert.False(DryStatic.Instance.Cursor.gameObject.activeSelf);
        // The default of -1 separates an unset key from a stored 0, so this shows that the intro
        // stored "not seen" at start.
        Assert.Equal(0, PlayerPrefs.GetInt("introSeen", -1));

        RunUntil(() => Build.Button("New Game") != null);
        // Reaching the title only after ten seconds confirms that the intro played to its end.
        Assert.True(Host.Time > 10f);
        Assert.Equal(1, PlayerPrefs.GetInt("introSeen"));
        Assert.True(DryStatic.Instance.Cursor.gameObject.activeSelf);
    }

    [Fact]
    public void ASeenIntroSkipsAfterItsFirstFramesAndLoadsTheTitleOnce()
    {
        PlayerPrefs.SetInt("introSeen", 1);
        Scenes.Register();
        Host.LoadScene(Scenes.Intro);
        LogosIntro intro = Find<LogosIntro>();
        Host.Run(5f);
        // A Mouse0 press at five seconds does not start the skip fade.
        Host.Press("Mouse0");
        Host.Run(1f);
        Assert.Equal(0f, Black(intro).alpha);

        Host.Run(2f);
        Host.Press("Submit");
        Host.Run(1f);
        // Submit at eight seconds starts the fade, and after one second the alpha is above 0.3.
        Assert.True(Black(intro).alpha > 0.3f);

        RunUntil(() => Build.Button("New Game") != null);
        Host.Run(3f);
        // Two loads, the intro and the title, mean the skip did not load the title a second time.
        Assert.Equal(2, Loads());
    }

    [Fact]
    public void NewGameFadesTheMusicAndStartsTheGameChartBehindTheBlackScreen()
    {
        Scenes.Start(Scenes.Title);
        var theme = new AudioClip { name = "Theme" };
        // Giving the clip a 60-second length keeps the theme playing through the fade.
        Host.Set(theme, "m_Length", 60f);
        DryAudio.Instance.PlayMusic(theme, 0, 1, true);
        AudioSource music = DryAudio.Instance.PlayingAudioList[0].Source;
        GameObject black = Screens.Get<RectTransform>(DryLoading.Instance, "blackScreen").gameObject;

        Click("New Game");
        Host.Run(0.8f);
        Assert.Equal(1f, black.GetComponent<CanvasGroup>().alpha);
        Assert.True(Screens.Get<RectTransform>(DryLoading.Instance, "ripple").gameObject.activeSelf);
        // At 0.8 seconds the black screen is fully up and the music volume is partway through its
        // fade.
        Assert.InRange(music.volume, 0.2f, 0.6f);

        RunUntil(() => DryState.IsAvailable);
        // The game state is ready before the black screen is hidden, so the chart starts behind
        // it.
        Assert.True(black.activeSelf);
        RunUntil(() => !black.activeSelf);
        Assert.Contains("DRY.LOG", DryData.Saveables.Keys);
        // Starting a new game writes exactly one autosave file.
        RunUntil(() => Directory.GetFiles(DataPath, "Autosave*.dd").Length == 1);
        Host.Run(1f);
        Assert.Empty(DryAudio.Instance.PlayingAudioList);
    }

    [Fact]
    public void TheAlternativeLoadStartsTheAlternativeChartAtItsBlock()
    {
        Scenes.Start(Scenes.Title);
        DryChart other = null;
        bool ran = false;
        Host.RegisterScene(3, () =>
        {
            GameScene.Create();
            DryState state = Build.Find<DryState>();
            other = GameScene.Chart("Other", Scenes.Canvas("Other Canvas"), GameScene.Place("Dock", "Dock"));
            Block block = GameScene.Block(other, "Alternative");
            GameScene.Add<InvokeEvent>(block).invoke.AddListener(() => ran = true);
            // The new chart is appended after the scene's first chart, so DryState knows both
            // charts.
            Host.Set(state, "charts", new[] { Screens.Get<System.Collections.Generic.List<DryChart>>(state, "charts")[0], other });
            Host.Set(state, "alternativeBlock", block);
            Host.Set(state, "alternativeChart", other);
        });

        DryLoading.Instance.LoadSceneAlternative(3);
        RunUntil(() => ran);
        Assert.Same(other, DryState.ActiveChart);
        // An alternative load starts no starting block and writes no autosave.
        Assert.Null(DryState.Instance.StartingBlock);
        Host.Run(3f);
        Assert.Empty(Directory.GetFiles(DataPath, "Autosave*.dd"));
    }

    [Fact]
    public void ALoaderInALaterSceneGivesWayBeforeBuildingItsTweens()
    {
        Scenes.Start(Scenes.Title);
        DryLoading first = DryLoading.Instance;
        // Scene 3 contains only a second DryLoading object, which must give way to the loader
        // already running.
        Host.RegisterScene(3, () => Build.Child("Loading Copy", null).AddComponent<DryLoading>());

        first.LoadScene(3);
        // Two loads and a hidden black screen mean that the load into scene 3 completed.
        RunUntil(() => Loads() == 2 && !Screens.Get<RectTransform>(first, "blackScreen").gameObject.activeSelf);
        Assert.Same(first, DryLoading.Instance);
        Assert.Single(Object.FindObjectsOfType<DryLoading>());
        Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
    }

    [Fact]
    public void MissingSettingsTakeTheirDefaultsAndStoredOnesAreRead()
    {
        Scenes.Start(Scenes.Title);
        DryData data = DryData.Instance;
        Assert.True(data.Autosave && !data.NewGamePlus && !data.BeAGoodCitizen && !data.IntroSeen);
        // Reading a missing autosave setting stores its default of 1 in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("autosave"));
        Assert.Equal(1, data.GraphicsQuality);
        Assert.Equal(1f, DryAudio.Instance.MusicVolume, 3);
        Assert.Contains("DRY.DATA", DryData.Saveables.Keys);

        PlayerPrefs.SetInt("autosave", 0);
        PlayerPrefs.SetInt("newGamePlus", 1);
        PlayerPrefs.SetInt("beAGoodCitizen", 1);
        PlayerPrefs.SetInt("graphicsQuality", 2);
        PlayerPrefs.SetFloat("musicVolume", 0.3f);
        PlayerPrefs.SetFloat("sfxVolume", 0.6f);
        // Host.Reset clears the scene but not PlayerPrefs, so the next start reads the values set
        // above.
        Host.Reset();
        Scenes.Start(Scenes.Title);

        data = DryData.Instance;
        Assert.True(!data.Autosave && data.NewGamePlus && data.BeAGoodCitizen);
        Assert.Equal(2, data.GraphicsQuality);
        Assert.Equal(0.3f, DryAudio.Instance.MusicVolume, 3);
        Assert.Equal(0.6f, DryAudio.Instance.SFXVolume, 3);
    }

    [Fact]
    public void AnEmptyEntryFallsBackToTheFirstEntryOfItsType()
    {
        Scenes.Start(Scenes.Game);
        DryProxy proxy = DryProxy.Instance;
        DryMenu menu = Find<DryMenu>();
        Assert.Same(menu, proxy.DefaultFor<DryMenu>().entry);
        Assert.All(Object.FindObjectsOfType<DryProxy>().Where(p => p != proxy), p => Assert.Equal(DryProxy.Scope.Local, p.ProxyScope));
        // SettingsMenu has no default, and adding an empty entry for it still gives null.
        Assert.Null(proxy.DefaultFor<SettingsMenu>());
        proxy.Entries.Add(new DryProxy.TypeEntries(typeof(SettingsMenu)));
        Assert.Null(proxy.DefaultFor<SettingsMenu>());

        RunUntil(() => menu.GetComponent<CanvasGroup>().interactable);
        Block hide = GameScene.Block(DryState.ActiveChart, "Hide Menu");
        Host.Set(GameScene.Add<MenuOptions>(hide), "type", MenuOptions.Type.Hide);
        bool done = false;
        // The hide block runs from command 0, and the callback marks that it ended.
        DryState.ActiveChart.ExecuteBlock(hide, 0, () => done = true);
        RunUntil(() => done);
        Assert.False(menu.GetComponent<CanvasGroup>().interactable);
    }
}
