// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// GameObject - components, active state, tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform _transform;
        private bool _active = true;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.Attach(this);
            components.Add(_transform);
            EngineLoop.Register(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted, null or empty becoming "Untagged", unlike Unity, which gives an
        /// error for a tag not defined in the tag manager.
        /// </summary>
        public string tag
        {
            get { return _tag; }
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf => _active;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t.parent)
                    if (!t.gameObject._active) return false;
                return true;
            }
        }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable message is sent to the components here,
        /// as Unity would send.
        /// </summary>
        public void SetActive(bool value)
        {
            _active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a component type");
            if (type == typeof(Transform)) return _transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            return AddComponentRaw(type);
        }

        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            EngineLoop.Register(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (c.GetType().Name == type && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            foreach (var go in SelfAndDescendants(false))
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            foreach (var go in SelfAndDescendants(includeInactive))
                result.AddRange(go.GetComponents<T>());
            return result.ToArray();
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var result = new List<T>();
            for (var t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        // Depth first, self first; without includeInactive, objects not active in the hierarchy are skipped.
        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in _transform.children.ToList())
                foreach (var go in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return go;
        }

        // Active objects only; "A/B" matches B whose parent is A ("/A/B": A must be a root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                int i = parts.Length - 1;
                for (; i >= 0 && t != null; i--, t = t.parent)
                    if (t.gameObject.name != parts[i]) break;
                if (i >= 0) continue;
                if (rooted && t != null) continue;
                return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag simply gives an empty array in this stub, unlike Unity, which throws
        /// for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy && g._tag == tag).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g._tag == tag);
        }
    }
}
