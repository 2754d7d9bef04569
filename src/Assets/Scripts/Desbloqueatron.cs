/*
 * Tracks play statistics and awards achievements by listening to static game events, and decides
 * which world, skin, game mode or power-ups are ready to unlock. Awake makes the newest component
 * the shared instance reached through Q and subscribes the static handlers once. Round and match
 * handlers keep session flags and counters in static fields, and they write lifetime totals to
 * PlayerPrefs under fixed keys or under prefix plus world id. The unlock selectors compare those
 * totals with each candidate's requirements. When a bell or capsule appeared in a round and
 * nothing was unlocked, the "ignore" routines rewrite the last-unlock marks so the next offer is
 * pushed back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Desbloqueatron : MonoBehaviour
{
    /// <summary>
    /// Last time, in Time.time seconds, each player showed control activity during the current
    /// round. It is cleared at every round start and feeds the logroNotPause check in Update.
    /// </summary>
    private Dictionary<Jugador, float> ultimaActividadJoystick = new();
    /// <summary>
    /// Same idea as ultimaActividadJoystick, but it covers the whole match. It is cleared only when
    /// a round starts while no match is running, and the pause menu also refreshes it, so pausing
    /// never counts as idling.
    /// </summary>
    private Dictionary<Jugador, float> ultimaActividadJoystickRealtime = new();

    /// <summary>
    /// Only one instance is tracked. Every static accessor that reads an inspector value goes
    /// through Q, so it throws a NullReferenceException if no Desbloqueatron has run Awake yet.
    /// </summary>
    private static Desbloqueatron instancia;
    public static Desbloqueatron Q => instancia;

    /// <summary>
    /// Raised after IgnorarMundo and IgnorarSkin have rewritten their last-unlock marks, so
    /// listeners can refresh.
    /// </summary>
    public static UnityEvent AlIgnorarMundo = new UnityEvent();
    public static UnityEvent AlIgnorarSkin = new UnityEvent();

    /// <summary>
    /// Guards Subscribir and Desubscribir so the static handlers are attached at most once, even
    /// when instances are replaced.
    /// </summary>
    private static bool subscrito;
    /// <summary>
    /// Achievement flags. They are static, so they survive scene loads and instance replacement,
    /// and most are never reset once set.
    /// </summary>
    private static bool firstKill;
    private static bool notCoop;
    private static bool notNinjaWayCumplido;
    private static bool machinegunCumplido;
    /// <summary>
    /// Per-brawler timestamp of the previous melee attack, and below it of the previous bow attack.
    /// AlAtacarShadowBrawler uses them to measure the gap between consecutive attacks.
    /// </summary>
    private static Dictionary<Jugador, float> ultimoAtaque = new();
    private static Dictionary<Jugador, float> ultimoAtaqueArco = new();
    /// <summary>
    /// Run length of attacks whose gap stayed within the time window. A gap over the window resets
    /// it to 0.
    /// </summary>
    private static Dictionary<Jugador, int> ataquesSeguidos = new();
    private static Dictionary<Jugador, int> ataquesSeguidosArco = new();
    /// <summary>
    /// True between AlIniciarRonda and the end or close of that round. Update uses it to gate the
    /// round-based achievement checks.
    /// </summary>
    private static bool enRonda;
    /// <summary>
    /// Time.time of the last brawler death, or of the round start. Update unlocks logroNotCoop once
    /// Time.time - lastKillT reaches tiempoNotCoop.
    /// </summary>
    private static float lastKillT;
    /// <summary>
    /// Unscaled time at round start. It is used to measure the round length in AlTerminarRonda and
    /// AlCerrarRonda.
    /// </summary>
    private static float tiempoInicio;
    /// <summary>
    /// Keeps the exact attack delegate added to each brawler's AlAtacar so it can be removed with
    /// RemoveListener on death, because a new lambda would not match the one added.
    /// </summary>
    private static Dictionary<ShadowBrawler, UnityEngine.Events.UnityAction> shadowbrawlerActionsAtt =
        new Dictionary<ShadowBrawler, UnityEngine.Events.UnityAction>();

    /// <summary>
    /// PlayerPrefs keys for the lifetime round count, play time in seconds and completed matches,
    /// read and written by the static properties below.
    /// </summary>
    public static string RondasTerminadasStats = "Stats.RondasTerminadas";
    public static string TiempoGameplayStats = "Stats.TiempoGameplay";
    public static string PartidasCompletadasStats = "Stats.PartidasCompletadas";

    /// <summary>
    /// Serializable group of persisted stat variables. The per-world time entries use the same
    /// "Mundo.Tiempo." + id key scheme as SetTiempoJugadoMundo.
    /// </summary>
    [System.Serializable]
    public class DataContainer
    {
        public MivoroPlayerPrefsVariable tiempoGameplayTotal = new MivoroPlayerPrefsVariable(0f, TiempoGameplayStats);
        public MivoroPlayerPrefsVariable partidasTotales = new MivoroPlayerPrefsVariable(0, PartidasCompletadasStats);

        public MivoroPlayerPrefsVariable tiempoMundoUrbano =
            new MivoroPlayerPrefsVariable(0f, mundoTiempoPrefix + "urbano");
        public MivoroPlayerPrefsVariable tiempoMundoRuinas =
            new MivoroPlayerPrefsVariable(0f, mundoTiempoPrefix + "ruinas");
        public MivoroPlayerPrefsVariable tiempoMundoCyberpunk =
            new MivoroPlayerPrefsVariable(0f, mundoTiempoPrefix + "cyberpunk");
        public MivoroPlayerPrefsVariable tiempoMundoNaturaleza =
            new MivoroPlayerPrefsVariable(0f, mundoTiempoPrefix + "nature");
        public MivoroPlayerPrefsVariable tiempoMundoSteampunk =
            new MivoroPlayerPrefsVariable(0f, mundoTiempoPrefix + "steampunk");
        public MivoroPlayerPrefsVariable tiempoMundoCalabozo =
            new MivoroPlayerPrefsVariable(0f, mundoTiempoPrefix + "calabozo");
    }
    /// <summary>
    /// Inspector-exposed instance of the persisted stat group.
    /// </summary>
    public DataContainer tiemposYPartidas;
    /// <summary>
    /// Seconds without input before Update sends the game back to the intro. A value of 0 or less
    /// turns the idle timer off.
    /// </summary>
    public float tiempoDeEsperaIntroAuto;
    /// <summary>
    /// Accumulated idle time in unscaled seconds. Pause, being in the intro, a transition or any
    /// control activity resets it to 0.
    /// </summary>
    private float tiempoEsperaActual;

    /// <summary>
    /// Maps every level scene name to the world that lists it. Read it through MundosIndexados,
    /// which rebuilds it while it is empty.
    /// </summary>
    private static Dictionary<string, Mundo> mundosIndexados = new Dictionary<string, Mundo>();
    /// <summary>
    /// Key prefixes. The three Mundo.* prefixes are followed by a world id, while the
    /// Stats.UltimoDesbloqueo* strings are complete keys used as they stand.
    /// </summary>
    public static string mundoTiempoPrefix = "Mundo.Tiempo.";
    public static string mundoRondasPrefix = "Mundo.Rondas.";
    public static string ultimoSkinRondasPrefix = "Mundo.UltimoDesbloqueoSkinRondas.";

    public static string ultimoMundoTiempoPrefix = "Stats.UltimoDesbloqueoMundoTiempo";
    public static string ultimoMundoRondasPrefix = "Stats.UltimoDesbloqueoMundoRondas";

    public static string ultimoModoTiempoPrefix = "Stats.UltimoDesbloqueoModoTiempo";
    public static string ultimoModoRondasPrefix = "Stats.UltimoDesbloqueoModoRondas";

    public static string ultimoItemTiempoPrefix = "Stats.UltimoDesbloqueoItemTiempo";
    public static string ultimoItemRondasPrefix = "Stats.UltimoDesbloqueoItemRondas";


    private static bool notPauseAch;
    private static bool loseFriendAch;

    /// <summary>
    /// Unlock pacing values. A t field is a time in seconds and a p field a count, and each "Mas"
    /// value is multiplied by how many of that kind are already unlocked. IgnorarMundo and
    /// IgnorarSkin combine them as base + Mas × unlocked.
    /// </summary>
    [Header("Desbloqueo Mundos")]
    [SerializeField] float tMundosUnlock;
    [SerializeField] float tMasMundosUnlock;
    [SerializeField] int pMundosUnlock;
    [SerializeField] int pMasMundosUnlock;
    [Header("Desbloqueo Skins")]
    [SerializeField] float tSkinsUnlock;
    [SerializeField] float tMasSkinsUnlock;
    [SerializeField] int pSkinsUnlock;
    [SerializeField] int pMasSkinsUnlock;
    [Header("Desbloqueo Modos")]
    [SerializeField] float tModosUnlock;
    [SerializeField] float tMasModosUnlock;
    [SerializeField] int pModosUnlock;
    [SerializeField] int pMasModosUnlock;
    [Header("Desbloqueo Items")]
    [SerializeField] float tItemsUnlock;
    [SerializeField] float tMasItemsUnlock;
    [SerializeField] int pItemsUnlock;
    [SerializeField] int pMasItemsUnlock;
    /// <summary>
    /// Slack added back when a world or skin offer is ignored. It keeps the rewritten mark closer
    /// to the current totals than the full threshold would.
    /// </summary>
    [Header("Espera al ignorar")]
    [SerializeField] float esperaIgnorarTiempo;
    [SerializeField] int esperaIgnorarRondas;

    /// <summary>
    /// Thresholds in seconds for the round-length and no-kill achievements.
    /// </summary>
    public float tiempoLightningRound = 1f;
    public float tiempoToTheBifes = 60f;
    public float tiempoNotCoop = 60f;

    [Header("Achievements")]
    [StringAsLogro]
    public string[] logrosPartidas;
    [StringAsLogro]
    public string[] logrosMundos;
    [StringAsLogro]
    public string[] logrosSkins;
    [StringAsLogro]
    public string[] logrosItems;
    [StringAsLogro]
    public string[] logrosArmas;
    [Header("Misc Achievements")]
    [StringAsLogro]
    public string logroFirstBlood;
    [StringAsLogro]
    public string logroCasiHacker;
    [StringAsLogro]
    public string logroFlawlessMatch;
    [StringAsLogro]
    public string logroLightningRound;
    [StringAsLogro]
    public string logroToTheBifes;
    [StringAsLogro]
    public string logroRematch;
    [StringAsLogro]
    public string logroNemesis;
    [StringAsLogro]
    public string logroHighestStakes;
    [StringAsLogro]
    public string logroNotCoop;
    [StringAsLogro]
    public string logroPacifist;
    [StringAsLogro]
    public string logroSavageParty;
    [StringAsLogro]
    public string logroScoreWinner;
    [StringAsLogro]
    public string logroRealWinner;
    [StringAsLogro]
    public string logroBestParty;
    [StringAsLogro]
    public string logroUnfairWorld;
    [StringAsLogro]
    public string logroGatilloFacil;
    [StringAsLogro]
    public string logroMachineGun;
    [StringAsLogro]
    public string logroNotNinjaWay;
    [StringAsLogro]
    public string logroLoseAFriend;
    [StringAsLogro]
    public string logroNotPause;
    [StringAsLogro]
    public string logroDontLikeGame;
    [StringAsLogro]
    public string logroNessi;
    [StringAsLogro]
    public string logroWorldZero;
    [StringAsLogro]
    public string logroLetItSnow;

    /// <summary>
    /// Count and time-window thresholds for the misc achievements. Each one is compared in the
    /// handler named after the achievement.
    /// </summary>
    public int cantidadRondasSavage = 4;
    public int cantidadBestParty = 30;
    public int cantidadUnfairWorld = 3;
    public int cantidadMachineGun = 10;
    public float tiempoMachineGun = 3f;
    public int cantidadNotNinja = 10;
    public float tiempoNotNinja = 3f;
    public float tiempoLoseAFriend = 60f;
    public float tiempoNotPause = 15f;
    public int cantidadNessi = 10;

    [Header("Logros Single Player")]
    [StringAsLogro]
    public string logroSingleGreedy;
    [StringAsLogro]
    public string logroSingleSpeedRunner;
    [StringAsLogro]
    public string logroSingleImmortal;
    [StringAsLogro]
    public string logroSingleGhost;
    [StringAsLogro]
    public string logroSingleBiggestFan;
    [StringAsLogro]
    public string logroSingleDontGetGame;
    public int cantidadDontGetGame = 3;

    /// <summary>
    /// True from the first round of a match until AlCompletarPartida or AlCerrarRonda ends it.
    /// </summary>
    private static bool enPartida;
    private static float tInicioPartida;
    private static bool bestParty;

    /// <summary>
    /// Matches completed since the game started. It is not persisted; it only drives
    /// logroBestParty.
    /// </summary>
    private static int cantPartidasSesion;
    /// <summary>
    /// Set by AlTerminarSinEmpate together with mayorPuntajeGanador, and cleared at round start,
    /// round end and match completion. While it is true, AlMorirShadowBrawler can grant
    /// logroRealWinner.
    /// </summary>
    private static bool enPuntajeFinal;
    private static float mayorPuntajeGanador;
    /// <summary>
    /// Distinct single-player level indices completed since the last AlComenzarPartidaSingle.
    /// </summary>
    private static List<int> nivelesPasadosAlHilo = new List<int>();
    /// <summary>
    /// Set by any single-player death. It is reset only when a single-player run starts at level 0,
    /// so a run must begin there to qualify for logroSingleImmortal.
    /// </summary>
    private static bool diedSinglePlayer;
    /// <summary>
    /// Consecutive single-player level endings where fueInvisible was false. An invisible finish or
    /// a recorded ghost on a level with visions resets it.
    /// </summary>
    private static int vistoSingleSeguidas;

    /// <summary>
    /// Debug overrides. Each one makes the matching selector return its candidate regardless of
    /// requirements, and the selector clears the flag when it uses it.
    /// </summary>
    public static bool forzarDesbloquearMundo = false;
    public static bool forzarDesbloquearSkin = false;
    public static bool forzarDesbloquearPowerup = false;
    public static bool forzarDesbloquearModo = false;
    private static bool nessiCumplido;
    private static bool zeroWorldCumplido;

    /// <summary>
    /// These getters are not pure. Reading one can clear a forzarDesbloquear flag, so read each one
    /// once per check and keep the result.
    /// </summary>
    public static Mundo MundoDesbloqueable { get { return Q.MundoADesbloquear(); } }
    public static Skin SkinDesbloqueable { get { return Q.SkinADesbloquear(); } }
    public static DescriptorModoJuego ModoDesbloqueable { get { return Q.ModoADesbloquear(); } }
    public static PowerUp[] ItemDesbloqueable { get { return Q.ItemADesbloquear(); } }


    /// <summary>
    /// A newer instance wins: the previous one's GameObject is destroyed. Because Destroy is
    /// deferred, the old OnDestroy sees instancia already replaced and skips Desubscribir, so the
    /// static listeners stay attached.
    /// </summary>
    private void Awake()
    {
        if (instancia)
        {
            Destroy(instancia.gameObject);
        }

        instancia = this;
        DontDestroyOnLoad(gameObject);
        // Has no effect when the handlers are already attached, thanks to the subscrito guard.
        Subscribir();
    }

    /// <summary>
    /// Rebuilds the level-to-world map from the scene list. If the list or its world collection is
    /// missing or empty, the existing map is left untouched.
    /// </summary>
    static void IndexarMundos()
    {
        if (Navegacion.ListaDeEscenas != null && Navegacion.ListaDeEscenas.Mundos != null && Navegacion.ListaDeEscenas.Mundos.Count > 0)
        {
            mundosIndexados = new Dictionary<string, Mundo>();

            foreach (Mundo mundo in Navegacion.ListaDeEscenas.Mundos)
            {
                foreach (string nivel in mundo.niveles)
                {
                    // Dictionary.Add throws ArgumentException if the same level name appears in
                    // two worlds or twice in one.
                    mundosIndexados.Add(nivel, mundo);
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Only the current shared instance detaches the handlers. A replaced instance being
        // destroyed leaves them in place.
        if (instancia == this)
            Desubscribir();
    }

    /// <summary>
    /// Attaches the static handlers to every event this class reacts to. Desubscribir must remove
    /// exactly the same set, so keep the two lists in step.
    /// </summary>
    static void Subscribir()
    {
        if (!subscrito)
        {
            Partida.AlIniciarRonda.AddListener(AlIniciarRonda);
            Partida.AlTerminarRonda.AddListener(AlTerminarRonda);
            Partida.AlCerrar.AddListener(AlCerrarRonda);
            ControlRonda.AlInstanciarCampana.AddListener(AlInstanciarCampana);
            ControlRonda.AlInstanciarCapsulaSkin.AddListener(AlInstanciarCapsulaPlayer);
            ControlRonda.AlDesbloquearMundo.AddListener(AlDesbloquearMundo);
            ControlRonda.AlDesbloquearSkin.AddListener(AlDesbloquearSkin);
            MenuPuntaje.AlCompletarPartida.AddListener(AlCompletarPartida);
            ShadowBrawler.AlReportarMuerte.AddListener(AlMorirShadowBrawler);
            ShadowBrawler.AlReportarCreacion.AddListener(AlCrearShadowBrawler);
            MenuModoVersus.AlAbrirConfiguracion.AddListener(AlAbrirConfiguracion);
            MenuRematch.AlRematch.AddListener(AlRematch);
            MenuPuntaje.AlDesempate.AddListener(AlDesempate);
            ControlRonda.AlHighestStakes.AddListener(AlHighestStakes);
            PantallaResultados.AlMostrarResultados.AddListener(AlMostrarResultados);
            MenuPuntaje.AlTerminarSinEmpate.AddListener(AlTerminarSinEmpate);
            PantallaResultados.AlMismoGanador.AddListener(AlMismoGanador);
            ControlRondaPortaluz.AlMatarAliado.AddListener(AlMatarAliado);
            ModoSinglePlayer.AlSetSingleCompleted.AddListener(AlSetSingleCompleted);
            ModoSinglePlayer.AlSetSingleOnTime.AddListener(AlSetSingleOnTime);
            ModoSinglePlayer.AlSetSingleTime.AddListener(AlSetSingleTime);
            ModoSinglePlayer.AlSetSingleCristals.AddListener(AlSetSingleCristals);
            ModoSinglePlayer.AlSetSingleGhost.AddListener(AlSetSingleGhost);
            MenuModoSingle.AlComenzarPartida.AddListener(AlComenzarPartidaSingle);
            ControlRondaSinglePlayer.AlMorirSinglePlayer.AddListener(AlMorirSinglePlayer);
            ResultadosSinglePlayer.AlFinNivelVisto.AddListener(AlFinNivelVisto);
            PelotaJueguito.AlJueguito.AddListener(AlJueguitoPelota);
            MenuModoVersus.AlAceptarSinMundos.AddListener(AlAceptarSinMundos);
            subscrito = true;
        }
    }

    /// <summary>
    /// Mirror of Subscribir. Clearing subscrito lets a later Awake attach the handlers again.
    /// </summary>
    static void Desubscribir()
    {
        if (subscrito)
        {
            Partida.AlIniciarRonda.RemoveListener(AlIniciarRonda);
            Partida.AlTerminarRonda.RemoveListener(AlTerminarRonda);
            Partida.AlCerrar.RemoveListener(AlCerrarRonda);
            ControlRonda.AlInstanciarCampana.RemoveListener(AlInstanciarCampana);
            ControlRonda.AlInstanciarCapsulaSkin.RemoveListener(AlInstanciarCapsulaPlayer);
            ControlRonda.AlDesbloquearMundo.RemoveListener(AlDesbloquearMundo);
            ControlRonda.AlDesbloquearSkin.RemoveListener(AlDesbloquearSkin);
            MenuPuntaje.AlCompletarPartida.RemoveListener(AlCompletarPartida);
            ShadowBrawler.AlReportarMuerte.RemoveListener(AlMorirShadowBrawler);
            ShadowBrawler.AlReportarCreacion.RemoveListener(AlCrearShadowBrawler);
            MenuModoVersus.AlAbrirConfiguracion.RemoveListener(AlAbrirConfiguracion);
            MenuRematch.AlRematch.RemoveListener(AlRematch);
            MenuPuntaje.AlDesempate.RemoveListener(AlDesempate);
            ControlRonda.AlHighestStakes.RemoveListener(AlHighestStakes);
            PantallaResultados.AlMostrarResultados.RemoveListener(AlMostrarResultados);
            MenuPuntaje.AlTerminarSinEmpate.RemoveListener(AlTerminarSinEmpate);
            PantallaResultados.AlMismoGanador.RemoveListener(AlMismoGanador);
            ControlRondaPortaluz.AlMatarAliado.RemoveListener(AlMatarAliado);
            ModoSinglePlayer.AlSetSingleCompleted.RemoveListener(AlSetSingleCompleted);
            ModoSinglePlayer.AlSetSingleOnTime.RemoveListener(AlSetSingleOnTime);
            ModoSinglePlayer.AlSetSingleTime.RemoveListener(AlSetSingleTime);
            ModoSinglePlayer.AlSetSingleCristals.RemoveListener(AlSetSingleCristals);
            ModoSinglePlayer.AlSetSingleGhost.RemoveListener(AlSetSingleGhost);
            MenuModoSingle.AlComenzarPartida.RemoveListener(AlComenzarPartidaSingle);
            ControlRondaSinglePlayer.AlMorirSinglePlayer.RemoveListener(AlMorirSinglePlayer);
            ResultadosSinglePlayer.AlFinNivelVisto.RemoveListener(AlFinNivelVisto);
            PelotaJueguito.AlJueguito.RemoveListener(AlJueguitoPelota);
            MenuModoVersus.AlAceptarSinMundos.RemoveListener(AlAceptarSinMundos);
            subscrito = false;
        }
    }

    /// <summary>
    /// Runs for every brawler death. It records the kill time for logroNotCoop, grants
    /// logroFirstBlood on the first death of the round that has a brawler attacker, and checks the
    /// final-scoring comeback case. It also detaches the attack listener stored for the dead
    /// brawler.
    /// </summary>
    static void AlMorirShadowBrawler(Ataque a, ShadowBrawler sb)
    {
        // The time is recorded even when there is no attacker, so any death postpones
        // logroNotCoop.
        lastKillT = Time.time;
        if (!firstKill)
        {
            if (a && a.ShadowBrawler && sb)
            {
                firstKill = true;
                Achievements.Unlock(Q.logroFirstBlood);
            }
        }

        int vivos = 0;

        for (int i = 0; i < ShadowBrawler.Todos.Count; i++)
        {
            if (ShadowBrawler.Todos[i] != sb)
            {
                vivos++;
            }
        }

        // logroRealWinner needs final scoring to be active, exactly one other brawler remaining,
        // and a killer whose points are below the leading score passed to AlTerminarSinEmpate.
        if (sb && a && a.ShadowBrawler && enPuntajeFinal && vivos == 1 && a.ShadowBrawler.Puntos < mayorPuntajeGanador)
        {
            Achievements.Unlock(Q.logroRealWinner);
        }

        // Removing the stored delegate keeps a dead brawler from feeding attack streaks, and
        // clears its entry for reuse.
        if (shadowbrawlerActionsAtt.TryGetValue(sb, out UnityEngine.Events.UnityAction act))
        {
            sb.AlAtacar.RemoveListener(act);
            shadowbrawlerActionsAtt.Remove(sb);
        }
    }

    /// <summary>
    /// Measures streaks of fast attacks per brawler. Melee weapons (neither ArcoMultiflex nor
    /// KamaMultiflex) feed logroNotNinjaWay and ArcoMultiflex feeds logroMachineGun, while
    /// KamaMultiflex feeds neither.
    /// </summary>
    static void AlAtacarShadowBrawler(ShadowBrawler sb)
    {
        // Example with cantidadNotNinja 10 and tiempoNotNinja 3: the first attack only stores its
        // time, and each later attack within 3 s adds 1. It therefore takes 11 attacks in a row,
        // each within 3 s of the last, to reach 10.
        if (!notNinjaWayCumplido && !(sb.Arma is ArcoMultiflex) && !(sb.Arma is KamaMultiflex))
        {
            // The streak is only updated from the second attack on, because the first attack has
            // no previous time to compare with.
            if (ultimoAtaque.TryGetValue(sb, out var t))
            {
                if(!ataquesSeguidos.ContainsKey(sb))
                {
                    ataquesSeguidos.Add(sb, 0);
                }

                // The gap uses scaled Time.time, so slow-motion or pause changes how long the
                // window lasts in real time.
                float dif = Time.time - t;
                if(dif <= Q.tiempoNotNinja)
                {
                    ataquesSeguidos[sb]++;
                }
                else
                {
                    ataquesSeguidos[sb] = 0;
                }

                // The timestamp moves forward on every attack, so the window is measured between
                // consecutive attacks, not from the start of the streak.
                ultimoAtaque[sb] = Time.time;
                if(ataquesSeguidos[sb] >= Q.cantidadNotNinja)
                {
                    Achievements.Unlock(Q.logroNotNinjaWay);
                    notNinjaWayCumplido = true;
                }
            }
            else
            {
                // First recorded attack of this brawler in the round. AlIniciarRonda clears these
                // dictionaries.
                ultimoAtaque.Add(sb, Time.time);
            }
        }
        // Same streak logic for the bow, with its own dictionaries, threshold and window.
        if (!machinegunCumplido && sb.Arma is ArcoMultiflex)
        {
            if (ultimoAtaqueArco.TryGetValue(sb, out var t))
            {
                if (!ataquesSeguidosArco.ContainsKey(sb))
                {
                    ataquesSeguidosArco.Add(sb, 0);
                }

                float dif = Time.time - t;
                if (dif <= Q.tiempoMachineGun)
                {
                    ataquesSeguidosArco[sb]++;
                }
                else
                {
                    ataquesSeguidosArco[sb] = 0;
                }

                ultimoAtaqueArco[sb] = Time.time;
                if (ataquesSeguidosArco[sb] >= Q.cantidadMachineGun)
                {
                    Achievements.Unlock(Q.logroMachineGun);
                    machinegunCumplido = true;
                }
            }
            else
            {
                ultimoAtaqueArco.Add(sb, Time.time);
            }
        }
    }

    /// <summary>
    /// Hooks a per-brawler lambda to the brawler's AlAtacar so the shared static handler knows
    /// which brawler attacked.
    /// </summary>
    static void AlCrearShadowBrawler(ShadowBrawler sb)
    {
        if (sb)
        {
            // The lambda captures sb, which is how AlAtacarShadowBrawler receives the brawler
            // without an event argument.
            UnityEngine.Events.UnityAction act = new UnityEngine.Events.UnityAction(() => 
            {
                AlAtacarShadowBrawler(sb);
            });
            sb.AlAtacar.AddListener(act);
            // Only the first delegate per brawler is stored, so only that one can be removed
            // later.
            if(!shadowbrawlerActionsAtt.ContainsKey(sb))
            {
                shadowbrawlerActionsAtt.Add(sb, act);
            }
        }
    }

    static void AlAbrirConfiguracion()
    {
        Achievements.Unlock(Q.logroCasiHacker);
    }

    static void AlRematch()
    {
        Achievements.Unlock(Q.logroRematch);
    }

    static void AlDesempate()
    {
        Achievements.Unlock(Q.logroNemesis);
    }

    static void AlHighestStakes()
    {
        Achievements.Unlock(Q.logroHighestStakes);
    }

    /// <summary>
    /// Checks the results-screen achievements. logroPacifist unlocks if any single player has zero
    /// kills, and the two kill-share checks need at least two players and cantidadRondasSavage
    /// rounds.
    /// </summary>
    static void AlMostrarResultados()
    {
        foreach(var j in Jugador.Todes)
        {
            if(ContadorMedallas.Kills.DameStat(j) == 0f)
            {
                Achievements.Unlock(Q.logroPacifist);
                break;
            }
        }

        if (Jugador.Todes.Count >= 2 && ContadorMedallas.RondasEstaPartida >= Q.cantidadRondasSavage)
        {
            // One kill per opponent per round. For example, 3 players over 4 rounds gives 4 × 2 =
            // 8 kills, so logroSavageParty needs at least 8 kills in total.
            int killsTotales = ContadorMedallas.RondasEstaPartida * (Jugador.Todes.Count - 1);

            if (ContadorMedallas.KillsEnPuntaje.DameTotal() >= killsTotales)
            {
                Achievements.Unlock(Q.logroSavageParty);
            }

            // logroScoreWinner needs the kill-count leader to hold at least half of that figure:
            // with 8 it needs 4 or more kills, and at least one kill must exist overall.
            if (ContadorMedallas.KillsEnPuntaje.DameTotal() > 0 && ContadorMedallas.KillsEnPuntaje.DameStat(ContadorMedallas.KillsEnPuntaje.DameGanador()) >= killsTotales / 2f)
            {
                Achievements.Unlock(Q.logroScoreWinner);
            }
        }
    }

    /// <summary>
    /// Lifetime round total stored in PlayerPrefs. Increment with ++ reads and writes the pref in
    /// one statement.
    /// </summary>
    public static int RondasTerminadas
    { 
        get 
        { 
            return PlayerPrefs.GetInt(RondasTerminadasStats, 0); 
        }
        set
        { 
            PlayerPrefs.SetInt(RondasTerminadasStats, value); 
        }
    }

    public static int PartidasCompletadas
    {
        get
        {
            return PlayerPrefs.GetInt(PartidasCompletadasStats, 0);
        }
        set
        {
            PlayerPrefs.SetInt(PartidasCompletadasStats, value);
        }
    }

    public static float TiempoGameplay
    {
        get
        {
            return PlayerPrefs.GetFloat(TiempoGameplayStats, 0f);
        }
        set
        {
            PlayerPrefs.SetFloat(TiempoGameplayStats, value);
        }
    }

    /// <summary>
    /// Runs the time-based achievement checks each frame, plus the idle timer that returns the game
    /// to the intro.
    /// </summary>
    void Update()
    {
        // logroNotPause unlocks when every tracked player's last input is at least tiempoNotPause
        // seconds old while a round runs. If no player is tracked, no activity is found and it
        // unlocks at once.
        if(enRonda && !notPauseAch)
        {
            foreach(var j in Jugador.Todes)
            {
                // A player seen for the first time starts with the current time, so they are not
                // counted as idle since time 0.
                if (!ultimaActividadJoystick.ContainsKey(j))
                {
                    ultimaActividadJoystick.Add(j, Time.time);
                }
                else if(j.Control.Actividad)
                {
                    ultimaActividadJoystick[j] = Time.time;
                }
            }

            // A single recent input from anyone is enough to block the achievement.
            bool actividad = false;
            foreach(var p in ultimaActividadJoystick)
            {
                if(Time.time - p.Value < tiempoNotPause)
                {
                    actividad = true;
                    break;
                }
            }

            if(!actividad)
            {
                notPauseAch = true;
                Achievements.Unlock(Q.logroNotPause);
            }
        }

        // logroLoseAFriend unlocks when some, but not all, players have gone tiempoLoseAFriend
        // seconds without input during a match.
        if(enPartida && !loseFriendAch)
        {
            foreach (var j in Jugador.Todes)
            {
                if (!ultimaActividadJoystickRealtime.ContainsKey(j))
                {
                    ultimaActividadJoystickRealtime.Add(j, Time.time);
                }
                else if (j.Control.Actividad)
                {
                    ultimaActividadJoystickRealtime[j] = Time.time;
                }
                else if (MenuPausa.pausado)
                {
                    // Pausing counts as activity, so time spent in the pause menu never makes a
                    // player idle.
                    ultimaActividadJoystickRealtime[j] = Time.time;
                }
            }

            {
                // Example with 3 players and tiempoLoseAFriend 60: one or two idle for 60 s or
                // more unlocks it, but all three idle does not.
                int zombies = 0;

                foreach (var p in ultimaActividadJoystickRealtime)
                {
                    if (Time.time - p.Value >= tiempoLoseAFriend)
                    {
                        zombies++;
                    }
                }

                if (zombies > 0 && zombies < Jugador.Todes.Count)
                {
                    loseFriendAch = true;
                    Achievements.Unlock(Q.logroLoseAFriend);
                }
            }
        }

        //Not Coop
        if (!notCoop && enRonda)
        {
            // No death for tiempoNotCoop seconds since the last kill or the round start.
            if (Time.time - lastKillT >= tiempoNotCoop)
            {
                notCoop = true;
                Achievements.Unlock(Q.logroNotCoop);
            }
        }

        // Idle timer back to the intro. It counts unscaled seconds only outside pause, the intro
        // scene and transitions.
        if(tiempoDeEsperaIntroAuto > 0f)
        {
            if(!MenuPausa.pausado && Navegacion.UltimoCargado != Navegacion.ListaDeEscenas.intro && !Transicion.Activa)
            {
                tiempoEsperaActual += Time.unscaledDeltaTime;
            }
            else
            {
                tiempoEsperaActual = 0;
            }

            // Input on any control resets the timer, even from devices not bound to a player.
            for (int i = 0; i < Controles.Todos.Count; i++)
            {
                if (Controles.Todos[i].Actividad)
                {
                    tiempoEsperaActual = 0;
                    break;
                }
            }

            // DoNavegarAIntro is called on every frame the threshold stays reached, since nothing
            // here resets the timer after the call.
            if (tiempoEsperaActual >= tiempoDeEsperaIntroAuto)
            {
                Navegacion.DoNavegarAIntro();
            }
        }
    }

    /// <summary>
    /// Static pass-throughs to the inspector values of the shared instance. Setting one changes the
    /// live component, not a saved value.
    /// </summary>
    public static float TModosUnlock { get { return Q.tModosUnlock; } set { Q.tModosUnlock = value; } }
    public static float TMasModosUnlock { get { return Q.tMasModosUnlock; } set { Q.tMasModosUnlock = value; } }
    public static int PModosUnlock { get { return Q.pModosUnlock; } set { Q.pModosUnlock = value; } }
    public static int PMasModosUnlock { get { return Q.pMasModosUnlock; } set { Q.pMasModosUnlock = value; } }

    public static float TItemsUnlock { get { return Q.tItemsUnlock; } set { Q.tItemsUnlock = value; } }
    public static float TMasItemsUnlock { get { return Q.tMasItemsUnlock; } set { Q.tMasItemsUnlock = value; } }
    public static int PItemsUnlock { get { return Q.pItemsUnlock; } set { Q.pItemsUnlock = value; } }
    public static int PMasItemsUnlock { get { return Q.pMasItemsUnlock; } set { Q.pMasItemsUnlock = value; } }

    /// <summary>
    /// Counts come from the scene list and the skin list, and either falls back to 0 when its
    /// source is missing.
    /// </summary>
    public static int MundosDesbloqueados { get { return Navegacion.ListaDeEscenas ? Navegacion.ListaDeEscenas.MundosDesbloqueadosCount : 0; } }
    public static int SkinsDesbloqueados { get { return Skin.ListaDesbloqueados != null ? Skin.ListaDesbloqueados.Count : 0; } }

    /// <summary>
    /// Every per-world accessor has two overloads. The string form maps a level name to its world
    /// through MundosIndexados and logs if the level is not listed (getters then return 0). The
    /// Mundo form builds the key from the world id.
    /// </summary>
    public static void SetTiempoJugadoMundo(string nivel, float value)
    {
        if(MundosIndexados.ContainsKey(nivel))
        {
            SetTiempoJugadoMundo(MundosIndexados[nivel], value);
        }
        else
        {
            Debug.Log("Mundo no indexado");
        }
    }

    /// <summary>
    /// A null or empty id is refused with an error, so no key is written with an empty suffix.
    /// </summary>
    public static void SetTiempoJugadoMundo(Mundo mundo, float value)
    {
        if(mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return;
        }
        PlayerPrefs.SetFloat(mundoTiempoPrefix + mundo.id, value);
    }

    /// <summary>
    /// Returns the accumulated round time in seconds for the world that contains the given level,
    /// or 0 if the level is not listed.
    /// </summary>
    public static float GetTiempoJugadoMundo(string nivel)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            return GetTiempoJugadoMundo(MundosIndexados[nivel]);
        }
        else
        {
            Debug.Log("Mundo no indexado");
            return 0f;
        }
    }

    /// <summary>
    /// A missing pref reads as 0, so a world never played reports 0 seconds.
    /// </summary>
    public static float GetTiempoJugadoMundo(Mundo mundo)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return 0f;
        }
        return PlayerPrefs.GetFloat(mundoTiempoPrefix + mundo.id, 0);
    }

    /// <summary>
    /// Stores the round count for the world of the given level, through the same level-to-world
    /// lookup.
    /// </summary>
    public static void SetRondasJugadasMundo(string nivel, int value)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            SetRondasJugadasMundo(MundosIndexados[nivel], value);
        }
        else
        {
            Debug.Log("Mundo no indexado");
        }
    }

    public static void SetRondasJugadasMundo(Mundo mundo, int value)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return;
        }
        PlayerPrefs.SetInt(mundoRondasPrefix + mundo.id, value);
    }

    public static int GetRondasJugadasMundo(string nivel)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            return GetRondasJugadasMundo(MundosIndexados[nivel]);
        }
        else
        {
            Debug.Log("Mundo no indexado");
            return 0;
        }
    }

    public static int GetRondasJugadasMundo(Mundo mundo)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return 0;
        }
        return PlayerPrefs.GetInt(mundoRondasPrefix + mundo.id, 0);
    }

    /// <summary>
    /// Mark of the world's play time when its last skin was unlocked or ignored. IgnorarSkin and
    /// AlDesbloquearSkin write it.
    /// </summary>
    public static void SetUltimoDesbloqueoSkinMundoTiempo(string nivel, float value)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            SetUltimoDesbloqueoSkinMundoTiempo(MundosIndexados[nivel], value);
        }
        else
        {
            Debug.Log("Mundo no indexado");
        }
    }

    public static void SetUltimoDesbloqueoSkinMundoTiempo(Mundo mundo, float value)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return;
        }
        // Unlike the other per-world keys, this prefix is written inline and is not exposed as a
        // field.
        PlayerPrefs.SetFloat("Mundo.UltimoDesbloqueoSkinTiempo." + mundo.id, value);
    }

    public static float GetUltimoDesbloqueoSkinMundoTiempo(string nivel)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            return GetUltimoDesbloqueoSkinMundoTiempo(MundosIndexados[nivel]);
        }
        else
        {
            Debug.Log("Mundo no indexado");
            return 0f;
        }
    }

    public static float GetUltimoDesbloqueoSkinMundoTiempo(Mundo mundo)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return 0f;
        }
        return PlayerPrefs.GetFloat("Mundo.UltimoDesbloqueoSkinTiempo." + mundo.id, 0);
    }

    public static void SetUltimoDesbloqueoSkinMundoRondas(string nivel, int value)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            SetUltimoDesbloqueoSkinMundoRondas(MundosIndexados[nivel], value);
        }
        else
        {
            Debug.Log("Mundo no indexado");
        }
    }

    public static void SetUltimoDesbloqueoSkinMundoRondas(Mundo mundo, int value)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return;
        }
        PlayerPrefs.SetInt(ultimoSkinRondasPrefix + mundo.id, value);
    }

    public static int GetUltimoDesbloqueoSkinMundoRondas(string nivel)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            return GetUltimoDesbloqueoSkinMundoRondas(MundosIndexados[nivel]);
        }
        else
        {
            Debug.Log("Mundo no indexado");
            return 0;
        }
    }

    public static int GetUltimoDesbloqueoSkinMundoRondas(Mundo mundo)
    {
        if (mundo.id == null || mundo.id == string.Empty)
        {
            Debug.LogError("Mundo sin id");
            return 0;
        }
        return PlayerPrefs.GetInt(ultimoSkinRondasPrefix + mundo.id, 0);
    }


    /// <summary>
    /// Global marks of the lifetime time and round totals at the last world, mode and item unlock.
    /// IgnorarMundo writes adjusted world marks instead.
    /// </summary>
    public static float UltimoDesbloqueoMundoTiempo
    {
        get
        {
            return PlayerPrefs.GetFloat(ultimoMundoTiempoPrefix, 0);
        }
        set
        {
            PlayerPrefs.SetFloat(ultimoMundoTiempoPrefix, value);
        }
    }

    public static int UltimoDesbloqueoMundoRondas
    {
        get
        {
            return PlayerPrefs.GetInt(ultimoMundoRondasPrefix, 0);
        }
        set
        {
            PlayerPrefs.SetInt(ultimoMundoRondasPrefix, value);
        }
    }

    public static float UltimoDesbloqueoModoTiempo
    {
        get
        {
            return PlayerPrefs.GetFloat(ultimoModoTiempoPrefix, 0);
        }
        set
        {
            PlayerPrefs.SetFloat(ultimoModoTiempoPrefix, value);
        }
    }

    public static int UltimoDesbloqueoModoRondas
    {
        get
        {
            return PlayerPrefs.GetInt(ultimoModoRondasPrefix, 0);
        }
        set
        {
            PlayerPrefs.SetInt(ultimoModoRondasPrefix, value);
        }
    }

    public static float UltimoDesbloqueoItemTiempo
    {
        get
        {
            return PlayerPrefs.GetFloat(ultimoItemTiempoPrefix, 0);
        }
        set
        {
            PlayerPrefs.SetFloat(ultimoItemTiempoPrefix, value);
        }
    }

    public static int UltimoDesbloqueoItemRondas
    {
        get
        {
            return PlayerPrefs.GetInt(ultimoItemRondasPrefix, 0);
        }
        set
        {
            PlayerPrefs.SetInt(ultimoItemRondasPrefix, value);
        }
    }

    /// <summary>
    /// More pass-throughs to the instance thresholds, for worlds, skins and the ignore slack.
    /// </summary>
    public static float TMundosUnlock { get { return Q.tMundosUnlock; } set { Q.tMundosUnlock = value; } }
    public static float TMasMundosUnlock { get { return Q.tMasMundosUnlock; } set { Q.tMasMundosUnlock = value; } }
    public static int PMundosUnlock { get { return Q.pMundosUnlock; } set { Q.pMundosUnlock = value; } }
    public static int PMasMundosUnlock { get { return Q.pMasMundosUnlock; } set { Q.pMasMundosUnlock = value; } }

    public static float TSkinsUnlock { get { return Q.tSkinsUnlock; } set { Q.tSkinsUnlock = value; } }
    public static float TMasSkinsUnlock { get { return Q.tMasSkinsUnlock; } set { Q.tMasSkinsUnlock = value; } }
    public static int PSkinsUnlock { get { return Q.pSkinsUnlock; } set { Q.pSkinsUnlock = value; } }
    public static int PMasSkinsUnlock { get { return Q.pMasSkinsUnlock; } set { Q.pMasSkinsUnlock = value; } }

    public static float EsperaIgnorarTiempo { get { return Q.esperaIgnorarTiempo; } set { Q.esperaIgnorarTiempo = value; } }
    public static int EsperaIgnorarRondas { get { return Q.esperaIgnorarRondas; } set { Q.esperaIgnorarRondas = value; } }

    /// <summary>
    /// Lazy access to the level-to-world map. It re-indexes on every read while the map is empty,
    /// including when the scene list is not ready yet.
    /// </summary>
    public static Dictionary<string, Mundo> MundosIndexados
    {
        get
        {
            if (mundosIndexados == null || mundosIndexados.Count <= 0)
            {
                IndexarMundos();
            }
            return mundosIndexados;
        }
    }

    /// <summary>
    /// Resets the per-round tracking, checks the darkness-with-visibility setting, and starts match
    /// tracking on the first round of a match.
    /// </summary>
    static void AlIniciarRonda()
    {
        ultimoAtaque.Clear();
        ataquesSeguidos.Clear();
        ultimoAtaqueArco.Clear();
        ataquesSeguidosArco.Clear();
        // Only the round-scoped activity map is cleared here. The match-scoped map is cleared
        // below, only when a new match begins.
        Q.ultimaActividadJoystick.Clear();

        if (Partida.ronda is ControlRondaHeadhunters)
        {
            if((Partida.ronda as ControlRondaHeadhunters).TodosSiempreVisibles && (Partida.ronda as ControlRondaHeadhunters).LucesApagadas)
            {
                Achievements.Unlock(Q.logroDontLikeGame);
            }
        }
        else if (Partida.ronda is ControlRondaMataMata)
        {
            if ((Partida.ronda as ControlRondaMataMata).TodosSiempreVisibles && (Partida.ronda as ControlRondaMataMata).LucesApagadas)
            {
                Achievements.Unlock(Q.logroDontLikeGame);
            }
        }

        // lastKillT starts at the round start, so the no-kill timer counts from here.
        enPuntajeFinal = false;
        lastKillT = Time.time;
        enRonda = true;
        firstKill = false;
        tiempoInicio = Time.unscaledTime;

        // enPartida is still true on later rounds, so tInicioPartida and the match activity map
        // keep their values across the match.
        if (!enPartida)
        {
            Q.ultimaActividadJoystickRealtime.Clear();
            enPartida = true;
            tInicioPartida = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Normal round end: checks the speed achievements, adds the round to the lifetime totals and
    /// to the current world, then applies the ignore rules.
    /// </summary>
    static void AlTerminarRonda()
    {
        // Forgetting the stored delegates here means AlMorirShadowBrawler can no longer remove
        // them after the round.
        shadowbrawlerActionsAtt.Clear();
        enPuntajeFinal = false;
        if (enRonda)
        {
            enRonda = false;
            // Round length in unscaled seconds, so pause and time-scale changes still count toward
            // it.
            float tr = Time.unscaledTime - tiempoInicio;
            float tp = Time.unscaledTime - tiempoInicio;
            // Example with tiempoLightningRound 1 and tiempoToTheBifes 60: a 0.8 s round unlocks
            // both, and a 45 s round only logroToTheBifes.
            if (Q.tiempoLightningRound >= tr)
            {
                Achievements.Unlock(Q.logroLightningRound);
            }
            if (tp <= Q.tiempoToTheBifes)
            {
                Achievements.Unlock(Q.logroToTheBifes);
            }

            // Lifetime and per-world totals are updated only if a round was actually running, so a
            // second end event for the same round adds nothing.
            RondasTerminadas++;
            TiempoGameplay += tr;

            // Keyed by the last loaded scene name, which must be a level listed in some world.
            // Otherwise the getter logs and returns 0, and the setter writes nothing.
            float tsesion = GetTiempoJugadoMundo(Navegacion.UltimoCargado) + tr;
            SetTiempoJugadoMundo(Navegacion.UltimoCargado, tsesion);

            float rsesion = GetRondasJugadasMundo(Navegacion.UltimoCargado) + 1;
            SetRondasJugadasMundo(Navegacion.UltimoCargado, (int)rsesion);

            // Must run after the world totals are updated, since IgnorarMundo and IgnorarSkin
            // build their marks from those totals.
            ChequearIgnorado();
        }
    }

    /// <summary>
    /// Match closed mid-round: the elapsed time and the round still go to the world totals, but
    /// RondasTerminadas and the speed achievements are skipped, and the match itself ends.
    /// </summary>
    static void AlCerrarRonda()
    {
        shadowbrawlerActionsAtt.Clear();
        enPuntajeFinal = false;
        enPartida = false;
        if(enRonda)
        {
            enRonda = false;
            float tr = Time.unscaledTime - tiempoInicio;
            TiempoGameplay += tr;

            float tsesion = GetTiempoJugadoMundo(Navegacion.UltimoCargado) + tr;
            SetTiempoJugadoMundo(Navegacion.UltimoCargado, tsesion);

            float rsesion = GetRondasJugadasMundo(Navegacion.UltimoCargado) + 1;
            SetRondasJugadasMundo(Navegacion.UltimoCargado, (int)rsesion);

            ChequearIgnorado();
        }
    }

    /// <summary>
    /// Completed match: counts it for the session and lifetime totals, unlocks count-based match
    /// achievements, and checks for a deathless winner.
    /// </summary>
    static void AlCompletarPartida()
    {
        enPuntajeFinal = false;

        // Session counter for logroBestParty. With cantidadBestParty 30, the 30th completed match
        // since launch unlocks it.
        cantPartidasSesion++;
        if(!bestParty && cantPartidasSesion >= Q.cantidadBestParty)
        {
            bestParty = true;
            Achievements.Unlock(Q.logroBestParty);
        }

        PartidasCompletadas++;
        enPartida = false;
        
        // Each configured achievement unlocks once its integer condition is at or below the
        // lifetime total. Unknown ids are skipped through AchExiste.
        for(int i = 0; i < Q.logrosPartidas.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosPartidas[i]) && Achievements.GetCondicionInt(Q.logrosPartidas[i]) <= PartidasCompletadas)
            {
                Achievements.Unlock(Q.logrosPartidas[i]);
            }
        }

        // Highest score among players who reached the winning score. It stays -1 if nobody reached
        // it, so no player can match it below.
        float ganPuntaje = -1;
        foreach(var j in Jugador.Todes)
        {
            if(j.Puntos >= Partida.PuntajeGanador && j.Puntos > ganPuntaje)
            {
                ganPuntaje = j.Puntos;
            }
        }

        // Every player tied at that top score with zero deaths unlocks logroFlawlessMatch.
        foreach(var j in Jugador.Todes)
        {
            if(j.Puntos == ganPuntaje && ContadorMedallas.Muertes.DameStat(j) == 0f)
            {
                Achievements.Unlock(Q.logroFlawlessMatch);
            }
        }
    }

    /// <summary>
    /// Called when scoring ends without a tie. It stores the leader's score and enables the
    /// final-scoring check in AlMorirShadowBrawler.
    /// </summary>
    static void AlTerminarSinEmpate(float _mayorPuntajeGanador)
    {
        mayorPuntajeGanador = _mayorPuntajeGanador;
        enPuntajeFinal = true;
    }

    /// <summary>
    /// The event count plus one is compared. With cantidadUnfairWorld 3, a count of 2 is enough.
    /// </summary>
    static void AlMismoGanador(int cantidadDeVeces)
    {
        if(cantidadDeVeces+1 >= Q.cantidadUnfairWorld)
        {
            Achievements.Unlock(Q.logroUnfairWorld);
        }
    }

    static void AlMatarAliado()
    {
        Achievements.Unlock(Q.logroGatilloFacil);
    }

    /// <summary>
    /// Starting a single-player run clears the completed-level set and the visible-finish streak.
    /// Only a start at level 0 clears the death flag.
    /// </summary>
    static void AlComenzarPartidaSingle(int level)
    {
        nivelesPasadosAlHilo.Clear();
        vistoSingleSeguidas = 0;
        if(level == 0)
        {
            diedSinglePlayer = false;
        }
    }

    static void AlMorirSinglePlayer()
    {
        diedSinglePlayer = true;
    }

    /// <summary>
    /// Counts consecutive visible level finishes. With cantidadDontGetGame 3, the third in a row
    /// unlocks logroSingleDontGetGame, and an invisible finish restarts the count.
    /// </summary>
    static void AlFinNivelVisto(bool fueInvisible)
    {
        if(fueInvisible)
        {
            vistoSingleSeguidas = 0;
            return;
        }

        vistoSingleSeguidas++;

        if (vistoSingleSeguidas >= Q.cantidadDontGetGame)
        {
            Achievements.Unlock(Q.logroSingleDontGetGame);
        }
    }

    /// <summary>
    /// Strictly more than cantidadNessi: with 10, an event reporting 11 unlocks logroNessi.
    /// </summary>
    static void AlJueguitoPelota(int jueguitos)
    {
        if(!nessiCumplido && jueguitos > Q.cantidadNessi)
        {
            Achievements.Unlock(Q.logroNessi);
        }
    }

    /// <summary>
    /// Unlocks logroWorldZero when the player accepts with no worlds selected, and only once per
    /// session.
    /// </summary>
    static void AlAceptarSinMundos()
    {
        if (!zeroWorldCumplido)
        {
            Achievements.Unlock(Q.logroWorldZero);
            zeroWorldCumplido = true;
        }
    }

    /// <summary>
    /// Each level counts once. When the number of distinct levels reaches the single-player level
    /// count, logroSingleBiggestFan unlocks, and logroSingleImmortal too if no death was recorded
    /// since a level-0 start.
    /// </summary>
    static void AlSetSingleCompleted(int level)
    {
        if(!nivelesPasadosAlHilo.Contains(level))
        {
            nivelesPasadosAlHilo.Add(level);
        }

        if(nivelesPasadosAlHilo.Count >= Navegacion.ListaDeEscenas.CantidadSinglePlayer)
        {
            Achievements.Unlock(Q.logroSingleBiggestFan);

            if(!diedSinglePlayer)
            {
                Achievements.Unlock(Q.logroSingleImmortal);
            }
        }
    }

    /// <summary>
    /// The level argument is not used: every level index from 0 to the count must report on-time.
    /// With no levels, the loop finds nothing missing and it unlocks.
    /// </summary>
    static void AlSetSingleOnTime(int level)
    {
        int n = Navegacion.ListaDeEscenas.CantidadSinglePlayer;

        bool c = true;
        for(int i = 0; i < n; i++)
        {
            if(!ModoSinglePlayer.GetSingleOnTime(i))
            {
                c = false;
                break;
            }
        }

        if(c)
        {
            Achievements.Unlock(Q.logroSingleSpeedRunner);
        }
    }

    static void AlSetSingleTime(int level)
    {
    }

    /// <summary>
    /// Only levels flagged with gems must have their crystals collected. Levels without gems are
    /// skipped, so if none has gems it unlocks.
    /// </summary>
    static void AlSetSingleCristals(int level)
    {
        int n = Navegacion.ListaDeEscenas.CantidadSinglePlayer;

        bool c = true;
        for (int i = 0; i < n; i++)
        {
            if(Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(i).gemas && !ModoSinglePlayer.GetSingleCristals(i))
            {
                c = false;
                break;
            }
        }

        if (c)
        {
            Achievements.Unlock(Q.logroSingleGreedy);
        }
    }

    /// <summary>
    /// A recorded ghost on a level with visions restarts the visible-finish streak. After that,
    /// every level with visions must have its ghost for logroSingleGhost.
    /// </summary>
    static void AlSetSingleGhost(int level)
    {
        if(Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(level).visiones && ModoSinglePlayer.GetSingleGhost(level))
        {
            vistoSingleSeguidas = 0;
        }

        int n = Navegacion.ListaDeEscenas.CantidadSinglePlayer;

        bool c = true;
        for (int i = 0; i < n; i++)
        {
            if (Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(i).visiones && !ModoSinglePlayer.GetSingleGhost(i))
            {
                c = false;
                break;
            }
        }

        if (c)
        {
            Achievements.Unlock(Q.logroSingleGhost);
        }
    }

    /// <summary>
    /// Reads ModoDesbloqueable once, which may consume forzarDesbloquearModo, then unlocks what it
    /// returned.
    /// </summary>
    public static PopUpGenerico ChequearModoUnlock()
    {
        return ChequearModoUnlock(ModoDesbloqueable);
    }

    /// <summary>
    /// Unlocks the mode, records the lifetime totals as the last mode unlock, and shows a copy of
    /// the mode's popup filled with the mode-unlock title and the mode name. Returns null when no
    /// mode is given.
    /// </summary>
    public static PopUpGenerico ChequearModoUnlock(DescriptorModoJuego modo)
    {
        if(modo != null)
        {
            modo.Bloqueado = false;
            AlDesbloquearModo();
            // A copy is instantiated so the shared popup asset is not modified.
            var messagePop = Instantiate(modo.popUpDesbloqueo);
            messagePop.titulo = ConfiguracionShadowBrawlers.TituloModoUnlock;
            messagePop.subtitulo = modo.Nombre;
            return PopUpGenerico.Desbloquear(messagePop, false, null);
        }

        return null;
    }

    /// <summary>
    /// Unlocks every power-up returned by ItemDesbloqueable, grants at most one matching item
    /// achievement for each, and returns their popups. Returns an empty array, not null, when
    /// nothing unlocks.
    /// </summary>
    public static PopupContenido[] ChequearPowerUpUnlock()
    {
        List<PopupContenido> popups = new List<PopupContenido>();
        PowerUp[] p = ItemDesbloqueable;

        if (p != null && p.Length > 0)
        {
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] != null)
                {
                    p[i].Bloqueado = false;

                    // The first achievement whose string condition equals the item id wins, thanks
                    // to the break.
                    for(int u = 0; u < Q.logrosItems.Length; u++)
                    {
                        if (Achievements.AchExiste(Q.logrosItems[u]) && Achievements.GetCondicionString(Q.logrosItems[u]) == p[i].Id)
                        {
                            Achievements.Unlock(Q.logrosItems[u]);
                            break;
                        }
                    }

                    var messagePop = Instantiate(p[i].popUpDesbloqueo);
                    messagePop.subtitulo = p[i].Nombre;
                    popups.Add(messagePop);
                }
            }
        }

        return popups.ToArray();
    }
    
    /// <summary>
    /// Searches item achievements first, then weapon achievements, and stops at the first whose
    /// condition equals the collectable id.
    /// </summary>
    public static void DesbloquearAchColectable(Colectable colectable)
    {
        for (int i = 0; i < Q.logrosItems.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosItems[i]) && Achievements.GetCondicionString(Q.logrosItems[i]) == colectable.Id)
            {
                Achievements.Unlock(Q.logrosItems[i]);
                return;
            }
        }
        for (int i = 0; i < Q.logrosArmas.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosArmas[i]) && Achievements.GetCondicionString(Q.logrosArmas[i]) == colectable.Id)
            {
                Achievements.Unlock(Q.logrosArmas[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Set when a bell or skin capsule appears during the round. AlDesbloquearMundo and
    /// AlDesbloquearSkin clear them, so only an offer left unused reaches ChequearIgnorado.
    /// </summary>
    static bool campana;
    static bool capsula;

    static void AlInstanciarCampana()
    {
        campana = true;
    }

    static void AlInstanciarCapsulaPlayer()
    {
        capsula = true;
    }

    /// <summary>
    /// Applies the ignore rules at round end for each offer that appeared and was not taken: the
    /// bell delays the next world and the capsule delays the current world's next skin.
    /// </summary>
    static void ChequearIgnorado()
    {
        if(campana)
        {
            print("Ignorando mundo");
            IgnorarMundo();
        }
        if(capsula)
        {
            print("Ignorando mundo");
            IgnorarSkin(Navegacion.UltimoCargado);
        }

        // Both flags reset after every check, so each offer is judged within its own round.
        campana = false;
        capsula = false;
    }

    /// <summary>
    /// Returns the scene list's next world once lifetime play time and completed matches reach that
    /// world's requirements, otherwise null. The force flag skips the requirements and is cleared.
    /// </summary>
    Mundo MundoADesbloquear()
    {
        var mundo = Navegacion.ListaDeEscenas.MundoParaDesbloquear;

        // Forcing returns the candidate even if it is null, and the flag is still consumed.
        if (forzarDesbloquearMundo)
        {
            forzarDesbloquearMundo = false;
            return mundo;
        }

        // Both requirements must hold. For example, tiempoDesbloqueo 600 and partidasDesbloqueo 2
        // need 600 s or more played and 2 or more matches.
        if (mundo != null && TiempoGameplay >= mundo.tiempoDesbloqueo && PartidasCompletadas >= mundo.partidasDesbloqueo)
        {
            return mundo;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Finds the next skin for the world containing the last loaded scene, or null if that scene is
    /// not a listed level.
    /// </summary>
    Skin SkinADesbloquear()
    {
        string mundoActivo = Navegacion.UltimoCargado;
        if (MundosIndexados.ContainsKey(mundoActivo))
        {
            return SkinADesbloquear(MundosIndexados[mundoActivo]);
        }
        else
        {
            Debug.Log("Mundo no indexado");
            return null;
        }
    }

    /// <summary>
    /// Walks the world's associated skins in order and returns the first locked, non-ignored one
    /// whose time requirement is met. Forcing returns the first locked, non-ignored skin
    /// regardless.
    /// </summary>
    Skin SkinADesbloquear(Mundo mundo)
    {
        for (int i = 0; i < mundo.skinsAsociados.Count; i++)
        {
            var s = Skin.Get(mundo.skinsAsociados[i]);
            if (s != null && !s.Ignorar && s.Bloqueado)
            {
                // The time check is strict: with tiempoDesbloqueo 300, a world played exactly 300
                // s does not qualify. An unmet skin does not stop the scan, so a later skin with a
                // lower requirement can be returned.
                if (forzarDesbloquearSkin)
                {
                    forzarDesbloquearSkin = false;
                    return s;
                }
                else if(GetTiempoJugadoMundo(mundo) > s.tiempoDesbloqueo)
                {
                    return s;
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Same pattern as MundoADesbloquear, for the mode from ModosDeJuego.
    /// </summary>
    DescriptorModoJuego ModoADesbloquear()
    {
        var modo = ModosDeJuego.ModoParaDesbloquear;
        if (forzarDesbloquearModo)
        {
            forzarDesbloquearModo = false;
            return modo;
        }

        if (modo != null && PartidasCompletadas >= modo.partidasParaDesbloquear && TiempoGameplay >= modo.tiempoParaDesbloquear)
        {
            return modo;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Gathers every locked, not-early-ignored power-up whose match and time requirements are met.
    /// </summary>
    PowerUp[] ItemADesbloquear()
    {
        List<PowerUp> p = new List<PowerUp>();

        foreach (var itemPowerUp in ConfiguracionShadowBrawlers.ListaPowerUps)
        {
            // Any eligible item clears the force flag, so forcing only matters when nothing
            // qualifies naturally.
            if(itemPowerUp != null && PartidasCompletadas >= itemPowerUp.partidasDesbloqueo && TiempoGameplay >= itemPowerUp.tiempoDesbloqueo
                && itemPowerUp.Bloqueado && !itemPowerUp.IgnorarPorEarly)
            {
                p.Add(itemPowerUp);
                forzarDesbloquearPowerup = false;
            }
            else if (forzarDesbloquearPowerup)
            {
                // When forcing, only one item is added, and only if nothing was collected before
                // it in the scan.
                if (itemPowerUp != null && itemPowerUp.Bloqueado && !itemPowerUp.IgnorarPorEarly && p.Count == 0)
                {
                    forzarDesbloquearPowerup = false;
                    p.Add(itemPowerUp);
                }
            }
        }

        // Returns null instead of an empty array, which ChequearPowerUpUnlock handles with its
        // null and length check.
        return p.Count > 0 ? p.ToArray() : null;
    }
    /// <summary>
    /// Records the lifetime totals at the moment an item is unlocked.
    /// </summary>
    public static void AlDesbloquearItem()
    {
        UltimoDesbloqueoItemTiempo = TiempoGameplay;
        UltimoDesbloqueoItemRondas = RondasTerminadas;
    }

    /// <summary>
    /// Grants the first weapon achievement whose condition equals the weapon id.
    /// </summary>
    public static void AlDesbloquearArma(Arma a)
    {
        for (int i = 0; i < Q.logrosArmas.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosArmas[i]) && Achievements.GetCondicionString(Q.logrosArmas[i]) == a.Id)
            {
                Achievements.Unlock(Q.logrosArmas[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Records the lifetime totals at the moment a mode is unlocked.
    /// </summary>
    static void AlDesbloquearModo()
    {
        UltimoDesbloqueoModoTiempo = TiempoGameplay;
        UltimoDesbloqueoModoRondas = RondasTerminadas;
    }

    /// <summary>
    /// Records the lifetime totals as the last world unlock, clears the bell flag so this round's
    /// offer is not treated as ignored, and grants the first world achievement matching the id.
    /// </summary>
    static void AlDesbloquearMundo(string mundoId)
    {
        UltimoDesbloqueoMundoTiempo = TiempoGameplay;
        UltimoDesbloqueoMundoRondas = RondasTerminadas;
        campana = false;

        for (int i = 0; i < Q.logrosMundos.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosMundos[i]) && Achievements.GetCondicionString(Q.logrosMundos[i]) == mundoId)
            {
                Achievements.Unlock(Q.logrosMundos[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Snapshots the current world's time and rounds as its last skin unlock and clears the capsule
    /// flag, then grants the first matching skin achievement.
    /// </summary>
    static void AlDesbloquearSkin(string skinId)
    {
        string mundoId = Navegacion.UltimoCargado;
        SetUltimoDesbloqueoSkinMundoTiempo(mundoId, GetTiempoJugadoMundo(mundoId));
        SetUltimoDesbloqueoSkinMundoRondas(mundoId, GetRondasJugadasMundo(mundoId));
        // Clearing capsula here is what keeps ChequearIgnorado from treating an accepted capsule
        // as ignored.
        capsula = false;

        for (int i = 0; i < Q.logrosSkins.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosSkins[i]) && Achievements.GetCondicionString(Q.logrosSkins[i]) == skinId)
            {
                Achievements.Unlock(Q.logrosSkins[i]);
                return;
            }
        }
    }

    public static void DesbloquearAchSkin(Skin skin)
    {
        DesbloquearAchSkin(skin.id);
    }

    /// <summary>
    /// Grants only the skin achievement, with no unlock marks, for skins unlocked outside the
    /// capsule flow.
    /// </summary>
    public static void DesbloquearAchSkin(string skinId)
    {
        for (int i = 0; i < Q.logrosSkins.Length; i++)
        {
            if (Achievements.AchExiste(Q.logrosSkins[i]) && Achievements.GetCondicionString(Q.logrosSkins[i]) == skinId)
            {
                Achievements.Unlock(Q.logrosSkins[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Level-name entry point. It logs and does nothing if the level is not in any world.
    /// </summary>
    static void IgnorarSkin(string nivel)
    {
        if (MundosIndexados.ContainsKey(nivel))
        {
            IgnorarSkin(MundosIndexados[nivel]);
        }
        else
        {
            Debug.Log("Mundo no indexado - Ignorar Skin");
        }
    }

    static void IgnorarSkin(Mundo mundo)
    {
        // Example with world time 300, TSkinsUnlock 120, TMasSkinsUnlock 60, 2 skins unlocked and
        // EsperaIgnorarTiempo 30: the mark is 300 − (120 + 120) + 30 = 90, which leaves the
        // current time 210 s past the mark, 30 s less than the full 240 s threshold.
        float tiempo = GetTiempoJugadoMundo(mundo) - (TSkinsUnlock + TMasSkinsUnlock * SkinsDesbloqueados) + EsperaIgnorarTiempo;
        SetUltimoDesbloqueoSkinMundoTiempo(mundo, tiempo);

        // Same formula for rounds, using the world's round count and the p thresholds. The result
        // can be negative when the world has few rounds.
        int rondas = GetRondasJugadasMundo(mundo) - (PSkinsUnlock + PMasSkinsUnlock * SkinsDesbloqueados) + EsperaIgnorarRondas;
        SetUltimoDesbloqueoSkinMundoRondas(mundo, rondas);
        AlIgnorarSkin.Invoke();
    }
    
    /// <summary>
    /// Rewrites the global world-unlock marks from the lifetime totals so they sit the world
    /// threshold minus the ignore slack behind the current totals, then raises AlIgnorarMundo.
    /// </summary>
    static void IgnorarMundo()
    {
        // Example with 50 rounds, PMundosUnlock 10, PMasMundosUnlock 5, 2 worlds unlocked and
        // EsperaIgnorarRondas 3: r = 50 − 20 + 3 = 33, which leaves the total 17 rounds past the
        // mark.
        int r = Desbloqueatron.RondasTerminadas - (PMundosUnlock + PMasMundosUnlock * MundosDesbloqueados) + EsperaIgnorarRondas;
        UltimoDesbloqueoMundoRondas = r;
        float t = Desbloqueatron.TiempoGameplay - (TMundosUnlock + TMasMundosUnlock * MundosDesbloqueados) + EsperaIgnorarTiempo;
        UltimoDesbloqueoMundoTiempo = t;
        AlIgnorarMundo.Invoke();
    }
}
