// Stand-in for Unity's engine (UnityEngine): the player loop. Not a Unity API: this is the part the host and the
// tests drive (scene and prefab registries, frames in real time, input, the log, a listing of the screen).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Scene name to the builder that makes its objects (what a Unity scene file holds).</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Resources path to the builder of a GameObject asset (what a Unity prefab holds).</summary>
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        /// <summary>Every line written to the log since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Where the log is printed as it happens (null: nowhere).</summary>
        public static TextWriter Echo = Console.Out;

        /// <summary>
        /// Every frame here is paced to a fixed 60 per second, while Unity's frame rate follows the
        /// device and Application.targetFrameRate.
        /// </summary>
        public const float FrameSeconds = 1f / 60;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool buildingAsset;
        internal static string activeScene = "";
        internal static float time, deltaTime;
        internal static int frameCount;

        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static string pendingScene;
        private static AsyncOperation pendingLoad;
        private static bool loading;
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;

        private class Invocation { public MonoBehaviour target; public string method; public float at; }

        public static string ActiveScene => activeScene;

        internal static void Write(string line)
        {
            Log.Add(line);
            Echo?.WriteLine(line);
            Echo?.Flush();
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>Loads a scene at once (the player's first scene, or a test's start).</summary>
        public static void LoadScene(string name)
        {
            if (!Scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            Write("[scene] " + name);
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear();
            pendingStart.Clear();
            activeScene = name;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject g in roots.ToList())
                if (g.m_Active) Activate(g);
        }

        internal static void QueueLoad(string name, AsyncOperation op)
        {
            if (!Scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingScene = name;
            pendingLoad = op;
        }

        // ---------------------------------------------------------------- frames

        /// <summary>Runs one frame, waiting first so frames never run ahead of the real clock.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            double wait = lastFrame + FrameSeconds - now;
            if (wait > 0) { Thread.Sleep(TimeSpan.FromSeconds(wait)); now = clock.Elapsed.TotalSeconds; }
            // Unity caps deltaTime by Time.maximumDeltaTime, which a script can change. This stub
            // uses a fixed 0.1 second cap, and its first frame counts as exactly FrameSeconds.
            deltaTime = lastFrame == 0 ? FrameSeconds : (float)Math.Min(now - lastFrame, 0.1);
            lastFrame = now;
            time += deltaTime;
            frameCount++;

            Input.BeginFrame();
            Canvas.PlaceAll();
            ScrollRect.FollowTouch();
            RunStarts();
            // A script enabled during this frame's updates gets its first Update next frame, as in Unity.
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && b.isActiveAndEnabled).ToList())
                if (b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "Update");
            // Update, sent just above, is the only per-frame message this stub sends. Unlike
            // Unity, it never calls FixedUpdate or LateUpdate.
            foreach (Invocation inv in invokes.Where(i => i.at <= time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.target.m_Destroyed) Safe(() => FindMethod(inv.target.GetType(), inv.method).Invoke(inv.target, null));
            }
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.Ready()) Step(c);
            coroutines.RemoveAll(c => c.done);
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Runs frames for about this many seconds of real time.</summary>
        public static void RunFor(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do Frame(); while (clock.Elapsed.TotalSeconds < end);
        }

        private static void EndOfFrame()
        {
            foreach (var d in pendingDestroy.Where(d => d.Value <= time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.Key);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                AsyncOperation op = pendingLoad;
                pendingScene = null;
                pendingLoad = null;
                LoadScene(name);
                if (op != null) op.isDone = true;
            }
        }

        /// <summary>The application quits: OnApplicationQuit on every live script.</summary>
        public static void Quit()
        {
            // On quit, Unity sends OnApplicationQuit and then OnDisable and OnDestroy to live
            // scripts. This stub sends only OnApplicationQuit and leaves every object in place.
            foreach (MonoBehaviour b in behaviours.ToList()) Call(b, "OnApplicationQuit");
            Write("[quit]");
        }

        /// <summary>Ends the scene and clears every pending frame event (a fresh player for the next test).</summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingScene = null;
            activeScene = "";
            Input.Clear();
            PlayerPrefs.Reload();
            Log.Clear();
        }

        // ---------------------------------------------------------------- life cycle

        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        private static void Safe(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Call(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null) return;
            if (m.ReturnType == typeof(IEnumerator)) Safe(() => StartCoroutine(b, (IEnumerator)m.Invoke(b, null), null));
            else Safe(() => m.Invoke(b, null));
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b) || c.gameObject.isAsset) return;
            behaviours.Add(b);
            if (!loading && c.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.m_Enabled && !b.enableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
        }

        private static void Sleep(MonoBehaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        private static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour b = pendingStart.FirstOrDefault(s => s.m_Destroyed || s.isActiveAndEnabled);
                if (b == null) return;
                pendingStart.Remove(b);
                if (b.m_Destroyed || b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
        }

        /// <summary>Awake/OnEnable for every script of an object that has just become active in the hierarchy.</summary>
        private static void Activate(GameObject root)
        {
            foreach (GameObject g in root.Walk(false))
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    if (g.activeInHierarchy && !b.m_Destroyed) Wake(b);
        }

        private static void Deactivate(GameObject root)
        {
            foreach (GameObject g in root.Walk(false))
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    Sleep(b);
                    StopCoroutines(b, null);
                }
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.m_Active == value) return;
            bool was = g.activeInHierarchy;
            g.m_Active = value;
            ActiveChanged(g, was);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (g.isAsset || loading || g.m_Destroyed) return;
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            if (!(b is MonoBehaviour m) || loading || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (value) Wake(m);
            else Sleep(m);
        }

        internal static void MarkAsset(GameObject root, bool asset)
        {
            foreach (GameObject g in root.Walk(true)) g.isAsset = asset;
        }

        internal static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(r => r.Walk(true));

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time + delay));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                foreach (GameObject d in g.Walk(true).ToList())
                    foreach (Component c in d.components.ToList()) DestroyComponent(c);
                foreach (GameObject d in g.Walk(true).ToList()) d.m_Destroyed = true;
                if (g.transform.m_Parent != null) g.transform.m_Parent.children.Remove(g.transform);
                roots.Remove(g);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.gameObject.activeInHierarchy) Sleep(b);
                StopCoroutines(b, null);
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
                pendingStart.Remove(b);
            }
            c.m_Destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            c.wait = null;
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
                c.wait = y ?? c;
                c.frame = frameCount;
                return;
            }
            c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && (name == null || c.name == name)) c.done = true;
        }


        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            if (FindMethod(target.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new Invocation { target = target, method = method, at = time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method) => invokes.RemoveAll(i => i.target == (object)target && i.method == method);

        // ---------------------------------------------------------------- assets and Instantiate

        internal static Object Asset(string path, Func<Object> make)
        {
            if (!assets.TryGetValue(path, out Object o))
            {
                o = make();
                assets[path] = o;
            }
            return o;
        }

        /// <summary>Builds a GameObject asset: objects made inside the builder stay out of the scene.</summary>
        internal static GameObject BuildPrefab(string path)
        {
            bool was = buildingAsset;
            buildingAsset = true;
            try
            {
                GameObject g = Prefabs[path]();
                g.name = path.Substring(path.LastIndexOf('/') + 1);
                return g;
            }
            finally { buildingAsset = was; }
        }

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)CloneShallow(original);
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            bool wasAsset = buildingAsset;
            buildingAsset = true;
            GameObject clone;
            try { clone = CopyTree(source, map); }
            finally { buildingAsset = wasAsset; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            Vector3 scale = source.transform.m_LocalScale;
            clone.transform.m_Parent = null;
            if (!(parent != null ? parent.gameObject.isAsset : wasAsset)) MarkAsset(clone, false);
            if (parent != null)
            {
                clone.transform.m_Parent = parent;
                parent.children.Add(clone.transform);
            }
            else if (!clone.isAsset) roots.Add(clone);
            clone.transform.m_LocalScale = scale;
            if (placed) clone.transform.position = position;
            if (!clone.isAsset)
            {
                foreach (GameObject g in clone.Walk(true))
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) behaviours.Add(b);
                if (clone.activeInHierarchy) Activate(clone);
            }
            return original is Component c ? (Object)map[c] : clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(source.name) { tag = source.tag, m_Active = source.m_Active };
            map[source] = g;
            if (source.transform is RectTransform) g.AddComponent<RectTransform>();
            Transform st = source.transform, t = g.transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalScale = st.m_LocalScale;
            t.m_LocalRotation = st.m_LocalRotation;
            if (st is RectTransform sr && t is RectTransform tr) { tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot; tr.sizeDelta = sr.sizeDelta; }
            map[st] = t;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.m_Parent = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        private static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        /// <summary>Copies a component's serialized fields (every field of an engine component), re-pointing references into the copied tree.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) && f.Name != "m_Enabled") continue;
                    if (!engine && (f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, engine));
                }
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : v;
            if (v is Array a && !(v is string))
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(CopyValue(e, map, engine));
                return copy;
            }
            if (v is Delegate d && d.Target != null && map.TryGetValue(d.Target, out object target)) return Delegate.CreateDelegate(d.GetType(), target, d.Method);
            if (engine && v.GetType().IsClass && IsEngineType(v.GetType()))
            {
                object copy = CloneShallow(v);
                for (Type t = v.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CopyValue(f.GetValue(v), map, true));
                return copy;
            }
            return v;
        }

        private static object CloneShallow(object o) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }

        // ---------------------------------------------------------------- input, as a finger and the event system would give it

        /// <summary>The screen point of a world point, seen by the main camera.</summary>
        public static Vector2 WorldToScreen(Vector3 world)
        {
            Canvas.PlaceAll();
            return Camera.main.WorldToScreenPoint(world);
        }

        /// <summary>A finger touches down and lifts at a screen point.</summary>
        public static void Tap(Vector2 screen)
        {
            Input.Down(new[] { screen });
            Frame();
            Frame();
            Input.Up();
            Frame();
            Frame();
        }

        /// <summary>A finger touches down, holds long enough to be a long press, moves in steps to the end point and lifts.</summary>
        public static void Drag(Vector2 from, Vector2 to, int steps = 12)
        {
            Input.Down(new[] { from });
            RunFor(0.7f);
            for (int i = 1; i <= steps; i++)
            {
                Input.Move(new[] { from + (to - from) * ((float)i / steps) });
                Frame();
            }
            Frame();
            Input.Up();
            Frame();
            Frame();
        }

        /// <summary>Two fingers spread (factor above 1) or close about the screen's centre.</summary>
        public static void Pinch(float factor, int steps = 10)
        {
            Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f), d = new Vector2(100, 0);
            Input.Down(new[] { c - d, c + d });
            Frame();
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                float f = 1 + (factor - 1) * i / steps;
                Input.Move(new[] { c - d * f, c + d * f });
                Frame();
            }
            Input.Up();
            Frame();
            Frame();
        }

        /// <summary>The mouse wheel turns by this much for one frame.</summary>
        public static void Scroll(float delta)
        {
            Input.scroll = delta;
            Frame();
            Input.scroll = 0;
            Frame();
        }

        /// <summary>A finger taps a world point.</summary>
        public static void TapWorld(Vector2 world) => Tap(WorldToScreen(world));

        /// <summary>A finger taps the centre of the active object with this name; false if there is none.</summary>
        public static bool TapObject(string name)
        {
            GameObject g = Find(name);
            if (g == null) return false;
            TapWorld(CentreOf(g));
            return true;
        }

        /// <summary>A finger drags from one world point to another.</summary>
        public static void DragWorld(Vector2 from, Vector2 to) => Drag(WorldToScreen(from), WorldToScreen(to));

        /// <summary>The active object with this name, or null.</summary>
        public static GameObject Find(string name) => SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>The event system presses the active, interactable Button on the named object ("NAME#N": the Nth of
        /// several with that name, as the rows of a list); false if there is none.</summary>
        public static bool Click(string name)
        {
            int hash = name.LastIndexOf('#'), n = 1;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash); else n = 1;
            Button b = SceneObjects().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<Button>()).Where(x => x != null && x.isActiveAndEnabled && x.interactable).Skip(n - 1).FirstOrDefault();
            if (b == null) return false;
            Safe(() => b.onClick.Invoke());
            Frame();
            return true;
        }

        /// <summary>The keyboard fills the InputField on the named object.</summary>
        public static bool TypeText(string name, string text)
        {
            InputField f = Find(name)?.GetComponent<InputField>();
            if (f == null) return false;
            f.text = text;
            Frame();
            return true;
        }

        /// <summary>The world centre of an active object: its collider's centre, else its position.</summary>
        public static Vector3 CentreOf(GameObject g)
        {
            Canvas.PlaceAll();
            Collider2D c = g.GetComponent<Collider2D>();
            return c != null ? c.bounds.center : g.transform.position;
        }

        /// <summary>What a player sees: the scene, the active texts, buttons and colliders.</summary>
        public static string Describe()
        {
            Canvas.PlaceAll();
            StringBuilder sb = new StringBuilder();
            sb.Append("scene: ").Append(activeScene).Append('\n');
            List<GameObject> shown = SceneObjects().Where(g => g.activeInHierarchy).ToList();
            foreach (GameObject g in shown)
            {
                string text = g.GetComponent<Text>()?.text ?? g.GetComponent<InputField>()?.text ?? g.GetComponent<TMPro.TextMeshProUGUI>()?.text;
                if (!string.IsNullOrEmpty(text) && g.components.OfType<Behaviour>().Any(b => b.enabled && (b is Text || b is InputField || b is TMPro.TextMeshProUGUI)))
                    sb.Append("text ").Append(g.name).Append(": ").Append(text.Replace("\n", " / ")).Append('\n');
            }
            foreach (GameObject g in shown)
                if (g.GetComponent<Image>() is Image image && image.enabled && image.sprite != null)
                    sb.Append("image ").Append(g.name).Append(": ").Append(image.sprite.name).Append(image.color.a < 1 ? " (faded)" : "").Append('\n');
            var buttons = shown.Where(g => g.GetComponent<Button>() is Button b && b.enabled && b.interactable).Select(g => g.name).ToList();
            if (buttons.Count > 0) sb.Append("buttons: ").Append(string.Join(", ", buttons)).Append('\n');
            foreach (GameObject g in shown)
                foreach (Collider2D c in g.components.OfType<Collider2D>().Where(c => c.enabled))
                {
                    Vector3 p = c.bounds.center;
                    sb.Append("collider ").Append(g.name).Append(string.Format(CultureInfo.InvariantCulture, " at {0:F2} {1:F2}", p.x, p.y)).Append('\n');
                }
            return sb.ToString();
        }
    }
}
