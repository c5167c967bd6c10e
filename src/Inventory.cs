using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the player owns, in the order it was acquired; callers edit the lists directly. It sits on
/// the DryStatic root so it outlives scene changes. DryInventory is only its window.
/// </summary>
public class Inventory : MonoBehaviour
{
    private static Inventory instance;

    [SerializeField]
    private List<Item> items = new List<Item>();

    [SerializeField]
    private List<Document> documents = new List<Document>();

    [SerializeField]
    private List<Biography> biographies = new List<Biography>();

    /// <summary>
    /// Whether the menu offers the Be A Good Citizen game; not saved.
    /// </summary>
    private bool beAGoodCitizenAvailable;

    public static Inventory Instance
    {
        get { return instance; }
    }

    public List<Item> Items
    {
        get { return items; }
    }

    public List<Document> Documents
    {
        get { return documents; }
    }

    public List<Biography> Biographies
    {
        get { return biographies; }
    }

    public bool BeAGoodCitizenAvailable
    {
        get { return beAGoodCitizenAvailable; }
        set { beAGoodCitizenAvailable = value; }
    }

    /// <summary>
    /// The first inventory is kept; a copy (on a second DryStatic root) destroys its GameObject.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }
}
