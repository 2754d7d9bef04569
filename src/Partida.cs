/*
 * Runs a match from start to close. One persistent Partida object holds the game-mode descriptor,
 * and static methods start matches and rounds, spawn characters, weapons and power-ups, end or
 * cancel rounds, and chain the unlock popups shown after the results. Most state is static: the
 * current instance, the current round, the occupied spawn points and the popup flags. The methods
 * reach each other through Actual and ronda, not through instance references. IniciarPartida
 * resets scores and calls IniciarRonda, which saves scores for CancelarRonda and waits for the
 * transition's fade-out before it creates the round object; many helpers then hand work to that
 * round when it exists and use their own default behaviour when it does not.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// Es la clase de alto nivel encargada del manejo de instancias (creación y destrucción).
public class Partida : MonoBehaviour
{
    /// <summary>
    /// The single current instance; Awake assigns it, and every static member reaches the match
    /// through Actual.
    /// </summary>
    private static Partida actual;
    public static Partida Actual
    {
        get
        {
            return actual;
        }
        set
        {
            actual = value;
        }
    }

    public static string EscenarioPreCombate
    {
        // Returns null when there is no current match or when the mode names no pre-combat scene,
        // so callers only need a null check.
        get => Actual
            ? string.IsNullOrEmpty(ModoDeJuego.EscenaPreCombate)
                ? null
                : ModoDeJuego.EscenaPreCombate
            : null;
    }
    public static DescriptorModoJuego ModoDeJuego
    {
        // Returns null whenever no Partida exists, so the static helpers that read the mode can
        // run before a match is created.
        get => !Actual ? null : Actual.modoDeJuego;
    }
    /// <summary>
    /// Falls back to 100 points when there is no mode to read the target score from.
    /// </summary>
    public static float PuntajeGanador
    {   get => !ModoDeJuego
            ? 100 
            : ModoDeJuego.PuntajeParaGanar;
    }

    /// <summary>
    /// Converting a mode descriptor gives the current Partida with that mode set, and creates one
    /// if needed. When a new GameObject is made, AddComponent runs Awake at once and Awake assigns
    /// actual, so the return below points to the new component.
    /// </summary>
    public static implicit operator Partida(DescriptorModoJuego modo)
    {
        if (actual)
        {
            actual.modoDeJuego = modo;
        }
        else
        {
            GameObject nueva = new GameObject("Partida");
            nueva.AddComponent<Partida>().modoDeJuego = modo;
        }

        return actual;
    }
    

    /// Desde que corre el juego, cuantas partidas se iniciaron.
    public static int numeroDePartidasIniciadas = 0;

    #region Eventos
    /// <summary>
    /// Phase notifications: IniciarPartida raises the match start, JoinJugadorDefault raises a
    /// player joining, VfxInicioRonda raises the round start after the intro effect,
    /// TerminarRondaDefault raises the round end, CancelarRonda raises cancellation, and Cerrar
    /// raises AlCerrar after destroying its objects.
    /// </summary>
    public static UnityEvent AlIniciarPartida = new UnityEvent();
    public static UnityEvent AlUnirseJugador = new UnityEvent();
    public static UnityEvent AlIniciarRonda = new UnityEvent();
    public static UnityEvent AlTerminarRonda = new UnityEvent();
    public static UnityEvent AlCerrar = new UnityEvent();
    public static UnityEvent AlCancelar = new UnityEvent();
    #endregion

    ///Instancia de ronda actual.
    public static ControlRonda ronda;

    /// En una partida hay una ronda actual, y anteriores a esta. Esto es el numero de esta ronda contando cuantas alguna vez se jugaron.
    public int NumeroDeRonda { get; private set; }

    /// Este es el reglamento del modo de juego de esta Partida.
    [SerializeField]
    private DescriptorModoJuego modoDeJuego;

    /// <summary>
    /// Maps each spawn point to the item placed on it. A listed point stays disabled until
    /// LimpiarPateameOcupados finds its item gone or moved away.
    /// </summary>
    private static Dictionary<Pateame, Item> pateamesOcupados = new Dictionary<Pateame, Item>();
    /// <summary>
    /// Makes the newest Partida the current one and logs a warning if another already exists. The
    /// object is moved to the root because DontDestroyOnLoad only works on root GameObjects, and
    /// that call keeps the match alive across scene loads.
    /// </summary>
    private void Awake()
    {
        if (actual)
        {
            Debug.LogWarning("creacion de segunda partida", gameObject);
            Destroy(actual);
        }

        actual = this;

        if (transform.parent)
        {
            transform.SetParent(null);
        }

        DontDestroyOnLoad(gameObject);
    }
    #region Listas del Desbloqueatron
    /// <summary>
    /// Pending power-up unlock popups for CerrarResultados; null means the list has not been built
    /// yet in the current results cycle.
    /// </summary>
    private static List<PopupContenido> popupPowerUps;
    /// <summary>
    /// Set once a mode or item unlock popup has been shown, so cerrarPopUpsRevancha can act on it
    /// when the popup chain ends.
    /// </summary>
    private static bool recienDesbloqueoModo;
    private static bool recienDesbloqueoItem;
    #endregion
    ///Inicia la partida.
    public static void IniciarPartida()
    {
        // The round counter restarts at zero; the IniciarRonda call at the end raises it to 1 for
        // the first round.
        Actual.NumeroDeRonda = 0;

        foreach (Jugador j in Jugador.Todes)
        {
            j.Puntos = 0;
        }

        // Builds this match's scene pool without the mode's blacklisted scenes, before the first
        // round navigates.
        Navegacion.ListaDeEscenas.GenerarUrna(ModoDeJuego.EscenasBlacklist);
        numeroDePartidasIniciadas++;
        Debug.LogWarning("Hay codigo basura en partida.cs");

        AlIniciarPartida.Invoke();
        IniciarRonda();
    }

    ///Inicia la ronda.
    ///Recibe un boleano que determina si las escenas son aleatorias o no (por defecto son aleatorias).
    public static void IniciarRonda(bool nivelSiguienteOrdenado = false)
    {
        Actual.NumeroDeRonda++;

        foreach (Jugador j in Jugador.Todes)
        {
            // Saves a snapshot of each score so CancelarRonda can roll back points earned in a
            // round that gets cancelled.
            j.PuntosPrevios = j.Puntos;
        }

        // Only modes with a round prefab get a round object; otherwise ronda is left untouched and
        // the helpers fall back to the Partida instance.
        if (ModoDeJuego.Ronda)
        {
            // Each handler variable is declared as null first so the lambda can refer to itself
            // and unsubscribe after its first run.
            UnityAction evento = null;
            evento = () =>
            {
                // The round is instantiated on the transition's fade-out rather than immediately.
                ronda = Instantiate(ModoDeJuego.Ronda);
                Transicion.AlFadeOut.RemoveListener(evento);
                ronda.ChequearYPrepararCampana(Desbloqueatron.MundoDesbloqueable);
            };

            UnityAction eventoPop = null;
            eventoPop = () =>
            {
                // Tutorial que se le muestra al jugador la primera vez al iniciar la ronda
                if (!ModoDeJuego.yaMostroTip && ModoDeJuego.popupTip != null)
                {
                    // The flag is set before the tip is shown, so the tip appears only the first
                    // time a round of this mode starts.
                    ModoDeJuego.yaMostroTip = true;
                    var tut = PopUpGenerico.Desbloquear(
                        Instantiate(ModoDeJuego.popupTip),
                        true,
                        null);

                    tut.Subtitulo = (string)ModoDeJuego.Nombre;

                    Transicion.Tarea txS = new Transicion.Tarea();
                    txS.VincularInterrupcion(tut.AlCerrar);
                }
                Navegacion.AlOut.RemoveListener(eventoPop);
            };
            
            // Both listeners are registered before the navigation call below, so they are in place
            // for the events it leads to.
            Navegacion.AlOut.AddListener(eventoPop);
            Transicion.AlFadeOut.AddListener(evento);
        }
        // The ordered option goes to the next scene in sequence; the default picks a random scene.
        if (nivelSiguienteOrdenado)
        {
            Navegacion.DoNavegarANivelCiclico();
        }
        else
        {
            Navegacion.DoNavegarANivelRandom();
        }
    }

    public static void ApagarLucesAlCargar()
    {
        // Defers switching off the 2D lights until the next scene load; the handler unsubscribes
        // itself after one run.
        SceneManager.sceneLoaded += RealizarApagadoDeLucesOnLoaded;
    }

    private static void RealizarApagadoDeLucesOnLoaded(Scene sc, LoadSceneMode modo)
    {
        RealizarApagadoDeLuces();
    }

    public static void RealizarApagadoDeLuces()
    {
        var luces = FindObjectsOfType<Luz2D>();

        foreach (Luz2D l in luces)
        {
            l.enabled = false;
        }

        // Because the unsubscribe is here, a direct call also cancels a pending deferred run;
        // removing a handler that is not subscribed has no effect.
        SceneManager.sceneLoaded -= RealizarApagadoDeLucesOnLoaded;
    }

    public static void DestruirTrampasAlCargar()
    {
        // Uses the same one-shot pattern as the lights: the traps of the next loaded scene are
        // destroyed once.
        SceneManager.sceneLoaded += RealizarDestruirTrampasOnLoaded;
    }

    private static void RealizarDestruirTrampasOnLoaded(Scene sc, LoadSceneMode modo)
    {
        RealizarDestruirTrampas();
    }

    public static void RealizarDestruirTrampas()
    {
        var trampas = FindObjectsOfType<Trampa>();

        foreach (Trampa l in trampas)
        {
            Destroy(l.gameObject);
        }

        SceneManager.sceneLoaded -= RealizarDestruirTrampasOnLoaded;
    }

    /// <summary> Genera a todos los brawlers en la escena,
    /// en una posición random y sin repetir (siempre y cuando cantidad de posiciones > que cantidad de jugadores)
    /// </summary>
    public static MivoroEstado GenerarPersonajesDefault(float duracionVueloFantasma = .25f)
    {
        // Draws positions without replacement from a copy and refills the copy when it runs out.
        // Example: with 3 starting positions and 5 players, the first 3 players get distinct
        // spots; players 4 and 5 draw from the refilled list, so they differ from each other but
        // may share a spot with earlier players.
        List<PosicionInicial> randomList = new List<PosicionInicial>(PosicionInicial.Todas);
        // Shared state attached to every brawler spawned here, keeping them visible and without
        // control until the intro effect ends.
        MivoroEstado visiblesYSinControl = new MivoroEstado("Visible sin control inicio de ronda");

        for (int i = 0; i < Jugador.Todes.Count; i++)
        {

            if (randomList.Count == 0)
            {
                randomList.AddRange(PosicionInicial.Todas);
            }

            PosicionInicial randomPosicion = randomList[Random.Range(0, randomList.Count)];

            randomList.Remove(randomPosicion);

            if (ronda)
            {
                // Players appear staggered: player i starts after DelayAparicionEntreBrawlers × i,
                // so with 0.2 s the third player (i = 2) starts at 0.4 s.
                ronda.StartCoroutine(GenerarPersonajeDesdeAfuera(
                    Jugador.Todes[i], randomPosicion, duracionVueloFantasma,
                    ConfiguracionShadowBrawlers.DelayAparicionEntreBrawlers * i, visiblesYSinControl));
            }
            else if (Actual)
            {
                // Without a round, each spawn starts immediately and no shared state is passed, so
                // the characters keep their control.
                Actual.StartCoroutine(GenerarPersonajeDesdeAfuera(
                    Jugador.Todes[i], randomPosicion, duracionVueloFantasma, 0));
            }
        }

        if (ronda)
        {
            // The intro effect waits for the last player's delay plus the flight time. Example: 4
            // players, a 0.2 s delay and a 0.25 s flight give 0.2 × 4 + 0.25 = 1.05 s.
            ronda.StartCoroutine(VfxInicioRonda(
                ConfiguracionShadowBrawlers.VfxInicioDeRonda,
                ConfiguracionShadowBrawlers.DelayAparicionEntreBrawlers * Jugador.Todes.Count + duracionVueloFantasma,
                visiblesYSinControl));

            return visiblesYSinControl;
        }
        else
        {
            // With no round, the state is interrupted at once and null is returned, so callers
            // have nothing to wait on.
            visiblesYSinControl.Interrumpido = true;
            return null;
        }
    }

    /// <summary>
    /// Round intro: waits, plays the effect, releases the shared state, announces the round start
    /// and gives each brawler its player's control.
    /// </summary>
    public static IEnumerator VfxInicioRonda(VfxBasico fxInicioRonda, float delaySpawn = 0, MivoroEstado estadoSinControlVisibles = null)
    {
        // This is a realtime wait, so time-scale changes such as slow motion do not stretch the
        // delay.
        yield return new WaitForSecondsRealtime(delaySpawn);

        if (fxInicioRonda)
        {
            // A reference whose scene has no root objects is treated as a prefab asset and
            // instantiated; an object already in a scene is used as is.
            if (fxInicioRonda.gameObject.scene.rootCount == 0)
            {
                fxInicioRonda = Instantiate(fxInicioRonda);
            }

            // Waits until the effect object is destroyed or its scene reports no root objects, so
            // the round start waits for the effect.
            while (fxInicioRonda
                && fxInicioRonda.gameObject.scene.rootCount != 0)
            {
                yield return null;
            }
        }

        if (estadoSinControlVisibles != null)
        {
            estadoSinControlVisibles.Interrumpido = true;
        }

        AlIniciarRonda.Invoke();

        foreach (ShadowBrawler b in ShadowBrawler.Todos)
        {
            // Only brawlers with no control but with a player get one; this reverses the null
            // control set during spawning.
            if (!b.Control
            && b.Jugador)
            {
                b.Control = b.Jugador.Control;
            }
        }
    }

    /// <summary>
    /// Flies a ghost from above the camera to pos, then replaces the ghost with the player's
    /// brawler.
    /// </summary>
    public static IEnumerator GenerarPersonajeDesdeAfuera(Jugador j, Vector3 pos,
        float duracionViaje = .25f, float delayPrevio = 0, MivoroEstado estadoSinControlVisibles = null)
    {
        if (delayPrevio > 0)
        {
            // This wait uses scaled time, unlike the realtime waits in VfxInicioRonda.
            yield return new WaitForSeconds(delayPrevio);
        }

        // The start point is 1.1 orthographic half-heights above the camera position, plus a point
        // 5% of the way from the camera to the target. Example: camera at (0,0), size 5 and target
        // (10,0) give (0,5.5) + (0.5,0) = (0.5,5.5).
        Vector2 posFantasma = (Vector2)Camera.main.transform.position + Vector2.up * Camera.main.orthographicSize * 1.1f;
        posFantasma += Vector2.Lerp(Camera.main.transform.position, pos, .05f);

        Fantasmin fantasma = Instantiate(j.PersonajePrefab.FantasminPrefab, posFantasma, Quaternion.identity);

        fantasma.Jugador = j;
        fantasma.Control = null;
        fantasma.Listo = true;

        float t = 0;
        float f = 0;

        // If duracionViaje is 0 or less, the loop is skipped and the brawler appears at once.
        while (t < duracionViaje)
        {
            t += Time.deltaTime;
            // f can pass 1 on the last frame, but Vector2.Lerp clamps its factor, so the ghost
            // ends exactly on pos.
            f = t / duracionViaje;

            Vector2 a = Vector2.Lerp(posFantasma, Camera.main.transform.position, f);
            Vector2 b = Vector2.Lerp(Camera.main.transform.position, pos, f);

            // The nested lerps form a quadratic Bézier curve with the camera position as control
            // point, so the path bends toward the camera instead of running straight.
            fantasma.transform.position = Vector2.Lerp(a, b, f);

            yield return null;

            // If something else destroyed the ghost, the coroutine ends and no brawler is created
            // for this player.
            if (!fantasma)
            {
                yield break;
            }
        }

        Destroy(fantasma.gameObject);

        var shadow = j.Crear(pos);

        if (estadoSinControlVisibles != null)
        {
            // The shared state is added to three behaviour channels and control is removed;
            // VfxInicioRonda later interrupts the state and restores control.
            shadow.visibleColoreado += estadoSinControlVisibles;
            shadow.GravedadDesactivada += estadoSinControlVisibles;
            shadow.animacionFlotando += estadoSinControlVisibles;
            shadow.Control = null;
        }
    }

    ///<summary> Genera las armas y los powerups en la escena,
    ///en una posición random y sin repetir (siempre y cuando haya posiciones libres).
    /// Recibe la cantidad de armas y de powerups a generar.
    ///</summary>
    public static void GenerarArmasEItemsDefault(Item armaAgarrable, Item powerUpAgarrable, int cantArmas, int cantPowerUp)
    {
        // Eliminamos los pateames ocupados viejos
        LimpiarPateameOcupados();

        // Null item arguments fall back to the configured default prefabs.
        if (!armaAgarrable)
        {
            armaAgarrable = ConfiguracionShadowBrawlers.ItemArma;
        }
        if (!powerUpAgarrable)
        {
            powerUpAgarrable = ConfiguracionShadowBrawlers.ItemPowerUp;
        }

        // A working copy of the spawn points; each point used is removed from it, so weapons and
        // power-ups never share a point within one call.
        List<Pateame> pateames = new List<Pateame>(Pateame.pateames);

        // Instanciamos las armas
        if (ConfiguracionShadowBrawlers.ListaArmaDisponibles.Count > 0)
        {
            // The loop stops early when points run out, so fewer items than requested may appear.
            for (int i = 0; i < cantArmas && pateames.Count > 0; i++)
            {
                Pateame p = pateames[Random.Range(0, pateames.Count)];
                pateames.Remove(p);

                Item nuevo = Instantiate(armaAgarrable, p.transform.position, armaAgarrable.transform.rotation);

                // Weapons appear staggered by (i + 1) × TiempoEntreArmas: a 0.5 s spacing gives
                // 0.5, 1.0 and 1.5 s. The coroutine runs on the item itself, so destroying the
                // item stops it.
                nuevo.StartCoroutine(GenerarArmaConMiniDelay(nuevo, (i + 1) * ConfiguracionShadowBrawlers.TiempoEntreArmas, ConfiguracionShadowBrawlers.TiempoAparecerArma));

                // Disabling the point marks it as occupied until LimpiarPateameOcupados enables it
                // again.
                p.enabled = false;
                pateamesOcupados.Add(p, nuevo);
            }
        }

        // Instanciamos los powerups
        if (ConfiguracionShadowBrawlers.ListaPowerUpsDisponibles.Count > 0)
        {
            for (int i = 0; i < cantPowerUp && pateames.Count > 0; i++)
            {
                Pateame p = pateames[Random.Range(0, pateames.Count)];
                pateames.Remove(p);

                Item nuevo = Instantiate(powerUpAgarrable, p.transform.position, powerUpAgarrable.transform.rotation);

                // Power-ups are enabled at once, while weapons stay disabled until their
                // appearance effect finishes.
                nuevo.enabled = true;
                p.enabled = false;
                pateamesOcupados.Add(p, nuevo);
            }
        }
    }

    private static IEnumerator GenerarArmaConMiniDelay(Item nuevo, float delayIni, float tiempoEfecto)
    {
        yield return new WaitForSeconds(delayIni);

        // Plays the appearance effect for tiempoEfecto, then enables the item, adds a flash if one
        // is configured, and finally disables the effect component.
        VfxBasico vfx = Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxAparecerPowerUp,
                nuevo.transform.position, ConfiguracionShadowBrawlers.VfxAparecerPowerUp.transform.rotation);
        vfx.AnimarPorTiempo(tiempoEfecto);

        yield return new WaitForSeconds(tiempoEfecto);
        nuevo.enabled = true;

        if (ConfiguracionShadowBrawlers.VfxPowerUpFlash)
        {
            Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxPowerUpFlash,
                nuevo.transform.position, ConfiguracionShadowBrawlers.VfxPowerUpFlash.transform.rotation);
        }

        if (vfx)
        {
            vfx.enabled = false;
        }
    }

    /// <summary>
    /// Keeps at least cantidadMinima grabbable power-ups on the map for as long as the round runs,
    /// checking once per interval.
    /// </summary>
    public static IEnumerator GenerarPowerUpGradualmente(Item powerUpAgarrable, int cantidadMinima = 1)
    {
        if (ConfiguracionShadowBrawlers.ListaPowerUpsDisponibles.Count == 0)
        {
            yield break;
        }

        // A one-shot AlTerminarRonda listener sets termino, so the loop ends either when the round
        // object is gone or when the round finishes.
        bool termino = false;

        UnityAction term = null;

        term = () =>
        {
            Partida.AlTerminarRonda.RemoveListener(term);
            termino = true;
        };

        Partida.AlTerminarRonda.AddListener(term);

        // The first check comes after half the interval and later checks a full interval apart;
        // with 10 s, checks run at 5, 15 and 25 s.
        yield return new WaitForSeconds(ConfiguracionShadowBrawlers.TiempoEntrePowerUps / 2);

        while (ronda && !termino)
        {
            // At most one power-up is spawned per interval, even when several are missing.
            if (PowerUp.Agarrables < cantidadMinima)
            {
                // Eliminamos los pateames ocupados viejos
                LimpiarPateameOcupados();

                Pateame p = Pateame.Random;

                // If no point is free, nothing is spawned this cycle.
                if (p != null)
                {
                    // When configured, the appearance effect plays at the chosen point before the
                    // item is created.
                    if (ConfiguracionShadowBrawlers.TiempoAparecerPowerUp > 0 && ConfiguracionShadowBrawlers.VfxAparecerPowerUp)
                    {
                        VfxBasico vfx = Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxAparecerPowerUp,
                                                                    p.transform.position, ConfiguracionShadowBrawlers.VfxAparecerPowerUp.transform.rotation);
                        vfx.AnimarPorTiempo(ConfiguracionShadowBrawlers.TiempoAparecerPowerUp);

                        yield return new WaitForSeconds(ConfiguracionShadowBrawlers.TiempoAparecerPowerUp);

                        if (vfx)
                        {
                            vfx.enabled = false;
                        }
                    }

                    Item nuevo = Instantiate(powerUpAgarrable, p.transform.position, powerUpAgarrable.transform.rotation);

                    nuevo.enabled = true;
                    p.enabled = false;
                    pateamesOcupados.Add(p, nuevo);

                    if (ConfiguracionShadowBrawlers.VfxPowerUpFlash)
                    {
                        Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxPowerUpFlash,
                            p.transform.position, ConfiguracionShadowBrawlers.VfxPowerUpFlash.transform.rotation);
                    }
                }
            }

            yield return new WaitForSeconds(ConfiguracionShadowBrawlers.TiempoEntrePowerUps);
        }
    }

    /// <summary>
    /// Frees spawn points whose item was destroyed, whose point was destroyed, or whose item no
    /// longer sits at the point's position.
    /// </summary>
    private static void LimpiarPateameOcupados()
    {
        foreach (KeyValuePair<Pateame, Item> pair in pateamesOcupados)
        {
            // These comparisons use Unity's overloaded equality, so destroyed objects count as
            // null.
            if (pair.Value == null
                    || pair.Key == null
                    || (pair.Value && pair.Key && pair.Value.transform.position != pair.Key.transform.position))
            {
                // Removing an entry invalidates the running enumerator, so after each removal the
                // method starts over by recursion and returns; the scan ends when a full pass
                // finds nothing to remove.
                pateamesOcupados.Remove(pair.Key);
                if (pair.Key != null)
                {
                    pair.Key.enabled = true;
                }
                LimpiarPateameOcupados(); // Recursividad
                return;
            }
        }
    }

    ///Cierra y destruye la partida actual.
    public static void Cerrar()
    {
        // Order of teardown: players are cleared, the round is cleaned and destroyed, the Partida
        // is destroyed, and only then is AlCerrar raised.
        Jugador.Clear();

        if (ronda)
        {
            ronda.LimpiarDesbloqueable();
            Destroy(ronda.gameObject);
        }

        if (Actual)
        {
            Destroy(Actual.gameObject);
        }

        AlCerrar.Invoke();
    }

    public static void Restart()
    {
        Restart(false);
    }
    /// Se encarga del reinicio de la ronda.
    public static void Restart(bool saltearLobby)
    {
        // Restart requests are ignored while a transition is running.
        if (Transicion.Activa)
        {
            return;
        }

        // Priority: the round's own restart first, then a single-player mode's retry, and only
        // then a default start, either direct or through the pre-combat screen.
        if (ronda != null)
        {
            ronda.RestartPartida();
        }
        else
        {
            ModoSinglePlayer sp = FindObjectOfType<ModoSinglePlayer>();
            if (sp)
            {
                sp.Reintentar();
            }
            else
            {
                // With two bools, the non-short-circuit | gives the same result as ||: the match
                // starts directly when pre-combat is disabled or the lobby is skipped.
                if (ConfiguracionShadowBrawlers.PrecombateDeshabilitado | saltearLobby)
                {
                    IniciarPartida();
                }
                else
                {
                    Navegacion.DoNavegarAPreCombate();
                }
            }
        }
    }

    ///Agrega un jugador.
    public static void JoinJugador(ControlGenerico control = null, Skin skin = null, int color = -1)
    {
        if (!control)
        {
            foreach (ControlGenerico c in Controles.Todos)
            {
                control = c;

                foreach (Jugador jug in Jugador.Todes)
                {
                    if (jug.Control == c)
                    {
                        control = null;
                        break;
                    }
                }

                if (control)
                {
                    break;
                }
            }
        }

        // A round may handle joins itself; otherwise the default join runs.
        if (ronda != null)
        {
            ronda.JoinJugador(control, skin, color);
        }
        else
        {
            JoinJugadorDefault(control, skin, color);
        }
    }

    /// <summary>
    /// Creates the Jugador, chooses a color when none was given, and optionally spawns the player's
    /// brawler.
    /// </summary>
    public static Jugador JoinJugadorDefault(ControlGenerico control = null, Skin skin = null, int color = -1, bool crearShadowBrawler = true)
    {
        // By Unity's bool conversion, a missing or destroyed control stops the join and returns
        // null.
        if (control == false)
        {
            return null;
        }

        Jugador jugador;
        if (color == -1)
        {
            // In two-team mode with at least two players, the color is copied from players already
            // present.
            if(ModoDeJuego != null && ModoDeJuego.Equipos == DescriptorModoJuego.ModoEquipos.DosEquipos && Jugador.Count >= 2)
            {
                if(Jugador.Count == 2)
                {
                    // With exactly two players, the new player takes the color of one of them
                    // chosen at random.
                    color = (int)Jugador.Todes[Random.Range(0, 2)].Color;
                }
                else if(Jugador.Todes[0].Color == Jugador.Todes[1].Color)
                {
                    // With three or more players, only the first three are checked: if the first
                    // two match, the third player's color is taken, so A, A, B gives B.
                    color = (int)Jugador.Todes[2].Color;
                }
                else
                {
                    // Otherwise the first two differ, and the one whose color differs from the
                    // third player's is taken: A, B, B gives A; A, B, A gives B.
                    color = (int)(Jugador.Todes[0].Color != Jugador.Todes[2].Color ? Jugador.Todes[0].Color : Jugador.Todes[1].Color);
                }
            }
            else
            {
                // Outside team mode, the lowest palette index no player uses is taken; players on
                // 0 and 2 give 1. If every index is used, color stays -1.
                for (int i = 0; i < PaletasDeColores.JugadorCount; i++)
                {
                    color = i;

                    foreach (Jugador j in Jugador.Todes)
                    {
                        if (j.Color == (ColorIndexado)i)
                        {
                            color = -1;
                        }
                    }

                    if (color != -1)
                    {
                        break;
                    }
                }
            }
        }

        jugador = new GameObject("Jugador " + control.name).AddComponent<Jugador>();

        jugador.Control = control;
        jugador.Color = (ColorIndexado)color;
        // The team number is the same as the color index.
        jugador.Equipo = color;
        jugador.Skin = skin != null ? skin : Skin.Aleatorio;

        if (crearShadowBrawler)
        {
            if (ronda != null)
            {
                // Late joiners fly to a random starting position without shared state, so they
                // keep their control.
                ronda.StartCoroutine(GenerarPersonajeDesdeAfuera(jugador, PosicionInicial.Aleatoria));
            }
            else if(Actual != null)
            {
                Actual.StartCoroutine(GenerarPersonajeDesdeAfuera(jugador, PosicionInicial.Aleatoria));
            }
        }

        AlUnirseJugador.Invoke();

        return jugador;
    }

    /// Este método recibe una acción como parámetro y de forma automática verifica si tiene que hacer
    /// replay. Los mejores replays ocurren cuando esta acción es la que causa que el juego salga del gameplay; Como un gano alguien, perdiste, etc.
    public static IEnumerator ReplayOrContinuar(System.Action accion)
    {
        if (InstantReplay.InstantReplay.Activa)
        {
            // With an active replay: interrupt the zoom, fade out, run the replay with the action,
            // wait until it ends, then show the replay menu if one is configured.
            ZoomManager.Interrumpir();

            bool esperarFade = true;
            UnityAction outEv = null;
            // One-shot listeners: the fade-out ends the wait below, and the fade-in clears the
            // replay's pause flag.
            outEv = () =>
            {
                Transicion.AlFadeOutSuave.RemoveListener(outEv);
                esperarFade = false;
            };
            UnityAction inEv = null;
            inEv = () =>
            {
                Transicion.AlFadeInSuave.RemoveListener(inEv);
                InstantReplay.InstantReplay.Activa.corutReplayPausa = false;
            };

            Transicion.AlFadeInSuave.AddListener(inEv);
            Transicion.AlFadeOutSuave.AddListener(outEv);

            Transicion.Iniciar(true);

            while (esperarFade)
            {
                yield return null;
            }

            // The pause flag is raised right after the fade-out and cleared later by the fade-in
            // listener.
            InstantReplay.InstantReplay.Activa.corutReplayPausa = true;
            InstantReplay.InstantReplay.Activa.Replay(accion);

            // Polls each frame until the replay component disables itself.
            while (InstantReplay.InstantReplay.Activa.enabled)
            {
                yield return null;
            }

            if (ConfiguracionShadowBrawlers.MenuDeReplay)
            {
                Instantiate(ConfiguracionShadowBrawlers.MenuDeReplay);
            }
        }
        else
        {
            // Without a replay, the action runs immediately in the same frame.
            accion();
        }
    }

    /// Termina la ronda: deshabilita la pausa, hace un slow mo y, si corresponde,
    /// navega a la pantalla de puntaje.
    public static IEnumerator TerminarRondaDefault(bool donavpunt = true, float Delay = 1, float DuracionSlowMo = .65f, float SlowMo = .1f)
    {
        // Requires a current round, because ronda is used without a null check.
        MenuPausa.PausaHabilitada = false;

        ronda.LimpiarDesbloqueable();

        // Hacemos el slow mo
        EstadoTiempo slowT = new EstadoTiempo(SlowMo, "Slow mo Partida end");
        // The slow-motion state runs at SlowMo (0.1 by default); interrupting it below restores
        // normal time.
        TimeManager.Add(slowT);

        AlTerminarRonda.Invoke();

        // Realtime waits, so slow motion does not stretch them: with the defaults that is 0.65 s
        // of slow motion, then 1 s more before the score screen.
        yield return new WaitForSecondsRealtime(DuracionSlowMo);

        // Dejamos el tiempo normal
        slowT.Interrumpido = true;

        if (Delay > 0)
        {
            yield return new WaitForSecondsRealtime(Delay);
        }
        
        if (donavpunt)
        {
            Navegacion.DoNavegarAPuntaje();
        }
    }

    public static void CancelarRonda()
    {
        // Reverts the increment made by IniciarRonda, so the next round reuses this number.
        Actual.NumeroDeRonda -= 1;

        MenuPausa.PausaHabilitada = false;

        if (ronda != null)
        {
            Destroy(ronda.gameObject);
        }

        ronda = null;

        AlCancelar.Invoke();

        foreach (Jugador j in Jugador.Todes)
        {
            // Restores the scores saved when the round started.
            j.Puntos = j.PuntosPrevios;
        }
    }

    /// <summary>
    /// Runs the post-results popups one at a time: closing each popup calls this method again until
    /// none are left, and then the rematch popup is returned.
    /// </summary>
    public static PopUpGenerico CerrarResultados()
    {
        if (popupPowerUps == null)
        {
            // Built once per results cycle, then consumed from the front.
            popupPowerUps = new List<PopupContenido>(Desbloqueatron.ChequearPowerUpUnlock());
        }

        if (popupPowerUps != null && popupPowerUps.Count > 0)
        {
            cerrandoResultados = true;
            PopUpGenerico.Desbloquear(popupPowerUps[0], false, null).AlCerrar.AddListener(() =>
            {
                CerrarResultados();
            });

            popupPowerUps.RemoveAt(0);

            recienDesbloqueoItem = true;

            // A null return tells the caller that a popup chain is still open.
            return null;
        }

        return cerrarPopUpsRevancha();
    }

    /// <summary>
    /// True while an unlock popup is waiting to be closed within the results chain.
    /// </summary>
    public static bool cerrandoResultados = false;
    private static bool chequeoModo = false;
    private static bool chequeoMundo = false;
    

    /// <summary>
    /// Second stage of the chain: the first call checks for a mode unlock, and a later call, with
    /// chequeoModo already set, ends the chain.
    /// </summary>
    private static PopUpGenerico cerrarPopUpsRevancha()
    {
        if (!chequeoModo)
        {
            chequeoModo = true;

            if (recienDesbloqueoItem)
            {
                Desbloqueatron.AlDesbloquearItem();
            }

            PopUpGenerico modo = Desbloqueatron.ChequearModoUnlock();

            if (modo)
            {
                cerrandoResultados = true;
                modo.AlCerrar.AddListener(() =>
                {
                    CerrarResultados();
                });
                recienDesbloqueoModo = true;

                return null;
            }

            cerrandoResultados = false;

            // If no mode was unlocked, the power-up list is already empty, so this call returns
            // here with chequeoModo set and reaches the final branch.
            return CerrarResultados();
        }
        else
        {
            cerrandoResultados = false;

            if (recienDesbloqueoModo)
            {
                // After a mode unlock, the versus menu opens with the last unlocked mode selected,
                // and the match is closed.
                MenuModoVersus.SeleccionActual = ModosDeJuego.CantidadUnlocked - 1;

                Cerrar();
                Navegacion.DoNavegarAMenuVersus();

                // Resets the flags so the next results screen starts the chain over.
                CancelarDesbloqueables();

                return null;
            }

            // The rematch popup is built from the configured prefab and content.
            PopUpGenerico popUpRetorno = Instantiate(ConfiguracionShadowBrawlers.PopUp.PrefabPopUp);

            var contenido = Instantiate(ConfiguracionShadowBrawlers.PopUp.popUpRematch, popUpRetorno.contenido);

            popUpRetorno.Mostrar(contenido.GetComponent<PopupContenido>());
            CancelarDesbloqueables();

            return popUpRetorno;
        }
    }

    /// <summary>
    /// Returns every unlock flag and the popup list to their starting state.
    /// </summary>
    private static void CancelarDesbloqueables()
    {
        popupPowerUps = null;
        recienDesbloqueoModo = false;
        recienDesbloqueoItem = false;
        chequeoModo = false;
        chequeoMundo = false;
    }
}
