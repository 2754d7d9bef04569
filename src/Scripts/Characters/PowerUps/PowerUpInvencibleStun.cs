/*
 * While held, this power-up keeps a state in the brawler's invulnerable collection. Each hit from
 * another team that is not already interrupted is interrupted, plays an end vfx and stuns
 * shadowBrawler. The stun grows with each stun and is capped. A short window that follows ignores
 * further hits.
 */
using System.Collections;
using UnityEngine;

public class PowerUpInvencibleStun : PowerUp
{
    [Header("Custom:")]
    public float tiempoStunBase = 0.5f;
    public float tiempoStunAumento = 0.1f;
    public float tiempoStunMaximo = 2;
    public float tiempoInvulLuego = 0.25f;
    /// <summary>
    /// Number of stuns already applied; it feeds TiempoStun.
    /// </summary>
    int cantidadStuns;

    public VfxBasico vfxActivo;
    VfxBasico vfxActivoActual;
    public VfxBasico vfxTerminar;

    MivoroEstado estadoPowerUp;

    bool invulnerable;

    public override void Agarrar(ShadowBrawler sb)
    {
        if(!enabled)
        {
            return;
        }

        // The power-up is not destroyed here, so its state and its hit listener stay active for as
        // long as this object exists.
        estadoPowerUp = new MivoroEstado("Revivible");
        sb.invulnerable += estadoPowerUp;

        sb.Atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
        if (vfxActivo)
        {
            vfxActivoActual = Instanciador.Instantiate(vfxActivo, sb.Position, Quaternion.identity, sb.transform, sb.Color);
        }
        transform.parent = sb.transform;
        enabled = false;
    }

    private void AlRecibirAtaque(Ataque ataque)
    {
        StartCoroutine(AlRecibirAtaqueRetrasado(ataque));
    }

    IEnumerator AlRecibirAtaqueRetrasado(Ataque ataque)
    {
        // Waiting until the end of the frame lets other handlers of the same hit run first, so a
        // hit they have already interrupted is skipped below.
        yield return new WaitForEndOfFrame();
        if(invulnerable)
        {
            yield break;
        }
        if (!ataque)
        {
            yield break;
        }
        if (ataque.Interrumpido)
        {
            yield break;
        }
        if (Jugador.MismoEquipo(ataque, shadowBrawler))
        {
            yield break;
        }
        // While this flag is set, for the stun time plus tiempoInvulLuego, further hits are
        // ignored. If tiempoInvulLuego is 0 or less, it is cleared without waiting.
        invulnerable = true;
        ataque.Interrumpido = true;
        if (vfxTerminar)
        {
            // The vfx is placed 0.01 units back along the attack direction, on the side the hit
            // came from.
            Instanciador.Instantiate(vfxTerminar, shadowBrawler.Position - (Vector3)ataque.Direccion*0.01f, Quaternion.identity, shadowBrawler.Color);
        }
        if (shadowBrawler)
        {
            shadowBrawler.Aturdir(TiempoStun);
        }
        if(tiempoInvulLuego > 0)
        {
            yield return new WaitForSeconds(TiempoStun + tiempoInvulLuego);
        }
        cantidadStuns++;
        invulnerable = false;
    }

    /// <summary>
    /// With base 0.5, step 0.1 and 3 earlier stuns, the stun lasts 0.8 s. The cap of 2 is reached
    /// after 15 stuns.
    /// </summary>
    float TiempoStun => Mathf.Min(tiempoStunMaximo, tiempoStunBase + tiempoStunAumento * cantidadStuns);
}
