using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Utility reference to an image containing script
/// </summary>
public class DryImages : MonoBehaviour
{
	[SerializeField] Canvas layer0;
	[SerializeField] Canvas layer3;
	[SerializeField] Texture2D blackTexture;
	/// <summary>
	/// Holds at most one black screen per canvas; FadeBlack reuses it and removes it after a fade
	/// to zero.
	/// </summary>
	[SerializeField] Dictionary<Canvas, GameObject> blackScreens;
	[SerializeField] Sprite interferenceImage;
	[SerializeField] AudioClip longInterferenceSound;
	[SerializeField] List<AudioClip> interferenceSounds;
	/// <summary>
	/// Images shown through Show, keyed by id; the other tween methods and Remove fail if the id is
	/// not present.
	/// </summary>
	[SerializeField] Dictionary<string, GameObject> images;

	private static DryImages instance = null;
	public static DryImages Instance { get { return instance; } }

	/// <summary>
	/// Interference types
	/// </summary>
	public enum InterferenceType 
	{
		/// <summary>
		/// Short
		/// </summary>
		Short = 0,

		/// <summary>
		/// Long
		/// </summary>
		Long = 1,
	}

	public enum Layer 
	{
		Layer0 = 0,
		Layer3 = 1,
	}

	void Awake()
	{
		// Only the first instance becomes the shared one; a later copy still builds its own state
		// but is not reachable through Instance.
		if (instance == null)
		{
			instance = this;
		}

		blackScreens = new Dictionary<Canvas, GameObject>();
		images = new Dictionary<string, GameObject>();

		// Builds a 32x32 opaque black texture in code, later stretched over a whole canvas by
		// FadeBlack.
		Color fillColor = new Color(0f, 0f, 0f, 1f);
		Color[] fillPixels = new Color[32 * 32];

		for (int i = 0; i < fillPixels.Length; i++)
		{
			fillPixels[i] = fillColor;
		}

		blackTexture = new Texture2D(32, 32, TextureFormat.ARGB32, false);

		blackTexture.SetPixels(fillPixels);
		blackTexture.Apply();
	}

	/// <summary>
	/// Show the specified image, and relative values
	/// </summary>
	/// <param name="id">Identifier</param>
	/// <param name="image">Image</param>
	/// <param name="x">X</param>
	/// <param name="y">Y</param>
	/// <param name="rotation">Rotation</param>
	/// <param name="scale">Scale</param>
	public void Show(string id, Sprite image, Layer layer, float x, float y, float rotation, float scale, float alpha)
	{
		GameObject imgObj = new GameObject();
		imgObj.AddComponent<RectTransform>();
		Canvas imageLayer = GetLayer(layer);
		// Parenting with worldPositionStays false keeps the new object's local values as set, so
		// the position below is in canvas space.
		imgObj.transform.SetParent(imageLayer.transform, false);
		CanvasGroup group = imgObj.AddComponent<CanvasGroup>();
		group.alpha = alpha;
		Image img = imgObj.AddComponent<Image>();
		img.sprite = image;
		img.SetNativeSize();
		imgObj.name = id;
		// x and y run from -1 to 1 relative to a 1920x1080 canvas centre; x = 1 gives 960, the
		// right edge.
		imgObj.transform.localPosition = new Vector3((1920 * x) / 2, (1080 * y) / 2);
		imgObj.transform.localScale = new Vector3(scale, scale, scale);
		imgObj.transform.localRotation = Quaternion.Euler(0, 0, rotation);
		// Adding a duplicate id throws, so an image must be removed before the same id is shown
		// again.
		images.Add(id, imgObj);
	}

