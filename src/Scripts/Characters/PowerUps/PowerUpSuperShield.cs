/*
 * Replaces the holder's defensive ability and spends uses either on every shield activation or,
 * when seGastaAsiNoConecte is false, only on a successful block. Removal is checked when the
 * shield is released: once uses are spent or the time is up, Desequipar restores the original
 * ability, unhooks the shield events and destroys the power-up.
 */
using System.Collections;
using UnityEngine;

public class PowerUpSuperShield : PowerUp
{
    public bool seGastaAsiNoConecte = true;

    public VfxBasico vfxActivar;

    [MascaraDeBloqueoDeAcciones]
    public uint bloquearEstasAcciones;

    public bool haceInvulnerable;

    HabilidadProteccion protOrig;

    bool gastaUsos;
    bool gastaTiempo;
    bool acaboTiempo;

    public override void Agarrar(ShadowBrawler sb)
    {
        if (!enabled)
        {
            return;
        }
        StartCoroutine(EquiparCor(sb));
        enabled = false;
    }
    IEnumerator EquiparCor(ShadowBrawler sb)
    {
        transform.parent = sb.transform;
        TengoEstoIniter(sb);

        sb.AlIniciarEscudar.AddListener(AlActivar);
        sb.AlFinalizarEscudar.AddListener(AlDesactivar);

        // A usos of 0 means no use limit, and a duracion of 0 means no time limit.
        gastaUsos = usos > 0;
        gastaTiempo = duracion > 0;

        var pjPrefab = (sb.Jugador && sb.Jugador.PersonajePrefab) ? sb.Jugador.PersonajePrefab : null;
        protOrig = sb.HabilidadDefensiva;

        if (proteccion)
        {
            sb.Equipar(proteccion);
            if (pjPrefab)
            {
                Destroy(protOrig.gameObject);
                protOrig = pjPrefab.habilidadDefensivaInicial;
            }
            else
            {
                protOrig.gameObject.SetActive(false);
                protOrig.transform.parent = transform;
            }

            // Only EscudoMultiflexBlink exposes AlProteger; with any other shield and
            // seGastaAsiNoConecte false, uses never go down.
            if (sb.HabilidadDefensiva is EscudoMultiflexBlink)
            {
                (sb.HabilidadDefensiva as EscudoMultiflexBlink).AlProteger.AddListener(AlProteger);
            }
        }

        if (duracion > 0)
        {
            yield return new WaitForSeconds(duracion);
            // The timer only sets a flag; removal waits for the next shield release, so an active
            // shield is not cut off mid-use.
            acaboTiempo = true;
        }
    }

    private void Desequipar()
    {
        // When proteccion is null, the defensive ability was never swapped, so there is nothing to
        // restore.
        if (shadowBrawler && proteccion)
        {
            if (shadowBrawler.HabilidadDefensiva)
            {
                shadowBrawler.HabilidadDefensiva.transform.parent = transform;
            }
            shadowBrawler.Equipar(protOrig);
        }
        shadowBrawler.AlIniciarEscudar.RemoveListener(AlActivar);
        shadowBrawler.AlFinalizarEscudar.RemoveListener(AlDesactivar);
        Destroy(gameObject);
    }

    void AlActivar()
    {
        if (vfxActivar)
        {
            Instanciador.Instantiate(vfxActivar, shadowBrawler.Position, Quaternion.identity, shadowBrawler.Color);
        }
        // With usos 3 and seGastaAsiNoConecte true, the third activation brings usos to 0, and the
        // release that follows it unequips the power-up.
        if (seGastaAsiNoConecte && gastaUsos)
        {
            usos--;
        }
    }

    void AlProteger()
    {
        if (!seGastaAsiNoConecte && gastaUsos)
        {
            usos--;
        }
    }

    /// <summary>
    /// Runs on every shield release and unequips when uses are spent or when the time has run out.
    /// </summary>
    void AlDesactivar()
    {
        if (gastaUsos && usos <= 0)
        {
            Desequipar();
            return;
        }
        if (gastaTiempo && acaboTiempo)
        {
            Desequipar();
        }
    }
}
