// Stand-in frame loop (not part of the engine's API): the example and the tests call it to run frames,
// to drive input, and to reset all engine state between runs. It plays the engine's part: it keeps the
// objects of the loaded scenes, calls the life-cycle messages by name, runs Invoke and coroutines, and
// advances Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static List<Action> later = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static bool inFrame;

        internal static Scene ActiveScene = new Scene(0);
        internal static readonly Scene DontDestroyScene = new Scene(-1) { name = "DontDestroyOnLoad" };

        /// <summary>Every exception a script threw inside a message, Invoke or coroutine (the engine logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Every line given to Debug.Log/LogWarning/LogError.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>When true, log lines are also written to the console.</summary>
        public static bool EchoLog;

        /// <summary>Raised by Reset so the other stand-ins clear their static state.</summary>
        public static event Action Resetting;

        /// <summary>Raised every frame once the frame's input is set, before Start and Update.</summary>
        public static event Action BeforeUpdate;

        /// <summary>Runs frames of dt seconds.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            inFrame = true;
            try
            {
                Time.Advance(dt);
                Input.NextFrame();
                SceneManager.LoadPending();
                List<Action> now = later;
                later = new List<Action>();
                foreach (Action a in now) Guard(a);
                BeforeUpdate?.Invoke();
                foreach (MonoBehaviour mb in Live())
                {
                    if (!mb.started && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
                foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
                RunInvokes();
                RunCoroutines(false);
                foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
                RunCoroutines(true);
            }
            finally
            {
                inFrame = false;
            }
            RunDestroys();
        }

        public static void Frames(int count, float dt = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(dt);
        }

        /// <summary>Runs frames until that much frame time has passed.</summary>
        public static void RunFor(float seconds, float dt = 1f / 60f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f) Frame(dt);
        }

        /// <summary>Runs the action at the start of the next frame (callbacks that arrive "later").</summary>
        public static void Later(Action action)
        {
            later.Add(action);
        }

        /// <summary>Calls the method by name on every active and enabled MonoBehaviour that has it.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.isActiveAndEnabled) Send(mb, method, args ?? new object[0]);
            }
        }

        /// <summary>Destroys every object and clears time, input, scenes, logs and the other stand-ins.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            later.Clear();
            Exceptions.Clear();
            Log.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Application.Reset();
            Resources.Reset();
            ActiveScene = new Scene(0);
            Resetting?.Invoke();
        }

        // ---- input ----

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.Release(key);
        }

        /// <summary>Sets a raw analog axis ("Mouse X", "Joystick Axis 4" ...) until it is set again.</summary>
        public static void SetAxis(string rawAxisName, float value)
        {
            Input.axes[rawAxisName] = value;
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.mousePosition = position;
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            objects.Remove(go);
        }

        internal static void Track(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        /// <summary>Game objects of the loaded scenes (prefab assets left out).</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !g.isAsset).ToList();
        }

        static List<MonoBehaviour> Live()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.Where(b => !b.gameObject.isAsset).ToList();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!inFrame && delay <= 0) obj.DestroyNow();
            else pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var pair in pendingDestroy.ToList())
            {
                if (pair.Value > Time.time + 1e-5f) continue;
                pendingDestroy.Remove(pair);
                if (pair.Key) pair.Key.DestroyNow();
            }
        }

        /// <summary>Scene change: destroys every object of the old scenes but the DontDestroyOnLoad ones.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (!go.destroyed && !go.isAsset && go.transform.parent == null && go.scene.buildIndex != DontDestroyScene.buildIndex)
                {
                    go.DestroyNow();
                }
            }
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message by name if the behaviour has it; an IEnumerator result runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour mb, string method, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), method, args.Length);
            if (m == null) return;
            object result = Invoke(mb, m, args);
            System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
            if (routine != null && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
        }

        /// <summary>Calls a method by name and returns its result (Invoke, StartCoroutine(string), RPCs).</summary>
        public static object Call(MonoBehaviour mb, string method, object[] args)
        {
            MethodInfo m = Find(mb.GetType(), method, args.Length);
            if (m == null)
            {
                Debug.LogError("Trying to call method " + mb.GetType().Name + "." + method + " which couldn't be found.");
                return null;
            }
            return Invoke(mb, m, args);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Report(e);
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        // ---- Invoke and coroutines ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, due = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(e) || e.due > Time.time + 1e-5f) continue;
                if (e.target.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.repeat > 0) e.due += e.repeat;
                else invokes.Remove(e);
                Call(e.target, e.method, new object[0]);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Coroutine c in mb.coroutines.ToList())
                {
                    if (c.Ready(endOfFrame)) c.Step();
                }
            }
        }
    }
}
