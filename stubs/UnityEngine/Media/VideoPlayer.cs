// Stand-in for Unity's VideoPlayer: no picture is shown. A VideoClip is a length the host sets; the player
// starts playing its clip when it first runs (play on awake), its time advances with unscaled frame time,
// and when the clip's length has passed it stops and raises loopPointReached.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] private double duracion;

        public double length { get { return duracion; } set { duracion = value; } }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] private VideoClip clipVideo;
        [SerializeField] private Camera camaraDestino;

        private bool empezado;
        private bool reproduciendo;
        private double tiempo;

        public event EventHandler loopPointReached;

        public VideoClip clip { get { return clipVideo; } set { clipVideo = value; } }
        public Camera targetCamera { get { return camaraDestino; } set { camaraDestino = value; } }
        public bool isPlaying { get { return reproduciendo; } }
        public double time { get { return tiempo; } set { tiempo = value; } }
        public double length { get { return clipVideo != null ? clipVideo.length : 0; } }

        public void Play()
        {
            empezado = true;
            reproduciendo = clipVideo != null;
        }

        public void Pause()
        {
            empezado = true;
            reproduciendo = false;
        }

        public void Stop()
        {
            empezado = true;
            reproduciendo = false;
            tiempo = 0;
        }

        internal override void TickMotor()
        {
            if (!empezado) Play();
            if (!reproduciendo) return;
            tiempo += Time.unscaledDeltaTime;
            if (tiempo < length) return;
            reproduciendo = false;
            tiempo = 0;
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
