using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Boolean setter monobehaviour for selecting an answer in the choice window process
/// </summary>
public class BooleanSetter : MonoBehaviour
{

    /// <summary>
    /// The selected.
    /// </summary>
    [SerializeField]
    private BooleanSetter.Side selected;

    /// <summary>
    /// The highlight image.
    /// </summary>
    [SerializeField]
    private RectTransform highlightImage;


    /// <summary>
    /// The left text of the decision
    /// </summary>
    [SerializeField]
    private RectTransform leftText;


    /// <summary>
    /// The right text of the decision
    /// </summary>
    [SerializeField]
    private RectTransform rightText;


    /// <summary>
    /// The left decision selected event.
    /// </summary>
    [SerializeField]
    private EventTrigger.TriggerEvent leftSelected;

    /// <summary>
    /// The right decision selected event.
    /// </summary>
    [SerializeField]
    private EventTrigger.TriggerEvent rightSelected;

    /// <summary>
    /// The sequence for animating the decision panel
    /// </summary>
    private Sequence shift;

    /// <summary>
    /// The start from left indicator.
    /// </summary>
    private bool startFromLeft;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        Text leftLabel = this.leftText.GetComponent<Text>();
        Text rightLabel = this.rightText.GetComponent<Text>();
        // Half a second for each slide between sides.
        float duration = 0.5f;
        this.shift = DOTween.Sequence();
        // Kept alive after playing so the same sequence can run forward and back on every toggle.
        this.shift.SetAutoKill(false);
        // The start state frames the left text, 64 units wider than its preferred width. A text
        // 100 wide gives a 164-wide highlight.
        this.highlightImage.sizeDelta = new Vector2(leftLabel.preferredWidth + 64f, this.highlightImage.sizeDelta.y);
        this.highlightImage.localPosition = new Vector3(this.leftText.localPosition.x - leftLabel.preferredWidth / 2f, this.leftText.localPosition.y);
        // Both tweens are inserted at time 0, so resizing and moving run together. The sequence's
        // end state frames the right text.
        this.shift.Insert(0f, this.highlightImage.DOSizeDelta(new Vector2(rightLabel.preferredWidth + 64f, this.highlightImage.sizeDelta.y), duration, false));
        this.shift.Insert(0f, this.highlightImage.DOLocalMove(new Vector3(this.rightText.localPosition.x + rightLabel.preferredWidth / 2f, this.rightText.localPosition.y), duration, false));
        // Playing backwards from position 0 leaves the highlight on the left.
        this.shift.PlayBackwards();
        if (this.selected == BooleanSetter.Side.Right)
        {
            // Jumps to the end so a preselected right side appears without animating.
            this.shift.fullPosition = this.shift.Duration(true);
            // Start always fires one selection event, for whichever side is preselected.
            this.OnRightDecisionSelected();
            return;
        }
        this.OnLeftDecisionSelected();
    }

    /// <summary>
    /// Shifts to left in the decision panel
    /// </summary>
    public void ShiftLeft()
    {
        // The Shift methods move the highlight and record the side without firing any event.
        this.shift.PlayBackwards();
        this.selected = BooleanSetter.Side.Left;
    }


    /// <summary>
    /// Shifts to right in the decision panel
    /// </summary>
    public void ShiftRight()
    {
        this.shift.PlayForward();
        this.selected = BooleanSetter.Side.Right;
    }

    /// <summary>
    /// Ons the left decision selected.
    /// </summary>
    public void OnLeftDecisionSelected()
    {
        this.shift.PlayBackwards();
        this.selected = BooleanSetter.Side.Left;
        // Listeners receive null event data.
        this.leftSelected.Invoke(null);
    }


    /// <summary>
    /// Ons the right decision selected.
    /// </summary>
    public void OnRightDecisionSelected()
    {
        this.shift.PlayForward();
        this.selected = BooleanSetter.Side.Right;
        this.rightSelected.Invoke(null);
    }


    /// <summary>
    /// Side enum for right and left selection
    /// </summary>
    public enum Side
    {
        Left,
        Right
    }
}
