// Stand-in for Unity's Screen, Resolution, FullScreenMode, Cursor and QualitySettings: no window exists, so these
// keep the values the game sets. The display offers a few common 16:9 modes at 60 Hz, starting at 1920x1080.
// Like Unity's player, the screen mode, the resolution and the quality level set are kept in PlayerPrefs (under
// Unity's own keys) and are those of the next start.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static readonly Resolution[] modos =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        static Resolution actual = new Resolution
        {
            width = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920),
            height = PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080),
            refreshRate = 60
        };
        static FullScreenMode modo = (FullScreenMode)PlayerPrefs.GetInt("Screenmanager Fullscreen mode", (int)FullScreenMode.FullScreenWindow);

        public static int width { get { return actual.width; } }
        public static int height { get { return actual.height; } }
        public static Resolution currentResolution { get { return actual; } }
        public static Resolution[] resolutions { get { return (Resolution[])modos.Clone(); } }
        public static FullScreenMode fullScreenMode
        {
            get { return modo; }
            set { modo = value; PlayerPrefs.SetInt("Screenmanager Fullscreen mode", (int)value); }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            // The new size shows at once in width, height and currentResolution, while Unity
            // applies a resolution change only when the current frame ends; currentResolution here
            // is also the size set, not the desktop's as in Unity's windowed modes.
            actual = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            fullScreenMode = fullscreenMode;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        static readonly string[] niveles = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int nivel = PlayerPrefs.GetInt("UnityGraphicsQuality", niveles.Length - 1);

        public static string[] names { get { return (string[])niveles.Clone(); } }
        public static int GetQualityLevel() { return nivel; }
        public static void SetQualityLevel(int index)
        {
            nivel = System.Math.Clamp(index, 0, niveles.Length - 1);
            PlayerPrefs.SetInt("UnityGraphicsQuality", nivel);
        }

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int particleRaycastBudget { get; set; } = 4096;
    }
}
