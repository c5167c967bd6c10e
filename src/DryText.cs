using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fungus;

/// <summary>
/// Texts shown on screen by the Text Options command, the text twin of DryImages
/// </summary>
public class DryText : MonoBehaviour
{
	/// <summary>
	/// Prefabs of the text kinds, each a Text on its root styled for its kind.
	/// </summary>
	[SerializeField] Text titlePrefab;
	[SerializeField] Text subtitlePrefab;
	[SerializeField] Text captionPrefab;
	/// <summary>
	/// Texts shown through Show, keyed by id; the tween methods and Remove fail if the id is not
	/// present.
	/// </summary>
	[SerializeField] Dictionary<string, GameObject> texts;

	private static DryText instance = null;
	public static DryText Instance { get { return instance; } }

	/// <summary>
	/// Kind of text; commands store the value, so new kinds go last.
	/// </summary>
	public enum Type
	{
		Title = 0,
		Subtitle = 1,
		Caption = 2,
	}

	/// <summary>
	/// How the text is written; commands store the value, so new modes go last.
	/// </summary>
	public enum Mode
	{
		/// <summary>
		/// All at once
		/// </summary>
		Instant = 0,

		/// <summary>
		/// Typed out by a writer
		/// </summary>
		Typed = 1,
	}

	void Awake()
	{
		// Only the first instance becomes the shared one.
		if (instance == null)
		{
			instance = this;
		}

		texts = new Dictionary<string, GameObject>();
	}

	/// <summary>
	/// Shows a text under this object, replacing any text with the same id, and calls onWritten
	/// once it is written.
	/// </summary>
	/// <param name="id">Identifier</param>
	/// <param name="type">Type</param>
	/// <param name="mode">Mode</param>
	/// <param name="alignment">Alignment</param>
	/// <param name="text">Text</param>
	/// <param name="fontSize">Font size</param>
	/// <param name="x">X, from -1 to 1</param>
	/// <param name="y">Y, from -1 to 1</param>
	/// <param name="onWritten">On written</param>
	public void Show(string id, Type type, Mode mode, TextAnchor alignment, string text, int fontSize, float x, float y, Action onWritten)
	{
		if (texts.ContainsKey(id))
		{
			Remove(id);
		}

		Text label = Instantiate(GetPrefab(type), transform, false);
		GameObject textObj = label.gameObject;
		textObj.name = id;
		label.fontSize = fontSize;
		label.alignment = alignment;
		label.text = string.Empty;
		if (textObj.GetComponent<CanvasGroup>() == null)
		{
			textObj.AddComponent<CanvasGroup>();
		}
		// x and y run from -1 to 1 relative to a 1920x1080 canvas centre, as in DryImages.Show.
		textObj.transform.localPosition = new Vector3((1920 * x) / 2, (1080 * y) / 2);
		texts.Add(id, textObj);

		if (mode == Mode.Typed)
		{
			Writer writer = textObj.GetComponent<Writer>();
			if (writer == null)
			{
				writer = textObj.AddComponent<Writer>();
			}
			// The writer calls back when the line ends, also when Remove cuts it short.
			writer.StartCoroutine(writer.Write(text, true, false, false, null, onWritten));
		}
		else
		{
			label.text = text;
			if (onWritten != null)
			{
				onWritten();
			}
		}
	}

	/// <summary>
	/// Moves the text to the given position, in Show's coordinates
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="id">Text.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="x">X, from -1 to 1.</param>
	/// <param name="y">Y, from -1 to 1.</param>
	public IEnumerator ToPosition(string id, float duration, float x, float y)
	{
		var obj = texts[id];

		var s = DOTween.Sequence();
		s.Append(obj.transform.DOLocalMove(new Vector3((1920 * x) / 2, (1080 * y) / 2), duration));
		s.Play();

		yield return s.WaitForCompletion();
	}

	/// <summary>
	/// Fades the alpha of the text to the given value
	/// </summary>
	/// <returns>The alpha.</returns>
	/// <param name="id">Text.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="alpha">To alpha.</param>
	public IEnumerator ToAlpha(string id, float duration, float alpha)
	{
		var obj = texts[id];
		CanvasGroup group = obj.GetComponent<CanvasGroup>();

		var s = DOTween.Sequence();
		s.Append(group.DOFade(alpha, duration));
		s.Play();

		yield return s.WaitForCompletion();
	}

	/// <summary>
	/// Removes the text with the given id
	/// </summary>
	/// <param name="id">Text.</param>
	public void Remove(string id)
	{
		// Indexing throws for an unknown id before anything is removed.
		var obj = texts[id];
		texts.Remove(id);
		// Ends a text still being typed, so whoever waits for it is called back.
		Writer writer = obj.GetComponent<Writer>();
		if (writer != null)
		{
			writer.Stop();
		}
		GameObject.Destroy(obj);
	}

	private Text GetPrefab(Type type)
	{
		Text r = null;

		switch (type)
		{
			case Type.Title: r = titlePrefab; break;
			case Type.Subtitle: r = subtitlePrefab; break;
			case Type.Caption: r = captionPrefab; break;
		}

		return r;
	}
}
