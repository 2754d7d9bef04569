// Stand-in for Unity's Animator: keeps its parameters (bool, float, int, trigger) and layer weights, and a
// current state set by Play / PlayInFixedTime whose time advances each frame (scaled or unscaled, times
// speed). A state lasts the length of the controller's clip of the same name; without one it counts as
// finished (normalizedTime 1) one frame after it starts. The clip's events fire as its time passes them.
// Turned off, it forgets its state. No state machine or transitions are evaluated.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public enum AnimatorRecorderMode
    {
        Offline = 0,
        Playback = 1,
        Record = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo
    {
        internal string nombre;
        internal float duracion;
        internal float tiempoNormalizado;

        public bool IsName(string name)
        {
            return name == nombre || name == Animator.CapaBase + nombre;
        }

        // states carry no tags of their own here: a state's tag is its name
        public bool IsTag(string tag)
        {
            return tag == nombre;
        }

        public int fullPathHash
        {
            get { string n = nombre ?? ""; return Animator.StringToHash(n.Contains(".") ? n : Animator.CapaBase + n); }
        }

        public float length { get { return duracion; } }
        public float normalizedTime { get { return tiempoNormalizado; } }
    }

    public class Animator : Behaviour
    {
        internal const string CapaBase = "Base Layer.";

        [SerializeField] private RuntimeAnimatorController controlador;
        [SerializeField] private float velocidad = 1f;
        [SerializeField] private AnimatorUpdateMode modo;
        [SerializeField] private bool dispararEventos = true;

        private readonly Dictionary<string, bool> booleanos = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> flotantes = new Dictionary<string, float>();
        private readonly Dictionary<string, int> enteros = new Dictionary<string, int>();
        private readonly Dictionary<int, float> pesosCapas = new Dictionary<int, float>();
        private AnimatorRecorderMode grabacion;
        private PlayableGraph grafo;

        private string estado = "";
        private float tiempo;      // seconds into the current state
        private int cuadros;       // frames since the current state started
        private float inicioNormalizado;   // starting point of a state without a clip
        private bool activo;               // on (enabled, object active) when last synced

        // a new controller starts again from its default state
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controlador; }
            set
            {
                if (value != controlador) Empezar("", 0f);
                controlador = value;
            }
        }
        public float speed { get { return velocidad; } set { velocidad = value; } }
        public AnimatorUpdateMode updateMode { get { return modo; } set { modo = value; } }
        public bool fireEvents { get { return dispararEventos; } set { dispararEventos = value; } }
        public AnimatorRecorderMode recorderMode { get { return grabacion; } }

        public PlayableGraph playableGraph
        {
            get
            {
                if (!grafo.IsValid()) grafo = PlayableGraph.Nuevo(1);
                return grafo;
            }
        }

        public static int StringToHash(string name)
        {
            // FNV-1a over the UTF-16 code units
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                {
                    h ^= c;
                    h *= 16777619;
                }
                return (int)h;
            }
        }

        // a missing name (a parameter the controller lacks) is no error, as in Unity
        public bool GetBool(string name) { return booleanos.TryGetValue(name ?? "", out bool v) && v; }
        public void SetBool(string name, bool value) { booleanos[name ?? ""] = value; }
        public float GetFloat(string name) { return flotantes.TryGetValue(name ?? "", out float v) ? v : 0f; }
        public void SetFloat(string name, float value) { flotantes[name ?? ""] = value; }
        public int GetInteger(string name) { return enteros.TryGetValue(name ?? "", out int v) ? v : 0; }
        public void SetInteger(string name, int value) { enteros[name ?? ""] = value; }
        public void SetTrigger(string name) { booleanos[name ?? ""] = true; }
        public void SetLayerWeight(int layerIndex, float weight) { pesosCapas[layerIndex] = weight; }

        public void StartRecording(int frameCount) { grabacion = AnimatorRecorderMode.Record; }
        public void StopPlayback() { grabacion = AnimatorRecorderMode.Offline; }

        static string SinCapa(string nombre)
        {
            nombre = nombre ?? "";
            return nombre.StartsWith(CapaBase) ? nombre.Substring(CapaBase.Length) : nombre;
        }

        // the controller's clip named like the state, if any
        AnimationClip Clip(string nombre)
        {
            if (controlador == null || controlador.animationClips == null) return null;
            foreach (AnimationClip clip in controlador.animationClips)
                if (clip != null && clip.name == nombre) return clip;
            return null;
        }

        // length of the controller's clip named like the state; 0 when there is none
        float Duracion(string nombre)
        {
            AnimationClip clip = Clip(nombre);
            return clip != null ? clip.length : 0f;
        }

        void Empezar(string nombre, float segundos)
        {
            estado = SinCapa(nombre);
            float d = Duracion(estado);
            tiempo = d > 0f ? segundos : 0f;
            cuadros = 0;
            inicioNormalizado = 0f;
        }

        // Turned off (disabled or its object inactive) it forgets its state, as Unity's does by default: on again,
        // it starts from its default state.
        internal void SegunActividad()
        {
            bool ahora = enabled && gameObject.activeInHierarchy;
            if (activo && !ahora) Empezar("", 0f);
            activo = ahora;
        }

        // replays from the start unless that state is already playing
        public void Play(string stateName)
        {
            if (SinCapa(stateName) != estado) Empezar(stateName, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Empezar(stateName, 0f);
            float d = Duracion(estado);
            if (d > 0f) tiempo = normalizedTime * d;
            else inicioNormalizado = normalizedTime;
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            Empezar(stateName, fixedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float d = Duracion(estado);
            return new AnimatorStateInfo
            {
                nombre = estado,
                duracion = d,
                tiempoNormalizado = d > 0f ? tiempo / d : inicioNormalizado + cuadros
            };
        }

        public void Update(float deltaTime)
        {
            Avanzar(deltaTime);
        }

        void Avanzar(float dt)
        {
            float antes = tiempo;
            tiempo += dt * velocidad;
            AnimationClip clip = Clip(estado);
            if (clip != null && dispararEventos)
                foreach (var (t, funcion) in clip.eventos.ToArray())
                    if (t > antes && t <= tiempo || t == 0f && antes == 0f && tiempo > 0f) gameObject.EnviarMensaje(funcion, null);
            if (dt * velocidad != 0f) cuadros++;
            if (grafo.IsValid()) grafo.Avanzar(dt * velocidad);
        }

        internal override void TickMotor()
        {
            Avanzar(modo == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
