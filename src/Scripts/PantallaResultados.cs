/*
 * On Awake, gives each player a team taken from their color and picks the team of the highest
 * scorer. It then builds a profile, and optionally a stats card, for each player under the winner
 * or loser containers. Next it updates a static win streak, raises AlMostrarResultados, feeds the
 * players' controls into an InputMultiple, tints the winner backgrounds and plays an animator
 * state chosen by the winner and loser counts. Update then waits for Start to close the results
 * through Partida.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using InstantReplay;

[RequireComponent(typeof(Animator))]
public class PantallaResultados : MonoBehaviour
{
    public static UnityEvent AlMostrarResultados = new UnityEvent();
    public static UnityEvent AlCerrar = new UnityEvent();
    /// <summary>
    /// Holds the controls of players that have one; they are copied into the InputMultiple's
    /// entradas after every player has been processed.
    /// </summary>
    List<ControlGenerico> controles = new List<ControlGenerico>();
    PerfilSkin[] perfiles;
    public RectTransform rectGanadores;
    public RectTransform rectPerdedores;
    public RectTransform rectGanadoresStats;
    public RectTransform rectPerdedoresStats;
    public ResultadosPremio premioPrefab;
    [AnimatorStateString] public string estado1;
    [AnimatorStateString] public string estado2;
    [AnimatorStateString] public string estado3;
    Animator anim;
    InputMultiple Control;
    public Image[] fondosGanador;
    /// <summary>
    /// Static so it outlives this screen: it holds the previous screen's winners, and
    /// mismoGanadorAlHilo counts the streak.
    /// </summary>
    static List<Jugador> ultimosGanadores = new List<Jugador>();
    static int mismoGanadorAlHilo;
    public static UnityEventInt AlMismoGanador = new UnityEventInt();

    void Awake()
    {
        anim = GetComponent<Animator>();
        // The InputMultiple is added here, before ChequearGanadores assigns its entradas.
        Control = gameObject.AddComponent<InputMultiple>();

        ChequearGanadores();        
    }

    /// <summary>
    /// Returns the Equipo of the first player with the strictly highest Puntos, so ties keep the
    /// earlier player. With scores 3, 5, 5 the second player's team wins. With no players, or if
    /// every score is -1 or lower, -1 is returned and nobody counts as a winner.
    /// </summary>
    int TeamGanador()
    {
        int team = -1;
        float mejorP = -1;
        foreach (var p in Jugador.Todes)
        {
            if (p.Puntos > mejorP)
            {
                mejorP = p.Puntos;
                team = p.Equipo;
            }
        }
        return team;
    }

    private void Update()
    {
        if(Control.Start)
        {
            // While Partida.cerrandoResultados is set, the close call is skipped and popuprematch
            // stays null.
            var popuprematch = (Partida.cerrandoResultados) ?
                null : Partida.CerrarResultados();
            
            if(popuprematch)
            {
                enabled = false;
                // popuprematch is a UnityEngine.Object, so the first lambda becomes false once it
                // is destroyed; the second lambda then re-enables this component.
                StartCoroutine(Mivoro.EsperarFalseYEntonces(() => popuprematch, () => enabled = true));
            }            
        }
    }

    void ChequearGanadores()
    {
        foreach (var jugador in Jugador.Todes)
        {
            // Because the team comes from the color, players who share a color count as one team.
            jugador.Equipo = (int)jugador.Color;
        }
        int team = TeamGanador();

        int ganadores = 0, perdedores = 0;
        // Keeps the streak counter from rising more than once per screen when several winners also
        // won last time.
        bool mismoGanador = false;
        Color luzGanador = PaletasDeColores.Luz;
        foreach (var jugador in Jugador.Todes)
        {
            if(jugador.Control)
            {
                controles.Add(jugador.Control);
            }

            if (jugador.Equipo == team)
            {
                if(!mismoGanador && ultimosGanadores.Contains(jugador))
                {
                    mismoGanador = true;
                    mismoGanadorAlHilo += 1;
                    AlMismoGanador.Invoke(mismoGanadorAlHilo);
                }

                ganadores += 1;
                GameObject pado = new GameObject("PadrePerfil", typeof(RectTransform));
                pado.transform.SetParent(rectGanadores);
                // SetParent keeps the world position by default, so the scale and local z are
                // reset to flatten the holder onto the container.
                pado.transform.localScale = Vector3.one;
                pado.transform.localPosition = new Vector3(pado.transform.localPosition.x, pado.transform.localPosition.y, 0);
                PerfilSkin p = Instantiate(jugador.Skin.perfilSkin, pado.transform);
                p.Estado = PerfilSkin.EstadoPerfil.Gana;
                p.Color = PaletasDeColores.Luz;
                // luzGanador ends up as the last winner's color; with no winners it stays
                // PaletasDeColores.Luz.
                luzGanador = PaletasDeColores.Jugador((int)jugador.Color);

                // Stats cards are created only when a prefab is set and both counters exist.
                if (premioPrefab && ContadorMedallas.Kills != null && ContadorMedallas.Muertes != null)
                {
                    ResultadosPremio g = Instantiate(premioPrefab, rectGanadoresStats);
                    g.Color = PaletasDeColores.Jugador((int)jugador.Color);
                    g.Kills = Mathf.RoundToInt(ContadorMedallas.Kills.DameStat(jugador));
                    g.Muertes = Mathf.RoundToInt(ContadorMedallas.Muertes.DameStat(jugador));
                    g.Puntos = Mathf.RoundToInt(jugador.Puntos);
                }
                
            }
            else
            {
                perdedores += 1;
                GameObject pado = new GameObject("PadrePerfil", typeof(RectTransform));
                pado.transform.SetParent(rectPerdedores);
                pado.transform.localScale = Vector3.one;
                pado.transform.localPosition = new Vector3(pado.transform.localPosition.x, pado.transform.localPosition.y, 0);
                PerfilSkin p = Instantiate(jugador.Skin.perfilSkin, pado.transform);
                p.Estado = PerfilSkin.EstadoPerfil.Pierde;
                p.Color = PaletasDeColores.Jugador((int)jugador.Color);

                if (premioPrefab && ContadorMedallas.Kills != null && ContadorMedallas.Muertes != null)
                {
                    ResultadosPremio g = Instantiate(premioPrefab, rectPerdedoresStats);
                    g.Color = PaletasDeColores.Jugador((int)jugador.Color);
                    g.Kills = Mathf.RoundToInt(ContadorMedallas.Kills.DameStat(jugador));
                    g.Muertes = Mathf.RoundToInt(ContadorMedallas.Muertes.DameStat(jugador));
                    g.Puntos = Mathf.RoundToInt(jugador.Puntos);
                }
            }
        }

        // If no returning winner was found, the streak resets to zero.
        if(!mismoGanador)
        {
            mismoGanadorAlHilo = 0;
        }
        // The previous winners are replaced only after the comparison loop, so that loop compared
        // against the last screen's winners.
        ultimosGanadores.Clear();

        foreach (var jugador in Jugador.Todes)
        {
            if(jugador.Equipo == team)
            {
                ultimosGanadores.Add(jugador);
            }
        }

        AlMostrarResultados.Invoke();

        Control.entradas = controles.ToArray();

        foreach (var f in fondosGanador)
        {
            f.color = luzGanador;
        }

        // One winner with three losers plays estado1. One winner with one or two losers, or two
        // winners, plays estado2. Three winners play estado3. Any other mix, such as one winner
        // and no losers, plays nothing.
        if (ganadores == 1)
        {
            if (perdedores == 1 || perdedores == 2)
            {
                IrState(2);
            }
            else if(perdedores == 3)
            {
                IrState(1);
            }
        }
        else if(ganadores == 2)
        {
            IrState(2);
        }
        else if(ganadores == 3)
        {
            IrState(3);
        }
    }

    void IrState(int state)
    {
        switch (state)
        {
            // Unknown state numbers leave the animator untouched.
            default:
                break;
            case 1:
                anim.Play(estado1);
                break;
            case 2:
                anim.Play(estado2);
                break;
            case 3:
                anim.Play(estado3);
                break;
        }
    }
}

public class PersonajeResultados
{
    public int skin;
    public Color color;
    public bool ganador;
}
