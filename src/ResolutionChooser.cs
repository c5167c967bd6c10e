/*
 * Lets the player step through the screen's resolutions with wrap-around. Start builds the list
 * without repeated sizes and picks the entry that matches the current screen. Each selection
 * updates SelectedResolution and the label, then fires resolutionChanged. Restore reruns Start to
 * resync with the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResolutionChooser : MonoBehaviour
{
    [SerializeField]
    private Text resText;

    [SerializeField]
    private EventTrigger.TriggerEvent resolutionChanged;

    public Resolution SelectedResolution { get; set; }

    private Resolution[] availableResolutions;
    private int currentResIndex;

    private void Start()
    {
        List<Resolution> resolutions = new List<Resolution>(Screen.resolutions);
        Resolution previousResolution = new Resolution();

        // Walking backwards, an entry is dropped when its width and height match the entry just
        // after it. Only adjacent repeats are removed, and the last entry of each run is kept;
        // previousResolution starts zeroed, so the final entry always stays.
        for(int i = resolutions.Count-1; i >= 0; i--)
        {
            Resolution current = resolutions[i];
            if(current.width == previousResolution.width && current.height == previousResolution.height)
            {
                resolutions.RemoveAt(i);
            }
            previousResolution = current;
        }

        availableResolutions = resolutions.ToArray();

        // If no entry matches the screen size, currentResIndex keeps its previous value, which is
        // 0 on the first run.
        int index = 0;
        foreach (Resolution resolution in availableResolutions)
        {
            if (resolution.width == Screen.width && resolution.height == Screen.height)
            {
                currentResIndex = index;
                break;
            }
            index++;
        }

        SelectResolution(currentResIndex);
    }

    public void Restore()
    {
        Start();
    }

    public void NextResolution()
    {
        currentResIndex = GetNextWrappedIndex(availableResolutions, currentResIndex);
        SelectResolution(currentResIndex);
    }

    public void PrevResolution()
    {
        currentResIndex = GetPreviousWrappedIndex(availableResolutions, currentResIndex);
        SelectResolution(currentResIndex);
    }

    public void SelectResolution(int index)
    {
        currentResIndex = index;
        // The index must lie within the list; the wrap helpers keep Next and Prev in range.
        SelectedResolution = availableResolutions[index];
        SetResolutionText(availableResolutions[index]);
        resolutionChanged.Invoke(null);
    }

    private void SetResolutionText(Resolution res)
    {
        resText.text = res.width + "x" + res.height;

    }
    /// <summary>
    /// Steps forward, returning 0 past the end or for an empty array; with 3 entries, index 2 gives
    /// 0.
    /// </summary>
    public int GetNextWrappedIndex<T>(T[] array, int index)
    {
        if (array.Length < 1)
        {
            return 0;
        }

        if (array.Length > index + 1)
        {
            return index + 1;
        }

        return 0;
    }

    /// <summary>
    /// Steps back, returning the last index when given 0, and 0 for an empty array; with 3 entries,
    /// index 0 gives 2.
    /// </summary>
    public int GetPreviousWrappedIndex<T>(T[] array, int index)
    {
        if (array.Length < 1)
        {
            return 0;
        }

        if (0 == index)
        {
            return array.Length - 1;
        }

        return index - 1;
    }

}
