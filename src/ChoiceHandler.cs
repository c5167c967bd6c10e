/*
 * Gives subclasses one overridable hook, empty here, for reacting to a selected choice.
 */
using UnityEngine;

public class ChoiceHandler : Handler
{
    public virtual void OnChoiceSelected(DryChoice obj, Choice choice)
    {

    }
}
