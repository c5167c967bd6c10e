/*
 * A diary document made of a localizable name and its ordered contents entries. Enabled documents
 * are tracked in a static list, in the editor too.
 */
using System.Collections.Generic;

using Fungus;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DiaryEntry: MonoBehaviour, ILocalizable {

	[SerializeField] string documentName;
	public string DocumentName {
		get {
			return documentName;
		}
	}
        
	[SerializeField] List<DiaryContentsEntry> contentsEntries;
	public List<DiaryContentsEntry> ContentsEntries {
		get {
			return contentsEntries;
		}
	}

	public static List<DiaryEntry> ActiveDiaryEntries {
		get {
			return activeDiaryEntries;
		}
	}
	/// <summary>
	/// OnEnable checks before adding, so the list never holds a document twice.
	/// </summary>
	static List<DiaryEntry> activeDiaryEntries = new List<DiaryEntry>();

	protected void OnEnable() {
		if (!activeDiaryEntries.Contains(this)) {
			activeDiaryEntries.Add(this);
		}
	}
	protected void OnDisable() {
		activeDiaryEntries.Remove(this);
	}

	//	FUNGUS ILOCALIZABLE.
	public string GetDescription() {
		return string.Empty;
	}
	public string GetStandardText() {
		return documentName;
	}
	public string GetStringId() {
		// Uses only the object name, for example "DIARY.ENTRY.Day1".
		return "DIARY.ENTRY." + name;
	}
	public void SetStandardText(string standardText) {
		documentName = standardText;
	}
}
