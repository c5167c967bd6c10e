using UnityEngine;
using Fungus;

/// <summary>
/// Shows the decisions panel and goes on when its start button is pressed.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Events",
             "Decisions Selection",
             "Lets the player set the decisions.")]
public class DecisionsSelection : Command
{
    public override void OnEnter()
    {
        ((DecisionsSelector)DryProxy.Instance.DefaultFor<DecisionsSelector>().entry).ShowSelection(Continue);
    }
}
