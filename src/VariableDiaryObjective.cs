/*
 * An objective whose description switches to the alternative text once its Decision is made. For
 * localization the two texts are joined with "/".
 */
using Fungus;
using UnityEngine;

public class VariableDiaryObjective : DiaryObjective{
			
	[SerializeField] string alternativeDescription;
	[SerializeField] Decision alternativeTrigger;
	public override string Description {
		get { 
			return alternativeTrigger.Made ? alternativeDescription : description;
		}
	}

	public override string GetDescription() {
		return string.Empty;
	}
	public override string GetStandardText() {
		// "Find key" and "Key found" become "Find key/Key found".
		return description + "/" + alternativeDescription;
	}
	public override string GetStringId() {
		return "DIARY.OBJECTIVE.VARIABLE." + name + "." + identifier;
	}
	public override void SetStandardText(string standardText) {
		// Any "/" inside either text changes the number of parts, and then nothing is assigned.
		string[] textContents = standardText.Split(new char[] { '/' });
		if (textContents.Length == 2) {
			description = textContents[0];
			alternativeDescription = textContents[1];
		}
	}
}
