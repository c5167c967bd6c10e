/*
 * Holds a demon eye's opened and closed objects so another script can toggle them.
 */
using UnityEngine;

public class DemonEye : MonoBehaviour
{
    [SerializeField]
    private GameObject openedState;

    [SerializeField]
    private GameObject closedState;

    public GameObject Opened
    {
        get { return openedState; }
    }

    public GameObject Closed
    {
        get { return closedState; }
    }
}
