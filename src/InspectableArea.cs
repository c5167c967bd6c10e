/*
 * Unity component that stores inspector-set data for an area (a Fungus block, a RectTransform and
 * two flags) behind read-write properties with no added logic.
 */
using UnityEngine;

public class InspectableArea : MonoBehaviour
{
    [SerializeField] private Fungus.Block block;
    [SerializeField] private bool investigated;
    [SerializeField] private RectTransform position;
    /// <summary>
    /// New instances start active unless the inspector overrides it.
    /// </summary>
    [SerializeField] private bool active = true;

    public Fungus.Block Block { get => block; set => block = value; }
    public bool Active { get => active; set => active = value; }
    public bool Investigated { get => investigated; set => investigated = value; }
    public RectTransform Position { get => position; set => position = value; }
}
