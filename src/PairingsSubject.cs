/*
 * Represents a selectable subject whose background brightens while hovered or selected and whose
 * concept icons can be toggled on and off. The icons' interactable flags form the activation list
 * that is compared against the target. Its localization key joins a prefix with the GameObject
 * name.
 */
using System.Collections.Generic;
using DG.Tweening;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class PairingsSubject : MonoBehaviour, ILocalizable
{
    [SerializeField]
    [Multiline]
    private string description;
    [SerializeField]
    private List<CanvasGroup> icons = new List<CanvasGroup>();

    private bool mouseOver;
    private bool selected;

    private Sequence select;

    public string Description
    {
        get
        {
            return description;
        }
    }

    private void Awake()
    {
        select = DOTween.Sequence();
        select.SetAutoKill(false);
        GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.5f);
        // The image starts grey and half transparent; playing this sequence forward or backward
        // moves it between that state and full white.
        select.Append(GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.4f));
    }

    public void MouseEnter()
    {
        mouseOver = true;
        UpdateHighlight();
    }

    public void MouseExit()
    {
        mouseOver = false;
        UpdateHighlight();
    }

    public void Select()
    {
        selected = true;
        UpdateHighlight();
    }

    public void Deselect()
    {
        selected = false;
        UpdateHighlight();
    }

    private void UpdateHighlight()
    {
        if (mouseOver || selected)
        {
            select.PlayForward();
        }
        else
        {
            select.PlayBackwards();
        }
    }

    public void Toggle(int index)
    {
        // interactable is the on state and alpha mirrors it: an off icon becomes visible and
        // interactable, and an on icon is hidden and made non-interactable.
        icons[index].alpha = icons[index].interactable ? 0 : 1;
        icons[index].interactable = !icons[index].interactable;
    }

    public List<bool> GetConceptsActivations()
    {
        // Flags follow icon order, so position i corresponds to the concept index passed to
        // Toggle.
        List<bool> activations = new List<bool>();

        foreach(CanvasGroup icon in icons)
        {
            activations.Add(icon.interactable);
        }

        return activations;
    }

    public string GetStandardText()
    {
        return description;
    }

    public void SetStandardText(string standardText)
    {
        description = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        return "PAIRING.SUBJECT." + name;
    }
}
