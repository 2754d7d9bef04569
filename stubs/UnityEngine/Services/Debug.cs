// Stand-in for Unity's Debug: each log call prints one line to standard output (warnings and errors marked);
// the debug lines of the scene view are not drawn.
using System;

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

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}

// The game imports this namespace but calls nothing from it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
