// Stands in for Unity's player loop: the host (player/ or a test) registers scenes and resources,
// loads a scene and runs frames; scripts get Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable and OnDestroy in Unity's order, with invokes, coroutines and delayed destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public string method; public float due; public float repeat; }

        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static HashSet<MonoBehaviour> invokers = new HashSet<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int loading;
        static string pendingScene;

        /// Exceptions thrown by scripts; Unity logs them and goes on with the frame.
        public static List<Exception> exceptions = new List<Exception>();

        // ---- host side ----

        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static int sceneCount { get { return scenes.Count; } }

        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                foreach (GameObject g in go.Descendants(true)) { g.isAsset = true; objects.Remove(g); }
            }
            resources[path] = asset;
        }
        internal static Object LoadResource(string path) { resources.TryGetValue(path, out Object o); return o; }

        /// Builds objects as a scene file would hold them: Awake and OnEnable run once all are built.
        public static void Build(Action build)
        {
            loading++;
            try { build(); }
            finally { loading--; }
            if (loading == 0)
                foreach (GameObject g in objects.ToArray())
                    if (g.transform.parentValue == null) Awaken(g);
        }

        public static void LoadScene(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parentValue == null && !g.persistent && !g.destroyed) DestroyNow(g);
            Application.loadedLevelName = name;
            Build(scenes[index].Value);
            foreach (GameObject g in objects.ToArray())
                if (g.persistent && !g.destroyed) g.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
        }
        internal static void RequestScene(string name) { pendingScene = name; }

        /// Runs one frame of dt seconds.
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            foreach (MonoBehaviour mb in toStart.ToArray())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled) continue;
                toStart.Remove(mb);
                mb.started = true;
                Call(mb, "Start", null);
            }
            // One physics step covers the whole frame's deltaTime, and FixedUpdate is never
            // called. Unity steps physics in fixed steps of fixedDeltaTime, calling FixedUpdate
            // before each step, zero or more times a frame.
            Physics.Simulate(Time.deltaTime);
            ForEachScript("Update");
            RunInvokes();
            RunCoroutines();
            Animator.UpdateAll(Time.deltaTime);
            ForEachScript("LateUpdate");
            foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
                if (d.Value <= Time.time) { toDestroy.Remove(d); DestroyNow(d.Key); }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
            Input.EndFrame();
        }

        /// Runs frames of 1/60 s for the given seconds of unscaled time.
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += 1f / 60f) Frame(1f / 60f);
        }

        /// The application quits: every object gets OnApplicationQuit.
        public static void Quit()
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed) g.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
        }

        /// A fresh start, as at a new launch: every object, scene, resource, invoke and static
        /// subscription gone; the host registers its scenes again.
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); toStart.Clear(); invokers.Clear(); coroutines.Clear(); toDestroy.Clear(); exceptions.Clear();
            scenes.Clear(); resources.Clear();
            pendingScene = null;
            Application.loadedLevelName = string.Empty;
            Time.Reset();
            Input.Reset();
            AudioListener.volume = 1f;
            AudioSource.clipsPlayedAtPoint.Clear();
            Analytics.Analytics.events.Clear();
            Analytics.Analytics.transactions.Clear();
            Application.openedURLs.Clear();
            Debug.errors.Clear();
            foreach (Type type in typeof(Engine).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsLiteral && (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType)))
                        f.SetValue(null, null);
            }
            Physics.Reset();
            GamesService.Reset();
            Rewired.ReInput.Configure(1);
            Prime31.GoogleIAB.Reset();
        }

        // ---- object bookkeeping ----

        internal static void Register(GameObject g) { if (!g.isAsset && !objects.Contains(g)) objects.Add(g); }
        internal static IEnumerable<GameObject> ActiveObjects() { return objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList(); }
        internal static void MoveToEnd(GameObject g) { if (objects.Remove(g)) objects.Add(g); }
        internal static int RootIndex(GameObject g) { return objects.Where(o => o.transform.parentValue == null).ToList().IndexOf(g); }
        static bool Live(GameObject g) { return !g.isAsset && !g.destroyed && loading == 0; }

        internal static void ComponentAdded(Component c)
        {
            if (Live(c.gameObject) && c.gameObject.activeInHierarchy) AwakeComponent(c);
        }

        internal static void Awaken(GameObject root)
        {
            if (!Live(root)) return;
            foreach (GameObject g in root.Descendants(true).ToList())
            {
                if (!g.activeInHierarchy) continue;
                g.awakened = true;
                foreach (Component c in g.components.ToArray())
                    if (!c.awakened && !c.destroyed && g.activeInHierarchy) AwakeComponent(c);
            }
        }

        static void AwakeComponent(Component c)
        {
            c.awakened = true;
            if (!(c is MonoBehaviour mb)) return;
            Call(mb, "Awake", null);
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Call(mb, "OnEnable", null);
            if (!mb.started) toStart.Add(mb);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (!Live(g)) return;
            if (nowActive)
            {
                foreach (GameObject d in g.Descendants(true).ToList())
                {
                    if (!d.activeInHierarchy) continue;
                    foreach (Component c in d.components.ToArray())
                    {
                        if (!c.awakened) AwakeComponent(c);
                        else if (c is MonoBehaviour mb && mb.enabled) Call(mb, "OnEnable", null);
                    }
                }
            }
            else
            {
                foreach (GameObject d in ActiveBelow(g))
                    foreach (Component c in d.components.ToArray())
                        if (c is MonoBehaviour mb && c.awakened)
                        {
                            if (mb.enabled) Call(mb, "OnDisable", null);
                            StopCoroutines(mb);
                        }
            }
        }

        // Descendants that were active before g itself went inactive.
        static IEnumerable<GameObject> ActiveBelow(GameObject g)
        {
            yield return g;
            foreach (Transform t in g.transform.children.ToArray())
                if (t.gameObject.activeSelfValue)
                    foreach (GameObject d in ActiveBelow(t.gameObject)) yield return d;
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            Call(mb, enabled ? "OnEnable" : "OnDisable", null);
            if (enabled && !mb.started && !toStart.Contains(mb)) toStart.Add(mb);
        }

        internal static void ScheduleDestroy(Object obj, float t) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                bool active = g.activeInHierarchy;
                List<GameObject> all = g.Descendants(true).ToList();
                foreach (GameObject d in all)
                    foreach (Component c in d.components.ToArray())
                        if (c is MonoBehaviour mb && c.awakened)
                        {
                            if (active && d.activeInHierarchy && mb.enabled) Call(mb, "OnDisable", null);
                            Call(mb, "OnDestroy", null);
                        }
                foreach (GameObject d in all)
                {
                    d.destroyed = true;
                    foreach (Component c in d.components) { c.destroyed = true; Forget(c); }
                    objects.Remove(d);
                }
                g.transform.parentValue?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.awakened)
                {
                    if (mb.isActiveAndEnabled) Call(mb, "OnDisable", null);
                    Call(mb, "OnDestroy", null);
                }
                c.destroyed = true;
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            toStart.Remove(mb);
            invokers.Remove(mb);
            StopCoroutines(mb);
        }

        // ---- script calls ----

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            string key = type.FullName + ":" + name + ":" + argc;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            methods[key] = m;
            return m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine && (name == "Start" || name == "OnEnable")) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        static void ForEachScript(string name)
        {
            foreach (GameObject g in ActiveObjects())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && g.activeInHierarchy)
                        Call(mb, name, null);
        }

        internal static void Invoking(MonoBehaviour mb) { invokers.Add(mb); }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in invokers.ToArray())
            {
                if (mb.destroyed) { invokers.Remove(mb); continue; }
                if (!mb.gameObject.activeInHierarchy) continue;
                foreach (Invocation i in mb.invokes.ToArray())
                {
                    if (i.due > Time.time || !mb.invokes.Contains(i)) continue;
                    if (i.repeat > 0) i.due += i.repeat; else mb.invokes.Remove(i);
                    Call(mb, i.method, null);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == mb).ToList()) { co.done = true; coroutines.Remove(co); }
        }

        // Runs the routine to its next yield and notes what it waits for: the next frame, and then a
        // yield instruction, another coroutine or a nested routine.
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { co.done = true; coroutines.Remove(co); return; }
            object current = co.routine.Current;
            co.resumeFrame = Time.frameCount + 1;
            co.ready = null;
            if (current is CustomYieldInstruction y) co.ready = () => !y.keepWaiting;
            else if (current is Coroutine other) co.ready = () => other.done;
            else if (current is IEnumerator nested) { Coroutine inner = StartCoroutine(co.owner, nested); co.ready = () => inner == null || inner.done; }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || Time.frameCount < co.resumeFrame || (co.ready != null && !co.ready())) continue;
                Step(co);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // Not capped, unlike Unity, which limits deltaTime to maximumDeltaTime, so one long
            // host frame moves game time by its full length.
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // Advances only with the frames the host runs, unlike Unity, where it follows the wall
            // clock.
            realtimeSinceStartup += dt;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static int levelCount { get { return Engine.sceneCount; } }
        public static void LoadLevel(string name) { Engine.RequestScene(name); }

        /// Settings the host may change: whether this runs as the editor, and where data is kept.
        public static bool isEditor { get; set; }
        /// <summary>
        /// Unity picks a per-platform folder and its property is read-only. Here an environment
        /// variable or the temp folder decides, and the host may set it.
        /// </summary>
        static string dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-persistent-data");
        /// Like Unity's, the folder exists once the game asks for it.
        public static string persistentDataPath
        {
            get { System.IO.Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }
        public static string bundleIdentifier { get; set; } = "com.company.game";
        /// <summary>
        /// Always true, even when isEditor is set, whereas Unity's is false in the editor outside
        /// play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Has no effect here: frames run only when the host calls Frame.
        /// </summary>
        public static int targetFrameRate = -1;

        public static List<string> openedURLs = new List<string>();
        /// <summary>
        /// Records and logs the address instead of opening it, as Unity does.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadResource(path); }
        public static T Load<T>(string path) where T : Object { return Engine.LoadResource(path) as T; }
    }

    public static class Debug
    {
        /// Whether log lines are written to the console (the host decides).
        public static bool echo = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        public static List<string> errors = new List<string>();

        /// <summary>
        /// Dropped unless echo is set, whereas Unity always writes to its log.
        /// </summary>
        public static void Log(object message) { if (echo) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (echo) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { errors.Add("" + message); if (echo) Console.WriteLine("Error: " + message); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public static class Screen
    {
        /// <summary>
        /// Plain fields holding a fixed landscape size that the host may change, whereas Unity's
        /// width and height are read-only and report the actual display.
        /// </summary>
        public static int width = 1136;
        public static int height = 640;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, LeftArrow = 276, RightArrow = 275, UpArrow = 273, DownArrow = 274 }

    /// Input that the host feeds between frames; a change takes effect in the next frame.
    public static class Input
    {
        static List<Touch> touchList = new List<Touch>();
        static Dictionary<int, KeyValuePair<bool, int>> buttons = new Dictionary<int, KeyValuePair<bool, int>>();
        public static Vector3 mousePosition;

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        /// A finger touching the screen at position for the next frame, lifted in the one after.
        public static void Tap(Vector2 position) { touchList.Add(new Touch { position = position, phase = TouchPhase.Began }); }

        public static void SetKey(KeyCode key, bool pressed) { Set((int)key, pressed); }
        static void Set(int id, bool pressed) { buttons[id] = new KeyValuePair<bool, int>(pressed, Time.frameCount + 1); }

        static bool Held(int id) { return buttons.TryGetValue(id, out var b) && b.Key && b.Value <= Time.frameCount; }
        static bool Changed(int id, bool down) { return buttons.TryGetValue(id, out var b) && b.Key == down && b.Value == Time.frameCount; }

        public static bool GetMouseButton(int button) { return Held(1000 + button); }
        public static bool GetMouseButtonDown(int button) { return Changed(1000 + button, true); }
        public static bool GetMouseButtonUp(int button) { return Changed(1000 + button, false); }
        public static bool GetKeyDown(KeyCode key) { return Changed((int)key, true); }

        internal static void EndFrame()
        {
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended) touchList.RemoveAt(i);
                else { t.phase = TouchPhase.Ended; touchList[i] = t; }
            }
        }
        internal static void Reset() { touchList.Clear(); buttons.Clear(); mousePosition = Vector3.zero; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
