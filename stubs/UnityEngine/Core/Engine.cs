// Stand-in for Unity's player loop: keeps the live objects, runs the lifecycle (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, Destroy at frame end,
// scene loading from the builders a host registers, and Instantiate with references pointed
// into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
        internal static string ActiveSceneName = "";
        internal static bool quitRequested;
        static int deferDepth;
        static string pendingScene;
        static AsyncOperation pendingOp;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static float time, deltaTime = 0.02f;
        internal static int frameCount;
        static bool inEndOfFrame;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        internal static float RealTime { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Register(GameObject g) { objects.Add(g); }

        static bool IsAssetTree(GameObject g) { return g.transform.root.gameObject.isAsset; }

        internal static List<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !IsAssetTree(g)).ToList();
        }

        static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.children.ToList())
            {
                foreach (GameObject g in Subtree(c.gameObject)) yield return g;
            }
        }

        // ---------------------------------------------------------------- lifecycle

        internal static void BeginDefer() { deferDepth++; }

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            foreach (GameObject g in SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToList()) ActivateComponent(c);
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            if (deferDepth > 0) return;
            foreach (GameObject g in Subtree(root).ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToList()) ActivateComponent(c);
            }
        }

        internal static void ActivateComponent(Component c)
        {
            if (deferDepth > 0) return;
            var b = c as Behaviour;
            if (b == null || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledFlag && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void DisableComponent(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void DeactivateTree(GameObject root)
        {
            foreach (GameObject g in Subtree(root).ToList())
            {
                foreach (Component c in g.components.ToList())
                {
                    if (c is Behaviour b) DisableComponent(b);
                    if (c is MonoBehaviour m) StopCoroutines(m, co => true);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            Dictionary<string, MethodInfo> cache;
            if (!methodCache.TryGetValue(type, out cache)) methodCache[type] = cache = new Dictionary<string, MethodInfo>();
            string key = name + "/" + paramCount;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount);
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            return Invoke(m, target, args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return null;
        }

        // ---------------------------------------------------------------- frames

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject g in SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components) if (c is Behaviour b) list.Add(b);
            }
            return list;
        }

        internal static void Frame()
        {
            float now = RealTime;
            deltaTime = frameCount == 0 ? 0.02f : Math.Min(Math.Max(now - time, 0.0001f), 0.3333f);
            time = now;
            frameCount++;
            if (pendingScene != null) LoadPendingScene();
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();

            foreach (Behaviour b in Behaviours())
            {
                if (b.started || !b.enableCalled || !b.isActiveAndEnabled || b.destroyed) continue;
                b.started = true;
                if (b is MonoBehaviour mb && Call(mb, "Start") is IEnumerator routine && mb.gameObject.activeInHierarchy)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            foreach (Behaviour b in Behaviours())
            {
                if (!b.started || !b.isActiveAndEnabled || b.destroyed) continue;
                if (b is MonoBehaviour) Call(b, "Update");
                else b.EngineUpdate();
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed && b is MonoBehaviour) Call(b, "LateUpdate");
            }
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            ProcessDestroyQueue();
        }

        internal static void RunFor(float seconds)
        {
            float end = RealTime + seconds;
            do
            {
                float start = RealTime;
                Frame();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                float wait = start + 1f / fps - RealTime;
                float left = end - RealTime;
                if (wait > left) wait = left;
                if (wait > 0) System.Threading.Thread.Sleep((int)(wait * 1000));
            } while (RealTime < end && !quitRequested);
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null;
            pendingOp = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in SceneObjects())
            {
                if (g.transform.parent == null && !g.dontDestroyOnLoad && !g.destroyed) DestroyNow(g);
            }
            ActiveSceneName = name;
            BeginDefer();
            try
            {
                build();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            finally
            {
                EndDefer();
            }
            op.Complete();
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            if (co.done) coroutines.Remove(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = current;
                co.yieldFrame = frameCount;
                co.yieldedAtEnd = inEndOfFrame;
                if (current is WaitForSeconds w) co.resumeAt = time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame && !(co.yieldFrame == frameCount && co.yieldedAtEnd);
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return time >= co.resumeAt;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.done;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            return frameCount > co.yieldFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done)
                {
                    coroutines.Remove(co);
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (!Ready(co, endOfFrame)) continue;
                Step(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = time + delay, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToList())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (time < e.time) continue;
                if (e.rate > 0) e.time += e.rate;
                else invokes.Remove(e);
                // When no matching parameterless method exists, Call returns null with no message,
                // while Unity logs that the invoked method couldn't be called.
                Call(e.owner, e.method);
            }
        }

        // ---------------------------------------------------------------- Destroy

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToList())
            {
                if (entry.Value > time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                g.transform.parent?.children.Remove(g.transform);
                foreach (GameObject node in Subtree(g).ToList())
                {
                    foreach (Component c in node.components.ToList()) DestroyComponent(c);
                    node.destroyed = true;
                    objects.Remove(node);
                }
            }
            else if (obj is Component c)
            {
                // Unity logs an error when asked to destroy a Transform; this stub returns without
                // any message and leaves the Transform in place.
                if (c is Transform) return;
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
                if (b.enableCalled && !b.gameObject.destroyed) DisableComponent(b);
                b.enableCalled = false;
                if (b is MonoBehaviour m)
                {
                    if (b.awoken) Call(m, "OnDestroy");
                    StopCoroutines(m, co => true);
                    CancelInvoke(m, null);
                }
            }
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Unity's Instantiate also clones other Object types, such as a ScriptableObject; this
            // stub accepts only a GameObject or a Component and throws for anything else.
            if (src == null) throw new ArgumentException("Instantiate of " + original + " is not supported here");
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            deferDepth++;
            try
            {
                clone = CloneTree(src, map);
                clone.name = src.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                }
                if (parent != null) clone.transform.SetParent(parent, worldSpace && !position.HasValue);
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0 && clone.activeInHierarchy) ActivateTree(clone);
            return original is GameObject ? (Object)clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag };
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g;
            var st = (RectTransform)src.transform;
            var gt = (RectTransform)g.transform;
            gt.localPosition = st.localPosition;
            gt.localRotation = st.localRotation;
            gt.localScale = st.localScale;
            gt.sizeDelta = st.sizeDelta;
            map[st] = gt;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectRef = g;
                g.components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToList())
            {
                CloneTree(child.gameObject, map).transform.SetParent(gt, false);
            }
            return g;
        }

        static readonly Type[] EngineBases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && !EngineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable;
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (v is UnityEventBase e) return e.CloneFor(map);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            CopyFields(v, obj, map);
            return obj;
        }

        // ---------------------------------------------------------------- host

        internal static void Reset()
        {
            foreach (GameObject g in objects.ToList())
            {
                if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            resources.Clear();
            pendingScene = null;
            pendingOp = null;
            pendingKeys.Clear();
            keysDown.Clear();
            quitRequested = false;
            ActiveSceneName = "";
            deferDepth = 0;
            Application.targetFrameRate = -1;
            UnityEngine.Android.Permission.granted.Clear();
        }
    }
}
