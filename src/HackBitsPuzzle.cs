/*
 * Fungus command that runs a bits puzzle minigame. It fades out the audio already playing, plays
 * its own music, starts a 4 by 4 puzzle in HackNumbersGrid, and runs the block the puzzle reports.
 * Mode picks when the parent resumes: Wait after that block finishes, Continue once the puzzle
 * reports, ImmediateContinue as soon as the puzzle music starts. Stop halts the parent once the
 * puzzle reports. Afterward the puzzle music fades out and the earlier volumes come back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

[Fungus.CommandInfo("Flow",
				 "Puzzle Hack Bits",
				 "Hack bits puzzle minigame.")]
[AddComponentMenu("")]
public class HackBitsPuzzle : Command
{
	#region FIELDS
	[SerializeField]
	private Mode mode;
	[SerializeField]
	private AudioClip music;
	[SerializeField]
	private Block clearBlock;
	#endregion
	#region FUNGUS METHODS
	public enum Mode
	{
		Wait,
		Continue,
		Stop,
		ImmediateContinue
	}
	public override void OnEnter()
	{
		System.Action callback = () => { };
		System.Action after = () => { };
		System.Action immediate = () => { };
		if (mode == Mode.Wait)
		{
			callback = Continue;
		}
		if (mode == Mode.Stop)
		{
			after = () => { StopParentBlock(); };
		}
		if (mode == Mode.Continue)
		{
			after = Continue;
		}
		if (mode == Mode.ImmediateContinue)
		{
			immediate = Continue;
		}
		StartCoroutine(Execute(immediate, after, callback));
	}
	private IEnumerator Execute(System.Action immediate, System.Action after, System.Action callback)
	{
		// Volumes are stored by clip, so they can be restored after the puzzle.
		Dictionary<AudioClip, float> volumes = new Dictionary<AudioClip, float>();
		foreach (DryAudio.PlayingAudio audio in DryAudio.Instance.PlayingAudioList)
		{
			volumes.Add(audio.Clip, audio.Source.volume);
			// Each clip fades to zero over one second; the 1.1 second wait below lets those fades
			// finish.
			DryAudio.Instance.SetVolume(audio.Clip, 0, 1f);
		}
		yield return new WaitForSeconds(1.1f);
		DryAudio.Instance.PlayMusic(music, 0, 0, true);
		DryAudio.Instance.SetVolume(music, 1, 1.5f);
		immediate();
		// With a null block, callback runs at once, so Wait mode still resumes the parent.
		yield return StartCoroutine(HackNumbersGrid.Instance.StartBitsPuzzle(4, 4, clearBlock, delegate(Block x)
		{
			if(x != null)
			{
				x.GetFlowchart().ExecuteBlock(x, 0, callback);
			}
			else
			{
				callback();
			}
			after();
		}));
		DryAudio.Instance.SetVolume(music, 0, 0.8f);
		yield return new WaitForSeconds(0.8f);
		DryAudio.Instance.Stop(music);
		// Only the clips that played before the puzzle get their volume back; audio started since
		// keeps its own.
		foreach (DryAudio.PlayingAudio audio in DryAudio.Instance.PlayingAudioList)
		{
			if (volumes.ContainsKey(audio.Clip))
			{
				DryAudio.Instance.SetVolume(audio.Clip, volumes[audio.Clip], 1f);
			}
		}
		yield return new WaitForSeconds(1f);
	}
	/// <summary>
	/// ImmediateContinue has no case, so its summary has no mode suffix.
	/// </summary>
	public override string GetSummary()
	{
		string summary = "Hack bits puzzle";
		switch (mode)
		{
			case Mode.Wait:
				summary += " in wait mode";
				break;
			case Mode.Continue:
				summary += " in continue mode";
				break;
			case Mode.Stop:
				summary += " in stop mode";
				break;
		}
		return summary;
	}
	public override void GetConnectedBlocks(ref List<Block> connectedBlocks)
	{
		if (clearBlock != null)
		{
			connectedBlocks.Add(clearBlock);
		}
	}
	public override Color GetButtonColor()
	{
		return new Color32(220, 150, 250, 255);
	}
	#endregion
}
