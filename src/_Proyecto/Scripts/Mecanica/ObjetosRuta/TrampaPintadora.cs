/*
 * Marks a character as visibly colored for tiempoPintura seconds when it enters the trap, and can
 * attach an effect to it that switches off when the paint state ends. Activation locks the trap
 * through ActivarTrampaCorut until Reiniciar, which runs after tiempoReactivacion when
 * reactivarAutomatico is set.
 */
using System.Collections;
using UnityEngine;

public class TrampaPintadora : Trampa
{
    [Header("Trampa Pintadora")]
    public float tiempoPintura = 1;

    [AnimatorVariable] public string triggerVar;
    [AnimatorVariable] public string activableVar;

    [Tooltip("Si esta true, la posición y rotación del vfx es custom\nSi esta false, simplemente aparece en el medio de la trampa, sin la rotacion cambiada")]
    public bool posRotVFXCustom;

    /// <summary>
    /// vfxPosition is in the trap's local space, but vfxRotation is used as world Euler angles and
    /// is not combined with the trap's rotation.
    /// </summary>
    [HideInInspector]
    public Vector3 vfxRotation;
    [HideInInspector]
    public Vector3 vfxPosition;

    public VfxBasico vfxTengoEstoPrefab;

    protected override void ActivarTrampa(ShadowBrawler pj)
    {
        if (activable && !triggered)
        {
            base.ActivarTrampa(pj);

            var estadoPintura = new MivoroEstado("trampa pintura", tiempoPintura);
            pj.visibleColoreado += estadoPintura;
            if (vfxTengoEstoPrefab)
            {
                // The coroutine runs on the effect itself and disables it once the character or
                // the effect is gone, or once estadoPintura is interrupted or flagged for removal.
                VfxBasico vfxTengoEsto = Instanciador.Instantiate(vfxTengoEstoPrefab, pj.transform, pj.Color);
                vfxTengoEsto.transform.localPosition = Vector3.zero;
                //Hecho para que desaparezca cuando te deja de pintar la trampa
                vfxTengoEsto.StartCoroutine(Mivoro.EsperarFalseYEntonces(() => pj && vfxTengoEsto && estadoPintura != null && !estadoPintura.Interrumpido && !estadoPintura.Eliminar, () => vfxTengoEsto.enabled = false));
            }

            StartCoroutine(ActivarTrampaCorut());
        }
    }
    protected override void ActivarVFX(ShadowBrawler pj)
    {
        if (posRotVFXCustom)
        {
            if (VfxTrampa)
            {
                if (colorearEfecto)
                    Instanciador.Instantiate(VfxTrampa, transform.TransformPoint(vfxPosition), Quaternion.Euler(vfxRotation), Vector3.one * vfxEscala, pj.Color);
                else
                    Instanciador.Instantiate(VfxTrampa, transform.TransformPoint(vfxPosition), Quaternion.Euler(vfxRotation), Vector3.one * vfxEscala);
            }
        }
        else
        {
            base.ActivarVFX(pj);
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
        // Without reactivarAutomatico the trap stays locked until Reiniciar is called from
        // elsewhere.
        if (reactivarAutomatico)
        {
            yield return new WaitForSeconds(tiempoReactivacion);
            Reiniciar();
        }
    }
}
