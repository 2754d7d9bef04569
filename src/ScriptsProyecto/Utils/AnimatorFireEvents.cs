/*
 * Wraps the fireEvents flag of the Animator on the same object. It caches that Animator on first
 * use, applies fireEventsInicial in Awake, reads false when no Animator exists, and ignores writes
 * in that case.
 */
using UnityEngine;

public class AnimatorFireEvents : MonoBehaviour {

    Animator animator;
    [SerializeField] bool fireEventsInicial;

    Animator Animator
    {
        get { return animator ? animator : animator = GetComponent<Animator>(); }
    }

    public bool FireEvents
    {
        get
        {
            if (!Animator) return false;

            return Animator.fireEvents;
        }
        set
        {
            if (Animator)
                Animator.fireEvents = value;
        }
    }

    void Awake()
    {
        if (Animator)
        {
            Animator.fireEvents = fireEventsInicial;
        }
    }

}
