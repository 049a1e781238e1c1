// The host's side of the engine stand-in: what Unity's player and editor do around the scripts.
// A host (the player, or a test) registers scene builders and Resources prefabs, loads a scene
// and runs frames; it raises input the way a device would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        sealed class Deferral : IDisposable
        {
            bool disposed;

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                Engine.EndDefer();
            }
        }

        /// <summary>Registers a scene; build creates its objects, whose lifecycle starts after it returns.</summary>
        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        /// <summary>Makes prefab loadable by Resources.Load(path).</summary>
        public static void RegisterResource(string path, GameObject prefab)
        {
            MakePrefab(prefab);
            Engine.resources[path] = prefab;
        }

        /// <summary>Takes root out of the scene into the assets: no lifecycle, not found by Find.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            root.transform.SetParent(null, false);
            bool was = root.activeInHierarchy;
            root.isAsset = true;
            if (was) Engine.DeactivateTree(root);
            return root;
        }

        /// <summary>Defers Awake and OnEnable of objects created until the result is disposed.</summary>
        public static IDisposable Build()
        {
            Engine.BeginDefer();
            return new Deferral();
        }

        public static void LoadScene(string name) { Engine.RequestScene(name); }

        public static void Frame() { Engine.Frame(); }

        public static void Run(float seconds) { Engine.RunFor(seconds); }

        public static void PressKey(KeyCode key) { Engine.pendingKeys.Add(key); }

        public static void ApplicationPause(bool paused)
        {
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToList())
                {
                    if (c is MonoBehaviour m && m.enabled) Engine.Call(m, "OnApplicationPause", paused);
                }
            }
        }

        public static IEnumerable<GameObject> Roots()
        {
            return Engine.SceneObjects().Where(g => g.transform.parent == null);
        }

        public static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in Roots())
            {
                if (root.name != parts[0]) continue;
                if (parts.Length == 1) return root;
                Transform t = root.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public static bool QuitRequested { get { return Engine.quitRequested; } }

        public static void Reset() { Engine.Reset(); }
    }
}
