// Stand-in for Unity's engine (UnityEngine): the object model (Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour) with Unity's null rule, end-of-frame Destroy and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, Vector3.zero);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, Vector3.zero);
        /// <summary>
        /// The rotation argument is ignored in this stub, so the clone keeps the original's
        /// rotation; in Unity the clone takes the given rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, position);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool isAsset;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name;
            isAsset = Engine.buildingAsset;
            Attach(new Transform());
            if (!isAsset) Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => Engine.SetActive(this, value);

        internal Component Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.m_GameObject = this;
                transform.CopyTo(rt);
                components[0] = rt;
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive, true).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>This object and its descendants, depth first; inactive children are skipped unless asked for.</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive, bool self = true)
        {
            if (self) yield return this;
            foreach (Transform child in transform.children.ToList())
                if (includeInactive || child.gameObject.m_Active)
                    foreach (GameObject g in child.gameObject.Walk(includeInactive)) yield return g;
        }

        /// <summary>The active scene object with this name.</summary>
        public static GameObject Find(string name) => Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => Engine.SetEnabled(this, value); }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, (IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null), methodName);
        /// <summary>Stops only the coroutines that were started by this name, as Unity does.</summary>
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Quaternion m_LocalRotation;

        internal virtual void CopyTo(Transform t)
        {
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalScale = m_LocalScale;
            t.m_LocalRotation = m_LocalRotation;
            t.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(this)] = t;
            foreach (Transform c in children) { t.children.Add(c); c.m_Parent = t; }
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) Engine.roots.Add(gameObject);
            if (p != null && p.gameObject.isAsset != gameObject.isAsset) Engine.MarkAsset(gameObject, p.gameObject.isAsset);
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Engine.ActiveChanged(gameObject, wasActive);
        }
        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                if (m_Parent != null) s.Scale(m_Parent.lossyScale);
                return s;
            }
        }
        /// <summary>
        /// The world position here scales by the parents' lossyScale but ignores their rotation;
        /// Unity also rotates localPosition by each parent's rotation.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return m_LocalPosition;
                Vector3 p = m_LocalPosition;
                p.Scale(m_Parent.lossyScale);
                return m_Parent.position + p;
            }
            set
            {
                if (m_Parent == null) { m_LocalPosition = value; return; }
                Vector3 d = value - m_Parent.position, s = m_Parent.lossyScale;
                m_LocalPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        /// <summary>
        /// In this stub, rotation reads and writes the local rotation; in Unity, rotation is the
        /// world rotation, combined with every parent's rotation.
        /// </summary>
        public Quaternion rotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        /// <summary>
        /// The translation is added in world space here; Unity's Translate(Vector3) defaults to
        /// Space.Self and moves along the object's own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;
        public void Rotate(Vector3 eulers)
        {
            // Euler angles are added and wrapped with % 360 here; Unity's Rotate(Vector3) defaults
            // to Space.Self and multiplies the rotation quaternions.
            Vector3 e = m_LocalRotation.euler + eulers;
            m_LocalRotation.euler = new Vector3(e.x % 360, e.y % 360, e.z % 360);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// On a root object this stub changes nothing; Unity reorders the root objects of the
        /// scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            List<Transform> list = m_Parent?.children;
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        /// <summary>
        /// Only direct children whose name matches exactly are found here; Unity's Transform.Find
        /// also takes a path such as "a/b" and walks down it.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            if (t is RectTransform r) { r.anchorMin = anchorMin; r.anchorMax = anchorMax; r.pivot = pivot; r.sizeDelta = sizeDelta; }
        }

        /// <summary>The position of the pivot from the anchors' centre; anchors here are points or stretches about the parent's centre.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        private Vector2 parentSize => m_Parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);

        public Rect rect
        {
            get
            {
                Vector2 ps = parentSize;
                float w = sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x);
                float h = sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y);
                return new Rect(-w * pivot.x, -h * pivot.y, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = parentSize;
            if (axis == Axis.Horizontal) sizeDelta.x = size - ps.x * (anchorMax.x - anchorMin.x);
            else sizeDelta.y = size - ps.y * (anchorMax.y - anchorMin.y);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { }
}
