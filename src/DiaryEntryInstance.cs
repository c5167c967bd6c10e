/*
 * Shows a document's name, then one contents view for each active entry, in list order.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiaryEntryInstance: MonoBehaviour {

	[SerializeField] Text documentName;
	public Text DocumentName {
		get {
			return documentName;
		}
	}

	[SerializeField] GameObject contentPrefab;

	public void Init(DiaryEntry entry) {
		documentName.text = entry.DocumentName;
		foreach (DiaryContentsEntry contents in entry.ContentsEntries) {
			// Inactive entries get no view at all.
			if (contents.Active) {
				Instantiate(contentPrefab, transform).GetComponent<DiaryContentsInstance>().Init(contents);
			}
		}
	}
}
