/*
 * Builds and drives the world picker: Awake fills the option list from Navegacion.ListaDeEscenas
 * with one toggle per world, then an empty spacer, a back button and a continue button. Up and
 * down move through the list as a grid by saltoArrAba entries, stepping once more past the spacer.
 * Back and continue both need at least one selected world; otherwise they raise
 * MenuModoVersus.AlAceptarSinMundos. Continue raises AlAceptar, which MenuModoVersus wires to its
 * IniciarPartida.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuMundos : MenuGenerico
{
    public UnityEvent AlAceptar = new UnityEvent();
    public RectTransform containerLista;
    public TemplateOpcion botonContinuar;
    public TemplateOpcion botonVolver;
    public TemplateOpcion templateMundoActivo;
    public TemplateOpcion templateMundoBloqueado;
    public TemplateOpcion opcionSaltoVacio;

    public int saltoArrAba = 3;
    public int slotVacio = 6;

    public override void Volver()
    {
        // Leaving resets the cursor and disables the component, which MenuModoVersus reads as the
        // end of world selection.
        if (Navegacion.HayMundosSeleccionados)
        {
            base.Volver();
            IndexOpcionSeleccionada = 0;
            enabled = false;
        }
        else
        {
            MenuModoVersus.AlAceptarSinMundos.Invoke();
        }
        
    }
    public override void Arriba()
    {     
        AudioPool.Play(audioMover);
        if (enabled)
        {
            // From the first option, up steps back by one instead of a row; elsewhere it moves a
            // row, e.g. with saltoArrAba 3 index 5 goes to 2.
            if (IndexOpcionSeleccionada == 0) IndexOpcionSeleccionada -= 1;
            else IndexOpcionSeleccionada -= saltoArrAba;
            // Landing on the spacer takes one more step in the same direction, so the cursor
            // passes over it.
            if (OpcionSeleccionada == opcionSaltoVacio) IndexOpcionSeleccionada--;
        }
    }
    public override void Abajo()
    {
        AudioPool.Play(audioMover);
        if (enabled)
        {
            IndexOpcionSeleccionada += saltoArrAba;
            if (OpcionSeleccionada == opcionSaltoVacio) IndexOpcionSeleccionada++;
        }
    }
    public override void Izquierda()
    {      
        AudioPool.Play(audioMover);
        if (enabled) IndexOpcionSeleccionada -= 1;
        if (OpcionSeleccionada == opcionSaltoVacio) IndexOpcionSeleccionada--;
    }
    public override void Derecha()
    {
        AudioPool.Play(audioMover);
        if (enabled) IndexOpcionSeleccionada += 1;
        if (OpcionSeleccionada == opcionSaltoVacio) IndexOpcionSeleccionada++;
    }
    public void IniciarPartida()
    {
        if (Navegacion.HayMundosSeleccionados)
        {
            AlAceptar.Invoke();
        }
        else
        {
            MenuModoVersus.AlAceptarSinMundos.Invoke();
        }
    }
    void Awake()
    {
        if (templateMundoBloqueado)
        {
            // Scene-placed templates are hidden so only their clones appear in the list.
            if (templateMundoBloqueado.gameObject.scene.rootCount > 0) templateMundoBloqueado.gameObject.SetActive(false);
        }
        if (templateMundoActivo)
        {
            if (templateMundoActivo.gameObject.scene.rootCount > 0) templateMundoActivo.gameObject.SetActive(false);
        }

        if (Navegacion.ListaDeEscenas)
        {
            foreach (var mundo in Navegacion.ListaDeEscenas.Mundos)
            {
                if (mundo.Bloqueado)
                {
                    if (templateMundoBloqueado)
                    {

                        var creado = Instantiate(templateMundoBloqueado, containerLista);
                        // A locked world's toggle always reads off and ignores changes.
                        creado.Iniciar(
                                () => false,
                                delegate (bool valor) { }
                            );
                        creado.gameObject.SetActive(true);
                        creado.enabled = enabled;
                        opciones.Add(creado);
                    }
                }
                else
                {
                    if (templateMundoActivo)
                    {
                        // A world may supply its own toggle prefab; the toggle reads and writes
                        // that world's Habilitado, and since the foreach variable is fresh per
                        // iteration each closure binds its own world.
                        var creado = Instantiate(mundo.toggleMenuMundos ? mundo.toggleMenuMundos : templateMundoActivo, containerLista);
                        creado.gameObject.SetActive(true);
                        creado.Iniciar(
                                () => mundo.Habilitado,
                                delegate (bool valor) { mundo.Habilitado = valor; }
                            );
                        creado.Nombre = mundo.nombre;
                        creado.enabled = enabled;
                        opciones.Add(creado);
                    }
                }
            }
        }
        // Spacer, back and continue are appended after all worlds, in that order.
        if (opcionSaltoVacio) opciones.Add(opcionSaltoVacio);
        if (botonVolver)
        {
            botonVolver.Iniciar(Volver);
            opciones.Add(botonVolver);
            botonVolver.enabled = enabled;
        }
        if (botonContinuar)
        {
            botonContinuar.Iniciar(IniciarPartida);
            opciones.Add(botonContinuar);
            botonContinuar.enabled = enabled;
        }
        IndexOpcionSeleccionada = 0;
    }
}
