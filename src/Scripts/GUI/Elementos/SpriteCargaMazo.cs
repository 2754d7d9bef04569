/*
 * Shows and hides cargaTransform, and plays the AudioPoolPlayer and restarts the animState
 * animation of a child Animator each time it becomes visible. Carga and Color keep the base sprite
 * behavior.
 */
using UnityEngine;

public class SpriteCargaMazo : SpriteCarga
{

public override bool Visible 
    { get => visible;

        set
        {
            if (!visible & value && AudioPool)
            {
                AudioPool.Play();
            }

            visible = value;
            if (cargaTransform)
            {
                cargaTransform.gameObject.SetActive(value);
            }

            if (value)
            {
                // The animation restarts from the beginning on every set to true, including
                // repeated ones.
                Anim.Play(animState);
                Anim.Update(0);
            }
        }

    }

    public Transform cargaTransform;
    [AnimatorStateString]
    public string animState;

    Animator anim;

    public void FinalizarClip()
    {
        
    }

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
