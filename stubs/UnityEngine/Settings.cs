// Stand-in for the game engine's display and quality settings: QualitySettings (six named levels, each
// with its own defaults that SetQualityLevel applies), Screen and Resolution (a stand-in monitor) and
// Cursor. They hold what is set on them; nothing is rendered. All of it returns to the start values on
// EngineLoop.Reset.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ShadowQuality { Disable, HardOnly, All }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public enum CursorMode { Auto, ForceSoftware }

    public static class QualitySettings
    {
        struct Level
        {
            public string name;
            public ShadowQuality shadows;
            public int antiAliasing;
            public AnisotropicFiltering anisotropicFiltering;
            public int masterTextureLimit;
            public int vSyncCount;

            public Level(string name, ShadowQuality shadows, int antiAliasing, AnisotropicFiltering anisotropicFiltering,
                int masterTextureLimit, int vSyncCount)
            {
                this.name = name;
                this.shadows = shadows;
                this.antiAliasing = antiAliasing;
                this.anisotropicFiltering = anisotropicFiltering;
                this.masterTextureLimit = masterTextureLimit;
                this.vSyncCount = vSyncCount;
            }
        }

        /// <summary>The stand-in's levels and their defaults: rising shadows, anti-aliasing samples,
        /// anisotropic filtering and texture size (masterTextureLimit 1 = half size), vSync from Medium up.</summary>
        static readonly Level[] levels =
        {
            new Level("Very Low", ShadowQuality.Disable, 0, AnisotropicFiltering.Disable, 1, 0),
            new Level("Low", ShadowQuality.Disable, 0, AnisotropicFiltering.Disable, 0, 0),
            new Level("Medium", ShadowQuality.HardOnly, 0, AnisotropicFiltering.Enable, 0, 1),
            new Level("High", ShadowQuality.All, 2, AnisotropicFiltering.Enable, 0, 1),
            new Level("Very High", ShadowQuality.All, 4, AnisotropicFiltering.ForceEnable, 0, 1),
            new Level("Ultra", ShadowQuality.All, 4, AnisotropicFiltering.ForceEnable, 0, 1),
        };

        static int current;

        public static ShadowQuality shadows;
        public static int antiAliasing;
        public static AnisotropicFiltering anisotropicFiltering;
        public static int masterTextureLimit;
        public static int vSyncCount;

        /// <summary>Not part of a level: stays as set when the level changes (2 at start).</summary>
        public static int maxQueuedFrames;

        static QualitySettings()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        /// <summary>Starts at the last level, Ultra.</summary>
        static void Reset()
        {
            maxQueuedFrames = 2;
            Apply(levels.Length - 1, true);
        }

        public static string[] names
        {
            get
            {
                var list = new List<string>();
                foreach (Level level in levels) list.Add(level.name);
                return list.ToArray();
            }
        }

        public static int GetQualityLevel()
        {
            return current;
        }

        /// <summary>Applies the level's defaults (an index out of range is clamped). Without
        /// applyExpensiveChanges the anti-aliasing stays as it was, as that change is the expensive one.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            Apply(Mathf.Clamp(index, 0, levels.Length - 1), applyExpensiveChanges);
        }

        static void Apply(int index, bool applyExpensiveChanges)
        {
            Level level = levels[index];
            current = index;
            shadows = level.shadows;
            anisotropicFiltering = level.anisotropicFiltering;
            masterTextureLimit = level.masterTextureLimit;
            vSyncCount = level.vSyncCount;
            if (applyExpensiveChanges) antiAliasing = level.antiAliasing;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    /// <summary>A stand-in 1920 x 1080, 60 Hz monitor, full screen at start. Changes apply at once.</summary>
    public static class Screen
    {
        const int MonitorRefreshRate = 60;

        static readonly int[,] modes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

        static int screenWidth, screenHeight;

        public static bool fullScreen;

        static Screen()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        static void Reset()
        {
            screenWidth = 1920;
            screenHeight = 1080;
            fullScreen = true;
        }

        public static int width
        {
            get { return screenWidth; }
        }

        public static int height
        {
            get { return screenHeight; }
        }

        /// <summary>The monitor's modes, smallest first.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                var list = new Resolution[modes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                {
                    list[i] = new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = MonitorRefreshRate };
                }
                return list;
            }
        }

        /// <summary>The size the game now runs at.</summary>
        public static Resolution currentResolution
        {
            get { return new Resolution { width = screenWidth, height = screenHeight, refreshRate = MonitorRefreshRate }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible;
        public static CursorLockMode lockState;

        /// <summary>Stand-in: the texture last given to SetCursor (null is the system arrow).</summary>
        public static Texture2D CurrentTexture { get; private set; }

        /// <summary>Stand-in: the hotspot last given to SetCursor.</summary>
        public static Vector2 CurrentHotspot { get; private set; }

        /// <summary>Stand-in: the mode last given to SetCursor.</summary>
        public static CursorMode CurrentMode { get; private set; }

        static Cursor()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
            CurrentTexture = null;
            CurrentHotspot = Vector2.zero;
            CurrentMode = CursorMode.Auto;
        }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            CurrentTexture = texture;
            CurrentHotspot = hotspot;
            CurrentMode = cursorMode;
        }
    }
}
