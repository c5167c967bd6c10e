/*
 * Fungus command that starts DryGameOver's GameOver coroutine with three blocks, then lets the
 * parent block continue without waiting for it.
 */
using System.Collections.Generic;
using UnityEngine;
using Fungus;

[CommandInfo("State",
				 "Game Over",
				 "You've met with a terrible fate, haven't you?")]
[AddComponentMenu("")]
public class GameOver : Command
{
	#region FIELDS
	[SerializeField]
	private Block preContinue;
	[SerializeField]
	private Block doContinue;
	[SerializeField]
	private Block notContinue;
	#endregion
	#region GET-SET
	public Block PreContinue { get { return preContinue; } }
	public Block DoContinue { get { return doContinue; } }
	public Block NotContinue { get { return notContinue; } }
	#endregion
	#region FUNGUS COMMAND
	public override void OnEnter()
	{
		DryGameOver gm = DryGameOver.Instance;
		// With no DryGameOver instance the game-over sequence is skipped entirely.
		if(gm == null)
		{
			Continue();
			return;
		}
		// Runs as a coroutine on this command, so Continue below executes before the sequence
		// finishes.
		StartCoroutine(gm.GameOver(PreContinue, DoContinue, NotContinue));
		Continue();
	}
	public override string GetSummary ()
	{
		return "You've met with a terrible fate, haven't you?";
	}
	/// <summary>
	/// Only the non-null blocks are reported as flowchart connections.
	/// </summary>
	public override void GetConnectedBlocks (ref List<Block> connectedBlocks)
	{
		if(preContinue != null)
		{
			connectedBlocks.Add(preContinue);
		}
		if(doContinue != null)
		{
			connectedBlocks.Add(doContinue);
		}
		if(notContinue != null)
		{
			connectedBlocks.Add(notContinue);
		}
	}
	public override Color GetButtonColor()
	{
		return new Color32(240, 120, 120, 255);
	}
	#endregion
}
