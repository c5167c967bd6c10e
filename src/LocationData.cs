/*
 * Saves one location's asset name, its destination chart's name and its visitable flag. Load finds
 * the Location among Resources assets, gets its info from Locations.Instance and restores the
 * chart and the flag.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable version of a Locations.LocationInfo, for quick saving
/// </summary>
[Serializable]
public class LocationData : ISaveable<Locations.LocationInfo>
{
    public string name;
    public string chart;
    public bool visitable;

    public LocationData() { }

    public void Save(Locations.LocationInfo data)
    {
        name = data.location.name;
        // A null destination chart is saved as string.Empty, and Load passes that value to the
        // DryChart.ActiveCharts lookup like any other name.
        chart = data.destinationChart == null ?
            string.Empty : data.destinationChart.name;

        visitable = data.visitable;
    }

    public void Load()
    {
        var locations = Resources
            .LoadAll<Location>(string.Empty);

        var location = DryData.GetObject(name, locations);

        var info = Locations.Instance.GetFor(location);
        info.destinationChart = DryData.GetObject
        (
            chart, DryChart.ActiveCharts
        );
        info.visitable = visitable;
    }
}
