// A plain stand-in for the Unity engine and editor, not Unity itself: objects, components and transforms, with only the members the scripts and the example call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        // Copies the original's whole hierarchy; references inside it point at the copy's own objects.
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = source.CopyTree(null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object own) ? own : value);
                    }
                }
            }
            copy.Refresh();
            return (T)map[original];
        }

        /// <summary>
        /// Only a GameObject is destroyed, at once and with no OnDisable or OnDestroy calls,
        /// whereas Unity also destroys components and waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g)
            {
                g.Kill();
            }
        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        // Active objects only, as an array of the type asked for.
        public static Object[] FindObjectsOfType(Type type)
        {
            Component[] found = GameObject._world.Where(g => g.activeInHierarchy).SelectMany(g => g._components).Where(type.IsInstanceOfType).ToArray();
            var array = Array.CreateInstance(type, found.Length);
            found.CopyTo(array, 0);
            return (Object[])array;
        }

        // Calls a method by name, public or not, declared on the target's class or a base class.
        internal static void Call(object target, string method, object arg = null)
        {
            int count = arg == null ? 0 : 1;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == count);
                if (m != null)
                {
                    m.Invoke(target, arg == null ? null : new[] { arg });
                    return;
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _world = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();

        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Of the types given, only RectTransform is used, whereas Unity adds a component for each
        /// listed type.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _world.Add(this);
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => _world.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Attach(typeof(T));
            Refresh();
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        // The stand-in looks in inactive children too.
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are included here, while Unity's overload without arguments skips
        /// them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g._components.OfType<T>()).ToArray();

        /// <summary>
        /// A missing receiver is silently ignored here, whereas Unity logs an error by default.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in _components.OfType<MonoBehaviour>().ToList())
            {
                Call(c, methodName, value);
            }
        }

        Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            _components.Add(c);
            return c;
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform._children.ToList().SelectMany(t => t.gameObject.Tree()));

        // Awake, OnEnable and OnDisable for the behaviours whose activity has changed.
        internal void Refresh()
        {
            foreach (var b in Tree().SelectMany(g => g._components).OfType<MonoBehaviour>().ToList())
            {
                bool on = b.enabled && b.gameObject.activeInHierarchy;
                if (on && !b._awoken)
                {
                    b._awoken = true;
                    Call(b, "Awake");
                }
                if (on != b._on)
                {
                    b._on = on;
                    Call(b, on ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal void Kill()
        {
            transform._parent?._children.Remove(transform);
            foreach (var g in Tree().ToList())
            {
                g._destroyed = true;
                g._components.ForEach(c => c._destroyed = true);
                _world.Remove(g);
            }
        }

        internal GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, transform.GetType()) { tag = tag, activeSelf = activeSelf };
            map[this] = copy;
            foreach (var c in _components)
            {
                map[c] = c is Transform ? copy.transform : copy.Attach(c.GetType());
            }
            copy.transform._parent = parent;
            parent?._children.Add(copy.transform);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            if (transform is RectTransform rt)
            {
                ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
            }
            foreach (var child in transform._children)
            {
                child.gameObject.CopyTree(copy.transform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this field calls no OnEnable or OnDisable until a later Refresh, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _on, _started;

        public void Invoke(string methodName, float time) => PlayerLoop.Schedule(this, methodName, time);
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        // Keeps the world position, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            position = world;
            gameObject.Refresh();
        }

        Vector3 LossyScale => _parent == null ? localScale : Vector3.Scale(_parent.LossyScale, localScale);

        /// <summary>
        /// Parent rotation is ignored here, whereas Unity's world position applies it.
        /// </summary>
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.LossyScale, localPosition);
            set
            {
                Vector3 s = _parent == null ? new Vector3(1, 1, 1) : _parent.LossyScale;
                Vector3 d = _parent == null ? value : value - _parent.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        public Vector3 eulerAngles
        {
            // Angles are added per axis, not composed as rotations as in Unity, so results agree
            // only when the rotations share one axis.
            get => _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = _parent == null ? value : value - _parent.eulerAngles;
        }

        public Quaternion localRotation => Quaternion.Euler(localEulerAngles);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Unity offsets x and y by the pivot, which makes them minus half the size with the
        /// default pivot, but here they are always zero.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
