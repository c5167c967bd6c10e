// The host's part: what the Unity player does around the scripts (register the scenes of the build, load
// one, run frames, feed input, register Resources objects, set serialized fields as the scene loader
// would). Tests and the example program use these members; the game's scripts never do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // Empties the engine: no objects, scenes, resources or input; time 0; PlayerPrefs read again
        // from Application.persistentDataPath.
        public static void Reset()
        {
            Engine.Reset();
        }

        public static void RegisterScene(int buildIndex, Action builder)
        {
            Engine.Scenes[buildIndex] = builder;
        }

        // Loads a scene at once, as the player loads the first scene: every root not kept with
        // DontDestroyOnLoad goes, the builder runs, then the new objects get Awake and OnEnable.
        public static void LoadScene(int buildIndex)
        {
            Engine.LoadNow(buildIndex);
        }

        public static void Frame()
        {
            Engine.Frame();
        }

        public static void Run(float seconds)
        {
            double end = Engine.Now + seconds - 1e-6;
            while (Engine.Now < end) Engine.Frame();
        }

        // Runs frames until the condition holds or the simulated time runs out; says whether it held.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Engine.Now + maxSeconds - 1e-6;
            while (!condition())
            {
                if (Engine.Now >= end) return false;
                Engine.Frame();
            }
            return true;
        }

        // Input.GetButtonDown(name) is true during the next frame ("Mouse0" for the left mouse button).
        public static void Press(string button)
        {
            Engine.NextButtons.Add(button);
        }

        // A GameObject registered here becomes an asset (a prefab): outside every scene, no messages;
        // its clones are live objects.
        public static void RegisterResource(string path, Object obj)
        {
            Engine.Resources.Add(new KeyValuePair<string, Object>(path, obj));
            if (obj is GameObject go) Engine.MadeAsset(go);
        }

        // Sets a field by name, private ones too, as the scene loader sets serialized fields. An array
        // given for a List field is turned into that list.
        public static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                if (value is Array array && !f.FieldType.IsArray && typeof(IList).IsAssignableFrom(f.FieldType))
                {
                    var list = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (object item in array) list.Add(item);
                    value = list;
                }
                f.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static bool QuitRequested { get { return Engine.QuitRequested; } }

        public static float Time { get { return (float)Engine.Now; } }

        // Every line Debug wrote since the last Reset.
        public static IReadOnlyList<string> Log { get { return Engine.Log; } }
    }
}
