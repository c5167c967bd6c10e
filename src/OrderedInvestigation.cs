/*
 * Puzzle command in which the player must select inspectable areas of an investigation screen in a
 * fixed order. It installs a shared OrderedInvestigationHandler as the active chart's
 * investigation handler and may hide the stage first. It then fades to the puzzle background,
 * shows the investigation and polls the handler each frame until the sequence is completed or the
 * player exits. Afterwards it restores the previous handler and background, may call the stage's
 * ShowHiding, and runs either the complete or the not-complete block. The mode decides how the
 * calling block relates to that block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Puzzles",
             "Ordered Investigation",
             "Select areas in the correct order.")]
public class OrderedInvestigation : Command
{
    [SerializeField] private Mode mode;
    [SerializeField] public  Background background;
    [SerializeField] [EntryType(typeof(Investigation))] private ProxyEntry investigationEntry;
    [SerializeField] private bool hideShowingOnStart = false;
    [SerializeField] private bool showHidingOnComplete = false;
    [SerializeField] private List<InspectableArea> orderOfAreasToInvestigate = null;
    [SerializeField] private Block completeBlock = null;
    [SerializeField] private Block notCompleteBlock = null;
    [SerializeField] private AudioClip selectSound;
    [SerializeField] private AudioClip completeSound;
    /// <summary>
    /// Static, so a single handler instance is shared by every OrderedInvestigation command. Init
    /// resets its state at the start of each run.
    /// </summary>
    public static OrderedInvestigationHandler orderedInvestigationHandler;

    /// <summary>
    /// Wait resumes this block when the chosen outcome block finishes. Continue resumes this block
    /// as soon as that block has been started. Stop stops this block at that same point.
    /// </summary>
    public enum Mode
    {
        Wait = 0,
        Continue,
        Stop
    }

    public class OrderedInvestigationHandler : InvestigationHandler
    {
        public enum Result
        {
            None = 0,
            Completed,
            Exited,
        }

        private Result result = Result.None;
        private AudioClip selectSound;
        private List<InspectableArea> orderOfAreasToInvestigate;
        /// <summary>
        /// Position in orderOfAreasToInvestigate of the next area the player has to select.
        /// </summary>
        private int currentIndex = 0;

        public Result GetResult()
        {
            return result;
        }

        public void Init(List<InspectableArea> orderOfAreasToInvestigate, AudioClip selectSound)
        {
            this.result = Result.None;
            this.selectSound = selectSound;
            this.orderOfAreasToInvestigate = orderOfAreasToInvestigate;
            this.currentIndex = 0;
        }

        /// <summary>
        /// Example with order [A, B, C]: selecting A then B moves currentIndex to 2. Selecting C
        /// next reaches Count (3) and sets Completed. Selecting A instead resets the index to 0 and
        /// does not count as a new first step. The list needs at least one area, since index 0 is
        /// read on the first click.
        /// </summary>
        public override void OnAreaSelected(Investigation obj, InspectableArea area)
        {
            // Once the sequence is completed, clicks until the handler is put back do nothing.
            if (result == Result.Completed)
            {
                return;
            }
            if (area == orderOfAreasToInvestigate[currentIndex])
            {          
                DryAudio.Instance.PlaySound(selectSound);
                currentIndex++;
                if (currentIndex == orderOfAreasToInvestigate.Count)
                {
                    result = Result.Completed;
                }
            }
            else
            {
                // Any wrong area sends progress back to the start, even if that area is the first
                // one in the order.
                currentIndex = 0;
            }
        }

        public override void OnAreaFinished(Investigation obj, InspectableArea area)
        {
        }

        /// <summary>
        /// Exiting ends the puzzle without completion. The polling loop in WaitSelectedArea picks
        /// this up and runs notCompleteBlock.
        /// </summary>
        public override void OnExitButton(Investigation obj)
        {
            result = Result.Exited;
        }
    }

    /// <summary>
    /// Only the first command to wake adds the handler component; later commands reuse the existing
    /// instance.
    /// </summary>
    private void Awake()
    {
        if (orderedInvestigationHandler == null)
        {
            orderedInvestigationHandler = gameObject.AddComponent<OrderedInvestigationHandler>();
        }
    }

    public override void OnEnter()
    {
        // Both callbacks start as no-ops, and each mode replaces only the one it needs. onComplete
        // is handed to the outcome block. onStarted runs right after that block has been started.
        System.Action onStarted = () => { };
        System.Action onComplete = () => { };

        if (mode == Mode.Wait)
        {
            onComplete = Continue;
        }

        if (mode == Mode.Stop)
        {
            onStarted = () => 
            {
                StopParentBlock();
            };
        }

        if (mode == Mode.Continue)
        {
            onStarted = Continue;
        }

        // The current handler is read here, before the coroutine replaces it, so that it can be
        // put back after the puzzle.
        StartCoroutine(WaitSelectedArea(DryState.ActiveChart.InvestigationHandler, onComplete, onStarted));
    }

    private IEnumerator WaitSelectedArea(InvestigationHandler oldHandler, System.Action onComplete, System.Action onStarted)
    {
        // The handler is swapped in and reset before any animation, so every area click during the
        // puzzle reaches it.
        DryState.ActiveChart.InvestigationHandler = orderedInvestigationHandler;
        orderedInvestigationHandler.Init(orderOfAreasToInvestigate, selectSound);

        bool done = false;

        // HideAll reports through a callback, and the shared done flag is polled once per frame
        // until it fires.
        if (hideShowingOnStart)
        {
            DryState.ActiveChart.Stage.HideAll(() => 
            {
                done = true; 
            });

            while (!done)
            {
                yield return null;
            }
        }

        // The background is captured before it is changed, so it can be faded back in afterwards.
        Background oldBackground = DryState.ActiveChart.Background;
        StageOptions.BackgroundOptions options = new StageOptions.BackgroundOptions();
        options.background = background;
        options.duration = 1.0f;
        options.waitUntilFinished = true;

        done = false;

        DryState.ActiveChart.Stage.ChangeAnimatedBackground(options, () => 
        {
            done = true; 
        });

        while (!done)
        {
            yield return null;
        }

        // Investigation screen taken from the inspector entry, or from the DryProxy default when
        // none is set.
        Investigation investigation = investigationEntry == null ? 
                                      DryProxy.Instance.DefaultFor<Investigation>().entry as Investigation : 
                                      investigationEntry.entry as Investigation;

        yield return StartCoroutine(investigation.Show());

        // Polled once per frame. The result changes only through the handler's area-selected and
        // exit-button callbacks.
        while (orderedInvestigationHandler.GetResult() == OrderedInvestigationHandler.Result.None)
        {
            yield return null;
        }

        Block toExecute = null;
        switch (orderedInvestigationHandler.GetResult())
        {
            // On success the coroutine waits 0.5 s, plays completeSound and then holds for 1.5 s,
            // so teardown starts 2 s after the last correct click.
            case OrderedInvestigationHandler.Result.Completed:
                toExecute = completeBlock;
                yield return new WaitForSeconds(0.5f);
                DryAudio.Instance.PlaySound(completeSound);
                yield return new WaitForSeconds(1.5f);
                break;

            case OrderedInvestigationHandler.Result.Exited:
                toExecute = notCompleteBlock;
                break;
        }

        // Restore investiagation handler
        DryState.ActiveChart.InvestigationHandler = oldHandler;
        // The investigation is hidden only after the previous handler has been reinstated.
        yield return StartCoroutine(investigation.Hide(false, null));

        // Restore old background
        options = new StageOptions.BackgroundOptions();
        options.background = oldBackground;
        options.duration = 1.0f;
        options.waitUntilFinished = true;

        done = false;

        DryState.ActiveChart.Stage.ChangeAnimatedBackground(options, () => 
        {
            done = true; 
        });

        while (!done)
        {
            yield return null;
        }

        // ShowHiding is waited on through the done flag in the same way as HideAll.
        if (showHidingOnComplete)
        {
            done = false;
            DryState.ActiveChart.Stage.ShowHiding(() =>
            {
                done = true;
            });

            while (!done)
            {
                yield return null;
            }
        }

        // toExecute is completeBlock or notCompleteBlock, depending on the result. The selected
        // one must be assigned, because it is used here without a null check.
        toExecute.GetFlowchart().ExecuteBlock(toExecute, 0, onComplete);

        // Runs only after the outcome block has been started. In Continue mode this resumes the
        // parent block, and in Stop mode it stops the parent block.
        onStarted.Invoke();
    }

    public override string GetSummary()
    {
        string description = "puzzle";

        switch (mode)
        {
            case Mode.Wait:
                description += " in wait mode";
                break;

            case Mode.Continue:
                description += " in continue mode";
                break;

            case Mode.Stop:
                description += " in stop mode";
                break;
        }

        return description;
    }

    /// <summary>
    /// Adds each assigned outcome block so the Fungus editor can draw connections to it.
    /// </summary>
    public override void GetConnectedBlocks(ref List<Block> connectedBlocks)
    {
        if (completeBlock != null)
        {
            connectedBlocks.Add(completeBlock);
        }

        if (notCompleteBlock != null)
        {
            connectedBlocks.Add(notCompleteBlock);
        }
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
