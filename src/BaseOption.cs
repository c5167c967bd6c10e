/*
 * Base for option widgets that refresh their display through UpdateOption.
 */
using UnityEngine;

public abstract class BaseOption : MonoBehaviour
{
    public abstract void UpdateOption();
}
