/*
 * Displays one player in the round popup: the icon is tinted with the player's color, the label
 * shows a number from the player's position in Jugador.Todes, and a marker is toggled for the
 * thief.
 */
using UnityEngine;
using UnityEngine.UI;

// Casillero de un jugador en el popup de la ronda del ladron.
public class SlotPlayerRound : MonoBehaviour
{
    public Image icono;
    public Text texto;
    public GameObject marcaLadron;

    private Jugador jugador;

    public Jugador Jugador
    {
        get { return jugador; }
        set
        {
            jugador = value;
            // A null player is stored, but the icon and label keep their previous contents.
            if (!jugador)
                return;
            if (icono)
                icono.color = jugador;
            if (texto)
                texto.text = "P" + (Jugador.Todes.IndexOf(jugador) + 1);
        }
    }

    public bool Ladron
    {
        set
        {
            if (marcaLadron)
                marcaLadron.SetActive(value);
        }
    }
}
