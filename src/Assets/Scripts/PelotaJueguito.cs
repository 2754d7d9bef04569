/*
 * Counts consecutive hits on this object. Each attack received raises the count, shows a points
 * popup from the second hit on, and broadcasts the count through the static AlJueguito. A
 * collision with a contact that passes terminaJuegitos resets the count to zero.
 */
using UnityEngine;
using UnityEngine.Events;

public class PelotaJueguito : MonoBehaviour
{
    public static UnityEventInt AlJueguito = new UnityEventInt();
    public ContactFilter2D terminaJuegitos;

    private Atacable ata;
    private int jueguitos;
    /// <summary>
    /// Finds an Atacable in the children, or adds one to this object, so the subscription in Awake
    /// always has a target.
    /// </summary>
    private Atacable Atacable { get { if (ata == null) { ata = GetComponentInChildren<Atacable>(); if (ata == null) { ata = gameObject.AddComponent<Atacable>(); } } return ata; } }
    public int Jueguitos { get => jueguitos; private set => jueguitos = value; }
    private void Awake()
    {
        Subscribe();
    }
    private void OnDestroy()
    {
        Unsubscribe();
    }

    void Subscribe()
    {
        Atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
    }

    void Unsubscribe()
    {
        Atacable.AlRecibirAtaque.RemoveListener(AlRecibirAtaque);
    }

    private void AlRecibirAtaque(Ataque a)
    {
        jueguitos++;

        // The first hit shows nothing; the second shows 2.
        if (jueguitos >= 2)
            MuestraPuntos.Generar(transform.position, jueguitos, PaletasDeColores.Escenario(4, false));

        AlJueguito.Invoke(jueguitos);
    }

    private ContactPoint2D[] cont = new ContactPoint2D[1];
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (jueguitos > 0)
        {
            for (int i = 0; i < other.contactCount; i++)
            {
                var cp = other.GetContact(i);
                // The count resets only when a contact passes both the layer and normal-angle
                // filters, and this is checked only while the count is above zero.
                if (!terminaJuegitos.IsFilteringLayerMask(cp.collider.gameObject))
                {
                    if (!terminaJuegitos.IsFilteringNormalAngle(cp.normal))
                    {
                        jueguitos = 0;
                        return;
                    }
                }
            }
        }
    }
}
