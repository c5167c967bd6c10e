/*
 * Drives travel from the city map. Picking a location other than the current one hides the map and
 * fades all playing audio and the screen to black. It then shows a travel card with a random
 * bridge image and an optional random spoken phrase for about eight seconds. After that it makes
 * the destination chart DryState's active chart, starts it and fades back in. Each enabled
 * instance keeps itself in a static registry next to the base Handler one, and Start loads
 * localized phrases keyed by the object name.
 */
using Fungus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CityMapHandler : Handler, ILocalizable
{
    /// <summary>
    /// Shared by all instances. OnEnable adds each one once and OnDisable removes it, so the list
    /// holds the handlers enabled now, in the editor too because of ExecuteInEditMode.
    /// </summary>
    private static List<CityMapHandler> activeCityMapHandlers = new List<CityMapHandler>();

    [SerializeField][EntryType(typeof(DryInspect))] private ProxyEntry inspectEntry;

    /// <summary>
    /// One phrase per entry. Travel says a random one, and the localized text joins them with '/'.
    /// </summary>
    [SerializeField] [Multiline] private string[] phrases;

    public static List<CityMapHandler> ActiveCityMapHandlers
    {
        get
        {
            return activeCityMapHandlers;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!activeCityMapHandlers.Contains(this))
        {
            activeCityMapHandlers.Add(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        activeCityMapHandlers.Remove(this);
    }

    private void Start()
    {
        // Replaces the serialized phrases only when a localized string exists for this key, since
        // SetStandardText ignores null.
        SetStandardText(Localization.GetLocalizedString(GetStringId()));
    }

    public virtual void OnExitButton(CityMap obj)
    {
        StartCoroutine(obj.Hide());
        StartCoroutine((DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu).Show());
    }

    public virtual void OnLocationSelected(CityMap obj, Location location)
    {
        // Choosing the location already shown does nothing, so the current chart is never reloaded
        // through travel.
        if (location != DryState.ActiveChart.Location)
        {
            StartCoroutine(Travel(obj, location));
        }
       
    }

    private IEnumerator Travel(CityMap obj, Location location)
    {
        // The map must finish hiding before audio and screen fade, so this waits on the hide
        // coroutine.
        yield return StartCoroutine(obj.Hide());

        foreach(DryAudio.PlayingAudio playing in DryAudio.Instance.PlayingAudioList)
        {
            // Ramps each playing clip to volume 0 over 1 second, alongside the one-second black
            // fade below.
            DryAudio.Instance.SetVolume(playing.Clip, 0, 1f);
        }
        yield return StartCoroutine(DryImages.Instance.FadeBlack(DryImages.Layer.Layer3, 1f, 1f));
        // Once the screen is black the clips are silent, so they are stopped outright.
        foreach (DryAudio.PlayingAudio playing in DryAudio.Instance.PlayingAudioList)
        {
            DryAudio.Instance.Stop(playing.Clip);
        }
        yield return new WaitForSeconds(0.5f);

        // A serialized inspect entry overrides the proxy's default DryInspect speaker.
        DryInspect toUse = inspectEntry == null ? DryProxy.Instance.DefaultFor<DryInspect>().entry as DryInspect : inspectEntry.entry as DryInspect;
        // Random.Range with ints excludes the upper bound, so with 3 images the index is 0, 1 or
        // 2.
        int imageIndex = UnityEngine.Random.Range(0, obj.BridgeImages.Count);
        Sprite image = obj.BridgeImages[imageIndex];
        List<Coroutine> coroutines = new List<Coroutine>();
        DryImages.Instance.Show("Travel Ad", image, DryImages.Layer.Layer3, 0, 0, 0, 0.5f, 0f);
        // The card pans and scales over 8 seconds; its one-second fade-out starts at 7 so both end
        // together.
        float duration = 8;
        if(phrases.Length > 0)
        {
            toUse.Say(phrases[UnityEngine.Random.Range(0, phrases.Length)]);
        }
        coroutines.Add(StartCoroutine(DryImages.Instance.ToPosition("Travel Ad", duration, -0.1f, 0f)));
        coroutines.Add(StartCoroutine(DryImages.Instance.ToScale("Travel Ad", duration, 0.56f)));
        coroutines.Add(StartCoroutine(DryImages.Instance.ToAlpha("Travel Ad", 1f, 1f)));
        yield return new WaitForSeconds(duration - 1);
        coroutines.Add(StartCoroutine(DryImages.Instance.ToAlpha("Travel Ad", 1f, 0f)));
        toUse.Stop();
        // Waits until the position, scale and both alpha coroutines end before the image is
        // removed.
        yield return StartCoroutine(WaitCoroutines(coroutines));
        DryImages.Instance.Remove("Travel Ad");

        // The destination comes from the Locations entry for the chosen location and must be
        // active before StartChart runs.
        DryState.ActiveChart = Locations.Instance.GetFor(location).destinationChart;

        DryState.StartChart();

        // Lifts the black layer only after the new chart has started.
        yield return StartCoroutine(DryImages.Instance.FadeBlack(DryImages.Layer.Layer3, 1f, 0f, () => { }));
    }

    /// <summary>
    /// Yields each coroutine in turn, so the wait lasts about as long as the slowest one.
    /// </summary>
    private IEnumerator WaitCoroutines(List<Coroutine> coroutines)
    {
        foreach (Coroutine c in coroutines)
        {
            yield return c;
        }
    }

    #region ILocalizable

    public string GetStandardText()
    {
        string text = string.Empty;
        // Joins with '/' and cuts the trailing slash: ["a", "b"] gives "a/b/" then "a/b"; no
        // phrases give an empty string. Line endings become \n.
        foreach (string s in phrases)
        {
            text += s + '/';
        }
        if (phrases.Length > 0)
        {
            text = text.Substring(0, text.Length - 1);
        }
        return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    public void SetStandardText(string standardText)
    {
        if (standardText != null)
        {
            // Turns each two-character backslash-n into a real newline, then splits on '/', so
            // "A/B" yields two phrases.
            phrases = standardText.Replace("\\n", "\n").Split('/');
        }
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        // Prefix plus the GameObject name, so each map object localizes its phrases separately.
        return "TRAVEL.PHRASES." + name;
    }

    #endregion
}
