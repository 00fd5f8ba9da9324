// Stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
// Lifecycle, cloning, messages and destruction follow what the game's scripts expect of Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        [NonSerialized] internal bool isDestroyed;
        [NonSerialized] private string itsName = "";

        public virtual string name { get => itsName; set => itsName = value; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return (an || bn) ? (an && bn) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => (o is Object other) ? this == other : (o == null && IsNull(this));
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Unity appends the type in brackets, as "Player (UnityEngine.GameObject)"; this stub
        /// returns only the name.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) => EngineHost.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineHost.ScheduleDestroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return (T)(Object)EngineHost.Clone(go, parent, out _);
            if (original is Component c)
            {
                EngineHost.Clone(c.gameObject, parent, out var map);
                return (T)map[c];
            }
            // Unity can clone any Object, such as a material; this stub throws for everything
            // except game objects and components.
            throw new ArgumentException("Only game objects and components can be instantiated here.");
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal int order;
        private bool itsActive = true;

        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            EngineHost.Register(this);
            foreach (Type t in types) AddComponent(t);
        }

        public bool activeSelf => itsActive;
        public bool activeInHierarchy => itsActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == itsActive) return;
            if (value)
            {
                bool before = activeInHierarchy;
                itsActive = true;
                if (!before && activeInHierarchy) EngineHost.Activated(this);
            }
            else
            {
                bool before = activeInHierarchy;
                if (before) EngineHost.Deactivating(this);
                itsActive = false;
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            EngineHost.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed) list.Add(t);
            return list.ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.isDestroyed) received |= EngineHost.Call(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                EngineHost.LogError($"SendMessage {methodName} has no receiver on {name}");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in EngineHost.Hierarchy(this))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !c.isDestroyed) received |= EngineHost.Call(mb, methodName, value, true);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                EngineHost.LogError($"BroadcastMessage {methodName} has no receiver on {name}");
        }

        /// <summary>
        /// Unity also takes a path such as "a/b" and walks down the hierarchy; this stub compares
        /// the whole string with each object's name, so a path finds nothing unless an object
        /// carries that exact name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject itsGameObject;

        internal void Attach(GameObject go) => itsGameObject = go;

        public GameObject gameObject => itsGameObject;
        public Transform transform => itsGameObject.transform;
        public override string name { get => itsGameObject.name; set => itsGameObject.name = value; }

        public T GetComponent<T>() => itsGameObject.GetComponent<T>();
        public void BroadcastMessage(string methodName, SendMessageOptions options) => itsGameObject.BroadcastMessage(methodName, null, options);
    }

    /// <summary>
    /// Position and scale only (the game never rotates); the scale is meant to be uniform.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] private Transform itsParent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => itsParent;
            set => SetParent(value, true);
        }


        public Vector3 lossyScale => itsParent == null ? localScale : Vector3.Scale(itsParent.lossyScale, localScale);

        public Vector3 position
        {
            get => itsParent == null ? localPosition : itsParent.TransformPoint(localPosition);
            set => localPosition = itsParent == null ? value : itsParent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 local) => position + Vector3.Scale(lossyScale, local);

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 s = lossyScale, d = world - position;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }

        public void Translate(Vector3 translation) => position = position + translation;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            itsParent?.children.Remove(this);
            itsParent = newParent;
            itsParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = itsParent == null ? Vector3.one : itsParent.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
        }

        internal void Detach() => itsParent?.children.Remove(this);

        /// <summary>A child by name (inactive ones too); a path "a/b" walks down.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.gameObject.name == part && !child.isDestroyed) { next = child; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool itsEnabled = true;

        public bool enabled
        {
            get => itsEnabled;
            set
            {
                if (value == itsEnabled) return;
                itsEnabled = value;
                if (this is MonoBehaviour mb) EngineHost.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled => itsEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>
        /// Unity sends the message to its log as Debug.Log does; this stub writes it straight to
        /// standard error.
        /// </summary>
        public static void print(object message) => Console.Error.WriteLine(message);

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
            // When no method has this name, Unity logs that the coroutine couldn't be started and
            // returns null; this stub throws MissingMethodException instead.
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.methodName == methodName);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> itsPredicate;

        public WaitWhile(Func<bool> predicate) { itsPredicate = predicate; }
        public override bool keepWaiting => itsPredicate();
    }

    /// <summary>
    /// A running coroutine: resumed by the frame loop once what it last yielded is over.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        private object itsWait;
        private int itsYieldFrame;
        private double itsYieldTime;

        internal bool Ready()
        {
            if (itsWait is Coroutine child) return child.done;
            if (Time.frameCount <= itsYieldFrame) return false;
            switch (itsWait)
            {
                case WaitForSeconds w: return itsYieldTime + w.seconds <= EngineHost.Now + 1e-6;
                case CustomYieldInstruction c: return !c.keepWaiting;
                default: return true;
            }
        }

        internal void Advance()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                EngineHost.LogError($"{owner.GetType().Name}: {e.InnerException ?? e}");
                more = false;
            }
            if (done) return;           // stopped while it ran (its object was deactivated)
            if (!more) { done = true; return; }
            itsWait = routine.Current;
            itsYieldFrame = Time.frameCount;
            itsYieldTime = EngineHost.Now;
            if (itsWait is IEnumerator nested && !(itsWait is CustomYieldInstruction))
                itsWait = EngineHost.StartCoroutine(owner, nested, null);
        }
    }
}
