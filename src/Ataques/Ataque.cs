/*
 * A hitbox that, after an optional delay, checks every frame which Atacables overlap its collider,
 * hits each one at most once and then destroys its own object. The Start coroutine drives the
 * loop, and AplicarAtaque delivers each hit and records the collider and the victim's Jugador so
 * neither is hit again. The loop ends early when Interrumpido turns true, which SerBloqueado or a
 * clash with another attack sets on an interrumpible attack. Awake has to run first: it captures
 * the collider and the filter, and hooks the attack to its own Atacable if it has one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ataque (hitbox) que generan armas, enemigos y trampas.
/// Mientras dura, golpea una vez a cada Atacable que toca su collider.
/// </summary>
public class Ataque : MonoBehaviour
{
    public bool esLetal = true;
    public bool esDeRango;
    public bool interrumpible;
    // Tiempo activo
    public float Duracion;
    // Espera antes de activarse
    public float Retraso;

    public VfxBasico chispasChoqueEspadas;
    public VibracionControl vibracionChoqueEspadas;
    public UnityEventProteccion AlSerBloqueado = new UnityEventProteccion();

    protected bool interrumpido;
    protected Collider2D collider;
    protected ContactFilter2D filtroAtacable;
    protected Atacable atacableAhora;
    protected Collider2D colliderAhora;
    protected List<Collider2D> colliderIgnorados = new List<Collider2D>();
    protected List<Jugador> jugadoresIgnorados = new List<Jugador>();

    /// <summary>
    /// Reused every frame so the overlap query allocates nothing; one query reports at most 16
    /// colliders.
    /// </summary>
    private Collider2D[] contactos = new Collider2D[16];

    // Dueño del ataque; null = neutral
    public PersonajeGenerico Creador { get; set; }

    public ShadowBrawler ShadowBrawler
    {
        // With no Creador this is null, so jugador is null too; the setter stores the brawler
        // itself as the Creador.
        get { return Creador ? Creador.ShadowBrawler : null; }
        set { Creador = value; }
    }

    public Jugador jugador
    {
        get { return ShadowBrawler ? ShadowBrawler.Jugador : null; }
    }

    public ITieneEquipo ReferenciaDeEquipo
    {
        get { return Creador ? Creador : null; }
    }

    public Vector3 Position => transform.position;

    public virtual Vector2 Direccion => transform.right;

    public Color Color
    {
        // An attack without a brawler, such as an enemy's or a trap's, takes the neutral
        // Oficialista colour.
        get { return ShadowBrawler ? ShadowBrawler.Color : ColorIndexado.Oficialista; }
    }

    public virtual bool Interrumpido
    {
        get { return interrumpido; }
        set { interrumpido = value; }
    }

    public Collider2D Collider => collider;

    public ContactFilter2D FiltroAtacable
    {
        get { return filtroAtacable; }
        set { filtroAtacable = value; }
    }

    protected virtual void Awake()
    {
        collider = GetComponentInChildren<Collider2D>();
        filtroAtacable = ConfiguracionShadowBrawlers.FiltroAtacables;

        Atacable propio = GetComponent<Atacable>();
        if (propio)
        {
            // An attack with its own Atacable can be hit by another attack, which interrupts it
            // when it is interrumpible.
            propio.AlRecibirAtaque.AddListener(AlRecibirAtaque);
        }
    }

    public virtual IEnumerator Start()
    {
        if (Retraso > 0)
        {
            yield return new WaitForSeconds(Retraso);
        }

        // The check runs before Duracion is first reduced, so any positive Duracion gets at least
        // one frame; for example, 0.2 at 60 fps gives about 12 checks. A Duracion of 0 or less
        // skips straight to FinalizarClip.
        while (Duracion > 0 && !Interrumpido && enabled)
        {
            if (collider)
            {
                int cantidad = collider.OverlapCollider(filtroAtacable, contactos);
                for (int i = 0; i < cantidad && !Interrumpido; i++)
                {
                    Collider2D otro = contactos[i];
                    // The unity null check also skips colliders destroyed since the query.
                    if (!otro || colliderIgnorados.Contains(otro))
                    {
                        continue;
                    }

                    Atacable atacable = otro.GetComponent<Atacable>();
                    if (!atacable || atacable.gameObject == gameObject)
                    {
                        continue;
                    }

                    ShadowBrawler sb = atacable.GetComponent<ShadowBrawler>();
                    // Skips the brawler that owns this attack.
                    if (sb && sb == ShadowBrawler)
                    {
                        continue;
                    }

                    colliderAhora = otro;
                    atacableAhora = atacable;
                    AplicarAtaque();
                }
            }

            yield return null;
            Duracion -= Time.deltaTime;
        }

        FinalizarClip();
    }

    protected virtual void AplicarAtaque()
    {
        if (!atacableAhora)
        {
            return;
        }
        if (colliderAhora && colliderIgnorados.Contains(colliderAhora))
        {
            return;
        }

        ShadowBrawler victima = atacableAhora.GetComponent<ShadowBrawler>();
        Jugador jugadorVictima = victima ? victima.Jugador : null;
        // A Jugador already hit is skipped even when reached through a different collider.
        if (jugadorVictima && jugadoresIgnorados.Contains(jugadorVictima))
        {
            return;
        }

        atacableAhora.RecibirAtaque(this);
        // Victims without a Jugador, such as enemies, are remembered only by their collider.
        IgnorarJugador(jugadorVictima);

        if (colliderAhora)
        {
            colliderIgnorados.Add(colliderAhora);
        }
    }

    protected virtual void IgnorarJugador(Jugador j)
    {
        if (j && !jugadoresIgnorados.Contains(j))
        {
            jugadoresIgnorados.Add(j);
        }
    }

    public virtual void SerBloqueado(HabilidadProteccion proteccion)
    {
        if (interrumpible)
        {
            Interrumpido = true;
        }
        // The event fires whether or not the block interrupted the attack.
        AlSerBloqueado.Invoke(proteccion);
    }

    // Este ataque fue golpeado por otro (choque de armas)
    public virtual void AlRecibirAtaque(Ataque otro)
    {
        if (interrumpible)
        {
            Interrumpido = true;
        }
    }

    // Evento de animacion: fin del ataque
    public void FinalizarClip()
    {
        if (gameObject.activeSelf)
        {
            InstantReplay.InstantReplay.Destroy(gameObject, true);
        }
    }
}
