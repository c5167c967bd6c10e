using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city map's table: for each location, whether it can be visited, the chart it leads to and
/// its marker's position on the map. One per story scene.
/// </summary>
public class Locations : MonoBehaviour
{
    /// <summary>
    /// One location of the map. A class, so callers can change an entry they got from GetFor.
    /// </summary>
    [Serializable]
    public class LocationInfo
    {
        public Location location;
        public DryChart destinationChart;
        public bool visitable;
        public RectTransform position;
    }

    private static Locations instance;

    [SerializeField]
    private List<LocationInfo> locationsList = new List<LocationInfo>();

    /// <summary>
    /// The map opens only while travel is allowed (and some location is visitable).
    /// </summary>
    [SerializeField]
    private bool canTravel;

    public static Locations Instance
    {
        get { return instance; }
    }

    public List<LocationInfo> LocationsList
    {
        get { return locationsList; }
    }

    public bool CanTravel
    {
        get { return canTravel; }
        set { canTravel = value; }
    }

    /// <summary>
    /// The scene's table replaces the one of the scene before.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The first entry for the location, or null if it has none.
    /// </summary>
    public LocationInfo GetFor(Location location)
    {
        foreach (LocationInfo info in locationsList)
        {
            if (info.location == location)
            {
                return info;
            }
        }

        return null;
    }
}
