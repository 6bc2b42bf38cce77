// Stand-in for the game engine's player loop: it holds the live objects, calls the scripts' lifecycle
// methods by reflection, runs coroutines, Invoke, scene loads, 2D trigger overlaps and end-of-frame
// destruction. The example and the tests drive it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal MonoBehaviour Owner;
        internal object Wait;
        internal int ReadyFrame;
        internal float ReadyTime;
        internal bool Done;
    }

    public static class Host
    {
        public const string DontDestroyScene = "DontDestroyOnLoad";
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<GameObject> Built = new List<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour Owner, string Method, float Time)> Invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<(string Name, LoadSceneMode Mode, AsyncOperation Operation)> Loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static readonly HashSet<(Collider2D, Collider2D)> Overlaps = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> MethodCache = new Dictionary<(Type, string), MethodInfo>();
        private static string _buildingScene;
        private static int _building;

        /// <summary>Raised once a frame after the scripts' updates, with Time already advanced (tweens run here).</summary>
        public static event Action Frame;

        /// <summary>Raised by Reset, so the other stand-ins drop what they hold.</summary>
        public static event Action Resetting;

        public static string ActiveScene { get; private set; } = "";

        public static bool QuitRequested { get; private set; }

        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action builder)
        {
            Builders[name] = builder;
        }

        public static bool IsSceneLoaded(string name)
        {
            // Here a scene counts as loaded only while a live root object of it exists, so an
            // empty scene reads as not loaded; in Unity a loaded scene stays loaded with no
            // objects.
            return Live().Any(g => g.transform.parent == null && g.SceneName == name);
        }

        /// <summary>Builds a scene at once, as the engine loads the first scene of a build.</summary>
        public static void LoadScene(string name)
        {
            Load(name, LoadSceneMode.Single);
        }

        /// <summary>Takes an object out of the scene and keeps it as a prefab for Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.IsPrefab = true;
            Objects.Remove(go);
            Built.Remove(go);
            foreach (Transform child in go.transform)
            {
                MakePrefab(child.gameObject);
            }
            return go;
        }

        public static IEnumerable<GameObject> Live()
        {
            return Objects.Where(g => !g.Destroyed).ToList();
        }

        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.Destroyed = true;
                go.Components.ForEach(c => c.Destroyed = true);
            }
            Objects.Clear();
            Built.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            DestroyQueue.Clear();
            Builders.Clear();
            Loads.Clear();
            Overlaps.Clear();
            Errors.Clear();
            ActiveScene = "";
            QuitRequested = false;
            _building = 0;
            _buildingScene = null;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            EventSystems.EventSystem.current = null;
            Resetting?.Invoke();
            // The plugins' static callbacks still hold the scripts of the last run: a new run subscribes afresh.
            foreach (FieldInfo f in typeof(Host).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters && (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine") && !t.Namespace.StartsWith("DG")))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public)).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                f.SetValue(null, null);
            }
        }

        public static void Frames(int count, float deltaTime = 1f / 60)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Runs frames for that many seconds of the host's (unscaled) time.</summary>
        public static void Wait(float seconds, float deltaTime = 1f / 60)
        {
            Frames((int)Math.Ceiling(seconds / deltaTime), deltaTime);
        }

        public static void Step(float deltaTime = 1f / 60)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            List<MonoBehaviour> behaviours = Behaviours().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.Started && Runs(b)))
            {
                b.Started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.Started && Runs(b)))
            {
                Call(b, "Update");
            }
            RunInvokes();
            RunCoroutines(false);
            Frame?.Invoke();
            // Trigger enters are sent once a frame, after Update, Invoke, coroutines and tweens,
            // while Unity sends them in the physics step before Update. Only OnTriggerEnter2D is
            // sent here, never OnTriggerStay2D or OnTriggerExit2D as in Unity.
            RunTriggers();
            foreach (Renderer r in Live().SelectMany(g => g.GetComponents<Renderer>()).ToList())
            {
                bool visible = r.gameObject.activeInHierarchy && r.enabled;
                if (visible && !r.WasVisible)
                {
                    // OnBecameVisible goes out as soon as a renderer is active and enabled, with
                    // no camera involved; Unity sends it only once some camera sees the renderer.
                    Send(r.gameObject, "OnBecameVisible");
                }
                r.WasVisible = visible;
            }
            foreach (MonoBehaviour b in Behaviours().Where(Runs).ToList())
            {
                // OnGUI runs once a frame here, while Unity calls it several times a frame, once
                // per GUI event.
                Call(b, "OnGUI");
            }
            RunCoroutines(true);
            // A queued load finishes at the end of the frame it was asked for in, while Unity's
            // asynchronous loads never finish in the frame they start.
            while (Loads.Count > 0)
            {
                var load = Loads[0];
                Loads.RemoveAt(0);
                Load(load.Name, load.Mode);
                load.Operation.isDone = true;
            }
            foreach (Object obj in DestroyQueue.ToList())
            {
                DestroyNow(obj);
            }
            DestroyQueue.Clear();
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours().ToList())
            {
                Call(b, "OnApplicationQuit");
            }
            QuitRequested = true;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Live().SelectMany(g => g.GetComponents<MonoBehaviour>());
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.Destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Register(GameObject go)
        {
            go.SceneName = _buildingScene ?? ActiveScene;
            Objects.Add(go);
            if (_building > 0)
            {
                Built.Add(go);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (_building == 0 && component.gameObject.activeInHierarchy)
            {
                AwakeComponent(component);
            }
        }

        internal static void AwakeComponent(Component component)
        {
            if (component.Awoken || component.gameObject.IsPrefab || _building > 0)
            {
                return;
            }
            component.Awoken = true;
            Call(component, "Awake");
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            if (_building > 0 || go.IsPrefab)
            {
                return;
            }
            foreach (Component c in go.Components.ToList())
            {
                AwakeComponent(c);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    AwakeHierarchy(child.gameObject);
                }
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (!Builders.TryGetValue(name, out Action builder))
            {
                throw new InvalidOperationException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Live().Where(g => g.transform.parent == null && g.SceneName != DontDestroyScene))
                {
                    DestroyNow(root);
                }
                ActiveScene = name;
            }
            Build(name, builder);
        }

        private static void Build(string name, Action builder)
        {
            string previous = _buildingScene;
            _buildingScene = name;
            _building++;
            int first = Built.Count;
            try
            {
                builder();
            }
            finally
            {
                _building--;
                _buildingScene = previous;
            }
            List<GameObject> created = Built.Skip(first).ToList();
            Built.RemoveRange(first, Built.Count - first);
            foreach (GameObject go in created.Where(g => !g.Destroyed && g.activeInHierarchy))
            {
                foreach (Component c in go.Components.ToList())
                {
                    AwakeComponent(c);
                }
            }
        }

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            Loads.Add((name, mode, operation));
            return operation;
        }

        internal static void Unload(string name)
        {
            foreach (GameObject root in Live().Where(g => g.transform.parent == null && g.SceneName == name))
            {
                DestroyNow(root);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !obj.DestroyQueued)
            {
                obj.DestroyQueued = true;
                DestroyQueue.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.Destroyed)
            {
                return;
            }
            if (obj is Component component)
            {
                if (component.Awoken)
                {
                    Call(component, "OnDestroy");
                }
                component.Destroyed = true;
                component.gameObject.Components.Remove(component);
                return;
            }
            if (!(obj is GameObject go))
            {
                obj.Destroyed = true;
                return;
            }
            foreach (Transform child in go.transform)
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component c in go.Components.ToList())
            {
                if (c.Awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.Destroyed = true;
            }
            go.Destroyed = true;
            if (go.transform.parent != null)
            {
                go.transform.parent.Children.Remove(go.transform);
            }
            Objects.Remove(go);
        }

        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            string previous = _buildingScene;
            _buildingScene = null;
            _building++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, (Component)pair.Value, map);
                    }
                }
            }
            finally
            {
                _building--;
                _buildingScene = previous;
                Built.Clear();
            }
            clone.name = source.name + "(Clone)";
            if (clone.activeInHierarchy)
            {
                AwakeHierarchy(clone);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, ActiveRaw = source.ActiveRaw };
            map[source] = go;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            // Only local position, scale, rotation and size delta reach the clone's transform,
            // while Unity's Instantiate copies the whole transform, anchors and pivot included.
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.rotation = from.rotation;
            to.sizeDelta = from.sizeDelta;
            map[from] = to;
            foreach (Component c in source.Components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    // Every instance field is copied, private ones without SerializeField
                    // included, and plain C# objects are shared with the source. Unity copies only
                    // serialized fields, deep-copies serialized plain classes, and leaves other
                    // fields at their initial values.
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Delegate _:
                    return null;
                case UnityEventBase e:
                    return e.Clone(d => d.Target is Object target && map.TryGetValue(target, out Object to)
                        ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d);
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        copy.SetValue(Remap(a.GetValue(i), map), i);
                    }
                    return copy;
                default:
                    return value;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in Coroutines.ToList())
            {
                if (co.Done || co.Owner.Destroyed)
                {
                    Coroutines.Remove(co);
                    continue;
                }
                // A coroutine whose object is inactive is only skipped and resumes once the object
                // is active again; Unity stops such coroutines when the object is deactivated.
                if (!co.Owner.gameObject.activeInHierarchy || (co.Wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                bool ready = co.Wait switch
                {
                    AsyncOperation op => op.isDone,
                    Coroutine inner => inner.Done,
                    WaitForSeconds _ => Time.time >= co.ReadyTime,
                    WaitForEndOfFrame _ => true,
                    _ => Time.frameCount >= co.ReadyFrame,
                };
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            while (co.Stack.Count > 0)
            {
                IEnumerator top = co.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                    co.Stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Wait = current;
                co.ReadyFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                {
                    co.ReadyTime = Time.time + wait.Seconds;
                }
                return;
            }
            co.Done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            Invokes.Add((owner, method, Time.time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            Invokes.RemoveAll(i => i.Owner == (object)owner);
        }

        private static void RunInvokes()
        {
            foreach (var due in Invokes.Where(i => i.Time <= Time.time).ToList())
            {
                Invokes.Remove(due);
                if (!due.Owner.Destroyed)
                {
                    Call(due.Owner, due.Method);
                }
            }
        }

        private static void RunTriggers()
        {
            List<Collider2D> colliders = Live().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB || !a.Overlaps(b))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!Overlaps.Contains((a, b)))
                    {
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                        Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                }
            }
            Overlaps.Clear();
            Overlaps.UnionWith(now);
        }

        private static void Send(GameObject go, string method, params object[] args)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                Call(b, method, args);
            }
        }

        private static void Call(Component target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null || method.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine)
                {
                    StartCoroutine((MonoBehaviour)target, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (!MethodCache.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(Members).FirstOrDefault(m => m.Name == name);
                }
                MethodCache[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Runs a script's callback (a tween's, a tapped button's) under the same catch-and-log as the others.</summary>
        public static void Run(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>A script's exception is logged and the frame goes on, as in the engine; tests read Errors.</summary>
        private static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }
}
