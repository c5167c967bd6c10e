// Stand-in for the Unity player loop: the internal engine behind the object model. It keeps the live
// objects, calls the Unity messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy)
// by name, runs coroutines, defers Destroy to the end of the frame and loads scenes from the builders
// that the host registered. Time moves only by frames (1/60 s each).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int DontDestroyScene = -1;
        internal const float FrameTime = 1f / 60f;

        internal static int ActiveSceneIndex;
        internal static int FrameCount;
        internal static double Now;
        internal static bool QuitRequested;
        internal static readonly List<string> Log = new List<string>();

        // Tween engines hook in here; they run after the Update messages, as a component's Update would.
        internal static event Action Tick;
        internal static event Action Resetting;
        // After a scene's objects got Awake and OnEnable, as SceneManager.sceneLoaded.
        internal static event Action SceneLoaded;

        internal static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<KeyValuePair<string, Object>> Resources = new List<KeyValuePair<string, Object>>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> enabledComponents = new List<Component>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<int, AsyncOperation>> loads = new List<KeyValuePair<int, AsyncOperation>>();
        static readonly List<GameObject> built = new List<GameObject>();
        static int building;
        static bool inFrame;

        internal static HashSet<string> ButtonsDown = new HashSet<string>();
        internal static HashSet<string> NextButtons = new HashSet<string>();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building > 0) built.Add(go);
        }

        internal static IEnumerable<GameObject> AllInHierarchyOrder()
        {
            var result = new List<GameObject>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.isAsset) AddTree(go, result);
            return result;
        }

        static void AddTree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) AddTree(child.gameObject, result);
        }

        // ---- messages ----

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        static MethodInfo FindMessage(Type type, string message, int arguments)
        {
            if (!messages.TryGetValue(type, out var table)) messages[type] = table = new Dictionary<string, MethodInfo>();
            if (table.TryGetValue(message, out var found)) return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == message && m.GetParameters().Length == arguments) { found = m; break; }
                if (found != null) break;
            }
            table[message] = found;
            return found;
        }

        internal static bool HasMessage(Component c, string message)
        {
            return FindMessage(c.GetType(), message, 0) != null;
        }

        internal static void Send(Component c, string message, params object[] arguments)
        {
            MethodInfo m = FindMessage(c.GetType(), message, arguments.Length);
            if (m == null) return;
            try
            {
                // The value the message returns is dropped, so an IEnumerator Start runs no part
                // of its body here, whereas Unity runs such a Start as a coroutine.
                m.Invoke(c, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Broadcast(string message, params object[] arguments)
        {
            foreach (Component c in enabledComponents.ToArray())
                if (c.enabledNow) Send(c, message, arguments);
        }

        // ---- activation ----

        internal static void Activate(Component c)
        {
            if (building > 0 || c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled && !c.enabledNow)
            {
                c.enabledNow = true;
                enabledComponents.Add(c);
                Send(c, "OnEnable");
                if (!c.started && !startQueue.Contains(c)) startQueue.Add(c);
            }
        }

        static void Deactivate(Component c, bool stopRoutines)
        {
            if (c.enabledNow)
            {
                c.enabledNow = false;
                enabledComponents.Remove(c);
                Send(c, "OnDisable");
            }
            if (stopRoutines && c is MonoBehaviour m) StopRoutines(m);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Activate(c);
            foreach (Transform child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Deactivate(c, true);
            foreach (Transform child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
        }

        internal static void HierarchyChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b);
            else Deactivate(b, false);
        }

        internal static void MadeAsset(GameObject go)
        {
            bool was = go.activeInHierarchy;
            go.isAsset = true;
            HierarchyChanged(go, was);
        }

        // ---- destruction ----

        internal static void DestroyLater(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                Deactivate(c, true);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken) Send(c, "OnDestroy");
                if (c is MonoBehaviour m) StopRoutines(m);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine(owner, routine);
            routines.Add(r);
            Step(r);
            return r;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine r in routines.ToArray())
                if (r.owner == owner) r.Stop();
        }

        internal static void Finished(Coroutine r, bool resumeWaiting = true)
        {
            routines.Remove(r);
            if (!resumeWaiting) return;
            foreach (Coroutine waiting in routines.ToArray())
                if (!waiting.done && waiting.waitingFor == r) Step(waiting);
        }

        static void Step(Coroutine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    r.Finish();
                    return;
                }
                if (r.done) return;
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { r.Finish(); return; }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) { r.stack.Push(nested); continue; }
                if (yielded is Coroutine c && c.done) continue;
                r.waitingFor = yielded;
                r.waitFrame = FrameCount;
                r.waitUntil = yielded is WaitForSeconds w ? Now + w.seconds - 1e-6 : 0;
                return;
            }
        }

        static bool Ready(Coroutine r)
        {
            switch (r.waitingFor)
            {
                case WaitForSeconds _: return FrameCount > r.waitFrame && Now >= r.waitUntil;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                case WaitCondition w: return w.done();
                default: return FrameCount > r.waitFrame;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine r in routines.ToArray())
            {
                if (r.done || (r.waitingFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (endOfFrame || Ready(r)) Step(r);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation LoadAsync(int index)
        {
            var operation = new AsyncOperation();
            loads.Add(new KeyValuePair<int, AsyncOperation>(index, operation));
            return operation;
        }

        static void ProcessLoads()
        {
            foreach (var load in loads.ToArray())
            {
                AsyncOperation operation = load.Value;
                // Every load reaches 0.9 on the first frame that processes it and swaps the scene
                // on a later frame once activation is allowed, whatever the scene holds. In Unity,
                // how long a load takes depends on the scene.
                if (operation.progress < 0.9f)
                {
                    operation.progress = 0.9f;
                }
                else if (operation.allowSceneActivation)
                {
                    loads.Remove(load);
                    LoadNow(load.Key);
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
        }

        internal static void LoadNow(int index)
        {
            if (!Scenes.TryGetValue(index, out Action builder))
            {
                Debug.LogError("Scene with build index " + index + " is not in the build.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.isAsset && go.scene != DontDestroyScene) DestroyNow(go);
            ActiveSceneIndex = index;
            Build(builder);
            SceneLoaded?.Invoke();
        }

        internal static void Build(Action builder)
        {
            building++;
            try
            {
                builder();
            }
            finally
            {
                building--;
            }
            if (building > 0) return;
            GameObject[] created = built.ToArray();
            built.Clear();
            foreach (GameObject go in created)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Activate(c);
        }

        // ---- the frame ----

        internal static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("A frame is already running.");
            inFrame = true;
            try
            {
                FrameCount++;
                Now += FrameTime;
                ButtonsDown = NextButtons;
                NextButtons = new HashSet<string>();

                foreach (Component c in startQueue.ToArray())
                {
                    startQueue.Remove(c);
                    if (c.destroyed || !c.enabledNow || c.started) continue;
                    c.started = true;
                    Send(c, "Start");
                }
                foreach (Component c in enabledComponents.ToArray())
                    if (c.enabledNow && c.started) Send(c, "Update");
                Tick?.Invoke();
                RunRoutines(false);
                foreach (Component c in enabledComponents.ToArray())
                    if (c.enabledNow && c.started) Send(c, "LateUpdate");
                ProcessLoads();
                RunRoutines(true);
                foreach (Object obj in destroyQueue.ToArray()) DestroyNow(obj);
                destroyQueue.Clear();
            }
            finally
            {
                inFrame = false;
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            enabledComponents.Clear();
            startQueue.Clear();
            routines.Clear();
            destroyQueue.Clear();
            loads.Clear();
            built.Clear();
            building = 0;
            Scenes.Clear();
            Resources.Clear();
            Log.Clear();
            ActiveSceneIndex = 0;
            FrameCount = 0;
            Now = 0;
            QuitRequested = false;
            // Every reset gives Random the same seed, so runs draw the same numbers, whereas Unity
            // seeds it afresh each time the player starts.
            Random.Reseed(12345);
            Screen.Reset();
            Cursor.visible = true;
            PlayerPrefs.Forget();
            ButtonsDown = new HashSet<string>();
            NextButtons = new HashSet<string>();
            Resetting?.Invoke();
        }
    }
}
