/*
 * A contents entry that shows its alternative text once its Decision is made. For localization the
 * two texts are joined with "/" and split apart again.
 */
using Fungus;
using UnityEngine;

public class VariableDiaryContentsEntry: DiaryContentsEntry {
			
	[SerializeField, Multiline] string alternativeContents;
	[SerializeField] Decision alternativeTrigger;
	public override string Contents {
		get { 
			return alternativeTrigger.Made ? alternativeContents : contents;
		}
	}

	public override string GetDescription() {
		return string.Empty;
	}
	public override string GetStandardText() {
		// "Hello" and "Bye" become "Hello/Bye".
		return contents + "/" + alternativeContents;
	}
	public override string GetStringId() {
		return "DIARY.CONTENTS.VARIABLE.ENTRY." + name + "." + ID;
	}
	public override void SetStandardText(string standardText) {
		// Only an exact two-part split is used. "a/b/c" gives three parts, so both texts stay
		// unchanged.
		string[] textContents = standardText.Split(new char[] { '/' });
		if (textContents.Length == 2) {
			contents = textContents[0];
			alternativeContents = textContents[1];
		}
	}
}
