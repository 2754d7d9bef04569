/*
 * Edits control bindings for one of two targets. The first is the player who paused, limited to
 * that player's own control. The second, used when nobody paused, is a hidden fake player that
 * carries one component for each type in Controles.tiposDeControles and can cycle between them.
 * Selecting the control opens SubmenuConfigControl and turns this menu's input off until the
 * submenu disables itself. Without a guardar button, every control is saved when the menu is
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Lista = System.Collections.Generic.List<ControlGenerico>;
using System.Collections.Generic;

public class MenuControles : MenuGenerico
{
    public TemplateOpcion seleccionControl;
    public TemplateOpcion guardar;
    public TemplateOpcion undo;
    public RectTransform containerSubmenus;
    public SubmenuConfigControl prefabConfigControl;
    public bool menuTodos;

    SubmenuConfigControl subMenu;
    Jugador jugadorFake;
    List<ControlGenerico> controlesPosibles = new Lista();
    int controlActual;

    /// <summary>
    /// The setter wraps any index into range, binds that control to jugadorFake and pushes the
    /// player to subMenu, so subMenu must be assigned first. With 3 controls, -1 becomes ((-1 % 3)
    /// + 3) % 3 = 2.
    /// </summary>
    private int ControlActual
    {
        get
        {
            return controlActual;
        }
        set
        {
            value = ((value % controlesPosibles.Count) + controlesPosibles.Count) % controlesPosibles.Count;
            controlActual = value;
            jugadorFake.Control = controlesPosibles[controlActual];
            subMenu.Jugador = jugadorFake;
        }
    }
    private string ControlActualString
    {
        get
        {
            return controlesPosibles[controlActual].Nombre;
        }
    }

    protected override void OnDisable()
    {
        // With no explicit save button, closing the menu is the only point where changes are
        // saved.
        if (guardar == null)
        {
            foreach (var c in controlesPosibles)
            {
                c.GuardarConfiguracion();
            }
        }
        subMenu.OcultarOpciones();
        base.OnDisable();
    }

    private void EditarControlesElegidos()
    {
        // A pending notification in the submenu blocks entering edit mode.
        if (!string.IsNullOrEmpty(subMenu.Notificacion))
        {
            return;
        }
        if (OpcionSeleccionada)
        {
            OpcionSeleccionada.Activa = false;
        }
        ControlEventos.enabled = false;
        // The submenu reads this menu's Control while it is active; VolverDeControlesElegidos runs
        // once subMenu.enabled reads false.
        subMenu.Control = Control;
        subMenu.enabled = true;
        subMenu.IndexOpcionSeleccionada = 0;

        StartCoroutine(Mivoro.EsperarFalseYEntonces(
        () => subMenu.enabled,
        VolverDeControlesElegidos));
    }

    private void VolverDeControlesElegidos()
    {
        if (OpcionSeleccionada)
        {
            OpcionSeleccionada.Activa = true;
        }
        ControlEventos.enabled = true;
        subMenu.enabled = false;
    }

    private void Awake()
    {
        if (Canvas)
        {
            Canvas.worldCamera = Camera.main;
        }

        // A pausing player's real control is edited in place, and it is the only entry in
        // controlesPosibles.
        if (MenuPausa.JugadorQuePauso)
        {
            jugadorFake = MenuPausa.JugadorQuePauso;
            controlesPosibles.Add(jugadorFake.Control);
        }
        else
        {
            jugadorFake = new GameObject("Jug Fake").AddComponent<Jugador>();
            jugadorFake.transform.parent = transform;
            jugadorFake.Color = PaletasDeColores.AleatorioJugador;

            // Each control type gets its own component on the fake player, loaded from its saved
            // configuration before it is listed.
            foreach (var t in Controles.tiposDeControles)
            {
                var c = (ControlGenerico)jugadorFake.gameObject.AddComponent(t);
                c.CargarConfiguracion();
                controlesPosibles.Add(c);
            }
            jugadorFake.Control = controlesPosibles[0];
        }

        if (seleccionControl)
        {
            // With a pausing player, the option is a plain button whose display is fixed once to
            // that control's name.
            if (MenuPausa.JugadorQuePauso)
            {
                seleccionControl.Iniciar(() => EditarControlesElegidos());
                seleccionControl.DisplayValor = ControlActualString;
            }
            else
            {
                // Otherwise the option steps through controlesPosibles; the ControlActual setter
                // wraps any value it receives.
                seleccionControl.Iniciar(
                () => ControlActual,
                valor => ControlActual = valor,
                1, // Cambio de a uno
                0, // Minimo
                0, // Maximo
                true, // Permite Circular
                () => ControlActualString);
                seleccionControl.Accion = () => EditarControlesElegidos();
            }
            opciones.Add(seleccionControl);
        }

        if (guardar)
        {
            guardar.Iniciar(() =>
            {
                foreach (var c in controlesPosibles)
                {
                    c.GuardarConfiguracion();
                }
            });
            opciones.Add(guardar);
        }

        if (undo)
        {
            // Undo reloads every control's saved configuration and refreshes the submenu so it
            // shows the reloaded values.
            undo.Iniciar(() =>
            {
                foreach (var c in controlesPosibles)
                {
                    c.CargarConfiguracion();
                }
                subMenu.Actualizar();
            });
            opciones.Add(undo);
        }

        // A rootCount of zero means the reference is a prefab asset rather than a scene object, so
        // it is instantiated under containerSubmenus.
        if (prefabConfigControl.gameObject.scene.rootCount == 0)
        {
            prefabConfigControl = Instantiate(prefabConfigControl, containerSubmenus);
        }
        subMenu = prefabConfigControl;
        // Self-assignment runs the setter, binding control 0 to the fake player and handing it to
        // the submenu.
        ControlActual = ControlActual;

        if (prefabConfigControl.gameObject.scene.rootCount == 0)
        {
            prefabConfigControl = Instantiate(prefabConfigControl, containerSubmenus);
        }
        prefabConfigControl.Jugador = jugadorFake;
    }
}
