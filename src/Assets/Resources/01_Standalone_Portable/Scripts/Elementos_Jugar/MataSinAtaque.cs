/*
 * Kills any ShadowBrawler entering this trigger, leaving a ghost behind if it has one.
 */
using UnityEngine;

/// <summary>
/// Mata a los ShadowBrawlers que tiene dentro
/// </summary>
public class MataSinAtaque : MonoBehaviour
{
    void Awake()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Searches the parents as well, so colliders on child objects also count.
        var jugador = other.gameObject.GetComponentInParent<ShadowBrawler>();

        if (jugador)
        {
            if (jugador.FantasminPrefab)
            {
                Fantasmin fantasmin = Object.Instantiate(jugador.FantasminPrefab, jugador.transform.position, Quaternion.identity);
                // The ghost takes over the dead brawler's control and player.
                fantasmin.Control = jugador.Control;
                fantasmin.Jugador = jugador.Jugador;
            }

            InstantReplay.InstantReplay.Destroy(jugador.gameObject, true);
            ShadowBrawler.AlReportarMuerte.Invoke(null, jugador);
        }
    }
}
