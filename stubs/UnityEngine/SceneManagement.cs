// Stand-in for UnityEngine.SceneManagement: scenes are built by code that the host registers under
// a scene name; loading runs it on a later frame, unloading destroys that scene's root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive
    }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        /// <summary>Null while the scene is not loaded.</summary>
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly HashSet<string> loaded = new HashSet<string>();

        /// <summary>Stand-in hook: the host registers how a scene is built.</summary>
        public static void Register(string name, Action build) { builders[name] = build; }

        public static Scene GetSceneByName(string name) { return new Scene(loaded.Contains(name) ? name : null); }

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.Later(() =>
            {
                string previous = Engine.buildingScene;
                Engine.buildingScene = name;
                try
                {
                    builders[name]();
                }
                finally
                {
                    Engine.buildingScene = previous;
                }
                loaded.Add(name);
                op.Complete();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            loaded.Remove(name);
            foreach (GameObject root in Engine.roots.Where(r => r.sceneName == name).ToList()) Object.Destroy(root);
            Engine.Later(op.Complete);
            return op;
        }

        internal static void Reset() { loaded.Clear(); }
    }
}
