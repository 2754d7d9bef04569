// Stand-in for Unity's Debug: each log call prints one line to standard output (warnings and errors marked);
// the debug lines are not drawn, but each is kept for its duration (on the unscaled clock; none or less: the frame
// it was drawn in), so the host can tell how many are shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        static void Escribir(string marca, object message)
        {
            Console.WriteLine(marca + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Escribir("", message); }
        public static void Log(object message, UnityEngine.Object context) { Escribir("", message); }
        public static void LogWarning(object message) { Escribir("[Warning] ", message); }
        public static void LogWarning(object message, UnityEngine.Object context) { Escribir("[Warning] ", message); }
        public static void LogError(object message) { Escribir("[Error] ", message); }
        public static void LogError(object message, UnityEngine.Object context) { Escribir("[Error] ", message); }

        // The lines shown: the frame each was drawn in and the moment it goes.
        static readonly List<(int frame, double hasta)> lineas = new List<(int, double)>();

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            lineas.Add((Time.frameCount, Time.unscaledTimeD + Mathf.Max(duration, 0f)));
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { DrawLine(start, start + dir, color, duration); }

        internal static int LineasMostradas { get { return lineas.Count; } }

        // Frame loop, as a frame starts: the lines of earlier frames whose time is up go.
        internal static void QuitarLineasVencidas()
        {
            lineas.RemoveAll(l => l.frame < Time.frameCount && l.hasta <= Time.unscaledTimeD);
        }
    }
}

// The game imports this namespace but calls nothing from it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
