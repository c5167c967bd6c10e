using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The scene's effects: its canvas bound to the shared camera, the glitching and scan dialogs
    /// (the scan dialog registered with the proxy), the demon eyes and the first-person eyelids.
    /// </summary>
    public static void Effects(Transform canvas, DryProxy proxy)
    {
        Host.Set(canvas.gameObject.AddComponent<DryCameraSetter>(), "canvas", canvas.GetComponent<Canvas>());
        SpecialDialog<DryGlitchDialog>(canvas, "Glitch Dialog");
        Register(proxy, ScanDialog(canvas));
        DemonEyes(canvas);
        Eyelids(canvas);
    }

    /// <summary>
    /// A dialog of the given kind, hidden, with its story text (20 px, 800 wide) and writer.
    /// </summary>
    public static T SpecialDialog<T>(Transform canvas, string name) where T : DryDialog
    {
        T dialog = Build.Make<T>(name, canvas);
        dialog.GetComponent<CanvasGroup>().alpha = 0;
        Text story = Get<Text>(dialog, "storyText");
        story.fontSize = 20;
        story.rectTransform.sizeDelta = new Vector2(800, 200);
        Host.Set(dialog, "writer", story.gameObject.AddComponent<Writer>());
        return dialog;
    }

    /// <summary>
    /// The scan dialog: its highlight prefab (a DialogHighlight whose pieces are clickable images)
    /// and the parent of the highlights, laid over the story text.
    /// </summary>
    public static DryScanDialog ScanDialog(Transform canvas)
    {
        DryScanDialog dialog = SpecialDialog<DryScanDialog>(canvas, "Scan Dialog");
        GameObject selection = Get<GameObject>(dialog, "textSelectionPrefab");
        selection.AddComponent<Button>();
        DialogHighlight highlight = Build.Fill(selection.AddComponent<DialogHighlight>());
        Host.Set(highlight, "pieces", new List<Button>());
        GameObject piece = Get<GameObject>(highlight, "highlightPiecePrefab");
        piece.AddComponent<Image>();
        piece.AddComponent<EventTrigger>();
        piece.AddComponent<Button>();
        Get<GameObject>(dialog, "highlightsParent").transform.SetParent(Get<Text>(dialog, "storyText").transform, false);
        return dialog;
    }

    /// <summary>
    /// Three eyes, open, with the flowchart whose Damage and ToNormal blocks animate the demon.
    /// </summary>
    public static DryDemonEyes DemonEyes(Transform canvas)
    {
        DryDemonEyes demon = Build.Make<DryDemonEyes>("Demon Eyes", canvas);
        Flowchart chart = demon.gameObject.AddComponent<Flowchart>();
        GameScene.Block(chart, "Damage");
        GameScene.Block(chart, "ToNormal");
        var eyes = new List<DemonEye>();
        for (int i = 0; i < 3; i++)
        {
            DemonEye eye = Build.Make<DemonEye>("Eye " + i, Get<RectTransform>(demon, "eyesContainer"));
            eye.Closed.SetActive(false);
            eyes.Add(eye);
        }
        Host.Set(demon, "eyes", eyes);
        return demon;
    }

    /// <summary>
    /// The eyelids overlay, on its own canvas with its animator and its Open and Close clips (blank, a
    /// second long, ending in AnimationFinished); it hides itself when it wakes.
    /// </summary>
    public static FirstPersonEye Eyelids(Transform canvas)
    {
        FirstPersonEye eye = Build.Make<FirstPersonEye>("First Person Eye", canvas);
        eye.gameObject.AddComponent<Canvas>();
        var clips = new List<AnimationClip>();
        foreach (string name in new[] { "Open", "Close" })
        {
            var clip = new AnimationClip { name = name };
            Host.Set(clip, "m_Length", 1f);
            clip.AddEvent(new AnimationEvent { functionName = "AnimationFinished" });
            clips.Add(clip);
        }
        Host.Set(eye.gameObject.AddComponent<Animator>(), "clips", clips);
        eye.GetComponent<CanvasGroup>().alpha = 0;
        return eye;
    }
}
