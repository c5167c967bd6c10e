/*
 * Shows one contents entry: it sets the text and adds one objective row per objective.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
			
public class DiaryContentsInstance : MonoBehaviour {
			
	[SerializeField] Text contents;
	public Text Contents {
		get { return contents; }
	}

	[SerializeField] List<RectTransform> spaces;

	[SerializeField] GameObject objectivePrefab;

	public void Init(DiaryContentsEntry entry) {
		contents.text = entry.Contents;
		// When the text is empty, the text and its spacer objects are removed, so only the
		// objective rows remain.
		if (entry.Contents == null || entry.Contents.Equals(string.Empty)) {
			Destroy(contents.gameObject);
			foreach (RectTransform space in spaces) {
				Destroy(space.gameObject);
			}
		}

		// Every objective gets a row, whether or not it is completed.
		foreach (DiaryObjective objective in entry.Objectives) {
			Instantiate(objectivePrefab, transform).GetComponent<DiaryObjectiveInstance>().Init(objective);
		}
	}
}
