/*
 * Drives a full-screen eye overlay: Open and Close fire animator triggers and wait, while Show and
 * Hide fade its CanvasGroup. The object deactivates itself in Awake, so Start, which assigns the
 * canvas camera from DryCamera, runs only once something activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class FirstPersonEye : MonoBehaviour 
{
	private CanvasGroup canvasGroup;
	private Animator animator;

	private static FirstPersonEye instance;
	private bool animationFinished;
	public static FirstPersonEye Instance
	{
		get
		{
			return instance;
		}
	}

	void Start()
	{
		GetComponent<Canvas>().worldCamera = DryCamera.Instance.GetComponent<Camera>();
	}

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}

		animator = GetComponent<Animator>();
		canvasGroup = GetComponent<CanvasGroup>();

		gameObject.SetActive(false);
	}

	public void AnimationFinished()
	{
		animationFinished = true;
	}

	/// <summary>
	/// Sets a trigger without waiting for any animation to finish.
	/// </summary>
	public void SetOpened()
	{
		animator.SetTrigger("OpenState");
	}

	public void SetClosed()
	{
		animator.SetTrigger("CloseState");
	}

	public IEnumerator Open(Action onComplete = null)
	{
		animationFinished = false;
		animator.SetTrigger("Open");
		// Only AnimationFinished sets the flag, so this waits until that method is called after
		// the trigger; without that call the coroutine never ends.
		while(!animationFinished)
		{
			yield return null;
		}

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	public IEnumerator Close(Action onComplete = null)
	{
		animationFinished = false;
		animator.SetTrigger("Close");
		while(!animationFinished)
		{
			yield return null;
		}

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	public IEnumerator Show(float duration, Action onComplete)
	{
		// A fresh sequence is made per call; it fades from the current alpha to the target over
		// duration.
		Sequence s = DOTween.Sequence();
		s.Append(canvasGroup.DOFade(1, duration));
		s.Play();
		yield return s.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	public IEnumerator Hide(float duration, Action onComplete)
	{
		Sequence s = DOTween.Sequence();
		s.Append(canvasGroup.DOFade(0, duration));
		s.Play();
		yield return s.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}
}
