/*
 * Fungus command that writes gamePlus to DryData.Instance.GamePlusGame, the flag read by Fork's
 * GamePlusGame type, then continues at once.
 */
using UnityEngine;
using Fungus;

[CommandInfo("Specials",
				 "Game Plus Game Options",
				 "Sets or unset the game as game plus.")]
public class GamePlusGameOptions : Command
{
	#region FIELDS
	[SerializeField]
	private bool gamePlus;
	#endregion
	#region FUNGUS COMMAND
	public override void OnEnter()
	{
		DryData.Instance.GamePlusGame = gamePlus;
		Continue();
	}
	public override string GetSummary ()
	{
		return "Set Game Plus to " + gamePlus;
	}
	public override Color GetButtonColor()
	{
		return new Color32(184, 230, 255, 255);
	}
	#endregion
}
