// Stand-in for the game engine's UI (UnityEngine.UI, .Events, .EventSystems) and scene manager
// (UnityEngine.SceneManagement). Scenes are built by the builders the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone(Func<Delegate, Delegate> remap);
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToList())
            {
                listener();
            }
        }

        internal override UnityEventBase Clone(Func<Delegate, Delegate> remap)
        {
            UnityEvent clone = (UnityEvent)Activator.CreateInstance(GetType());
            clone._listeners.AddRange(_listeners.Select(l => (UnityAction)remap(l)));
            return clone;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void Awake()
        {
            current = this;
        }

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Selects it in the EventSystem, so a TV remote's click reaches it.</summary>
        public void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        /// <summary>
        /// Nothing raises onClick here, unlike Unity's Button, which invokes it on pointer click
        /// and on submit; only an explicit Invoke runs its listeners.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Host.ActiveScene);
        }

        public static void LoadScene(string sceneName)
        {
            Host.RequestLoad(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Host.RequestLoad(sceneName, mode);
        }

        /// <summary>
        /// Always true, unlike Unity, which reports whether the scene could be unloaded.
        /// </summary>
        public static bool UnloadScene(string sceneName)
        {
            Host.Unload(sceneName);
            return true;
        }
    }
}
