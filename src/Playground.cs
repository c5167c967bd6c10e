/*
 * Starts a free-play session. It stores the parent block as the chart's checkpoint and sets
 * whether location travel is allowed. It then shows one showable screen and continues once that
 * screen reports it has been shown. When autosave is enabled, the game is saved first and the
 * screen appears only after the save finishes.
 */
using DG.Tweening;
using Fungus;
using UnityEngine;

[AddComponentMenu("")]
[CommandInfo("Stage",
             "Playground",
             "Starts playground session.")]
public class Playground : Command
{
    public enum ToOpen
    {
        Menu = 0,
        DialogOptions,
        Investigation,
    }

    private DryChart chart;
    [SerializeField] private ToOpen toOpen;
    [SerializeField] private ProxyEntry showable;
    [SerializeField] private bool canTravel = false;

    public Playground()
    {
    }

    public override void OnEnter()
    {
        // The owning flowchart is cast with as, so this relies on it being a DryChart.
        chart = GetFlowchart() as DryChart;
        chart.Checkpoint = ParentBlock;
        Locations.Instance.CanTravel = canTravel;

        // An assigned showable entry takes priority. toOpen picks a DryProxy default only when the
        // entry is missing or does not implement IShowable.
        IShowable toShow = showable == null ? null : showable.entry as IShowable;

        if (toShow == null)
        {
            switch (toOpen)
            {
                case ToOpen.Menu:
                    toShow = DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu;
                    break;

                case ToOpen.DialogOptions:
                    toShow = DryProxy.Instance.DefaultFor<DialogOptionsMenu>().entry as DialogOptionsMenu;
                    break;

                case ToOpen.Investigation:
                    toShow = DryProxy.Instance.DefaultFor<Investigation>().entry as Investigation;
                    break;
            }
        }

        // With autosave on, Show is started inside the save callback, so saving always finishes
        // before the screen opens.
        if (DryData.Instance.Autosave)
        {
            StartCoroutine(DryData.Instance.Save(() => 
            {
                StartCoroutine(toShow.Show(() =>
                {
                    Continue();
                }));
            }));
        }
        else
        {
            StartCoroutine(toShow.Show(() => 
            {
                Continue();
            }));
        }
    }

    public override string GetSummary()
    {
        return string.Empty;
    }

    public override void GetConnectedBlocks(ref System.Collections.Generic.List<Block> connectedBlocks)
    {
    }

    public override Color GetButtonColor()
    {
        return new Color32(80, 255, 160, 255);
    }
}
