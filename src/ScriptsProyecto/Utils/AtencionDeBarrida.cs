/*
 * Reports this object's position to Transicion as a transition point. Llegar sets PosOut once in
 * Start; Irse sets PosIn to the current position each time Transicion.AlFadeIn fires; Ambos does
 * both.
 */
using UnityEngine;

public class AtencionDeBarrida : MonoBehaviour
{
    public enum TipoAtencion
    {
        Llegar,
        Irse,
        Ambos
    }

    public TipoAtencion tipoAtencion;

    void Awake()
    {
        // Subscribes in Awake and unsubscribes in OnDestroy, so the listener stays active while
        // the component is disabled.
        Subscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        Transicion.AlFadeIn.AddListener(AlFadeIn);
    }

    private void Unsubscribe()
    {
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
    }

    void AlFadeIn()
    {
        if (tipoAtencion == TipoAtencion.Irse || tipoAtencion == TipoAtencion.Ambos)
        {
            Transicion.PosIn = transform.position;
        }
    }

    private void Start()
    {
        if (gameObject.activeInHierarchy && enabled)
        {
            if (tipoAtencion == TipoAtencion.Llegar || tipoAtencion == TipoAtencion.Ambos)
            {
                Transicion.PosOut = transform.position;
            }
        }
    }

}
