/*
 * Late each frame, copies templateOpcion's Activa flag and GetBool result into the Animator's
 * "over" and "aceptado" bools, skipping any empty parameter name.
 */
using UnityEngine;

public class ToggleMundoAnimator : MonoBehaviour
{
    public TemplateOpcion templateOpcion;

    [AnimatorVariable] public string over = "over";
    [AnimatorVariable] public string aceptado = "aceptado";

    private Animator animator;

    /// <summary>
    /// Looks up the Animator lazily, and again while none is found.
    /// </summary>
    Animator Animator {
        get {
            if(animator == null)
                animator = GetComponent<Animator>();
            return animator;
        }
    }

    void LateUpdate()
    {
        if(Animator){
            if(!string.IsNullOrEmpty(over))
                Animator.SetBool(over, templateOpcion.Activa);
            // Without a GetBool delegate, the aceptado parameter keeps its last value.
            if(!string.IsNullOrEmpty(aceptado) && templateOpcion.GetBool != null)
                Animator.SetBool(aceptado, templateOpcion.GetBool());
        }
    }
}
