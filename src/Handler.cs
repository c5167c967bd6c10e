/*
 * Base for all handlers: each enabled one, in play mode or in the editor, is kept once in a shared
 * static list and removed on disable. Subclasses override OnEnable and OnDisable, call the base
 * first and keep their own typed list the same way.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public abstract class Handler : MonoBehaviour
{
    private static List<Handler> activeHandlers = new List<Handler>();

    [SerializeField] protected string handlerName = string.Empty;

    public static List<Handler> ActiveHandlers
    {
        get
        {
            return activeHandlers;
        }
    }

    protected virtual void OnEnable()
    {
        if (!activeHandlers.Contains(this))
        {
            activeHandlers.Add(this);
        }
    }

    protected virtual void OnDisable()
    {
        activeHandlers.Remove(this);
    }

    #region Properties

    public string HandlerName
    {
        get
        {
            return handlerName;
        }
    }

    #endregion
}
