// Stand-in for Unity Addressables (UnityEngine.AddressableAssets) and its operation handles
// (UnityEngine.ResourceManagement.AsyncOperations). Assets come from files under Engine.AssetsPath
// (an address is a path there, a label a folder: TextAsset, AudioClip and Sprite), or from objects
// that the host registers in code with Addressables.Register. Results arrive on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>The state shared by every copy of one handle.</summary>
    internal class Operation<T>
    {
        public bool done;
        public T result;
        public Action<AsyncOperationHandle<T>> completed;
    }

    /// <summary>Yield it in a coroutine to wait until it is done.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly Operation<TObject> op;

        internal AsyncOperationHandle(Operation<TObject> op) { this.op = op; }

        public TObject Result { get { return op.result; } }

        /// <summary>A handler added after completion still runs, on the next frame, as in Unity.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (!op.done)
                {
                    op.completed += value;
                    return;
                }
                var self = this;
                Engine.Later(() => value(self));
            }
            remove { op.completed -= value; }
        }

        internal void Complete(TObject result)
        {
            op.result = result;
            op.done = true;
            var self = this;
            if (op.completed == null) return;
            foreach (Action<AsyncOperationHandle<TObject>> handler in op.completed.GetInvocationList())
            {
                Engine.Guard(() => handler(self));
            }
        }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !op.done; }
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    /// <summary>An address set in the inspector; here RuntimeKey is the address itself.</summary>
    [Serializable]
    public class AssetReference
    {
        [SerializeField]
        string m_AssetGUID = "";

        public AssetReference() { }

        public AssetReference(string guid) { m_AssetGUID = guid; }

        public virtual object RuntimeKey { get { return m_AssetGUID; } }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.InstantiateAsync(this, parent, instantiateInWorldSpace);
        }
    }

    public static class Addressables
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, List<Object>> labels = new Dictionary<string, List<Object>>();
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        /// <summary>Stand-in hook: the host serves a prefab (a GameObject built in Engine.AssetScene)
        /// or a ScriptableObject under an address and any labels. A second call with the same key
        /// replaces the first.</summary>
        public static void Register(string key, Object asset, params string[] labelNames)
        {
            if (assets.TryGetValue(key, out Object old))
            {
                foreach (List<Object> list in labels.Values) list.RemoveAll(o => ReferenceEquals(o, old));
            }
            assets[key] = asset;
            foreach (string label in labelNames)
            {
                if (!labels.TryGetValue(label, out List<Object> list)) labels[label] = list = new List<Object>();
                list.Add(asset);
            }
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Start<TObject>(key, k =>
            {
                List<TObject> found = Locate<TObject>(k);
                if (found.Count > 0) return (true, found[0]);
                // A picture that has no file is a blank one named after its address.
                if (typeof(TObject) == typeof(Sprite)) return (true, (TObject)(object)new Sprite(k));
                return (false, default);
            });
        }

        /// <summary>callback runs once per asset before the handle completes.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return Start<IList<TObject>>(key, k =>
            {
                List<TObject> found = Locate<TObject>(k);
                foreach (TObject asset in found) Engine.Guard(() => callback?.Invoke(asset));
                return (found.Count > 0, found.Count > 0 ? found : null);
            });
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Start<GameObject>(key, k =>
            {
                var prefab = Locate<GameObject>(k).FirstOrDefault();
                if (prefab == null) return (false, null);
                GameObject instance = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
                instances.RemoveWhere(g => !g);
                instances.Add(instance);
                return (true, instance);
            });
        }

        /// <summary>Destroys an instance made by InstantiateAsync; false for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null || !instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        /// <summary>Runs the work on the next frame and completes the handle with its result; a key
        /// that finds nothing fails the handle and logs an error naming it.</summary>
        static AsyncOperationHandle<T> Start<T>(object key, Func<string, (bool, T)> work)
        {
            var handle = new AsyncOperationHandle<T>(new Operation<T>());
            string k = (key is AssetReference r ? r.RuntimeKey : key)?.ToString() ?? "";
            Engine.Later(() =>
            {
                bool ok = false, threw = true;
                T result = default;
                Engine.Guard(() =>
                {
                    (ok, result) = work(k);
                    threw = false;
                });
                if (!ok && !threw) Debug.LogError("Addressables: no " + typeof(T).Name + " found for key '" + k + "'");
                handle.Complete(ok ? result : default);
            });
            return handle;
        }

        /// <summary>The registered assets under a key or label, then the files at Assets/key (a file,
        /// or every file of a folder) that can be made into T.</summary>
        static List<T> Locate<T>(string key)
        {
            var found = new List<Object>();
            if (assets.TryGetValue(key, out Object asset)) found.Add(asset);
            if (labels.TryGetValue(key, out List<Object> list)) found.AddRange(list.Where(o => !found.Any(f => ReferenceEquals(f, o))));
            string path = Engine.AssetsPath == null || key == "" ? null : Path.Combine(Engine.AssetsPath, key);
            if (path != null && Directory.Exists(path))
            {
                found.AddRange(Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal)
                    .Where(f => !Path.GetFileName(f).StartsWith(".") && !f.EndsWith(".meta")).Select(FromFile<T>));
            }
            else if (path != null && File.Exists(path))
            {
                found.Add(FromFile<T>(path));
            }
            return found.Where(o => o != null).OfType<T>().ToList();
        }

        /// <summary>A text file is a TextAsset; any file is a blank AudioClip, or a blank Sprite, named
        /// after the file.</summary>
        static Object FromFile<T>(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            Object asset = null;
            if (typeof(T) == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllText(path));
            }
            else if (typeof(T) == typeof(AudioClip))
            {
                asset = new AudioClip(name);
            }
            else if (typeof(T) == typeof(Sprite))
            {
                asset = new Sprite(name);
            }
            if (asset != null) asset.name = name;
            return asset;
        }
    }
}
