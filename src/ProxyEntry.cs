using System;
using UnityEngine;

/// <summary>
/// Entry stored in the scene that references a proxy instance and its type.
/// </summary>
public class ProxyEntry : MonoBehaviour
{
    public string id;
    /// <summary>
    /// Set at runtime, since Unity does not serialise a System.Type field; typeName is the stored
    /// form.
    /// </summary>
    public Type type;                   // type of the object need to be casted
    public string typeName;             // name of the type
    public Component entry;             // reference of the proxy instance entry
}
