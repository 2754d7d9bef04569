/*
 * Relays the static ShadowBrawler death and creation reports to inspector-wired UnityEvents,
 * optionally only for brawlers whose Jugador equals filtroJugador. Listeners subscribe in OnEnable
 * and unsubscribe in OnDisable, so the events fire only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;


public class EventosGenericosShadowBrawlers : MonoBehaviour {
	public bool usarFiltroJugador;
	[Ocultador("usarFiltroJugador",false)]public Jugador filtroJugador;

	public ShadowBrawler dataShadowBrawler;
	public UnityEventPersonaje AlMorirBrawlerDataBrawler = new UnityEventPersonaje();
	public UnityEventPersonaje AlCrearBrawlerDataBrawler = new UnityEventPersonaje();
	public UnityEventPersonaje AlEnviarDataBrawler = new UnityEventPersonaje();

	public UnityEvent AlMorirBrawler;

	void OnEnable() {
		ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
		ShadowBrawler.AlReportarCreacion.AddListener(AlReportarCreacion);
	}
	void OnDisable() {
		ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
		ShadowBrawler.AlReportarCreacion.RemoveListener(AlReportarCreacion);
	}
	/// <summary>
	/// Sends the inspector-assigned dataShadowBrawler rather than any reported brawler.
	/// </summary>
	public void EnviarDataBrawler() {
		AlEnviarDataBrawler.Invoke(dataShadowBrawler);
	}
	void AlReportarMuerte(Ataque att, ShadowBrawler sb) {
		// With usarFiltroJugador off, every report passes; the Ataque argument is ignored.
		if (!usarFiltroJugador || sb.Jugador == filtroJugador) {
			AlMorirBrawler.Invoke();
			AlMorirBrawlerDataBrawler.Invoke(sb);
		}
	}
	void AlReportarCreacion(ShadowBrawler sb) {
		if (!usarFiltroJugador || sb.Jugador == filtroJugador) {
			AlCrearBrawlerDataBrawler.Invoke(sb);
		}
	}
	public void Revivir(ShadowBrawler sb) {
		Jugador j = sb.Jugador;
		// Does nothing when sb has no Jugador.
		if (j) {
			sb.FantasminPrefab = null;
			j.Crear(PosicionInicial.Aleatoria, true);
		}
	}
}
