// Stand-in for Unity's Time, Application and RuntimeInitializeOnLoadMethodAttribute. Time's values are advanced by
// the frame loop (EngineHost) from the frame lengths the host gives; Application.Quit ends the host's run.
using System;
using System.IO;

namespace UnityEngine
{
    public class Time
    {
        internal static double timeD, fixedTimeD, unscaledTimeD, realtime;

        public static int frameCount { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get { return (float)timeD; } }
        public static float fixedTime { get { return (float)fixedTimeD; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static float realtimeSinceStartup { get { return (float)realtime; } }
    }

    public class Application
    {
        internal static bool quitRequested;

        // Raised once when the game quits (PlayerPrefs saves on it).
        internal static event Action quitting;

        /// <summary>
        /// Fixed at true; in Unity it is false in the editor outside play mode, while isEditor here
        /// is fixed at false, so the game always sees a running player.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "Data");

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            Messages.Raise(quitting);
        }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
        public RuntimeInitializeLoadType loadType { get; }
    }
}
