/*
 * Shows a floating text label beside a UI element while the pointer is over it and the label is
 * active. Awake loads the shared prefab once, creates the label under this object if none is
 * assigned, and builds the fade tween at the end of the frame, once sizes are known. The text
 * comes from localization using idPrefix plus ID, and pointer events play that tween forwards or
 * backwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Fungus;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class HoverLabel : MonoBehaviour, ILocalizable, IPointerEnterHandler, IPointerExitHandler
{
	public enum Side
	{
		RIGHT,
		LEFT
	}
	#region Private Variables

	[SerializeField]
	private string idPrefix = "HOVER.LABEL.";
	[SerializeField]
	private string id;
	[SerializeField]
	private string label;
	[SerializeField]
	private Side side;
	[SerializeField]
	private float moveOffset = 48;
	[SerializeField]
	private bool autoOffset = true;
	[SerializeField]
	private Vector2 offset;
	#endregion

	#region Protected Variables

	private static GameObject hoverLabelPrefab;

	[SerializeField]
	private RectTransform hover;
	private CanvasGroup hoverGroup;
	private Text hoverLabel;
	private Sequence fade;
	private RectTransform rect;

	private bool isHovering = false;
	private bool isActive = true;
	#endregion

	public string ID {
		get {
			return id;
		}
		set {
			id = value;
			// Setting ID in code drops the prefix, so the lookup key becomes the ID alone; by
			// default, id "DOOR" looks up "HOVER.LABEL.DOOR".
			idPrefix = string.Empty;

			SetStandardText(Localization.GetLocalizedString(GetStringId()));
		}
	}

	public string Label {
		get {
			return label;
		}
		set {
			label = value;
			
			// Before Awake, hoverLabel has not been found yet; the stored label is applied later
			// by UpdateAnimation.
			if(hoverLabel != null)
			{
				hoverLabel.text = value;
			}
		}
	}

	public Side HoverSide {
		get {
			return side;
		}
		set {
			side = value;
		}
	}

	public float MoveOffset {
		get {
			return moveOffset;
		}
		set {
			moveOffset = value;
		}
	}

	public bool AutoOffset {
		get {
			return autoOffset;
		}
		set {
			autoOffset = value;
		}
	}

	public Vector2 Offset {
		get {
			return offset;
		}
		set {
			offset = value;
		}
	}

	public bool Active {
		get {
			return isActive;
		}
		set {
			SetActive(value);
		}
	}

	void Awake()
	{
		if(hoverLabelPrefab == null)
		{
			hoverLabelPrefab = (GameObject)Resources.Load("Prefabs/HoverLabel");
		}

		rect = GetComponent<RectTransform>();

		if(hover == null)
		{
			hover = Instantiate(hoverLabelPrefab, gameObject.transform, false).GetComponent<RectTransform>();
		}

		hoverGroup = hover.GetComponent<CanvasGroup>();
		hoverLabel = hover.GetComponentInChildren<Text>();

		hoverGroup.alpha = 0;

		UpdateAnimation();
	}

	public void Start()
	{
		SetStandardText(Localization.GetLocalizedString(GetStringId()));
	}

	void SetActive(bool value)
	{
		isActive = value;
		// The label shows only when it is both hovered and active; otherwise the fade plays back
		// to hidden.
		if(isHovering && isActive)
		{
			fade.PlayForward();
		}
		else
		{
			fade.PlayBackwards();
		}
	}

	void SetHovering(bool value)
	{
		isHovering = value;

		if(isHovering && isActive)
		{
			fade.PlayForward();
		}
		else
		{
			fade.PlayBackwards();
		}
	}

	protected void UpdateAnimation()
	{
		hoverLabel.text = label;
		StartCoroutine(UpdateContentSize());
	}

	IEnumerator UpdateContentSize()
	{
		// Waiting for the end of the frame lets layout set both widths before they are read. The
		// fade sequence used by SetActive and SetHovering exists only from this point on.
		yield return new WaitForEndOfFrame();

		fade = DOTween.Sequence();
		fade.SetAutoKill(false);

		RectTransform hoverRect = hover.GetComponent<RectTransform>();
		float sideMultiplier = side == Side.RIGHT ? 1 : -1;
		float baseOffset = 0;
		if(autoOffset)
		{
			// With side RIGHT, widths 100 and 80, moveOffset 48 and a zero offset, baseOffset is
			// 90, so the label starts at x 138 and fades in while moving to 90; LEFT gives -138
			// and -90.
			baseOffset += rect.rect.width / 2 + hoverRect.rect.width / 2;
		}
		 
		hover.transform.localPosition = new Vector3((baseOffset + moveOffset) * sideMultiplier + offset.x, hover.transform.localPosition.y + offset.y, hover.transform.localPosition.z);
		fade.Insert(0, hoverGroup.DOFade(1, 0.3f));
		fade.Insert(0, hover.transform.DOLocalMoveX(baseOffset * sideMultiplier + offset.x, 0.3f));
	}

	#region ILocalizable implementation

	public string GetStandardText()
	{
		return label;
	}

	public void SetStandardText(string standardText)
	{
		Label = standardText;
	}

	public string GetDescription()
	{
		return string.Empty;
	}

	public string GetStringId()
	{
		return idPrefix + ID;
	}

	#endregion

	#region IPointerEnterHandler implementation

	public void OnPointerEnter(PointerEventData eventData)
	{
		SetHovering(true);
	}

	#endregion

	#region IPointerExitHandler implementation

	public void OnPointerExit(PointerEventData eventData)
	{
		SetHovering(false);
	}

	#endregion
}
