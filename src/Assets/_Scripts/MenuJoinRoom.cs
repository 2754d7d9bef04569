/*
 * Runs the versus join lobby: each frame it gives a free slot to any unbound controller that
 * presses a button, returns slots whose player is gone, and decides when the match may begin.
 * Joinear always takes the front slot of espaciosLibres, and a released slot is put back at the
 * front, while controlesLibres holds the controllers not bound to a slot. A start is offered only
 * when every occupied slot is ready and the ready players belong to at least two teams; then a
 * Start press, or a hidden timer once four or more players have joined, calls Empezar. With
 * exactly two players and a mode warning set, a popup opens instead and this component stays
 * disabled until that popup's menu re-enables it or starts the match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuJoinRoom : MonoBehaviour
{
    /// <summary>
    /// Joinear moves a slot from here to espaciosOcupados, and Update moves it back to the front of
    /// this list when its player no longer exists.
    /// </summary>
    public List<EspacioJoineable> espaciosLibres = new List<EspacioJoineable>();
    public List<EspacioJoineable> espaciosOcupados = new List<EspacioJoineable>();

    public GameObject start;
    public GameObject back;
    public Text textoEsperandoJugs;
    public Traductor.String textoDosJugadores;
    public Traductor.String textoDosEquipos;
    public Traductor.String textoJugadoresEligiendo;
    
    public enum SonidoType { CuandoEntra, CuandoSeCreaShadowBrawler }
    public SonidoType cuandoSuena = SonidoType.CuandoEntra;
    
    private List<ControlGenerico> controlesLibres = new List<ControlGenerico>();

    /// <summary>
    /// Seconds the start button has stayed visible with four or more players; reset to zero on any
    /// frame where that does not hold.
    /// </summary>
    private float tiempoCuentaAutoArranca = 0;
    public float duracionCuentaRegresivaAutomaticaInvisible = 2;
    
    public bool todosListos = false;
    public bool algunStart = false;
    public string[] pjSelectAudio;
    [AudioString]
    public string selectAllAudio;

    /// <summary>
    /// Null when no game mode is set, so the two-player check in Update falls through to Empezar.
    /// </summary>
    public PopupContenido MenuModoWarning
    {
        get
        {
            if (Partida.ModoDeJuego)
            {
                return Partida.ModoDeJuego.menuModoWarning;
            }

            return null;
        }
    }

    public Text graffitiModoTexto;
    public GameObject graffitiModoPadre;

    /// <summary>
    /// Runs as a coroutine so it can wait one second when no controllers are registered yet, before
    /// copying them into controlesLibres.
    /// </summary>
    IEnumerator Start()
    {
        if (Partida.ModoDeJuego && ConfiguracionShadowBrawlers.ValoresConfigurables.mostrarSiempreTutorialModo)
        {
            Partida.ModoDeJuego.yaMostroTip = false;
        }
        
        if (start)
            start.SetActive(false);
        // One manager instance is handed to all slots in espaciosLibres at this point, rather than
        // one per slot.
        DisponibilidadColorManager disponibilidadColorManager = new DisponibilidadColorManager();
        // Weapon choice is turned on only when the current round's CantArmas is -1; a missing mode
        // or round leaves it false.
        var seleccionaArma =
            Partida.ModoDeJuego && Partida.ModoDeJuego.Ronda &&
            Partida.ModoDeJuego.Ronda.CantArmas == -1;
        for (int i = 0; i < espaciosLibres.Count; i++)
        {
            espaciosLibres[i].dispColorManager = disponibilidadColorManager;
            espaciosLibres[i].seleccionaArma = seleccionaArma;
        }
        if (Controles.Todos.Count == 0)
            yield return new WaitForSeconds(1);
        foreach (var controlIteradorTodos in Controles.Todos)
        {
            controlesLibres.Add(controlIteradorTodos);
        }

        // The mode-name banner shows only when both its text and parent are set and the mode has a
        // name; otherwise the parent is hidden if it exists.
        if (graffitiModoTexto && graffitiModoPadre)
        {
            if (Partida.ModoDeJuego && !String.IsNullOrEmpty(Partida.ModoDeJuego.Nombre))
            {
                graffitiModoPadre.SetActive(true);
                graffitiModoTexto.text = Partida.ModoDeJuego.Nombre;
            }
            else
            {
                graffitiModoPadre.SetActive(false);
            }
        }
        else if (graffitiModoPadre)
        {
            graffitiModoPadre.SetActive(false);
        }
    }

    private void Awake()
    {
        Subscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    /// <summary>
    /// Subscribe and Unsubscribe test the same field, so cuandoSuena must not change between Awake
    /// and OnDestroy or the listener stays on the static event.
    /// </summary>
    private void Subscribe()
    {
        if (cuandoSuena == SonidoType.CuandoSeCreaShadowBrawler)
            EspacioJoineable.alAceptarColor.AddListener(AlAceptarColorEspacio);
    }

    private void Unsubscribe()
    {
        if (cuandoSuena == SonidoType.CuandoSeCreaShadowBrawler)
            EspacioJoineable.alAceptarColor.RemoveListener(AlAceptarColorEspacio);
    }

    void Update()
    {
        foreach (var activo in espaciosOcupados)
        {
            activo.ChequearEquipo();
        }
        if (espaciosLibres.Count > 0)
        {
            // Runs backwards because Joinear removes the joining controller from controlesLibres,
            // which would shift the indices still to be visited in a forward loop.
            for (int i = controlesLibres.Count-1; i >= 0; i--)
            {
                // A back press by an unbound controller leaves the lobby only when no transition
                // is running; the return skips the rest of the frame since the match has been
                // closed.
                if (controlesLibres[i].Volver)
                {
                    if (!Transicion.Activa)
                    {
                        if (back)
                            Transicion.PosIn = back.transform.position;
                        Navegacion.DoNavegarAMenuVersus();
                        Partida.Cerrar();
                        enabled = false;
                        return;
                    }
                }
                else if (controlesLibres[i].ActividadBoton)
                {
                    Joinear(controlesLibres[i]);
                }
            }
        }

        // True only if someone has joined; any unready slot below turns it false, so an empty
        // lobby never counts as ready.
        todosListos = espaciosOcupados.Count > 0;

        algunStart = false;
        // Team tracker over ready slots: -1 means none seen, a team index means every ready slot
        // so far shares it, -2 means two teams were seen. For teams 0, 0, 1 at indices 0 to 2, the
        // backward scan gives 1, then -2, and -2 stays because of the >= 0 test.
        int indiceEquipoPrimero = -1;
        for (int i = espaciosOcupados.Count - 1; i >= 0; i--)
        {
            if (!espaciosOcupados[i].Listo)
            {
                todosListos = false;
            }
            else
            {
                if (indiceEquipoPrimero == -1)
                {
                    indiceEquipoPrimero = espaciosOcupados[i].jugador.Equipo;
                }
                else if (indiceEquipoPrimero >= 0 &&
                         espaciosOcupados[i].jugador.Equipo != indiceEquipoPrimero)
                {
                    indiceEquipoPrimero = -2;
                }
            }

            if (espaciosOcupados[i].Start)
            {
                algunStart = true;
            }

            // The control is read before UpdateManual because the slot's jugador may no longer
            // exist afterwards; it then goes back to controlesLibres and the slot to the front of
            // espaciosLibres.
            var control = espaciosOcupados[i].jugador.Control;
            espaciosOcupados[i].UpdateManual();
            if (!espaciosOcupados[i].jugador)
            {
                EspacioJoineable esp = espaciosOcupados[i];
                espaciosOcupados.RemoveAt(i);
                espaciosLibres.Insert(0, esp);
                controlesLibres.Add(control);
            }
        }

        if (todosListos)
        {
            if (indiceEquipoPrimero == -2)
            {
                if (start)
                    start.SetActive(true);
                
                // A Start press counts only outside a transition; selectAllAudio plays on both
                // branches.
                if (algunStart && !Transicion.Activa)
                {
                    // The popup opened here cannot be closed on its own and this menu is disabled;
                    // MenuModoPocosJugadores later re-enables it or starts the match.
                    if (Jugador.Count == 2 && MenuModoWarning != null)
                    {
                        var popup = PopUpGenerico.Desbloquear(MenuModoWarning);
                        popup.cerrable = false;
                        enabled = false;
                    }
                    else
                    {
                        Empezar();
                    }
                    
                    AudioPool.Play(selectAllAudio);
                }
            }
            else
            {
                if (start)
                    start.SetActive(false);
            }
        }
        else
        {
            if (start)
                start.SetActive(false);
        }

        // Hidden auto-start: with the start button shown and four or more players, Empezar runs
        // once the timer passes the duration, so with the default 2 after just over two seconds. A
        // duration of 0 or less turns it off.
        if (start && start.gameObject.activeSelf && Jugador.Count >= 4 && duracionCuentaRegresivaAutomaticaInvisible > 0)
        {
            tiempoCuentaAutoArranca += Time.deltaTime;
            if (tiempoCuentaAutoArranca > duracionCuentaRegresivaAutomaticaInvisible)
            {
                Empezar();
            }
        }
        else
        {
            tiempoCuentaAutoArranca = 0;
        }

        if (textoEsperandoJugs)
        {
            // Message priority: fewer than two joined, then someone still choosing, then everyone
            // ready on one team; the text is hidden only when a start is possible.
            if (espaciosOcupados.Count < 2)
            {
                textoEsperandoJugs.enabled = true;
                textoEsperandoJugs.text = textoDosJugadores;
            }
            else if (!todosListos)
            {
                textoEsperandoJugs.enabled = true;
                textoEsperandoJugs.text = textoJugadoresEligiendo;
            }
            else if (indiceEquipoPrimero != -2)
            {
                textoEsperandoJugs.enabled = true;
                textoEsperandoJugs.text = textoDosEquipos;
            }
            else
            {
                textoEsperandoJugs.enabled = false;
            }
        }
    }

    /// <summary>
    /// Lets other menus start the match on whichever lobby is in the scene; does nothing if there
    /// is none.
    /// </summary>
    public static void FindMasEmpezar()
    {
        var menu = FindObjectOfType<MenuJoinRoom>();
        if (menu)
        {
            menu.Empezar();
        }
    }

    public void Empezar()
    {
        // Disabling first stops Update from calling this again on later frames, for example
        // through the auto-start timer.
        enabled = false;
        if (ConfiguracionShadowBrawlers.PrecombateDeshabilitado)
        {
            Partida.IniciarPartida();
        }
        else
        {
            Navegacion.DoNavegarAPreCombate();
        }
    }

    /// <summary>
    /// Returns null when i is past the end of controlesLibres or no slot is free.
    /// </summary>
    public EspacioJoineable Joinear(int i)
    {
        if (i < controlesLibres.Count)
        {
            if (espaciosLibres.Count > 0)
                return Joinear(controlesLibres[i]);
        }

        return null;
    }

    /// <summary>
    /// Requires at least one free slot, as it takes espaciosLibres[0] without a check. The join
    /// clip is picked by the number of already occupied slots, wrapped into the array, so the third
    /// player to join with four clips gets index 2.
    /// </summary>
    public EspacioJoineable Joinear(ControlGenerico c)
    {
        EspacioJoineable esp = espaciosLibres[0];
        espaciosLibres.RemoveAt(0);
        if (cuandoSuena == SonidoType.CuandoEntra)
        {
            AudioPool.Play(pjSelectAudio
                [(((espaciosOcupados.Count) % pjSelectAudio.Length) + pjSelectAudio.Length) % pjSelectAudio.Length]);
        }
        espaciosOcupados.Add(esp);
        esp.Llenar(c);
        controlesLibres.Remove(c);
        return esp;
    }
    
    /// <summary>
    /// Draws a marker at each free slot's spawn point in the editor while this object is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        foreach (var esp in espaciosLibres)
        {
            Gizmos.DrawWireSphere(esp.PosReferenciaSpawn.position, 0.2f);
        }
    }
    
    /// <summary>
    /// Picks the clip from the brawler count plus the fantasmines count minus one; the ((n % len) +
    /// len) % len wrap keeps it in range, so a total of 0 gives -1, which becomes index 3 with four
    /// clips.
    /// </summary>
    private void AlAceptarColorEspacio()
    {
        AudioPool.Play(pjSelectAudio[
            ((ShadowBrawler.Todos.Count + Fantasmin.fantasmines.Count - 1) % pjSelectAudio.Length + pjSelectAudio.Length) % pjSelectAudio.Length]);
    }
}
