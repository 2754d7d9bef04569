/*
 * When an Animator is found in the children, the fill is shown by feeding the clamped,
 * curve-mapped Carga into the float parameter animVarTiempo instead of resizing the sprite.
 * Otherwise the base resizing is used. Showing toggles cargaTransform, or the whole object if none
 * is set, and restarts animacionUsada.
 */
using UnityEngine;

public class SpriteCargaAnimacion : SpriteCarga 
{
    public override bool Visible
    {
        get => visible;

        set
        {
            visible = value;

            if (cargaTransform)
            {
                cargaTransform.gameObject.SetActive(value);
            }
            else
            {
                gameObject.SetActive(visible);
            }

            if (visible && Anim)
            {
                Anim.Play(animacionUsada);
                // Update(0) applies the restarted state at once, before the next frame renders.
                Anim.Update(0);
            }
        }
    }

    public override float Carga
    {
        get => carga;

        set
        {
            if (Anim)
            {
                carga = Mathf.Clamp(value, 0, 1);
                Anim.SetFloat(animVarTiempo, curvaCarga.Evaluate(carga));
            }
            else
            {
                base.Carga = value;
            }
        }
    }

    [AnimatorVariable]
    public string animVarTiempo;
    [AnimatorStateString]
    public string animacionUsada;
    public Animator anim;
    [SerializeField] public Transform cargaTransform;


    Animator Anim
    {
        get
        {
            if (anim == null)
            {
                anim = GetComponentInChildren<Animator>();
            }

            return anim;
        }
    }
}
