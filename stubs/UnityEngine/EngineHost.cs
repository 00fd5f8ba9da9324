// Stand-in for the Unity engine: the player loop. Unity loads the scene, calls the behaviours'
// messages in its order, resumes coroutines and destroys objects at frame end; here the host drives
// the same through these members, on a virtual clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame moves the clock by this fixed step, unlike Unity, where deltaTime follows
        /// the real time a frame took.
        /// </summary>
        public static float FrameStep = 1f / 60f;

        private static readonly List<GameObject> itsObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> itsBehaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> itsCoroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double due)> itsDestroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> itsMethods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<(AudioClip clip, float volume, string source)> itsPlayed = new List<(AudioClip, float, string)>();
        private static bool itsLoading;
        private static int itsOrder;

        internal static double Now;

        /// <summary>Exceptions that the loop caught and logged, as Unity logs them and goes on.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool Quitting { get; private set; }
        public static Texture2D CursorTexture { get; internal set; }

        public static void Reset()
        {
            foreach (GameObject go in itsObjects.ToArray()) MarkDestroyed(go);
            itsObjects.Clear();
            itsBehaviours.Clear();
            itsCoroutines.Clear();
            itsDestroys.Clear();
            itsPlayed.Clear();
            Errors.Clear();
            itsLoading = false;
            Now = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Input.Clear();
            PlayerPrefs.Unload();
            AudioListener.volume = 1f;
            CursorTexture = null;
            Quitting = false;
        }

        public static void BeginLoad() => itsLoading = true;

        public static void EndLoad()
        {
            itsLoading = false;
            foreach (MonoBehaviour mb in itsBehaviours.ToArray())
                if (!mb.isDestroyed && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        public static void MakePrefab(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
            {
                go.isAsset = true;
                itsObjects.Remove(go);
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) itsBehaviours.Remove(mb);
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            Now += FrameStep;
            Time.time = (float)Now;
            Time.deltaTime = FrameStep;

            foreach (MonoBehaviour mb in itsBehaviours.ToArray())
            {
                if (mb.isDestroyed || mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                object result = Invoke(mb, "Start", null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
            }
            // Only Update is sent each frame; this stub has no FixedUpdate or LateUpdate pass,
            // both of which Unity also calls.
            foreach (MonoBehaviour mb in itsBehaviours.ToArray())
                if (!mb.isDestroyed && mb.started && mb.isActiveAndEnabled) Invoke(mb, "Update", null);
            foreach (Coroutine c in itsCoroutines.ToArray())
                if (!c.done && c.Ready()) c.Advance();
            itsCoroutines.RemoveAll(c => c.done);

            foreach (var d in itsDestroys.Where(d => d.due <= Now + 1e-6).ToArray())
            {
                itsDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            double end = Now + seconds - 1e-6;
            while (Now < end && !Quitting) Frame();
        }

        public static List<(AudioClip clip, float volume, string source)> TakePlayed()
        {
            var list = new List<(AudioClip, float, string)>(itsPlayed);
            itsPlayed.Clear();
            return list;
        }

        internal static void Played(AudioClip clip, float volume, string source) => itsPlayed.Add((clip, volume, source));

        internal static void Quit()
        {
            if (Quitting) return;
            foreach (MonoBehaviour mb in itsBehaviours.ToArray())
                if (!mb.isDestroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnApplicationQuit", null);
            PlayerPrefs.Save();
            Quitting = true;
        }

        internal static void LogError(string message)
        {
            Errors.Add(message);
            Console.Error.WriteLine(message);
        }

        //----------------------------------------------------------------- objects

        internal static IEnumerable<GameObject> SceneObjects() => itsObjects.Where(o => !o.isDestroyed).ToArray();

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
            return list;
        }

        internal static void Register(GameObject go)
        {
            go.order = itsOrder++;
            itsObjects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (c.gameObject.isAsset) return;
            itsBehaviours.Add(mb);
            if (!itsLoading && c.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, "Awake", null);
            }
            if (mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null);
        }

        internal static void Activated(GameObject go)
        {
            if (itsLoading || go.isAsset) return;
            foreach (GameObject o in Hierarchy(go))
            {
                if (!o.activeInHierarchy) continue;
                foreach (Component c in o.components.ToArray())
                    if (c is MonoBehaviour mb && !c.isDestroyed && o.activeInHierarchy) Wake(mb);
            }
        }

        internal static void Deactivating(GameObject go)
        {
            if (go.isAsset) return;
            foreach (GameObject o in Hierarchy(go))
            {
                if (!o.activeInHierarchy) continue;
                foreach (Component c in o.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.isDestroyed) continue;
                    StopCoroutines(mb, r => true);
                    if (mb.awoken && mb.enabled && !itsLoading) Invoke(mb, "OnDisable", null);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (itsLoading || !mb.awoken || mb.isDestroyed || !mb.gameObject.activeInHierarchy) return;
            Invoke(mb, mb.enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            itsDestroys.Add((obj, Now + t));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivating(go);
                foreach (GameObject o in Hierarchy(go))
                    foreach (Component c in o.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Invoke(mb, "OnDestroy", null);
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, r => true);
                    if (mb.awoken && mb.isActiveAndEnabled) Invoke(mb, "OnDisable", null);
                    if (mb.awoken) Invoke(mb, "OnDestroy", null);
                    itsBehaviours.Remove(mb);
                }
                c.gameObject.components.Remove(c);
                c.isDestroyed = true;
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject root)
        {
            foreach (GameObject o in Hierarchy(root))
            {
                o.isDestroyed = true;
                itsObjects.Remove(o);
                foreach (Component c in o.components)
                {
                    c.isDestroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        itsBehaviours.Remove(mb);
                        StopCoroutines(mb, r => true);
                    }
                }
            }
        }

        //----------------------------------------------------------------- cloning

        /// <summary>
        /// Clones a hierarchy as Instantiate does: new component instances, serialized fields copied,
        /// references into the cloned hierarchy (also inside arrays and lists) pointed at the clones.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(GameObject src, GameObject dst)>();
            bool loading = itsLoading;
            itsLoading = true;          // no lifecycle until every field is in place
            GameObject root = CloneObject(original, map, pairs);
            root.name = original.name + "(Clone)";
            root.transform.SetParent(parent, false);
            foreach (var (src, dst) in pairs)
                for (int i = 0; i < src.components.Count; i++)
                    CopyFields(src.components[i], dst.components[i], map);
            itsLoading = loading;
            if (!itsLoading && root.activeInHierarchy) Activated(root);
            return root;
        }

        private static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var dst = new GameObject(src.name) { tag = src.tag };
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src, dst));
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(dst);
                dst.components.Add(copy);
                map[c] = copy;
                if (copy is MonoBehaviour mb) itsBehaviours.Add(mb);
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map, pairs);
                childCopy.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a when !a.GetType().GetElementType().IsValueType:
                    Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                case Array a:
                    return a.Clone();
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                // Any other reference, such as an instance of a plain class, is shared with the
                // original, whereas Unity's Instantiate gives the clone its own copy of a
                // serializable class and leaves fields of types it does not serialize at their
                // initial values.
                default:
                    return value;
            }
        }

        //----------------------------------------------------------------- messages and coroutines

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (itsMethods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                         .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            itsMethods[(type, name)] = found;
            return found;
        }

        private static object Invoke(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                LogError($"{mb.GetType().Name}.{name}: {e.InnerException}");
                return null;
            }
        }

        /// <summary>Calls a message by name; true when the behaviour has it.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object value, bool withValue)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            object result = Invoke(mb, name, value);
            if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (owner.isDestroyed || !owner.gameObject.activeInHierarchy)
            {
                LogError($"Coroutine {methodName} couldn't be started because {owner.name} is inactive");
                c.done = true;
                return c;
            }
            itsCoroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in itsCoroutines)
                if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
        }
    }
}
