// A stand-in for Unity's UnityEngine object model, written for this project; it is not Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            return (T)original.Clone(parent);
        }

        /// <summary>
        /// This copies only this object's fields and ignores the parent. Unity's Instantiate of a
        /// component copies its whole GameObject and returns the matching component of the copy.
        /// </summary>
        internal virtual Object Clone(Transform parent)
        {
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// This destroys at once and sends no OnDestroy. Unity's Destroy waits until the end of the
        /// current frame and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Player.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This stub gives only the name; Unity's ToString adds the type's name in brackets after
        /// it.
        /// </summary>
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            Player.objects.Add(this);
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// A name containing '/' is matched here as plain text. Unity's Find treats it as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Player.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// This stub only sends Awake on first activation and never sends OnEnable or OnDisable,
        /// which Unity does.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            if (activeInHierarchy)
                Wake();
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy && c is MonoBehaviour b)
                b.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy)
                return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
                child.gameObject.Collect(found);
        }

        // Awake runs once, when a behaviour's object is first active.
        internal void Wake()
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                b.Wake();
            foreach (Transform child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Wake();
        }

        internal override Object Clone(Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(map);
            copy.name = name + "(Clone)";
            // References inside the copied hierarchy point to their copies, as Unity does.
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out object replacement))
                            f.SetValue(c, replacement);
            if (parent != null)
                copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy)
                copy.Wake();
            return copy;
        }

        GameObject Copy(Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            copy.components.Clear();
            map[this] = copy;
            foreach (Component c in components)
            {
                Component cc = c.Copy();
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal override void DestroyNow()
        {
            foreach (Transform child in transform.children.ToList())
                child.gameObject.DestroyNow();
            foreach (Component c in components)
                c.destroyed = true;
            transform.parent?.children.Remove(transform);
            destroyed = true;
            Player.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        internal virtual Component Copy() => (Component)MemberwiseClone();

        internal override void DestroyNow()
        {
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => parentTransform;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? point : parent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parent != null)
                point = parent.InverseTransformPoint(point);
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

        internal override Component Copy()
        {
            Transform t = (Transform)base.Copy();
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// In this stub this is just the local position, and sizeDelta is only stored. In Unity
        /// both depend on the anchors and pivot.
        /// </summary>
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get; set; }
    }

    /// <summary>
    /// This stub's Behaviour has no enabled flag, so a single behaviour cannot be switched off as
    /// it can in Unity.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        // Messages are found by name, private or public, as Unity does; an exception is logged and
        // the frame goes on.
        internal void Send(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
                messages[(GetType(), message)] = method = GetType().GetMethod(message,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal void Wake()
        {
            if (awoken)
                return;
            awoken = true;
            Send("Awake");
        }

        internal override Component Copy()
        {
            MonoBehaviour b = (MonoBehaviour)base.Copy();
            b.awoken = b.started = false;
            return b;
        }

        public void Invoke(string methodName, float time) => Player.invokes.Add(new Player.Invocation(this, methodName, Time.time + time, -1));

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Player.invokes.Add(new Player.Invocation(this, methodName, Time.time + time, repeatRate));

        public void CancelInvoke(string methodName) => Player.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required types are ignored, so AddComponent adds nothing extra. Unity adds the
        /// required components.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null)
        {
        }
    }
}
