/*
 * Builds a two-option menu. The confirm option sets
 * ConfiguracionShadowBrawlers.PrecombateDeshabilitado and starts the match through
 * Partida.IniciarPartida, while the other option only closes the menu; both options and Volver
 * destroy the menu's whole root hierarchy.
 */
using UnityEngine;

public class MenuQuitarPrecombate : MenuGenerico
{
    public TemplateOpcion botonOk;
    public TemplateOpcion botonNah;

    public override void Volver()
    {
        // Input is ignored while Transicion.Activa is true, so nothing is destroyed in the middle
        // of a transition.
        if (Transicion.Activa)
            return;

        base.Volver();        
        Destroy(gameObject.transform.root.gameObject);
    }

    private void Awake()
    {
        if (botonOk)
        {
            botonOk.Iniciar(() =>
            {
                if (Transicion.Activa)
                    return;
                
                ConfiguracionShadowBrawlers.PrecombateDeshabilitado = true;
                Partida.IniciarPartida();
                // The component is disabled before the destroy, which only takes effect at the end
                // of the frame.
                enabled = false;
                Destroy(gameObject.transform.root.gameObject);
            });
            opciones.Add(botonOk);
        }

        if (botonNah)
        {
            botonNah.Iniciar(() =>
            {
                if (Transicion.Activa)
                    return;

                enabled = false;
                Destroy(gameObject.transform.root.gameObject);
            });
            opciones.Add(botonNah);
        }

        OrdenarMenu();
    }
}
