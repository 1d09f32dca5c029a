// Stand-in for the game engine's small static services: Time (advanced by the frame loop), Debug
// (collects and optionally prints the log), Application (records OpenURL and Quit), Resources (prefabs
// registered by the example or a test, as the asset database would hold them) and the inspector
// attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        /// <summary>
        /// Unlike Unity, where this is wall-clock time since startup, the stub returns the summed
        /// frame times passed to Advance, so it moves only while frames run.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            EngineLoop.Log.Add(line);
            if (EngineLoop.EchoLog) Console.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context argument is ignored in this stub, while Unity uses it to link the console
        /// entry to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public static class Application
    {
        static string dataDir;

        /// <summary>Stand-in: the URLs passed to OpenURL, in order (nothing is opened).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Stand-in: set by Quit (the process keeps running).</summary>
        public static bool QuitRequested;

        /// <summary>
        /// Unity's persistentDataPath is read-only and points at a per-user application folder.
        /// This stub uses a temporary folder named with the process id unless a path has been set,
        /// and it creates the directory again on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataDir == null)
                {
                    dataDir = Path.Combine(Path.GetTempPath(), "game-standin-" + Environment.ProcessId);
                }
                Directory.CreateDirectory(dataDir);
                return dataDir;
            }
            set { dataDir = value; }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Stand-in: registers an asset under its Resources path, as the asset database would hold
        /// it. A game object becomes a prefab: out of the scene, with no life cycle until instantiated.</summary>
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                foreach (GameObject g in go.Hierarchy()) g.isAsset = true;
            }
            assets[path] = asset;
        }

        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static Object Load(string path, Type type)
        {
            Object asset = Load(path);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        internal static void Reset()
        {
            assets.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
