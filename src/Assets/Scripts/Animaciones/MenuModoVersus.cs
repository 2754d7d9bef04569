/*
 * Drives the versus-mode picker: the arrows cycle a mode index that is saved in PlayerPrefs, and
 * each change spawns a new splash card while the old one is destroyed and the name and explanation
 * texts fade over. Accepting a mode leads to the world picker, to the multiplayer config menu when
 * no world is chosen yet, or straight to IniciarPartida. While the card's Configuracion flag is
 * set or the world picker is enabled, mode changes are blocked and Volver closes that layer
 * instead of leaving the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuModoVersus : MonoBehaviour
{
    public MenuConfigMultiplayer menuConfigPrefab;
    public MenuMundos menuMundos;
    public Transform padreTarjetas;
    public Traductor.String textoLockeado;
    public Traductor.String textoLockeadoDescripcion;
    public Traductor.String textoComingSoon;
    public Text textoNombre;
    public Text textoExplicacion;
    public Material matModoLockeado;
    public static UnityEvent AlAbrirConfiguracion = new UnityEvent();
    public static UnityEvent AlAceptarSinMundos = new UnityEvent();
    public bool modoSeVeLockeado = true;
    /// <summary>
    /// Static copy of modoSeVeLockeado, set in Awake, so the static SeleccionActual setter knows
    /// whether locked modes count when wrapping.
    /// </summary>
    private static bool modoSeVeLockeado_static = true;
    public float DuracionFadeTexto = 0.15f;
    private Graphic[] graficsAdelante = new Graphic[0];
    /// <summary>
    /// Fallback for PlayerPrefs; the saved key wins whenever it exists, so the selection survives
    /// scene loads.
    /// </summary>
    private static int seleccionActual;
    public static int SeleccionActual
    {
        get
        {
            return seleccionActual = PlayerPrefs.GetInt("MenuModoVersus.seleccionActual", seleccionActual);
        }
        set
        {
            // The double modulo wraps negatives too: with 5 modes, -1 gives ((-1 % 5) + 5) % 5 = 4
            // and 5 gives 0. Locked modes are cycled through only when they are shown.
            if (modoSeVeLockeado_static) seleccionActual = ((value % ModosDeJuego.Q.Modos.Count) + ModosDeJuego.Q.Modos.Count) % ModosDeJuego.Q.Modos.Count;
            else seleccionActual = ((value % ModosDeJuego.CantidadUnlocked) + ModosDeJuego.CantidadUnlocked) % ModosDeJuego.CantidadUnlocked;
            PlayerPrefs.SetInt("MenuModoVersus.seleccionActual", seleccionActual);
        }
    }
    [Header("Animacion Menu")]
    public MenuTarjeta referenciaTarjeta;
    [Header("Botones")]
    public Animator FlechaIzquierda;
    public Animator FlechaDerecha;
    public Animator BotonAceptar;
    public Animator BotonVolver;
    [AnimatorStateString("FlechaIzquierda")]
    public string stateFlechaActiva;
    [AnimatorStateString("BotonAceptar")]
    public string triggerBotonPresionado;
    private MenuTarjeta tarjetaActual;
    private MenuConfigMultiplayer menuConfigAhora;
    private bool confirmacionReset;
    /// <summary>
    /// Without a MenuMundos this is always false.
    /// </summary>
    private bool EligiendoMundos
    {
        get
        {
            return menuMundos ? menuMundos.enabled : false;
        }
        set
        {
            if (menuMundos)
            {
                // Control is not set here directly: Mivoro.EsperarFalseYEntonces gets a condition
                // that is false once enabled equals value, and its delegate gives the picker
                // controlDefault when enabled or null when disabled.
                if (value != menuMundos.enabled) StartCoroutine(Mivoro.EsperarFalseYEntonces(
                    () => menuMundos.enabled != value,
                    delegate
                    {
                        menuMundos.Control = menuMundos.enabled ? menuMundos.controlDefault : null;
                    }
                ));
                menuMundos.enabled = value;
            }
        }
    }
    void Awake()
    {
        modoSeVeLockeado_static = modoSeVeLockeado;
        if (referenciaTarjeta)
        {
            // A scene root count above zero means the reference card lives in the loaded scene
            // rather than being a prefab asset, so it is hidden and only clones are shown.
            if (referenciaTarjeta.gameObject.scene.rootCount > 0) referenciaTarjeta.gameObject.SetActive(false);
        }
    }
    void Start()
    {
        var descriptor = ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado);

        if (textoNombre) textoNombre.text = descriptor.Bloqueado ? textoLockeado : descriptor.Nombre;
        if (textoExplicacion) textoExplicacion.text = descriptor.Bloqueado ? textoLockeadoDescripcion : descriptor.Explicacion;

        if(ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool)PaletasDeColores.IndiceActual = descriptor.paletaMenuMultiplayer;

        if (referenciaTarjeta)
        {
            //hacemos la referencia
            tarjetaActual = Instantiate(referenciaTarjeta, padreTarjetas ? padreTarjetas : transform);
            tarjetaActual.gameObject.SetActive(true);
            tarjetaActual.Contenido = descriptor.SplashScreen;
            if (descriptor.Bloqueado)
            {
                // A locked mode puts the locked material on every Image of its splash content.
                if (matModoLockeado)
                    foreach (var item in tarjetaActual.Contenido.GetComponentsInChildren<Image>())
                        item.material = matModoLockeado;
                tarjetaActual.Locked = true;
            }
        }

        if (menuMundos)
        {
            // With no scene list or a single unlocked world there is nothing to pick, so the
            // picker is hidden and the field nulled; every later menuMundos check then skips the
            // world step.
            if ((Navegacion.ListaDeEscenas ? Navegacion.ListaDeEscenas.MundosDesbloqueadosCount == 1: true))
            {
                menuMundos.gameObject.SetActive(false);
                menuMundos = null;
            }
            else
            {
                // Picker input stays off until EligiendoMundos enables it.
                menuMundos.Control = null;
                menuMundos.AlAceptar.AddListener(IniciarPartida);
            }
        }
            
    }
    private void OnEnable()
    {
        StartCoroutine(FadeTextos());

        // Normalized time 1 puts these animations at their final frame; presses elsewhere replay
        // them from 0.
        if (FlechaIzquierda) FlechaIzquierda.Play(stateFlechaActiva, -1, 1);
        if (FlechaDerecha) FlechaDerecha.Play(stateFlechaActiva, -1, 1);
        if (BotonAceptar) BotonAceptar.Play(triggerBotonPresionado, -1, 1);
        if (BotonVolver) BotonVolver.Play(triggerBotonPresionado, -1, 1);
    }

    IEnumerator FadeTextos()
    {
        List<Text> fades = new List<Text>();

        float alfa = textoNombre.color.a;
        fades.Add(textoNombre);
        fades.Add(textoExplicacion);

        // Disabling the component does not stop its coroutines, so the loop checks enabled itself
        // and OnEnable starts a fresh one.
        while (enabled)
        {
            var descriptor = ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado);            
            Traductor.String actual = descriptor.Bloqueado ? textoLockeado : descriptor.Nombre;
            if (textoNombre.text != actual)
            {
                // Fades at 1/DuracionFadeTexto per real second, ignoring time scale: with 0.15 s
                // at 60 fps each frame removes about 0.11, so 1 reaches 0 in about 9 frames. Texts
                // swap only at zero, then the else branch fades them back in.
                alfa = Mathf.MoveTowards(alfa, 0, Time.unscaledDeltaTime / DuracionFadeTexto);
                if (alfa <= 0)
                {
                    textoNombre.text = actual;
                    if (textoExplicacion) textoExplicacion.text = descriptor.Bloqueado ? textoLockeadoDescripcion : descriptor.Explicacion;
                }
            }
            else
            {
                if (alfa < 1) alfa = Mathf.MoveTowards(alfa, 1, Time.unscaledDeltaTime / DuracionFadeTexto);
            }

            foreach (var texto in fades)
            {
                texto.color = texto.color.ColorAlfa(alfa);
            }

            yield return null;
        }
    }

    public void DoVolver()
    {
        // Back first leaves world selection and clears the card's configuration flag; it returns
        // to the cover only when no card is in configuration.
        if (EligiendoMundos)
            tarjetaActual.Configuracion = EligiendoMundos = false;
        else if (tarjetaActual ? !tarjetaActual.Configuracion : true)
        {
            Transicion.PosIn = BotonVolver.transform.position;
            Navegacion.DoNavegarAPortada();
        }

        if (BotonVolver) BotonVolver.Play(triggerBotonPresionado, -1, 0);

        AudioPool.Play(ConfiguracionShadowBrawlers.AudioMenus.AudioBack);
    }

    public void DoAceptar()
    {
        var descriptor = ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado);   

        if (!tarjetaActual) return;
        // Modes without a Ronda, locked modes, or a mode whose configuration is open cannot be
        // accepted.
        if (descriptor.Ronda == null || descriptor.Bloqueado) 
            return;

        if (tarjetaActual.Configuracion) return;

        AudioPool.Play(ConfiguracionShadowBrawlers.AudioMenus.AudioAccept);
        
        // With a picker, accepting opens it at its first option and waits for its AlAceptar;
        // without one and without selected worlds, the config menu opens its world menu and the
        // method returns before the button animation.
        if (menuMundos)
        {
            if (menuMundos)
            {
                menuMundos.gameObject.SetActive(true);
                menuMundos.IndexOpcionSeleccionada = 0;
            }
            tarjetaActual.Configuracion = EligiendoMundos = true;    
        }

        else if (!Navegacion.HayMundosSeleccionados)
        {
            DoConfigMultiplayer();
            menuConfigPrefab.AbrirMenuMundos();
            return;
        }
        else IniciarPartida();

        if (BotonAceptar) BotonAceptar.Play(triggerBotonPresionado, -1, 0);
    }

    private void IniciarPartida()
    {
        var descriptor = ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado);

        // Reached from DoAceptar, the picker's AlAceptar or the config menu's AlIniciar; with a
        // picker and no world selected it raises AlAceptarSinMundos and aborts.
        if (menuMundos)
        {
            if (!Navegacion.HayMundosSeleccionados)
            {
                AlAceptarSinMundos.Invoke();
                return;
            }
            menuMundos.Control = null;
        }

        Partida.Actual = descriptor;

        Transicion.PosIn = BotonAceptar.transform.position;
        if (string.IsNullOrEmpty(ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado).EscenaDeSeleccion))
            Navegacion.DoNavegarAJoinRoom();
        else
            Navegacion.DoNavegar(ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado).EscenaDeSeleccion, false);

        AudioPool.Play(ConfiguracionShadowBrawlers.AudioMenus.AudioAccept);
    }

    public void DoSiguiente() => Cambiar(true);
    public void DoAnterior() => Cambiar(false);

    void Cambiar(bool der)
    {
        // Mode changes are refused while a sub-menu is open, so the mode cannot change under it.
        if (EligiendoMundos) return;
        if (tarjetaActual ? tarjetaActual.Configuracion : false) return;

        SeleccionActual += der ? 1 : -1;

        Animator porque = der ? FlechaDerecha : FlechaIzquierda;
        if (porque) porque.Play(stateFlechaActiva, -1, 0);
        
        if (referenciaTarjeta)
        {
            var tarjetaAnterior = tarjetaActual;
            tarjetaActual = Instantiate(referenciaTarjeta, padreTarjetas ? padreTarjetas : transform);

            var descriptor = ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado);

            tarjetaActual.Iniciar(descriptor.SplashScreen, der);
            if (descriptor.Bloqueado)
            {
                if (matModoLockeado)
                    foreach (var item in tarjetaActual.Contenido.GetComponentsInChildren<Image>())
                        item.material = matModoLockeado;
                tarjetaActual.Locked = true;
            }

            if (ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool) PaletasDeColores.IndiceActual = descriptor.paletaMenuMultiplayer;

            // The previous card is destroyed only when the new one finishes entering. Invoking its
            // AlTerminarIn first runs its own listener, which destroys the card before it, so fast
            // repeated presses still remove every older card.
            tarjetaActual.AlTerminarIn.AddListener(delegate
            {
                if (tarjetaAnterior)
                {
                    tarjetaAnterior.AlTerminarIn.Invoke();
                    Destroy(tarjetaAnterior.gameObject);
                }
            });
            AudioPool.Play(ConfiguracionShadowBrawlers.AudioMenus.AudioCambioModo);
        }
    }

    IEnumerator AbrirConfiguracion()
    {
        AlAbrirConfiguracion.Invoke();

        if (menuMundos)
            menuMundos.gameObject.SetActive(false);

        if (menuConfigPrefab)
        {
            if (menuConfigPrefab) menuConfigPrefab.GenerarOpciones(ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado).Ronda);
        }
        else yield break; //NO hacer la animacion si no hay algo donde configurar!

        // Configuracion stays true until the config menu reports inactive, which blocks DoAceptar,
        // DoConfigMultiplayer, Cambiar and leaving through DoVolver.
        tarjetaActual.Configuracion = true;
        yield return null;

        if (menuConfigPrefab)
        {
            // The listener is removed after the menu closes so the next opening does not add a
            // second one.
            menuConfigPrefab.AlIniciar.AddListener(IniciarPartida);
            while (menuConfigPrefab.Activo)
                yield return null;
            menuConfigPrefab.AlIniciar.RemoveListener(IniciarPartida);
        }
        
        tarjetaActual.Configuracion = false;
    }

    public void DoConfigMultiplayer()
    {
        var descriptor = ModosDeJuego.Get(SeleccionActual, modoSeVeLockeado);

        if (!tarjetaActual) return;
        if (descriptor.Ronda == null || descriptor.Bloqueado) 
            return;
        
        // The coroutine sets Configuracion before its first yield, so this check stops a second
        // one starting while the first runs.
        if (tarjetaActual.Configuracion) return;
        StartCoroutine(AbrirConfiguracion());
    }
}
