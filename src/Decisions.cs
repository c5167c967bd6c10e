using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The decisions whose Made flag goes into save games. Saves match them by name, so names must be
/// unique. Nothing resets Made for a new game.
/// </summary>
public class Decisions : MonoBehaviour
{
    private static Decisions instance;

    [SerializeField]
    private List<Decision> decisionsList = new List<Decision>();

    public static Decisions Instance
    {
        get { return instance; }
    }

    public List<Decision> DecisionsList
    {
        get { return decisionsList; }
    }

    /// <summary>
    /// The scene's list replaces the one of the scene before.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
}
