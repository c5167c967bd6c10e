/*
 * Keeps lists of ProxyEntry objects keyed by a component type's full name. The static Instance
 * marks at most one proxy Global: setting it demotes the proxies found in the scene to Local, then
 * promotes the new one. A proxy saved as Global registers itself again when enabled. Lookups scan
 * the entries in order and use the first matching type name.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[ExecuteInEditMode]
public class DryProxy : MonoBehaviour
{
    [Serializable]
    public class TypeEntries
    {
        public string type;
        public List<ProxyEntry> list;

        public TypeEntries(Type type)
        {
            // Stored as the full name string so it serializes; every lookup compares it with
            // Type.FullName.
            this.type = type.FullName;
            list = new List<ProxyEntry>();
        }
    }

    public enum Scope
    {
        Global,
        Local
    }

    static DryProxy instance;

    public static DryProxy Instance
    {
        get { return instance; }
        set {

            foreach (var proxy_ in FindObjectsOfType<DryProxy>())
            {
                proxy_.scope = Scope.Local;
            }

            instance = value;

            if (instance != null)
            {
                instance.scope = Scope.Global;
            }
        }
    }

    [SerializeField]
    List<TypeEntries> entries = new List<TypeEntries>();
    public List<TypeEntries> Entries
    {
        get { return entries; }
    }

    [SerializeField]
    Scope scope = Scope.Local;
    public Scope ProxyScope
    {
        get { return scope; }
    }

    public bool HasEntries(Type type)
    {
        foreach (var type_ in entries)
        {
            if (type.FullName == type_.type)
            {
                return true;
            }
        }

        return false;
    }

    public List<ProxyEntry> EntriesFor<T>() where T : Component
    {
        return EntriesFor(typeof(T));
    }

    public List<ProxyEntry> EntriesFor(Type type)
    {
        foreach (var type_ in entries)
        {
            if (type.FullName == type_.type)
            {
                return type_.list;
            }
        }

        // An unregistered type gets a new empty list, so additions to that list are not kept on
        // the proxy.
        return new List<ProxyEntry>();
    }

    public ProxyEntry DefaultFor<T>() where T : Component
    {
        return DefaultFor(typeof(T));
    }

    public ProxyEntry DefaultFor(Type type)
    {
        foreach (var type_ in entries)
        {
            if (type_.type == type.FullName)
            {
                // The first entry is the default. A registered type with an empty list gives null,
                // the same result as an unknown type.
                return type_.list.Count > 0 ? type_.list[0] : null;
            }
        }

        return null;
    }

    void OnEnable()
    {
        if (scope == Scope.Global)
        {
            Instance = this;
        }
    }
}
