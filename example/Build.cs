using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What Unity's editor does when a scene is authored: makes objects, fills the serialized references a
/// component leaves empty, wires buttons to their handlers, and makes blank placeholder art and sound.
/// </summary>
public static class Build
{
    static readonly HashSet<string> uiNamespaces = new HashSet<string> { "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems", "UnityEngine.Video" };

    /// <summary>
    /// The mixer that every mixer group made by Fill sends to.
    /// </summary>
    public static AudioMixer Mixer = new AudioMixer();

    public static T Make<T>(string name, Transform parent = null) where T : Component
    {
        return Fill(Child(name, parent).AddComponent<T>());
    }

    public static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.AddComponent<CanvasGroup>();
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A prefab asset (registered under Resources as "Prefabs/name").
    /// </summary>
    public static GameObject Prefab(string name)
    {
        var go = Child(name, null);
        Host.RegisterResource("Prefabs/" + name, go);
        return go;
    }

    public static T Prefab<T>(string name) where T : Component
    {
        return Fill(Prefab(name).AddComponent<T>());
    }

    /// <summary>
    /// Fills every serialized field still empty: a Unity component becomes a child object named after
    /// the field (with a CanvasGroup, which the scripts fade), a GameObject a child (a prefab when the
    /// field's name says so), and sounds, sprites, textures, materials and mixer groups blank ones.
    /// Project components, Fungus and Spine references are left for the scene to wire.
    /// </summary>
    public static T Fill<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                object value = f.GetValue(component);
                if (value is UnityEngine.Object o ? o != null : value != null) continue;
                object made = Placeholder(f.FieldType, f.Name, component.transform);
                if (made != null) f.SetValue(component, made);
            }
        }
        return component;
    }

    static object Placeholder(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject))
            return name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Prefab(name) : Child(name, parent);
        if (typeof(Component).IsAssignableFrom(type) && uiNamespaces.Contains(type.Namespace) && !type.IsAbstract)
        {
            GameObject go = Child(name, parent);
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            return type == typeof(CanvasGroup) ? go.GetComponent<CanvasGroup>() : go.AddComponentOf(type);
        }
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        if (type == typeof(Sprite)) return BlankSprite(name);
        if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = name };
        if (type == typeof(Material)) return new Material(new Shader()) { name = name };
        if (type == typeof(AudioMixerGroup))
        {
            var group = new AudioMixerGroup { name = name };
            Host.Set(group, "m_AudioMixer", Mixer);
            return group;
        }
        return null;
    }

    static Component AddComponentOf(this GameObject go, Type type)
    {
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type);
        return (Component)add.Invoke(go, null);
    }

    public static Sprite BlankSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// A button on the object, calling the handler when clicked (the editor's onClick wiring).
    /// </summary>
    public static Button On(Component target, UnityAction onClick)
    {
        Button button = target.GetComponent<Button>() ?? target.gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    public static Button On(Component parent, string name, UnityAction onClick)
    {
        return On(Child(name, parent.transform).transform, onClick);
    }

    /// <summary>
    /// A scene-wide lookup: the first live object of the type.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object
    {
        T[] all = UnityEngine.Object.FindObjectsOfType<T>();
        return all.Length > 0 ? all[0] : null;
    }

    /// <summary>
    /// The active button of that name, as a player would see it.
    /// </summary>
    public static Button Button(string name)
    {
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            if (button.name == name) return button;
        return null;
    }
}
