/*
 * Base for UI screens whose listed elements, and an optional window panel, slide in from one side
 * and out to the other. Awake builds DOTween sequences from the positions the elements hold at
 * that moment: arrangement snaps them back there invisibly, while show and hide animate them in
 * and out. Show and Hide restart the window and list sequences together and wait for both. Each
 * listed element and the window need their own CanvasGroup, since GetComponent<CanvasGroup> is
 * called on them.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(CanvasGroup))]
public class DryWindow : MonoBehaviour, IShowable
{
	[SerializeField]
	protected List<RectTransform> toAnimate;
	[SerializeField]
	private RectTransform window;

	#region Private Variables
	[SerializeField]
	protected float offset = 200;
	[SerializeField]
	protected float tweenDuration = 0.5f;
	#endregion

	#region Protected Variables

	protected CanvasGroup canvasGroup;

	protected Sequence arrangement;
	protected Sequence show;
	protected Sequence showWindow;
	protected Sequence hide;
	protected Sequence hideWindow;
	#endregion

	public float Offset { get { return offset; } set { offset = value; } }
	public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }

	#region Public Methods
	public virtual void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		// The root stays fully visible; children are hidden one by one below, and only raycasts
		// and interaction are toggled on the root.
		canvasGroup.alpha = 1;

		CreateArrangement();
		CreateAnimations();

		foreach(RectTransform s in toAnimate)
		{
			s.GetComponent<CanvasGroup>().alpha = 0;
		}

		if(window != null)
		{
			window.GetComponent<CanvasGroup>().alpha = 0;
		}
	}
	#endregion

	/// <summary>
	/// Replays the zero-length tweens, returning every element to its Awake position at alpha 0.
	/// </summary>
	protected IEnumerator ResetArrangement()
	{
		arrangement.Restart(true);
		yield return arrangement.WaitForCompletion();
	}

	protected void CreateArrangement()
	{
		arrangement = DOTween.Sequence();
		arrangement.SetAutoKill(false);

		foreach(RectTransform s in toAnimate)
		{
			CanvasGroup group = s.GetComponent<CanvasGroup>();
			arrangement.Insert(0, s.DOLocalMoveX(s.localPosition.x, 0));
			arrangement.Insert(0, group.DOFade(0, 0));
		}

		if(window != null)
		{
			CanvasGroup group = window.GetComponent<CanvasGroup>();
			arrangement.Insert(0, window.DOLocalMoveX(window.localPosition.x, 0));
			arrangement.Insert(0, group.DOFade(0, 0));
		}
	}

	/// <summary>
	/// With notWindow or no window, showWindow stays empty, or keeps any earlier one, so Show can
	/// always restart it without a null check.
	/// </summary>
	protected void CreateShowAnimation(bool notWindow = false)
	{
		show = DOTween.Sequence();
		show.SetAutoKill(false);
		show.AppendCallback(() => 
		{
			canvasGroup.blocksRaycasts = true;
		});

		float startTime = 0.0001f;

		// Each element jumps offset to the left, then slides back to its Awake x and fades in,
		// starting 0.04s after the previous one. With three elements and tweenDuration 0.5 they
		// start at 0.0001, 0.0401 and 0.0801s, so the last finishes near 0.58s.
		foreach(RectTransform s in toAnimate)
		{
			CanvasGroup group = s.GetComponent<CanvasGroup>();
			show.Insert(0, s.DOLocalMoveX(s.localPosition.x - offset, 0));
			show.Insert(0, group.DOFade(0, 0));
			show.Insert(startTime, s.DOLocalMoveX(s.localPosition.x, tweenDuration));
			show.Insert(startTime, group.DOFade(1, tweenDuration));
			startTime += 0.04f;
		}

		if(window != null && !notWindow)
		{

			CanvasGroup windowGroup = window.GetComponent<CanvasGroup>();
			showWindow = DOTween.Sequence();
			showWindow.SetAutoKill(false);
			// The window enters from the opposite side, offset to the right.
			showWindow.Insert(0, window.DOLocalMoveX(window.localPosition.x + offset, 0));
			showWindow.Insert(0, windowGroup.DOFade(0, 0));
			showWindow.Insert(0.0001f, window.DOLocalMoveX(window.localPosition.x, tweenDuration));
			showWindow.Insert(0.0001f, windowGroup.DOFade(1, tweenDuration));
		}
		else
		{
			if(showWindow == null)
			{
				showWindow = DOTween.Sequence();
				showWindow.SetAutoKill(false);
			}
		}

		// Raycasts are blocked from the start, but interaction waits until the sequence ends.
		show.AppendCallback(() => 
		{
			canvasGroup.interactable = true;
		});
	}

	protected void CreateHideAnimation(bool notWindow = false)
	{
		hide = DOTween.Sequence();
		// The InQuad ease applies to the whole sequence's timeline.
		hide.SetEase(Ease.InQuad);
		hide.SetAutoKill(false);
		hide.AppendCallback(() => 
		{
			canvasGroup.interactable = false;
		});

		float startTime = 0.0f;

		foreach(RectTransform s in toAnimate)
		{
			CanvasGroup group = s.GetComponent<CanvasGroup>();
			// Relative moves start from wherever the element currently is, offset to the left of
			// that.
			hide.Insert(startTime, s.DOLocalMoveX(-offset, tweenDuration).SetRelative());
			hide.Insert(startTime, group.DOFade(0, tweenDuration));
			startTime += 0.04f;
		}

		if(window != null && !notWindow)
		{
			hideWindow = DOTween.Sequence();
			hideWindow.SetAutoKill(false);
			// startTime now holds the total stagger, so the window leaves after the list has
			// started: with three elements it begins 0.12s after Hide restarts it.
			hideWindow.Insert(startTime, window.DOLocalMoveX(offset, tweenDuration).SetRelative());
			hideWindow.Insert(startTime, window.GetComponent<CanvasGroup>().DOFade(0, tweenDuration));
		}
		else
		{
			if(hideWindow == null)
			{
				hideWindow = DOTween.Sequence();
				hideWindow.SetAutoKill(false);
			}
		}

		hide.AppendCallback(() => 
		{
			canvasGroup.blocksRaycasts = false;
		});
	}

	protected void CreateAnimations(bool notWindow = false)
	{
		CreateShowAnimation(notWindow);
		CreateHideAnimation(notWindow);
	}
	public virtual IEnumerator Show(Action onComplete = null)
	{
		// Both sequences play at once; the waits only ensure onComplete runs after both have
		// finished.
		showWindow.Restart(true);
		show.Restart(true);

		yield return showWindow.WaitForCompletion();
		yield return show.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	public virtual IEnumerator Hide(Action onComplete = null)
	{
		hideWindow.Restart(true);
		hide.Restart(true);

		yield return hideWindow.WaitForCompletion();
		yield return hide.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}
}
