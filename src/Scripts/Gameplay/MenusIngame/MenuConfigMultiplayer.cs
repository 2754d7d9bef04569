/*
 * Builds and runs the in-game multiplayer configuration menu for a ControlRonda. GenerarOpciones
 * clears the previous entries and rebuilds the option list: the fixed serialized buttons, two
 * cloned checkboxes, the round's own options, and then Reset and Volver. From this menu, the
 * worlds submenu can be opened through AbrirMenu. While that submenu is open, this menu is
 * disabled and the title shows sMundos; CerrarOtroMenu reverses both. Activo is true only between
 * a finished GenerarOpciones and either starting a match or Volver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuConfigMultiplayer : MenuGenerico
{
    public MenuMundos menuMundos;
    public TemplateOpcion botonMenuMundos;
    public TemplateOpcion botonVolver;
    public TemplateOpcion botonIniciar;
    public TemplateOpcion botonTilde;
    public TemplateOpcion botonReset;
    [Header("Titulo")]
    public Text textTituloConfig;
    public Animator animatorTituloConfig;
    [AnimatorStateString(nameof(textTituloConfig))]
    public string animacionTituloConfig;
    public MenuAvisoConfirmar menuConfirmarReplay;

    /// <summary>
    /// Fired by Volver after the menu disables itself and before base.Volver runs.
    /// </summary>
    public UnityEvent AlCerrar;

    /// <summary>
    /// Fired by the start button when worlds are selected, and also forwarded from
    /// menuMundos.AlAceptar, which is wired in Awake.
    /// </summary>
    public UnityEvent AlIniciar;

    public Traductor.String sConfiguracion = "Configuracion";
    public Traductor.String sMundos = "Mundos";
    public Traductor.String sLobby = "Show lobby";
    public Traductor.String sReplay = "Replay";
    /// <summary>
    /// Set to false after the first GenerarOpciones, so RecalcularRectScroll runs once per
    /// instance.
    /// </summary>
    bool genRect = true;
    /// <summary>
    /// Submenu that is currently open, or null; AbrirMenu and CerrarOtroMenu keep this menu's
    /// enabled state opposite to it.
    /// </summary>
    private MenuGenerico menuAbierto;
    public bool Activo { get; private set; }

    private void Awake()
    {
        if (Canvas)
        {
            Canvas.worldCamera = Camera.main;
        }
        if (menuMundos)
        {
            // Accepting in the worlds menu starts the match directly, but unlike the start button
            // it does not clear Activo.
            menuMundos.AlAceptar.AddListener(AlIniciar.Invoke);
        }
        if (textTituloConfig)
        {
            textTituloConfig.text = sConfiguracion;
        }
        if (animatorTituloConfig && !string.IsNullOrEmpty(animacionTituloConfig))
        {
            animatorTituloConfig.Play(animacionTituloConfig, -1, 0);
        }
    }

    /// <summary>
    /// Can be called repeatedly, because every call first clears and rebuilds the option list; a
    /// null round leaves the menu untouched.
    /// </summary>
    public void GenerarOpciones(ControlRonda ronda)
    {
        if (ronda == null)
        {
            return;
        }
        if (genRect)
        {
            RecalcularRectScroll();
            genRect = false;
        }

        if (textTituloConfig)
        {
            textTituloConfig.text = sConfiguracion;
        }
        if (animatorTituloConfig && !string.IsNullOrEmpty(animacionTituloConfig))
        {
            animatorTituloConfig.Play(animacionTituloConfig, -1, 0);
        }

        // Detaches Volver from AlConfig until the config input reads false, so the held input
        // cannot close the menu as soon as it is built.
        StartCoroutine(DelayedAlConfigCierra());

        Clear();

        if (botonIniciar)
        {
            botonIniciar.Iniciar(() =>
            {
                // With no worlds chosen, the start button opens the worlds menu instead of
                // starting.
                if (Navegacion.HayMundosSeleccionados)
                {
                    Activo = false;
                    AlIniciar.Invoke();
                }
                else
                {
                    AbrirMenuMundos();
                }
            });
            opciones.Add(botonIniciar);
        }
        if (botonMenuMundos)
        {
            botonMenuMundos.Iniciar(() =>
            {
                AbrirMenu(menuMundos);
            });
            opciones.Add(botonMenuMundos);

        }
        // botonTilde is only a template: two clones become the Lobby and Replay checkboxes, and
        // Clear destroys them on the next rebuild.
        if (botonTilde)
        {
            TemplateOpcion _botonTilde = Instantiate(botonTilde, transform);
            _botonTilde.Iniciar(
            () =>
            {
                // Inverted mapping: the box is checked when the precombat lobby is enabled, so
                // unchecking it sets PrecombateDeshabilitado to true.
                return ConfiguracionShadowBrawlers.PrecombateDeshabilitado == false;
            },
            valor =>
            {
                ConfiguracionShadowBrawlers.PrecombateDeshabilitado = valor == false;
            });
            _botonTilde.Nombre = sLobby;
            opciones.Add(_botonTilde);

            TemplateOpcion _botonTildeReplay = Instantiate(botonTilde, transform);
            _botonTildeReplay.Iniciar(
            () =>
            {
                return ConfiguracionShadowBrawlers.ReplayActivo;
            },
            SetReplayActivoConWarning);
            _botonTildeReplay.Nombre = sReplay;
            opciones.Add(_botonTildeReplay);
        }

        // The round's own options are inserted between the fixed top buttons and Reset/Volver;
        // their objects are destroyed by the next Clear.
        var lista = ronda.IniciarMenuConfigurable(transform);
        opciones.AddRange(lista);

        if (botonReset)
        {
            // Moving the object to the end of the hierarchy keeps Reset and then Volver below the
            // round's options that were just instantiated.
            botonReset.transform.SetAsLastSibling();
            botonReset.Iniciar(() =>
            {
                ronda.ReiniciarConfig();
                Actualizar();
            });
            opciones.Add(botonReset);
        }
        if (botonVolver)
        {
            botonVolver.transform.SetAsLastSibling();
            botonVolver.Iniciar(() =>
            {
                Volver();
            });
            opciones.Add(botonVolver);
        }

        // Drops a dotted prefix from each name, keeping the second segment: "Ronda.Vidas" becomes
        // "Vidas", and "a.b.c" becomes "b".
        foreach (var op in opciones)
        {
            if (op.Nombre.IndexOf('.') != -1)
            {
                op.Nombre = op.Nombre.Split('.')[1];
            }
        }

        OrdenarMenu(true);
        ActualizarLayout();
        IndexOpcionSeleccionada = 0;
        enabled = true;
        Activo = true;
    }

    /// <summary>
    /// When the value is turned on and the confirmation has not been shown yet, the value is not
    /// applied here; the popup's answer sets ReplayActivo instead.
    /// </summary>
    private void SetReplayActivoConWarning(bool valor)
    {
        if (valor && menuConfirmarReplay && MenuAvisoConfirmar.NoFueMostrado(menuConfirmarReplay))
        {
            var _menuConfirmarReplay = Instantiate(menuConfirmarReplay);
            // The popup cannot be dismissed without choosing, so the AlElegir handler always runs
            // and re-enables ControlEventos.
            PopUpGenerico.Desbloquear(_menuConfirmarReplay.PopUp).cerrable = false;
            _menuConfirmarReplay.volverCierra = false;
            _menuConfirmarReplay.AlElegir.AddListener(
                resultado =>
                {
                    ConfiguracionShadowBrawlers.ReplayActivo = resultado;
                    ControlEventos.enabled = true;
                    Actualizar();
                });
            // Input to this menu stays off until the popup answers.
            ControlEventos.enabled = false;
        }
        else
        {
            ConfiguracionShadowBrawlers.ReplayActivo = valor;
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift the entries that are still unvisited; the
    /// serialized buttons are reused and only unlinked, while every other entry is destroyed.
    /// </summary>
    public void Clear()
    {
        for (int x = opciones.Count - 1; x >= 0; x--)
        {
            var op = opciones[x];
            opciones.RemoveAt(x);

            if (op != botonMenuMundos && op != botonIniciar && op != botonVolver && op != botonReset && op != botonTilde)
            {
                Destroy(op.gameObject);
            }
        }
    }

    /// <summary>
    /// Removing the listener before adding it back keeps exactly one Volver subscription across
    /// repeated GenerarOpciones calls. The wait ends when Config is false or any reference in the
    /// chain is gone.
    /// </summary>
    IEnumerator DelayedAlConfigCierra()
    {
        if (ControlEventos)
        {
            ControlEventos.AlConfig.RemoveListener(Volver);

            while (ControlEventos && ControlEventos.Control && ControlEventos.Control.Config)
            {
                yield return null;
            }

            ControlEventos.AlConfig.AddListener(Volver);
        }
    }

    void ReiniciarValores()
    {
    }

    public void AbrirMenuMundos()
    {
        AbrirMenu(menuMundos);
    }

    /// <summary>
    /// Only one submenu is open at a time; an open one is closed before the new one is shown.
    /// </summary>
    private void AbrirMenu(MenuGenerico menu)
    {
        if (menuAbierto)
        {
            CerrarOtroMenu(menuAbierto);
        }
        menuAbierto = menu;

        // The submenu inherits this menu's camera and, when set, its controlDefault, so it renders
        // and reads input the same way.
        if (menuAbierto.Canvas && Canvas)
        {
            menuAbierto.Canvas.worldCamera = Canvas.worldCamera;
        }
        if (controlDefault)
        {
            menuAbierto.controlDefault = controlDefault;
        }
        enabled = false;
        menuAbierto.enabled = true;

        if (textTituloConfig)
        {
            textTituloConfig.text = sMundos;
        }
        if (animatorTituloConfig && !string.IsNullOrEmpty(animacionTituloConfig))
        {
            animatorTituloConfig.Play(animacionTituloConfig, -1, 0);
        }

        // The condition reads false once the submenu disables itself or menuAbierto is cleared;
        // the callback then restores this menu.
        StartCoroutine(Mivoro.EsperarFalseYEntonces(() => menuAbierto ? menuAbierto.enabled : false, () =>
        {
            if (menuAbierto)
            {
                CerrarOtroMenu(menuAbierto);
            }
        }));
    }

    /// <summary>
    /// Restores the configuration title and hands control back from the given submenu to this menu.
    /// </summary>
    private void CerrarOtroMenu(MenuGenerico cerrando)
    {
        if (textTituloConfig)
        {
            textTituloConfig.text = sConfiguracion;
        }
        if (animatorTituloConfig && !string.IsNullOrEmpty(animacionTituloConfig))
        {
            animatorTituloConfig.Play(animacionTituloConfig, -1, 0);
        }

        cerrando.enabled = false;
        enabled = true;
        menuAbierto = null;
    }

    public override void Volver()
    {
        // A disabled menu ignores Volver, so an AlConfig press while a submenu is open does not
        // close the whole menu.
        if (this.enabled == false)
        {
            return;
        }
        enabled = false;
        Activo = false;
        AlCerrar.Invoke();
        base.Volver();
    }
}
