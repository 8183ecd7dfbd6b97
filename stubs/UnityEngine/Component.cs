// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Component, Behaviour, MonoBehaviour (coroutines: WaitForEndOfFrame) and the attributes scripts put on their fields and classes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;
        internal bool enabledState = true;
        internal bool started;

        internal void Attach(GameObject go)
        {
            _gameObject = go;
        }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public Component GetComponent(string type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => _gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => _gameObject.GetComponentsInParent<T>(includeInactive);

        // Built-in components copy their own state when instantiated (scripts copy their serialized fields).
        internal virtual void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this only stores the flag, unlike Unity, where turning a behaviour on or off
        /// also calls its OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return enabledState; }
            set { enabledState = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Runs to its first yield now; the loop resumes it at the end of each frame while this behaviour lives.
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (routine.MoveNext()) EngineLoop.Resume(this, routine);
            // The returned Coroutine is an empty object that refers to no routine, unlike Unity's,
            // which can be passed to StopCoroutine to stop that routine.
            return new Coroutine();
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
