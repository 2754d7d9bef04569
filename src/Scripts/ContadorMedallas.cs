using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Contador;

/// <summary>
/// Puntajes por tipo de medalla (matanzas, deaths, etc). Se usa en todas las partidas.
/// </summary>
public class ContadorMedallas : MonoBehaviour
{
    /// <summary>
    /// Static, so every ContadorMedallas shares these counters, and each Awake appends the three
    /// counters to this list again.
    /// </summary>
    static readonly List<Contador> contadores = new List<Contador>();
    static Contador muertes = new Contador("Muertes");
    static Contador kills = new Contador("Kills");
    static Contador killsEnPuntaje = new Contador("KillsPuntaje");
    public static Contador Muertes { get => muertes; private set => muertes = value; }
    public static Contador Kills { get => kills; private set => kills = value; }
    public static Contador KillsEnPuntaje { get => killsEnPuntaje; private set => killsEnPuntaje = value; }
    public static int RondasEstaPartida { get => rondasEstaPartida; private set => rondasEstaPartida = value; }
    public bool contarKillsEnResultados = false;

    static int rondasEstaPartida;

    bool enRonda;

    private void Awake()
    {
        Subscribe();
        // The counters are static but their ContarFunc points at this instance, so the last
        // instance to run Awake decides from its own enRonda whether a value is counted.
        Muertes.ContarFunc = CountSumarEnPartida; contadores.Add(Muertes);
        Kills.ContarFunc = CountSumarEnPartida; contadores.Add(Kills);
        KillsEnPuntaje.ContarFunc = CountSumarEnPuntaje; contadores.Add(KillsEnPuntaje);
        DontDestroyOnLoad(gameObject);
    }
    private void OnDestroy()
    {
        Unsubscribe();
    }
    void Subscribe()
    {
        Partida.AlIniciarPartida.AddListener(IniciarPartida);
        ShadowBrawler.AlReportarCreacion.AddListener(CreadoShadowBrawler);
        ShadowBrawler.AlReportarMuerte.AddListener(MuertoShadowBrawler);
        Partida.AlIniciarRonda.AddListener(AlIniciarRonda);
        Partida.AlTerminarRonda.AddListener(AlTerminarRonda);
        Partida.AlCerrar.AddListener(AlCerrarRonda);
    }
    void Unsubscribe()
    {
        Partida.AlIniciarPartida.RemoveListener(IniciarPartida);
        ShadowBrawler.AlReportarCreacion.RemoveListener(CreadoShadowBrawler);
        ShadowBrawler.AlReportarMuerte.RemoveListener(MuertoShadowBrawler);
        Partida.AlIniciarRonda.RemoveListener(AlIniciarRonda);
        Partida.AlTerminarRonda.RemoveListener(AlTerminarRonda);
        Partida.AlCerrar.RemoveListener(AlCerrarRonda);
    }
    void AlIniciarRonda()
    {
        // Reset to zero in IniciarPartida, so after three AlIniciarRonda calls in one match this
        // reads 3.
        rondasEstaPartida++;
        enRonda = true;
    }
    void AlTerminarRonda()
    {
        enRonda = false;
    }
    void AlCerrarRonda()
    {
        enRonda = false;
    }
    void IniciarPartida()
    {
        // Runs once per match, so every counter here covers a whole match, not a single round.
        rondasEstaPartida = 0;
        foreach (var item in contadores)
        {
            item.Limpiar();
        }
    }
    void CreadoShadowBrawler(ShadowBrawler sb)
    {
    }
    void MuertoShadowBrawler(Ataque a, ShadowBrawler sb)
    {
        // Each link is checked in turn so a hit with no attack, no attacking brawler, or a brawler
        // with no player adds no kill, while the victim's death below is still counted.
        if (a && a.ShadowBrawler && a.ShadowBrawler.Jugador) //Count Killer Kills
        {
            Kills.Sumar(a.ShadowBrawler.Jugador);
            killsEnPuntaje.Sumar(a.ShadowBrawler.Jugador);
        }
        Muertes.Sumar(sb.Jugador); //Count Victim Deaths
    }
    /// <summary>
    /// Counts only during a round, unless contarKillsEnResultados also lets kills outside a round
    /// count.
    /// </summary>
    public bool CountSumarEnPartida(Jugador j)
    {
        return enRonda || contarKillsEnResultados;
    }
    /// <summary>
    /// The inverse of enRonda, so with contarKillsEnResultados false each kill lands in exactly one
    /// of Kills or KillsEnPuntaje.
    /// </summary>
    public bool CountSumarEnPuntaje(Jugador j)
    {
        return !enRonda;
    }
}
/// <summary>
/// Genera una lista de jugades con un numero que representa la cantidad de continuidad de algo. Como por ejemplo co,o : líder de partida
/// </summary>
public class Contador
{
    public string id { get; private set; }
    /// <summary>
    /// Accumulated value per player; a player with no entry reads as 0 in DameStat.
    /// </summary>
    Dictionary<Jugador, float> contadores = new Dictionary<Jugador, float>();
    /// <summary>
    /// Stores the exact delegate added to each event so DesvincularCount can remove it; a new
    /// lambda would not match it.
    /// </summary>
    Dictionary<UnityEvent, UnityAction> vinculos = new Dictionary<UnityEvent, UnityAction>();
    System.Func<Jugador, bool> contarFunc;
    System.Func<Dictionary<Jugador, float>, Jugador> ganadorFunc;
    public System.Func<Jugador, bool> ContarFunc
    {
        get => contarFunc; set
        {
            // A null value is logged and ignored, so the previous function stays in place.
            if (value == null)
            {
                Debug.LogError("Ganador Func: Valor no puede ser null");
                return;
            }
            contarFunc = value;
        }
    }
    public System.Func<Dictionary<Jugador, float>, Jugador> GanadorFunc
    {
        get => ganadorFunc; set
        {
            if (value == null)
            {
                Debug.LogError("Ganador Func: Valor no puede ser null");
                return;
            }
            ganadorFunc = value;
        }
    }
    /// <summary>
    /// Constructor inicializando la clase en su estado inicial de contar siempre cualquier cosa y con un jugador ganador por mayor valor. 
    /// </summary>
    public Contador() : this("Medalla")
    {
    }
    /// <summary>
    /// Constructor inicializando la clase en su estado inicial de contar siempre cualquier cosa y con un jugador ganador por mayor valor. 
    /// </summary>
    public Contador(string _id)
    {
        id = _id; contarFunc = CountSumarSiempre; ganadorFunc = ResultGanaMayor;
    }
    /// <summary>
    /// Constructor con la función de contar especificada y la función de ganador por mayor.
    /// </summary>
    public Contador(string _id, System.Func<Jugador, bool> _contarFunc)
    {
        // Assigns the fields directly, so the setter's null check does not apply to functions
        // passed to constructors.
        id = _id; contarFunc = _contarFunc; ganadorFunc = ResultGanaMayor;
    }
    /// <summary>
    /// Constructor con la función ganador especificada y la función contar por default en estado siempre
    /// </summary>
    public Contador(string _id, System.Func<Dictionary<Jugador, float>, Jugador> _ganadorFunc)
    {
        id = _id; contarFunc = CountSumarSiempre; ganadorFunc = _ganadorFunc;
    }
    /// <summary>
    /// Constructor con la función contar especificada y la función ganador por default en estado mayor
    /// </summary>
    public Contador(System.Func<Jugador, bool> _contarFunc)
    {
        id = $"Medalla"; contarFunc = _contarFunc; ganadorFunc = ResultGanaMayor;
    }
    /// <summary>
    /// Constructor con la función ganador especificada y la función contar por default en estado siempre
    /// </summary>
    public Contador(System.Func<Dictionary<Jugador, float>, Jugador> _ganadorFunc)
    {
        id = $"Medalla"; contarFunc = CountSumarSiempre; ganadorFunc = _ganadorFunc;
    }
    /// <summary>
    /// Constructor con todos los parametros.
    /// </summary>
    public Contador(System.Func<Jugador, bool> _contarFunc, System.Func<Dictionary<Jugador, float>, Jugador> _ganadorFunc) : this("Medalla", _contarFunc, _ganadorFunc) { }
    /// <summary>
    /// Constructor con todos los parametros.
    /// </summary>
    public Contador(string _id, System.Func<Jugador, bool> _contarFunc, System.Func<Dictionary<Jugador, float>, Jugador> _ganadorFunc)
    {
        id = _id; contarFunc = _contarFunc; ganadorFunc = _ganadorFunc;
    }
    /// <summary>
    /// Limpia todos los valores de los contadores
    /// </summary>
    public void Limpiar()
    {
        // Clears only the values; events bound with VincularCount stay bound and keep adding.
        contadores.Clear();
    }
    /// <summary>
    /// Suma al jugador cuando se invoca el evento indicado
    /// </summary>
    public void VincularCount(Jugador jug, UnityEvent ev)
    {
        // One event can feed only one player per counter; a second binding to the same event is
        // refused.
        if (vinculos.ContainsKey(ev))
        {
            Debug.LogError("Este evento ya esta contando algo para otro jugador u otra cosa");
            return;
        }
        // The closure captures jug, so every raise of ev adds 1 to that player, still filtered by
        // ContarFunc.
        UnityAction accion = () => Sumar(jug);
        ev.AddListener(accion);
        vinculos.Add(ev, accion);
    }
    /// <summary>
    /// Desvincula el evento de conteo de su contador anterior.
    /// </summary>
    public void DesvincularCount(UnityEvent ev)
    {
        if (vinculos.ContainsKey(ev) && vinculos[ev] != null)
        {
            ev.RemoveListener(vinculos[ev]);
            vinculos.Remove(ev);
        }
        else
        {
            Debug.LogWarning("Intentando desvincular un evento que no está vinculado");
        }
    }
    /// <summary>
    /// Suma un 1 al jugador indicado
    /// </summary>
    public void Sumar(Jugador j)
    {
        Sumar(j, 1);
    }
    /// <summary>
    /// Dame al jugador con la medalla
    /// </summary>
    public Jugador DameGanador()
    {
        // Evaluates the counter's own values; the overload below applies the same rule to any
        // dictionary passed in.
        return this.GanadorFunc.Invoke(contadores);
    }
    /// <summary>
    /// Dame al jugador con la medalla
    /// </summary>
    public Jugador DameGanador(Dictionary<Jugador, float> contador)
    {
        return this.GanadorFunc.Invoke(contador);
    }
    /// <summary>
    /// Dame el valor contado de un jugador
    /// </summary>
    public float DameStat(Jugador j)
    {
        return DameStat(j, contadores);
    }
    /// <summary>
    /// Dame el valor contado de un jugador
    /// </summary>
    public float DameStat(Jugador j, Dictionary<Jugador, float> contador)
    {
        if (contador.ContainsKey(j))
        {
            return contador[j];
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Dame el total de la stat
    /// </summary>
    public float DameTotal()
    {
        return DameTotal(contadores);
    }
    /// <summary>
    /// Dame el total de la stat
    /// </summary>
    public float DameTotal(Dictionary<Jugador, float> contador)
    {
        // An empty dictionary gives 0.
        float val = 0;
        foreach (var item in contador)
        {
            val += item.Value;
        }
        return val;
    }
    /// <summary>
    /// Suma cantidad de stat al jugador
    /// </summary>
    public void Sumar(Jugador j, float n)
    {
        // Checked on every add, including event-bound ones; a rejected amount is dropped, not kept
        // for later.
        if (ContarFunc.Invoke(j))
        {
            if (contadores.ContainsKey(j))
            {
                contadores[j] += n;
            }
            else
            {
                contadores.Add(j, n);
            }
        }
    }
    /// <summary>
    /// Siempre devuelve true. Función por default de ContarFunc
    /// </summary>
    public bool CountSumarSiempre(Jugador j)
    {
        return true;
    }
    /// <summary>
    /// Devuelve al jugador con la medalla comparando por mayor.
    /// </summary>
    public static Jugador ResultGanaMayor(Dictionary<Jugador, float> contador)
    {
        // Strict comparison, so ties go to whichever player the dictionary enumerates first, and
        // an empty dictionary returns null. With A:3, B:5, C:5 the result is B or C, depending on
        // enumeration order.
        float max = float.NegativeInfinity;
        Jugador ganador = null;
        foreach (var item in contador)
        {
            if (item.Value > max)
            {
                max = item.Value;
                ganador = item.Key;
            }
        }
        return ganador;
    }
    /// <summary>
    /// Devuelve al jugador con la medalla comparando por menor.
    /// </summary>
    public static Jugador ResultGanaMenor(Dictionary<Jugador, float> contador)
    {
        // Same tie and empty rules as ResultGanaMayor, taking the smallest value.
        float min = float.PositiveInfinity;
        Jugador ganador = null;
        foreach (var item in contador)
        {
            if (item.Value < min)
            {
                min = item.Value;
                ganador = item.Key;
            }
        }
        return ganador;
    }
}
