// Stand-in for Unity's Input: the keyboard state is set by the host (EstablecerTecla) and taken as a snapshot once
// a frame (AvanzarFrame, called by the frame loop); GetKeyDown/GetKeyUp are true on the frame the key changed.
// Named buttons and axes read the keys the host assigns to them (DefinirBoton/DefinirEje), as the Input Manager
// does; a name with no keys reads 0. No joystick is reported (pads come through Rewired).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> pedidas = new HashSet<KeyCode>();
        static HashSet<KeyCode> ahora = new HashSet<KeyCode>();
        static HashSet<KeyCode> antes = new HashSet<KeyCode>();
        static readonly Dictionary<string, KeyCode> botones = new Dictionary<string, KeyCode>();
        static readonly Dictionary<string, (KeyCode negativa, KeyCode positiva)> ejes = new Dictionary<string, (KeyCode, KeyCode)>();

        // Host: press or release a key; it shows from the next frame.
        public static void EstablecerTecla(KeyCode tecla, bool presionada)
        {
            if (presionada) pedidas.Add(tecla); else pedidas.Remove(tecla);
        }

        // Frame loop: take this frame's key state.
        public static void AvanzarFrame()
        {
            antes = ahora;
            ahora = new HashSet<KeyCode>(pedidas);
        }

        public static void DefinirBoton(string nombre, KeyCode tecla) { botones[nombre] = tecla; }
        public static void DefinirEje(string nombre, KeyCode negativa, KeyCode positiva) { ejes[nombre] = (negativa, positiva); }

        public static bool GetKey(KeyCode key) { return ahora.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return ahora.Contains(key) && !antes.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return antes.Contains(key) && !ahora.Contains(key); }

        public static bool anyKeyDown
        {
            get
            {
                foreach (var k in ahora)
                    if (!antes.Contains(k)) return true;
                return false;
            }
        }

        public static bool GetButton(string buttonName)
        {
            return botones.TryGetValue(buttonName, out var k) && GetKey(k);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return botones.TryGetValue(buttonName, out var k) && GetKeyDown(k);
        }

        public static float GetAxisRaw(string axisName)
        {
            if (!ejes.TryGetValue(axisName, out var e)) return 0f;
            return (GetKey(e.positiva) ? 1f : 0f) - (GetKey(e.negativa) ? 1f : 0f);
        }

        public static string[] GetJoystickNames() { return new string[0]; }
    }
}
