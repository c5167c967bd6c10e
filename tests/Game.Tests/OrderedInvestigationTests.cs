/*
 * Plays an OrderedInvestigation on a lab background with three areas that must be picked in the
 * order Door, Safe, Desk. The constructor builds the areas, starts the command with a complete and
 * a not-complete block, and waits for the window. Select clicks hotspots by index. Ends checks
 * which block ran and that the background and investigation handler are put back.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class OrderedInvestigationTests : PuzzleTest
{
    readonly Background square, lab;
    readonly InvestigationHandler handler;
    readonly List<InspectableArea> areas = new List<InspectableArea>();
    readonly Block complete, notComplete;
    readonly Mark after;
    Investigation window;

    public OrderedInvestigationTests()
    {
        square = Chart.Background;
        lab = GameScene.Background("Lab", "Square");
        handler = Chart.InvestigationHandler;
        // Each area goes into both lab.InspectableAreas and the local list, so indexes 0, 1 and 2
        // mean Door, Desk and Safe.
        foreach (string name in new[] { "Door", "Desk", "Safe" })
        {
            InspectableArea area = lab.gameObject.AddComponent<InspectableArea>();
            area.Position = (RectTransform)Build.Child(name, lab.transform).transform;
            lab.InspectableAreas.Add(area);
            areas.Add(area);
        }
        (complete, notComplete) = (Marked("Complete"), Marked("Not Complete"));
        // The required order is areas 0, 2, 1.
        after = Play<OrderedInvestigation>(("background", lab), ("orderOfAreasToInvestigate", new[] { areas[0], areas[2], areas[1] }),
            ("completeBlock", complete), ("notCompleteBlock", notComplete));
        window = Find<Investigation>();
        RunUntil(() => window.GetComponent<CanvasGroup>().interactable);
        // While the investigation runs, the chart shows the lab and uses the command's static
        // handler; Ends checks that both are restored.
        Assert.Same(lab, Chart.Background);
        Assert.Same(OrderedInvestigation.orderedInvestigationHandler, Chart.InvestigationHandler);
    }

    void Select(params int[] picks)
    {
        List<InvestigableArea> hotspots = Screens.Get<List<InvestigableArea>>(window, "areas");
        // Each pick invokes the hotspot's PointerClick trigger directly instead of going through
        // the event system.
        foreach (int pick in picks)
            hotspots[pick].GetComponent<EventTrigger>().triggers.Single(e => e.eventID == EventTriggerType.PointerClick)
                .callback.Invoke(new PointerEventData(EventSystem.current));
    }

    void Ends(bool completed)
    {
        RunUntil(() => Done);
        // The complete block runs once only when completed and the not-complete block once only
        // otherwise, while the Mark after the command runs once either way.
        Assert.Equal((completed ? 1 : 0, completed ? 0 : 1, 1), (Runs(complete), Runs(notComplete), after.Runs));
        Assert.Same(square, Chart.Background);
        Assert.Same(handler, Chart.InvestigationHandler);
        Assert.Equal(0f, window.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AreasInTheirOrderRunTheCompleteBlockAndAWrongOneRestarts()
    {
        // A wrong third pick restarts the sequence; the later pick of area 1 is wrong again
        // because the order starts with area 0, so nothing completes yet.
        Select(0, 2, 0);
        Host.Run(1f);
        Select(1);
        Host.Run(3f);
        Assert.Equal(0, Runs(complete));
        Select(0, 2, 1);
        Ends(true);
    }

    [Fact]
    public void ExitRunsTheNotCompleteBlock()
    {
        // Closing part way through the order runs the not-complete block.
        Select(0, 2);
        Click("Close Investigation");
        Ends(false);
    }
}
