/*
 * Runs a key decision as a Fungus command. It fades the playing audio, plays the choice music and
 * waits while KeyDecision shows the decision list. It then stops the music, restores the earlier
 * volumes and runs the block that came back from the choice. The CallMode decides whether the
 * command resumes after that block, resumes once the block starts, or stops the parent block.
 */
using Fungus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CommandInfo("Events",
    "Key Decision",
    "Make a decisive choice.")]
[AddComponentMenu("")]
public class KeyChoice : Command
{
    /// <summary>
    /// WaitUntilFinished resumes when the chosen block finishes. Continue resumes right after it
    /// starts. Stop halts the parent block at that point.
    /// </summary>
    [SerializeField] private CallMode mode;

    /// <summary>
    /// Pairs one Decision with the block to run when it is picked; the block may be left empty.
    /// </summary>
    [Serializable]
    public class ChoiceBlock
    {
        [SerializeField] public Decision decision;
        [SerializeField] public Block block;
    }

    [SerializeField] private AudioClip choiceMusic;
    [SerializeField] private List<ChoiceBlock> decisions = new List<ChoiceBlock>();

    public AudioClip ChoiceMusic
    {
        get { return choiceMusic; }
        set { choiceMusic = value; }
    }

    public List<ChoiceBlock> DecisionsList
    {
        get { return decisions; }
    }

    public override void OnEnter()
    {
        Action waitCallback = () => { };
        Action startedCallback = () => { };

        if (mode == CallMode.WaitUntilFinished) waitCallback = Continue;

        if (mode == CallMode.Stop) startedCallback = () => { StopParentBlock(); };

        if (mode == CallMode.Continue) startedCallback = Continue;

        StartCoroutine(Choose(startedCallback, waitCallback));
    }

    /// <summary>
    /// Both callbacks default to null, and each call site uses ?. so either may be absent.
    /// </summary>
    private IEnumerator Choose(Action onStarted = null, Action onComplete = null)
    {
        // Volumes are saved by position only. The restore loop reads volumes[i] in list order, so
        // it relies on the playing list holding the same clips in the same order and not having
        // grown.
        List<float> volumes = new List<float>();
        foreach(DryAudio.PlayingAudio audio in DryAudio.Instance.PlayingAudioList)
        {
            volumes.Add(audio.Source.volume);
            // Fades each clip to 0 over 0.4 s; the 1 s wait afterwards covers that fade.
            DryAudio.Instance.SetVolume(audio.Clip, 0, 0.4f);
        }
        yield return new WaitForSeconds(1f);

        DryAudio.Instance.PlayMusic(choiceMusic, 0, 0, true);
        DryAudio.Instance.SetVolume(choiceMusic, 1, 1.5f);

        Block toExecute = null;
        // The decision coroutine is yielded, so toExecute holds the callback's block once it ends.
        yield return StartCoroutine(KeyDecision.Instance.Execute(DecisionsList, block =>
        {
            toExecute = block;
        }));
        // Fade and wait are both 0.8 s, so the music is silent before Stop is called.
        DryAudio.Instance.SetVolume(choiceMusic, 0, 0.8f);
        yield return new WaitForSeconds(0.8f);
        DryAudio.Instance.Stop(choiceMusic);
        int i = 0;
        foreach (DryAudio.PlayingAudio audio in DryAudio.Instance.PlayingAudioList)
        {
            // Restores each clip to its saved volume over 0.4 s; the wait below lasts just as
            // long.
            DryAudio.Instance.SetVolume(audio.Clip, volumes[i], 0.4f);
            i++;
        }
        yield return new WaitForSeconds(0.4f);

        // toExecute is set only by the decision callback. The block's completion triggers
        // onComplete, which is Continue in WaitUntilFinished mode; a choice with no block
        // completes at once.
        if (toExecute != null)
            toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onComplete);
        else
            onComplete?.Invoke();

        // Runs after the block has started, or after onComplete when no block was chosen. In Stop
        // mode the parent block therefore halts only once the chosen block is running.
        onStarted?.Invoke();
    }

    public override Color GetButtonColor()
    {
        return new Color32(255, 100, 180, 255);
    }

    /// <summary>
    /// Reports every non-null block from the decisions list to the editor.
    /// </summary>
    public override void GetConnectedBlocks(ref List<Block> connectedBlocks)
    {
        foreach(ChoiceBlock c in decisions)
        {
            if(c.block != null)
                connectedBlocks.Add(c.block);
        }
    }
}
