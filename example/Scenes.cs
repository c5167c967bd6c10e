using System;
using System.Collections.Generic;
using System.IO;
using Fungus;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The scenes of the build, made with the game's own classes: 0 the logos intro with the services
/// that live through the whole game, 1 the title, 2 a game scene.
/// </summary>
public static class Scenes
{
    public const int Intro = 0, Title = 1, Game = 2;

    public static void Register()
    {
        Host.RegisterScene(Intro, BuildIntro);
        Host.RegisterScene(Title, BuildTitle);
        Host.RegisterScene(Game, GameScene.Create);
    }

    /// <summary>
    /// Starts the game at a scene, as a player who has been through the intro would find it: the
    /// services of scene 0 stay, the scene is loaded and its first frame has run.
    /// </summary>
    public static void Start(int scene)
    {
        Register();
        Host.LoadScene(Intro);
        if (scene != Intro) Host.LoadScene(scene);
        Host.Frame();
    }

    static void BuildIntro()
    {
        DryLoading loader = Services();
        LogosIntro intro = Build.Make<LogosIntro>("Logos Intro", Canvas("Intro Canvas"));
        intro.gameObject.AddComponent<AudioSource>();
        Host.Set(intro, "loader", loader);
        Screens.Get<CanvasGroup>(intro, "blackScreenGroup").alpha = 0;
    }

    public static Transform Canvas(string name)
    {
        GameObject go = Build.Child(name, null);
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>();
        return go.transform;
    }

    /// <summary>
    /// The persistent root: DryStatic with the inventory, the event system, the localization, the
    /// services and the camera, and the loading overlay and cursor on its canvas.
    /// </summary>
    static DryLoading Services()
    {
        // A new run of the game starts with the mixer's own levels.
        Build.Mixer = new AudioMixer();
        GameObject hoverLabel = Build.Prefab("HoverLabel");
        Build.Child("Label", hoverLabel.transform).AddComponent<Text>();

        var root = new GameObject("Persistent");
        root.AddComponent<Inventory>();

        GameObject events = Build.Child("Event System", root.transform);
        events.AddComponent<EventSystem>();
        events.AddComponent<StandaloneInputModule>();

        var localization = Build.Child("Localization", root.transform).AddComponent<Localization>();
        Host.Set(localization, "localizationFile", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.csv"))));

        GameObject services = Build.Child("Services", root.transform);
        services.AddComponent<DryData>();
        Build.Fill(services.AddComponent<DryAudio>());
        DryLocalization language = services.AddComponent<DryLocalization>();
        DryAchievements achievements = services.AddComponent<DryAchievements>();
        Host.Set(achievements, "steam", services.AddComponent<SteamManager>());
        Host.Set(achievements, "gog", services.AddComponent<GalaxyManager>());
        DryProxy proxy = services.AddComponent<DryProxy>();
        Host.Set(proxy, "scope", DryProxy.Scope.Global);

        GameObject cameraObject = Build.Child("Camera", root.transform);
        cameraObject.AddComponent<Camera>().orthographicSize = 540;
        // The image effects stay off until an effect or a dialog turns them on.
        cameraObject.AddComponent<GlitchEffect>().enabled = false;
        cameraObject.AddComponent<BlackWhiteEffect>().enabled = false;
        ScreenOverlay overlay = cameraObject.AddComponent<ScreenOverlay>();
        DryCamera dryCamera = Build.Fill(cameraObject.AddComponent<DryCamera>());
        Host.Set(dryCamera, "gamma", overlay);
        GameObject glitched = Build.Child("Background Glitch", cameraObject.transform);
        GlitchImage glitch = Build.Fill(glitched.AddComponent<GlitchImage>());
        Host.Set(glitch, "image", glitched.AddComponent<Image>());
        glitch.enabled = false;
        Host.Set(dryCamera, "backgroundGlitch", glitch);

        Transform canvas = Canvas("Persistent Canvas");
        canvas.SetParent(root.transform, false);
        DryLoading loading = Build.Make<DryLoading>("Loading", canvas);
        Host.Set(loading, "sceneToLoad", Title);
        DryCursor cursor = Build.Make<DryCursor>("Cursor", canvas);
        Host.Set(cursor, "colors", new List<Color> { Color.white, new Color(0.5f, 0.8f, 1f, 1f) });

        DryStatic dryStatic = root.AddComponent<DryStatic>();
        Host.Set(dryStatic, "achievements", achievements);
        Host.Set(dryStatic, "cursor", cursor);
        Host.Set(dryStatic, "localization", language);
        return loading;
    }

    /// <summary>
    /// The title: a new game, the options (the saves to load and the settings), quit.
    /// </summary>
    static void BuildTitle()
    {
        Transform canvas = Canvas("Title Canvas");
        GameObject newGame = Build.Child("New Game", canvas);
        newGame.AddComponent<Button>();
        Host.Set(newGame.AddComponent<LoadSceneButton>(), "scene", Game);
        Screens.Caption(newGame.transform, "TITLE.NEW.GAME");

        OptionsMenu options = Screens.Options(canvas, false);
        Screens.Caption(Build.On(canvas, "Options", () => options.StartCoroutine(options.Show())).transform, "TITLE.OPTIONS");
        Screens.Caption(Build.On(Screens.Get<RectTransform>(options, "window"), "Back", () => options.StartCoroutine(options.Hide())).transform, "TITLE.BACK");
        Screens.Caption(Build.On(canvas, "Quit", canvas.gameObject.AddComponent<Utilities>().ApplicationQuit).transform, "TITLE.QUIT");

        // The prompt that confirms a new language answers through its two buttons.
        DryPrompt prompt = Screens.Prompt(canvas);
        if (Screens.Get<RectTransform>(prompt, "yesButton").GetComponent<Button>() == null)
        {
            Build.On(Screens.Get<RectTransform>(prompt, "yesButton"), prompt.OnYesButton);
            Build.On(Screens.Get<RectTransform>(prompt, "noButton"), prompt.OnNoButton);
        }
    }
}