	/// <summary>
	/// Moves the image to the given position
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="id">Image.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="x">X percent.</param>
	/// <param name="y">Y percent.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator ToPosition(string id, float duration, float x, float y, Action onComplete = null)
	{
		var obj = images[id];
		RectTransform rect = obj.GetComponent<RectTransform>();

		var s = DOTween.Sequence();
		// In Show's units: x = 1 moves the image to 960, the right edge.
		s.Append(rect.DOLocalMove(new Vector3((1920 * x) / 2, (1080 * y) / 2), duration));
		s.Play();

		// The coroutine waits for the tween to finish, so onComplete runs only after the move
		// ends.
		yield return s.WaitForCompletion();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Rotates the image to the given rotation
	/// </summary>
	/// <returns>The rotation.</returns>
	/// <param name="id">Image.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="rotation">Rotation.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator ToRotation(string id, float duration, float rotation, Action onComplete = null)
	{
		var obj = images[id];
		RectTransform rect = obj.GetComponent<RectTransform>();

		var s = DOTween.Sequence();
		s.Append(rect.DOLocalRotate(new Vector3(0, 0, rotation), duration));
		s.Play();

		yield return s.WaitForCompletion();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Scales the image to the given scale
	/// </summary>
	/// <returns>The scale.</returns>
	/// <param name="id">Image.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="scale">Scale.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator ToScale(string id, float duration, float scale, Action onComplete = null)
	{
		var obj = images[id];
		RectTransform rect = obj.GetComponent<RectTransform>();

		var s = DOTween.Sequence();
		s.Append(rect.DOScale(new Vector3(scale, scale, scale), duration));
		s.Play();

		yield return s.WaitForCompletion();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Fades the alpha of the image to the given value
	/// </summary>
	/// <returns>The alpha.</returns>
	/// <param name="id">Image.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="toAlpha">To alpha.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator ToAlpha(string id, float duration, float toAlpha, Action onComplete = null)
	{
		var obj = images[id];
		CanvasGroup group = obj.GetComponent<CanvasGroup>();

		var s = DOTween.Sequence();
		s.Append(group.DOFade(toAlpha, duration));
		s.Play();

		yield return s.WaitForCompletion();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Fades the black canvas, on the given layer, into the given alpha
	/// </summary>
	/// <param name="layer">Layer.</param>
	/// <param name="duration">Duration, in seconds.</param>
	/// <param name="toAlpha">To alpha.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator FadeBlack(Layer layer, float duration, float toAlpha, Action onComplete = null)
	{
		Canvas canvas = null;

		switch (layer)
		{
			case Layer.Layer0: canvas = layer0; break;
			case Layer.Layer3: canvas = layer3; break;
		}

		// Let's see if a black screen already exists
		GameObject go = null;
		blackScreens.TryGetValue(canvas, out go);
		CanvasGroup group = null;

		// Created at alpha 0, so the first fade always starts from transparent.
		if (go == null) // Don't exist, let's add it
		{
			go = new GameObject("Black Screen");
			RectTransform rt = go.AddComponent<RectTransform>();
			go.transform.SetParent(canvas.transform, false);
			rt.anchorMax = new Vector2(1.0f, 1.0f);
			rt.anchorMin = new Vector2(0.0f, 0.0f);
			rt.sizeDelta = new Vector2(0f, 0f);
			Image img = go.AddComponent<Image>();
			img.sprite = Sprite.Create(blackTexture, new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f));
			group = go.AddComponent<CanvasGroup>();
			group.alpha = 0f;
			blackScreens.Add(canvas, go);
		}

		// Read again so a screen reused from the dictionary has its group too.
		group = go.GetComponent<CanvasGroup>();

		var s = DOTween.Sequence();
		s.SetAutoKill(true);
		s.Append(group.DOFade(toAlpha, duration));
		s.Play();

		yield return s.WaitForCompletion();

		// If we have completed a fade-out, destroy the black screen
		if (toAlpha == 0)
		{
			blackScreens.Remove(canvas);
			GameObject.Destroy(go);
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Interference the specified layer and type
	/// </summary>
	/// <param name="layer">Layer.</param>
	/// <param name="type">Type.</param>
	public void Interference(Layer layer, InterferenceType type)
	{
		Canvas canvas = GetLayer(layer);
		GameObject imgObj = new GameObject();
		imgObj.AddComponent<RectTransform>();
		imgObj.transform.SetParent(canvas.transform, false);
		CanvasGroup group = imgObj.AddComponent<CanvasGroup>();
		group.alpha = 1f;
		Image img = imgObj.AddComponent<Image>();
		img.sprite = interferenceImage;
		img.SetNativeSize();
		imgObj.name = "Interference";
		imgObj.transform.localPosition = new Vector3(0f, 0f);
		// Scaled to 1.1 so the sideways shake of 48 units does not uncover the canvas edge.
		imgObj.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		imgObj.transform.localRotation = Quaternion.Euler(0, 0, 0);

		var manager = Fungus.FungusManager.Instance.MusicManager;

		var s = DOTween.Sequence();
		s.SetAutoKill(true);

		// Each step moves 48 units and back in 0.008 s twice; both steps last about 0.032 s per
		// pass.
		s.Append(imgObj.transform.DOLocalMoveX(48f, 0.008f).SetRelative(true).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo));
		s.Append(imgObj.transform.DOLocalMoveX(-48f, 0.008f).SetRelative(true).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo));

		switch (type)
		{
			case InterferenceType.Short:
				manager.PlaySound(interferenceSounds[UnityEngine.Random.Range(0, interferenceSounds.Count)], 1f);
				// 12 passes give about 0.4 s of shake; the Long type's 64 passes give about 2 s.
				s.SetLoops(12, LoopType.Restart);
				break;
			case InterferenceType.Long:
				manager.PlaySound(longInterferenceSound, 1f);
				s.SetLoops(64, LoopType.Restart);
				break;
		}

		// The overlay destroys itself when the shake ends, so it is not tracked in images.
		s.OnComplete(() =>
			{
				GameObject.Destroy(imgObj);
			});

		s.Play();
	}

	/// <summary>
	/// Removes the image with the given id
	/// </summary>
	/// <param name="id">Image.</param>
	public void Remove(string id)
	{
		// Indexing throws for an unknown id before anything is removed.
		var img = images[id];
		images.Remove(id);
		GameObject.Destroy(img);
	}

	private Canvas GetLayer(Layer layer)
	{
		Canvas r = null;

		switch (layer)
		{
			case Layer.Layer0: r = layer0; break;
			case Layer.Layer3: r = layer3; break;
		}

		return r;
	}
}
