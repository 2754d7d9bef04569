using System.Collections.Generic;
using UnityEngine;

namespace InstantReplay
{
    // Marca un objeto para que el replay grabe su estado en cada frame y lo reproduzca.
    public class InstantReplayMarcador : MonoBehaviour, IInstantReplayKeep
    {
        struct Muestra
        {
            public Vector3 posicion, escala;
            public Quaternion rotacion;
            public bool activo, flipX;
            public Sprite sprite;
        }

        internal static readonly List<InstantReplayMarcador> Todos = new List<InstantReplayMarcador>();

        readonly List<Muestra> muestras = new List<Muestra>();
        int primerFrame;
        SpriteRenderer spriteRenderer;

        void Awake()
        {
            Todos.Add(this);
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        void OnDestroy()
        {
            Todos.Remove(this);
        }

        internal void Grabar(int frame)
        {
            // Example: primerFrame 100 with 5 samples expects frame 105; a call with 107 clears
            // the list and starts again at 107.
            if (muestras.Count > 0 && frame != primerFrame + muestras.Count)
                muestras.Clear(); // lo grabado antes es de otro replay
            if (muestras.Count == 0)
                primerFrame = frame;
            muestras.Add(new Muestra
            {
                posicion = transform.position,
                rotacion = transform.rotation,
                escala = transform.localScale,
                activo = gameObject.activeSelf,
                sprite = spriteRenderer ? spriteRenderer.sprite : null,
                flipX = spriteRenderer && spriteRenderer.flipX
            });
        }

        // Olvida los frames anteriores a "frame".
        internal void Recortar(int frame)
        {
            // Example: primerFrame 100 with 10 samples and frame 104 drops 4 and moves primerFrame
            // to 104; a frame past the end drops every sample.
            int sobran = Mathf.Min(frame - primerFrame, muestras.Count);
            if (sobran <= 0)
                return;
            muestras.RemoveRange(0, sobran);
            primerFrame += sobran;
        }

        // Pone el objeto como estaba en "frame"; si entonces no existia, lo oculta.
        internal void Mostrar(int frame)
        {
            int i = frame - primerFrame;
            // Frames before the first sample or after the last hide the object.
            if (i < 0 || i >= muestras.Count)
            {
                gameObject.SetActive(false);
                return;
            }
            var m = muestras[i];
            gameObject.SetActive(m.activo);
            transform.position = m.posicion;
            transform.rotation = m.rotacion;
            transform.localScale = m.escala;
            if (spriteRenderer)
            {
                spriteRenderer.sprite = m.sprite;
                spriteRenderer.flipX = m.flipX;
            }
        }
    }
}
