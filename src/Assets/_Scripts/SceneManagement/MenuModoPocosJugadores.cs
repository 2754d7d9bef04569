/*
 * Runs the menu inside the popup that MenuJoinRoom opens for two-player matches: going back
 * re-enables the lobby and closes the popup, while the two buttons either switch to the first
 * unlocked mode or keep the current one, and then start the match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuModoPocosJugadores : MenuGenerico
{
    public TemplateOpcion botonCambiarADethmach;
    public TemplateOpcion botonSeguirAsi;
    public override void Volver()
    {
        // Ignored during a transition, so the lobby is not re-enabled mid-navigation.
        if (!Transicion.Activa)
        {
            PopUpGenerico popup = GetComponentInParent<PopUpGenerico>();
            MenuJoinRoom mjr = FindObjectOfType<MenuJoinRoom>();
            if (mjr)
            {
                mjr.enabled = true;
            }
            if (popup)
                popup.Cerrar();
        }
    }
    
    private void Awake()
    {
        if (botonCambiarADethmach)
        {
            botonCambiarADethmach.Iniciar(() =>
            {
                Partida.Actual = ModosDeJuego.ListaDesbloqueados[0];
                MenuJoinRoom.FindMasEmpezar();
                // Disabling keeps a further press from starting the match a second time.
                enabled = false;
            });
            opciones.Add(botonCambiarADethmach);
        }
        
        if (botonSeguirAsi)
        {
            botonSeguirAsi.Iniciar(() =>
            {
                MenuJoinRoom.FindMasEmpezar();
                enabled = false;
            });
            opciones.Add(botonSeguirAsi);
        }
        
        OrdenarMenu(false);
    }
}
