/*
 * Builds clickable coloured strips over parts of a dialog line and ties them together into one
 * hover highlight. Each piece created by CreateHighlightPiece fades the whole group in on pointer
 * enter and out on pointer exit. Clicking any piece runs the callback given to Init. All pieces
 * share the one fade sequence built in Awake, which has auto-kill off.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup), typeof(Button))]
public class DialogHighlight : MonoBehaviour
{
    [SerializeField]
    private GameObject highlightPiecePrefab = default;
    [SerializeField]
    private List<Button> pieces = default;
    [SerializeField]
    private float fadeDuration = .3f;
    /// <summary>
    /// Stays null until Init is called, in which case a click does nothing.
    /// </summary>
    private Action onSelect = default;
    private CanvasGroup canvasGroup = default;
    private Sequence fade = default;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // The group starts fully transparent, so the pieces are invisible until hovered.
        canvasGroup.alpha = 0f;
        fade = DOTween.Sequence();
        fade.SetAutoKill(false);
        fade.Append(canvasGroup.DOFade(1f, fadeDuration));
    }
    public void Init(Action onSelect)
    {
        this.onSelect = onSelect;
    }
    public void CreateHighlightPiece(Color color, Vector3 start, Vector3 end)
    {
        // The prefab must carry RectTransform, Image, EventTrigger and Button components, or the
        // GetComponent results below are null.
        RectTransform piece = Instantiate(highlightPiecePrefab, transform, false).GetComponent<RectTransform>();
        piece.GetComponent<Image>().color = color;
        // The piece is centred between start and end at start's height, and is 24 wider than the
        // span and 42 tall; e.g. start.x 10 and end.x 110 give x 60 and width 124.
        piece.localPosition = new Vector3((start.x + end.x) / 2f, start.y);
        piece.sizeDelta = new Vector2(end.x - start.x + 24, 42f);
        EventTrigger trigger = piece.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((eventData) => { OnSelect(); });
        trigger.triggers.Add(entry);
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerExit;
        entry.callback.AddListener((eventData) => { OnDeselect(); });
        trigger.triggers.Add(entry);
        piece.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnSentenceSelected();
        });
    }
    public void OnSentenceSelected()
    {
        if (onSelect != null) onSelect();
    }
    public void OnSelect()
    {
        // Playing the same sequence forward or backward reverses a half-finished fade smoothly
        // instead of restarting it.
        fade.PlayForward();
    }
    public void OnDeselect()
    {
        fade.PlayBackwards();
    }
}
