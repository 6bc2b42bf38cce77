// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): a plain .NET host runs the scripts; see Host.cs for the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool Destroyed;
        internal bool DestroyQueued;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the name alone, unlike Unity, which adds the type in parentheses.
            return name;
        }

        public static void Destroy(Object obj)
        {
            Host.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Here a child object moves its whole hierarchy into the kept scene, unlike Unity,
                // which applies DontDestroyOnLoad only to root objects and warns for others.
                go.transform.root.gameObject.SceneName = Host.DontDestroyScene;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Host.Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored here and only the position is set, unlike Unity,
            // which gives the clone that rotation.
            T clone = Host.Clone(original);
            ((clone as GameObject)?.transform ?? (clone as Component)?.transform).position = position;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Components)
                .FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal string SceneName;
        internal bool IsPrefab;
        internal bool ActiveRaw = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            // Every object gets a RectTransform here, unlike Unity, where a new GameObject has a
            // plain Transform, so GetComponent<RectTransform> finds one on any object.
            Components.Add(new RectTransform { gameObject = this });
            Host.Register(this);
        }

        public Transform transform
        {
            get { return (Transform)Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; }

        public bool activeSelf
        {
            get { return ActiveRaw; }
        }

        public bool activeInHierarchy
        {
            get { return ActiveRaw && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (ActiveRaw == value)
            {
                return;
            }
            // Turning an object off calls nothing more here, unlike Unity, which sends OnDisable
            // to its enabled scripts.
            ActiveRaw = value;
            if (value && activeInHierarchy)
            {
                Host.AwakeHierarchy(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            Host.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.Where(c => !c.Destroyed).OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(c => !c.Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Inactive parents are searched here too, unlike Unity, whose GetComponentInParent
                // skips inactive objects by default.
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        public static GameObject Find(string name)
        {
            return Host.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal bool Awoken;
        internal bool Started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public bool CompareTag(string value)
        {
            return gameObject.CompareTag(value);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (value && gameObject != null && gameObject.activeInHierarchy)
                {
                    Host.AwakeComponent(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            Host.CancelInvoke(this);
        }

    }

    /// <summary>Positions add up along the parents; rotation and scale do not move children.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (_parent != null)
            {
                _parent.Children.Remove(this);
            }
            _parent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            if (gameObject.activeInHierarchy)
            {
                Host.AwakeHierarchy(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, unlike Unity, which reorders it among the
            // scene's root objects.
            if (_parent != null)
            {
                _parent.Children.Remove(this);
                _parent.Children.Insert(Math.Min(index, _parent.Children.Count), this);
            }
        }

        public Transform Find(string childName)
        {
            // Only direct child names match here, unlike Unity, whose Find also takes a
            // slash-separated path to deeper children.
            return Children.FirstOrDefault(c => c.gameObject.name == childName);
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToList().GetEnumerator();
        }
    }

    /// <summary>Every object carries one here, so UI code finds it; the anchored position is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // The rect here assumes a centred pivot, unlike Unity, where the pivot and anchors
            // also shape it.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
