/*
 * Marks which players have passed within Radio of this point. Each frame it starts one marker
 * coroutine per player it has not seen. It also adds each enabled brawler that gets close enough,
 * once, and fires AlPasarPersonaje. Each marker is a copy of a UI image whose visibility follows
 * the passed and enabled lists until this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Waypoint : MonoBehaviour
{
    public Text TextUI;
    public Image TemplatePuntoPasado;
    public float Radio = 1;
    public VfxBasico VfxPunto;
    public UnityEventPersonaje AlPasarPersonaje = new UnityEventPersonaje();
    public bool MostrarHechos = true;
    /// <summary>
    /// Null means every current player is enabled; it is created by the first Habilitar or
    /// Deshabilitar call.
    /// </summary>
    List<Jugador> jugadoresHabilitados;
    private Dictionary<Jugador, Coroutine> marcadores = new Dictionary<Jugador, Coroutine>();
    List<Jugador> jugadoresPasaron = new List<Jugador>();
    List<Jugador> JugadoresHabilitados
    {
        get
        {
            if(jugadoresHabilitados != null)
                return jugadoresHabilitados;
            return Jugador.Todes;
        }
    }
    public string Text {
        get
        {
            if (!TextUI)
                return string.Empty;
            return TextUI.text;
        }
        set
        {
            if (TextUI)
                TextUI.text = value;
        }
    }
    /// <summary>
    /// Setting true adds the player with its effect and setting false removes it; neither path
    /// invokes AlPasarPersonaje.
    /// </summary>
    public bool this[Jugador index] {
        get{
            return jugadoresPasaron.Contains(index);
        }
        set{
             if(value)
                AgregarJugador(index);
            else
                RemoverJugador(index);
        }
    }

    public void Habilitar(Jugador j)
    {
        if (jugadoresHabilitados == null)
            jugadoresHabilitados = new List<Jugador>();
        if(!jugadoresHabilitados.Contains(j) && j)
            jugadoresHabilitados.Add(j);
    }
    /// <summary>
    /// The first call copies all current players, so removing one leaves the rest enabled.
    /// </summary>
    public void Deshabilitar (Jugador j)
    {
        if(jugadoresHabilitados == null)
            jugadoresHabilitados = new List<Jugador>(Jugador.Todes);
        if (j != null)
            jugadoresHabilitados.Remove(j);
    }
    public void RemoverJugador(Jugador jug)
    {
        if (jugadoresPasaron.Contains(jug))
            jugadoresPasaron.Remove(jug);
    }
    /// <summary>
    /// The effect, tinted with the player's color, plays only the first time a player is added.
    /// </summary>
    public void AgregarJugador(Jugador jug)
    {
        if (!jugadoresPasaron.Contains(jug))
        {
            Instanciador.Instantiate(VfxPunto, transform.position, Quaternion.identity, jug.Color);
            jugadoresPasaron.Add(jug);
        }
    }
    IEnumerator Marcador(Jugador jug)
    {
        // The copy is placed under the template's parent and named after the player.
        Image img = Instantiate(TemplatePuntoPasado, TemplatePuntoPasado.transform.parent);
        img.name = TemplatePuntoPasado.name +" "+ jug;
        img.color = jug;
        img.gameObject.SetActive(true);
        // Runs until this waypoint is destroyed, updating visibility every frame.
        while (this)
        {
            // With MostrarHechos the image shows players who passed; otherwise it shows enabled
            // players who have not passed yet.
            img.enabled = MostrarHechos ? this[jug] : (!this[jug] && JugadoresHabilitados.Contains(jug));
            yield return null;
        }

    }
    // Update is called once per frame
    void Update()
    {
        foreach(Jugador jug in Jugador.Todes)
        {
            if(!marcadores.ContainsKey(jug))
                marcadores.Add(jug, StartCoroutine(Marcador(jug)));
        }
        foreach (ShadowBrawler sb in ShadowBrawler.Todos)
        {
            // The brawler is checked as its player here; players already in the list are skipped,
            // so the event fires once per player.
            if (JugadoresHabilitados.Contains(sb) && !jugadoresPasaron.Contains(sb))
            {
                // Strictly inside the radius: a distance exactly equal to Radio does not count.
                if (Vector3.Distance(sb.Position, transform.position) < Radio)
                {
                    AgregarJugador(sb);
                    AlPasarPersonaje.Invoke(sb);
                }
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, Radio);
    }
}
