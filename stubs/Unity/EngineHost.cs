// Stand-in for Unity: the player loop (Awake/Start/Update, coroutines, destroys, scene loads) that the host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string sceneToLoad;
        internal static string activeScene = string.Empty;

        /// The active objects of the scene, in the order they were made.
        public static List<GameObject> Objects { get { return scene.Where(g => !g.destroyed && g.activeInHierarchy).ToList(); } }

        /// Whether a Start, a coroutine, a delayed destroy or a scene load still waits.
        public static bool Busy
        {
            get
            {
                return routines.Count > 0 || doomed.Count > 0 || sceneToLoad != null
                    || Objects.Any(g => g.components.OfType<MonoBehaviour>().Any(b => !b.started));
            }
        }

        /// Runs one frame: new Starts, Updates, coroutines, then the end of the frame.
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            var behaviours = Objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            // Only Start and Update run here; unlike Unity, this stub never calls FixedUpdate or
            // LateUpdate.
            foreach (var b in behaviours.Where(b => !b.destroyed))
            {
                Call(b, "Update");
            }
            foreach (var r in routines.ToList().Where(r => !r.atEndOfFrame && Time.time + 0.0001f >= r.wakeAt))
            {
                Step(r);
            }
            foreach (var r in routines.ToList().Where(r => r.atEndOfFrame))
            {
                r.atEndOfFrame = false;
                Step(r);
            }
            foreach (var d in doomed.ToList().Where(d => d.Value <= Time.time + 0.0001f))
            {
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
            // A load here only renames the active scene and destroys every object whose root was
            // not kept; unlike Unity, it creates none of the new scene's objects.
            if (sceneToLoad != null)
            {
                activeScene = sceneToLoad;
                sceneToLoad = null;
                foreach (var g in scene.ToList().Where(g => !Root(g).kept))
                {
                    DestroyNow(g);
                }
            }
            routines.RemoveAll(r => r.done || r.owner == null);
        }

        /// Runs frames until nothing waits, at most max frames; returns the frames run.
        public static int RunUntilIdle(int max)
        {
            int n = 0;
            do
            {
                RunFrame();
                n++;
            } while (Busy && n < max);
            return n;
        }

        /// Empties the scene, the waits, the clock and PlayerPrefs.
        public static void Reset()
        {
            foreach (var g in scene.ToList())
            {
                DestroyNow(g);
            }
            routines.Clear();
            doomed.Clear();
            sceneToLoad = null;
            activeScene = string.Empty;
            Time.frameCount = 0;
            Time.time = 0f;
            PlayerPrefs.DeleteAll();
        }

        internal static void Register(GameObject g) { scene.Add(g); }

        internal static void LoadScene(string name) { sceneToLoad = name; }

        internal static void Keep(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null)
            {
                Root(g).kept = true;
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        static GameObject Root(GameObject g) { return g.transform.parent == null ? g : Root(g.transform.parent.gameObject); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            obj.destroyed = true;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform)
                {
                    DestroyNow(child.gameObject);
                }
                g.components.ForEach(c => c.destroyed = true);
                g.transform.SetParent(null);
                scene.Remove(g);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject g)
        {
            if (!g.activeInHierarchy)
            {
                return;
            }
            g.components.ToList().ForEach(Awake);
            foreach (Transform child in g.transform)
            {
                AwakeTree(child.gameObject);
            }
        }

        /// Calls a message such as Start by name, whatever its access; one returning IEnumerator runs as a coroutine.
        static void Call(MonoBehaviour b, string message)
        {
            var key = b.GetType().FullName + "." + message;
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method == null || b.destroyed)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is IEnumerator routine)
            {
                b.StartCoroutine(routine);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r;
        }

        /// Runs a coroutine to its next wait: null, WWW and anything else wait one frame.
        static void Step(Coroutine r)
        {
            if (r.owner == null || !r.owner.gameObject.activeInHierarchy)
            {
                r.done = true;
                return;
            }
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        r.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        r.wakeAt = Time.time + wait.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        r.atEndOfFrame = true;
                        return;
                    // A yielded WWW or Coroutine resumes after one frame here, whereas Unity waits
                    // for the download or the other coroutine to finish.
                    default:
                        r.wakeAt = Time.time + Time.deltaTime;
                        return;
                }
            }
            r.done = true;
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            var copy = CloneTree(source, map, made);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            foreach (var g in made)
            {
                g.inScene = true;
                scene.Add(g);
            }
            AwakeTree(copy);
            return (T)(original is GameObject ? copy : map[original]);
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, active = source.active };
            made.Add(copy);
            map[source] = copy;
            foreach (var c in source.components.Where(c => !c.destroyed))
            {
                map[c] = c.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map, made).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// Copies the public, serialized field values; references into the copied hierarchy point at the copies.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                // Only public fields are copied here; Unity also copies private fields marked
                // SerializeField and deep-copies serializable lists and classes, which this stub
                // leaves at the copy's own initial values.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(f => !f.IsNotSerialized && !f.IsInitOnly))
                {
                    var value = f.GetValue(from);
                    if (value is Object o)
                    {
                        f.SetValue(to, map.TryGetValue(o, out var mapped) ? mapped : o);
                    }
                    else if (value is Array a)
                    {
                        f.SetValue(to, a.Clone());
                    }
                    else if (value == null || f.FieldType.IsValueType || value is string)
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
        internal bool atEndOfFrame;
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at one sixtieth and time is frameCount times it, so 60 frames make
        /// one second; in Unity, both follow real elapsed time.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
