/*
 * Holds the parts of one dialog option row. DialogOptionsMenu fades each row through its required
 * CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class OptionContainer : MonoBehaviour {
			
	/// <summary>
	/// The menu slides this part sideways while the whole row fades.
	/// </summary>
	[SerializeField] RectTransform innerButton;
	public RectTransform InnerButton {
		get { return innerButton; }
	}

	[SerializeField] Text buttonText;
	public Text ButtonText {
		get { return buttonText; }
	}

	[SerializeField] Button actionButton;
	public Button ActionButton {
		get { return actionButton; }
	}

	[SerializeField] Image halo;
	public Image Halo {
		get { return halo; }
	}

	[SerializeField] Text mandatoryMark;
	public Text MandatoryMark {
		get { return mandatoryMark; }
	}
}
