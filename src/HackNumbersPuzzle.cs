/*
 * Runs a hack-numbers puzzle as a Fungus command. It fades out all playing audio, starts the
 * puzzle music and waits for the 4x4 puzzle in HackNumbersGrid to finish. It then fades the music
 * out and puts every earlier clip back at its saved volume. The mode picks which of three
 * callbacks carries Continue or StopParentBlock, and that sets the point at which the parent block
 * resumes or stops.
 */
using Fungus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CommandInfo("Flow",
             "Puzzle Hack Numbers",
             "Hack numbers puzzle minigame.")]
[AddComponentMenu("")]
public class HackNumbersPuzzle : Command
{
    /// <summary>
    /// Wait continues once the block chosen by the puzzle has finished. Continue resumes as soon as
    /// the puzzle reports, without waiting for that block. Stop halts the parent block at the same
    /// point. ImmediateContinue resumes before the puzzle even starts.
    /// </summary>
    public enum Mode { Wait = 0, Continue = 1, Stop = 2, ImmediateContinue = 3 };

    [SerializeField] private Mode mode;
    [SerializeField] private AudioClip music;
    /// <summary>
    /// Passed to StartNumbersPuzzle and reported to the editor as a connected block.
    /// </summary>
    [SerializeField] private Block clearBlock;

    public override void OnEnter()
    {
        // All three start as no-ops, so Execute can call each one without checks; each mode
        // replaces at most one of them.
        Action callback = () => { };
        Action after = () => { };
        Action immediate = () => { };

        if(mode == Mode.Wait) callback = Continue;

        if(mode == Mode.Stop) after = () => { StopParentBlock(); };

        if(mode == Mode.Continue) after = Continue;

        if(mode == Mode.ImmediateContinue) immediate = Continue;

        StartCoroutine(Execute(immediate, after, callback));
    }

    /// <summary>
    /// Total timeline: 1.1 s for the fade-out, the puzzle itself, 0.8 s for the music fade-out,
    /// then 1 s for the restore fade before the coroutine ends.
    /// </summary>
    IEnumerator Execute(Action immediate, Action after, Action callback)
    {
        // Volumes are stored by clip and restored to the same clips, so audio started during the
        // puzzle keeps its own.
        Dictionary<AudioClip, float> volumes = new Dictionary<AudioClip, float>();
        foreach(DryAudio.PlayingAudio audio in DryAudio.Instance.PlayingAudioList)
        {
            volumes.Add(audio.Clip, audio.Source.volume);
            // Fades to 0 over 1 second; the 1.1 s wait that follows lets the fade finish before
            // the music starts.
            DryAudio.Instance.SetVolume(audio.Clip, 0, 1);
        }
        yield return new WaitForSeconds(1.1f);

        DryAudio.Instance.PlayMusic(music, 0, 0, true);
        // The music starts at volume 0 and rises to 1 over 1.5 s, so it fades in rather than
        // cutting in.
        DryAudio.Instance.SetVolume(music, 1, 1.5f);

        // Runs before the puzzle, which is why ImmediateContinue lets the flowchart move on while
        // the puzzle is still open.
        immediate();
        // The puzzle coroutine is yielded, so the audio restore waits for it. When the result
        // block is non-null, callback becomes that block's completion action; when it is null,
        // callback runs at once. In both cases after runs once the block has been started.
        yield return StartCoroutine(HackNumbersGrid.Instance.StartNumbersPuzzle(4, 4, clearBlock, x =>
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
        // Fade and wait share 0.8 s, so Stop only cuts the music once it is already silent.
        DryAudio.Instance.SetVolume(music, 0, 0.8f);
        yield return new WaitForSeconds(0.8f);
        DryAudio.Instance.Stop(music);
        foreach(DryAudio.PlayingAudio audio in DryAudio.Instance.PlayingAudioList)
        {
            // Clips that began during the puzzle have no saved entry and keep their current
            // volume.
            if (volumes.ContainsKey(audio.Clip))
            {
                DryAudio.Instance.SetVolume(audio.Clip, volumes[audio.Clip], 1);
            }
        }
        yield return new WaitForSeconds(1f);
    }

    public override string GetSummary()
    {
        string result = "Hack numbers puzzle";

        switch(mode)
        {
            // ImmediateContinue has no case here, so its summary is the bare text.
            case Mode.Wait: result += " in wait mode"; break;
            case Mode.Continue: result += " in continue mode"; break;
            case Mode.Stop: result += " in stop mode"; break;
        }
        return result;
    }

    public override void GetConnectedBlocks(ref List<Block> connectedBlocks)
    {
        // Only an assigned clearBlock is reported.
        if(clearBlock != null)
            connectedBlocks.Add(clearBlock);
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
