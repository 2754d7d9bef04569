// Stand-in for Unity's Playables: a graph holds outputs and clip playables; each playable has a time and,
// once given a duration, is done when its time reaches it; a graph is done when every playable its outputs
// play is done. An Animator's graph advances with the Animator. PlayableDirector plays a timeline whose length
// and activation track the host gives (EngineHost.PistaDeActivacion): its time advances each frame while playing
// and holds at the end; the objects on its activation track turn on when it plays.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Playables here carry only a time, a duration and a done flag. A graph's outputs each point
    /// at one source playable, and Avanzar moves only those sources forward. A director has no
    /// timeline asset and evaluates no tracks: each engine tick while it plays, it turns on its
    /// activation objects and moves its time, up to duracion.
    /// </summary>
    public interface IPlayable
    {
    }

    public interface IPlayableOutput
    {
    }

    internal interface INodoPlayable
    {
        NodoPlayable Nodo { get; }
    }

    internal class NodoPlayable
    {
        public double tiempo;
        public double duracion = double.MaxValue;
        public bool hecho;

        public void Avanzar(double dt)
        {
            if (hecho) return;
            tiempo += dt;
            if (tiempo >= duracion) hecho = true;
        }
    }

    internal class SalidaPlayable
    {
        public NodoPlayable fuente;
    }

    internal class Grafo
    {
        public bool valido = true;
        public readonly List<NodoPlayable> nodos = new List<NodoPlayable>();
        public readonly List<SalidaPlayable> salidas = new List<SalidaPlayable>();
    }

    public struct PlayableGraph
    {
        internal Grafo grafo;

        internal static PlayableGraph Nuevo(int cantidadSalidas)
        {
            PlayableGraph g = new PlayableGraph { grafo = new Grafo() };
            for (int i = 0; i < cantidadSalidas; i++) g.grafo.salidas.Add(new SalidaPlayable());
            return g;
        }

        public bool IsValid() { return grafo != null && grafo.valido; }

        public void Destroy()
        {
            grafo.valido = false;
            grafo.nodos.Clear();
            grafo.salidas.Clear();
        }

        public int GetOutputCount() { return grafo.salidas.Count; }
        public int GetPlayableCount() { return grafo.nodos.Count; }
        public PlayableOutput GetOutput(int index) { return new PlayableOutput { salida = grafo.salidas[index] }; }

        public bool IsDone()
        {
            foreach (SalidaPlayable s in grafo.salidas)
                if (s.fuente != null && !s.fuente.hecho) return false;
            return true;
        }

        // the playables the outputs play advance by dt seconds
        internal void Avanzar(double dt)
        {
            foreach (SalidaPlayable s in grafo.salidas)
                if (s.fuente != null) s.fuente.Avanzar(dt);
        }
    }

    public struct PlayableOutput : IPlayableOutput
    {
        internal SalidaPlayable salida;
    }

    public static class PlayableExtensions
    {
        public static void SetDone<U>(this U playable, bool value) where U : struct, IPlayable
        {
            ((INodoPlayable)playable).Nodo.hecho = value;
        }

        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable
        {
            ((INodoPlayable)playable).Nodo.duracion = value;
        }

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            ((INodoPlayable)playable).Nodo.tiempo = value;
        }
    }

    public static class PlayableOutputExtensions
    {
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            ((PlayableOutput)(object)output).salida.fuente = ((INodoPlayable)value).Nodo;
        }
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] internal double duracion;
        [SerializeField] internal GameObject[] activaciones = new GameObject[0];
        private double tiempo;
        private bool reproduciendo;

        public double duration { get { return duracion; } }
        public double time { get { return tiempo; } set { tiempo = value; } }

        public void Play()
        {
            reproduciendo = true;
        }

        public void Stop()
        {
            reproduciendo = false;
            tiempo = 0;
        }

        internal override void TickMotor()
        {
            if (!reproduciendo) return;
            foreach (GameObject go in activaciones)
                if (go && !go.activeSelf) go.SetActive(true);
            tiempo = System.Math.Min(tiempo + Time.deltaTime, duracion);
        }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable : Playables.IPlayable, Playables.INodoPlayable
    {
        private Playables.NodoPlayable nodo;

        Playables.NodoPlayable Playables.INodoPlayable.Nodo { get { return nodo; } }

        /// <summary>
        /// The clip argument is ignored in this stub, which makes a bare timed node. Unity's
        /// AnimationClipPlayable plays that clip's animation.
        /// </summary>
        public static AnimationClipPlayable Create(Playables.PlayableGraph graph, AnimationClip clip)
        {
            AnimationClipPlayable p = new AnimationClipPlayable { nodo = new Playables.NodoPlayable() };
            graph.grafo.nodos.Add(p.nodo);
            return p;
        }
    }
}
