/*
 * Launches a character along the trap's up axis, using FuerzaSalto or the character's own
 * FuerzaDeSalto, and can also stun and color it. When CentrarPersonaje is set, JumpPJ first pulls
 * the character to Centro with movement disabled and launches it there; otherwise the launch
 * happens at once. Each character is ignored for 0.25 seconds after triggering, and
 * ActivarTrampaCorut locks the trap until Reiniciar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrampaSaltadora : Trampa
{
    public float FuerzaSalto = 6.5f;
    [Tooltip("True: Usa el valor de este objeto para el salto.\nFalse: Usa el valor del ninja para el salto")]
    public bool OverrideFuerzaSalto = true;

    [Header("Trampa Saltadora")]
    [Tooltip("Si esto es cero, no lo aturde")]
    public float AturdirTiempo;

    [Tooltip("Si esto es cero, no lo colorea")]
    public float ColorearTiempo;

    [AnimatorVariable] public string triggerVar;
    [AnimatorVariable] public string activableVar;

    public bool CentrarPersonaje;
    public Vector3 centro;
    public Vector3 Centro { get { return transform.TransformPoint(centro); } }

    /// <summary>
    /// Characters that triggered within the last 0.25 seconds; this filters the repeated calls that
    /// OnTriggerStay2D keeps sending.
    /// </summary>
    List<ShadowBrawler> ignorar = new List<ShadowBrawler>();

    protected override void ActivarTrampa(ShadowBrawler pj)
    {
        if (activable && !triggered && !ignorar.Contains(pj))
        {
            base.ActivarTrampa(pj);
            StartCoroutine(IgnorarPJ(pj));
            Vector2 v;
            if (OverrideFuerzaSalto)
            {
                // Example: FuerzaSalto 6.5 on a trap rotated 90 degrees around z gives
                // transform.up of (-1, 0), so the velocity is (-6.5, 0).
                v = transform.up * FuerzaSalto;
            }
            else
            {
                v = transform.up * pj.FuerzaDeSalto;
            }

            if (CentrarPersonaje)
            {
                StartCoroutine(JumpPJ(pj, v));
            }
            else
            {
                // The velocity is replaced, not added to, so any earlier motion is discarded.
                pj.Velocidad = v;
                if (pj.ColliderAgarrado)
                {
                    pj.Soltarse();
                }

                if (AturdirTiempo > 0)
                {
                    pj.Aturdir(AturdirTiempo);
                }
                if (ColorearTiempo > 0)
                {
                    pj.visibleColoreado += new MivoroEstado("coloreado por saltadora", ColorearTiempo);
                }
                StartCoroutine(ActivarTrampaCorut());
            }
        }
    }

    /// <summary>
    /// Pulls the character toward Centro at speed 3 until it is within 0.1 units, snaps it there
    /// and interrupts the state that disabled its movement. One frame passes with zero velocity
    /// before v is applied; color, stun and the trap lock then follow as on the direct path. The
    /// trap lock starts only after centering, so during the pull only the ignorar window blocks
    /// repeat triggers.
    /// </summary>
    private IEnumerator JumpPJ(ShadowBrawler pj, Vector2 v) //Si se centra el personaje
    {
        MivoroEstado estadoTrampaInmo = new MivoroEstado("trampa Saltadora");
        pj.movimientoDesactivado += estadoTrampaInmo;
        Vector2 posJugadorOriginalmente = pj.Position;
        bool centrado = false;
        
        while (pj && !centrado)
        {
            if (Vector2.Distance(Centro, pj.Position) > 0.1f)
            {
                if (pj.ColliderAgarrado)
                    pj.Soltarse();
                pj.Velocidad = (Centro - pj.Position).normalized * 3;
            }
            else
            {
                centrado = true;
                pj.transform.position = Centro;
                estadoTrampaInmo.Interrumpido = true;
                pj.Velocidad = Vector2.zero;
                yield return null;
                pj.Velocidad = v;
                if (pj.ColliderAgarrado)
                {
                    pj.Soltarse();
                }
                if (ColorearTiempo > 0)
                {
                    pj.visibleColoreado += new MivoroEstado("coloreado por saltadora", ColorearTiempo);
                }

                if (AturdirTiempo > 0)
                {
                    pj.Aturdir(AturdirTiempo);
                }

                StartCoroutine(ActivarTrampaCorut());
            }

            yield return null;
        }
    }

    /// <summary>
    /// The character is added only if it exists and is not already listed, which keeps the list
    /// free of duplicates; after 0.25 seconds it is removed and can trigger the trap again.
    /// </summary>
    private IEnumerator IgnorarPJ(ShadowBrawler pj)
    {
        if (pj && !ignorar.Contains(pj))
        {
            ignorar.Add(pj);
            yield return new WaitForSeconds(0.25f);
            if (pj && ignorar.Contains(pj))
            {
                ignorar.Remove(pj);
            }
        }
    }

    protected override void Reiniciar()
    {
        base.Reiniciar();
        activable = true;
        triggered = false;
        anim.SetBool(triggerVar, false);
        anim.SetBool(activableVar, true);
    }
    private IEnumerator ActivarTrampaCorut()
    {
        activable = false;
        triggered = true;
        anim.SetBool(triggerVar, true);
        anim.SetBool(activableVar, false);
        if (reactivarAutomatico)
        {
            // Without reactivarAutomatico the trap stays locked until Reiniciar is called from
            // elsewhere.
            yield return new WaitForSeconds(tiempoReactivacion);
            Reiniciar();
        }
    }
}
