/*
 * Runs an investigation overlay: Show hides the stage characters, slides in the close button and
 * spawns one clickable object per active inspectable area of the current background, and Hide
 * reverses this and destroys those objects. Clicks on areas and the exit button are forwarded to
 * the active chart's investigation handler. The close button's show and hide tweens are built once
 * in Awake and replayed, and closeButtonState records which one last finished so Show and Hide
 * skip it when the button is already in place. Enabled menus register in a shared static list, and
 * the first instance to run Awake becomes Instance.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasScaler))]
public class Investigation : MonoBehaviour, IShowable, IInvestigationHandler, IOpenable
{
	public enum ButtonState
	{
		Hidden,
		Shown
	}

	[SerializeField] private RectTransform closeButton = null;
	/// <summary>
	/// Serialized but not shown in the inspector; it changes only after a close-button tween
	/// completes.
	/// </summary>
	[SerializeField, HideInInspector] private ButtonState closeButtonState = ButtonState.Hidden;
	[SerializeField] private GameObject areaPrefab = null;
	[SerializeField] private RectTransform areasContainer = null;

	private CanvasGroup canvasGroup;
	private List<InvestigableArea> areas;

	private static Investigation instance;
	public static Investigation Instance { get { return instance; } }

	private CanvasGroup areasGroup;

	private static List<Investigation> activeInvestigationMenus = new List<Investigation>();
	public static List<Investigation> ActiveInvestigationMenus { get { return activeInvestigationMenus; } }

	[SerializeField] private float tweenDuration = .6f;
	[SerializeField] private float offset = 200;
	private Sequence closeButtonShow;
	private Sequence closeButtonHide;

	protected virtual void OnEnable()
	{
		// The Contains check keeps each menu listed once in the shared registry.
		if (!activeInvestigationMenus.Contains(this))
			activeInvestigationMenus.Add(this);
	}

	protected virtual void OnDisable()
	{
		activeInvestigationMenus.Remove(this);
	}

	void Awake()
	{
		if (instance == null)
			instance = this;

		// The areas container, this object and the close button each need a CanvasGroup; the
		// overlay ignores input until Show enables it.
		areasGroup = areasContainer.GetComponent<CanvasGroup>();
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;

		areas = new List<InvestigableArea>();

		#region DOTween Initialization

		// The show sequence jumps the button left by offset at zero alpha, then slides it back
		// while fading in; for example, with offset 200 and x 0 it snaps to -200 and moves to 0
		// over tweenDuration. Auto-kill is off so Restart can replay it.
		closeButtonShow = DOTween.Sequence();
		closeButtonShow.SetAutoKill(false);

		CanvasGroup group = closeButton.GetComponent<CanvasGroup>();
		closeButtonShow.Append(group.DOFade(0, 0));
		closeButtonShow.Append(closeButton.DOLocalMoveX(closeButton.localPosition.x - offset, 0));
		// The tiny interval puts the slide after the instant setup, and the fade-in is inserted at
		// that same time so both run together.
		closeButtonShow.AppendInterval(0.0001f);
		closeButtonShow.Append(closeButton.DOLocalMoveX(closeButton.localPosition.x, tweenDuration));
		closeButtonShow.Insert(0.0001f, group.DOFade(1, tweenDuration));

		closeButtonHide = DOTween.Sequence();
		closeButtonHide.SetAutoKill(false);

		// Both hide targets come from the button's position at Awake, so later moves of the button
		// aren't reflected.
		closeButtonHide.Insert(0, closeButton.DOLocalMoveX(closeButton.localPosition.x - offset, tweenDuration));
		closeButtonHide.Insert(0, group.DOFade(0, tweenDuration));

		#endregion
	}

	void CreateAreas()
	{
		// Inactive areas are skipped; each spawned object copies its source RectTransform's local
		// position, scale and size.
		List<InspectableArea> inspectableAreas = DryState.ActiveChart.Background.InspectableAreas;

		foreach (InspectableArea area in inspectableAreas)
		{
			if (!area.Active)
				continue;

			GameObject areaObject = Instantiate(areaPrefab, areasContainer, false);
			InvestigableArea areaComponent = areaObject.GetComponent<InvestigableArea>();
			areaComponent.SetScaler(GetComponent<CanvasScaler>());

			RectTransform rect = areaObject.GetComponent<RectTransform>();
			RectTransform positionRect = area.Position;

			areaObject.transform.localPosition = area.Position.transform.localPosition;
			areaObject.transform.localScale = area.Position.transform.localScale;
			rect.sizeDelta = positionRect.sizeDelta;

			areas.Add(areaComponent);

			EventTrigger trigger = areaObject.GetComponent<EventTrigger>();

			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			// In current C# each foreach iteration has its own variable, so every listener reports
			// its own area.
			entry.callback.AddListener((eventData) => { OnAreaSelected(area); });
			trigger.triggers.Add(entry);
		}
	}

	void DestroyAreas()
	{
		foreach (InvestigableArea area in areas)
		{
			Destroy(area.gameObject);
		}

		// The list is cleared so the next CreateAreas starts from empty; Destroy itself takes
		// effect at the end of the frame.
		areas.Clear();
	}

	public IEnumerator Show(Action onComplete = null)
	{
		// The overlay becomes visible at once, but input stays blocked until the characters are
		// hidden and the areas exist.
		canvasGroup.alpha = 1;

		DryStage stage = DryState.ActiveChart.Stage;

		bool charactersHidden = false;
		// HideAll runs alongside the close-button tween, and the flag its callback sets is polled
		// below; if the callback never fires, Show never completes.
		stage.HideAll(() => charactersHidden = true);

		if (closeButtonState == ButtonState.Hidden)
		{
			closeButtonShow.Restart(true);
			yield return closeButtonShow.WaitForCompletion();
			closeButtonState = ButtonState.Shown;

			CanvasGroup group = closeButton.GetComponent<CanvasGroup>();
			group.interactable = true;
			group.blocksRaycasts = true;
		}

		while (!charactersHidden)
		{
			yield return null;
		}

		areasGroup.alpha = 1;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		CreateAreas();

		if (onComplete != null)
			onComplete();
	}

	public IEnumerator Hide(Action onComplete = null)
	{
		DryStage stage = DryState.ActiveChart.Stage;
		bool charactersShown = false;
		stage.ShowHiding(() => charactersShown = true);

		// A one-shot fade of the areas over half of tweenDuration, which is 0.3 s with the default
		// 0.6, killed once it finishes.
		Sequence hide = DOTween.Sequence().SetEase(Ease.InQuad);
		hide.SetAutoKill(true);
		hide.Append(areasGroup.DOFade(0, tweenDuration / 2f));

		// Input is cut before any fade starts, so areas can't be clicked while they disappear.
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;

		hide.Restart(true);

		// The area fade keeps running while this waits for the close button.
		if (closeButtonState == ButtonState.Shown)
		{
			closeButtonHide.Restart(true);
			yield return closeButtonHide.WaitForCompletion();
			closeButtonState = ButtonState.Hidden;
		}

		yield return hide.WaitForCompletion();

		while (!charactersShown)
		{
			yield return null;
		}

		canvasGroup.alpha = 0;
		DestroyAreas();

		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// Like the other Hide, but with showHiding false it neither restores the stage characters nor
	/// waits for them. A call passing only an Action binds to the first overload, since an Action
	/// doesn't convert to bool.
	/// </summary>
	public IEnumerator Hide(bool showHiding = true, Action onComplete = null)
	{
		DryStage stage = DryState.ActiveChart.Stage;

		bool charactersShown = false;

		if (showHiding)
			stage.ShowHiding(() => charactersShown = true);

		Sequence hide = DOTween.Sequence().SetEase(Ease.InQuad);
		hide.SetAutoKill(true);
		hide.Append(areasGroup.DOFade(0, tweenDuration / 2f));

		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;

		hide.Restart(true);

		if (closeButtonState == ButtonState.Shown)
		{
			closeButtonHide.Restart(true);
			yield return closeButtonHide.WaitForCompletion();
			closeButtonState = ButtonState.Hidden;
		}

		yield return hide.WaitForCompletion();

		if (showHiding)
		{
			while (!charactersShown)
			{
				yield return null;
			}
		}

		canvasGroup.alpha = 0;
		DestroyAreas();

		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// Replays the show tween without checking the state, then enables the button and spawns areas;
	/// unlike Show, it neither hides characters nor enables the overlay's own CanvasGroup.
	/// </summary>
	public IEnumerator ShowCloseButton(Action onComplete = null)
	{
		closeButtonShow.Restart(true);
		yield return closeButtonShow.WaitForCompletion();

		CanvasGroup group = closeButton.GetComponent<CanvasGroup>();
		group.interactable = true;
		group.blocksRaycasts = true;
		closeButtonState = ButtonState.Shown;
		CreateAreas();

		if (onComplete != null)
			onComplete();
	}

	public IEnumerator HideCloseButton(Action onComplete = null)
	{
		// Area input is blocked during the tween and restored only after the areas are destroyed.
		areasGroup.interactable = false;
		areasGroup.blocksRaycasts = false;

		CanvasGroup group = closeButton.GetComponent<CanvasGroup>();
		group.interactable = false;
		group.blocksRaycasts = false;

		closeButtonHide.Restart(true);
		yield return closeButtonHide.WaitForCompletion();
		closeButtonState = ButtonState.Hidden;

		DestroyAreas();

		areasGroup.interactable = true;
		areasGroup.blocksRaycasts = true;

		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// Passes this menu and the chosen area to the active chart's handler.
	/// </summary>
	public void OnAreaSelected(InspectableArea area)
	{
		DryState.ActiveChart.InvestigationHandler.OnAreaSelected(this, area);
	}

	public void OnExitButton()
	{
		DryState.ActiveChart.InvestigationHandler.OnExitButton(this);
	}

	/// <summary>
	/// A menu is openable only when there is a background with at least one active inspectable
	/// area, the same filter CreateAreas uses.
	/// </summary>
	public bool IsOpenable()
	{
		if (DryState.ActiveChart.Background == null)
			return false;

		bool isOpenable = false;

		foreach (InspectableArea area in DryState.ActiveChart.Background.InspectableAreas)
		{
			if (area.Active)
			{
				isOpenable = true;
				break;
			}
		}

		return isOpenable;
	}
}
