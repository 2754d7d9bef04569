/*
 * Moves an object in 2D, either from its player's ControlGenerico input or, when Control is null,
 * by steering toward autoGoto. A static dictionary maps each Jugador to at most one instance. The
 * Jugador setter keeps that map in sync and copies the player's color and control, and OnDestroy
 * removes the entry. Listo and Abierto mirror into animator bools. Any action button opens the
 * object for Duracion seconds, and it becomes ready again once Cooldown has passed since opening.
 * Readiness first appears RetrasoInicio seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fantasmin : MonoBehaviour
{
    public float Duracion;
    public float Cooldown = 2f;
    public float RetrasoInicio = 1f;
    public string bAbierto = "abierto";
    public string bDisponible = "disponible";
    [System.NonSerialized]
    bool unscaledTime;

    public ControlGenerico Control;

    [AudioString]
    public string audioClip;

    /// <summary>
    /// Static, so entries persist across instances until the Jugador setter removes them; it is
    /// keyed by player.
    /// </summary>
    public static Dictionary<Jugador, Fantasmin> fantasmines = new Dictionary<Jugador, Fantasmin>();

    /// <summary>
    /// Also switches the animator's update mode, so animation and movement keep running while
    /// Time.timeScale is 0.
    /// </summary>
    public bool UnscaledTime
    {
        get { return unscaledTime; }
        set
        {
            unscaledTime = value;
            if (animator)
                animator.updateMode = unscaledTime ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        }
    }


    public float Aceleracion = 3f;
    public float VelocidadMaxima = 1.5f;
    [Tooltip("Esta velocidad se usa por cosas como por ejemplo cuando reviven")]
    public float factorVelocidadAutomatica = 2f;
    Animator animator;
    /// <summary>
    /// Only steers movement when Control is null; Awake defaults it to the spawn position, and
    /// GotoConEstilo replaces it.
    /// </summary>
    [System.NonSerialized]
    public Vector3 autoGoto;
    [Tooltip("Esta aceleracion se usa por cosas como por ejemplo cuando reviven")]
    public float factorAcelAutomatica = 1f;

    Jugador jugador;

    public Jugador Jugador
    {
        get { return jugador; }
        set
        {
            if (jugador == null && value == null) Debug.LogWarning("Que onda? todo null");
            if (jugador != null && !jugador) Debug.LogWarning("Que onda? que pasa jugador");
            if (value == null && !jugador) Debug.LogWarning("Que onda? en qu  qudamos?");

            // The old player's entry is removed first so the map never points a player at a
            // Fantasmin that left them.
            if (jugador)
                fantasmines.Remove(jugador);
            jugador = value;
            if (jugador)
            {
                // A duplicate player is logged here, and then Dictionary.Add throws
                // ArgumentException for the existing key.
                if (fantasmines.ContainsKey(jugador)) Debug.LogError("error jug rpte " + jugador);
                fantasmines.Add(jugador, this);
                Color = jugador.Color;
                Control = jugador.Control;
            }
        }
    }

    /// <summary>
    /// The getter prefers ColorAgrupado, then the SpriteRenderer, else gray. The setter writes only
    /// ColorAgrupado when present, otherwise both the sprite and the trail colors.
    /// </summary>
    public Color Color
    {
        get
        {
            if (ColorAgrupado)
                return ColorAgrupado.Color;

            var sr = GetComponent<SpriteRenderer>();
            if (sr)
                return sr.color;
            return Color.gray;
        }
        set
        {
            if (ColorAgrupado)
            {
                ColorAgrupado.Color = value;
                return;
            }

            var sr = GetComponent<SpriteRenderer>();
            var tr = GetComponent<TrailRenderer>();
            if (sr)
                sr.color = value;
            if (tr)
                tr.startColor = tr.endColor = value;
        }
    }

    SortingLayerAgrupado sortingLayer;
    public SortingLayerAgrupado SortingLayerAgrupado
    {
        get
        {
            if (sortingLayer == null)
                sortingLayer = GetComponent<SortingLayerAgrupado>();
            return sortingLayer;
        }
    }

    ColorAgrupado colorAgrupado;
    ColorAgrupado ColorAgrupado
    {
        get
        {
            if (colorAgrupado == null)
                colorAgrupado = GetComponent<ColorAgrupado>();
            return colorAgrupado;
        }
    }

    [System.NonSerialized]
    public Vector2 velocidad;
    bool listo;
    public bool Listo
    {
        get { return listo; }
        set
        {
            listo = value;
            if (animator)
                animator.SetBool(bDisponible, listo);
        }
    }

    bool abierto;
    public bool Abierto
    {
        get { return abierto; }
        set
        {
            abierto = value;
            if (animator)
                animator.SetBool(bAbierto, abierto);
        }
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        autoGoto = transform.position;
    }

    /// <summary>
    /// Start runs as a coroutine, so Listo becomes true only after RetrasoInicio seconds, not on
    /// spawn.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(RetrasoInicio);
        Listo = true;
    }
    private void OnDestroy()
    {
        Jugador = null;
    }

    /// <summary>
    /// Closes and readies the object, sets the steering target and gives it a sideways kick of
    /// VelocidadMaxima*factorVelocidadAutomatica (1.5*2=3 by default), perpendicular to the path.
    /// Update then curves it toward autoGoto only while Control is null.
    /// </summary>
    public void GotoConEstilo(Vector3 goTo)
    {
        Abierto = false;
        Listo = true;
        autoGoto = goTo;
        if (autoGoto != transform.position)
        {

            velocidad = Vector2.Perpendicular((Vector2)(autoGoto - transform.position)).normalized * VelocidadMaxima * factorVelocidadAutomatica;
            // Of the two perpendiculars, this keeps the one farther from the outward direction
            // (position minus level center), so the arc bends toward the level's interior.
            if (Vector2.Angle(-velocidad, (Vector2)transform.position - (Vector2)(ZoomManager.LimitesDeNivel.center)) >
                Vector2.Angle(velocidad, (Vector2)transform.position - (Vector2)(ZoomManager.LimitesDeNivel.center)))
                velocidad = -velocidad;
        }
        if (SortingLayerAgrupado)
            SortingLayerAgrupado.enabled = true;
    }
    void Update()
    {
        // Every step below uses this delta, so unscaled mode moves the object during a pause.
        float deltaTime = UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        if (Control)
        {
            {
                // Each axis moves toward ±VelocidadMaxima, at double rate when reversing, and
                // decays to 0 with no input. With Aceleracion 3 and delta 0.02, the step is 0.06,
                // or 0.12 when reversing.
                if (Control.X > 0)
                    velocidad.x = Mathf.MoveTowards(velocidad.x, VelocidadMaxima, Aceleracion * deltaTime * (velocidad.x < 0 ? 2 : 1));
                else if (Control.X < 0)
                    velocidad.x = Mathf.MoveTowards(velocidad.x, -VelocidadMaxima, Aceleracion * deltaTime * (velocidad.x > 0 ? 2 : 1));
                else
                    velocidad.x = Mathf.MoveTowards(velocidad.x, 0, Aceleracion * deltaTime);

                if (Control.Y > 0)
                    velocidad.y = Mathf.MoveTowards(velocidad.y, VelocidadMaxima, Aceleracion * deltaTime * (velocidad.y < 0 ? 2 : 1));
                else if (Control.Y < 0)
                    velocidad.y = Mathf.MoveTowards(velocidad.y, -VelocidadMaxima, Aceleracion * deltaTime * (velocidad.y > 0 ? 2 : 1));
                else
                    velocidad.y = Mathf.MoveTowards(velocidad.y, 0, Aceleracion * deltaTime);

                if (Control.Atacar || Control.Camuflar || Control.Dashear || Control.Escudar || Control.Saltar)
                    Abrir();
            }

            // Outside the level bounds and still moving outward, a component is reversed and
            // doubled. For example, vx -1 beyond xMin becomes 2, which throws the object back
            // inside.
            var rect = ZoomManager.LimitesDeNivel;

            if (!rect.Contains(transform.position))
            {
                if ((transform.position.x < rect.xMin && velocidad.x < 0) || (transform.position.x > rect.xMax && velocidad.x > 0))
                    velocidad.x *= -2f;
                if ((transform.position.y < rect.yMin && velocidad.y < 0) || (transform.position.y > rect.yMax && velocidad.y > 0))
                    velocidad.y *= -2f;
            }
        }
        else
        {

            // Target speed points at autoGoto. When velocity is more than 90° off that direction,
            // the change rate doubles so turning around is quicker. At the target, normalized
            // gives zero, so it brakes to rest.
            Vector2 goalVelocity = (autoGoto - transform.position).normalized * VelocidadMaxima * factorVelocidadAutomatica;
            float fdeltaTime = Aceleracion * deltaTime * factorAcelAutomatica;
            if (Vector2.Angle(goalVelocity, velocidad) > 90)
                fdeltaTime *= 2;
            velocidad = Vector2.MoveTowards(velocidad, goalVelocity, fdeltaTime);
        }

        // Translate defaults to Space.Self, so the motion is relative to the object's own
        // rotation.
        transform.Translate(velocidad * deltaTime);
    }

    void Abrir()
    {
        if (Listo)
            StartCoroutine(Abriendo());
    }
    /// <summary>
    /// Rechecks Listo and Abierto because Abrir can be called every frame a button is held. With
    /// Duracion 0.5 and Cooldown 2, it is open for 0.5 s, then closed for 1.5 s before it is ready
    /// again. WaitForSeconds uses scaled time even in UnscaledTime mode.
    /// </summary>
    IEnumerator Abriendo()
    {
        if (!Listo || Abierto)
            yield break;

        AudioPool.Play(audioClip, transform.position);

        Listo = false;
        Abierto = true;
        yield return new WaitForSeconds(Duracion);
        Abierto = false;
        yield return new WaitForSeconds(Cooldown - Duracion);
        Listo = true;
    }
}
