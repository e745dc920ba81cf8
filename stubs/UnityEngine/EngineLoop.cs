// Host-only entry points of the engine stand-in (Unity has no such class; nothing in the game
// calls it): runs the player loop one frame at a time, resets between tests, and keeps the
// registries of live objects, lifecycle state, Invokes, pending destroys and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>Raised each frame after Update (and coroutines, Invokes), before LateUpdate.</summary>
        public static event Action OnFrame;
        /// <summary>Raised at the end of Reset, for stand-ins to clear their statics.</summary>
        public static event Action OnReset;
        /// <summary>Exceptions thrown by scripts during the loop (logged, as Unity does, not rethrown).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Component> s_looped = new List<Component>();
        static Component[] s_sorted;
        static readonly List<Component> s_pendingStart = new List<Component>();
        static readonly List<(Object obj, double due)> s_pendingDestroy = new List<(Object, double)>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static bool s_beforeEndOfFrame, s_inFixed;
        internal static int s_fixedIndex;
        static int s_seq;

        static EngineLoop() { s_activeScene = CreateScene("Untitled", "", -1).handle; }

        public static void Step(float deltaTime)
        {
            Time.s_frameCount++;
            Time.s_unscaledDeltaTime = deltaTime;
            Time.s_unscaledTime += deltaTime;
            Time.s_deltaTime = deltaTime * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            s_beforeEndOfFrame = true;
            RunStarts();
            // There is no catch-up limit here, so a long step runs every FixedUpdate that is due,
            // whereas Unity caps the time simulated per frame with Time.maximumDeltaTime.
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                s_fixedIndex++;
                s_inFixed = true;
                CallAll(h => h.FixedUpdate);
                Physics.RunTriggers();
                s_inFixed = false;
                Coroutine.Resume(Coroutine.Phase.Fixed);
            }
            CallAll(h => h.Update);
            Coroutine.Resume(Coroutine.Phase.Update);
            RunInvokes();
            try { OnFrame?.Invoke(); } catch (Exception e) { Report(e); }
            CallAll(h => h.LateUpdate);
            s_beforeEndOfFrame = false;
            Coroutine.Resume(Coroutine.Phase.EndOfFrame);
            RunDestroys();
            PlayerPrefs.Flush();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (double t = 0; t + deltaTime * 0.5 < seconds; t += deltaTime) Step(deltaTime);
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 3 && s_objects.Count > 0; pass++)
                foreach (GameObject go in s_objects.ToArray())
                    if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
            foreach (GameObject go in s_objects) go.m_destroyed = true;
            s_objects.Clear();
            s_looped.Clear();
            s_sorted = null;
            s_pendingStart.Clear();
            s_pendingDestroy.Clear();
            s_invokes.Clear();
            Coroutine.s_all.Clear();
            Exceptions.Clear();
            s_beforeEndOfFrame = s_inFixed = false;
            s_fixedIndex = 0;
            Time.Reset();
            Screen.Reset();
            PlayerPrefs.Clear();
            s_scenes.Clear();
            s_ddolScene = 0;
            s_activeScene = CreateScene("Untitled", "", -1).handle;
            OnReset?.Invoke();
        }

        public static void SetScreen(int width, int height, float dpi) { Screen.s_width = width; Screen.s_height = height; Screen.s_dpi = dpi; }
        public static void SetPersistentDataPath(string path)
        {
            PlayerPrefs.Flush();
            Application.s_persistentDataPath = path;
            PlayerPrefs.Unload();
        }

        // ---- lifecycle ----

        sealed class Hooks
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
            internal int Order;
            internal bool Loops => Start != null || Update != null || LateUpdate != null || FixedUpdate != null;
        }
        static readonly Dictionary<Type, Hooks> s_hooks = new Dictionary<Type, Hooks>();

        static Hooks HooksOf(Type t)
        {
            if (s_hooks.TryGetValue(t, out Hooks h)) return h;
            return s_hooks[t] = new Hooks
            {
                Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), Start = FindMethod(t, "Start"),
                Update = FindMethod(t, "Update"), LateUpdate = FindMethod(t, "LateUpdate"), FixedUpdate = FindMethod(t, "FixedUpdate"),
                OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy"),
                Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
            };
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        static void Call(object target, MethodInfo method)
        {
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>A GameObject outside every scene, like a prefab asset: no script runs on it or on
        /// what is parented under it; Instantiate gives live copies.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = new GameObject(typeof(Transform), name);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        internal static void Unregister(GameObject go)
        {
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (GameObject g in all) { g.m_live = false; s_objects.Remove(g); }
        }

        internal static void Register(GameObject go)
        {
            if (go.m_live) return;
            go.m_live = true;
            go.m_scene = s_activeScene;
            s_objects.Add(go);
        }

        // Awake (once) and OnEnable for a component whose GameObject is active in the hierarchy.
        internal static void Wake(Component c)
        {
            GameObject go = c.m_gameObject;
            if (c.m_destroyed || !go.Running) return;
            Hooks h = HooksOf(c.GetType());
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                c.m_seq = ++s_seq;
                if (h.Loops) { s_looped.Add(c); s_sorted = null; }
                Call(c, h.Awake);
            }
            if (c.m_running || c.m_destroyed || !go.Running || c is Behaviour b && !b.m_enabled) return;
            c.m_running = true;
            Call(c, h.OnEnable);
            if (h.Loops && !c.m_started && !s_pendingStart.Contains(c)) s_pendingStart.Add(c);
        }

        static void Disable(Component c)
        {
            if (!c.m_running) return;
            c.m_running = false;
            Call(c, HooksOf(c.GetType()).OnDisable);
        }

        internal static void Enable(Object obj)
        {
            Call(obj, HooksOf(obj.GetType()).Awake);
            Call(obj, HooksOf(obj.GetType()).OnEnable);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_enabled) Wake(b);
            else
            {
                Disable(b);
                // Disabling a behaviour stops its coroutines in this stub, whereas Unity keeps
                // them running and stops them only when the GameObject is deactivated or the
                // behaviour is destroyed.
                if (b is MonoBehaviour mb) Coroutine.StopAll(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go.m_live) return;
            bool now = go.activeInHierarchy;
            if (was && !now) Deactivate(go);
            else if (!was && now) Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.Running) return;
                Wake(c);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.gameObject.Running) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
        }

        static void RunStarts()
        {
            if (s_pendingStart.Count == 0) return;
            foreach (Component c in Sorted(s_pendingStart))
            {
                if (c.m_destroyed) s_pendingStart.Remove(c);
                if (c.m_destroyed || !c.m_running || c.m_started) continue;
                s_pendingStart.Remove(c);
                c.m_started = true;
                Call(c, HooksOf(c.GetType()).Start);
            }
        }

        static Component[] Sorted(List<Component> list) => list.OrderBy(c => HooksOf(c.GetType()).Order).ThenBy(c => c.m_seq).ToArray();

        static void CallAll(Func<Hooks, MethodInfo> pick)
        {
            if (s_sorted == null) s_sorted = Sorted(s_looped);
            foreach (Component c in s_sorted)
                if (!c.m_destroyed && c.m_started && c.m_running) Call(c, pick(HooksOf(c.GetType())));
        }

        // ---- Invoke ----

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
            => s_invokes.Add(new Invocation { owner = owner, method = method, due = Time.s_time + time });

        internal static void CancelInvoke(MonoBehaviour owner)
            => s_invokes.RemoveAll(i => i.owner == (object)owner);

        static void RunInvokes()
        {
            foreach (Invocation inv in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(inv) || Time.s_time + 1e-5 < inv.due) continue;
                s_invokes.Remove(inv);
                if (inv.owner.m_destroyed) { s_invokes.Remove(inv); continue; }
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, m);
            }
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) s_pendingDestroy.Add((obj, Time.s_time + t));
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                double now = Time.s_time + 1e-5;
                List<(Object obj, double due)> due = s_pendingDestroy.FindAll(p => p.due <= now);
                if (due.Count == 0) return;
                s_pendingDestroy.RemoveAll(p => p.due <= now);
                foreach (var (obj, _) in due) DestroyNow(obj);
            }
        }

        // OnDisable for the whole subtree, then OnDestroy, then the objects read as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Subtree(go, all);
                    foreach (GameObject g in all)
                        foreach (Component c in g.m_components.ToArray()) Disable(c);
                    foreach (GameObject g in all)
                        foreach (Component c in g.m_components.ToArray())
                            if (c.m_awoken && !c.m_destroyed) Call(c, HooksOf(c.GetType()).OnDestroy);
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.m_components) Forget(c);
                        g.m_destroyed = true;
                        s_objects.Remove(g);
                    }
                    go.m_transform.Attach(null);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    // This stub does no RequireComponent check, whereas Unity refuses to destroy a
                    // component that another component on the same object requires and logs an
                    // error instead.
                    Disable(c);
                    if (c.m_awoken) Call(c, HooksOf(c.GetType()).OnDestroy);
                    Forget(c);
                    c.m_gameObject.m_components.Remove(c);
                    break;
                default:
                    Call(obj, HooksOf(obj.GetType()).OnDisable);
                    Call(obj, HooksOf(obj.GetType()).OnDestroy);
                    obj.m_destroyed = true;
                    break;
            }
        }

        static void Subtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_transform.m_children) Subtree(child.gameObject, all);
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            if (s_looped.Remove(c)) s_sorted = null;
            s_pendingStart.Remove(c);
            if (!(c is MonoBehaviour mb)) return;
            Coroutine.StopAll(mb);
            CancelInvoke(mb);
        }

        // ---- scenes (used by SceneManager) ----

        internal sealed class SceneData
        {
            internal int handle, buildIndex;
            internal string name, path;
            internal bool isLoaded = true;
        }
        internal static readonly List<SceneData> s_scenes = new List<SceneData>();
        static int s_nextScene, s_activeScene, s_ddolScene;

        internal static SceneData SceneOf(int handle) => s_scenes.Find(s => s.handle == handle);

        internal static Scene CreateScene(string name, string path, int buildIndex)
        {
            var data = new SceneData { handle = ++s_nextScene, name = name, path = path, buildIndex = buildIndex };
            s_scenes.Add(data);
            return new Scene(data.handle);
        }

        internal static Scene ActiveScene => new Scene(s_activeScene);
        internal static void SetActiveScene(Scene scene) => s_activeScene = scene.handle;
        /// <summary>The loaded scenes, without the DontDestroyOnLoad one.</summary>
        internal static Scene[] LoadedScenes => s_scenes.Where(s => s.handle != s_ddolScene).Select(s => new Scene(s.handle)).ToArray();

        // Destroys the scene's objects (their OnDestroy still sees the scene loaded), then the scene.
        internal static void DestroyScene(Scene scene)
        {
            foreach (GameObject root in scene.GetRootGameObjects()) DestroyNow(root);
            SceneData data = SceneOf(scene.handle);
            if (data == null) return;
            data.isLoaded = false;
            s_scenes.Remove(data);
            if (s_activeScene == data.handle) s_activeScene = s_scenes.Find(s => s.handle != s_ddolScene)?.handle ?? 0;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (SceneOf(s_ddolScene) == null) s_ddolScene = CreateScene("DontDestroyOnLoad", "", -1).handle;
            // In this stub, a non-root object moves its whole root into the DontDestroyOnLoad
            // scene, whereas Unity accepts only root objects and logs a warning for any other.
            go.m_transform.root.gameObject.m_scene = s_ddolScene;
        }
    }
}
