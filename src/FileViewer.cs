/*
 * A popup panel that rises into place while fading in, then keeps rising while fading out and
 * destroys its own GameObject, so each instance is shown and hidden once. Awake records the
 * resting y, moves the panel offset below it and builds both sequences; a CanvasGroup on the same
 * object is expected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class FileViewer : MonoBehaviour 
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private RectTransform contentsContainer;

	#region Private Variables
	[SerializeField]
	private float offset = 200;
	[SerializeField]
	private float tweenDuration = 0.4f;
	#endregion

	Sequence show, hide;
	public string Title {
		get
		{
			return title.text;
		}
		set
		{
			title.text = value.ToUpper();
		}
	}

	public RectTransform ContentsContainer {
		get {
			return contentsContainer;
		}
	}

	void Awake()
	{
		RectTransform window = GetComponent<RectTransform>();
		CanvasGroup group = GetComponent<CanvasGroup>();

		show = DOTween.Sequence();
		show.Insert(0, window.DOLocalMoveY(window.localPosition.y, tweenDuration));
		show.Insert(0, group.DOFade(1, tweenDuration));

		hide = DOTween.Sequence();
		hide.Insert(0, window.DOLocalMoveY(window.localPosition.y + offset, tweenDuration));
		hide.Insert(0, group.DOFade(0, tweenDuration));
		hide.AppendCallback(() => 
			{
				Destroy(gameObject);
			});
		
		group.alpha = 0;
		// With a resting y of 0 and offset 200, the panel starts at -200, Show ends at 0 and Hide
		// ends at 200.
		window.localPosition = new Vector3(window.localPosition.x, window.localPosition.y - offset, window.localPosition.z);
	}

	public IEnumerator Show(Action onComplete = null)
	{
		show.Restart(true);
		yield return show.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	public IEnumerator Hide(Action onComplete = null)
	{
		// Stops any running show tween so it does not fight hide over position and alpha.
		show.Kill();
		hide.Restart(true);
		yield return hide.WaitForCompletion();

		if(onComplete != null)
		{
			onComplete.Invoke();
		}
	}
}
