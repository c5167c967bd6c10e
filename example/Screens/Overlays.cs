using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The images over the scene: a canvas for each layer (filled in), the interference picture and
    /// its sounds.
    /// </summary>
    public static DryImages Images(Transform canvas)
    {
        DryImages images = Build.Make<DryImages>("Images", canvas);
        Host.Set(images, "interferenceSounds", new List<AudioClip> { new AudioClip { name = "Interference 1" }, new AudioClip { name = "Interference 2" } });
        return images;
    }

    /// <summary>
    /// The texts over the scene, with a prefab for each kind of text.
    /// </summary>
    public static DryText Text(Transform canvas)
    {
        DryText texts = Build.Child("Texts", canvas).AddComponent<DryText>();
        foreach (string kind in new[] { "title", "subtitle", "caption" })
            Host.Set(texts, kind + "Prefab", Build.Prefab<Text>(kind + "Prefab"));
        return Build.Fill(texts);
    }
}
