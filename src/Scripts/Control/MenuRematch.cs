/*
 * Post-match menu with three options: rematch, go to the versus menu, or go to the title screen.
 * Each option is ignored during a transition; otherwise it acts on Partida, disables this
 * component and destroys the menu's root object.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuRematch : MenuGenerico
{
    /// <summary>
    /// Static event raised only by the rematch option, after Partida.Restart, so listeners can
    /// react without a reference to this menu.
    /// </summary>
    public static UnityEvent AlRematch = new UnityEvent();
    
    public TemplateOpcion botonRematch;
    public TemplateOpcion botonVersus;
    public TemplateOpcion botonMainMenu;

    public override void Volver()
    {
        if (Transicion.Activa)
            return;

        base.Volver();        
        Destroy(gameObject.transform.root.gameObject);
    }

    private void Awake()
    {
        if (botonRematch)
        {
            botonRematch.Iniciar(() =>
            {
                if (Transicion.Activa)
                    return;

                // The saltearLobbyEnRematch setting is read when the option is chosen, not when
                // the menu is built, and is passed to Partida.Restart as a bool.
                Partida.Restart(ConfiguracionShadowBrawlers.ValoresConfigurables.saltearLobbyEnRematch.Bool);
                enabled = false;
                AlRematch.Invoke();
                Destroy(gameObject.transform.root.gameObject);
            });
            opciones.Add(botonRematch);
        }

        if(botonVersus)
        {
            botonVersus.Iniciar(() =>
            {
                if (Transicion.Activa)
                    return;

                // Partida.Cerrar runs before navigation in both the versus and main-menu options.
                Partida.Cerrar();
                Navegacion.DoNavegarAMenuVersus();
                enabled = false;
                Destroy(gameObject.transform.root.gameObject);
            });
            opciones.Add(botonVersus);
        }

        if (botonMainMenu)
        {
            botonMainMenu.Iniciar(() =>
            {
                if (Transicion.Activa)
                    return;

                Partida.Cerrar();
                Navegacion.DoNavegarAPortada();
                enabled = false;
                Destroy(gameObject.transform.root.gameObject);
            });
            opciones.Add(botonMainMenu);
        }

        OrdenarMenu();
    }
}
