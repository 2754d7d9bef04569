/*
 * Runs the warm-up phase before a match. After the transition's fade-in it may show a one-time
 * pop-up about this phase, waits a delay and spawns the default characters. Each spawned character
 * is tracked, may be made invulnerable and gets a floating player-number label. Hitting the bell
 * removes the character that struck it, and once none are left the match starts, with an optional
 * zoom on the bell. Listeners added here on static events are removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EscenaPrecombate : MonoBehaviour
{
	public bool intocables = true;
	public string formatoDataJugador = "Jugador 0";


	List<ShadowBrawler> restantes = new List<ShadowBrawler>();
	public Atacable campana;

	public AnimationCurve curvaZoom = new AnimationCurve();
	[Header("ZOOM HOLA")]
	public float duracionZoomHola = 0.6f;
	public float factorZoomHola = 3f;
	[Header("ZOOM ADIOS")]
	public bool haceZoomEnCampana = true;
	public float tiempoZoom = 0.4f, factorZoom = 4f;
	public float tiempoIrse = 0.2f;
	public Text dataJugador;
	public float umbralXDataVisible;

	public bool LucesApagadas => Partida.ModoDeJuego && Partida.ModoDeJuego.Ronda && Partida.ModoDeJuego.Ronda.LucesApagadas;
	public bool SinCamuflaje => Partida.ModoDeJuego && Partida.ModoDeJuego.Ronda && Partida.ModoDeJuego.Ronda.TodosSiempreVisibles;

	void Start()
	{

	}

	void Awake()
	{
		// With a single-player round controller present, this object destroys itself before
		// subscribing to anything.
		if (FindObjectOfType<ControlRondaSinglePlayer>())
		{
			Destroy(gameObject);
			return;
		}
		estadoModo = new MivoroEstado("Precombate");


		Transicion.AlFadeIn.AddListener(AlFadeIn);

		ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
		campana.gameObject.SetActive(true);
		campana.AlRecibirAtaque.AddListener(at =>
		{
			if (at.ShadowBrawler)
			{
				var j = at.ShadowBrawler.Jugador;
				if (j && j.TeleportOut)
				{
					Instanciador.Instantiate(j.TeleportOut, at.ShadowBrawler.Position, j.TeleportOut.transform.rotation, j.Color);
				}

				Destroy(at.ShadowBrawler.gameObject);
				restantes.Remove(at.ShadowBrawler);
				// Only bell hits can start the match; deaths in AlReportarMuerte shrink the list
				// without starting it.
				if (restantes.Count == 0)
					StartCoroutine(IrsePorCampana());
			}
		});

		if (LucesApagadas)
			Partida.RealizarApagadoDeLuces();

		estadoPrecombate = new MivoroEstado("visible precombate");

	}

	IEnumerator IrsePorCampana()
	{
		Transicion.PosIn = campana.transform.position;
		if (haceZoomEnCampana)
		{
			ZoomManager.Add(new EstadoZoom(factorZoom, campana.transform.position, -1, tiempoZoom, 0, curvaZoom));
			// Without the zoom there is no yield, so IniciarPartida runs in the same frame as the
			// last bell hit.
			yield return new WaitForSeconds(tiempoIrse);
		}
		Partida.IniciarPartida();
	}

	void AlReportarMuerte(Ataque at, ShadowBrawler sb)
	{
		restantes.Remove(sb);
		StartCoroutine(sb.Jugador.Liberar(gameObject));
	}


	/// <summary>
	/// Each character gets these same instances added to its invulnerable or visibleColoreado.
	/// </summary>
	MivoroEstado estadoModo;
	MivoroEstado estadoPrecombate;
	void AlCrearPersonaje(ShadowBrawler sb)
	{
		if (SinCamuflaje)
			sb.visibleColoreado += estadoPrecombate;
		restantes.Add(sb);
		int i = 0;
		// i ends as the player's index in Jugador.Todes, or Jugador.Count if no match is found.
		for (i = 0; i < Jugador.Count; i++)
			if (sb.Jugador == Jugador.Todes[i])
				break;
		if (intocables)
		{
			sb.invulnerable += estadoModo;
		}

		if (dataJugador)
		{
			var dj = Instantiate(dataJugador, sb.transform);
			dj.gameObject.SetActive(true);
			dj.color = sb.Color;
			// The number is formatted with a custom numeric format, so the player at index 2 with
			// "Jugador 0" shows "Jugador 3".
			dj.text = (i + 1).ToString(formatoDataJugador);
			StartCoroutine(VisibilidadTextoPlayer(dj));
		}
	}

	void OnDestroy()
	{
		Transicion.AlFadeIn.RemoveListener(AlFadeIn);
		ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
		ShadowBrawler.AlReportarCreacion.RemoveListener(AlCrearPersonaje);
	}

	private void AlFadeIn()
	{
		StartCoroutine(Iniciar());
	}

	IEnumerator Iniciar()
	{
		// Characters created before the fade-in are not tracked, since the subscription is only
		// made here.
		ShadowBrawler.AlReportarCreacion.AddListener(AlCrearPersonaje);
		MenuPausa.PausaHabilitada = true;
		if (ConfiguracionShadowBrawlers.CantidadPrecombate > ConfiguracionShadowBrawlers.CantidadPrecombateAntesDePreguntar && !ConfiguracionShadowBrawlers.PrecombatePreguntado && ConfiguracionShadowBrawlers.PopUp.PrefabPopUp && ConfiguracionShadowBrawlers.PopUp.popUpQuitarPrecombate)
		{
			MenuPausa.PausaHabilitada = false;
			ConfiguracionShadowBrawlers.PrecombatePreguntado = true;
			PopUpGenerico pop = Instantiate(ConfiguracionShadowBrawlers.PopUp.PrefabPopUp);
			RectTransform rt = Instantiate(ConfiguracionShadowBrawlers.PopUp.popUpQuitarPrecombate, pop.contenido);
			// Time scale 0 holds the game still while the pop-up is open; the state is also
			// interrupted once the loop ends.
			var estadoTiempo = new EstadoTiempo(0, "Pausa PopUp Precombate");
			estadoTiempo.VincularInterrupcion(pop.AlCerrar);
			TimeManager.Add(estadoTiempo);
			pop.Mostrar(rt.GetComponent<PopupContenido>());
			while(pop)
				yield return null;
			estadoTiempo.Interrumpido = true;
			MenuPausa.PausaHabilitada = true;
		}
		ConfiguracionShadowBrawlers.CantidadPrecombate++;
		// Realtime wait, so it is not slowed by any time-scale state.
		yield return new WaitForSecondsRealtime(ConfiguracionShadowBrawlers.DelayInicioRonda);
		Partida.GenerarPersonajesDefault();
	}

	IEnumerator VisibilidadTextoPlayer(Text texto)
	{
		// Ends once the label is destroyed, for example along with its character.
		while (texto)
		{
			texto.enabled = texto.transform.position.x < umbralXDataVisible;
			yield return null;
		}
	}

}
