/*
 * Runs the strongbox minigame as a Fungus command by handing the correct sequence and the clear
 * and exit blocks to DryStrongbox.Instance.Execute. Execute's result callback receives a block, or
 * null, which this command runs. The mode then decides how the command's own block proceeds: Wait
 * continues only after that block finishes, Continue goes on as soon as it has started, and Stop
 * halts the parent block.
 */
using Fungus;
using System;
using UnityEngine;

[CommandInfo("Puzzles",
             "Strongbox",
             "Enter a strongbox minigame.")]
[AddComponentMenu("")]
public class StrongboxPuzzle : Command
{
    public enum Mode
    {
        Wait,
        Continue,
        Stop
    }

    [SerializeField]
    private Mode mode;
    [SerializeField]
    private string correctSequence;
    [SerializeField]
    private Block clearBlock;
    [SerializeField]
    private Block exitBlock;

    public override void OnEnter()
    {
        // Both actions default to no-ops, so each mode only has to replace the one that matters to
        // it.
        Action callback = () => { };
        Action after = () => { };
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
        StartCoroutine(DryStrongbox.Instance.Execute(correctSequence, clearBlock, exitBlock, x =>
        {
            if (x != null)
            {
                // Runs the returned block from its first command; in Wait mode, Continue is passed
                // as its completion callback.
                x.GetFlowchart().ExecuteBlock(x, 0, callback);
            }
            else
            {
                // With no block to run, Wait mode continues at once.
                callback();
            }
            // This runs right after the block is started, not after it finishes, so Continue and
            // Stop modes act immediately.
            after();
        }));
    }
    public override string GetSummary()
    {
        string summary = "Strongbox puzzle";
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
    public override void GetConnectedBlocks(ref System.Collections.Generic.List<Block> connectedBlocks)
    {
        if (exitBlock != null)
        {
            connectedBlocks.Add(exitBlock);
        }
        if (clearBlock != null)
        {
            connectedBlocks.Add(clearBlock);
        }
    }
    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
