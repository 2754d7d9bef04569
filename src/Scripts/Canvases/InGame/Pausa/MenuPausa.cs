/*
 * Runs the in-game pause menu. The static PausaHabilitada switch creates or destroys a single menu
 * instance from the configuration. While pause is enabled, the ListenerPausa coroutine polls every
 * control for Start or Pausa and assigns the first one it finds to ControlPausa. That assignment
 * calls Activar, which freezes time through TimeManager, tints the UI and shows the options. A
 * control with no player can join through a skin-then-color flow driven by estadoEligePj, the
 * left/right events and the join option. Setting ControlPausa back to null calls Desactivar, and
 * its cleanup waits until the Canvas is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuPausa : MenuGenerico
{
    #region // -- VRAIS & CONSTANTES -- // y metodos estaticos de acceso

    /// <summary>
    /// Raw flag. ListenerPausa loops on this field, so bloquear only gates the PausaHabilitada
    /// property and does not stop the coroutine.
    /// </summary>
    static bool pausaHabilitada;
    public static bool bloquear;
    static MenuPausa currentCanvas;

    public static bool pausado { get; private set; }
    public static bool PausaHabilitada
    {
        get { return pausaHabilitada && !bloquear; }
        set
        {
            pausaHabilitada = value;
            if (pausaHabilitada)
            {
                if (!currentCanvas)
                {
                    // The first enable instantiates the menu, whose Awake starts the listener.
                    // Later enables reuse the existing instance.
                    currentCanvas = Instantiate(ConfiguracionShadowBrawlers.MenuDePausa);
                }
            }
            else
            {
                // Destroying the canvas stops its coroutine, and OnDestroy unsubscribes its event
                // listeners.
                pausado = false;
                if (currentCanvas)
                {
                    Destroy(currentCanvas.gameObject);
                    currentCanvas = null;
                }
            }
        }
    }

    public static bool PausaHabilitadaSinJoin
    {
        get { return PausaHabilitada; }
        set
        {
            PausaHabilitada = value;
            // Marks the menu so that Activar uses the first player instead of matching the pausing
            // control. The getter is checked first because bloquear can leave the property false.
            if (PausaHabilitada) currentCanvas.noJoin = true;
        }
    }

    // para que gui pause reciba el control
    public static Jugador JugadorQuePauso
    {
        get { return currentCanvas ? currentCanvas.jugador : null; }
    }
    public static ControlGenerico ControlQuePauso
    {
        get { return currentCanvas ? currentCanvas.ControlPausa : null; }
    }

    ControlGenerico ControlPausa
    {
        // The pausing control is kept in ControlEventos.Control, not on the instance, so
        // JugadorQuePauso and ControlQuePauso read shared state.
        get { return ControlEventos.Control; }
        set
        {
            // Ignored while pause is disabled or blocked, or when the value is unchanged, so
            // repeated assignments never re-run Activar or Desactivar.
            if (PausaHabilitada && ControlEventos.Control != value)
            {
                ControlEventos.Control = value;

                if (value == null) Desactivar();
                else Activar();
            }
        }
    }

    public static void PausarAutomatico()
    {
        if (PausaHabilitada && currentCanvas)
        {
            // Pauses without a player press by using a child object with an InputTodos component
            // as the pausing control.
            GameObject autoPausaObj = new GameObject("auto control pausa automatica");
            autoPausaObj.transform.parent = currentCanvas.transform;
            var autoPausa = autoPausaObj.AddComponent<InputTodos>();

            var canvas = currentCanvas;
            // Saves noJoin so it can be restored, since PausaHabilitadaSinJoin may already have
            // set it.
            bool noJoinOriginal = canvas.noJoin;
            canvas.noJoin = true;
            canvas.ControlPausa = autoPausa;
            // The coroutine waits on ControlPausa. Once the menu clears it, the coroutine restores
            // noJoin and destroys the helper object.
            canvas.StartCoroutine(Mivoro.EsperarFalseYEntonces(
                () => canvas.ControlPausa,
                () =>
                {
                    canvas.noJoin = noJoinOriginal;
                    Destroy(autoPausaObj);
                })
            );
        }
    }

    #endregion

    // INICIALIZACION 

    void Awake()
    {
        // The component's enabled flag doubles as the menu's visible state and starts off.
        enabled = false;
        if (fondo) fondo.enabled = enabled;
        if (Canvas) Canvas.worldCamera = Camera.main;

        Transicion.AlFadeOut.AddListener(AlFadeOut);

        if (join) join.Iniciar(Joinear);
        // Opening options hides this menu but keeps the background. While menuOpciones exists,
        // ListenerPausa only waits. When the options menu closes, this menu is re-enabled.
        if (options) options.Iniciar(() =>
        {
            enabled = false;
            if (fondo) fondo.enabled = true;
            menuOpciones = Instantiate(opcionesPrefab);
            menuOpciones.controlDefault = Control;
            menuOpciones.AlCerrar.AddListener(() =>
            {
                enabled = true;
                Destroy(menuOpciones.gameObject);
            });
        });

        // Resuming clears the control, which runs Desactivar through the setter.
        if (resume) resume.Iniciar(() => ControlPausa = null);
        if (restart) restart.Iniciar(Partida.Restart);
        if (menu) menu.Iniciar(Menu);

        // Left and right drive skin or color cycling during the join flow. Both listeners are
        // removed in OnDestroy.
        ControlEventos.AlIzquierda.AddListener(JoinIzquierda);
        ControlEventos.AlDerecha.AddListener(JoinDerecha);

        StartCoroutine(ListenerPausa());
    }
    void OnDestroy()
    {
        Transicion.AlFadeOut.RemoveListener(AlFadeOut);
        ControlEventos.AlIzquierda.RemoveListener(JoinIzquierda);
        ControlEventos.AlDerecha.RemoveListener(JoinDerecha);
    }
    private void JoinIzquierda()
    {
        JoinSel(-1);
    }
    private void JoinDerecha()
    {
        JoinSel(1);
    }
    void AlFadeOut()
    {
        PausaHabilitada = false;
    }

    [AnimatorVariable("teamStamp")]
    public string stampOnVari = "activo";

    #region // -- JOIN PERSONAJES --

    PerfilSkin skin;

    public bool TeamStampShow
    {
        // True only when the animator exists, is active and its named bool parameter is set.
        get { return teamStamp && teamStamp.gameObject.activeSelf && !string.IsNullOrEmpty(stampOnVari) && teamStamp.GetBool(stampOnVari); }
        set {
            // Showing activates the object if needed. Hiding only sets the bool to false and
            // leaves the object active.
            if(teamStamp && !teamStamp.gameObject.activeSelf && value)
                teamStamp.gameObject.SetActive(true);

            if (teamStamp && !string.IsNullOrEmpty(stampOnVari))
                teamStamp.SetBool(stampOnVari, value);

        }
    }

    // es feo, pero no hay forma facil de guardar data entre el menu como instancia y su corutina
    private int estadoEligePj = -1;
    /// <summary>
    /// When true, Activar assigns the first player regardless of which control paused.
    /// </summary>
    bool noJoin;
    int skinElegidoIndex;
    int colorElegidoIndex;
    DisponibilidadColorManager dispColManager;
    /// <summary>
    /// State 0 cycles the preview skin. State 1 cycles the color. State -1 does nothing.
    /// </summary>
    void JoinSel(int dir)
    {
        if (estadoEligePj == 0)
        {
            Destroy(skin.gameObject);
            skinElegidoIndex += dir;
            skin = Instantiate(Skin.GetUnlocked(skinElegidoIndex).perfilSkin, containerPerfil);
        }
        else if (estadoEligePj == 1)
        {
            // Releases the current preselection before moving, so only one color stays
            // preselected.
            dispColManager.Deseleccionar(colorElegidoIndex);

            colorElegidoIndex = dispColManager.ColorSiguiente(colorElegidoIndex, dir);
            // Without teams, colors that are already taken are skipped. In team modes, colors may
            // repeat.
            while (dispColManager.Equipos == DescriptorModoJuego.ModoEquipos.SinEquipos && dispColManager.ColorOcupado(colorElegidoIndex))
            {
                colorElegidoIndex = dispColManager.ColorSiguiente(colorElegidoIndex, dir);
            }

            dispColManager.Preseleccionar(colorElegidoIndex);
            skin.Color = PaletasDeColores.Jugador(colorElegidoIndex);
            TeamStampShow = dispColManager.ColorTeam(colorElegidoIndex);
        }
    }
    /// <summary>
    /// Three presses of join step through the states: -1 shows a random skin, 0 picks a color, and
    /// 1 confirms if the color can be taken.
    /// </summary>
    void Joinear()
    {
        if (estadoEligePj == -1)
        {
            estadoEligePj = 0;
            // Random.Range with ints excludes the maximum, so the index runs from 0 to
            // CountUnlocked - 1.
            skinElegidoIndex = Random.Range(0, Skin.CountUnlocked);
            skin = Instantiate(Skin.GetUnlocked(skinElegidoIndex).perfilSkin, containerPerfil);
        }
        else if (estadoEligePj == 0)
        {
            estadoEligePj = 1;
            // Built once per menu instance and seeded with the existing players' colors. Later
            // joins are added through Ocupar, so occupancy accumulates across pauses.
            if(dispColManager == null)
            {
                dispColManager = new DisponibilidadColorManager();
                foreach (var jugador in Jugador.Todes)
                    dispColManager.Ocupar((int)jugador.Color);
            }

            colorElegidoIndex = dispColManager.PrimerColorLibre();

            while (dispColManager.Equipos == DescriptorModoJuego.ModoEquipos.SinEquipos && dispColManager.ColorOcupado(colorElegidoIndex))
                colorElegidoIndex = dispColManager.ColorSiguiente(colorElegidoIndex, 1);

            skin.Color = PaletasDeColores.Jugador(colorElegidoIndex);
            dispColManager.Preseleccionar(colorElegidoIndex);
            TeamStampShow = dispColManager.ColorTeam(colorElegidoIndex);
        }
        else if (estadoEligePj == 1 && dispColManager.ColorOcupable(colorElegidoIndex))
        {
            dispColManager.Ocupar(colorElegidoIndex);
            // The control is passed to the join before it is cleared on the next line, so this
            // order matters.
            Partida.JoinJugador(ControlPausa, Skin.GetUnlocked(skinElegidoIndex), colorElegidoIndex);
            ControlPausa = null;
        }
    }
    /// <summary>
    /// Steps back one state. From 1 it resets the preview to Luz and releases the color. From 0 it
    /// destroys the preview.
    /// </summary>
    void JoinearUndo()
    {
        if (estadoEligePj == 0)
        {
            estadoEligePj = -1;
            Destroy(skin.gameObject);
        }
        else if (estadoEligePj == 1)
        {
            estadoEligePj = 0;
            skin.Color = PaletasDeColores.Luz;
            TeamStampShow = false;
            dispColManager.Deseleccionar(colorElegidoIndex);
        }
    }
    #endregion
    void Menu()
    {
        // Only acts while paused.
        if (pausado)
        {
            Navegacion.DoNavegarAPortada();
            Partida.Cerrar();
        }
    }

 

    // -- APARICION

    public EstadoTiempo tiempoPausa;
    float previoTimeScale = 1f;

    void Activar()
    {
        if (!pausado)
        {
            // Logs the problem but carries on.
            if (!ControlPausa) Debug.LogError("Pausa sincontrol que pause");

            // Without noJoin, the player owning the pausing control is used. If there is none,
            // jugador stays null and the join option is offered.
            if(noJoin)
                jugador = Jugador.Todes[0];
            else
            {
                jugador = null;
                foreach (var j in Jugador.Todes)
                {
                    if (j.Control == ControlPausa) jugador = j;
                }
            }

            foreach (var image in colorear) image.color = jugador ? jugador.Color : PaletasDeColores.Luz;
            foreach (Text text in colorearText) text.color = jugador ? jugador.Color : PaletasDeColores.Luz;


            // Options are added in this order: menu, resume, then restart and options for a
            // player, or join for a control without one.
            ActivarOpcion(menu);
            ActivarOpcion(resume);

            if (jugador)
            {
                // Restart appears only when there is a current match or a single-player mode
                // object.
                if(Partida.Actual || FindObjectOfType<ModoSinglePlayer>())
                    ActivarOpcion(restart);
                if (opcionesPrefab)
                    ActivarOpcion(options);
                if(containerPerfil)
                {
                    skin = Instantiate(jugador.Skin.perfilSkin, containerPerfil);
                    skin.Color = jugador.Color;
                }
            }
            else if (Partida.Actual)
            {
                ActivarOpcion(join);
            }

            OrdenarMenu(true);

            pausado = enabled = true;
            if (fondo) fondo.enabled = enabled;


            // Pushes a zero time-scale state, which Desactivar later marks as interrupted. Music
            // slowdown is the reciprocal of the config value, so a config of 4 gives 0.25.
            tiempoPausa = new EstadoTiempo(0f, "Pausa");
            TimeManager.Add(tiempoPausa);
            TimeManager.slowDownSFX = downscaleSFX;
            TimeManager.slowDownMusic = 1f / ConfiguracionShadowBrawlers.TimeManagerConfig.slowDownMusic;

            TeamStampShow = false;
        }
    }

    // DESAPARICION

    void Desactivar()
    {
        if (pausado)
        {
            // por prolijidad y por si de alguna manera quedan reactivadas
            foreach (var item in opciones)
            {
                item.enabled = false;
            }

            enabled = false;
            if (fondo) fondo.enabled = enabled;

            // Cleanup waits until the Canvas is disabled. Until then pausado stays true, so
            // ListenerPausa cannot start a new pause in the meantime.
            StartCoroutine(Mivoro.EsperarFalseYEntonces(
                () => Canvas.enabled,
                () =>
                {
                    // sino hay quilombo con los triggers entre peluqueria y join
                    bloquear = false;
                    // Resets the join flow so the next pause starts at -1.
                    estadoEligePj = -1;

                    tiempoPausa.Interrumpido = true;
                    pausado = false;
                    foreach (var item in opciones) item.gameObject.SetActive(false);
                    if (skin) Destroy(skin.gameObject);

                    // Cleared so that the next Activar rebuilds the list from scratch.
                    opciones.Clear();
                }));
        }
    }
    void ActivarOpcion(TemplateOpcion opc)
    {
        if (opc)
        {
            opc.gameObject.SetActive(true);
            opciones.Add(opc);
            // Each option starts unselected.
            opc.Activa = false;
        }
    }

    #region MI MIERDITA

    /// <summary>
    /// Passed to TimeManager.slowDownSFX while paused.
    /// </summary>
    [Range(0f, 1f)]
    public float downscaleSFX;
    public MenuOpciones opcionesPrefab;
    public RectTransform containerPerfil;
    public TemplateOpcion join;
    public TemplateOpcion options;
    public TemplateOpcion restart;
    public TemplateOpcion menu;
    public TemplateOpcion resume;
    public Animator teamStamp;
    public Text textNoTeams;
    // cosos de los cuales necesito el color
    [Header("Misc")]
    public Image[] colorear;
    public Text[] colorearText;
    public Image fondo;


    Jugador jugador;
    MenuOpciones menuOpciones;

    #endregion

    #region // -- CONTROL DE CCAPTURA INPUTS PARA PAUSA


    // entro en pausa si typo tiene start o pausa tocado
    // en pausa:
    // opc elegida
    // volver || pausa
    System.Collections.IEnumerator ListenerPausa()
    {
        while (pausaHabilitada)
        {
            if (pausado)
            {
                // While the options submenu is open, input here is not processed.
                if (menuOpciones)
                {
                    yield return null;
                }
                else if (ControlPausa)
                {
                    // If the join option lost its selection, two undos return to -1 from either
                    // state. Volver steps back one state.
                    if (estadoEligePj != -1)
                    {
                        if (!join.Activa)
                        {
                            JoinearUndo();
                            JoinearUndo();
                        }
                        else if (ControlPausa.Volver)
                            JoinearUndo();
                    }
                    else if (ControlPausa.Volver || ControlPausa.Pausa)
                    {
                        // Outside the join flow, back or pause closes the menu.
                        ControlPausa = null;
                    }
                }
            }
            else
            {
                // The first control in the list pressing Start or Pausa wins. The setter ignores
                // it while pause is blocked.
                foreach (ControlGenerico typo in Controles.Todos)
                {
                    if (typo.Start || typo.Pausa)
                    {
                        ControlPausa = typo;

                        break;
                    }
                }
            }
            yield return null;
        }
    }
    #endregion
}
