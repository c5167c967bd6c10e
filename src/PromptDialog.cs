/*
 * Shows a two-choice prompt and runs the left or right block depending on the player's answer. The
 * call mode decides whether this block waits for the chosen block to finish, continues at once, or
 * stops. The prompt text is exposed through ILocalizable, so localisation can read it and replace
 * it.
 */
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Generic",
             "Prompt Dialog",
             "Shows a prompt dialog.")]
public class PromptDialog : Command, ILocalizable
{
    [SerializeField] private CallMode mode;
    [SerializeField] [Multiline] private string promptText;
    [SerializeField] [DropDownBlock] private Block leftBlock;
    [SerializeField] [DropDownBlock] public Block rightBlock;

    public override void OnEnter()
    {
        // onStartExecuting runs as soon as the prompt coroutine has been started, without waiting
        // for the answer. In Continue mode the block moves on while the prompt is pending, and in
        // Stop mode the parent block stops immediately. In WaitUntilFinished mode, this command
        // resumes when the chosen block completes.
        System.Action onComplete = () => { };
        System.Action onStartExecuting = () => { };

        if (mode == CallMode.WaitUntilFinished)
        {
            onComplete = Continue;
        }

        if (mode == CallMode.Stop)
        {
            onStartExecuting = () =>
            {
                StopParentBlock();
            };
        }

        if (mode == CallMode.Continue)
        {
            onStartExecuting = Continue;
        }

        StartCoroutine(DryPrompt.Instance.ExecuteActivation(promptText, 
                                                            () => 
                                                            { 
                                                                // Each choice callback uses its block directly, so
                                                                // both leftBlock and rightBlock have to be assigned.
                                                                leftBlock.GetFlowchart().ExecuteBlock(leftBlock, 0, onComplete);
                                                                return;
                                                            },
                                                            () =>
                                                            {
                                                                rightBlock.GetFlowchart().ExecuteBlock(rightBlock, 0, onComplete);
                                                                return;
                                                            }));

        onStartExecuting();
    }

    public override Color GetButtonColor()
    {
        return new Color32(255, 210, 180, 255);
    }

    public override void GetConnectedBlocks(ref System.Collections.Generic.List<Block> connectedBlocks)
    {
        if (leftBlock != null)
        {
            connectedBlocks.Add(leftBlock);
        }

        if (rightBlock != null)
        {
            connectedBlocks.Add(rightBlock);
        }
    }

    public string GetStandardText()
    {
        // Converts CRLF to LF and drops any lone CR, so the text is the same whatever line endings
        // were stored. For example, "a\r\nb" becomes "a\nb".
        return promptText.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    public void SetStandardText(string standardText)
    {
        promptText = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        // For a command whose ItemId is 12, this gives "PROMPT.DIALOG." followed by the
        // flowchart's localisation id and ".12".
        return "PROMPT.DIALOG." + GetFlowchartLocalizationId() + "." + ItemId;
    }
}
