// Stand-in for Unity's ParticleSystem: keeps whether it emits and the module values the game sets; no particles
// are simulated. Its modules are views that read and write the system they come from, as in Unity.
namespace UnityEngine
{
    public enum ParticleSystemStopAction { None, Destroy = 2 }

    public class ParticleSystem : Component
    {
        // Systems play on awake, as Unity's do by default.
        [SerializeField] private bool emitiendo = true;
        [SerializeField] private MinMaxGradient colorInicial = new MinMaxGradient(Color.white);
        [SerializeField] private ParticleSystemStopAction accionAlParar;
        [SerializeField] private float tasaPorTiempo = 10f;
        [SerializeField] private float tasaPorDistancia;

        public bool isEmitting => emitiendo;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play()
        {
            emitiendo = true;
        }

        // With no live particles to wait for, a system whose stop action is Destroy takes its object away at once.
        public void Stop()
        {
            emitiendo = false;
            if (accionAlParar == ParticleSystemStopAction.Destroy)
                Object.Destroy(gameObject);
        }

        // No particles are simulated, so there is nothing to add.
        public void Emit(int count)
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem sistema;

            internal MainModule(ParticleSystem sistema)
            {
                this.sistema = sistema;
            }

            public MinMaxGradient startColor { get => sistema.colorInicial; set => sistema.colorInicial = value; }
            public ParticleSystemStopAction stopAction { get => sistema.accionAlParar; set => sistema.accionAlParar = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem sistema;

            internal EmissionModule(ParticleSystem sistema)
            {
                this.sistema = sistema;
            }

            public float rateOverTimeMultiplier { get => sistema.tasaPorTiempo; set => sistema.tasaPorTiempo = value; }
            public float rateOverDistanceMultiplier { get => sistema.tasaPorDistancia; set => sistema.tasaPorDistancia = value; }
        }

        // A single colour: it is both the gradient's colour and its maximum.
        public struct MinMaxGradient
        {
            private Color unico;

            public MinMaxGradient(Color color)
            {
                unico = color;
            }

            public Color color { get => unico; set => unico = value; }
            public Color colorMax { get => unico; set => unico = value; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
