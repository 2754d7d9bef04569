/*
 * Optionally plays a named Animator state each time the object is enabled, and exposes
 * FinalizarClip to raise AlFinalizarClip.
 */
using UnityEngine;
using UnityEngine.Events;

public class GanchosDeAnimationClip : MonoBehaviour
{
    public UnityEvent AlFinalizarClip = new UnityEvent();
    [AnimatorStateString]
    public string playOnEnable = "";
    public bool updateAutoOnEnable = true;
    private Animator animator;

    private void Awake()
    {
        if (!string.IsNullOrEmpty(playOnEnable))
            animator = GetComponent<Animator>();
    }
    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(playOnEnable))
        {
            if (!animator)
                animator = GetComponent<Animator>();
            if (animator)
            {
                animator.Play(playOnEnable);
                // Update(0) applies the state's first frame at once, so the object does not show
                // its previous pose until the next frame.
                if (updateAutoOnEnable)
                    animator.Update(0);
            }
        }
    }

    /// <summary>
    /// Does nothing while this component is disabled.
    /// </summary>
    public void FinalizarClip()
    {
        if (enabled)
            AlFinalizarClip.Invoke();
    }
}
