/*
 * Holds one diary paragraph: an identifier, an active flag, text and its objectives. The text goes
 * through Fungus localization, and only the active flag is saved and loaded.
 */
using System;
using System.Collections.Generic;

using Fungus;
using UnityEngine;
			
public class DiaryContentsEntry: MonoBehaviour, ILocalizable, ISaveLoadable {

	[SerializeField] string identifier;
	public string ID {
		get {
			return identifier;
		}
	}

	[SerializeField] bool active = false;
	public bool Active {
		get {
			return active;
		}
		set {
			active = value;
		}
	}

	[SerializeField, Multiline] protected string contents;
	public virtual string Contents {
		get { 
			return contents;
		}
	}

	[SerializeField] List<DiaryObjective> objectives;
	public List<DiaryObjective> Objectives {
		get {
			return objectives;
		}
	}

	public virtual string GetDescription() {
		return string.Empty;
	}
	public virtual string GetStandardText() {
		// Normalises line breaks, so "a\r\nb\rc" becomes "a\nbc".
		return contents.Replace("\r\n", "\n").Replace("\r", string.Empty);
	}
	public virtual string GetStringId() {
		// An object named Day1 with identifier A gives "DIARY.CONTENTS.ENTRY.Day1.A".
		return "DIARY.CONTENTS.ENTRY." + name + "." + identifier;
	}
	public virtual void SetStandardText(string standardText) {
		contents = standardText;
	}

	//	SAVING & LOADING.
	public string GetID() {
		return name + ".Entry." + identifier;
	}
	public void Save(out DataBag data) {
		data = new DataBag();
		// The bool is stored as "True" or "False", which Convert.ToBoolean reads back.
		data.keys.Add("active");	data.values.Add(string.Empty + active);
	}
	public void Load(DataBag data) {
		// If the bag has no "active" key, IndexOf returns -1 and the index lookup throws.
		active = Convert.ToBoolean(data.values[data.keys.IndexOf("active")]);
	}
}
