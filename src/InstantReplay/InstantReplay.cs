/*
 * Records, once per LateUpdate, the state of every object carrying an InstantReplayMarcador (and
 * it adds a marker to each ShadowBrawler itself), along with the real time of each frame. Replay
 * then stops recording, freezes time and the recorded objects' scripts, and plays back stretches
 * of frames by real time, either around each marked moment or all of the buffer. Frame numbers
 * come from the static frameActual, and tiempos[0] always belongs to primerFrame. That is why
 * every lookup subtracts primerFrame, and why trimming the buffer moves it forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InstantReplay
{
    // Graba, frame a frame, el estado de los objetos marcados (InstantReplayMarcador y los ShadowBrawler)
    // y al terminar la ronda vuelve a mostrar los momentos marcados, con foco y zoom.
    // enabled = grabando. Al reproducir deja de grabar y congela el juego.
    public class InstantReplay : MonoBehaviour
    {
        /// <summary>
        /// A moment to replay: the real time it was marked, how many seconds before and after it to
        /// show, and what to zoom on.
        /// </summary>
        class Momento
        {
            public string nombre;
            public Transform foco;
            public Vector3 posicion;
            public float zoom;
            public float tiempo, antes, despues;
        }

        public static InstantReplay Activa { get; private set; }
        public static UnityEventInstantReplay AlIniciarReplay = new UnityEventInstantReplay();

        public int tamBufferFrames = 600;
        public float segundosAntes = 2f, segundosDespues = 1f;
        public float timeScaleDeReplay = 1f; // negativo = rebobinar
        public bool FullReplay; // reproducir todo lo grabado y no solo los momentos
        public bool autoLimpia = true; // olvidar lo que excede tamBufferFrames
        public bool corutReplayPausa; // la reproduccion espera en su primer frame mientras sea true

        readonly List<float> tiempos = new List<float>(); // tiempo real de cada frame grabado
        readonly List<Momento> momentos = new List<Momento>();
        /// <summary>
        /// Objects hidden by Destroy during recording; they are destroyed after playback or when
        /// this component is destroyed.
        /// </summary>
        readonly List<GameObject> ocultos = new List<GameObject>();
        static int frameActual; // cuenta los frames grabados por todas las instancias
        /// <summary>
        /// Frame number of tiempos[0]; it starts at the shared counter's value when this instance
        /// wakes.
        /// </summary>
        int primerFrame;
        bool saltear;
        EstadoTiempo congelado;

        void Awake()
        {
            // Only the last instance to wake is the one that Destroy and the replay code reach.
            Activa = this;
            primerFrame = frameActual;
        }

        void OnDestroy()
        {
            if (Activa == this)
                Activa = null;
            if (congelado != null)
                congelado.Interrumpido = true;
            foreach (var go in ocultos)
                if (go)
                    UnityEngine.Object.Destroy(go);
        }

        // Mientras se graba, el objeto marcado se oculta y se guarda para el replay (solo su forma: sus scripts se
        // destruyen, como al destruirlo, los que dependen de otros primero); si no, se destruye.
        public static void Destroy(GameObject go, bool paraReplay = true)
        {
            if (!go)
                return;
            // Objects are only kept while this instance is recording (enabled); otherwise they are
            // destroyed as usual.
            if (paraReplay && Activa && Activa.enabled && go.GetComponent<InstantReplayMarcador>())
            {
                go.SetActive(false);
                foreach (var b in System.Linq.Enumerable.Reverse(go.GetComponentsInChildren<MonoBehaviour>(true)))
                    if (!(b is IInstantReplayKeep))
                        UnityEngine.Object.Destroy(b);
                Activa.ocultos.Add(go);
            }
            else
                UnityEngine.Object.Destroy(go);
        }

        void LateUpdate()
        {
            foreach (var sb in ShadowBrawler.Todos)
                if (sb && !sb.GetComponent<InstantReplayMarcador>())
                    sb.gameObject.AddComponent<InstantReplayMarcador>();

            foreach (var m in InstantReplayMarcador.Todos.ToArray())
                m.Grabar(frameActual);
            tiempos.Add(Time.unscaledTime);
            frameActual++;

            // With tamBufferFrames 600 and 601 frames, sobran is 1. The oldest time goes,
            // primerFrame moves up by one, the markers drop that frame, and moments older than the
            // first kept frame are forgotten.
            if (autoLimpia && tiempos.Count > tamBufferFrames)
            {
                int sobran = tiempos.Count - tamBufferFrames;
                tiempos.RemoveRange(0, sobran);
                primerFrame += sobran;
                foreach (var m in InstantReplayMarcador.Todos)
                    m.Recortar(primerFrame);
                momentos.RemoveAll(mo => mo.tiempo < tiempos[0]);
            }
        }

        public void MarcarMomentoReplay(string nombre, Transform foco, float zoom)
        {
            momentos.Add(new Momento
            {
                nombre = nombre, foco = foco, posicion = foco ? foco.position : Vector3.zero, zoom = zoom,
                tiempo = Time.unscaledTime, antes = segundosAntes, despues = segundosDespues
            });
        }

        public void MarcarMomentoReplay(string nombre, Ataque ataque, ShadowBrawler victima, float zoom, double segundosAntesExtra = 0d, double segundosDespuesExtra = 0d)
        {
            // Focus order: the victim, then the attacker's ShadowBrawler, then the attack itself,
            // else none.
            Transform foco = victima ? victima.transform : !ataque ? null : ataque.ShadowBrawler ? ataque.ShadowBrawler.transform : ataque.transform;
            MarcarMomentoReplay(nombre, foco, zoom);
            momentos[momentos.Count - 1].antes += (float)segundosAntesExtra;
            momentos[momentos.Count - 1].despues += (float)segundosDespuesExtra;
        }

        // Deja solo los ultimos "cantidad" momentos.
        public void LimitarMomentosReplay(int cantidad)
        {
            // With 5 moments and cantidad 2, the 3 oldest go. A negative cantidad removes them
            // all.
            if (momentos.Count > cantidad)
                momentos.RemoveRange(0, momentos.Count - Mathf.Max(cantidad, 0));
        }

        public void Replay(Action alTerminar)
        {
            // Turning the component off stops LateUpdate, so playback does not record itself.
            enabled = false;
            saltear = false;
            StartCoroutine(Reproducir(alTerminar));
        }

        public void Saltear()
        {
            saltear = true;
        }

        IEnumerator Reproducir(Action alTerminar)
        {
            // Playback advances with unscaled time, so it runs while this time state holds the
            // game still.
            congelado = TimeManager.Add(new EstadoTiempo(0f, "Replay"));
            var detenidos = Congelar();
            AlIniciarReplay.Invoke(this);

            if (tiempos.Count > 0)
            {
                // With no marked moments, the whole buffer plays. Saltear skips the remaining
                // moments but not the cleanup below.
                if (FullReplay || momentos.Count == 0)
                    yield return ReproducirTramo(primerFrame, frameActual - 1, null);
                else
                    foreach (var mo in momentos)
                        if (!saltear)
                            yield return ReproducirTramo(FrameEn(mo.tiempo - mo.antes), FrameEn(mo.tiempo + mo.despues), mo);
                // Leaves the objects in their last recorded state before the hidden ones are
                // destroyed and the scripts come back.
                MostrarFrame(frameActual - 1);
            }

            foreach (var go in ocultos)
                if (go)
                    UnityEngine.Object.Destroy(go);
            ocultos.Clear();
            // Only the behaviours Congelar turned off are turned back on.
            foreach (var b in detenidos)
                if (b)
                    b.enabled = true;
            congelado.Interrumpido = true;
            congelado = null;
            if (alTerminar != null)
                alTerminar();
        }

        IEnumerator ReproducirTramo(int desde, int hasta, Momento momento)
        {
            EstadoZoom zoom = null;
            if (momento != null)
                zoom = ZoomManager.Add(momento.foco ? new EstadoZoom(momento.zoom, momento.foco, momento.nombre, true)
                    : new EstadoZoom(momento.zoom, momento.posicion, momento.nombre, true));

            // A moment at time 10 with antes 2 and despues 1 plays from 8 to 11. At
            // timeScaleDeReplay 1 that takes 3 real seconds; a negative scale starts at 11 and
            // runs backwards.
            float inicio = tiempos[desde - primerFrame], fin = tiempos[hasta - primerFrame], t = timeScaleDeReplay < 0f ? fin : inicio;
            while (!saltear && t <= fin && t >= inicio)
            {
                MostrarFrame(FrameEn(t));
                yield return null;
                if (!corutReplayPausa)
                    t += Time.unscaledDeltaTime * timeScaleDeReplay;
            }

            if (zoom != null)
                zoom.Interrumpido = true;
        }

        // Ultimo frame grabado en o antes del tiempo t.
        int FrameEn(float t)
        {
            int i = tiempos.BinarySearch(t);
            // ~i is the insertion point. With tiempos [1.0, 1.1, 1.2] and t 1.15, i becomes 1. A t
            // before 1.0 gives -1, which the clamp turns into 0.
            if (i < 0)
                i = ~i - 1;
            return primerFrame + Mathf.Clamp(i, 0, tiempos.Count - 1);
        }

        void MostrarFrame(int frame)
        {
            foreach (var m in InstantReplayMarcador.Todos.ToArray())
                if (m)
                    m.Mostrar(frame);
        }

        // Apaga los scripts y animators de los objetos grabados (salvo IInstantReplayKeep) para que no los muevan.
        List<Behaviour> Congelar()
        {
            var detenidos = new List<Behaviour>();
            foreach (var m in InstantReplayMarcador.Todos.ToArray())
                foreach (var b in m.GetComponentsInChildren<Behaviour>(true))
                    if (b.enabled && (b is MonoBehaviour || b is Animator) && !(b is IInstantReplayKeep))
                    {
                        b.enabled = false;
                        detenidos.Add(b);
                    }
            return detenidos;
        }
    }
}
