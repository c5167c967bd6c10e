/*
 * Tracks an investigation scene. Selecting an area hides the close button, marks the area
 * investigated and runs its block, after which the active chart's investigation handler checks
 * progress. Once every listed area is done and a complete block is set, the investigation hides
 * and that block runs; otherwise the close button returns. Leaving early can first run a
 * not-complete block before the default menu shows. Init replaces all five settings, and each
 * ShowHiding flag is passed to Investigation.Hide with its block.
 */
using Fungus;
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class InvestigationHandler : Handler
{
    private static List<InvestigationHandler> activeInvestigationHandlers = new List<InvestigationHandler>();

    [SerializeField] public Background background;
    /// <summary>
    /// Only areas in this list count toward completion; an empty list counts as complete.
    /// </summary>
    [SerializeField] private List<InspectableArea> areasToInvestigate;
    [SerializeField] private Block completeBlock;
    [SerializeField] private Block notCompleteBlock;
    [SerializeField] private bool completeShowHiding = true;
    [SerializeField] private bool notCompleteShowHiding = true;

    #region Properties

    public static List<InvestigationHandler> ActiveInvestigationHandlers
    {
        get
        {
            return activeInvestigationHandlers;
        }
    }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!activeInvestigationHandlers.Contains(this))
        {
            activeInvestigationHandlers.Add(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        activeInvestigationHandlers.Remove(this);
    }

    #region Public Methods

    public virtual void Init(List<InspectableArea> toInvestigate, Block completeBlock, bool completeShowHiding, Block notCompleteBlock, bool notCompleteShowHiding)
    {
        areasToInvestigate = toInvestigate;
        this.completeBlock = completeBlock;
        this.completeShowHiding = completeShowHiding;
        this.notCompleteBlock = notCompleteBlock;
        this.notCompleteShowHiding = notCompleteShowHiding;
    }

    public virtual void OnAreaSelected(Investigation obj, InspectableArea area)
    {
        // Coroutines start on the Investigation object, so they follow its lifetime rather than
        // this handler's.
        obj.StartCoroutine(obj.HideCloseButton(() =>
        {
            // Set before the block runs, so the completion check counts this area.
            area.Investigated = true;
            Flowchart chart = area.Block.GetFlowchart();
            chart.ExecuteBlock(area.Block, 0, () =>
            {
                // Goes through the active chart's handler, which may be another instance, so its
                // area list and blocks decide.
                DryState.ActiveChart.InvestigationHandler.OnAreaFinished(obj, area);
            });
        }));
    }

    public virtual void OnAreaFinished(Investigation obj, InspectableArea area)
    {
        bool completed = true;
        // One uninvestigated area ends the scan: with areas A and B and only A done, completed is
        // false.
        foreach (InspectableArea a in areasToInvestigate)
        {
            if (!a.Investigated)
            {
                completed = false;
                break;
            }
        }
        // If all are done but no complete block is set, the close button is shown again, just as
        // when areas remain.
        if (completed && completeBlock != null)
        {
            obj.StartCoroutine(obj.Hide(completeShowHiding, () =>
            {
                completeBlock.GetFlowchart().ExecuteBlock(completeBlock);
            }));
        }
        else
        {
            obj.StartCoroutine(obj.ShowCloseButton());
        }
    }

    public virtual void OnExitButton(Investigation obj)
    {
        bool completed = true;
        foreach (InspectableArea a in areasToInvestigate)
        {
            if (!a.Investigated)
            {
                completed = false;
                break;
            }
        }
        // Goes straight to the menu when everything is investigated or no not-complete block
        // exists; Hide then always gets true.
        if (completed || notCompleteBlock == null)
        {
            obj.StartCoroutine(obj.Hide(true));
            obj.StartCoroutine((DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu).Show());
        }
        else
        {
            obj.StartCoroutine(obj.Hide(notCompleteShowHiding, () =>
            {
                // The menu shows only after the not-complete block finishes.
                notCompleteBlock.GetFlowchart().ExecuteBlock(notCompleteBlock, 0, () =>
                {
                    obj.StartCoroutine((DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu).Show());
                });
            }));
        }
    }

    #endregion
}
