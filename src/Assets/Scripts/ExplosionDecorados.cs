/*
 * Pushes reactive objects within radio away from this object, once in Start if activarAutomatico
 * is set, or whenever Explode is called.
 */
using UnityEngine;

public class ExplosionDecorados : MonoBehaviour
{
    public bool activarAutomatico = true;
    public float radio;

    protected Collider2D[] colisiones = new Collider2D[15];

    void Start()
    {
        if (activarAutomatico)
            Explode();
    }
    public void Explode()
    {
        // Hits go into the fixed 15-slot buffer, so at most 15 colliders are handled per call.
        Physics2D.OverlapCircle(transform.position, radio, ConfiguracionShadowBrawlers.FiltroAtacables, colisiones);

        foreach (var c in colisiones)
        {
            if (c)
            {
                var reactivo = c.GetComponent<ObjetoReactivo>();
                if (reactivo)
                {
                    // The push direction runs from this object to the target and is not
                    // normalized, so farther targets get a longer vector.
                    reactivo.RecibirAtaqueImpulso(reactivo.transform.position - transform.position, reactivo.transform.position);
                }
            }
        }
    }
}
