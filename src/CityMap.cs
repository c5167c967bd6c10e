/*
 * Shows a map of the locations that can be visited and passes the player's pick to the active
 * chart's city map handler. Each Show destroys the markers left from the previous opening and
 * rebuilds them from Locations.Instance.LocationsList. The new markers are collected in toAnimate
 * before the base window's animations are created and played. IsOpenable decides whether the map
 * may be opened at all.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


public class CityMap : DryWindow, ICityMapHandler, IOpenable
{
    [SerializeField]
    private RectTransform locationsContainer;
    [SerializeField]
    private GameObject locationPrefab;
    [SerializeField]
    private AudioClip travelSound;
    [SerializeField]
    private List<Sprite> bridgeImages;

    public AudioClip TravelSound
    {
        get { return travelSound; }
    }

    public List<Sprite> BridgeImages
    {
        get { return bridgeImages; }
    }

    #region Singleton

    private static CityMap instance;
    public static CityMap Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Only the first CityMap to wake becomes Instance; any later one still runs the base Awake but
    /// leaves the static reference alone.
    /// </summary>
    public override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        base.Awake();
    }

    #endregion

    public override IEnumerator Show(Action onComplete = null)
    {
        gameObject.SetActive(true);

        // First get rid of old location markers
        foreach (var rect in toAnimate)
        {
            Destroy(rect.gameObject);
        }

        // The list is emptied after destroying its objects so it holds only markers made during
        // this call.
        toAnimate.Clear();

        // Create new location markers from the locations data
        foreach (var info in Locations.Instance.LocationsList)
        {
            // Locations not marked visitable get no marker, so they can never be picked from the
            // map.
            if (!info.visitable)
            {
                continue;
            }

            var marker = Instantiate(locationPrefab, locationsContainer.transform, false);

            // The marker is parented to locationsContainer without keeping world position, so the
            // location's local position is applied inside that container.
            marker.transform.localPosition = info.position.localPosition;

            var label = marker.GetComponent<HoverLabel>();
            label.ID = info.location.GetStringId();

            // Hook up button.
            var button = marker.GetComponent<Button>();
            // The lambda captures this iteration's info, so each marker reports its own location
            // when clicked.
            button.onClick.AddListener( delegate { OnLocationSelected(info.location); } );

            // If the location is the current location, highlight it
            if (info.location == DryState.ActiveChart.Location)
            {
                var locationMarker = marker.GetComponent<LocationMarker>();
                locationMarker.SetCurrent(true);
            }

            toAnimate.Add(marker.GetComponent<RectTransform>());
        }

        // Runs only after toAnimate holds every new marker, so the animations cover this opening's
        // markers.
        CreateAnimations(true);

        yield return StartCoroutine(base.Show(onComplete));
    }

    public override IEnumerator Hide(Action onComplete = null)
    {
        // Make sure the CityMap is enabled while hiding.
        // It might have been disabled while fast-forwarding
        gameObject.SetActive(true);
        yield return StartCoroutine(base.Hide(onComplete));
    }

    #region Public members

    /// <summary>
    /// Forwards the pick, with this map, to whichever handler the active chart holds at click time.
    /// </summary>
    public void OnLocationSelected(Location location)
    {
        DryState.ActiveChart.CityMapHandler.OnLocationSelected(this, location);
    }

    public void OnExitButton()
    {
        DryState.ActiveChart.CityMapHandler.OnExitButton(this);
    }
    #endregion

    #region IOpenable implementation

    /// <summary>
    /// Returns true only when at least one location is visitable and Locations.Instance.CanTravel
    /// is set; an empty list gives false.
    /// </summary>
    public bool IsOpenable()
    {
        bool found = false;
        foreach(Locations.LocationInfo info in Locations.Instance.LocationsList)
        {
            if (info.visitable)
            {
                found = true;
                break;
            }
        }

        if (!Locations.Instance.CanTravel)
        {
            found = false;
        }

        return found;
    }

    #endregion
}
