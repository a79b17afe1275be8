// Stand-in for outside code: UnityEngine.GameObject of the Unity engine (only the members the game calls).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        readonly Transform _transform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Host.BuildingAsset;
            _transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(_transform);
            Host.Register(this);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parentTransform)
                {
                    if (!t.owner.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue || destroyed) return;
            Host.ChangeActivation(this, () => activeSelfValue = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        static readonly List<Type> requiring = new List<Type>();

        /// <summary>Adds the required components first (two components that require each other are each added
        /// once), fills the serialized defaults, then wakes the component.</summary>
        public Component AddComponent(Type type)
        {
            requiring.Add(type);
            try
            {
                foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    Type required = require.m_Type0;
                    if (GetComponent(required) == null && !requiring.Contains(required)) AddComponent(required);
                }
            }
            finally
            {
                requiring.Remove(type);
            }
            Component component = Host.NewComponent(type);
            Host.FillSerializedDefaults(component);
            Attach(component);
            Host.Awaken(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t) return t;
            }
            return default(T);
        }

        /// <summary>As in the engine, the object itself is searched even when inactive; its children only when active.</summary>
        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            return own != null ? own : GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (!c.destroyed && c is T t) found.Add(t);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.owner, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parentTransform)
            {
                if (!t.owner.activeInHierarchy) continue;
                T found = t.owner.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>The active loaded object of that name, or of that path of names.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name) return go;
                if (name.Contains("/") && go.transform.parentTransform == null)
                {
                    Transform found = go.transform.Find(name.Substring(name.IndexOf('/') + 1));
                    if (name.StartsWith(go.name + "/") && found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.LiveObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }
}
