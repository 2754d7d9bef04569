/*
 * Runs a free-for-all scoring round: after the scene's fade-in it spawns weapons, power-ups and
 * characters, tracks which characters are alive per team, awards or deducts points on each death
 * and ends the round once only one team still has a living character. Awake wires a one-shot
 * fade-in handler, which subscribes the fade-out handler and starts the Iniciar coroutine. The
 * fade-out handler removes the listeners this class adds and destroys the object. Round options
 * live in player-prefs variables that the configuration menu reads and writes through getter and
 * setter lambdas. When exactly two characters remain, a timer spawns hazards until one is left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ControlRondaHeadhunters : ControlRonda
{
    public GameObject Peligro;
    public GameObject PeligroIgnoraPasables;
    public VfxBasico vfxSierraSpawn;
    public override DescriptorModoJuego.ModoEquipos Equipos => DescriptorModoJuego.ModoEquipos.EquiposLibres;
    public override int PuntajeParaGanar => (int)puntajeParaGanar;
    /// <summary>
    /// Evaluates to zero when PowerUpAgarrable is unassigned or destroyed, without changing the
    /// stored count.
    /// </summary>
    public int CantPowerUp => PowerUpAgarrable ? (int)cantPowerup : 0;
    public int CantPowerUpMin => PowerUpAgarrable ? (int)cantPowerupMin : 0;
    public int PuntosPorKill => (int)puntosPorKill;
    public int PenalizacionPorSuicidio => (int)penalizacionPorSuicidio;
    public override bool TodosSiempreVisibles => siempreVisibles;
    public override bool LucesApagadas => !lucesOn;
    public float TiempoSubitaInicial => tiempoSubitaInicial;
    public bool HayMuerteSubita => hayMuerteSubita;
    public float TiempoSubitaRepetido => tiempoSubitaRepetido;
    public bool CuchillasPasanPasables => cuchillasPasanPasables;

    [SerializeField] MivoroPlayerPrefsVariable puntajeParaGanar = new MivoroPlayerPrefsVariable(100);
    [SerializeField] MivoroPlayerPrefsVariable cantPowerup = new MivoroPlayerPrefsVariable(2);
    [SerializeField] MivoroPlayerPrefsVariable cantPowerupMin = new MivoroPlayerPrefsVariable(2);
    [SerializeField] MivoroPlayerPrefsVariable puntosPorKill = new MivoroPlayerPrefsVariable(10);
    [SerializeField] MivoroPlayerPrefsVariable penalizacionPorSuicidio = new MivoroPlayerPrefsVariable(5);
    [SerializeField] public MivoroPlayerPrefsVariable siempreVisibles = new MivoroPlayerPrefsVariable(false);
    [SerializeField] public MivoroPlayerPrefsVariable lucesOn = new MivoroPlayerPrefsVariable(true);
    [SerializeField] MivoroPlayerPrefsVariable tiempoSubitaInicial = new MivoroPlayerPrefsVariable(20f);
    [SerializeField] MivoroPlayerPrefsVariable hayMuerteSubita = new MivoroPlayerPrefsVariable(true);
    [SerializeField] MivoroPlayerPrefsVariable tiempoSubitaRepetido = new MivoroPlayerPrefsVariable(5f);
    [SerializeField] MivoroPlayerPrefsVariable cuchillasPasanPasables = new MivoroPlayerPrefsVariable(false);
    public bool muerteMayorSoloUltimaKill = false;
    public bool zoomAlFinal = true;
    public float tiempoEntradaZoom = 0.35f;
    public bool freezeFrames = true;
    public float tiempoFreeze = .1f;
    public float tiempoFreezeFinal = 0.1f;
    public float factorZoomReplay = 1.1f;
    public int momentosReplayCount = 3;

    /// <summary>
    /// Living characters grouped by Equipo. AlReportarCreaPersonaje fills it as characters spawn,
    /// AlReportarMuerte prunes it, and CheckFinalRonda scans it.
    /// </summary>
    public Dictionary<int, List<ShadowBrawler>> vivosPorEquipo = new Dictionary<int, List<ShadowBrawler>>();

    [System.NonSerialized]
    public DescriptorModoJuego ModoJuego;
    /// <summary>
    /// Cleared on the first death that finishes the round, so later deaths during the end sequence
    /// do not start FinDeRonda again.
    /// </summary>
    bool rondaTerminable = true;
    MivoroEstado estadoModo;
    public float DelayInicio => ConfiguracionShadowBrawlers.DelayInicioRonda;

    void Awake()
    {
        // Only a root object can be kept across scene loads; a child object stays tied to its
        // parent.
        if (!transform.parent) DontDestroyOnLoad(gameObject);
        // Removing before adding keeps this instance's handler from being registered twice.
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
        Transicion.AlFadeIn.AddListener(AlFadeIn);
        // With the always-visible option on, every character spawned afterwards gets estadoModo
        // added to its visibleColoreado; AlFadeOut removes this listener.
        if (TodosSiempreVisibles)
        {
            estadoModo = new MivoroEstado("SinCamuflaje MataMata");
            ShadowBrawler.AlReportarCreacion.AddListener(AlReportarCreacionParaColorear);
        }
        if (LucesApagadas) Partida.ApagarLucesAlCargar();
        if (!ConTrampas) Partida.DestruirTrampasAlCargar();
    }

    private void AlReportarCreacionParaColorear(ShadowBrawler shabra)
    {
        shabra.visibleColoreado += estadoModo;
    }

    void AlFadeIn()
    {
        // Runs once: it unsubscribes itself, arms the fade-out teardown and starts the round
        // setup.
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
        Transicion.AlFadeOut.AddListener(AlFadeOut);
        StartCoroutine(Iniciar());
    }

    void AlFadeOut()
    {
        Transicion.AlFadeOut.RemoveListener(AlFadeOut);
        ShadowBrawler.AlReportarCreacion.RemoveListener(AlReportarCreaPersonaje);
        ShadowBrawler.AlReportarCreacion.RemoveListener(AlReportarCreacionParaColorear);
        ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
        Destroy(gameObject);
    }
    /// <summary>
    /// Restores the listed options through their Reset calls after the base class resets its own.
    /// </summary>
    public override void ReiniciarConfig()
    {
        base.ReiniciarConfig();
        puntajeParaGanar.Reset();
        cantArmas.Reset();
        cantPowerupMin.Reset();
        lucesOn.Reset();
        siempreVisibles.Reset();
        hayMuerteSubita.Reset();
    }
    public override List<TemplateOpcion> IniciarMenuConfigurable(Transform padre)
    {
        // Each option is instantiated under padre, labeled with its translated key, added to the
        // returned list and bound to getter and setter lambdas, so the template edits the stored
        // variable directly.
        List<TemplateOpcion> composicion = new List<TemplateOpcion>();
        TemplateOpcion instanciado;

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(puntajeParaGanar.Key)];
        composicion.Add(instanciado);
        instanciado.Iniciar(() => { return puntajeParaGanar.Int; }, (int val) => { puntajeParaGanar.Int = val; }, 5, 10, 997);

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(cantArmas.Key)];
        composicion.Add(instanciado);
        // The last lambda controls the shown text: a value of -1 displays sArmasElegibles instead
        // of a number.
        instanciado.Iniciar(() => { return cantArmas.Int; }, (int val) => { cantArmas.Int = val; }, 1, -1, 29, false, () => { return cantArmas.Int != -1 ? cantArmas.Int.ToString() : sArmasElegibles; });

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(cantPowerupMin.Key)];
        composicion.Add(instanciado);
        // A value of zero shows sSinPowerUps instead of the number.
        instanciado.Iniciar(() => { return cantPowerupMin.Int; }, (int val) => { cantPowerupMin.Int = val; }, 1, 0, 53, false, () => { return cantPowerupMin.Int != 0 ? cantPowerupMin.Int.ToString() : sSinPowerUps; });

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(lucesOn.Key)];
        composicion.Add(instanciado);
        instanciado.Iniciar(() => { return lucesOn.Bool; }, (bool val) => { lucesOn.Bool = val; });

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(hayMuerteSubita.Key)];
        composicion.Add(instanciado);
        instanciado.Iniciar(() => { return hayMuerteSubita.Bool; }, (bool val) => { hayMuerteSubita.Bool = val; });

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(siempreVisibles.Key)];
        composicion.Add(instanciado);
        instanciado.Iniciar(() => { return siempreVisibles.Bool; }, (bool val) => { siempreVisibles.Bool = val; });

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(conTrampas.Key)];
        composicion.Add(instanciado);
        instanciado.Iniciar(() => { return conTrampas.Bool; }, (bool val) => { conTrampas.Bool = val; });

        instanciado = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
        instanciado.Nombre = Traductor.Actual[PrepararKeyParaTraducir(humoDeSalto.Key)];
        composicion.Add(instanciado);
        instanciado.Iniciar(() => { return humoDeSalto.Bool; }, (bool val) => { humoDeSalto.Bool = val; });

        return composicion;
    }
    System.Collections.IEnumerator Iniciar()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so slowed or frozen time does not stretch
        // the start delay.
        yield return new WaitForSecondsRealtime(DelayInicio);
        bool puedeKillSetearRecord = Jugador.Todes.Count > 1;
        // Fires the highest-stakes event only when every player has positive points and is within
        // one round's maximum kill points of the winning score. Example: 4 players, 10 per kill
        // and 100 to win give (4-1)*10 = 30, so each player needs at least 70 points.
        if (puedeKillSetearRecord) //Record Check: todos los jugadores pueden hacer un record?
        {
            float puntosPosiblesPorKillSeteandoRecord = (Jugador.Todes.Count - 1) * PuntosPorKill;
            for (int i = 0; i < Jugador.Todes.Count; i++)
            {
                if (Jugador.Todes[i].Puntos <= 0 || Jugador.Todes[i].Puntos < PuntajeParaGanar - puntosPosiblesPorKillSeteandoRecord)
                {
                    puedeKillSetearRecord = false;
                    break;
                }
            }
            if (puedeKillSetearRecord) ControlRonda.AlHighestStakes.Invoke();
        }

        Partida.GenerarArmasEItemsDefault(ArmaAgarrable, PowerUpAgarrable, CantArmas, CantPowerUp);
        // Subscribing before spawning lets every default character be recorded in vivosPorEquipo.
        ShadowBrawler.AlReportarCreacion.AddListener(AlReportarCreaPersonaje);
        MivoroEstado estadoArrancando = Partida.GenerarPersonajesDefault(0.25f);
        // Waits frame by frame until the state returned by GenerarPersonajesDefault is
        // interrupted; only then are pause, death scoring and gradual power-ups enabled.
        while (!estadoArrancando.Interrumpido) { yield return null; }
        if (ConReplay) Instantiate(ConfiguracionShadowBrawlers.InstantReplay);
        MenuPausa.PausaHabilitada = true;
        ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
        StartCoroutine(Partida.GenerarPowerUpGradualmente(PowerUpAgarrable, (int)cantPowerupMin));
        if (HayMuerteSubita) StartCoroutine(ChequearSuddenDeath());
    }

    System.Collections.IEnumerator ChequearSuddenDeath()
    {
        // The countdown runs only while exactly two characters are alive; with three or more it
        // resets to TiempoSubitaInicial.
        float t = TiempoSubitaInicial;
        while (ShadowBrawler.Todos.Count == 0) yield return null;
        while (Jugador.Todes.Count <= 2) yield return null;
        // Ends once one or zero characters remain.
        while (ShadowBrawler.Todos.Count > 1)
        {
            if (ShadowBrawler.Todos.Count == 2)
            {
                // Uses scaled deltaTime, so changes to Time.timeScale, such as freeze frames, also
                // slow the countdown.
                t -= Time.deltaTime;
                if (t <= 0f)
                {
                    // Example: with values 20 and 5, two survivors see the first hazard after 20
                    // seconds and another every 5 seconds after that, each at a random start
                    // position, using the prefab variant chosen by CuchillasPasanPasables.
                    var pos = (Vector3)PosicionInicial.Aleatoria;
                    Instantiate(CuchillasPasanPasables ? PeligroIgnoraPasables : Peligro, pos, Quaternion.identity);
                    // The spawn effect is optional and gets a random 2D rotation.
                    if (vfxSierraSpawn)
                        Instanciador.Instantiate(vfxSierraSpawn, pos, Mivoro.QuaternionRandom2D);
                    t = TiempoSubitaRepetido;
                }
            }
            else
            {
                t = TiempoSubitaInicial;
            }
            yield return null;
        }
    }

    void AlReportarCreaPersonaje(ShadowBrawler creado)
    {
        // Creates the team's list the first time that Equipo appears, otherwise appends to it.
        if (!vivosPorEquipo.ContainsKey(creado.Equipo)) vivosPorEquipo.Add(creado.Equipo, new List<ShadowBrawler>(new[] { creado }));
        else vivosPorEquipo[creado.Equipo].Add(creado);
    }
    void AlReportarMuerte(Ataque ataque, ShadowBrawler personaje)
    {
        var ataqueOriginal = ataque;
        // With an instant replay active, the death is marked as a replay moment and the stored
        // moments are capped at momentosReplayCount.
        if (InstantReplay.InstantReplay.Activa) //Instant Replay: El bicho que me mató hace un replay.
        {
            InstantReplay.InstantReplay.Activa.MarcarMomentoReplay("Muerte en deathmatch", ataqueOriginal, personaje, factorZoomReplay, 0d, 0d);
            InstantReplay.InstantReplay.Activa.LimitarMomentosReplay(momentosReplayCount);
        }
        // The victim leaves its team's list before CheckFinalRonda runs, so it is not counted as
        // alive.
        if (vivosPorEquipo.ContainsKey(personaje.Equipo)) vivosPorEquipo[personaje.Equipo].Remove(personaje);
        else Debug.LogError("AlReportarMuerte-->!vivosPorEquipo.ContainsKey(personaje.Equipo)");
        // A kill by a player awards PuntosPorKill to every player on the attacker's team; the
        // floating number uses the attack's color.
        if (ataque.jugador) //Incrementar puntos por la kill.
        {
            foreach (var item in Jugador.Todes)
            {
                if (Jugador.MismoEquipo(ataque, item)) item.Puntos += PuntosPorKill;
            }
            MuestraPuntos.Generar(personaje.Position, PuntosPorKill, ataque.Color);
        }
        else if (penalizacionPorSuicidio > 0)
        {
            // Without an attacking player the death counts as a suicide: when the penalty is
            // positive, every player on the victim's team loses it.
            MuestraPuntos.Generar(personaje.transform.position, -PenalizacionPorSuicidio, ataque.Color);
            foreach (var item in Jugador.Todes)
            {
                if (Jugador.MismoEquipo(item, personaje)) item.Puntos -= PenalizacionPorSuicidio;
            }
        }
        bool estaTerminando = CheckFinalRonda(personaje);
        if (freezeFrames) //FreezeFrame
        {
            // The round-ending death freezes for tiempoFreezeFinal; any other death freezes for
            // tiempoFreeze.
            if (estaTerminando) TimeManager.Add(new EstadoTiempo(0, "freeze Frame", tiempoFreezeFinal));
            else TimeManager.Add(new EstadoTiempo(0, "freeze Frame", tiempoFreeze));
        }
        // The major death effect plays on the finishing death, or on every death when
        // muerteMayorSoloUltimaKill is false.
        if (estaTerminando || !muerteMayorSoloUltimaKill) personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor; //Si es única muerte => vfxMuerteMayor
        else personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMenor;
        // Both operands are bools, so the non-short-circuit & gives the same result as &&;
        // rondaTerminable ensures the end sequence starts once.
        if (rondaTerminable & estaTerminando)
        {
            rondaTerminable = false;
            // The transition and the final zoom center on the victim; the zoom is skipped when no
            // character made the attack.
            Transicion.PosIn = personaje.Position;
            if (ataque.ShadowBrawler && zoomAlFinal) ZoomManager.Add(new EstadoZoom(personaje.Position, -1, tiempoEntradaZoom));
            StartCoroutine(FinDeRonda());
        }
    }
    bool CheckFinalRonda(ShadowBrawler ignorarEste = null)
    {
        int cualidadGanadora = -1;
        foreach (var item in vivosPorEquipo.Keys)
        {
            bool tieneVivo = false;
            foreach (var sb in vivosPorEquipo[item])
            {
                if (sb) { tieneVivo = true; break; }
            }
            if (tieneVivo)
            {
                if (cualidadGanadora == -1) cualidadGanadora = item;
                else return false;
            }
        }
        if (cualidadGanadora != -1 || ShadowBrawler.Todos.Count <= 1) return true;
        return false;
    }
    System.Collections.IEnumerator FinDeRonda()
    {
        // Waits for the default round ending, then stops the zoom and caps the replay moments
        // again before the replay or the move to the score screen.
        yield return StartCoroutine(Partida.TerminarRondaDefault(false, 1f, 0.65f, 0.1f));
        ZoomManager.Interrumpir();
        if (InstantReplay.InstantReplay.Activa) InstantReplay.InstantReplay.Activa.LimitarMomentosReplay(momentosReplayCount);
        yield return StartCoroutine(Partida.ReplayOrContinuar(Navegacion.DoNavegarAPuntaje));
    }
}
