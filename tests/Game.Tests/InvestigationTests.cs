/*
 * Runs the hub's investigation mode. Inspectable areas are added to the active chart's background,
 * each with a marked block, and the search button turns the active ones into hotspots. Hotspot
 * events are fired straight on their EventTrigger entries. The marked blocks' counts then show
 * which area, complete and not-complete blocks ran. The tests also check the cursor highlighter,
 * that a shown character leaves the stage during a search and returns after it, and the show and
 * hide command.
 */
using System.Collections.Generic;
using Fungus;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InvestigationTests : GameTest
{
    public static Block Marked(Flowchart chart, string name)
    {
        Block block = GameScene.Block(chart, name);
        GameScene.Add<Mark>(block);
        return block;
    }

    /// <summary>
    /// Reads the count from the block's last command, so it holds only for blocks whose final
    /// command is a Mark, as Marked leaves them.
    /// </summary>
    public static int Runs(Block block) { return ((Mark)block.CommandList[block.CommandList.Count - 1]).Runs; }

    static InspectableArea Area(string name, bool active = true)
    {
        Background background = DryState.ActiveChart.Background;
        // The area sits on the background's object, runs a block of the background's own
        // flowchart, and is placed by a new child rect.
        InspectableArea area = background.gameObject.AddComponent<InspectableArea>();
        area.Block = Marked(background.GetComponent<Flowchart>(), name);
        area.Position = (RectTransform)Build.Child(name, background.transform).transform;
        area.Active = active;
        background.InspectableAreas.Add(area);
        return area;
    }

    static Investigation Search()
    {
        Scenes.Start(Scenes.Game);
        RunUntil(() => Find<DryMenu>().GetComponent<CanvasGroup>().interactable);
        return Find<Investigation>();
    }

    static List<EventTrigger> Hotspots(Investigation investigation)
    {
        // Lists hotspots only once both the investigation and its close button take input, so each
        // call also waits for that.
        RunUntil(() => investigation.GetComponent<CanvasGroup>().interactable
            && Screens.Get<RectTransform>(investigation, "closeButton").GetComponent<CanvasGroup>().interactable);
        return new List<EventTrigger>(Screens.Get<RectTransform>(investigation, "areasContainer").GetComponentsInChildren<EventTrigger>());
    }

    static void Fire(EventTrigger trigger, EventTriggerType type)
    {
        // Calls every entry registered for the event type with new event data; a type with no
        // entry does nothing.
        foreach (EventTrigger.Entry entry in trigger.triggers)
            if (entry.eventID == type) entry.callback.Invoke(new BaseEventData(EventSystem.current));
    }

    [Fact]
    public void SearchShowsAHotspotPerActiveAreaThatFocusesTheCursorAndRunsItsBlock()
    {
        Investigation investigation = Search();
        InspectableArea look = Area("Look");
        look.Position.localPosition = new Vector3(240, 120, 0);
        look.Position.sizeDelta = new Vector2(300, 200);
        Area("Hidden", false);
        DryCursor cursor = Find<DryCursor>();
        RectTransform highlighter = Screens.Get<RectTransform>(cursor, "highlighter");

        Click("searchButton");
        // The inactive area gets no hotspot, so exactly one is shown.
        EventTrigger hotspot = Assert.Single(Hotspots(investigation));
        Fire(hotspot, EventTriggerType.Select);
        Host.Run(0.5f);
        // On select the highlighter moves under the cursor with the asserted size and position; on
        // deselect it returns under the core pointer.
        Assert.Same(cursor.transform, highlighter.parent);
        Assert.Equal(new Vector2(300, 300), highlighter.sizeDelta);
        // Unity's Vector3 == compares within a small tolerance.
        Assert.True(new Vector3(100, 50, 0) == highlighter.localPosition);
        Fire(hotspot, EventTriggerType.Deselect);
        Host.Run(0.5f);
        Assert.Same(Screens.Get<RectTransform>(cursor, "corePointer"), highlighter.parent);

        Fire(hotspot, EventTriggerType.PointerClick);
        RunUntil(() => Runs(look.Block) == 1);
        Assert.True(look.Investigated);
    }

    [Fact]
    public void ExitBeforeAllAreasRunsTheNotCompleteBlockAndTheLastAreaTheCompleteBlock()
    {
        Investigation investigation = Search();
        InspectableArea first = Area("First"), second = Area("Second");
        Block complete = Marked(DryState.ActiveChart, "Complete"), notComplete = Marked(DryState.ActiveChart, "Not Complete");
        InvestigationHandler handler = DryState.ActiveChart.InvestigationHandler;
        Host.Set(handler, "areasToInvestigate", new[] { first, second });
        Host.Set(handler, "completeBlock", complete);
        Host.Set(handler, "notCompleteBlock", notComplete);
        CanvasGroup menu = Find<DryMenu>().GetComponent<CanvasGroup>();
        AnimatedCharacter julie = new GameObject("Julie").AddComponent<AnimatedCharacter>();
        GameObject portrait = Build.Prefab<StageCharacter>("Julie Portrait").gameObject;
        Build.Child("Skeleton", portrait.transform).AddComponent<SkeletonAnimation>();
        Host.Set(julie, "characterPrefab", portrait);
        // Julie is put on stage through a portrait prefab with a Spine skeleton child, so the
        // search can be seen taking her off.
        DryState.ActiveChart.Stage.RunAnimatedPortraitCommand(new AnimatedPortrait.AnimatedPortraitOptions(true) { character = julie, display = DisplayType.Show }, () => { });
        Assert.True(julie.State.onScreen);

        Click("searchButton");
        Assert.NotEmpty(Hotspots(investigation));
        Assert.False(julie.State.onScreen);
        // After clicking the first area, the investigation comes back with both hotspots still
        // listed.
        Fire(Hotspots(investigation)[0], EventTriggerType.PointerClick);
        Assert.Equal(2, Hotspots(investigation).Count);
        // Closing with an area left runs the not-complete block once and brings Julie back.
        Click("Close Investigation");
        RunUntil(() => menu.interactable);
        Assert.Equal(1, Runs(notComplete));
        Assert.True(julie.State.onScreen);

        Click("searchButton");
        // The second area completes the list, so the complete block runs without an exit. Each
        // area's block has run once and the investigation is left transparent.
        Fire(Hotspots(investigation)[1], EventTriggerType.PointerClick);
        RunUntil(() => Runs(complete) == 1);
        Assert.Equal((1, 1, 1), (Runs(first.Block), Runs(second.Block), Runs(notComplete)));
        Assert.Equal(0, investigation.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void InvestigationOptionsShowsTheHotspotsThenHidesThem()
    {
        Investigation investigation = Search();
        Area("Look");
        Block block = GameScene.Block(DryState.ActiveChart, "Search");
        // An InvestigationShow with its default type shows the hotspots, and the second one is set
        // to Hide. A Mark follows each, so the test can wait on each step.
        GameScene.Add<InvestigationShow>(block);
        Mark shown = GameScene.Add<Mark>(block);
        Host.Set(GameScene.Add<InvestigationShow>(block), "type", InvestigationShow.Type.Hide);
        Mark hidden = GameScene.Add<Mark>(block);

        DryState.ActiveChart.ExecuteBlock(block);
        RunUntil(() => shown.Runs == 1);
        Assert.Equal(1, Screens.Get<RectTransform>(investigation, "areasContainer").childCount);
        RunUntil(() => hidden.Runs == 1);
        Assert.Equal(0, investigation.GetComponent<CanvasGroup>().alpha);
    }
}
