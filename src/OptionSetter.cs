/*
 * Moves a highlight box between a list of named options with a DOTween sequence that resizes and
 * repositions it over shiftTime seconds. SetSelected fires the option's setting callback at once.
 * The option's set callback fires only when the tween finishes, and selected is updated at that
 * moment too. reachingOption tracks the target of the latest move, so repeated requests for that
 * target are ignored.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OptionSetter : MonoBehaviour
{
    [SerializeField]
    private int selected;

    [SerializeField]
    private RectTransform highlightImage;

    [SerializeField]
    private List<SettableOption> settableOptions;

    private Sequence shift;

    [SerializeField]
    private float shiftTime = 0.5f;

    /// <summary>
    /// Target of the most recent move; it differs from selected while a tween is still running.
    /// </summary>
    private int reachingOption = -1;

    private void Start()
    {
        reachingOption = selected;
        Text text = settableOptions[selected].OptionName;
        RectTransform nameRect = text.GetComponent<RectTransform>();
        // The width is the label's preferred width plus 64, so a 100-unit label gives a 164-unit
        // highlight.
        highlightImage.sizeDelta = new Vector2(text.preferredWidth + 64, highlightImage.sizeDelta.y);
        highlightImage.localPosition = new Vector3(nameRect.localPosition.x, nameRect.localPosition.y);
    }

    public void SetSelected(int selecting)
    {
        // A negative index comes from OnOptionSelected when the option is not in the list.
        if (selecting == reachingOption || selecting < 0)
        {
            return;
        }

        SettableOption option = settableOptions[selecting];
        RectTransform nameRect = option.OptionName.GetComponent<RectTransform>();
        option.OnSettingCallback.Invoke();

        reachingOption = selecting;

        // Killing an unfinished sequence drops its appended callback, so an interrupted move never
        // updates selected or fires that option's set callback.
        if (shift != null && shift.IsActive())
        {
            shift.Kill();
        }
        shift = DOTween.Sequence();
        shift.SetAutoKill(true);
        shift.Insert(0, highlightImage.DOSizeDelta(new Vector2(option.OptionName.preferredWidth + 64, highlightImage.sizeDelta.y), shiftTime));
        shift.Insert(0, highlightImage.DOLocalMove(new Vector3(nameRect.localPosition.x, nameRect.localPosition.y), shiftTime));
        shift.AppendCallback(() =>
        {
            selected = selecting;
            option.OnSetCallback.Invoke();
        });
        shift.Play();
    }

    public void OnOptionSelected(SettableOption option)
    {
        int index = -1;
        for (int i = 0; i < settableOptions.Count; i++)
        {
            if (settableOptions[i] == option)
            {
                index = i;
                break;
            }
        }

        SetSelected(index);
    }
}
