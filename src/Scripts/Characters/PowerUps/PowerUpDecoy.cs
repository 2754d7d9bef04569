/*
 * Lets the holder drop dancing decoys by tapping the Bailar control while on the ground.
 * EquiparCor polls input once per frame and detects press and release edges. DejarDecoy copies the
 * holder's look into a new DecoyBailarin. A positive usos limits how many decoys can be dropped,
 * and a positive duracion destroys the power-up after that many seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class PowerUpDecoy : PowerUp
{
    public bool sostenerParaNoUsar = true;
    public bool esconderTambienSiParcialmenteVisible = true;
    public float tiempoTap = 0.1f;
    public DecoyBailarin decoyBase;
    float currentTiempoTap;
    bool ultimoBailar = false;
    bool tieneUsos;
    /// <summary>
    /// Edge detection compares the current Bailar input with the value stored at the end of the
    /// previous frame.
    /// </summary>
    bool BailarDown { get => shadowBrawler.Control.Bailar && !ultimoBailar; }
    bool BailarUp { get => !shadowBrawler.Control.Bailar && ultimoBailar; }

    public override void Agarrar(ShadowBrawler sb)
    {
        if (!enabled)
        {
            return;
        }
        // Fixed at grab time: when usos is 0 or less, drops are unlimited and the loop below ends
        // only when the brawler disappears or the timer destroys the object.
        tieneUsos = usos > 0;
        StartCoroutine(EquiparCor(sb));
        if (duracion > 0)
        {
            StartCoroutine(DesequiparPorTiempo());
        }
        enabled = false;
    }
    IEnumerator DesequiparPorTiempo()
    {
        yield return new WaitForSeconds(duracion);
        Destroy(gameObject);
    }
    IEnumerator EquiparCor(ShadowBrawler sb)
    {
        if (!sb)
        {
            Destroy(gameObject);
            Debug.LogWarning("Decoy sin shadowbrawler");
            yield break;
        }
        if (!shadowBrawler)
        {
            shadowBrawler = sb;
        }
        transform.parent = sb.transform;
        TengoEstoIniter(sb);
        while (usos > 0 || !tieneUsos)
        {
            yield return null;
            if (!shadowBrawler)
            {
                break;
            }
            if (BailarDown)
            {
                currentTiempoTap = Time.unscaledTime;
            }
            else if (BailarUp && shadowBrawler.HaySuelo)
            {
                // With tiempoTap 0.1, a press at 5.00 and a release at 5.08 drops a decoy because
                // 5.08 < 5.10, while a release at 5.20 does not, so holding the button avoids
                // using a charge. Unscaled time keeps slow motion from stretching this window.
                if (!sostenerParaNoUsar || Time.unscaledTime < currentTiempoTap + tiempoTap)
                {
                    DejarDecoy();
                }
            }
            // Stored after the checks so that next frame's edges compare against this frame's
            // input.
            ultimoBailar = shadowBrawler.Control.Bailar;
        }
        Destroy(gameObject);
    }

    public void DejarDecoy()
    {
        var decoy = Instantiate(decoyBase, shadowBrawler.Position, Quaternion.identity);
        // Without a Jugador, the decoy takes the animator of a random skin.
        decoy.skinAnimator = shadowBrawler.Jugador ? shadowBrawler.Jugador.Skin.Animator : Skin.Aleatorio.Animator;
        var sbanim = shadowBrawler.GetComponent<ShadowBrawlerAnimator>();
        if (sbanim && sbanim.Animator)
        {
            // Copies the normalized time of animator layer 0 so the decoy starts at the same point
            // in the dance.
            decoy.normalizedDancingTime = sbanim.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
        decoy.MiraDerecha = shadowBrawler.MiraDerecha;
        decoy.Color = shadowBrawler.Color;
        decoy.Creador = shadowBrawler;
        if (tieneUsos)
        {
            // Only counted uses go down; when usos reaches 0, the loop in EquiparCor exits after
            // its current pass and the power-up is destroyed.
            usos--;
        }
        if (shadowBrawler.Visible.TotalmenteVisible || (shadowBrawler.Visible.ParcialmenteVisible && esconderTambienSiParcialmenteVisible))
        {
            // The holder's Blanco side is flipped only when it is fully visible, or when it is
            // partially visible and esconderTambienSiParcialmenteVisible is set.
            shadowBrawler.Blanco = !shadowBrawler.Blanco;
        }
        decoy.Init();
    }
}
