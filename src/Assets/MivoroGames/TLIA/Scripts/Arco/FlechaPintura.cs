/*
 * Replaces the arrow's attack with a non-lethal paint effect: a struck player not yet ignored is
 * marked visible for pintarTime seconds, gets a tinted effect and is ignored afterwards, and the
 * arrow is interrupted. Other targets receive the arrow normally.
 */
using UnityEngine;

public class FlechaPintura : Flecha
{
    public float pintarTime = 3;
    public VfxBasico pintarVfx;
    protected override void AplicarAtaque()
    {
        esLetal = false;

        if (!atacableAhora)
        {
            return;
        }

        if (colliderAhora && colliderIgnorados.Contains(colliderAhora))
        {
            return;
        }

        ShadowBrawler sb = atacableAhora.GetComponentInChildren<ShadowBrawler>();

        if (sb && jugadoresIgnorados.Contains(sb))
        {
            return;
        }

        if (sb)
        {
            Interrumpido = true;
            sb.visibleColoreado += new MivoroEstado("Flecha Pintura", pintarTime);

            if (pintarVfx)
            {
                Instanciador.Instantiate(pintarVfx, sb.transform.position, transform.rotation, sb.Color);
            }

            IgnorarJugador(sb);
        }
        else
        {
            atacableAhora.RecibirAtaque(this);
        }

        if (colliderAhora)
        {
            // Added without a timer, so this arrow never affects that collider again.
            colliderIgnorados.Add(colliderAhora);
        }
    }
}
