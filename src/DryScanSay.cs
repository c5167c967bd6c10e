using System.Collections.Generic;
using UnityEngine;
using Fungus;

/// <summary>
/// Says a line on the scan dialog, its {dd=id}…{/dd} spans coloured and clickable, then runs the
/// block paired with the span the player clicks.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Narrative",
             "Dry Scan Say",
             "Says a line whose spans lead to blocks.")]
public class DryScanSay : Command, ILocalizable
{
    [SerializeField] [Multiline] private string storyText;
    [SerializeField] private List<DryScanDialog.SentenceBlock> blocks = new List<DryScanDialog.SentenceBlock>();
    [SerializeField] private List<Color32> colors = new List<Color32>();

    public override void OnEnter()
    {
        DryScanDialog dialog = (DryScanDialog)DryProxy.Instance.DefaultFor<DryScanDialog>().entry;
        StartCoroutine(dialog.Execute(storyText, blocks, colors, true, false, GetStringId(), block =>
        {
            // The block of the clicked span takes over from this one; without a click it goes on.
            if (block == null)
            {
                Continue();
                return;
            }
            block.GetFlowchart().ExecuteBlock(block);
            StopParentBlock();
        }));
    }

    public string GetStandardText()
    {
        return storyText.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    public void SetStandardText(string standardText)
    {
        storyText = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        return "SCAN." + GetFlowchartLocalizationId() + "." + ItemId;
    }
}
