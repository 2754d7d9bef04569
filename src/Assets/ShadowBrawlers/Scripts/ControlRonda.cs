/*
 * Base class for round controllers. It holds round settings and runs two unlock sequences: hitting
 * a bell unlocks a world, and hitting a capsule unlocks a skin. ChequearYPrepararCampana hooks
 * Transicion.AlFadeIn, so the bell or capsule spawns after a fade-in. The spawned object's
 * AlRecibirAtaque listener starts the unlock once a ShadowBrawler hits it. The skin path runs in
 * two coroutines that hand over centroActual, skinADesbloquear, the effect states and
 * posShadowAntes through fields. The world path ends by cancelling and restarting the round.
 */
using InstantReplay;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.Events;


public abstract class ControlRonda : MonoBehaviour
{
    /// <summary>
    /// The constructor arguments are defaults: 2 weapons, jump dust on, traps on. ReiniciarConfig
    /// resets only conTrampas.
    /// </summary>
    [SerializeField]
    protected MivoroPlayerPrefsVariable
        cantArmas = new MivoroPlayerPrefsVariable(2),
        humoDeSalto = new MivoroPlayerPrefsVariable(true),
        conTrampas = new MivoroPlayerPrefsVariable(true);

    /// <summary>
    /// Set only by InstanciarCapsulaSkin; it stays null when neither spawn list has a position.
    /// </summary>
    protected CapsulaSkin capsula;
    /// <summary>
    /// The bell or capsule that was spawned. The attack handlers and the unlock coroutines read its
    /// position, and LimpiarDesbloqueable hides it.
    /// </summary>
    private Atacable centroActual;
    /// <summary>
    /// Stored before the fade-in so UnlockMundo can read it after the bell is hit.
    /// </summary>
    Mundo mundoAdesbloquear;
    /// <summary>
    /// Must be set before InstanciarCapsulaSkin runs, because that method and both skin coroutines
    /// dereference it.
    /// </summary>
    Skin skinADesbloquear;
    public Traductor.String
        sArmasElegibles = "Seleccionable",
        sSinPowerUps = "None";

    public string prefijoConfig = "config/";

    public static UnityEvent AlInstanciarCampana = new UnityEvent(), AlInstanciarCapsulaSkin = new UnityEvent();
    public static UnityEventString AlDesbloquearMundo = new UnityEventString(), AlDesbloquearSkin = new UnityEventString();

    public static UnityEvent
        AlHighestStakes = new UnityEvent(),
        AlIniciar = new UnityEvent();

    /// <summary>
    /// These four fields carry the skin unlock's effects from UnlockSkinCorut to
    /// ContinuarUnlockSkin, which interrupts the states at the end.
    /// </summary>
    EstadoZoom zoomSkin;
    MivoroEstado estadoFlotando;
    EstadoTiempo slomo;
    Vector3 posShadowAntes;

    public abstract DescriptorModoJuego.ModoEquipos Equipos { get; }
    public virtual bool LucesApagadas => false;
    public virtual bool TodosSiempreVisibles => false;
    public Item ArmaAgarrable => ConfiguracionShadowBrawlers.ItemArma;
    public Item PowerUpAgarrable => ConfiguracionShadowBrawlers.ItemPowerUp;

    /// <summary>
    /// Returns 0 when no weapon item is configured, whatever the stored count is.
    /// </summary>
    public int CantArmas => ArmaAgarrable ? cantArmas : 0;
    public bool EfectoDePolvo => humoDeSalto;
    /// <summary>
    /// Replay needs both flags to be true.
    /// </summary>
    public bool ConReplay => ConfiguracionShadowBrawlers.ReplayActivo && ConfiguracionShadowBrawlers.InstantReplay;
    public bool ConTrampas => conTrampas.Bool;
    public abstract int PuntajeParaGanar { get; }

    /// <summary>
    /// Chooses which start path to use, then destroys this controller's object.
    /// </summary>
    public virtual void RestartPartida()
    {
        if (ConfiguracionShadowBrawlers.PrecombateDeshabilitado)
            Partida.IniciarPartida();
        else
            Navegacion.DoNavegarAPreCombate();
        Destroy(gameObject);
    }

    public virtual void JoinJugador(ControlGenerico control, Skin skin = null, int color = -1)
    {
        Partida.JoinJugadorDefault(control, skin, color);
    }

    public virtual List<TemplateOpcion> IniciarMenuConfigurable(Transform padre)
    {
        return new List<TemplateOpcion>();
    }

