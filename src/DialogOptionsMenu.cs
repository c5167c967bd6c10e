/*
 * Builds, animates and tears down a menu of dialog option buttons for the active chart and
 * forwards button clicks to the chart's handler. Awake caches the canvas group, turns off input
 * and builds two reusable close-button sequences. Show destroys the previous rows, creates one row
 * per active DialogOption, slides and fades the rows in one after another, and turns input on only
 * at the end. Hide turns input off first and then animates the same rows out. Enabled menus are
 * kept in a static list, and the first menu to wake becomes Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Fungus;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Awake reads the required CanvasGroup. With ExecuteInEditMode, OnEnable and Awake also run in the
/// editor.
/// </summary>
[RequireComponent(typeof(CanvasGroup)), ExecuteInEditMode]
public class DialogOptionsMenu : MonoBehaviour, IShowable, IDialogOptionsHandler, IOpenable {
			
	[SerializeField] RectTransform closeButton;
	[SerializeField] GameObject optionPrefab;
	[SerializeField] RectTransform optionsPanel;
	CanvasGroup canvasGroup;
	/// <summary>
	/// Rows built by the last Show. Hide animates these rows, and the next Show destroys them.
	/// </summary>
	List<OptionContainer> options;

	public static DialogOptionsMenu Instance {
		get {
			return instance;
		}
	}
	/// <summary>
	/// Set only while it is still null, so the first menu to run Awake keeps it.
	/// </summary>
	static DialogOptionsMenu instance;

	public static List<DialogOptionsMenu> ActiveDialogOptionsMenus {
		get {
			return activeDialogOptionsMenus;
		}
	}
	/// <summary>
	/// OnEnable checks for the menu before adding it, so re-enabling never adds a duplicate;
	/// OnDisable takes it out.
	/// </summary>
	static List<DialogOptionsMenu> activeDialogOptionsMenus = new List<DialogOptionsMenu>();

	protected virtual void OnEnable() {
		if (!activeDialogOptionsMenus.Contains(this)) {
			activeDialogOptionsMenus.Add(this);
		}
	}
	protected virtual void OnDisable() {
		activeDialogOptionsMenus.Remove(this);
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		}

		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;

		options = new List<OptionContainer>();

		//	CLOSE BUTTON SHOW ANIMATION.
		closeButtonShow = DOTween.Sequence();
		// Kept alive after it finishes so every Show can Restart it. The resting X is read once
		// here, at Awake.
		closeButtonShow.SetAutoKill(false);
		CanvasGroup closeButtonGroup = closeButton.GetComponent<CanvasGroup>();
		// The zero-length tweens place the button at its start state. For example, with x 0 and
		// offset 200 it jumps to -200 and is invisible, then slides back to 0 over 0.6 s.
		closeButtonShow.Append(closeButtonGroup.DOFade(0f, 0f));
		closeButtonShow.Append(closeButton.DOLocalMoveX(
            (closeButton.localPosition.x - offset), 0f));
		closeButtonShow.AppendInterval(0.0001f);
		closeButtonShow.Append(closeButton.DOLocalMoveX(
			closeButton.localPosition.x, (tweenDuration)));
		// Inserted at the same moment the slide begins, so the fade and the slide run together.
		closeButtonShow.Insert(0.0001f, closeButtonGroup.DOFade(1f, tweenDuration));

		//	CLOSE BUTTON HIDE ANIMATION.
		closeButtonHide = DOTween.Sequence();
		closeButtonHide.SetAutoKill(false);
		// The slide out and the fade out both start at time 0 and run side by side.
		closeButtonHide.Insert(0f, closeButton.DOLocalMoveX(
			closeButton.localPosition.x - offset,
			tweenDuration));
		closeButtonHide.Insert(0f, closeButtonGroup.DOFade(0f, tweenDuration));
	}

	Sequence closeButtonShow;
	Sequence closeButtonHide;
	[SerializeField] float tweenDuration = 0.6f;
	/// <summary>
	/// Used by the close button and by every option row.
	/// </summary>
	[SerializeField] float offset = 200f;
	public IEnumerator Show(Action onComplete = null) {
		//	DIALOG OPTIONS SHOW ANIMATION.
		Sequence show = DOTween.Sequence();
		// A new sequence is built on each call and disposed of when it finishes.
		show.SetAutoKill(true);
		show.AppendCallback(() => {
			gameObject.SetActive(true);
			canvasGroup.alpha = 1f;
		});

		closeButtonShow.Restart(true);

		//	DELETE PREVIOUSLY CREATED OPTIONS.
		foreach (OptionContainer option in options) {
			// Old rows are removed so repeated Shows don't stack buttons.
			Destroy(option.gameObject);
		}
		options.Clear();

		//	CREATE OPTIONS.
		float timeDelta = 0.08f;
		// Options come from the components on the chart's DialogOptions object; any that are not
		// Active get no row.
		DialogOption[] dialogOptions = DryState.ActiveChart.DialogOptions.GetComponents<DialogOption>();
		foreach (DialogOption option in dialogOptions) {
			if (!option.Active) { continue; }

			GameObject obj = Instantiate(optionPrefab, optionsPanel, false);
			OptionContainer opt = obj.GetComponent<OptionContainer>();
			options.Add(opt);
			opt.ButtonText.text = option.Name;
			// foreach gives each pass its own variable, so each listener reports its own option.
			opt.ActionButton.onClick.AddListener(() => {
				OnDialogOptionSelected(option);
			});
			if (option.Mandatory) {
				opt.Halo.color = new Color(1f, 0.6f, 0.6f, 1f);
				opt.MandatoryMark.color = new Color(1f, 1f, 1f, 1f);
			}
			else {
				opt.Halo.color = new Color(0.65f, 0.92f, 1f, 1f);
			}
			// Checked last, so a done option always has a transparent halo. A done mandatory
			// option still keeps its white mark.
			if (option.Done) {
				opt.Halo.color = new Color(1f, 1f, 1f, 0f);
			}

			var entry = opt.InnerButton;
			CanvasGroup entryGroup = obj.GetComponent<CanvasGroup>();
			// Zero-length tweens at the start put each row offset and invisible. The target X is
			// read when the row is created.
			show.Append(entry.DOLocalMoveX(
				(entry.localPosition.x - offset), 0f));
			show.Append(entryGroup.DOFade(0f, 0f));
		}

		//	RUN ANIMATION FOR ALL OPTIONS.
		foreach (OptionContainer option in options) {
			var entry = option.InnerButton;
			CanvasGroup entryGroup = option.GetComponent<CanvasGroup>();
			// Starts are staggered by 0.08 s. With three rows they begin at 0.08, 0.16 and 0.24 s
			// and each lasts 0.6 s.
			show.Insert(timeDelta, DOTween.Sequence()
				.Insert(0f, entry.DOLocalMoveX(
					entry.localPosition.x,
					tweenDuration))
				.Insert(0f, entryGroup.DOFade(1f, tweenDuration)));
			timeDelta += 0.08f;
		}

		// Appended after the inserts, so it fires when the last row finishes (0.84 s for three
		// rows), which is when clicks are allowed.
		show.AppendCallback(() => {
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		});

		show.Restart(true);

		yield return closeButtonShow.WaitForCompletion();
		yield return show.WaitForCompletion();
		if (onComplete != null) {
			onComplete();
		}
	}
	
	public IEnumerator Hide(Action onComplete = null) {
		// The InQuad ease applies across the whole outer timeline.
		Sequence hide = DOTween.Sequence().SetEase(Ease.InQuad);
		hide.SetAutoKill(true);
		// Runs first, so no row can be clicked while it leaves.
		hide.AppendCallback(() => {
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		});

		closeButtonHide.Restart(true);

		float timeDelta = 0.08f;
		foreach (OptionContainer option in options) {
			var entry = option.InnerButton;
			CanvasGroup entryGroup = option.GetComponent<CanvasGroup>();
			hide.Insert(timeDelta, DOTween.Sequence()
				.Insert(0f, entry.DOLocalMoveX(
					entry.localPosition.x - offset,
					tweenDuration))
				.Insert(0f, entryGroup.DOFade(0f, tweenDuration)));
			timeDelta += 0.08f;
		}
		// Rows stay in the list after hiding; only the next Show destroys them.
		hide.Restart(true);
		yield return closeButtonHide.WaitForCompletion();
		
		yield return hide.WaitForCompletion();
		if (onComplete != null) {
			onComplete();
		}
	}

	public void OnDialogOptionSelected(DialogOption option) {
		DryState.ActiveChart.DialogOptionsHandler.OnDialogOptionSelected(this, option);
	}
	public void OnExitButton() {
		DryState.ActiveChart.DialogOptionsHandler.OnExitButton(this);
	}

	/// <summary>
	/// False when the chart has no DialogOptions; otherwise true only when its Options list has at
	/// least one entry.
	/// </summary>
	public bool IsOpenable() {
		if (DryState.ActiveChart.DialogOptions == null) {
			return false;
		}
		return DryState.ActiveChart.DialogOptions.Options.Count > 0;
	}
}
