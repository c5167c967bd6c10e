using System;
using UnityEngine;

/// <summary>
/// Stores the type of a given entry component.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EntryTypeAttribute : PropertyAttribute
{
    /// <summary>
    /// Store the type of a given entry component.
    /// </summary>
    /// <param name="type">Type of the component.</param>
    public EntryTypeAttribute(Type type)
    {
        Type = type;
    }

    /// <summary>
    /// Gets the type of the component.
    /// </summary>
    /// <value>The type of the component.</value>
    public Type Type { get; private set; }
}
