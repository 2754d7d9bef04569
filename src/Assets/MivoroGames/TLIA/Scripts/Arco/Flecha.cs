/*
 * Moves a projectile in fixed steps along its own velocity. Each step it casts its collider ahead
 * to find hits, then translates, instead of letting the physics engine move it. Start runs the
 * whole life as one coroutine: flight until interrupted or out of range, then an optional phase
 * where the arrow becomes a falling, spinning rigidbody, then destruction. SerBloqueado and
 * AlRecibirAtaque change the shared velocity, owner and timers while that coroutine runs, and the
 * flight loop picks up those changes on its next step. Impassable layers make the arrow bounce
 * off, and other attackable hits go through the inherited attack logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flecha : Ataque
{
    public Vector2 Velocidad = Vector2.right * 9;
    /// <summary>
    /// Fraction of the launch speed kept after a deflection: with the default 9 units/s launch and
    /// 0.75, the deflected arrow moves at 6.75.
    /// </summary>
    public float velocidadChoqueEspadas = 0.75f;
    /// <summary>
    /// Spin in degrees per second given to the rigidbody in the falling phase; Start scales it by a
    /// random factor between 0.75 and 1.
    /// </summary>
    public float VelocidadRotaApagada = 360 * 4;
    private float velocidadOriginal;
    /// <summary>
    /// While false, the flight loop still casts for hits but does not translate the arrow, and
    /// AlRecibirAtaque ignores incoming attacks.
    /// </summary>
    public bool Peligrosa = true;
    /// <summary>
    /// Attacks that already deflected this arrow, each kept for one second so a single swing cannot
    /// flip it repeatedly.
    /// </summary>
    private List<Ataque> ataquesIgnorados = new List<Ataque>();
    /// <summary>
    /// Seconds after a deflection during which hits look up no Atacable targets and the flight loop
    /// keeps running even if the arrow is interrupted.
    /// </summary>
    public float tiempoInocuaDeflecta = 0.3f;
    public float tiempoVolverBloqueado = 0.25f;
    /// <summary>
    /// Maximum travel distance: a positive value is consumed by MoverFlecha, zero means no limit,
    /// and a negative value ends flight on the first move.
    /// </summary>
    public float rango;
    public bool Gravedad = false;
    /// <summary>
    /// Layers removed from filtroAtacable so casts never report them; assign through
    /// LayersIgnorados after Start so the filter is rebuilt.
    /// </summary>
    [SerializeField] private LayerMask layersIgnorados;
    public LayerMask layersImpasables;
    public bool atraviesa;
    public bool dejaFlechita;
    public float velocdadRotaPeligrosa;
    /// <summary>
    /// Size of the cast result buffer; hits beyond this count in one step are not reported.
    /// </summary>
    public int cantidadHitsPorFrame = 16;
    private RaycastHit2D[] hits;

    [AudioString]
    public string audioAtaque;
    [AudioString]
    public string audioInterrumpido;
    [AudioString]
    public string audioCancelado;
    private AudioSource aSrcAtaque;

    public VfxBasico vfxVolteando;
    private ColorAgrupado colorAgrupado;
    /// <summary>
    /// Distance left before flight ends; MoverFlecha sets it to -1 when it clamps the final step.
    /// </summary>
    private float rangoRestante;
    private float duracionInocuo;
    public VfxBasico vfxClavadoPared;
    public bool clavadoRandomRot = false;
    /// <summary>
    /// True while Volver runs: the flight loop stops processing hits and further SerBloqueado calls
    /// are ignored.
    /// </summary>
    private bool volviendo = false;
    /// <summary>
    /// Snapshot of filtroAtacable taken on the first LayersIgnorados assignment (flagged by
    /// origFiltro), so every later assignment starts from the same mask.
    /// </summary>
    protected ContactFilter2D filtroAtacableOriginal;
    private bool origFiltro;

    protected override void Awake()
    {
        base.Awake();
        // Allocated in Awake so the inspector value of cantidadHitsPorFrame is already applied.
        hits = new RaycastHit2D[cantidadHitsPorFrame];
    }

    void OnDestroy()
    {
        if (aSrcAtaque)
        {
            aSrcAtaque.Stop();
            aSrcAtaque = null;
        }
    }

    public override IEnumerator Start()
    {
        colorAgrupado = GetComponentInChildren<ColorAgrupado>();
        // Launch speed, kept so AlRecibirAtaque can set the deflected speed from it regardless of
        // later changes.
        velocidadOriginal = Velocidad.magnitude;
        // instanciamos el disparo
        if (!Interrumpido)
        {
            aSrcAtaque = AudioPool.Play(audioAtaque);
        }
        else
        {
            AudioPool.Play(audioCancelado);
        }

        var rb = GetComponent<Rigidbody2D>();

        filtroAtacable.layerMask &= ~layersIgnorados;

        // Detached from the shooter so the arrow moves in world space on its own.
        transform.parent = null;

        if (colorAgrupado)
        {
            colorAgrupado.Color = Color;
        }

        rangoRestante = rango;
        // Direction comes from the spawn rotation; only the inspector magnitude is kept.
        Velocidad = transform.right * Velocidad.magnitude;
        VelocidadRotaApagada *= Random.Range(0.75f, 1f);

        if (Interrumpido)
        {
            // An arrow cancelled at launch gets a random lift against gravity and loses up to 1.5
            // times its x speed, which can reverse it.
            Velocidad -= Physics2D.gravity * Random.value + Vector2.right * Velocidad.x * Random.value * 1.5f;
            collider.enabled = enabled;
        }

        if (Retraso > 0)
        {
            yield return new WaitForSeconds(Retraso);
        }

        // Flight runs while the arrow moves and is either not interrupted or still inside a
        // harmless window; an arrow interrupted at launch with no window skips flight entirely.
        while (Velocidad.magnitude > 0 ? (!Interrumpido ? true : duracionInocuo > 0) : false)
        {
            bool saltarTiempo = false;
            // One fixed step of travel, e.g. 9 units/s with a 0.02 s step gives 0.18; the clamp
            // keeps the cast from looking past the end of the range.
            var distanciaHastaElFrame = Velocidad.magnitude * Time.fixedDeltaTime;

            if (rangoRestante > 0 && distanciaHastaElFrame > rangoRestante)
            {
                distanciaHastaElFrame = rangoRestante;
            }

            // The cast happens before moving, so anything the arrow would touch this step is
            // handled first.
            int hitCount = collider.Cast(Velocidad, filtroAtacable, hits, distanciaHastaElFrame);

            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount && !volviendo; i++)
                {
                    atacableAhora = null;
                    colliderAhora = hits[i].collider;

                    // Impassable layer: snap to the contact, bounce at a quarter of the speed
                    // mixing the surface normal with a random upward push, and interrupt the
                    // arrow.
                    if (colliderAhora && (layersImpasables & (1 << hits[i].collider.gameObject.layer)) != 0)
                    {
                        transform.position = hits[i].point;
                        Velocidad = (hits[i].normal * 0.5f + Vector2.up * Random.value) * Velocidad.magnitude * 0.25f;

                        if (chispasChoqueEspadas)
                        {
                            Instanciador.Instantiate(chispasChoqueEspadas, Position, Mivoro.QuaternionRandom2D);
                        }

                        if (vfxClavadoPared)
                        {
                            Instanciador.Instantiate(vfxClavadoPared, Position, clavadoRandomRot ? Mivoro.QuaternionRandom2D : transform.rotation).Color = Color;
                        }

                        MivoroGizmoSpawner.DibujarLinea(hits[i].point - Vector2.up * 0.1f, hits[i].point + Vector2.up * 0.1f, Color.red, 3);
                        MivoroGizmoSpawner.DibujarLinea(hits[i].point - Vector2.right * 0.1f, hits[i].point + Vector2.right * 0.1f, Color.red, 3);

                        Interrumpido = true;
                        // The continue goes back to the loop condition, which ends flight unless a
                        // harmless window is running; either way the damping at the loop end is
                        // skipped, so the bounce velocity carries into the falling phase.
                        saltarTiempo = true;

                        // Position is already at the contact, so this moves the hit's distance
                        // further along the bounce direction and consumes that much range.
                        MoverFlecha(hits[i].distance);
                        break;
                    }

                    // Colliders in colliderIgnorados, and any hit during the harmless window, are
                    // never taken as targets.
                    if (colliderAhora && !colliderIgnorados.Contains(colliderAhora) && duracionInocuo <= 0)
                    {
                        atacableAhora = colliderAhora.GetComponent<Atacable>();
                    }

                    if (atacableAhora)
                    {
                        ShadowBrawler sb = atacableAhora.GetComponent<ShadowBrawler>();
                        Ataque atacable = atacableAhora.GetComponentInChildren<Ataque>();
                        // Skips the arrow's own ShadowBrawler; when the arrow has none, any target
                        // qualifies.
                        if (sb != ShadowBrawler || !ShadowBrawler)
                        {
                            if (sb)
                            {
                                if (!Jugador.MismoEquipo(sb, ShadowBrawler))
                                {
                                    AplicarAtaque();
                                    MivoroGizmoSpawner.DibujarLinea(hits[i].point - Vector2.up * 0.1f, hits[i].point + Vector2.up * 0.1f, Color.magenta, 3);
                                    MivoroGizmoSpawner.DibujarLinea(hits[i].point - Vector2.right * 0.1f, hits[i].point + Vector2.right * 0.1f, Color.magenta, 3);

                                    bool invulnerable = sb.invulnerable;

                                    // Drops the reference once the flight sound has finished, so
                                    // OnDestroy no longer stops that source.
                                    if (aSrcAtaque && !aSrcAtaque.isPlaying)
                                    {
                                        aSrcAtaque = null;
                                    }

                                    // Piercing arrows and invulnerable players get the collider
                                    // ignored for 0.5 s and flight goes on; otherwise the
                                    // coroutine pauses until end of frame.
                                    if (atraviesa || invulnerable)
                                    {
                                        StartCoroutine(IgnorarCollider(hits[i].collider, 0.5f));
                                    }
                                    else
                                    {
                                        yield return new WaitForEndOfFrame();
                                    }
                                }
                            }
                            else if (atacable)
                            {
                                // ignoramos el componenente
                                StartCoroutine(IgnorarCollider(hits[i].collider, 0.5f));
                                if (atacable)
                                    atacableAhora.RecibirAtaque(this);
                            }
                            else
                            {
                                // Targets carrying their own Ataque are ignored for 0.5 s and
                                // receive this arrow through RecibirAtaque; attackables with
                                // neither a player nor an Ataque take the inherited AplicarAtaque.
                                AplicarAtaque();
                                MivoroGizmoSpawner.DibujarLinea(hits[i].point - Vector2.up * 0.1f, hits[i].point + Vector2.up * 0.1f, Color.blue, 3);
                                MivoroGizmoSpawner.DibujarLinea(hits[i].point - Vector2.right * 0.1f, hits[i].point + Vector2.right * 0.1f, Color.blue, 3);
                            }

                            if (Interrumpido) // cuando dispara a algo tendria mas sentido que deje de moverse que como lo estaba haciendo antes
                            {
                                Velocidad = Vector2.zero;
                            }
                        }
                    }
                }
            }

            if (saltarTiempo)
            {
                continue;
            }

            // An interruption during hit handling ends flight without moving this step.
            if (Interrumpido)
            {
                break;
            }
            else
            {
                // Waiting for the physics step ties movement to fixedDeltaTime; the check after it
                // catches interruptions made elsewhere during the wait.
                yield return new WaitForFixedUpdate();
                if (Interrumpido)
                {
                    break;
                }

                if (Peligrosa)
                {

                    // Recomputed from the current speed without clamping, because MoverFlecha does
                    // the range clamping itself.
                    distanciaHastaElFrame = Velocidad.magnitude * Time.fixedDeltaTime;
                    MoverFlecha(distanciaHastaElFrame);
                    if (Interrumpido)
                    {
                        break;
                    }
                }
            }

            if (duracionInocuo > 0)
            {
                duracionInocuo -= Time.fixedDeltaTime;
            }

            if (Interrumpido)
            {
                Velocidad = Velocidad * 0.15f + Vector2.up * 2;
                break;
            }
        }

        // la hacemos caer

        if (dejaFlechita)
        {
            if (colorAgrupado)
            {
                colorAgrupado.Color = Color.Lerp(Color, Color.black, 0.5f);
            }

            transform.Rotate(0, 0, Random.value * 360);

            Peligrosa = false;
            Gravedad = true;

            // The spent arrow stops being attackable and its collider turns solid; its flight
            // velocity and spin pass to a dynamic rigidbody on the named layer.
            GetComponent<Atacable>().enabled = false;
            collider.isTrigger = false;

            rb.velocity = Velocidad;
            rb.angularVelocity = VelocidadRotaApagada;
            rb.bodyType = RigidbodyType2D.Dynamic;
            gameObject.layer = LayerMask.NameToLayer("NeutralNoChocante");

            // Lingers for the inherited Duracion, counted in frame time.
            while (Duracion > 0)
            {
                Duracion -= Time.deltaTime;
                yield return null;
            }
        }

        // Waits one more frame, then removes the object through InstantReplay unless it was
        // already deactivated.
        yield return null;

        if (gameObject.activeSelf)
        {
            InstantReplay.InstantReplay.Destroy(gameObject, true);
        }
    }

    /// <summary>
    /// Advances along the current direction while consuming range: with 0.14 left and a 0.18 step
    /// it moves 0.14, sets rangoRestante to -1 and interrupts the arrow. Rotation is
    /// velocdadRotaPeligrosa degrees per second, and gravity is added after the move, so it bends
    /// the next step.
    /// </summary>
    private void MoverFlecha(float distanciaParaRecorrer)
    {

        if (rangoRestante > 0f)
        {
            if (distanciaParaRecorrer > rangoRestante)
            {
                distanciaParaRecorrer = rangoRestante;
                rangoRestante = -1;
            }
            else
            {
                rangoRestante -= distanciaParaRecorrer;
            }
        }

        // translacion
        transform.Translate(Velocidad.normalized * distanciaParaRecorrer, Space.World);

        // rota
        transform.Rotate(Vector3.forward, velocdadRotaPeligrosa * Time.fixedDeltaTime);


        // gravedad
        if (Gravedad)
        {
            Velocidad += Physics2D.gravity * Time.fixedDeltaTime;
        }

        if (rangoRestante < 0)
        {
            Interrumpido = true;
        }
    }

    /// <summary>
    /// A blocked arrow takes the blocker's owner and flies back; blocks during a return are
    /// ignored.
    /// </summary>
    public override void SerBloqueado(HabilidadProteccion prot)
    {
        if (!volviendo)
        {
            Creador = prot.Creador;
            StartCoroutine(Volver());
            AlSerBloqueado.Invoke(prot);
        }
    }


    /// <summary>
    /// Reverses the arrow and holds it almost still (0.1 units/s) facing back for
    /// tiempoVolverBloqueado with its range reset. It then clears both ignore lists, so the
    /// original shooter can be hit, and restores the full reversed speed.
    /// </summary>
    IEnumerator Volver()
    {
        volviendo = true;
        if (colorAgrupado)
        {
            colorAgrupado.Color = Color;
        }

        var vel = -Velocidad;

        Velocidad = vel.normalized * 0.1f;
        transform.right = vel;
        rangoRestante = rango;

        if (vfxVolteando)
        {
            Instantiate(vfxVolteando, transform.position, transform.rotation).Color = Color;
        }

        yield return new WaitForSeconds(tiempoVolverBloqueado);

        jugadoresIgnorados.Clear();
        colliderIgnorados.Clear();
        Velocidad = vel;
        Peligrosa = true;
        volviendo = false;
    }

    /// <summary>
    /// Ignores a collider for tiempo seconds; Remove drops one entry, so overlapping calls keep it
    /// ignored until the last timer ends.
    /// </summary>
    public IEnumerator IgnorarCollider(Collider2D col, float tiempo)
    {
        colliderIgnorados.Add(col);
        yield return new WaitForSeconds(tiempo);
        colliderIgnorados.Remove(col);
    }

    /// <summary>
    /// Rebuilds the cast mask from the snapshot so layers can be un-ignored; if the first
    /// assignment comes after Start, that snapshot already lacks the inspector layers.
    /// </summary>
    public LayerMask LayersIgnorados
    {
        get => layersIgnorados;
        set
        {
            if (!origFiltro)
            {
                filtroAtacableOriginal = filtroAtacable;
                origFiltro = true;
            }

            layersIgnorados = value;
            filtroAtacable.layerMask = filtroAtacableOriginal.layerMask;
            filtroAtacable.layerMask &= ~layersIgnorados;
        }
    }

    public IEnumerator IgnorarAtaque(Ataque at, float tiempo)
    {
        ataquesIgnorados.Add(at);
        yield return new WaitForSeconds(tiempo);
        ataquesIgnorados.Remove(at);
    }

    /// <summary>
    /// Same-team attacks, a spent arrow, and an attack already seen in the last second all leave
    /// the arrow unchanged.
    /// </summary>
    public override void AlRecibirAtaque(Ataque ataque)
    {
        if (Jugador.MismoEquipo(this, ataque))
        {
            return;
        }

        if (!Peligrosa)
        {
            return;
        }

        if (ataquesIgnorados.Contains(ataque))
        {
            return;
        }

        StartCoroutine(IgnorarAtaque(ataque, 1));

        bool esImpacto = ataque is Flecha;

        if (chispasChoqueEspadas)
        {
            Instanciador.Instantiate(chispasChoqueEspadas, Vector3.Lerp(Position, ataque.Position, 0.5f), Mivoro.QuaternionRandom2D);
        }

        Velocidad = -Velocidad;
        // Turned back and rotated a random 30 to 60 degrees either way, then set to the deflection
        // speed.
        Velocidad = Velocidad.Rotate((Random.value > 0.5f ? 1 : -1) * Random.Range(30f, 60f));
        Velocidad = Velocidad.normalized * velocidadOriginal * velocidadChoqueEspadas;
        transform.right = Velocidad;
        Creador = null;
        // Loses its owner and is harmless for tiempoInocuaDeflecta.
        duracionInocuo = tiempoInocuaDeflecta;

        if (colorAgrupado)
        {
            colorAgrupado.Color = Color;
        }

        // An interruptible attacker is interrupted, unless it is itself an arrow.
        if (!esImpacto)
        {
            if (ataque.interrumpible)
            {
                ataque.Interrumpido = true;
            }
        }
    }
}
