/*
 * Presents two choices as text labels and slides one highlight image between them, recording the
 * pick in the Made flags of the two Decision assets. Start fills in the labels and places the
 * highlight over the initially selected side. It then builds a single reusable DOTween sequence
 * that runs from that side to the other, and calls the matching selection handler. From then on,
 * each handler only plays that sequence forward or backward, using startFromLeft to know which
 * direction means which side. The two label texts are also exposed for localization as one
 * "left/right" string.
 */
using DG.Tweening;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class DecisionSetter : MonoBehaviour, ILocalizable
{
    [SerializeField]
    private Decision selected = default;
    [SerializeField]
    private Decision leftDecision = default;
    [SerializeField]
    private Decision rightDecision = default;
    [SerializeField]
    private RectTransform highlightImage = default;
    [SerializeField]
    private RectTransform leftText = default;
    [SerializeField]
    private RectTransform rightText = default;
    [SerializeField]
    private string leftDecisionSummary = string.Empty;
    [SerializeField]
    private string rightDecisionSummary = string.Empty;
    /// <summary>
    /// Built once in Start with auto-kill off, so it survives completion and can be replayed in
    /// both directions; its start state is the initially selected side and its end state the
    /// opposite side.
    /// </summary>
    private Sequence shift = default;
    /// <summary>
    /// Records which side the sequence starts on, so the handlers can tell whether PlayForward
    /// moves the highlight right or left.
    /// </summary>
    private bool startFromLeft = default;

    private void Start()
    {
        Text left = leftText.GetComponent<Text>();
        Text right = rightText.GetComponent<Text>();
        // An empty summary falls back to the decision's own name; the summaries are read only
        // here, so changing them after Start does not update the labels.
        left.text = leftDecisionSummary != string.Empty ? leftDecisionSummary : leftDecision.DecisionName;
        right.text = rightDecisionSummary != string.Empty ? rightDecisionSummary : rightDecision.DecisionName;

        float duration = .5f;

        shift = DOTween.Sequence();
        shift.SetAutoKill(false);
        // Anything other than rightDecision, including null or an unrelated decision, is treated
        // as a left start, and selected is then forced to leftDecision.
        if (selected == rightDecision)
        {
            startFromLeft = false;

            // Width is the label's preferred width plus 64; x is offset by half that width, e.g.
            // rightText at x 200 with width 100 gives a 164-wide highlight at x 250.
            highlightImage.sizeDelta = new Vector2(right.preferredWidth + 64, highlightImage.sizeDelta.y);
            highlightImage.localPosition = new Vector3(rightText.localPosition.x + right.preferredWidth / 2f, rightText.localPosition.y);
            // Both tweens are inserted at time 0, so size and position change together over the
            // same half second.
            shift.Insert(0, highlightImage.DOSizeDelta(new Vector2(left.preferredWidth + 64, highlightImage.sizeDelta.y), duration));
            shift.Insert(0, highlightImage.DOLocalMove(new Vector3(leftText.localPosition.x - left.preferredWidth / 2f, leftText.localPosition.y), duration));
            shift.PlayBackwards();
            // selected already equals rightDecision here, so the handler only sets the Made flags
            // and starts no animation.
            OnRightDecisionSelected();
        }
        else
        {
            startFromLeft = true;
            selected = leftDecision;

            highlightImage.sizeDelta = new Vector2(left.preferredWidth + 64, highlightImage.sizeDelta.y);
            highlightImage.localPosition = new Vector3(leftText.localPosition.x - left.preferredWidth / 2f, leftText.localPosition.y);
            shift.Insert(0, highlightImage.DOSizeDelta(new Vector2(right.preferredWidth + 64, highlightImage.sizeDelta.y), duration));
            shift.Insert(0, highlightImage.DOLocalMove(new Vector3(rightText.localPosition.x + right.preferredWidth / 2f, rightText.localPosition.y), duration));
            shift.PlayBackwards();
            OnLeftDecisionSelected();
        }
    }

    /// <summary>
    /// The flags are set on every call, but the highlight moves only when the selection actually
    /// changes, so repeated clicks on the same side are harmless.
    /// </summary>
    public void OnLeftDecisionSelected()
    {
        leftDecision.Made = true;
        rightDecision.Made = false;
        if (selected != leftDecision)
        {
            selected = leftDecision;
            if (startFromLeft)
            {
                // Started on the left, so rewinding the sequence brings the highlight back to its
                // start.
                shift.PlayBackwards();
            }
            else
            {
                shift.PlayForward();
            }
        }
    }
    public void OnRightDecisionSelected()
    {
        leftDecision.Made = false;
        rightDecision.Made = true;
        if (selected != rightDecision)
        {
            selected = rightDecision;
            if (startFromLeft)
            {
                // Started on the left, so playing forward carries the highlight to the right
                // label.
                shift.PlayForward();
            }
            else
            {
                shift.PlayBackwards();
            }
        }
    }

    public string GetStandardText()
    {
        return leftDecisionSummary + "/" + rightDecisionSummary;
    }

    /// <summary>
    /// Splits on '/' and keeps the first two parts, so the text must contain at least one '/' or
    /// indexing parts[1] throws; null is ignored.
    /// </summary>
    public void SetStandardText(string standardText)
    {
        if (standardText != null)
        {
            string[] parts = standardText.Split('/');
            leftDecisionSummary = parts[0];
            rightDecisionSummary = parts[1];
        }
    }

    /**
     * Returns a description of the object
     */
    public string GetDescription()
    {
        return string.Empty;
    }

    /**
     * Returns a string that uniquely identifies this object
     */
    public string GetStringId()
    {
        // Identified by the GameObject's name, so two setters with the same name share one
        // localization id.
        return "DECISION.SETTER." + name;
    }
}
