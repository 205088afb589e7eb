// Stand-in for the game engine's player loop: the host (example/) loads a scene between
// BeginLoad and EndLoad, then plays it frame by frame with Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Queue<Action> later = new Queue<Action>();
        static bool loading;
        static int frame;

        /// <summary>The live objects of the scene, active or not; prefabs are not among them.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();

        /// <summary>Clears the world for a fresh scene; scripts added until EndLoad wake there.</summary>
        public static void BeginLoad()
        {
            objects.ToList().ForEach(Kill);
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            later.Clear();
            DG.Tweening.Tween.active.Clear();
            Time.timeScale = 1f;
            Time.time = Time.timeSinceLevelLoad = Time.deltaTime = 0f;
            loading = true;
        }

        public static void EndLoad()
        {
            loading = false;
            objects.Where(o => o.transform.parent == null).ToList().ForEach(WakeTree);
        }

        /// <summary>Takes a scene object out of the world: it becomes a prefab to copy from.</summary>
        public static void Prefab(GameObject go)
        {
            go.live = false;
            objects.Remove(go);
            go.transform.children.ForEach(c => Prefab(c.gameObject));
        }

        /// <summary>One frame of the given length, with the touches, keys and physics contacts of that frame.</summary>
        public static void Frame(float seconds = 1f / 60f, Touch[] touches = null, KeyCode[] keys = null, Action contacts = null)
        {
            frame++;
            while (later.Count > 0)
            {
                later.Dequeue()();
            }
            Input.touches = touches ?? new Touch[0];
            Input.keys = keys ?? new KeyCode[0];
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            var scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (var b in scripts.Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            // Runs FixedUpdate exactly once per frame, whatever the frame's length; Unity runs it
            // at its fixed timestep, so zero or several times in one frame.
            Each(scripts, "FixedUpdate");
            contacts?.Invoke();
            Each(scripts, "Update");
            Resume(false);
            DG.Tweening.Tween.StepAll(Time.deltaTime);
            Each(scripts, "LateUpdate");
            Resume(true);
            var dying = doomed.ToList();
            doomed.Clear();
            dying.ForEach(Kill);
            Input.touches = new Touch[0];
            Input.keys = new KeyCode[0];
        }

        internal static void Later(Action action) => later.Enqueue(action);

        internal static void Destroy(Object obj)
        {
            if (obj is not null)
            {
                doomed.Add(obj);
            }
        }

        static void Kill(Object obj)
        {
            // Only marks the object: no OnDisable or OnDestroy is called here, whereas Unity calls
            // both on a destroyed script.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                objects.Remove(go);
                go.components.ForEach(c => c.destroyed = true);
                go.transform.children.ToList().ForEach(c => Kill(c.gameObject));
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }

        static void Each(List<MonoBehaviour> scripts, string method)
        {
            foreach (var b in scripts.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy))
            {
                Call(b, method);
            }
        }

        // Finds the script's method by name, private ones included, and calls it; like the engine,
        // it reports an exception and goes on with the frame.
        internal static void Call(MonoBehaviour b, string method, object value = null)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Report(b.GetType().Name + "." + method, e.InnerException);
            }
        }

        internal static void Report(string where, Exception e) => Console.Error.WriteLine($"exception in {where}: {e}");

        internal static bool CanWake(GameObject go) => go.live && !loading && go.activeInHierarchy;

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.destroyed)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled)
                {
                    Call(b, "OnEnable");
                }
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            go.components.ToList().ForEach(Wake);
            go.transform.children.ToList().ForEach(c => WakeTree(c.gameObject));
        }

        // Copies the whole object with its components and children; fields that point into the
        // original point at the copy's counterparts, lists of them become new lists.
        internal static T Instantiate<T>(T original, Vector3 position) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = Clone(source, map, null);
            foreach (var c in map.Values.OfType<Component>().Where(c => c is not Transform))
            {
                for (var t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = f.GetValue(c);
                        if (value is Object o && map.TryGetValue(o, out var counterpart))
                        {
                            f.SetValue(c, counterpart);
                        }
                        else if (value is IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                        {
                            var newList = (IList)Activator.CreateInstance(f.FieldType);
                            foreach (Object item in list)
                            {
                                newList.Add(item is not null && map.TryGetValue(item, out var mapped) ? mapped : item);
                            }
                            f.SetValue(c, newList);
                        }
                    }
                }
            }
            // Only the root is moved and no rotation is used; the children keep the world
            // positions copied from the original, while Unity moves them with the root.
            copy.transform.position = position;
            WakeTree(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map, Transform parent)
        {
            var go = new GameObject(source.name + (parent == null ? "(Clone)" : "")) { tag = source.tag };
            go.SetActive(source.activeSelf);
            go.transform.position = source.transform.position;
            go.transform.localScale = source.transform.localScale;
            go.transform.SetParent(parent);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => c is not Transform))
            {
                // A shallow copy: arrays, other lists and class fields stay shared with the
                // original, and arrays of objects still point at the original's parts, while Unity
                // copies serialized fields deeply and leaves the rest at their defaults.
                var copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is Behaviour b)
                {
                    b.awoken = b.started = false;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            source.transform.children.ForEach(child => Clone(child.gameObject, map, go.transform));
            return go;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    routines.Remove(c);
                    return;
                }
            }
            catch (Exception e)
            {
                routines.Remove(c);
                Report(c.owner.GetType().Name + " coroutine", e);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = frame;
            if (c.wait is WaitForSeconds w)
            {
                c.until = Time.time + w.seconds;
            }
        }

        // A coroutine ends with its owner; null waits a frame, WaitForSeconds counts scaled time.
        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToList())
            {
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(c);
                }
                else if (endOfFrame == c.wait is WaitForEndOfFrame && (endOfFrame || c.frame < frame)
                         && !(c.wait is WaitForSeconds && Time.time < c.until))
                {
                    Advance(c);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Input
    {
        internal static KeyCode[] keys = new KeyCode[0];
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None,
        Escape,
        Space,
        Return
    }
}
