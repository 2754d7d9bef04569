/*
 * Runs the score screen between rounds. It builds one points tower per team, or one per player
 * whose Equipo is -1, and finds the top score at or above Partida.PuntajeGanador. Start fills the
 * towers and picks one of three outcomes: no winner yet, a single winner, or a tie. Update polls
 * the towers until all report Finalizado, then either waits for Start to begin the next round or
 * announces the winner. On a tie, IniciarDesempate turns the tied players into ghosts and kills
 * the rest, then waits for AlReportarMuerteDuelo to clear hayEmpate before going to results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;

public class MenuPuntaje : MonoBehaviour
{
    /// <summary>
    /// Raised just before navigating to the results screen, both from Update and at the end of the
    /// duel.
    /// </summary>
    public static UnityEvent AlCompletarPartida = new UnityEvent();
    public static UnityEvent AlDesempate = new UnityEvent();
    /// <summary>
    /// Carries the winning score when Start finds exactly one tower holding it.
    /// </summary>
    public static UnityEventFloat AlTerminarSinEmpate = new UnityEventFloat();

    public TorreDePuntos TorrePuntosPrefab;
    public RectTransform ContainerTorres;
    public GameObject cartelStart;
    public PlayableDirector animacionDueloIntro;
    public Ataque prefabAtaque;

    /// <summary>
    /// One entry per team, keyed by the team's first player, plus one per player whose Equipo is
    /// -1. The win and tie checks read only Jugadores[0] of each tower.
    /// </summary>
    Dictionary<Jugador, TorreDePuntos> torres = new Dictionary<Jugador, TorreDePuntos>();
    /// <summary>
    /// Maps a team id to its tower so that later teammates join the tower of the first player with
    /// that id.
    /// </summary>
    Dictionary<int, TorreDePuntos> equipos = new Dictionary<int, TorreDePuntos>();
    InputMultiple Control;

    List<ControlGenerico> controles = new List<ControlGenerico>();

    public Luz2D Luz;
    public bool siempreInvertidos;
    bool todasFinalizadas;
    bool hayEmpate;

    [StringOrIntAsColectable(true)]
    public string powerUpDuelo;

    public bool winConRuna = true;
    [Ocultador("winConRuna", false)]
    public Vector3 offsetRuna = Vector3.one;
    public Transform posRayoWinDuelo;
    public float duracionSlowMo = 1;
    public float slowMo = 0.1f;
    public float duracionPostSlowMo = 2f;
    /// <summary>
    /// Counted down in Update once every tower has finished. A value of zero never auto-advances,
    /// and a negative value advances at once. The duel waits half of this value before leaving.
    /// </summary>
    public float tiempoAutoAvanzaVictoria = 30f;
    public float delayMinimoDeAdelantar = 1f;    
    public float delayIntroEmpate = 2f;
    public ParticleSystem lluviaParaApagar;

    [StringAsMusica]
    public string musicaShowdown;

    /// <summary>
    /// Stays -1 when nobody reached Partida.PuntajeGanador, which Update treats as the match
    /// continuing.
    /// </summary>
    float mayorPuntajeGanador = -1;

    public float multiplicadorVelocidadFantasmas = 4;
    public bool dueloComienzaConPowerUp = true;

    void Start ()
    {
        // Teams are rebuilt from Color, so players sharing a color share one tower.
        foreach (Jugador j in Jugador.Todes)
        {
            j.Equipo = (int)j.Color;
        }

        Control = gameObject.AddComponent<InputMultiple>();

        ShadowBrawler.AlReportarCreacion.AddListener(AlCrearPersonaje);

        foreach (Jugador j in Jugador.Todes)
        {
            if(equipos.ContainsKey(j.Equipo))
            {
                equipos[j.Equipo].Jugadores.Add(j);
            }
            else if(j.Equipo != -1)
            {
                TorreDePuntos nueva = Instantiate(TorrePuntosPrefab, ContainerTorres);
                nueva.Jugadores.Add(j);
                equipos.Add(j.Equipo, nueva);
                torres.Add(j, nueva);
            }
        }
        
        foreach (Jugador jugador in Jugador.Todes)
        {
            if (jugador.Equipo == -1)
            {               
                torres.Add(jugador, Instantiate(TorrePuntosPrefab, ContainerTorres));
                torres[jugador].Jugadores.Add(jugador);
            }         

            // With PuntajeGanador 5 and players on 6 and 4, this ends at 6; with everyone under 5,
            // it stays -1.
            if (jugador.Puntos >= Partida.PuntajeGanador && jugador.Puntos > mayorPuntajeGanador)
            {
                mayorPuntajeGanador = jugador.Puntos; 
            }
        }

        // If two towers both lead with 6 points, ganadores is 2 and the tie protocol starts.
        int ganadores = 0;
        foreach (TorreDePuntos torre in torres.Values)
        {
            if (torre.Jugadores[0].Puntos == mayorPuntajeGanador)
            {
                ganadores++;
            }
        }
        if (ganadores > 1)
        {
            ProtocoloDeEmpate();
        }
        else if (mayorPuntajeGanador != -1)
        {
            AlTerminarSinEmpate.Invoke(mayorPuntajeGanador);
            if (cartelStart)
            {
                cartelStart.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs for each character as it is created, so InputMultiple reads every character's control.
    /// </summary>
    private void AlCrearPersonaje(ShadowBrawler pj)
    {
        if(siempreInvertidos)
        {
            pj.visibleColoreado += new MivoroEstado("Siempre Visible");
        }

        if(pj.Control)
        {
            controles.Add(pj.Control);
        }
        // Rebuilt on each creation so the array holds every control collected so far.
        Control.entradas = controles.ToArray();

        // Characters created during a tie are left without input.
        if (hayEmpate)
            pj.Control = null;
    }

    [ContextMenu("PlayAnimacionDueloIntro")]
    void PlayAnimacionDueloIntro()
    {
        if(animacionDueloIntro)
        {
            animacionDueloIntro.Play();
        }
    }

    /// <summary>
    /// Marks the tie and removes input from every existing character; AlCrearPersonaje does the
    /// same for later ones.
    /// </summary>
    public void ProtocoloDeEmpate()
    {
        hayEmpate = true;
        foreach (var jugador in ShadowBrawler.Todos)
        {
            jugador.Control = null;
        }
    }

    /// <summary>
    /// Forces a tie between the first two players at 100 points and starts the duel directly.
    /// </summary>
    public void TestAnimEmpate()
    {
        if(Jugador.Count >= 2)
        {
            Jugador.Todes[1].Puntos = Jugador.Todes[0].Puntos  = 100;
            mayorPuntajeGanador = 100;
        }
        ProtocoloDeEmpate();
        StartCoroutine(IniciarDesempate());
    }

    public IEnumerator IniciarDesempate()
    {
        ShadowBrawler.AlReportarCreacion.RemoveListener(AlCrearPersonaje);
        // Disabling the component stops Update from starting this coroutine again on the next
        // frame.
        this.enabled = false;
        yield return new WaitForSecondsRealtime(delayIntroEmpate);
        foreach (TorreDePuntos torre in torres.Values)
        {
            torre.gameObject.SetActive(false);
        }
        foreach (ShadowBrawler jugador in ShadowBrawler.Todos)
        {
            // Players below the top score die from a fresh copy of prefabAtaque, with VfxMorir
            // cleared first. Tied players become a Fantasmin whose automatic speed and
            // acceleration are scaled by multiplicadorVelocidadFantasmas, 4 by default.
            if (jugador.Puntos < mayorPuntajeGanador)
            {
                jugador.VfxMorir = null;
                jugador.Morir(Instantiate(prefabAtaque, jugador.Position, prefabAtaque.transform.rotation));
            }
            else
            {
                Fantasmin fantaJuanito = Instantiate(jugador.FantasminPrefab, jugador.transform.position, Quaternion.identity);
                fantaJuanito.Jugador = jugador.Jugador;
                fantaJuanito.factorVelocidadAutomatica *= multiplicadorVelocidadFantasmas;
                fantaJuanito.factorAcelAutomatica *= multiplicadorVelocidadFantasmas;
                Destroy(jugador.gameObject);
            }
        }

        if (animacionDueloIntro)
        {
            animacionDueloIntro.Play();
        }
        ManagerDeMusica.CheckPlayMusica(musicaShowdown);
        AlDesempate.Invoke();

        // From here on, every new character receives the powerUpDuelo power-up through
        // AgregarEscudo.
        if(dueloComienzaConPowerUp && !string.IsNullOrEmpty(powerUpDuelo))
        {
            ShadowBrawler.AlReportarCreacion.AddListener(AgregarEscudo);
        }

        // Walks from the end, which stays correct even if disabling an entry removes it from
        // PosicionInicial.Todas.
        for (int i = PosicionInicial.Count - 1; i >= 0; i--)
        {
            PosicionInicial.Todas[i].enabled = false;
        }
        // Only the tied players are released to fight.
        foreach (var j in Jugador.Todes)
        {
            if (j.Puntos == mayorPuntajeGanador)
            {
                StartCoroutine(j.Liberar(gameObject, false));
            }
        }

        // Waits frame by frame until the timeline reaches its duration. It leaves at once if there
        // is no director.
        while (animacionDueloIntro)
        {
            if (animacionDueloIntro.time >= animacionDueloIntro.duration)
                break;
            yield return null;
        }
        Instantiate(ConfiguracionShadowBrawlers.VfxInicioDeRonda);

        // Deaths count only from here, and AlReportarMuerteDuelo clears hayEmpate to end this
        // wait.
        ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerteDuelo);
        while (hayEmpate)
        {
            yield return null;
        }
        ShadowBrawler.AlReportarCreacion.RemoveListener(AgregarEscudo);
        ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerteDuelo);

        if (lluviaParaApagar)
        {
            lluviaParaApagar.Stop();
            if (animacionDueloIntro) animacionDueloIntro.Stop();
        }
        ManagerDeMusica.Stop();

        // Real-time waits, because the slow motion added on the final kill scales game time.
        yield return new WaitForSecondsRealtime(duracionSlowMo);

        if (posRayoWinDuelo)
        {
            yield return new WaitForSecondsRealtime(delayIntroEmpate);
            // The victory light is parented to posRayoWinDuelo with a reset local transform, so it
            // sits exactly on that point.
            GameObject luz = Instantiate(TorrePuntosPrefab.luzTriunfo, posRayoWinDuelo);
            luz.transform.localPosition = Vector3.zero;
            luz.transform.localRotation = Quaternion.identity;
            luz.transform.localScale = Vector3.one;
            luz.gameObject.SetActive(true);
            if (winConRuna && posRayoWinDuelo)
            {
                GenerarRunasGanadores(posRayoWinDuelo.position);
            }
        }

        yield return new WaitForSecondsRealtime(tiempoAutoAvanzaVictoria * 0.5f);

        AlCompletarPartida.Invoke();
        Navegacion.DoNavegarAResultados();
    }

    void GenerarRunasGanadores(Vector3 pos)
    {
        pos.y += offsetRuna.y;
    }



    /// <summary>
    /// Creates the configured power-up at the character's position and has the character pick it up
    /// and equip it.
    /// </summary>
    void AgregarEscudo(ShadowBrawler sb)
    {
        PowerUp p = Instantiate(ConfiguracionShadowBrawlers.DiccionarioPowerUps[powerUpDuelo], sb.Position, Quaternion.identity) as PowerUp;

        p.Agarrar(sb);
        p.Equipar(sb);
    }

    /// <summary>
    /// Ends the duel once fewer than two teams remain. For example, when team 3 kills the last
    /// player of team 5, equiposVivos is {3}, so every team-3 player gains 1 point and becomes the
    /// new top score.
    /// </summary>
    void AlReportarMuerteDuelo(Ataque ataque, ShadowBrawler sb)
    {
        List<int> equiposVivos = new List<int>();
        foreach (var jugador in ShadowBrawler.Todos)
        {
            if (jugador != sb && !equiposVivos.Contains(jugador.Equipo))
            {
                equiposVivos.Add(jugador.Equipo);
            }
        }

        // With no survivors, such as a double kill, nobody scores but the duel still ends.
        if (equiposVivos.Count < 2)
        {
            if (equiposVivos.Count == 1)
            {
                foreach (Jugador j in Jugador.Todes)
                {
                    if (j.Equipo == equiposVivos[0])
                    {
                        j.Puntos += 1f;
                        mayorPuntajeGanador = j.Puntos;
                    }
                }
            }
            if (animacionDueloIntro)
            {
                animacionDueloIntro.Stop();
            }
            hayEmpate = false;
            // Game time drops to slowMo, 0.1 by default, for duracionSlowMo. The camera zooms by 2
            // on the midpoint between the attack and the victim.
            EstadoTiempo st = new EstadoTiempo(slowMo, "SlowMoPuntaje", duracionSlowMo);
            EstadoZoom zoom = new EstadoZoom(2, Vector3.Lerp(ataque.Position, sb.Position, 0.5f), duracionSlowMo);
            TimeManager.Add(st);
            ZoomManager.Add(zoom);
        }
    }

    void Update ()
    {
		// No winner yet: the screen only waits for Start to begin the next round.
		if(mayorPuntajeGanador == -1)
        {
            foreach (var torre in torres.Values)
            {
                if(!torre.Finalizado)
                {
                    // Restarts the delay while any tower is still animating, so Start is accepted
                    // only delayMinimoDeAdelantar seconds after the last tower finishes.
                    tContinuar = Time.unscaledTime;
                    break;
                }
            }


            if (cartelStart && Time.unscaledTime > tContinuar + delayMinimoDeAdelantar)
            {
                cartelStart.SetActive(true);
            }
            
            if(Control.Start && !Transicion.Activa && Time.unscaledTime > tContinuar + delayMinimoDeAdelantar)
            {
                // Pausing is turned off before the round starts, and the component disables itself
                // so the round starts once.
                MenuPausa.PausaHabilitada = false;
                Partida.IniciarRonda();
                this.enabled = false;
                return;
            }            
        }
        else if(todasFinalizadas)
        {
            if(hayEmpate)
            {
                // IniciarDesempate disables this component immediately, so this branch starts it
                // only once.
                StartCoroutine(IniciarDesempate());
            }
            else if(Control.Start || tiempoAutoAvanzaVictoria < 0)
            {
                MenuPausa.PausaHabilitada = false;
                AlCompletarPartida.Invoke();
                Navegacion.DoNavegarAResultados();
                this.enabled = false;
                return;
            }
            else if(tiempoAutoAvanzaVictoria > 0)
            {
                // Once the countdown drops below zero, the next frame takes the branch above and
                // navigates.
                tiempoAutoAvanzaVictoria -= Time.unscaledDeltaTime;

                if(tiempoAutoAvanzaVictoria == 0)
                {
                    tiempoAutoAvanzaVictoria = -1;
                    return;
                }
            }
            
        }
        else
        {
            // Runs every frame until all towers have finished. Only the frame on which they all
            // finish crowns the leader.
            todasFinalizadas = true;
            foreach (var torre in torres.Values)
            {
                if (!torre.Finalizado)
                {
                    todasFinalizadas = false;
                    break;
                }
            }
            if(todasFinalizadas)
            {
                foreach (var torre in torres.Values)
                {
                    // On a tie the light is still switched off, but no tower is crowned.
                    if (torre.Finalizado && torre.Jugadores[0].Puntos == mayorPuntajeGanador)
                    {
                        if (Luz) Luz.enabled = false;
                        if (!hayEmpate)
                        {
                            torre.Ganar();
                            if (winConRuna)
                            {
                                GenerarRunasGanadores(torre.luzTriunfo.transform.position);
                            }
                        }
                    }
                }
            }
            else if(Luz)
            {
                // Refreshes the light shape while the towers are still changing.
                Luz.RecrearCirculosVertice();
            }
        }        
    }

    /// <summary>
    /// Unscaled time of the last frame on which some tower was unfinished.
    /// </summary>
    float tContinuar;
}
