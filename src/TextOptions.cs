/*
 * Drives one DryText element, chosen by id, as a Fungus command. It can show new text, move it and
 * change its alpha, and remove it afterward. The move and alpha coroutines run side by side, and
 * WaitCoroutines waits for all of them and for the typing to finish before removing the text and
 * calling onComplete. waitUntilFinished decides whether the block continues at that point or right
 * away. When newText is set, the text is also offered for localization.
 */
using Fungus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CommandInfo("Generic",
             "Text Options",
             "Controls the displaying text.")]
[AddComponentMenu("")]
public class TextOptions : Command, ILocalizable
{
    [SerializeField]
    private string id;
    [SerializeField]
    private bool newText = false;
    [SerializeField]
    private DryText.Type type;
    [SerializeField]
    private DryText.Mode mode;
    [SerializeField]
    private TextAnchor alignment;
    [SerializeField]
    private int fontSize;
    [SerializeField]
    [Multiline]
    private string text;
    [SerializeField]
    private Vector2 startPosition;
    [SerializeField]
    private bool move = false;
    [SerializeField]
    private Vector2 position;
    [SerializeField]
    private bool changeAlpha = false;
    [SerializeField]
    private float alpha;
    [SerializeField]
    private float duration;
    [SerializeField]
    private bool destroy;
    [SerializeField]
    private bool waitUntilFinished = true;
    /// <summary>
    /// False only while newly shown text is still being written; Show's completion callback sets it
    /// true.
    /// </summary>
    private bool wrote = false;

    public override void OnEnter()
    {
        Action onComplete = () => { };
        Action onStartExecuting = () => { };
        // Exactly one of the two actions becomes Continue, so Continue runs once either way.
        if (waitUntilFinished)
        {
            onComplete = Continue;
        }
        else
        {
            onStartExecuting = Continue;
        }
        List<Coroutine> coroutines = new List<Coroutine>();
        // Without new text there is nothing to wait for, so the flag starts true.
        wrote = true;
        if (newText)
        {
            wrote = false;
            DryText.Instance.Show(id, type, mode, alignment, text, fontSize, startPosition.x, startPosition.y, () => { wrote = true; });
        }
        if (move)
        {
            // Move and alpha share one duration and both start before any waiting, so they run at
            // the same time.
            coroutines.Add(StartCoroutine(DryText.Instance.ToPosition(id, duration, position.x, position.y)));
        }
        if (changeAlpha)
        {
            coroutines.Add(StartCoroutine(DryText.Instance.ToAlpha(id, duration, alpha)));
        }
        // The waiting coroutine starts before onStartExecuting, so in non-waiting mode the block
        // moves on while the removal is still pending.
        StartCoroutine(WaitCoroutines(coroutines, onComplete));
        onStartExecuting();
    }
    private IEnumerator WaitCoroutines(List<Coroutine> coroutines, Action onComplete = null)
    {
        foreach (Coroutine c in coroutines)
        {
            // Because the coroutines already run in parallel, yielding them one after another
            // waits only as long as the longest one.
            yield return c;
        }
        while (!wrote)
        {
            yield return null;
        }
        // Removal happens only after every animation has finished and the text has been fully
        // written.
        if (destroy)
        {
            DryText.Instance.Remove(id);
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
    public override string GetSummary()
    {
        // e.g. id "intro", new at (0,100), moved to (5,5) over 2 seconds gives "New text intro
        // (0,100) move to (5,5) in 2 seconds".
        string summary = string.Empty + id;
        if (newText)
        {
            summary = "New text " + summary + " (" + startPosition.x + "," + startPosition.y + ")";
        }
        if (move)
        {
            summary = summary + " move to (" + position.x + "," + position.y + ")";
        }
        if (changeAlpha)
        {
            summary = summary + " change alpha to " + alpha;
        }
        if (move || changeAlpha)
        {
            summary = summary + " in " + duration + " seconds";
        }
        if (destroy)
        {
            summary = summary + " -> destroy";
        }
        return summary;
    }
    public override Color GetButtonColor()
    {
        return new Color32(230, 255, 160, 255);
    }

    //Localization
    public string GetStandardText()
    {
        // Line endings are normalised to "\n"; commands that show no new text have nothing to
        // translate.
        if (newText) return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
        return string.Empty;
    }

	public void SetStandardText(string standardText)
    {
        text = standardText;
    }

    /**
     * Returns a description of the object
     */
    public string GetDescription() { return string.Empty; }

    /**
     * Returns a string that uniquely identifies this object
     */
	public string GetStringId()
    {
        string stringId = string.Empty;
        // Commands that show new text get an id built from their flowchart and item id; all other
        // commands share "TEXT.EMPTY".
        if (newText) stringId = "TEXT." + GetFlowchartLocalizationId() + "." + this.itemId;
        else stringId = "TEXT.EMPTY";
		return stringId;
	}
}
