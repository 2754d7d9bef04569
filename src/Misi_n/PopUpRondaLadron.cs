/*
 * Round announcement panel. On Awake it binds each slot to the player with the same index and
 * hides unused slots. Ladron marks the slot holding the given player, Ronda writes the round
 * number, and Cerrar clears the animator bool.
 */
using UnityEngine;

using UnityEngine.UI;
public class PopUpRondaLadron : MonoBehaviour
{
    Animator animator;

    [AnimatorVariable()]
    public string boolPrender = "activo";

    public Text textNumeroRonda;

    public SlotPlayerRound[] slotsJugadores;

    private Jugador jugador;

    #region Get,set

    private Animator Animator {
        get
        {
            if (!animator)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    public bool Animando
    {
        get
        {
            if (Animator)
            {
                // normalizedTime keeps growing across loops, so a looping state reads as finished
                // once its first loop ends; 0.5 means halfway through.
                return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
            }
            else
            {
                return false;
            }
        }
    }

    
    #endregion


    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        animator = GetComponent<Animator>();
        // For example, 4 slots and 2 players bind slots 0 and 1 and hide slots 2 and 3.
        for (int i = 0; i < slotsJugadores.Length; i++)
        {
            if (i < Jugador.Count)
            {
                slotsJugadores[i].Jugador = Jugador.Todes[i];
            }
            else
            {
                slotsJugadores[i].gameObject.SetActive(false);
            }
        }
    }

    public void Cerrar() {
        Animator.SetBool(boolPrender, false);
    }

    
    
    public int Ronda
    {
        set
        {
            if (textNumeroRonda)
            {
                textNumeroRonda.text = value.ToString();
            }
        }
    }
    public Jugador Ladron
    {
        set
        {
            for (int i = 0; i < slotsJugadores.Length; i++)
            {
                // Every slot is reassigned, so marking a new thief clears the previous mark.
                slotsJugadores[i].Ladron = slotsJugadores[i].Jugador == value;
            }
        }
    }
}
