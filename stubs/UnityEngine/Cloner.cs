// Stand-in for Unity's Instantiate: clones a GameObject tree with its components, copying the fields that
// Unity serializes (public or [SerializeField]) and pointing references into the original tree at the
// clone's counterparts. An active clone gets Awake and OnEnable at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = CreateTree(source, map);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";

            Transform from = source.transform, to = clone.transform;
            if (parent != null)
            {
                to.parentTransform = parent;
                parent.children.Add(to);
                if (worldPositionStays)
                {
                    to.position = from.position;
                    to.rotation = from.rotation;
                }
            }
            if (position.HasValue) to.position = position.Value;
            if (rotation.HasValue) to.rotation = rotation.Value;
            if (clone.activeInHierarchy) Engine.ActivateTree(clone);
            return map[original];
        }

        static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.active = source.active;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CreateTree(child.gameObject, map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object value = f.GetValue(source);
                    if (Convert(value, map, out object converted)) f.SetValue(target, converted);
                }
            }
        }

        static bool Convert(object value, Dictionary<Object, Object> map, out object result)
        {
            result = null;
            if (value == null) return false;
            if (value is Object o)
            {
                result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            Type type = value.GetType();
            // A struct is copied whole, so an object reference inside a [Serializable] struct
            // still points into the original tree. Unity points such a reference at the clone's
            // counterpart, as it does for a plain field.
            if (type.IsValueType || value is string)
            {
                result = value;
                return true;
            }
            if (value is UnityEventBase unityEvent)
            {
                result = unityEvent.CloneFor(map);
                return true;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (Convert(array.GetValue(i), map, out object item)) copy.SetValue(item, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                    copy.Add(Convert(element, map, out object item) ? item : null);
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && !(value is IDictionary))
            {
                object copy = New(type);
                CopyFields(value, copy, map);
                result = copy;
                return true;
            }
            return false;
        }

        static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's serializer never leaves a serialized string, list, array, event or [Serializable]
        // class null: a new component or asset gets empty ones.
        internal static void FillDefaults(object target, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    Type type = f.FieldType;
                    if (type == typeof(string)) f.SetValue(target, "");
                    else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(type));
                    else if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) f.SetValue(target, Activator.CreateInstance(type, true));
                    else if (depth < 7 && type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                             && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType)
                    {
                        object value = New(type);
                        FillDefaults(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        // Rebinds a listener whose target lies in the cloned tree; listeners bound to anything else
        // than a Unity object were added at run time, and Unity does not copy those.
        internal static bool Rebind(Delegate listener, Dictionary<Object, Object> map, out Delegate rebound)
        {
            rebound = null;
            if (!(listener.Target is Object target)) return false;
            rebound = map.TryGetValue(target, out Object mapped) ? Delegate.CreateDelegate(listener.GetType(), mapped, listener.Method) : listener;
            return true;
        }
    }
}
