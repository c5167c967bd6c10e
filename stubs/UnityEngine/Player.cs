// Stand-in for UnityEngine's player services: Debug, Time, Application, PlayerPrefs (persisted in a small
// file under Application.persistentDataPath), Input (what the host injected), Resources (what the host
// registered), Screen and Cursor (values kept), and the attributes the scripts put on their classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            string line = prefix + message;
            Engine.Log.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is dropped. Unity uses it only to link the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        internal static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unity builds this path from the company and product names. Here an environment
                // variable, when set, replaces a fixed folder under local application data, and
                // the folder is created on every read.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Always false, as in a built player, whereas Unity reports true inside its editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        public static void Quit()
        {
            // Unity closes the player, but here only a flag is set.
            Engine.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (values == null || loadedFrom != file)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = file;
                    if (File.Exists(file))
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        /// <summary>
        /// Unity keeps changes in memory until PlayerPrefs.Save or a normal quit. Here every set
        /// rewrites the whole file at once, one key and value per line with a tab between them.
        /// </summary>
        static void Store(string key, string value)
        {
            Values[key] = value;
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(loadedFrom, lines);
        }

        internal static void Forget()
        {
            values = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetInt(string key, int value) { Store(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { Store(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }
    }

    public static class Input
    {
        public static bool GetButtonDown(string buttonName) { return Engine.ButtonsDown.Contains(buttonName); }

        public static bool GetMouseButtonDown(int button) { return Engine.ButtonsDown.Contains("Mouse" + button); }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            foreach (var pair in Engine.Resources)
                if (pair.Key == path) return pair.Value;
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            foreach (var pair in Engine.Resources)
                if (pair.Value is T t && (path.Length == 0 || pair.Key == path || pair.Key.StartsWith(path + "/"))) found.Add(t);
            return found.ToArray();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list, where Unity reports the modes the display supports.
        /// </summary>
        static readonly Resolution[] all =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 1920, height = 1080 },
        };
        static int currentWidth = 1920, currentHeight = 1080;

        public static int width { get { return currentWidth; } }
        public static int height { get { return currentHeight; } }
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get { return (Resolution[])all.Clone(); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentWidth = width;
            currentHeight = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class MultilineAttribute : PropertyAttribute { }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class SpaceAttribute : PropertyAttribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.LoadAsync(sceneBuildIndex);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Engine.ActiveSceneIndex };
        }

        public static int sceneCountInBuildSettings { get { return Engine.Scenes.Count; } }
    }
}