    /// <summary>
    /// A null mundo selects the capsule path. Both handlers remove themselves on their first call,
    /// so each registration fires only once.
    /// </summary>
    public void ChequearYPrepararCampana(Mundo mundo)
    {
        if (mundo != null) //Apertura campana
        {
            mundoAdesbloquear = mundo;
            Transicion.AlFadeIn.AddListener(InstanciarCampanaUnlockLevel);
        }
        else //Apertura capsula
        {
            Transicion.AlFadeIn.AddListener(ChequearYPrepararCapsulaSkin);
        }
    }

    /// <summary>
    /// When Desbloqueatron has no skin to offer, nothing spawns and skinADesbloquear keeps whatever
    /// value it had before.
    /// </summary>
    public void ChequearYPrepararCapsulaSkin()
    {
        Transicion.AlFadeIn.RemoveListener(ChequearYPrepararCapsulaSkin);
        Skin skinDesbloquear = Desbloqueatron.SkinDesbloqueable;
        if (skinDesbloquear != null)
        {
            skinADesbloquear = skinDesbloquear;
            InstanciarCapsulaSkin();
        }
    }

    /// <summary>
    /// Example: "Modo.Armas" becomes "modo.armas", then "armas", then "config/armas". With more
    /// than one dot, only the second segment is kept, so "a.b.c" gives "config/b".
    /// </summary>
    protected string PrepararKeyParaTraducir(string keyParaTraducir)
    {
        keyParaTraducir = keyParaTraducir.ToLower();
        if (keyParaTraducir.IndexOf(".") != -1)
        {
            keyParaTraducir = keyParaTraducir.Split('.')[1];
        }
        return prefijoConfig + keyParaTraducir;
    }

