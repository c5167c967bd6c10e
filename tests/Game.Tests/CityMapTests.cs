/*
 * Checks the city map through its UI: markers for visitable locations, the current-location
 * highlight, travel to another chart and a marker's looping tweens. Marker waits for the map to
 * accept input and finds a marker button by its HoverLabel ID. Current reports whether a marker's
 * currentMarker image is shown. Marked, Runs and Click come from InvestigationTests.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static InvestigationTests;

public class CityMapTests : GameTest
{
    static bool Current(Button marker) { return Screens.Get<Image>(marker.GetComponent<LocationMarker>(), "currentMarker").gameObject.activeSelf; }

    static Button Marker(CityMap map, string location)
    {
        RunUntil(() => map.GetComponent<CanvasGroup>().interactable);
        foreach (HoverLabel label in Screens.Get<RectTransform>(map, "locationsContainer").GetComponentsInChildren<HoverLabel>())
            if (label.ID == "LOCATION." + location) return label.GetComponent<Button>();
        return null;
    }

    [Fact]
    public void TravelCaptionsTheBridgeThenStartsTheDestinationChart()
    {
        Scenes.Start(Scenes.Game);
        CanvasGroup menu = Find<DryMenu>().GetComponent<CanvasGroup>();
        RunUntil(() => menu.interactable);
        Location harbour = GameScene.Place("Harbour", "Harbour");
        DryChart there = GameScene.Chart("Harbour Chart", menu.transform.parent, harbour);
        there.Checkpoint = Marked(there, "Arrive");
        Transform spot = Build.Child("Harbour Marker", menu.transform.parent).transform;
        Locations.Instance.LocationsList.Add(new Locations.LocationInfo { location = harbour, destinationChart = there, visitable = true, position = (RectTransform)spot });
        // Closed is not visitable, so alongside Square and Harbour the map builds two markers, not
        // three.
        Locations.Instance.LocationsList.Add(new Locations.LocationInfo { location = GameScene.Place("Closed", "Closed"), visitable = false, position = (RectTransform)spot });
        Locations.Instance.CanTravel = true;
        CityMap map = Find<CityMap>();

        Click("mapButton");
        Button here = Marker(map, "Square");
        Assert.Equal(2, Screens.Get<RectTransform>(map, "locationsContainer").childCount);
        Assert.Equal("Square", here.GetComponent<HoverLabel>().Label);
        Assert.True(Current(here) && !Current(Marker(map, "Harbour")));
        // Clicking the current location does not travel, and the map still accepts input a second
        // later.
        here.onClick.Invoke();
        Host.Run(1f);
        Assert.True(map.GetComponent<CanvasGroup>().interactable);
        Click("Close City Map");
        RunUntil(() => menu.interactable);
        Click("mapButton");

        Marker(map, "Harbour").onClick.Invoke();
        Assert.Equal(2, Screens.Get<RectTransform>(map, "locationsContainer").childCount);
        float left = Host.Time;
        Text caption = Find<DryInspect>().GetComponentInChildren<Text>();
        // Travel shows one of two captions, then starts the destination chart, runs its checkpoint
        // once and hides the caption. The whole trip takes 8 to 12 seconds of simulated time.
        RunUntil(() => caption.text.EndsWith("."));
        Assert.Contains(caption.text, new[] { "Off we go.", "On the way." });
        RunUntil(() => Runs(there.Checkpoint) == 1);
        Assert.Equal(0f, caption.transform.parent.GetComponent<CanvasGroup>().alpha);
        Assert.Same(there, DryState.ActiveChart);
        Assert.InRange(Host.Time - left, 8f, 12f);
    }

    [Fact]
    public void EachLoopOfAMarkersRingsReplacesTheirSequences()
    {
        Scenes.Start(Scenes.Game);
        CanvasGroup menu = Find<DryMenu>().GetComponent<CanvasGroup>();
        RunUntil(() => menu.interactable);
        Locations.Instance.CanTravel = true;
        Click("mapButton");
        LocationMarker marker = Marker(Find<CityMap>(), "Square").GetComponent<LocationMarker>();
        // seq2 is read after one second and again 1.8 seconds later. By then a new sequence has
        // replaced it, and the old one is no longer active.
        Host.Run(1f);
        Sequence first = Screens.Get<Sequence>(marker, "seq2");
        Host.Run(1.8f);
        Assert.NotSame(first, Screens.Get<Sequence>(marker, "seq2"));
        Assert.False(first.IsActive());
    }
}
