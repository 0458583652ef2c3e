// Stand-in for Unity's object model: UnityEngine.Object with Unity's null, GameObject,
// Component, Behaviour, MonoBehaviour and ScriptableObject. Written from the game's calls; the
// lifecycle and the frame loop live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name = "";
        internal bool destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => other is Object o ? this == o : base.Equals(other);

        public override int GetHashCode() => _id;

        private static bool IsNull(Object o) => o is null || o.destroyed;

        // Unity's null: a destroyed object equals null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Engine.Destroy(obj, false);

        /// <summary>
        /// The delay t is ignored here; Unity destroys the object only after t seconds have passed.
        /// </summary>
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, false);

        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Cloner.Instantiate(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Cloner.Instantiate(original, parent, worldPositionStays, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Instantiate(original, null, false, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object => Cloner.Instantiate(original, parent, false, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => Engine.LiveComponents().OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPrefab;
        private Transform _transform;

        /// <summary>
        /// A plain field that takes any int; Unity's layer setter accepts only 0 to 31 and logs an
        /// error otherwise.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(_transform);
            Engine.Register(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
        }

        public Transform transform => destroyed ? throw new MissingReferenceException(name) : _transform;
        internal Transform Tr => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy =>
            !destroyed && activeSelfValue && (_transform.parentValue == null || _transform.parentValue.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
        }

        internal void SwapTransform(Transform replacement)
        {
            components[components.IndexOf(_transform)] = replacement;
            replacement.gameObjectValue = this;
            _transform = replacement;
        }

        public void SetActive(bool value)
        {
            if (destroyed) throw new MissingReferenceException(name);
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy) Engine.HierarchyActivationChanged(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (_transform is RectTransform existing) return existing;
                var rect = new RectTransform();
                rect.CopyFrom(_transform);
                SwapTransform(rect);
                return rect;
            }

            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type) == null) AddComponent(required.m_Type);
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Serializer.ApplyDefaults(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) =>
            components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go._transform.children.ToList())
                Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = _transform; t != null; t = t.parentValue)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }

            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject => destroyed ? throw new MissingReferenceException(GetType().Name) : gameObjectValue;
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObjectValue != null ? gameObjectValue.name : base.name;
            set
            {
                if (gameObjectValue != null) gameObjectValue.name = value;
                else base.name = value;
            }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObjectValue != null && gameObjectValue.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        // The scripts never schedule a method by name, so there is never anything to cancel.
        public void CancelInvoke(string methodName) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable runs on the new instance here, unlike Unity's CreateInstance,
            // which calls both.
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.ApplyDefaults(instance);
            return instance;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string what)
            : base($"The object of type '{what}' has been destroyed but you are still trying to access it.") { }
    }
}
