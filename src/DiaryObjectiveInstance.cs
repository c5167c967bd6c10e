/*
 * Draws one objective as a checkbox plus text, styled by whether it is completed.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class DiaryObjectiveInstance : MonoBehaviour {
			
	[SerializeField] Image checkBoxImage;
	[SerializeField] Text description;
	[SerializeField] Sprite completedImage, notCompletedImage;
	[SerializeField] Color completedColor, notCompletedColor;

	/// <summary>
	/// One colour is shared by the checkbox and the text, so both always match.
	/// </summary>
	public void Init(DiaryObjective entry) {
		if (entry.Completed) {
			checkBoxImage.sprite = completedImage;
			checkBoxImage.color = completedColor;
			description.color = completedColor;
		}
		else {
			checkBoxImage.sprite = notCompletedImage;
			checkBoxImage.color = notCompletedColor;
			description.color = notCompletedColor;
		}
		// Description is virtual, so variable objectives show their alternative text here.
		description.text = entry.Description;
	}
}