    /// <summary>
    /// Prefers a random central position and falls back to the starting position with the fewest
    /// characters. When both lists are empty, no capsule and no flash are created.
    /// </summary>
    public void InstanciarCapsulaSkin()
    {
        capsula = null;

        if (PosicionCentral.Count > 0)
        {
            capsula = Instantiate(ConfiguracionShadowBrawlers.CapsulaSkin, PosicionCentral.Aleatoria, Quaternion.identity);
            // The event is invoked before the capsule's skin is assigned.
            AlInstanciarCapsulaSkin.Invoke();
            capsula.skin = skinADesbloquear.Animator;
            centroActual = capsula;
            centroActual.AlRecibirAtaque.AddListener(AlAtacarCapsula);
        }
        else if (PosicionInicial.Count > 0)
        {

                capsula = Instantiate(ConfiguracionShadowBrawlers.CapsulaSkin, PosicionInicial.MasLibreDePersonajes, Quaternion.identity);
                AlInstanciarCapsulaSkin.Invoke();
                capsula.skin = skinADesbloquear.Animator;
                centroActual = capsula;
                centroActual.AlRecibirAtaque.AddListener(AlAtacarCapsula);
        }

        if (capsula && ConfiguracionShadowBrawlers.VfxPowerUpFlash)
        {
            var vfx = Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxPowerUpFlash, capsula.transform.position, ConfiguracionShadowBrawlers.VfxPowerUpFlash.transform.rotation);
            // The flash is shown at twice its prefab scale.
            vfx.transform.localScale *= 2f;
        }
    }

    /// <summary>
    /// Only attacks that come from a ShadowBrawler count. The listener is removed first so further
    /// hits cannot start the unlock again. The attack is then interrupted and unparented.
    /// </summary>
    void AlAtacarCapsula(Ataque a)
    {
        if (a.ShadowBrawler)
        {
            centroActual.AlRecibirAtaque.RemoveListener(AlAtacarCapsula);
            a.Interrumpido = true;
            a.transform.parent = null;
            UnlockSkin(a.ShadowBrawler, centroActual.transform.position);
        }
    }

    /// <summary>
    /// The weapon count and jump dust settings are left unchanged.
    /// </summary>
    public virtual void ReiniciarConfig()
    {
        ConfiguracionShadowBrawlers.ReplayActivo = true;
        conTrampas.Reset();
    }

    void UnlockSkin(ShadowBrawler sb, Vector3 position)
    {
        StartCoroutine(UnlockSkinCorut(sb, position));
    }

    IEnumerator UnlockSkinCorut(ShadowBrawler sb, Vector3 position)
    {
        Jugador jugador = sb.Jugador;
        Arma armaParaDesbloquear = null;
        // armaParaDesbloquear stays null when the skin's armaAsociada is not in the dictionary or
        // its entry is not an Arma.
        if (ConfiguracionShadowBrawlers.DiccionarioArmas.ContainsKey(skinADesbloquear.armaAsociada))
            armaParaDesbloquear = ConfiguracionShadowBrawlers.DiccionarioArmas[skinADesbloquear.armaAsociada] as Arma;
        // The pause-enabled state is saved here and restored at the end of ContinuarUnlockSkin.
        bool pauseTemp = MenuPausa.PausaHabilitada;
        ConfiguracionShadowBrawlers.UnlockSkin prop = ConfiguracionShadowBrawlers.SkinUnlockProp;
        InstantReplay.InstantReplay.Destroy(centroActual.gameObject);

        VfxBasico teleIn = null;
        // The teleport-in effect plays at the fighter's old position; the fighter then moves to
        // the capsule position, where the teleport-out effect plays.
        if (prop.vfxTeleportIn)
        {
             teleIn = Instanciador.Instantiate(prop.vfxTeleportIn, sb.Position, Quaternion.identity, sb.Color);
        }
        sb.transform.position = position;
        VfxBasico teleOut = null;
        if (prop.vfxTeleportOut)
        {
             teleOut = Instanciador.Instantiate(prop.vfxTeleportOut, sb.Position, Quaternion.identity, sb.Color);
        }
        // One shared state is added to six state sets, so interrupting it once releases all of
        // them. The same object is added again to the recreated fighter in ContinuarUnlockSkin.
        estadoFlotando = new MivoroEstado("flotando");
        sb.animacionFlotando += estadoFlotando;
        sb.movimientoDesactivado += estadoFlotando;
        sb.GravedadDesactivada += estadoFlotando;
        sb.visibleColoreado += estadoFlotando;
        sb.invulnerable += estadoFlotando;
        sb.ataqueDesactivado += estadoFlotando;

        // seEliminaAlPerderObjeto is false so the zoom survives when this fighter is destroyed.
        // The out-transition callback then moves its focus to the fighter's last position.
        zoomSkin = new EstadoZoom(prop.factorZoom, sb.transform, "zoom skin")
        {
            seEliminaAlPerderObjeto = false,
            TiempoEntrada = prop.tiempoEntradaZoom,
            CurvaEntrada = prop.curvaZoom
        };
        ZoomManager.Add(zoomSkin);
        // Slow motion is added only for a positive factor.
        if (prop.slowMo > 0f)
        {
            slomo = new EstadoTiempo(prop.slowMo, "Slow skin");
            TimeManager.Add(slomo);
        }
        // The ascent is timed with unscaled time, so the slow motion does not stretch it. Example:
        // distance 2 and time 1 puts the fighter 1 unit up at t = 0.5. A time of 0 or less skips
        // the loop.
        if (prop.distanciaAsencion > 0)
        {
            float t = 0f; Vector3 targetPos = position + Vector3.up * prop.distanciaAsencion;
            while (t < prop.tiempoAscencion)
            {
                sb.transform.position = Vector3.Lerp(position, targetPos, t / prop.tiempoAscencion);
                t += Time.unscaledDeltaTime;
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSecondsRealtime(prop.tiempoAscencion);
        }
        if (prop.vfxRayo)
        {
            Instanciador.Instantiate(prop.vfxRayo, sb.Position, Quaternion.identity);
        }
        yield return new WaitForSecondsRealtime(prop.tiempoDespuesdeRayo);

        //Transición
        jugador.Skin = skinADesbloquear;
        // This callback only unregisters itself.
        UnityAction inEv = null; inEv = () =>
        {
            Transicion.AlFadeInSuave.RemoveListener(inEv);
        };
        Transicion.AlFadeInSuave.AddListener(inEv);
        // Runs on the soft fade-out: optionally removes the teleport effects, records the
        // fighter's position for the respawn, refocuses the zoom, destroys the fighter and
        // continues the sequence on Partida.Actual.
        UnityAction outEv = null; outEv = () =>
        {
            if (prop.desaparecerVfxEnBarrida)
            {
                if (teleIn)
                    InstantReplay.InstantReplay.Destroy(teleIn.gameObject);
                if (teleOut)
                    InstantReplay.InstantReplay.Destroy(teleOut.gameObject);
            }
            posShadowAntes = sb.Position;
            if (zoomSkin != null)
                zoomSkin.PosicionFoco = posShadowAntes;
            InstantReplay.InstantReplay.Destroy(sb.gameObject); Transicion.AlFadeOutSuave.RemoveListener(outEv);
            Partida.Actual.StartCoroutine(ContinuarUnlockSkin(armaParaDesbloquear, pauseTemp, jugador));
        };
        Transicion.AlFadeOutSuave.AddListener(outEv);
        // Starts the in-out transition centred on the fighter; the callbacks above drive what
        // happens next.
        Transicion.Iniciar(sb.Position, Transicion.PointType.InOut, true);
    }

    /// <summary>
    /// Waits tiempoRetrasoPlayer, then recreates the fighter at posShadowAntes with the floating
    /// state applied again. It equips the weapon, unlocks the skin and disables pausing.
    /// </summary>
    IEnumerator ContinuarUnlockSkin(Arma armaParaDesbloquear, bool pauseTemp, Jugador jugador)
    {
        yield return new WaitForSecondsRealtime(ConfiguracionShadowBrawlers.SkinUnlockProp.tiempoRetrasoPlayer);
        ShadowBrawler sb = jugador.Crear(posShadowAntes, true);
        sb.animacionFlotando += estadoFlotando;
        sb.movimientoDesactivado += estadoFlotando;
        sb.GravedadDesactivada += estadoFlotando;
        sb.visibleColoreado += estadoFlotando;
        sb.invulnerable += estadoFlotando;
        sb.ataqueDesactivado += estadoFlotando;
        if (armaParaDesbloquear)
            sb.Arma = armaParaDesbloquear;
        skinADesbloquear.Bloqueado = false;
        AlDesbloquearSkin.Invoke(skinADesbloquear.id);
        MenuPausa.PausaHabilitada = false;
        yield return new WaitForSecondsRealtime(ConfiguracionShadowBrawlers.SkinUnlockProp.tiempoFlotar);

        // A time state with factor 0 is held while the popups are open, and the waits use
        // per-frame yields.
        EstadoTiempo estadoSlowT = new EstadoTiempo(0f, "Slow T Partida");
        TimeManager.Add(estadoSlowT);

        PopUpGenerico popup = PopUpGenerico.DesbloqueaPersonaje(skinADesbloquear.perfilSkin, skinADesbloquear.NombreVisible, jugador.Control);
        // The do-while waits at least one frame before checking Abierto.
        do
            yield return null;
        while (popup.Abierto);

        //Desbloqueo arma
        yield return null; //Stability
        // The weapon popup appears only if the weapon was still locked; an already unlocked weapon
        // is still equipped above.
        if (armaParaDesbloquear && armaParaDesbloquear.Bloqueado)
        {
            armaParaDesbloquear.Bloqueado = false;
            Desbloqueatron.AlDesbloquearArma(armaParaDesbloquear);
            popup = PopUpGenerico.Desbloquear(Instantiate(armaParaDesbloquear.popUpDesbloqueo), jugador.Control);
            do
                yield return null;
            while (popup.Abierto);
        }
        yield return null;
        // Interrupts every effect state from this sequence and restores the saved pause setting.
        estadoSlowT.Interrumpido = true;
        if (slomo != null)
            slomo.Interrumpido = true;
        if (zoomSkin != null)
            zoomSkin.Interrumpido = true;
        if (estadoFlotando != null)
            estadoFlotando.Interrumpido = true;
        MenuPausa.PausaHabilitada = pauseTemp;
    }

    /// <summary>
    /// Uses the same placement rule as the capsule: a random central position first, then the
    /// starting position with the fewest characters.
    /// </summary>
    public void InstanciarCampanaUnlockLevel()
    {
        Transicion.AlFadeIn.RemoveListener(InstanciarCampanaUnlockLevel);
        if (PosicionCentral.Count > 0)
        {
            centroActual = Instantiate(ConfiguracionShadowBrawlers.CampanaDefault, PosicionCentral.Aleatoria, Quaternion.identity);
            AlInstanciarCampana.Invoke();
            centroActual.AlRecibirAtaque.AddListener(AlAtacarCampana);
        }
        else if (PosicionInicial.Count > 0)
        {
            centroActual = Instantiate(ConfiguracionShadowBrawlers.CampanaDefault, PosicionInicial.MasLibreDePersonajes, Quaternion.identity);
            AlInstanciarCampana.Invoke();
            centroActual.AlRecibirAtaque.AddListener(AlAtacarCampana);
        }
        if (centroActual && ConfiguracionShadowBrawlers.VfxPowerUpFlash)
        {
            var vfx = Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxPowerUpFlash, centroActual.transform.position, ConfiguracionShadowBrawlers.VfxPowerUpFlash.transform.rotation);
            vfx.transform.localScale *= 2f;
        }
    }

    /// <summary>
    /// Disables the bell, stores its position as the transition's origin and runs the unlock on
    /// Partida.Actual.
    /// </summary>
    void AlAtacarCampana(Ataque a)
    {
        if (a.ShadowBrawler)
        {
            MenuPausa.PausaHabilitada = false;
            centroActual.enabled = false;
            centroActual.AlRecibirAtaque.RemoveListener(AlAtacarCampana);
            Transicion.PosIn = centroActual.transform.position;

            Partida.Actual.StartCoroutine(UnlockMundo());
        }
    }

    IEnumerator UnlockMundo()
    {
        // Takes a snapshot because the loop destroys the fighters.
        ShadowBrawler[] sbs = ShadowBrawler.Todos.ToArray();

        foreach (ShadowBrawler sb in sbs)
        {
            Jugador personaje = sb.Jugador;
            if (personaje && personaje.TeleportOut)
            {
                Instanciador.Instantiate(personaje.TeleportOut, sb.transform.position, personaje.TeleportOut.transform.rotation, personaje.Color);
            }

            InstantReplay.InstantReplay.Destroy(sb.gameObject);

            // Each fighter's dash runs to completion before the next starts: 0.125 s each, so four
            // fighters take about 0.5 s.
            yield return StartCoroutine(LlevarPersonajeACampana(personaje, sb.Position, centroActual.transform.position, 0.125f));
        }

        // With a null world, nothing is unlocked, but the urn is still generated with null.
        if (mundoAdesbloquear != null)
        {
            Navegacion.ListaDeEscenas.ClearMundosSinglePlayer();
            mundoAdesbloquear.Bloqueado = false;
            mundoAdesbloquear.Habilitado = true;
            AlDesbloquearMundo.Invoke(mundoAdesbloquear.id);
        }
        Navegacion.ListaDeEscenas.GenerarUrna(Partida.ModoDeJuego.EscenasBlacklist, mundoAdesbloquear);

        Partida.CancelarRonda();

        yield return null;

        // Runs once on the next Navegacion.AlOut. It shows the world's popup if it has one and
        // links a transition task to the popup closing.
        UnityAction eventoPop = null;
        eventoPop = () =>
        {
            if (mundoAdesbloquear != null && mundoAdesbloquear.popUpDesbloqueo)
            {
                PopUpGenerico popup = PopUpGenerico.Desbloquear(mundoAdesbloquear.popUpDesbloqueo, true);
                popup.Titulo = ConfiguracionShadowBrawlers.TituloMundoUnlock;
                popup.Subtitulo = mundoAdesbloquear.nombre;
                Transicion.Tarea tarea = new Transicion.Tarea();
                tarea.VincularInterrupcion(popup.AlCerrar);
            }
            Navegacion.AlOut.RemoveListener(eventoPop);
        };
        Navegacion.AlOut.AddListener(eventoPop);

        Partida.IniciarRonda(true);
    }

    /// <summary>
    /// Moves a ghost of the player toward the bell along a quadratic Bézier curve, with the camera
    /// position as the control point, using scaled Time.deltaTime. At progreso 0.5 the ghost sits
    /// at 0.25·start + 0.5·camera + 0.25·bell.
    /// </summary>
    public static IEnumerator LlevarPersonajeACampana(Jugador j, Vector3 desdePos, Vector3 campanaPos, float duracionViaje = 0.25f)
    {
        AudioPool.Play("Personaje.Dash");
        //Motion rush
        var posFantasma = ((Vector2)desdePos) + (Vector2.Lerp(Camera.main.transform.position, campanaPos, 0.05f));
        var fantasma = Instantiate(j.PersonajePrefab.FantasminPrefab, posFantasma, Quaternion.identity);
        fantasma.Jugador = j;
        fantasma.Control = null;
        var t = 0f;
        float progreso = 0;
        while (t < duracionViaje)
        {
            t += Time.deltaTime;
            progreso = t / duracionViaje;
            var posYoPreanulada = Vector2.Lerp(posFantasma, Camera.main.transform.position, progreso);
            var posCampanaPostanulada = Vector2.Lerp(Camera.main.transform.position, campanaPos, progreso);
            fantasma.transform.position = Vector2.Lerp(posYoPreanulada, posCampanaPostanulada, progreso);
            yield return null;

            // Stops early if something else destroyed the ghost during the frame.
            if (!fantasma)
            {
                yield break;
            }
        }
        InstantReplay.InstantReplay.Destroy(fantasma.gameObject);
    }

    /// <summary>
    /// Deactivates the bell or capsule instead of destroying it.
    /// </summary>
    public void LimpiarDesbloqueable()
    {
        if (centroActual)
        {
            centroActual.gameObject.SetActive(false);
        }
    }
}
