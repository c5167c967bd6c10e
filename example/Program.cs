using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays Unity's part. It registers the scenes of the build, loads build index 0 and runs
/// frames until Application.Quit, or for --seconds N of simulated time. Debug.Log lines go to standard
/// output. Lines typed on standard input drive the game:
///   click NAME    clicks the active button of that name
///   press BUTTON  presses an input button (Submit, Cancel, Mouse0) in the next frame
///   wait SECONDS  runs that much simulated time
///   texts         prints the texts now shown
///   buttons       prints the names of the buttons now shown
///   quit          stops
/// From a terminal the frames run in real time while you type; from a script, time moves only by
/// "wait", and after the script ends the game runs on until it quits or the seconds run out.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        double seconds = double.PositiveInfinity;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);

        Scenes.Register();
        Host.LoadScene(0);

        if (Console.IsInputRedirected)
        {
            string line;
            while (!Host.QuitRequested && Host.Time < seconds && (line = Console.ReadLine()) != null)
                if (!Run(line, seconds)) return 0;
            while (!Host.QuitRequested && Host.Time < seconds) Host.Frame();
        }
        else
        {
            var lines = new ConcurrentQueue<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); }) { IsBackground = true }.Start();
            while (!Host.QuitRequested && Host.Time < seconds)
            {
                while (lines.TryDequeue(out string line))
                    if (!Run(line, seconds)) return 0;
                Host.Frame();
                Thread.Sleep(16);
            }
        }
        Console.WriteLine(Host.QuitRequested ? "The game quit." : "Ran " + Host.Time.ToString("0.0", CultureInfo.InvariantCulture) + " s.");
        return 0;
    }

    static bool Run(string line, double seconds)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                Button button = Build.Button(argument);
                if (button == null) Console.WriteLine("No button " + argument + " is shown.");
                else button.onClick.Invoke();
                break;
            case "press":
                Host.Press(argument);
                Host.Frame();
                break;
            case "wait":
                double until = Math.Min(seconds, Host.Time + double.Parse(argument, CultureInfo.InvariantCulture));
                while (!Host.QuitRequested && Host.Time < until) Host.Frame();
                break;
            case "texts":
                foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                    if (text.text.Length > 0 && Shown(text.transform)) Console.WriteLine("[" + text.name + "] " + text.text);
                break;
            case "buttons":
                foreach (Button shown in UnityEngine.Object.FindObjectsOfType<Button>())
                    if (Shown(shown.transform, true)) Console.WriteLine("<" + shown.name + ">");
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Console.WriteLine("Commands: click NAME, press BUTTON, wait SECONDS, texts, buttons, quit.");
                break;
        }
        return true;
    }

    // Shown: no group above it is transparent; clickable: none blocks input either.
    static bool Shown(Transform t, bool clickable = false)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && (group.alpha <= 0.01f || clickable && !(group.interactable && group.blocksRaycasts))) return false;
        }
        return true;
    }
}
