// Stand-in for Unity's audio: no sound is made. An AudioClip is a length the host sets; an AudioSource keeps
// its settings and counts as playing for its clip's length (divided by its pitch), or until stopped when
// it loops, on the audio clock (AudioSettings.dspTime, from Time.realtimeSinceStartup). AudioMixer keeps the
// floats set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float duracion;

        /// <summary>
        /// Settable here, while Unity's AudioClip.length is read-only and comes from the clip's
        /// audio data.
        /// </summary>
        public float length { get { return duracion; } set { duracion = value; } }
    }

    public struct AudioConfiguration
    {
        public int numRealVoices;
    }

    public sealed class AudioSettings
    {
        /// <summary>
        /// Fixed at 32 here whatever the project's audio settings say, while Unity reports the
        /// configured values.
        /// </summary>
        private static AudioConfiguration configuracion = new AudioConfiguration { numRealVoices = 32 };

        /// <summary>
        /// Follows Time.realtimeSinceStartup here, whereas Unity's dspTime comes from the audio
        /// system's own sample clock.
        /// </summary>
        public static double dspTime { get { return Time.realtimeSinceStartup; } }

        public static AudioConfiguration GetConfiguration()
        {
            return configuracion;
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip clipFuente;
        [SerializeField] private Audio.AudioMixerGroup grupo;
        [SerializeField] private float volumen = 1f;
        [SerializeField] private float tono = 1f;
        [SerializeField] private bool enBucle;
        [SerializeField] private bool silenciado;
        [SerializeField] private float doppler = 1f;
        [SerializeField] private float mezclaEspacial;
        [SerializeField] private float distanciaMinima = 1f;
        [SerializeField] private float distanciaMaxima = 500f;

        private bool sonando;
        private double inicio;          // dsp time the clip starts (or started)
        private double finDisparos;     // dsp time the last one-shot ends
        private AudioClip ultimoDisparo;    // the clip of the last one-shot

        public AudioClip clip { get { return clipFuente; } set { clipFuente = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return grupo; } set { grupo = value; } }
        public float volume { get { return volumen; } set { volumen = Mathf.Clamp(value, 0f, 1f); } }
        public float pitch { get { return tono; } set { tono = value; } }
        public bool loop { get { return enBucle; } set { enBucle = value; } }
        public bool mute { get { return silenciado; } set { silenciado = value; } }
        public float dopplerLevel { get { return doppler; } set { doppler = value; } }
        public float spatialBlend { get { return mezclaEspacial; } set { mezclaEspacial = value; } }
        public float minDistance { get { return distanciaMinima; } set { distanciaMinima = value; } }
        public float maxDistance { get { return distanciaMaxima; } set { distanciaMaxima = value; } }

        // seconds a clip lasts at this source's pitch
        double Duracion(AudioClip c)
        {
            if (c == null) return 0;
            float t = Mathf.Abs(tono);
            return t > 0f ? c.length / t : double.PositiveInfinity;
        }

        public bool isPlaying
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                double ahora = AudioSettings.dspTime;
                if (ahora < finDisparos) return true;
                if (!sonando || clipFuente == null) return false;
                return enBucle || ahora < inicio + Duracion(clipFuente);
            }
        }

        // the one-shot sounding now, if any (EngineHost.UltimoDisparo)
        internal AudioClip Disparo()
        {
            return isPlaying && AudioSettings.dspTime < finDisparos ? ultimoDisparo : null;
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time)
        {
            sonando = clipFuente != null;
            inicio = time;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            ultimoDisparo = clip;
            double ahora = AudioSettings.dspTime;
            finDisparos = System.Math.Max(finDisparos, ahora + Duracion(clip));
        }

        public void Stop()
        {
            sonando = false;
            finDisparos = 0;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> valores = new Dictionary<string, float>();

        /// <summary>
        /// Stores any name and returns true here, while Unity's returns false for a name that is
        /// not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            valores[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return valores.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer mezclador;

        /// <summary>
        /// Settable here, while in Unity this property is read-only.
        /// </summary>
        public AudioMixer audioMixer { get { return mezclador; } set { mezclador = value; } }
    }
}
