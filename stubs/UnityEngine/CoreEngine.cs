// Stand-in for the Unity player loop (not Unity API): runs frames on a simulated clock, calls the
// lifecycle methods by reflection, runs coroutines and Invoke, clones hierarchies and destroys
// objects at the end of a frame. The host (play/) and the tests drive it with Frame and Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const string AssetScene = "<assets>";
        public static float FrameStep = 1f / 30f;
        /// <summary>The scene that new root objects belong to; AssetScene keeps them out of play.</summary>
        public static string buildingScene = "Game";

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static List<Action> later = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static string assetsPath;

        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        /// <summary>The Assets folder: PROFIX_ASSETS, else the nearest folder above holding Assets/Data.</summary>
        public static string AssetsPath
        {
            get
            {
                if (assetsPath != null) return assetsPath;
                assetsPath = Environment.GetEnvironmentVariable("PROFIX_ASSETS");
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); assetsPath == null && dir != null; dir = dir.Parent)
                    {
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Data"))) assetsPath = Path.Combine(dir.FullName, "Assets");
                    }
                }
                return assetsPath;
            }
        }

        public static void Later(Action action) { later.Add(action); }

        /// <summary>The player taps an object: its behaviours get OnMouseDown.</summary>
        public static void Tap(GameObject go)
        {
            // Every active and enabled behaviour on the object gets OnMouseDown, with no collider
            // or pointer test. Unity sends OnMouseDown only to objects whose collider the pointer
            // hits.
            foreach (Behaviour b in go.components.OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList()) Call(b, "OnMouseDown");
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep / 2f;
            do Frame(); while (Time.unscaledTime < end);
        }

        public static void Frame()
        {
            Time.Advance(FrameStep);
            var now = later;
            later = new List<Action>();
            foreach (Action a in now) Guard(a);
            foreach (Behaviour b in behaviours.ToList())
            {
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)b, routine);
                }
            }
            CallAll("Update");
            foreach (PendingInvoke i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(i);
                // A method name that no type in the owner's chain declares without parameters
                // gives FindMethod null, so Invoke throws and Guard logs a NullReferenceException.
                // Unity instead logs that the method couldn't be called.
                if (i.owner) Guard(() => FindMethod(i.owner.GetType(), i.method).Invoke(i.owner, null));
            }
            ResumeCoroutines(false);
            CallAll("LateUpdate");
            ResumeCoroutines(true);
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Destroys every object and clears the clock, so a test starts from nothing.</summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            later.Clear();
            buildingScene = "Game";
            Time.Reset();
            SceneManagement.SceneManager.Reset();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return roots.ToList().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject);
        }

        static void CallAll(string method)
        {
            foreach (Behaviour b in behaviours.ToList())
            {
                if (b.started && b.isActiveAndEnabled) Call(b, method);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            methodCache[(type, name)] = m;
            return m;
        }

        internal static object Call(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            object result = null;
            if (m != null) Guard(() => result = m.Invoke(target, null));
            return result;
        }

        /// <summary>Runs an action; an exception is logged, as Unity logs and goes on.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Debug.LogException(inner);
            }
        }

        #region Lifecycle
        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                FillSerializedFields(b);
                Call(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy && !b.destroyed) SetEnabledState(b, true);
        }

        internal static void SetEnabledState(Behaviour b, bool on)
        {
            if (b.onEnableCalled == on) return;
            b.onEnableCalled = on;
            // Each call here that turns a MonoBehaviour off stops all of its coroutines. In Unity,
            // setting enabled to false leaves running coroutines alone; only deactivating the
            // GameObject or destroying the behaviour stops them.
            if (!on && b is MonoBehaviour mb) StopCoroutines(mb);
            Call(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToList())
            {
                if (go.activeInHierarchy != nowActive) return;
                if (nowActive) Activate(c);
                else if (c is Behaviour b) SetEnabledState(b, false);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy == nowActive) ActiveChanged(child.gameObject, nowActive);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                SetEnabledState(b, false);
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    invokes.RemoveAll(i => i.owner == mb);
                }
            }
            c.destroyed = true;
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner)) c.done = true;
            coroutines.RemoveAll(c => c.owner == owner);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.stepFrame == Time.frameCount && !endOfFrame || c.endOfFrame != endOfFrame) continue;
                if (c.until != null && !c.until()) continue;
                if (Time.time < c.resumeAt) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine c)
        {
            c.until = null;
            c.resumeAt = 0f;
            c.endOfFrame = false;
            c.stepFrame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved = false;
                Guard(() => moved = top.MoveNext());
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        c.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.endOfFrame = true;
                        return;
                    case Coroutine other:
                        c.until = () => other.done;
                        return;
                    case AsyncOperation op:
                        c.until = () => op.isDone;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        break;
                    // Null, WaitForFixedUpdate and any other yielded value resume on the next
                    // frame's pass after Update. No physics step runs here, so WaitForFixedUpdate
                    // does not wait for a FixedUpdate as it does in Unity.
                    default:
                        return;
                }
            }
        }
        #endregion

        #region Cloning
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>(), true);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            string scene = buildingScene;
            buildingScene = AssetScene;
            GameObject clone = CloneTree(source, map);
            buildingScene = scene;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Engine).Assembly);
            }
            clone.name = source.name + "(Clone)";
            // Parented while still an asset, so joining an active parent wakes it.
            if (parent != null) clone.transform.SetParent(parent, false);
            clone.sceneName = parent != null ? parent.gameObject.scene.name : scene;
            if (parent == null && clone.activeInHierarchy) ActiveChanged(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            if (source.transform is RectTransform sr && go.transform is RectTransform gr)
            {
                gr.sizeDelta = sr.sizeDelta;
                gr.pivot = sr.pivot;
            }
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            foreach (FieldInfo f in Fields(from.GetType(), all)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Delegate) return null;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                {
                    if (!(item is Delegate)) copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (v.GetType().IsSerializable || v.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, copy, map, true);
                return copy;
            }
            return v;
        }

        /// <summary>Stands in for the scene's wiring: an unset serialized field gets what Unity's
        /// serializer would give it, and an engine component, GameObject or Transform field a new
        /// child object named after the field.</summary>
        static void FillSerializedFields(Behaviour b)
        {
            if (b.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in Fields(b.GetType(), false))
            {
                Type t = f.FieldType;
                if (f.GetValue(b) != null) continue;
                if (t == typeof(string)) f.SetValue(b, "");
                else if (t.IsArray) f.SetValue(b, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(b, Activator.CreateInstance(t));
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Engine).Assembly)
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(b.transform, false);
                    f.SetValue(b, t == typeof(GameObject) ? child : (object)child.AddComponent(t));
                }
                else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(b, Activator.CreateInstance(t));
                }
            }
        }
        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int stepFrame;
        internal float resumeAt;
        internal Func<bool> until;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        float until = -1f;

        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + seconds;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone becomes true only through Complete, so a coroutine that yields this operation
        /// waits until Complete is called. In Unity the engine finishes the operation by itself.
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>Stand-in hook: marks the operation done.</summary>
        public void Complete()
        {
            isDone = true;
        }
    }
}
