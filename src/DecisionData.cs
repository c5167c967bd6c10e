/*
 * Copies a Decision's name and made flag into serializable fields. Load passes the saved name and
 * the Decisions singleton's list to DryData.GetObject, then writes the flag back onto the result.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable version of a Decision, for quick saving
/// </summary>
[Serializable]
public class DecisionData : ISaveable<Decision>
{
    public string name;
    public bool made;

    public DecisionData() { }

    public void Save(Decision data)
    {
        name = data.name;
        made = data.Made;

        Debug.Log("Saving decision " + data.name + " to " + data.Made);
    }

    public void Load()
    {
        var decision = DryData.GetObject
        (
            name, Decisions.Instance.DecisionsList
        );

        decision.Made = made;
    }
}
