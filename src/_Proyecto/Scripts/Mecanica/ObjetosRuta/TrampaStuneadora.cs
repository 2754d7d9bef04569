/*
 * Stuns a character that enters for TiempoStun seconds and zeroes its velocity. When
 * DesactivarGravedad is set, it also suspends the character's gravity for the same time through a
 * timed MivoroEstado. Activation locks the trap through ActivarTrampaCorut, which calls Reiniciar
 * after tiempoReactivacion when reactivarAutomatico is set.
 */
using System.Collections;
using UnityEngine;

public class TrampaStuneadora : Trampa
{
    [Header("Trampa Stuneadora")]
    public float TiempoStun = 1f;
    public bool DesactivarGravedad = true;

    [AnimatorVariable] public string triggerVar;
    [AnimatorVariable] public string activableVar;

    protected override void ActivarTrampa(ShadowBrawler pj)
    {
        if (activable && !triggered)
        {
            base.ActivarTrampa(pj);

            pj.Aturdir(TiempoStun);
            StartCoroutine(ActivarTrampaCorut());

            AturdirPersonaje(pj, TiempoStun);
        }
    }

    private void AturdirPersonaje(ShadowBrawler pj, float tiempo)
    {
        if (pj)
        {
            if (DesactivarGravedad)
            {
                var estadoStun = new MivoroEstado("trampa stuneadora", TiempoStun);
                pj.GravedadDesactivada += estadoStun;
            }
            pj.Aturdir(TiempoStun);
            // Velocity is zeroed after the stun, so the character stops where the trap caught it.
            pj.Velocidad = Vector2.zero;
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
            yield return new WaitForSeconds(tiempoReactivacion);
            Reiniciar();
        }
    }
}
