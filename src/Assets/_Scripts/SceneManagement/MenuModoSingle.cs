/*
 * Runs the single-player level select as three steps on one screen: a level, then a skin, then a
 * color when colorSeElije is set. A null skinActual marks the level step and eligiendoColor marks
 * the color step; DoAceptar moves forward, DoVolver moves back, and DoSiguiente and DoAnterior
 * change the value of whichever step is active. The level index lives in
 * ModoSinglePlayer.EscenaActual, while the skin and color indices are kept in PlayerPrefs so they
 * persist between sessions. The last accept creates a Jugador with the chosen skin and color,
 * navigates to the level and raises AlComenzarPartida. FadeTextos runs while enabled and
 * cross-fades the level and character names whenever their targets change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuModoSingle : MonoBehaviour
{
    /// <summary>
    /// Cached copies of the PlayerPrefs values; each getter reads the saved value with the cache as
    /// fallback.
    /// </summary>
    private int seleccionSkinActual = 0;
    private int seleccionColorActual = 0;

#region Punteros y variables

    public ModoSinglePlayer modo;
    public Transform padreTarjetas;
    public Text textoNombre;
    public Text textoPersonaje;
    public MenuTarjeta referenciaTarjeta;
    public Animator animatorMenu;
    [AnimatorVariable("animatorMenu")]
    public string bMenuSelSkin;

    [Header("Botones")]
    public Animator FlechaIzquierda;
    public Animator FlechaDerecha;
    public Animator BotonAceptar;
    public Animator BotonVolver;
    [AnimatorStateString("FlechaIzquierda")]
    public string stateFlechaActiva;
    [AnimatorStateString("BotonAceptar")]
    public string stateBotonActiva;

    [Header("Medallas")]
    public Animator medallaCompletado;
    public Animator medallaInvisible;
    public Animator medallaCodicia;
    public Animator medallaTiempo;
    public Text tiempo;
    [AnimatorVariable("medallaCompletado")]
    public string iNivelLogro;

    [Header("Skin")]
    public bool abreEspacioParaSkin = false;
    public bool colorSeElije = false;
    public bool muestraSkinWin = false;
    public Transform padrePerfilSkin;
    [AnimatorVariable("animatorMenu")]
    public string tCambiarSkin;

    /// <summary>
    /// Card showing the selected level's preview; replaced on each level change.
    /// </summary>
    private MenuTarjeta tarjetaActual;

    /// <summary>
    /// Null during the level step; set on the first accept and cleared when going back from the
    /// skin step.
    /// </summary>
    [NonSerialized]
    private Skin skinActual;
    private PerfilSkin perfilSkin;

    /// <summary>
    /// True only during the color step, which DoAceptar opens only when colorSeElije is set.
    /// </summary>
    private bool eligiendoColor = false;

    public float DuracionFadeTexto = 0.15f;

    public Traductor.String textoLocked = "Locked";
    
    #endregion

#region Propiedades
    
    /// <summary>
    /// Level 0 is never locked; level n stays locked until level n-1 is completed, so selecting 3
    /// needs GetSingleCompleted(2).
    /// </summary>
    public bool ActualLockeado
    {
        get
        {
            return SeleccionActual != 0 && !ModoSinglePlayer.GetSingleCompleted(SeleccionActual - 1);
        }
    }

    public int SeleccionActual
    {
        get
        {
            return ModoSinglePlayer.EscenaActual;
        }
        set
        {
            ModoSinglePlayer.EscenaActual = value;
        }
    }

    public NivelSinglePlayer EscenaActual
    {
        get
        {
            return Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(SeleccionActual);
        }
    }

    public Mundo StageActual
    {
        get
        {
            return Navegacion.ListaDeEscenas.GetStageSinglePlayer(SeleccionActual);
        }
    }

    public string prefijoNivel = "niveles/";

    public bool cambiarColorTexto = true;

    /// <summary>
    /// Locked levels show textoLocked; others look up a translation by the prefix plus the
    /// lowercase scene file name, so a level path ending in Level01.unity gives the key
    /// niveles/level01.
    /// </summary>
    public string NombreSeleccion
    {
        get
        {
            if (ActualLockeado)
            {
                return textoLocked;
            }
            else
            {
                string nombreEscenaActual = System.IO.Path.GetFileNameWithoutExtension(EscenaActual.nivel).ToLower();
                return Traductor.Actual[prefijoNivel + nombreEscenaActual];
            }
        }
    }

    public int SeleccionSkinActual
    {
        get
        {
            // The read also refreshes the cache, so a missing key keeps the last known value.
            return seleccionSkinActual = PlayerPrefs.GetInt("MenuModoSingle.seleccionSkinActual", seleccionSkinActual);
        }
        set
        {
            // Wraps in both directions: with 4 unlocked skins, -1 becomes 3 and 4 becomes 0.
            seleccionSkinActual = ((value % Skin.CountUnlocked) + Skin.CountUnlocked) % Skin.CountUnlocked;
            PlayerPrefs.SetInt("MenuModoSingle.seleccionSkinActual", seleccionSkinActual);
        }
    }
    
    public int SeleccionColorActual
    {
        get
        {
            return seleccionColorActual = PlayerPrefs.GetInt("MenuModoSingle.seleccionColorActual", seleccionColorActual);
        }
        set
        {
            // Wraps the same way over the player palette count, so stepping left from 0 reaches
            // the last color.
            seleccionColorActual = ((value % PaletasDeColores.JugadorCount) + PaletasDeColores.JugadorCount) % PaletasDeColores.JugadorCount;
            PlayerPrefs.SetInt("MenuModoSingle.seleccionColorActual", seleccionColorActual);
        }
    }


    
#endregion
    
    void Awake()
    {
        // Writes the current level index back through its setter once at startup.
        SeleccionActual = SeleccionActual;
        if (referenciaTarjeta)
        {
            // A template placed in the scene belongs to a loaded scene with roots and is hidden,
            // since only its clones are shown; a prefab asset has no loaded scene and is left
            // alone.
            if (referenciaTarjeta.gameObject.scene.rootCount > 0)
            {
                referenciaTarjeta.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        if (textoNombre)
        {
            textoNombre.text = NombreSeleccion;
        }
        if (referenciaTarjeta)
        {
            // The clone goes under padreTarjetas, or under this object if that is unset.
            tarjetaActual = Instantiate(referenciaTarjeta,
                padreTarjetas ? padreTarjetas : transform);
            tarjetaActual.gameObject.SetActive(true);
            tarjetaActual.Sprite = EscenaActual.vistaPrevia;

            if (ActualLockeado)
            {
                tarjetaActual.Locked = true;
            }
        }


        ActualizarMedallas();
        // The level's first palette becomes current only when it lists any palettes and palette
        // cycling is on; CambiarStage applies the same rule.
        if (StageActual.paletas.Length > 0 && ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool)
        {
            PaletasDeColores.IndiceActual = StageActual.paletas[0];
        }
    }

    /// <summary>
    /// Each medal animator gets 0, 1 or 2: one for the medal's own flag plus one for perfect, so a
    /// completed and perfect save sets the completion medal to 2. Nothing is set when iNivelLogro
    /// is empty.
    /// </summary>
    private void ActualizarMedallas()
    {
        var saveActual = ModoSinglePlayer.GetSave(SeleccionActual);
        if (!String.IsNullOrEmpty(iNivelLogro))
        {
            NivelSinglePlayer niv = EscenaActual;
            if (medallaCompletado)
            {
                medallaCompletado.SetInteger(iNivelLogro, (saveActual.completado ? 1 : 0) + (saveActual.perfecto ? 1 : 0));
            }
            if (medallaTiempo)
            {
                medallaTiempo.SetInteger(iNivelLogro, (saveActual.aTiempo ? 1 : 0) + (saveActual.perfecto ? 1 : 0));
            }
            if (medallaCodicia)
            {
                // The greed medal appears only on levels with gemas, and the invisible medal only
                // on levels with visiones.
                if (niv.gemas)
                {
                    medallaCodicia.gameObject.SetActive(true);
                    medallaCodicia.SetInteger(iNivelLogro, (saveActual.codicia ? 1 : 0) + (saveActual.perfecto ? 1 : 0));
                }
                else
                {
                    medallaCodicia.gameObject.SetActive(false);
                }
            }
            if (medallaInvisible)
            {
                if (niv.visiones)
                {
                    medallaInvisible.gameObject.SetActive(true);
                    medallaInvisible.SetInteger(iNivelLogro, (saveActual.invisible ? 1 : 0) + (saveActual.perfecto ? 1 : 0));
                }
                else
                {
                    medallaInvisible.gameObject.SetActive(false);
                }
            }
            if (tiempo)
            {
                // The best time shows only for completed levels with a positive time; with
                // formatorTiempo 00.00, 7.5 becomes 07.50.
                if (saveActual.tiempo > 0 && saveActual.completado)
                {
                    tiempo.gameObject.SetActive(true);
                    tiempo.text = saveActual.tiempo.ToString(formatorTiempo);
                }
                else
                {
                    tiempo.gameObject.SetActive(false);
                }
            }
        }
    }

    public string formatorTiempo = "00.00";

    private void OnEnable()
    {
        // Starting the fade here and stopping it in OnDisable ties it to this component being
        // enabled. Buttons play at normalized time 1, the end of their active state, so they
        // appear settled; presses replay them from 0.
        StartCoroutine(FadeTextos());
        if (FlechaIzquierda)
        {
            FlechaIzquierda.Play(stateFlechaActiva, -1, 1);
        }

        if (FlechaDerecha)
        {
            FlechaDerecha.Play(stateFlechaActiva, -1, 1);
        }

        if (BotonAceptar)
        {
            BotonAceptar.Play(stateBotonActiva, -1, 1);
        }

        if (BotonVolver)
        {
            BotonVolver.Play(stateBotonActiva, -1, 1);
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Uses unscaled time, so it keeps running when the time scale is 0. When a label's text
    /// differs from its target, its alpha falls toward 0 at 1/DuracionFadeTexto per second, the
    /// text is swapped at 0, and the alpha rises back to 1; with 0.15 the swap happens within 0.15
    /// s and the label is fully shown 0.15 s later. textoNombre must be assigned, as it is used
    /// without a check.
    /// </summary>
    private IEnumerator FadeTextos()
    {
        List<Text> fades = new List<Text>();
        float alfaNombreStage = textoNombre.color.a;
        // The character label starts invisible, so its first name fades in.
        float alfaCharacter = 0;
        if (textoPersonaje)
            textoPersonaje.color = textoPersonaje.color.ColorAlfa(0);
        fades.Add(textoNombre);
        while (enabled)
        {
            if (textoPersonaje && skinActual != null)
            {
                if (textoPersonaje.text != skinActual.NombreVisible)
                {
                    alfaCharacter = Mathf.MoveTowards(alfaCharacter, 0, Time.unscaledDeltaTime / DuracionFadeTexto);
                    if (alfaCharacter <= 0)
                        textoPersonaje.text = skinActual.NombreVisible;
                }
                else if (alfaCharacter < 1)
                {
                    alfaCharacter = Mathf.MoveTowards(alfaCharacter, 1, Time.unscaledDeltaTime / DuracionFadeTexto);
                }
                textoPersonaje.color = textoPersonaje.color.ColorAlfa(alfaCharacter);
            }

            if (textoNombre.text != NombreSeleccion)
            {
                alfaNombreStage = Mathf.MoveTowards(alfaNombreStage, 0, Time.unscaledDeltaTime / DuracionFadeTexto);
                if (alfaNombreStage <= 0)
                    textoNombre.text = NombreSeleccion;
            }
            else if (alfaNombreStage < 1)
            {
                alfaNombreStage = Mathf.MoveTowards(alfaNombreStage, 1, Time.unscaledDeltaTime / DuracionFadeTexto);
            }
            foreach (var texto in fades)
            {
                texto.color = texto.color.ColorAlfa(alfaNombreStage);
            }

            yield return null;
        }
    }
    
    /// <summary>
    /// From the level step it goes to the title screen; from the color step it returns to skin
    /// selection and resets the label and profile to scenario palette colors; from the skin step it
    /// returns to level selection by clearing skinActual.
    /// </summary>
    public void DoVolver()
    {
        if(skinActual == null)
        {
            Navegacion.DoNavegarAPortada();
            if (BotonVolver)
            {
                BotonVolver.Play(stateBotonActiva, -1, 0);
            }
        }
        else if(eligiendoColor)
        {
            eligiendoColor = false;
            if (textoPersonaje)
                textoPersonaje.color = PaletasDeColores.Escenario(0);
            if (perfilSkin)
            {
                perfilSkin.Color = PaletasDeColores.Escenario(PaletasDeColores.EscenarioCount - 1);
                perfilSkin.Estado = PerfilSkin.EstadoPerfil.Select;
            }
        }
        else
        {
            if (tarjetaActual && abreEspacioParaSkin)
                tarjetaActual.Configuracion = false;
            animatorMenu.SetBool(bMenuSelSkin, false);
            skinActual = null;
        }
    }
    
    /// <summary>
    /// Raised with the chosen level index when a run is started from this menu.
    /// </summary>
    public static UnityEventInt AlComenzarPartida = new UnityEventInt();
    
    /// <summary>
    /// Ignored without a card, while disabled, or on a locked level. The first accept loads the
    /// saved skin and shows its profile; the next either starts the level or, when colorSeElije is
    /// set and the color step is not open yet, opens that step.
    /// </summary>
    public void DoAceptar()
    {
        if(!tarjetaActual || !enabled)
            return;
        if (ActualLockeado)
        {
            return;
        }
        if(skinActual == null)
        {
            skinActual = Skin.GetUnlocked(SeleccionSkinActual);
            if (perfilSkin)
                Destroy(perfilSkin.gameObject);
            perfilSkin = Instantiate(skinActual.perfilSkin, padrePerfilSkin);
            if (tarjetaActual && abreEspacioParaSkin)
                tarjetaActual.Configuracion = true;
            animatorMenu.SetBool(bMenuSelSkin, true);
            animatorMenu.SetTrigger(tCambiarSkin);
        }
        else if (eligiendoColor || !colorSeElije)
        {
            if (!colorSeElije)
            {
                SeleccionColorActual = PaletasDeColores.AleatorioJugador;
            }
            if (perfilSkin && muestraSkinWin)
                perfilSkin.Estado = PerfilSkin.EstadoPerfil.Gana;
            if (modo)
            {
                // A prefab asset is instantiated fresh; an object already in a loaded scene is
                // just activated.
                if (modo.gameObject.scene.rootCount == 0)
                {
                    Instantiate(modo);
                }
                else
                {
                    modo.gameObject.SetActive(true);
                }
            }
            // The player is a new object with an InputTodos control, on team 0, wearing the chosen
            // skin.
            Jugador jug = new GameObject("Jugador Single Player").AddComponent<Jugador>();
            jug.Color = (ColorIndexado)(colorSeElije ? SeleccionColorActual : PaletasDeColores.AleatorioJugador);
            jug.Control = jug.gameObject.AddComponent<InputTodos>();
            jug.Skin = skinActual;
            jug.Equipo = 0;
            Navegacion.DoNavegar(EscenaActual, false);
            AlComenzarPartida.Invoke(SeleccionActual);
            // Disabling makes later DoAceptar calls return early, so the level cannot start twice.
            enabled = false;
            if (BotonAceptar)
            {
                BotonAceptar.Play(stateBotonActiva, -1, 0);
            }
        }
        else
        {
            eligiendoColor = true;
            if (perfilSkin)
            {
                perfilSkin.Color = PaletasDeColores.Jugador(SeleccionColorActual);
                if (muestraSkinWin)
                    perfilSkin.Estado = PerfilSkin.EstadoPerfil.Gana;
            }
            if (textoPersonaje && cambiarColorTexto)
            {
                textoPersonaje.color = perfilSkin.Color;
            }
        }
    }
    
    public void DoSiguiente()
    {
        // The arrows act on the active step: color first, then level when no skin is chosen,
        // otherwise skin.
        if(eligiendoColor)
            CambiarColor(true);
        else if(skinActual == null)
            CambiarStage(true);
        else
            CambiarSkin(true);
    }
    public void DoAnterior()
    {
        if(eligiendoColor)
            CambiarColor(false);
        else if(skinActual == null)
            CambiarStage(false);
        else
            CambiarSkin(false);
    }

    private void CambiarColor(bool der)
    {
        // The setter wraps the index, so stepping left from 0 lands on the last color.
        SeleccionColorActual = SeleccionColorActual + (der ? 1 : -1);
        Animator boton = der ? FlechaDerecha : FlechaIzquierda;
        if (boton)
        {
            boton.Play(stateFlechaActiva, -1, 0);
        }
        if (perfilSkin)
            perfilSkin.Color = PaletasDeColores.Jugador(SeleccionColorActual);

        if (textoPersonaje && cambiarColorTexto)
        {
            textoPersonaje.color = perfilSkin.Color;
        }
    }

    private void CambiarSkin(bool der)
    {
        // Each skin change rebuilds the profile from the new skin's prefab and retriggers the menu
        // animation.
        SeleccionSkinActual = SeleccionSkinActual + (der ? 1 : -1);
        Animator boton = der ? FlechaDerecha : FlechaIzquierda;
        if (boton)
        {
            boton.Play(stateFlechaActiva, -1, 0);
        }
        skinActual = Skin.GetUnlocked(SeleccionSkinActual);
        if (perfilSkin)
            Destroy(perfilSkin.gameObject);
        perfilSkin = Instantiate(skinActual.perfilSkin, padrePerfilSkin);
        animatorMenu.SetTrigger(tCambiarSkin);
    }
    
    private void CambiarStage(bool der)
    {
        // Level changes are blocked while the card is in configuration mode.
        if (tarjetaActual && tarjetaActual.Configuracion)
            return;
        Mundo old = StageActual;
        SeleccionActual = SeleccionActual + (der ? 1 : -1);
        Animator boton = der ? FlechaDerecha : FlechaIzquierda;
        if (boton)
        {
            boton.Play(stateFlechaActiva, -1, 0);
        }
        if (StageActual.paletas.Length > 0 && ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool)
        {
            PaletasDeColores.IndiceActual = StageActual.paletas[0];
        }

        ActualizarMedallas();
        // The new card enters from the side given by der; once its entry finishes, the old card's
        // own entry event is invoked and the old card is destroyed.
        if (referenciaTarjeta)
        {
            var tant = tarjetaActual;
            tarjetaActual = Instantiate(referenciaTarjeta,
                padreTarjetas ? padreTarjetas : transform);
            tarjetaActual.Iniciar(EscenaActual.vistaPrevia, der);


            if (ActualLockeado)
            {
                tarjetaActual.Locked = true;
            }

            tarjetaActual.AlTerminarIn.AddListener(() =>
            {
                if (tant)
                {
                    tant.AlTerminarIn.Invoke();
                    Destroy(tant.gameObject);
                }
            });
        }
    }
}
