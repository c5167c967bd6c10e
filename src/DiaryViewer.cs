/*
 * A window that rebuilds the diary from Diary.Instance.Entries each time it is shown. DryWindow
 * handles the show and hide animation, and the exit button goes to the active chart's diary
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DiaryViewer : DryWindow, ILogHandler, IOpenable {

	[SerializeField] FileViewer diaryContainer;
	[SerializeField] RectTransform entriesContainer;
	[SerializeField] GameObject diaryEntryPrefab;

	/// <summary>
	/// Removes every existing child and then builds one view per entry that is not null.
	/// </summary>
	public void CreateDiaryView(List<DiaryEntry> entries) {
		//  Clear out the Diary.
		foreach (Transform child in entriesContainer) {
			Destroy(child.gameObject);
		}

		foreach (DiaryEntry entry in entries) {
			if (entry != null) {
				Instantiate(diaryEntryPrefab, entriesContainer.transform).GetComponent<DiaryEntryInstance>().Init(entry);
			}
		}
	}

	public static DiaryViewer Instance {
		get {
			return instance;
		}
	}
	static DiaryViewer instance;

	/// <summary>
	/// The first viewer to wake becomes Instance, and base.Awake still runs for every viewer.
	/// </summary>
	public override void Awake() {
		if (instance == null) {
			instance = this;
		}
		base.Awake();
	}

	public override IEnumerator Show(Action onComplete = null) {
		gameObject.SetActive(true);

		//	DIARY ENTRIES.
		CreateDiaryView(Diary.Instance.Entries);
		// The container's show runs alongside the base show and is not awaited; only the base show
		// gets onComplete.
		StartCoroutine(diaryContainer.Show());

		yield return StartCoroutine(base.Show(onComplete));
	}

	public override IEnumerator Hide(Action onComplete = null) {
		// StartCoroutine needs an active object, so the viewer is activated before the base hide
		// runs.
		gameObject.SetActive(true);
		yield return StartCoroutine(base.Hide(onComplete));
	}

	public void OnExitButton() {
		DryState.ActiveChart.DiaryHandler.OnExitButton(this);
	}

	public bool IsOpenable() {
		return true;
	}
}
