/*
 * Captures a ShadowBrawler: activation starts a coroutine that drags the character to Centro, then
 * holds it inside a circle of radius radioArea while hits are counted down in golpesRestantes.
 * Hits arrive by two paths that share that counter: attack or jump presses read from the held
 * character's Control inside SostenerJugador, and Ataque objects that the Atacable's
 * AlRecibirAtaque event passes to RecibirAtaque. Either path ends the hold by clearing triggered.
 * The coroutine then interrupts its states and raises AlRomperse through Desactivar, and if
 * reactivarAutomatico is set it calls Reiniciar after tiempoReactivacion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;


[RequireComponent(typeof(Rigidbody2D))]
public class TrampaInmobilizadora : Trampa
{
    [Header("Trampa Inmobilizar")]
    [Header("")]
    [Header("Golpes")]
    [Range(1, 3)]
    public int golpesParaAbrir = 3;
    public bool desactivarAtaquePlayer = true;
    public float esperaAttFalso = 0.25f;

    public bool desactivarGravedad = true;
    /// <summary>
    /// Hits still needed to free the character; Reiniciar sets it to golpesParaAbrir and RecibirDmg
    /// lowers it by one.
    /// </summary>
    private int golpesRestantes;

    public bool soloAtaquesDelAtrapado;
    public bool recibirDmgSalto;
    public bool efectoDmgSalto;

    public float aturdirTiempo = 0.1f;

    [Header("Animacion")]
    [AnimatorVariable]
    public string golpesVar;
    [AnimatorVariable]
    public string triggerVar;
    [AnimatorVariable]
    public string activableVar;

    [Header("Efectos")]

    public bool interrumpirAtaques = false;
    public bool hacerVisibleAlPlayer = false;

    [Header("VFX")]
    public VfxBasico vfxGolpe;

    //el centro despues se le aplica las transformaciones del gameobject
    /// <summary>
    /// Centro del area
    /// </summary>
    public float centroArea;
    /// <summary>
    /// Centro de forma local
    /// </summary>
    public Vector3 m_centro;
    /// <summary>
    /// m_centro is in the trap's local space, so the hold point follows the trap's position,
    /// rotation and scale.
    /// </summary>
    public Vector3 Centro { get { return transform.TransformPoint(m_centro); } }

    [Header("Misc")]
    public float radioArea = 0.1f;
    public UnityEvent AlAtrapar = new UnityEvent();
    public UnityEvent AlRomperse = new UnityEvent();
    Atacable atacable;
    Rigidbody2D rigid;
    private ShadowBrawler jugadorSostenido;
    /// <summary>
    /// Set when an input hit has been counted, and cleared by AtaqueCooldown after esperaAttFalso
    /// seconds, so input counts at most one hit per window.
    /// </summary>
    bool inAttack;

    protected override void Awake()
    {
        base.Awake();
        rigid = GetComponent<Rigidbody2D>();
        atacable = GetComponent<Atacable>();
        if (atacable)
        {
            atacable.AlRecibirAtaque.AddListener(RecibirAtaque);
        }
        Reiniciar();

        // Index 0 is this object's own Rigidbody2D, which RequireComponent guarantees, so the loop
        // starts at 1 and looks only at bodies on ancestors.
        Rigidbody2D[] rigidsParent = GetComponentsInParent<Rigidbody2D>();
        if (rigidsParent.Length > 1)
        {
            for (int i = 1; i < rigidsParent.Length; i++)
            {
                // The first non-kinematic ancestor body gets a FixedJoint2D and this body is made
                // dynamic so the trap moves with it; the loop returns there and skips any later
                // ancestors.
                if (!rigidsParent[i].isKinematic)
                {
                    rigid.isKinematic = false;
                    FixedJoint2D js2Root = gameObject.AddComponent<FixedJoint2D>();
                    js2Root.connectedBody = rigidsParent[i];
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Does not call the base version, so AlReiniciar is not invoked when this trap resets.
    /// </summary>
    protected override void Reiniciar()
    {
        golpesRestantes = golpesParaAbrir;
        triggered = false;
        activable = true;
        anim.SetBool(activableVar, true);
        anim.SetInteger(golpesVar, golpesRestantes);
    }

    /// <summary>
    /// The last Ataque that RecibirAtaque counted; if the same Ataque object reports again it is
    /// ignored, so one attack costs one hit.
    /// </summary>
    Ataque lastAtaque;

    protected override void ActivarTrampa(ShadowBrawler pj)
    {
        if (!triggered && activable)
        {
            // Cancels any ReactivarCo or AtaqueCooldown still pending from the previous capture
            // before the new one starts.
            StopAllCoroutines();
            base.ActivarTrampa(pj);
            inAttack = false;
            activable = false;
            triggered = true;
            jugadorSostenido = pj;
            StartCoroutine(SostenerJugador());
            anim.SetBool(triggerVar, true);
            anim.SetBool(activableVar, false);
        }
    }

    IEnumerator SostenerJugador()
    {
        MivoroEstado estadoTrampaInmo = new MivoroEstado("trampa inmobilizadora");
        var estadoTrampaInmo2 = new MivoroEstado("trampa inmobilizadora") { Interrumpido = true };

        jugadorSostenido.movimientoDesactivado += estadoTrampaInmo2;
        if (aturdirTiempo > 0)
        {
            jugadorSostenido.Aturdir(aturdirTiempo);
        }
        if (desactivarGravedad)
        {
            jugadorSostenido.GravedadDesactivada += estadoTrampaInmo;
        }
        if (hacerVisibleAlPlayer)
        {
            jugadorSostenido.visibleColoreado += estadoTrampaInmo;
        }
        if (desactivarAtaquePlayer)
        {
            jugadorSostenido.ataqueDesactivado += estadoTrampaInmo;
        }

        // The first pull uses speed 10 toward Centro; inside the loop the speed drops to 3 until
        // the character is within 0.025 units.
        jugadorSostenido.Velocidad = (Centro - jugadorSostenido.Position).normalized * 10;
        Vector2 posJugadorOriginalmente = jugadorSostenido.Position;
        bool centrado = false;
        float tInmo = 0;

        inAttack = false;
        while (triggered && jugadorSostenido)
        {
            if (!centrado)
            {
                // Example: a character 0.5 units from Centro gets a velocity of 3 toward it on
                // each frame, and any collider it holds is released, until the distance is 0.025
                // or less. It is then snapped exactly onto Centro on both Transform and
                // Rigidbody2D, and AlAtrapar fires once.
                if (Vector2.Distance(Centro, jugadorSostenido.Position) > 0.025)
                {
                    if (jugadorSostenido.ColliderAgarrado)
                        jugadorSostenido.Soltarse();
                    jugadorSostenido.Velocidad = (Centro - jugadorSostenido.Position).normalized * 3;
                }
                else
                {
                    centrado = true;
                    jugadorSostenido.transform.position = Centro;
                    jugadorSostenido.GetComponent<Rigidbody2D>().position = Centro;
                    jugadorSostenido.Velocidad = Vector2.zero;
                    AlAtrapar.Invoke();
                }
            }
            else
            {
                Vector2 pos = jugadorSostenido.Position;

                // Comparing squared distances avoids a square root. Example with radioArea 0.1 and
                // Centro at the origin: a character at (0.3, 0.4) is 0.5 away, dif / |dif| is
                // (0.6, 0.8), and the position is clamped to (0.06, 0.08) on the circle's edge.
                if ((Centro - jugadorSostenido.Position).sqrMagnitude > radioArea * radioArea)
                {
                    jugadorSostenido.Velocidad = Vector2.zero;
                    Vector2 dif = pos - (Vector2)Centro;
                    pos = (Vector2)Centro + (dif / dif.magnitude) * radioArea;
                }
                jugadorSostenido.transform.position = pos;
            }

            // Velocity is zeroed every 0.1 seconds of hold, so a velocity set elsewhere during the
            // hold lasts no longer than that.
            tInmo += Time.deltaTime;

            if (tInmo >= 0.1f)
            {
                jugadorSostenido.Velocidad = Vector2.zero;
                tInmo = 0;
            }

            //Desactivar ataque pj
            if (!inAttack)
            {
                // An attack press counts as a hit on the trap, and AlAtacar and AlFinalizarAtaque
                // are invoked back to back. Example with golpesParaAbrir 3: three presses at least
                // esperaAttFalso apart take golpesRestantes from 3 to 0 and break the loop.
                if (desactivarAtaquePlayer && jugadorSostenido.Control.Atacar)
                {
                    jugadorSostenido.AlAtacar.Invoke();
                    jugadorSostenido.AlFinalizarAtaque.Invoke();
                    inAttack = true;
                    RecibirDmg();

                    if (vfxGolpe)
                    {
                        Vector3 pos = jugadorSostenido.Position + (Vector3)jugadorSostenido.DireccionAccion * 0.1f;
                        Instanciador.Instantiate(vfxGolpe, pos, Mivoro.QuaternionEuler(jugadorSostenido.DireccionAccion));
                    }

                    if (golpesRestantes <= 0)
                    {
                        triggered = false;
                        break;
                    }
                    StartCoroutine(AtaqueCooldown());
                }

                // A jump counts as a hit only when recibirDmgSalto is set and no input hit was
                // counted in this frame or in the current cooldown window.
                if (!inAttack && recibirDmgSalto && jugadorSostenido.Control.Saltar)
                {
                    inAttack = true;
                    RecibirDmg();

                    if (efectoDmgSalto && vfxGolpe)
                    {
                        Vector3 pos = jugadorSostenido.Position + Vector3.up * 0.2f;
                        Instanciador.Instantiate(vfxGolpe, pos, Mivoro.QuaternionEuler(Vector2.up));
                    }

                    if (golpesRestantes <= 0)
                    {
                        triggered = false;
                        break;
                    }
                    StartCoroutine(AtaqueCooldown());
                }
            }
            //Desactivar ataque pj

            yield return null;
        }

        // The loop ends when triggered is cleared here or by RecibirAtaque, or when the held
        // character is destroyed.
        if (jugadorSostenido)
        {
            estadoTrampaInmo2.Interrumpido = true;
        }

        // estadoTrampaInmo is the single object added to the gravity, visibility and attack
        // collections, so interrupting it here covers all three.
        estadoTrampaInmo.Interrumpido = true;
        // Forced to zero so the animator receives a zero count even when RecibirAtaque cleared
        // triggered or the character is gone.
        golpesRestantes = 0;
        anim.SetInteger(golpesVar, golpesRestantes);
        Desactivar();
        // Clearing the reference lets a later ActivarTrampa capture any character once Reiniciar
        // makes the trap activable again.
        jugadorSostenido = null;
    }

    private IEnumerator AtaqueCooldown()
    {
        yield return new WaitForSeconds(esperaAttFalso);
        inAttack = false;
    }

    private void EvitarSalto()
    {
        if (jugadorSostenido)
        {
            jugadorSostenido.Velocidad = Vector3.zero;
        }
    }

    private void RecibirAtaque(Ataque ataque)
    {
        // Accepts the Ataque only while a character is held, and only if it differs from
        // lastAtaque and is not already interrupted.
        if (triggered && lastAtaque != ataque && !ataque.Interrumpido)
        {
            // With soloAtaquesDelAtrapado set, only attacks whose ShadowBrawler is the held
            // character pass.
            if (!soloAtaquesDelAtrapado || (soloAtaquesDelAtrapado && ataque.ShadowBrawler && ataque.ShadowBrawler == jugadorSostenido))
            {
                // With desactivarAtaquePlayer set, the held character's own Ataque objects are
                // excluded because its presses are already counted in SostenerJugador; when both
                // flags are set, no Ataque passes these two checks.
                if (!desactivarAtaquePlayer || !ataque.ShadowBrawler || ataque.ShadowBrawler != jugadorSostenido)
                {
                    if (interrumpirAtaques)
                    {
                        ataque.Interrumpido = true;
                    }
                    lastAtaque = ataque;
                    RecibirDmg();
                    if (golpesRestantes <= 0)
                    {
                        // This only clears the flag; SostenerJugador notices it on its next frame
                        // and does the teardown.
                        triggered = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lowers the count and copies it into the animator integer golpesVar, so the animations follow
    /// the remaining hits.
    /// </summary>
    private void RecibirDmg()
    {
        golpesRestantes--;
        anim.SetInteger(golpesVar, golpesRestantes);
    }

    private void Desactivar()
    {
        triggered = false;

        anim.SetBool(triggerVar, false);

        AlRomperse.Invoke();

        // Without reactivarAutomatico the trap stays inactive: activable remains false until
        // something calls Reiniciar.
        if (reactivarAutomatico)
        {
            StartCoroutine(ReactivarCo());
        }
    }

    private IEnumerator ReactivarCo()
    {
        yield return new WaitForSeconds(tiempoReactivacion);
        Reiniciar();
    }
}
