/*
 * Gives the holder an extra life. A state is added to the brawler's invulnerable collection, and
 * optionally to its coloured and inverted visibility, and each hit from another team is
 * interrupted and saved with an end vfx. The active vfx clones the animator's sprite, and
 * CambiarMat switches its material every frame as the holder's coloured visibility changes. The
 * power-up ends when the timer runs out or a counted use is spent to 0. Desequipar unhooks the hit
 * listener, interrupts the state, removes the vfx and destroys the object.
 */
using System.Collections;
using UnityEngine;

public class PowerUpVidaExtra : PowerUp
{
    public bool colorear = true;
    public bool invertir = true;

    public VfxBasico vfxActivo;
    VfxBasico vfxActivoActual;
    public VfxBasico vfxTerminar;

    MivoroEstado estadoVidaExtra;

    public bool seAfectaASiMismo;
    public bool ignorarSiMuyInvulnerable = true;

    bool gastaUsos;
    bool gastaTiempo;
    bool acaboTiempo;

    public override void Agarrar(ShadowBrawler sb)
    {
        if (!enabled)
        {
            return;
        }
        enabled = false;
        StartCoroutine(EquiparCor(sb));
        enabled = false;
    }
    IEnumerator EquiparCor(ShadowBrawler sb)
    {
        estadoVidaExtra = new MivoroEstado("Vida Extra");
        sb.invulnerable += estadoVidaExtra;
        if (colorear)
        {
            sb.visibleColoreado += estadoVidaExtra;
        }
        if (invertir)
        {
            sb.visibleInvertido += estadoVidaExtra;
        }

        sb.Atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
        if (vfxActivo)
        {
            var sbanim = sb.GetComponent<ShadowBrawlerAnimator>();
            if (sbanim && sbanim.Animator)
            {
                // Parented to the animator's transform so the cloned sprite follows the animated
                // body.
                vfxActivoActual = Instanciador.Instantiate(vfxActivo, sbanim.Animator.transform, sb.Color);
                var clon = vfxActivoActual.GetComponent<CloneSpriteGrafic>();
                if (clon)
                {
                    clon.StartCoroutine(CambiarMat(sb, clon, contornoColor, contornoInvertido));
                }
            }
        }
        transform.parent = sb.transform;

        // A usos of 0 means unlimited saves. If duracion is also 0, nothing here ever calls
        // Desequipar.
        gastaUsos = usos > 0;
        gastaTiempo = duracion > 0;

        var pjPrefab = (sb.Jugador && sb.Jugador.PersonajePrefab) ? sb.Jugador.PersonajePrefab : null;

        if (duracion > 0)
        {
            yield return new WaitForSeconds(duracion);
            Desequipar();
        }
    }

    public Material contornoColor;
    public Material contornoInvertido;

    /// <summary>
    /// Uses the inverted material while the brawler's visibleColoreado state is set, and the colour
    /// material otherwise. It stops once the brawler, the clone or either material is gone.
    /// </summary>
    IEnumerator CambiarMat(ShadowBrawler shadow, CloneSpriteGrafic clonsprite, Material matCol, Material matInv)
    {
        while (shadow && clonsprite && matCol && matInv)
        {
            clonsprite.material = shadow.visibleColoreado ? matInv : matCol;
            yield return null;
        }
    }

    private void Desequipar()
    {
        shadowBrawler.Atacable.AlRecibirAtaque.RemoveListener(AlRecibirAtaque);
        if (estadoVidaExtra != null)
        {
            // Interrupting the shared state ends its effect on invulnerability and visibility
            // without the brawler having to remove it.
            estadoVidaExtra.Interrumpido = true;
        }
        if (vfxActivoActual)
        {
            InstantReplay.InstantReplay.Destroy(vfxActivoActual.gameObject, true);
        }
        Destroy(gameObject);
    }

    private void AlRecibirAtaque(Ataque ataque)
    {
        // When more than one invulnerable state is present, for example a count of 2 because
        // another source also protects the holder, the hit is ignored and no use is spent.
        if(ignorarSiMuyInvulnerable && shadowBrawler.invulnerable && shadowBrawler.invulnerable.Count > 1)
        {
            return;
        }
        if (!Jugador.MismoEquipo(ataque, shadowBrawler))
        {
            // The hit is interrupted immediately so it cannot land this frame, while the save
            // itself is deferred.
            ataque.Interrumpido = true;
        }
        StartCoroutine(AlRecibirAtaqueRetrasado(ataque));
    }

    IEnumerator AlRecibirAtaqueRetrasado(Ataque ataque)
    {
        // The attack may be destroyed before the end of the frame, and such attacks are skipped.
        yield return new WaitForEndOfFrame();
        if (!ataque)
        {
            Debug.Log($"ataque {ataque}");
        }
        if (!ataque)
        {
            yield break;
        }
        if (Jugador.MismoEquipo(ataque, shadowBrawler))
        {
            yield break;
        }

        Salvar(ataque);
    }

    private void Salvar(Ataque at)
    {
        at.Interrumpido = true;
        if (vfxTerminar)
        {
            var posParticulas = shadowBrawler.Position;
            // A ranged hit places the vfx 0.01 units back along its direction. A melee hit moves
            // it 0.01 toward the midpoint between the holder and the attacker, or the attack's
            // position when it has no creator.
            if (at.esDeRango)
            {
                posParticulas -= (Vector3)at.Direccion * 0.01f;
            }
            else
            {
                var centroDeAmbos = Vector3.Lerp(posParticulas, at.Creador ? at.Creador.Position : at.Position, 0.5f);
                posParticulas = Vector3.MoveTowards(posParticulas, centroDeAmbos, 0.01f);
            }
            var obj = Instanciador.Instantiate(vfxTerminar, posParticulas, Quaternion.identity, shadowBrawler.Color);
            var efectoEnArea = obj.GetComponentInChildren<EfectoEnArea>();
            if (efectoEnArea)
            {
                // When seAfectaASiMismo is false, the holder is set as the area effect's creador;
                // otherwise creador keeps its prefab value.
                if (!seAfectaASiMismo && shadowBrawler)
                {
                    efectoEnArea.creador = shadowBrawler;
                }
                efectoEnArea.enabled = true;
            }
        }
        if (gastaUsos)
        {
            usos--;
            // With usos 2, the second save brings usos to 0 and removes the extra life.
            if (usos <= 0)
            {
                Desequipar();
            }
        }
    }
}
