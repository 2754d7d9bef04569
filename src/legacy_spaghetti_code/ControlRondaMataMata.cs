/*
 * Runs a free-for-all round in which each kill is recorded against the killer, and the players a
 * killer has taken out are freed when that killer dies. Round settings are kept in player-prefs
 * variables and exposed through a settings menu. Awake hooks the fade-in, the fade-in starts
 * Iniciar, and Iniciar subscribes to deaths only after items and characters exist; the fade-out
 * removes the listeners and destroys the controller. AlReportarMuerte either credits a kill
 * through EsperarParaResolver or, when there is no eligible attacker, frees the victim's own list.
 * The round ends once one player's list covers every other player.
 */
using InstantReplay;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ControlRondaMataMata : ControlRonda
{
    /// <summary>
    /// With SinFantasmas the dying brawler's ghost prefab is cleared; with FantasmasTeleportan,
    /// Liberar destroys any existing ghost and spawns a new one at the release point; with Basico
    /// an existing ghost is reused.
    /// </summary>
    public enum ModoFantasmas { Basico, SinFantasmas, FantasmasTeleportan }
    public ModoFantasmas modoFantasmas;

    [SerializeField]
    MivoroPlayerPrefsVariable
        puntajeParaGanar = new MivoroPlayerPrefsVariable(100);
    public override int PuntajeParaGanar => (int)puntajeParaGanar;
    [SerializeField]
    MivoroPlayerPrefsVariable
        cantPowerup = new MivoroPlayerPrefsVariable(1);
    [SerializeField]
    MivoroPlayerPrefsVariable
        cantPowerupMin = new MivoroPlayerPrefsVariable(1);
    [SerializeField]
    MivoroPlayerPrefsVariable
        puntosPorVictoria = new MivoroPlayerPrefsVariable(25);
    [SerializeField]
    MivoroPlayerPrefsVariable
        puntosPorKill = new MivoroPlayerPrefsVariable(25);

    /// <summary>
    /// When true, only the kill that completes a player's list gets the major death effect, and
    /// every other death gets the minor one.
    /// </summary>
    public bool muerteMayorSoloUltima = true;
    /// <summary>
    /// Real seconds that pass after a release before the open-ended slow motion starts; it is also
    /// the length of the closing slow-motion state added once the ghosts are gone.
    /// </summary>
    public float delayTimeScaleRevivir = 0.25f;
    /// <summary>
    /// A value of 1 skips the release slow motion entirely.
    /// </summary>
    public float factorSlowMoRevivir = 0.1f;
    public int momentosReplayCount = 3;
    public float factorZoomReplay = 1.1f;
    /// <summary>
    /// Maps each player to the players it has killed who are still waiting to be freed; Liberar
    /// empties a list when it frees those players.
    /// </summary>
    Dictionary<Jugador, List<Jugador>> matados = new Dictionary<Jugador, List<Jugador>>();
    /// <summary>
    /// Makes sure only one TerminarRonda starts, even if several kills complete a list.
    /// </summary>
    bool rondaTerminable = true;
    public enum RevivenType { Default, DondeMurieron, DondeAparecen }
    /// <summary>
    /// DondeMurieron stores each brawler's position at every death, and DondeAparecen stores its
    /// first spawn position; Liberar uses the stored point for every mode except Default.
    /// </summary>
    public RevivenType reviven = RevivenType.DondeMurieron;
    public bool zoomAlFinal = true;
    public float tiempoEntradaZoom = 0.35f;
    public bool freezeFrames = true;
    public float tiempoFreeze = 0.1f;
    public float tiempoFreezeFinal = 0.2f;

    [SerializeField]
    public MivoroPlayerPrefsVariable
        siempreVisibles = new MivoroPlayerPrefsVariable(false);
    public override bool TodosSiempreVisibles => siempreVisibles;
    [SerializeField]
    public MivoroPlayerPrefsVariable
        lucesOn = new MivoroPlayerPrefsVariable(true);
    public override bool LucesApagadas => !lucesOn;

    [System.NonSerialized]
    public DescriptorModoJuego ModoJuego;
    MivoroEstado estadoModo;

    /// <summary>
    /// Shared by the whole round rather than kept per player: every credited kill adds
    /// PuntosPorKill, and the winner collects the whole sum.
    /// </summary>
    int puntosAcumulados;

    public override DescriptorModoJuego.ModoEquipos Equipos => 
            DescriptorModoJuego.ModoEquipos.SinEquipos;
    /// <summary>
    /// Reports 0 when power-ups can't be picked up, whatever the stored setting.
    /// </summary>
    public int CantPowerUp => PowerUpAgarrable ? (int)cantPowerup : 0;
    public int CantPowerUpMin => PowerUpAgarrable ? (int) cantPowerupMin : 0;
    public float DelayInicio => ConfiguracionShadowBrawlers.DelayInicioRonda;

    public int PuntosPorVictoria => puntosPorVictoria; 
    public int PuntosPorKill => puntosPorKill;

    /// <summary>
    /// Resets the goal, weapon count, minimum power-up count, lights and visibility; the other
    /// prefs variables keep their stored values.
    /// </summary>
    public override void ReiniciarConfig()
    {
        base.ReiniciarConfig();

        puntajeParaGanar.Reset();
        cantArmas.Reset();
        cantPowerupMin.Reset();
        lucesOn.Reset();
        siempreVisibles.Reset();
    }

    public override List<TemplateOpcion> IniciarMenuConfigurable(Transform padre)
    {
        var lista = new List<TemplateOpcion>();

        var opcionIzqDer = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
        opcionIzqDer.Nombre = 
            Traductor.Actual[PrepararKeyParaTraducir(
                puntajeParaGanar.Key)];
        opcionIzqDer.Iniciar(
            () => puntajeParaGanar.Int,
            val => puntajeParaGanar.Int = val, 5, 10, 997);
        lista.Add(opcionIzqDer);

        opcionIzqDer = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
        opcionIzqDer.Nombre =
            Traductor.Actual[PrepararKeyParaTraducir(
                cantArmas.Key)];
        // A stored -1 shows the sArmasElegibles text instead of a number.
        opcionIzqDer.Iniciar(
            () => cantArmas.Int,
            val => cantArmas.Int = val, 1, -1, 29, false, 
            () => cantArmas.Int != -1 ? cantArmas.Int.ToString() : 
                                        sArmasElegibles);
        lista.Add(opcionIzqDer);

        opcionIzqDer = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
        opcionIzqDer.Nombre =
            Traductor.Actual[PrepararKeyParaTraducir(
                cantPowerupMin.Key)];
        // A stored 0 shows the sSinPowerUps text.
        opcionIzqDer.Iniciar(
            () => cantPowerupMin.Int,
            val => cantPowerupMin.Int = val, 1, 0, 53, false, 
            () => cantPowerupMin.Int != 0 ? cantPowerupMin.Int.ToString() : 
                                            sSinPowerUps);
        lista.Add(opcionIzqDer);

        var opcionYesOrNo = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        opcionYesOrNo.Nombre =
            Traductor.Actual[PrepararKeyParaTraducir(
                lucesOn.Key)];
        opcionYesOrNo.Iniciar(() => lucesOn, val => lucesOn.Bool = val);
        lista.Add(opcionYesOrNo);

        opcionYesOrNo = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        opcionYesOrNo.Nombre =
            Traductor.Actual[PrepararKeyParaTraducir(
                siempreVisibles.Key)];
        opcionYesOrNo.Iniciar(() => siempreVisibles, val => siempreVisibles.Bool = val);
        lista.Add(opcionYesOrNo);

        opcionYesOrNo = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        opcionYesOrNo.Nombre =
            Traductor.Actual[PrepararKeyParaTraducir(
                conTrampas.Key)];
        opcionYesOrNo.Iniciar(() => conTrampas, val => conTrampas.Bool = val);
        lista.Add(opcionYesOrNo);

        opcionYesOrNo = Instantiate(
            ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        opcionYesOrNo.Nombre =
            Traductor.Actual[PrepararKeyParaTraducir(
                humoDeSalto.Key)];
        opcionYesOrNo.Iniciar(() => humoDeSalto, val => humoDeSalto.Bool = val);
        lista.Add(opcionYesOrNo);

        return lista;
    }

    void Awake()
    {
        // Only a root object can be kept across scene loads, so a child controller is left alone.
        if (transform.parent == null) DontDestroyOnLoad(gameObject);
        // Removing the handler first keeps it from being registered twice.
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
        Transicion.AlFadeIn.AddListener(AlFadeIn);
        if (TodosSiempreVisibles) estadoModo = new MivoroEstado("SinCamuflaje " +
            "MataMata");
        ShadowBrawler.AlReportarCreacion.AddListener(AlReportarCreacion);
        if (LucesApagadas) Partida.ApagarLucesAlCargar();
        if (!ConTrampas) Partida.DestruirTrampasAlCargar();
    }

    public override void JoinJugador(ControlGenerico control, 
        Skin skin = null, int color = -1)
    {
        Jugador jugador = Partida.JoinJugadorDefault(control, skin, color);

        if (jugador)
            matados.Add(jugador, new List<Jugador>());
    }

    private void AlReportarCreacion(ShadowBrawler shabra)
    {
        // estadoModo is only created in Awake when visibility was already on, so this path relies
        // on that same setting.
        if (TodosSiempreVisibles) shabra.visibleColoreado += estadoModo;

        // ContainsKey keeps the first spawn point when the same brawler reports creation again.
        if (reviven == RevivenType.DondeAparecen && 
            !posicionesParaRevivir.ContainsKey(shabra))
            posicionesParaRevivir.Add(shabra, shabra.Position);
    }

    private void AlFadeIn()
    {
        // The handler removes itself so the round starts once, and the fade-out that follows tears
        // the controller down.
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
        Transicion.AlFadeOut.AddListener(AlFadeOut);

        StartCoroutine(Iniciar());
    }

    private void AlFadeOut()
    {
        ShadowBrawler.AlReportarCreacion.RemoveListener(AlReportarCreacion);
        ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
        Transicion.AlFadeOut.RemoveListener(AlFadeOut);
        Destroy(gameObject);
    }

    private IEnumerator Iniciar()
    {
        // Dictionary.Add throws on a duplicate key, so a player already added by JoinJugador must
        // not reach this loop.
        foreach (var jugador in Jugador.Todes)
        {
            matados.Add(jugador, new List<Jugador>());
        }

        // Real time is used so that time-scale states do not stretch the start delay.
        yield return new WaitForSecondsRealtime(DelayInicio);

        // The bonus event needs more than two players, and every one of them must have positive
        // points at or above PuntajeParaGanar - PuntosPorVictoria. With 100 and 25, every player
        // needs at least 75.
        bool highestStakes = Jugador.Todes.Count > 2;
        if (highestStakes)
        {
            for (int i = 0; i < Jugador.Todes.Count; i++)
            {
                if (Jugador.Todes[i].Puntos <= 0 || Jugador.Todes[i].Puntos < PuntajeParaGanar - PuntosPorVictoria)
                {
                    highestStakes = false;
                    break;
                }
            }
            if (highestStakes) AlHighestStakes.Invoke();
        }

        Partida.GenerarArmasEItemsDefault(ArmaAgarrable, PowerUpAgarrable, 
            CantArmas, CantPowerUp);

        // The loop below waits until the spawn state reports Interrumpido.
        var estadoArrancando = Partida.GenerarPersonajesDefault(0.25f);

        while (!estadoArrancando.Interrumpido) yield return null;

        MenuPausa.PausaHabilitada = true;

        if (ConReplay) Instantiate(ConfiguracionShadowBrawlers.InstantReplay);

        StartCoroutine(Partida.GenerarPowerUpGradualmente(PowerUpAgarrable, 
            (int)cantPowerupMin));

        // Deaths are only handled from this point, so nothing that dies during spawning is
        // counted.
        ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
    }

    Dictionary<Jugador, Vector3> posicionesParaRevivir =
        new Dictionary<Jugador, Vector3>();

    /// <summary>
    /// Frees each listed player. A ghost is reused or spawned at origen, its time is unscaled so it
    /// keeps moving under slow motion, the player is released, and finally the caller's list is
    /// cleared.
    /// </summary>
    private void Liberar(Vector3 origen, List<Jugador> jugadores)
    {
        List<Fantasmin> fantasmines = new List<Fantasmin>();
        foreach (var jugador in jugadores)
        {
            // The player no longer counts as dead, so its own kills count again in
            // AlReportarMuerte.
            jugadoresMatados.Remove(jugador);
            Fantasmin fantasmin = null;
            if (Fantasmin.fantasmines.ContainsKey(jugador))
            {
                fantasmin = Fantasmin.fantasmines[jugador];
                if (modoFantasmas == ModoFantasmas.FantasmasTeleportan)
                {
                    Destroy(fantasmin.gameObject);
                    fantasmin.Jugador = null;
                    fantasmin = null;
                }
            }
            if (!fantasmin)
            {
                fantasmin = Instantiate(
                    ConfiguracionShadowBrawlers.ShadowBrawlerDefault
                        .FantasminPrefab, origen, Quaternion.identity);
                fantasmin.Jugador = jugador;
            }
            // The stored point is only used outside Default mode and only if one was recorded;
            // otherwise the plain release is used.
            if (reviven == RevivenType.Default)
                StartCoroutine(jugador.Liberar(gameObject));
            else if (posicionesParaRevivir.ContainsKey(jugador))
                StartCoroutine(
                    jugador.Liberar(gameObject, true,
                        posicionesParaRevivir[jugador]));
            else StartCoroutine(jugador.Liberar(gameObject));
            fantasmines.Add(fantasmin);
            fantasmin.UnscaledTime = true;
        }
        // Two coroutines run here. One holds while less than delayTimeScaleRevivir real time has
        // passed and then adds the open-ended slow state. The other holds while any ghost still
        // exists, then adds a timed slow state and interrupts the open-ended one.
        if (factorSlowMoRevivir != 1 && jugadores.Count > 0)
        {
            EstadoTiempo slowMoRevivir = 
                new EstadoTiempo(factorSlowMoRevivir, -1);
            float tAhora = Time.unscaledTime;
            StartCoroutine(
                Mivoro.EsperarFalseYEntonces(
                    () => Time.unscaledTime - tAhora < delayTimeScaleRevivir,
                    () => TimeManager.Add(slowMoRevivir)));
            StartCoroutine(
                Mivoro.EsperarFalseYEntonces(
                () => {
                    foreach (var fantasmin in fantasmines)
                    {
                        if (fantasmin) return true;
                    }
                    return false;
                }, 
                () => {
                    TimeManager.Add(
                        new EstadoTiempo(factorSlowMoRevivir, 
                            delayTimeScaleRevivir));
                    slowMoRevivir.Interrumpido = true;
                }));
        }
        // The list passed in is a matados entry, so clearing it resets that player's kill list.
        jugadores.Clear();
    }

    /// <summary>
    /// Players who were killed by an eligible attacker and have not been freed yet.
    /// </summary>
    List<Jugador> jugadoresMatados = new List<Jugador>();

    /// <summary>
    /// A kill counts only when the attack has a player and that player is not waiting to be freed.
    /// Any other death frees the victim's list.
    /// </summary>
    private void AlReportarMuerte(Ataque ataque, ShadowBrawler personaje)
    {
        if (modoFantasmas == ModoFantasmas.SinFantasmas)
        {
            personaje.FantasminPrefab = null;
        }

        // Updated on every death, so the latest death point wins.
        if (reviven == RevivenType.DondeMurieron)
        {
            if (posicionesParaRevivir.ContainsKey(personaje))
                posicionesParaRevivir[personaje] = personaje.Position;
            else posicionesParaRevivir.Add(personaje, personaje.Position);
        }

        if (ataque.jugador &&
            !jugadoresMatados.Contains(ataque.jugador))
        {
            var atacado = ataque;
            if (InstantReplay.InstantReplay.Activa)
            {
                InstantReplay.InstantReplay.Activa
                    .MarcarMomentoReplay(
                        "Muerte en mata mata", atacado,
                        personaje, factorZoomReplay);
                InstantReplay.InstantReplay.Activa
                    .LimitarMomentosReplay(momentosReplayCount);
            }
            if (!jugadoresMatados.Contains(personaje.Jugador))
                jugadoresMatados.Add(personaje.Jugador);
            // The coroutine adds the victim to the attacker's list before its first yield, so the
            // count checked next already includes this kill.
            StartCoroutine(EsperarParaResolver(ataque, personaje.Jugador));
            // With four players, the attacker's list reaching 3 means everyone else is down. That
            // gets the long freeze, the major effect and the transition point.
            if (matados[ataque.jugador].Count >= Jugador.Todes.Count - 1)
            {
                if (freezeFrames) TimeManager.Add(
                    new EstadoTiempo(0, "freeze Frame", tiempoFreezeFinal));
                personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;
                Transicion.PosIn = personaje.Position;
            }
            else
            {
                if (freezeFrames) TimeManager.Add(
                    new EstadoTiempo(0, "freeze Frame", tiempoFreeze));
                if (muerteMayorSoloUltima)
                    personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMenor;
                else personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;
            }
        }
        else
        {
            // The victim is appended to its own list, so Liberar frees it together with everyone
            // it had killed, at its death position.
            if (freezeFrames) TimeManager.Add(
                new EstadoTiempo(0,"freeze Frame", tiempoFreeze));
            if (muerteMayorSoloUltima)
                personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMenor;
            else personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;
            personaje.FantasminPrefab = null;

            matados[personaje].Add(personaje);

            Liberar(personaje.Position, matados[personaje]);
        }
    }

    /// <summary>
    /// Credits one kill: it frees the victim's kills one frame later, adds the shared points a
    /// frame after that, and pays out if the attacker's list now covers every other player.
    /// </summary>
    IEnumerator EsperarParaResolver(Ataque ataque, Jugador personaje)
    {
        // Falls back to the attack's own position when there is no attacking brawler, and this
        // point is used as the origin for the ghosts.
        var pos = ataque.ShadowBrawler ? 
                    ataque.ShadowBrawler.Position : ataque.Position;

        Jugador jugadorPosibleGanador = ataque.jugador;

        matados[jugadorPosibleGanador].Add(personaje);

        yield return null;

        Liberar(pos, matados[personaje]);

        yield return null;

        // With three players and two kills in the round, the winner receives 25 + 50 = 75 under
        // the default values.
        puntosAcumulados += PuntosPorKill;

        if (matados[jugadorPosibleGanador].Count >=
            Jugador.Todes.Count - 1)
        {
            MuestraPuntos.Generar(pos, 
                PuntosPorVictoria + puntosAcumulados,
                jugadorPosibleGanador.Color);
            jugadorPosibleGanador.Puntos +=
                PuntosPorVictoria + puntosAcumulados;
            // The payout above runs before this guard, and the guard only stops a second round
            // ending.
            if (rondaTerminable)
            {
                rondaTerminable = false;
                StartCoroutine(TerminarRonda(pos));
            }
        }
    }

    private IEnumerator TerminarRonda(Vector3 target)
    {
        // The zoom has no set end; it is interrupted after the default round ending has finished.
        if (zoomAlFinal) 
            ZoomManager.Add(new EstadoZoom(target, -1, 
                tiempoEntradaZoom));
        yield return StartCoroutine(Partida.TerminarRondaDefault(false));
        ZoomManager.Interrumpir();
        if (InstantReplay.InstantReplay.Activa)
            InstantReplay.InstantReplay.Activa
                .LimitarMomentosReplay(momentosReplayCount);
        // Moments are trimmed to momentosReplayCount first, so the replay or the move to the score
        // screen sees the limited set.
        yield return StartCoroutine(
            Partida.ReplayOrContinuar(
                Navegacion.DoNavegarAPuntaje));
    }
}
