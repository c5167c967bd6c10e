/*
 * Runs a keypad puzzle panel: Execute fades the panel in, polls flags set by the button handlers
 * OnSelectNumber and OnExitButton, plays wrong or right feedback, fades out and passes the chosen
 * Fungus block to onComplete. The flags correct, exiting and wrongNumber, plus result, are the
 * only link between the handlers and the running coroutine. Awake must have built the show and
 * hide sequences before Execute runs, and both are replayed on every call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasGroup))]
public class DryStrongbox : MonoBehaviour 
{
	#region Private Variables

	[SerializeField]
	private float offset = 200;
	[SerializeField]
	private float tweenDuration = 0.5f;

	[SerializeField]
	private Text numberText;
	[SerializeField]
	private Image image;

	[SerializeField]
	private Sprite defaultImage;
	[SerializeField]
	private Sprite correctImage;
	[SerializeField]
	private Sprite wrongImage;
	[SerializeField]
	private RectTransform closeButton;

	[SerializeField]
	private AudioClip clickSound;
	[SerializeField]
	private AudioClip correctSound;
	[SerializeField]
	private AudioClip wrongSound;

	private static DryStrongbox instance;
	#endregion

	#region Protected Variables

	protected CanvasGroup canvasGroup;
	protected string correctString = string.Empty;

	protected Sequence show;
	protected Sequence hide;

	protected bool correct = false;
	protected bool exiting = false;
	protected bool wrongNumber = false;

	protected Fungus.Block clear;
	protected Fungus.Block exit;
	protected Fungus.Block result;
	#endregion

	public float Offset { get { return offset; } set { offset = value; } }
	public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }
	public static DryStrongbox Instance {
		get{
			return instance;
		}
	}

	#region Public Methods
	public virtual void Awake () 
	{
		// Only the first instance becomes Instance; later copies still set up their own sequences.
		if(Instance == null)
		{
			instance = this;
		}

		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		canvasGroup.alpha = 0;

		// Tween targets use the close button's x as read here, so moving it later doesn't change
		// where it comes to rest. With offset 200 and tweenDuration 0.5, the button is snapped 200
		// left and hidden, the panel fades in over 1s, then the button slides back and fades in
		// over 0.5s before input is enabled.
		show = DOTween.Sequence();
		show.SetAutoKill(false);
		CanvasGroup closeButtonGroup = closeButton.GetComponent<CanvasGroup>();
		show.Append(closeButtonGroup.DOFade(0, 0));
		show.Append(closeButton.DOLocalMoveX(closeButton.localPosition.x - offset, 0));
		show.AppendInterval(0.0001f);
		show.Append(canvasGroup.DOFade(1, tweenDuration * 2)); 
		show.Append(DOTween.Sequence()
			.Insert(0, closeButton.DOLocalMoveX(closeButton.localPosition.x, tweenDuration))
			.Insert(0, closeButtonGroup.DOFade(1, tweenDuration)));
		show.AppendCallback(() => 
			{
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;
			});

		hide = DOTween.Sequence();
		hide.SetAutoKill(false);
		// Input goes off first so no key can be pressed while the panel fades out.
		hide.AppendCallback(() => 
			{
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
			});
		hide.Append(DOTween.Sequence()
			.Insert(0, closeButton.DOLocalMoveX(closeButton.localPosition.x - offset, tweenDuration))
			.Insert(0, closeButtonGroup.DOFade(0, tweenDuration)));	
		hide.Append(canvasGroup.DOFade(0, tweenDuration * 2));
	}

	public IEnumerator Execute(string correctNumber, Fungus.Block clear, Fungus.Block exit, Action<Fungus.Block> onComplete = null)
	{
		image.sprite = defaultImage;
		numberText.text = string.Empty;
		this.clear = clear;
		this.exit = exit;
		result = null;

		correctString = correctNumber;
		correct = false;
		exiting = false;
		wrongNumber = false;

		show.Restart(true);
		yield return show.WaitForCompletion();

		// Checked once per frame; the handlers only set flags, and all visual feedback happens
		// here.
		while(!correct && !exiting)
		{
			if(wrongNumber)
			{
				// Input stays off through the two seconds of wrong feedback, after which the entry
				// is cleared for another try.
				canvasGroup.interactable = false;
				yield return new WaitForSeconds(1);
				image.sprite = wrongImage;
				DryAudio.Instance.PlaySound(wrongSound, 1);
				yield return new WaitForSeconds(1);
				image.sprite = defaultImage;
				numberText.text = string.Empty;
				canvasGroup.interactable = true;
				wrongNumber = false;
			}

			yield return null;
		}

		canvasGroup.interactable = false;

		if(correct)
		{
			yield return new WaitForSeconds(1);
			DryAudio.Instance.PlaySound(correctSound, 1);
			image.sprite = correctImage;
			yield return new WaitForSeconds(1);
		}

		hide.Restart(true);
		yield return hide.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke(result);
		}
	}

	public void OnSelectNumber(int number)
	{
		DryAudio.Instance.PlaySound(clickSound, 1);

		// Digits are appended as text, so with correctString "472" the entries "4" and "47" match
		// neither test, "472" sets correct, and "473" reaches length 3 and sets wrongNumber.
		numberText.text = numberText.text += number;

		if(numberText.text.Equals(correctString))
		{
			correct = true;
			result = clear;
		}
		else if(numberText.text.Length == correctString.Length)
		{
			wrongNumber = true;
		}
	}

	public void OnExitButton()
	{
		exiting = true;
		result = exit;
	}
	#endregion
}
