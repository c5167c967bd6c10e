/*
 * A diary objective with an identifier, a description and a completed flag. The description goes
 * through Fungus localization, and only the completed flag is saved.
 */
using System;

using Fungus;
using UnityEngine;

public class DiaryObjective : MonoBehaviour, ILocalizable, ISaveLoadable {

	[SerializeField] protected string identifier;
	public string ID {
		get {
			return identifier;
		}
	}

	[SerializeField] protected string description;
	public virtual string Description {
		get { return description; }
	}

	[SerializeField] protected bool completed = false;
	public bool Completed {
		get {
			return completed;
		}
		set {
			completed = value;
		}
	}

	public virtual string GetDescription() {
		return string.Empty;
	}
	public virtual string GetStandardText() {
		// Turns "\r\n" into "\n" and drops any other "\r".
		return description.Replace("\r\n", "\n").Replace("\r", string.Empty);
	}
	public virtual string GetStringId() {
		return "DIARY.OBJECTIVE." + name + "." + identifier;
	}
	public virtual void SetStandardText(string standardText) {
		description = standardText;
	}

	//	SAVING & LOADING.
	public string GetID() {
		// The save key differs from the localization id, for example "Day1.Objective.A".
		return name + ".Objective." + identifier;
	}
	public void Save(out DataBag data) {
		data = new DataBag();
		data.keys.Add("completed");	data.values.Add(string.Empty + completed);
	}
	public void Load(DataBag data) {
		// A bag without a "completed" key gives index -1, and the lookup throws.
		completed = Convert.ToBoolean(data.values[data.keys.IndexOf("completed")]);
	}
}
