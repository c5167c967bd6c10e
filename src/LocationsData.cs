/*
 * Saves the Locations CanTravel flag and one LocationData per entry of LocationsList. Load sets
 * the flag on the singleton and has each record restore itself.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable version of a Locations, for quick saving
/// </summary>
[Serializable]
public class LocationsData : ISaveable<Locations>
{
    public bool canTravel;
    public LocationData[] locations;

    public LocationsData() { }

    public void Save(Locations data)
    {
        canTravel = data.CanTravel;

        // Records follow LocationsList order, one per entry.
        locations = new LocationData[data.LocationsList.Count];

        for (int i = 0; i < locations.Length; i++)
        {
            locations[i] = new LocationData();
            locations[i].Save(data.LocationsList[i]);
        }
    }

    public void Load()
    {
        Locations.Instance.CanTravel = canTravel;

        foreach (var location in locations)
        {
            location.Load();
        }
    }
}
