/*
 * Implements an option picker in which each child carrying a Button becomes an option, and a
 * highlight image is tweened behind the chosen option's text. Awake collects the options and wires
 * clicks to SelectOption. Start snaps the highlight to the serialized selection and fires that
 * option's event. SelectOption moves the highlight and invokes the event at the same index, while
 * ShiftTo only moves the highlight.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultipleSetter : MonoBehaviour {

    /// <summary>
    /// Serialized starting index, which Start clamps to the option range.
    /// </summary>
    [SerializeField]
    private int selected;

    [SerializeField]
    private RectTransform highlightImage;

    private List<Text> options = new List<Text>();

    /// <summary>
    /// One event per option, matched to options by index.
    /// </summary>
    [SerializeField]
    private List<EventTrigger.TriggerEvent> events;
    [SerializeField]
    private float shiftTime = 0.5f;

    private Sequence shift;

    private void Awake() {
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);

            Button button = child.GetComponent<Button>();

            // Taken before the Add and captured per iteration, so it equals this option's position
            // in the list even when children without a Button are skipped.
            int idx = options.Count;


            if (button != null) {
                button.onClick.AddListener(() => { SelectOption(idx); });
                // Translated here in Awake, so the preferredWidth read in Start reflects the
                // translated text.
                if (button.GetComponent<TextTranslator>() != null) {
                    button.GetComponent<TextTranslator>().Translate();
                }
                options.Add(button.GetComponent<Text>());
            }
        }
    }

    private void Start() {
        selected = Mathf.Clamp(selected, 0, options.Count - 1);
        Text text = options[selected];

        // Forces the layout to rebuild now so the child positions read next are current.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

        // The highlight is 64 units wider than the text and placed at the text's x plus half its
        // width. For example, x 100 and width 80 give a width of 144 at x 140.
        highlightImage.sizeDelta = new Vector2(text.preferredWidth + 64, highlightImage.sizeDelta.y);
        highlightImage.localPosition = new Vector3(text.rectTransform.localPosition.x + text.preferredWidth / 2, text.rectTransform.localPosition.y);

        // Forced so the initial option's event fires even though selected already equals this
        // index.
        SelectOption(selected, true);
    }

    /// <summary>
    /// Performs an animation to a given option index. Please use this instead of the built-in event system for animations.
    /// </summary>
    /// <param name="index">The option index.</param>
    /// <param name="forceShift">If set to <c>true</c> force shift even if this option is already selected.</param>
    public void SelectOption(int index, bool forceShift = false) {
        // Reselecting the current option does nothing, including its event, unless forced.
        if (selected == index && !forceShift) {
            return;
        }

        selected = Mathf.Clamp(index, 0, options.Count-1);
        Text text = options[selected];

        // Any running shift is killed first; its OnKill clears the field before the new sequence
        // takes its place.
        if (shift != null) {
            shift.Kill();
        }

        shift = DOTween.Sequence();
        shift.SetAutoKill(true);
        shift.Insert(0, highlightImage.DOSizeDelta(new Vector2(text.preferredWidth + 64, highlightImage.sizeDelta.y), shiftTime));
        shift.Insert(0, highlightImage.DOLocalMove(new Vector3(text.rectTransform.localPosition.x + text.preferredWidth / 2, text.rectTransform.localPosition.y), shiftTime));

        shift.OnKill(() => { shift = null; });

        shift.Play();

        // True only when 0 ≤ index < events.Count. The raw index, not the clamped one, selects the
        // event.
        if (index == Mathf.Clamp(index, 0, events.Count-1)) {
            events[index].Invoke(null);
        }
        else {
            Debug.LogWarning("Trying to Trigger a non-existent Event!", this);
            return;
        }
    }

    /// <summary>
    /// Same highlight motion as SelectOption but invokes no event, so code can change the displayed
    /// selection silently.
    /// </summary>
    public void ShiftTo(int index, bool forceShift = false) {
        if (selected == index && !forceShift) {
            return;
        }

        selected = Mathf.Clamp(index, 0, options.Count - 1);
        Text text = options[selected];

        if (shift != null) {
            shift.Kill();
        }

        shift = DOTween.Sequence();
        shift.SetAutoKill(true);
        shift.Insert(0, highlightImage.DOSizeDelta(new Vector2(text.preferredWidth + 64, highlightImage.sizeDelta.y), shiftTime));
        shift.Insert(0, highlightImage.DOLocalMove(new Vector3(text.rectTransform.localPosition.x + text.preferredWidth / 2, text.rectTransform.localPosition.y), shiftTime));

        shift.OnKill(() => { shift = null; });

        shift.Play();
    }
}
