using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place the story can be shown in: its animated picture (a SkeletonAnimation prefab played at
/// Version), its thumbnail and name, and its inspectable areas. The same GameObject holds a
/// Flowchart with the areas' blocks, and the areas' positions are its children.
/// Runs in edit mode so backgrounds register in the active list while editing as well.
/// </summary>
[ExecuteInEditMode]
public class Background : MonoBehaviour
{
    private static List<Background> activeBackgrounds = new List<Background>();

    /// <summary>
    /// The animation of the prefab to play.
    /// </summary>
    [SerializeField]
    private string version;

    [SerializeField]
    private List<InspectableArea> inspectableAreas = new List<InspectableArea>();

    /// <summary>
    /// The thumbnail, also used for save pictures.
    /// </summary>
    [SerializeField]
    private Sprite image;

    [SerializeField]
    private string locationName;

    [SerializeField]
    private GameObject backgroundPrefab;

    /// <summary>
    /// Saves find backgrounds here by name, so names must be unique.
    /// </summary>
    public static List<Background> ActiveBackgrounds
    {
        get { return activeBackgrounds; }
    }

    public string Version
    {
        get { return version; }
        set { version = value; }
    }

    public List<InspectableArea> InspectableAreas
    {
        get { return inspectableAreas; }
    }

    public Sprite Image
    {
        get { return image; }
    }

    public string LocationName
    {
        get { return locationName; }
    }

    public GameObject BackgroundPrefab
    {
        get { return backgroundPrefab; }
    }

    void OnEnable()
    {
        if (!activeBackgrounds.Contains(this))
        {
            activeBackgrounds.Add(this);
        }
    }

    void OnDisable()
    {
        activeBackgrounds.Remove(this);
    }
}
