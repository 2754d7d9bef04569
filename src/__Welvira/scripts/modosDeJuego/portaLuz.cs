/*
 * Runs a round in which one light object is spawned at a random central position after the level
 * loads, the first character whose attack hits it carries it, and while carried a coroutine adds
 * time and points for that player until the configured time to win is reached, which ends the
 * round. Awake hooks fade-in and scene load. Fade-in starts Iniciar and hooks fade-out, and
 * fade-out unhooks the static listeners and destroys the object. When the carrier dies, the light
 * passes to the killer or drops. The reviven setting picks the respawn position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ControlRondaPortaluz : ControlRonda
{
	public enum RevivenType { Default, DondeMurieron, DondeAparecen }

	/// <summary>
	/// Each setting is stored in a MivoroPlayerPrefsVariable with the default shown, and the
	/// properties below cast it to int, float or bool.
	/// </summary>
	[SerializeField] MivoroPlayerPrefsVariable
		puntajeParaGanar = new MivoroPlayerPrefsVariable(100),
		cantPowerup = new MivoroPlayerPrefsVariable(1),
		cantPowerupMin = new MivoroPlayerPrefsVariable(1),
		tiempoPreInicioTimer = new MivoroPlayerPrefsVariable(0f),
		tiempoParaGanar = new MivoroPlayerPrefsVariable(10f),
		delayRespawn = new MivoroPlayerPrefsVariable(0f),
		resetTimer = new MivoroPlayerPrefsVariable(false),
		siempreVisibles = new MivoroPlayerPrefsVariable(false),
		puntosPorSegundo = new MivoroPlayerPrefsVariable(1),
		puntosPorGanar = new MivoroPlayerPrefsVariable(25),
		mostrarPuntosGanados = new MivoroPlayerPrefsVariable(true);

	public LuzPortable LuzPortada;
	public bool muerteMayorSoloEnQuitarLuz = true;
	public string formato = "0.0";

	public static UnityEvent AlMatarAliado = new UnityEvent();

	/// <summary>
	/// Carrying time per player is kept for the whole round, so a player who loses the light at 4.2
	/// s resumes from 4.2 s on regaining it, unless ResetTimer is on.
	/// </summary>
	Dictionary<Jugador, float> tiempoAcumulado = new Dictionary<Jugador, float>();
	ShadowBrawler portadorDeLuz;
	MivoroEstado estadoPortaLuz;

	public override int PuntajeParaGanar => (int)puntajeParaGanar;

	public override DescriptorModoJuego.ModoEquipos Equipos => DescriptorModoJuego.ModoEquipos.SinEquipos;
	/// <summary>
	/// When PowerUpAgarrable is false both counts read 0, whatever value is stored.
	/// </summary>
	public int CantPowerUp => !PowerUpAgarrable ? 0 : (int)cantPowerup;
	public int CantPowerUpMin=> !PowerUpAgarrable ? 0 : (int)cantPowerupMin;
	public float DelayInicio => ConfiguracionShadowBrawlers.DelayInicioRonda;
	public float TiempoPreInicioTimer => (float)tiempoPreInicioTimer;
	public float TiempoParaGanar => (float)tiempoParaGanar;
	public float DelayRespawn => (float)delayRespawn;
	public bool ResetTimer => resetTimer;
	public override bool TodosSiempreVisibles => siempreVisibles;
	public int PuntosPorSegundo => puntosPorSegundo;
	public int PuntosPorGanar => puntosPorGanar;
	public bool MostrarPuntosGanados => mostrarPuntosGanados;
	public override bool LucesApagadas => true;

	/// <summary>
	/// After the base reset, each variable listed here goes back to its default.
	/// </summary>
	public override void ReiniciarConfig()
	{
		base.ReiniciarConfig();

		puntajeParaGanar.Reset();
		cantArmas.Reset();
		cantPowerupMin.Reset();
		tiempoParaGanar.Reset();
		resetTimer.Reset();
		siempreVisibles.Reset();
	}

	/// <summary>
	/// Builds the menu entries in display order, each binding a getter and setter to its stored
	/// variable, and returns them in that order.
	/// </summary>
	public override List<TemplateOpcion> IniciarMenuConfigurable(Transform padre)
	{
		var armasParaMostrar = new List<TemplateOpcion>();
		var opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(puntajeParaGanar.Key)];

		opcionActual.Iniciar(
			() => puntajeParaGanar.Int,
			val => puntajeParaGanar.Int = val,
			5, 10, 997
		);

		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(cantArmas.Key)];
		// The label lambda shows sArmasElegibles instead of a number while the value is -1.
		opcionActual.Iniciar(
			() => cantArmas.Int,
			val => cantArmas.Int = val,
			1, -1 , 29, false,
			() => cantArmas.Int != -1 ? cantArmas.Int.ToString() : sArmasElegibles
		);

		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(cantPowerupMin.Key)];
		// At 0 the label shows sSinPowerUps instead of the number.
		opcionActual.Iniciar(
			() => cantPowerupMin.Int,
			val => cantPowerupMin.Int = val,
			1, 0, 53, false,
			() => cantPowerupMin.Int != 0 ? cantPowerupMin.Int.ToString() : sSinPowerUps
		);

		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(tiempoParaGanar.Key)];

		opcionActual.Iniciar(
			() => tiempoParaGanar.Float,
			val => tiempoParaGanar.Float = val,
			0.5f, 1f, 97f
		);

		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(resetTimer.Key)];

		opcionActual.Iniciar(
			() => resetTimer.Bool,
			val => resetTimer.Bool = val
		);

		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(siempreVisibles.Key)];

		opcionActual.Iniciar(
			() => siempreVisibles.Bool,
			val => siempreVisibles.Bool = val
		);

		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(conTrampas.Key)];

		opcionActual.Iniciar(
			() => conTrampas.Bool,
			val => conTrampas.Bool = val
		);
		armasParaMostrar.Add(opcionActual);

		opcionActual = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		opcionActual.Nombre = Traductor.Actual[PrepararKeyParaTraducir(humoDeSalto.Key)];

		opcionActual.Iniciar(
			() => humoDeSalto.Bool,
			val => humoDeSalto.Bool = val
		);
		armasParaMostrar.Add(opcionActual);

		return armasParaMostrar;
	}

	void Awake()
    {
		// Only a root object can be kept with DontDestroyOnLoad, so a parented controller is left
		// to its parent's lifetime.
		if (!transform.parent)
		{
			DontDestroyOnLoad(gameObject);
		}

		// Removing before adding keeps the handler from being registered twice on the static
		// event.
		Transicion.AlFadeIn.RemoveListener(AlFadeIn);
		Transicion.AlFadeIn.AddListener(AlFadeIn);
		
		Partida.ApagarLucesAlCargar();

		if (!ConTrampas)
            Partida.DestruirTrampasAlCargar();

		// AlCargarNivel removes itself after its first call, so the light is spawned once per
		// controller.
		SceneManager.sceneLoaded += AlCargarNivel;

		ControlRonda.AlInstanciarCapsulaSkin.AddListener(HayCapsulaSkin);
		ControlRonda.AlInstanciarCampana.AddListener(HayCampana);
	}

	void AlCargarNivel(Scene sc, LoadSceneMode modo)
	{
		// From here on LuzPortada refers to the spawned scene instance, not the prefab.
		LuzPortada = Instantiate(LuzPortada, PosicionCentral.Aleatoria, LuzPortada.transform.rotation);
        LuzPortada.Agarrada = false;
        LuzPortada.AlRecibirAtaque.AddListener(AlLuzSerAtacada);

        SceneManager.sceneLoaded -= AlCargarNivel;
	}

	/// <summary>
	/// Removes itself so Iniciar starts once, and only then arms the fade-out teardown.
	/// </summary>
	void AlFadeIn()
	{
		Transicion.AlFadeIn.RemoveListener(AlFadeIn);
		Transicion.AlFadeOut.AddListener(AlFadeOut);

		StartCoroutine(Iniciar());
	}

	void AlFadeOut()
	{
		ShadowBrawler.AlReportarCreacion.RemoveListener(AlReportarCreacion);
		ShadowBrawler.AlReportarMuerte.RemoveListener(this.AlReportarMuerte);
		ControlRonda.AlInstanciarCapsulaSkin.RemoveListener(HayCapsulaSkin);
		ControlRonda.AlInstanciarCampana.RemoveListener(HayCampana);
		Transicion.AlFadeOut.RemoveListener(AlFadeOut);
		Destroy(gameObject);
	}

	/// <summary>
	/// The bell and the skin capsule both take the light out of play by disabling its attackable
	/// part and marking it as carried.
	/// </summary>
	void HayCampana()
	{
		LuzPortada.Atacable.enabled = false;
		LuzPortada.Agarrada = true;
        LuzPortada.Color = PaletasDeColores.Luz;
	}
	void HayCapsulaSkin()
	{
		LuzPortada.Atacable.enabled = false;
		LuzPortada.Agarrada = true;
		LuzPortada.Color = PaletasDeColores.Escenario(1, false);
		// capsula is inherited state; its hit is tracked only after the light has been taken out
		// of play.
		capsula.AlRecibirAtaque.AddListener(AlAgarrarCapsulaSkin);
	}

    /// <summary>
    /// Records who hit the capsule, then waits for that player's next character to be created.
    /// </summary>
    void AlAgarrarCapsulaSkin(Ataque at)
    {
		jugadorQueAgarroSkin = at.jugador;
		capsula.AlRecibirAtaque.RemoveListener(AlAgarrarCapsulaSkin);
		ShadowBrawler.AlReportarCreacion.AddListener(AlAparecerNuevoSkin);
    }
	Jugador jugadorQueAgarroSkin = null;
    void AlAparecerNuevoSkin(ShadowBrawler sb)
    {
        if (sb.Jugador == jugadorQueAgarroSkin)
        {
			ShadowBrawler.AlReportarCreacion.RemoveListener(AlAparecerNuevoSkin);
			// A temporary Ataque pointing at the new character is passed to AlLuzSerAtacada, so
			// that character becomes the carrier as if it had hit the light.
			var att = new GameObject("dummy att").AddComponent<Ataque>();
			att.ShadowBrawler = sb;
			AlLuzSerAtacada(att);
			Destroy(att);
		}
	}

	IEnumerator Iniciar()
	{
		estadoPortaLuz = new MivoroEstado("PortaLuz");

		ShadowBrawler.AlReportarCreacion.AddListener(AlReportarCreacion);

		// Real time is used, so the start delay is not affected by time scale.
		yield return new WaitForSecondsRealtime(DelayInicio);

		// Highest stakes fires only with more than one player, all with positive points and within
		// one full win of PuntajeParaGanar. With PuntosPorGanar 25, PuntosPorSegundo 1 and
		// TiempoParaGanar 10, puntajeAgregado is 35, so with a target of 100 every player needs at
		// least 65.
		var noSeAnticipa = Jugador.Todes.Count > 1;

        if (noSeAnticipa)
        {
			float puntajeAgregado = PuntosPorGanar + (PuntosPorSegundo * TiempoParaGanar);
			for (int i = 0; i < Jugador.Todes.Count; ++i)
			{
				if (Jugador.Todes[i].Puntos <= 0 || Jugador.Todes[i].Puntos < (PuntajeParaGanar - puntajeAgregado))
				{
					noSeAnticipa = false;
					break;
				}
			}

			if (noSeAnticipa)
				ControlRonda.AlHighestStakes.Invoke();
		}

		Partida.GenerarArmasEItemsDefault(ArmaAgarrable, PowerUpAgarrable, CantArmas, CantPowerUp);

		var estadoArrancando = Partida.GenerarPersonajesDefault(.25f);

		// Polls each frame until the spawn state is interrupted, before pause, replay and gradual
		// power-ups are enabled.
		while (!estadoArrancando.Interrumpido)
			yield return null;
		
		MenuPausa.PausaHabilitada = true;

		if (ConReplay)
		{
			Instantiate(ConfiguracionShadowBrawlers.InstantReplay);
		}

		StartCoroutine(Partida.GenerarPowerUpGradualmente(PowerUpAgarrable, (int)cantPowerupMin));

		// Deaths are handled only once characters have been spawned.
		ShadowBrawler.AlReportarMuerte.AddListener(this.AlReportarMuerte);
	}


	void AlLuzSerAtacada(Ataque ataque)
	{
        // Attacks with no character do not pick up the light. On pickup the listener is removed so
        // no one else can grab it, and parenting at local zero makes it follow the carrier.
        if (ataque.ShadowBrawler)
        {
			LuzPortada.AlRecibirAtaque.RemoveListener(AlLuzSerAtacada);
			portadorDeLuz = ataque.ShadowBrawler;

			LuzPortada.Agarrada = true;
			LuzPortada.transform.parent = ataque.ShadowBrawler.transform;
			LuzPortada.transform.localPosition = Vector3.zero;

			StartCoroutine(Puntuar(portadorDeLuz));
		}
	}

	/// <summary>
	/// With the always-visible setting on, every new character gets the PortaLuz visibility state.
	/// In DondeAparecen mode the first spawn position is kept for revives.
	/// </summary>
	void AlReportarCreacion(ShadowBrawler shabra)
	{
		if (TodosSiempreVisibles)
			shabra.visibleColoreado += estadoPortaLuz;

		if (reviven == RevivenType.DondeAparecen && !posicionesParaRevivir.ContainsKey(shabra))
			posicionesParaRevivir.Add(shabra, shabra.Position);
	}

	/// <summary>
	/// Points fall on whole seconds of accumulated time. With 3.4 s already accumulated,
	/// umbralPunto starts at 4, and each frame adds deltaTime. Each crossing awards
	/// PuntosPorSegundo and raises the threshold by one, at most once per frame.
	/// </summary>
	IEnumerator Puntuar(ShadowBrawler personaje)
	{
		if(!tiempoAcumulado.ContainsKey(personaje.Jugador))
			tiempoAcumulado.Add(personaje.Jugador, 0f);

		if (ResetTimer)
			tiempoAcumulado[personaje] = 0;

		var tiempoFloor = Mathf.FloorToInt(tiempoAcumulado[personaje]);
		float umbralPunto = tiempoFloor + 1f;

		personaje.visibleColoreado += estadoPortaLuz;
		LuzPortada.Text = (TiempoParaGanar - tiempoAcumulado[personaje]).ToString(formato);
		LuzPortada.Carga = tiempoAcumulado[personaje] / TiempoParaGanar;
		LuzPortada.Color = personaje.Color;

		// During this scaled-time wait the light shows the carrier's colour, but no time is added.
		if (TiempoPreInicioTimer > 0)
			yield return new WaitForSeconds(TiempoPreInicioTimer);

		// A destroyed carrier reads as false, so the loop stops without a win and keeps the time
		// already gathered.
		while (personaje)
		{
			tiempoAcumulado[personaje] += Time.deltaTime;

			if (PuntosPorSegundo > 0 && tiempoAcumulado[personaje] >= umbralPunto)
			{
				personaje.Puntos += PuntosPorSegundo;
				if(MostrarPuntosGanados)
					MuestraPuntos.Generar(personaje.Position, PuntosPorSegundo, personaje.Color);

				++umbralPunto;
			}

			// On reaching the time, the light shows zero and the win bonus is added. The character
			// is made invulnerable, and the carrier is cleared so a later death is not treated as
			// losing the light.
			if (tiempoAcumulado[personaje] >= TiempoParaGanar)
			{
				LuzPortada.Text = (0f).ToString(formato);
				LuzPortada.Carga = tiempoAcumulado[personaje] / TiempoParaGanar;

				if (PuntosPorGanar > 0)
				{
					personaje.Puntos += PuntosPorGanar;
					if (MostrarPuntosGanados)
					{
						MuestraPuntos.Generar(personaje.Position, PuntosPorGanar, personaje.Color);
						LuzPortada.Text = string.Empty;
					}
				}

				personaje.invulnerable += new MivoroEstado("Fin Nivel");
				portadorDeLuz = null;

				// The transition starts from the winner's position.
				Transicion.PosIn = personaje.Position;

				if (InstantReplay.InstantReplay.Activa)
				{
					InstantReplay.InstantReplay.Activa.MarcarMomentoReplay("Gano el portaluz", personaje.transform, factorZoomReplay);
					InstantReplay.InstantReplay.Activa.LimitarMomentosReplay(momentosReplayCount);
				}

				StartCoroutine(TerminarRonda(personaje.transform));
				break;
			}
			else
			{
				LuzPortada.Text = (TiempoParaGanar - tiempoAcumulado[personaje]).ToString(formato);
				LuzPortada.Carga = tiempoAcumulado[personaje] / TiempoParaGanar;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Tuning for the end-of-round effects and for the freeze on the carrier's death.
	/// </summary>
	public bool zoomAlFinal = true;
	public float tiempoEntradaZoom = .35f;
	public bool freezeFrames = true;
	public float tiempoFreeze = .1f;
	public float tiempoFreezeFinal = .2f;
	public float factorZoomReplay = 1.1f;
	public int momentosReplayCount = 1;

	IEnumerator TerminarRonda(Transform target)
	{
		if (freezeFrames)
			TimeManager.Add(new EstadoTiempo(0, "freeze Frame", tiempoFreezeFinal));

		if (zoomAlFinal)
			ZoomManager.Add(new EstadoZoom(target, -1f, tiempoEntradaZoom) { seEliminaAlPerderObjeto = false });

		yield return StartCoroutine(Partida.TerminarRondaDefault(false));

		// The target may have been destroyed while waiting, so its position is read only if it
		// still exists.
		if (target != null)
			Transicion.PosIn = target.position;

		ZoomManager.Interrumpir();

		if (InstantReplay.InstantReplay.Activa)
		{
			InstantReplay.InstantReplay.Activa.LimitarMomentosReplay(momentosReplayCount);
		}

		// Ends by either playing the replay or moving on to the score screen.
		yield return StartCoroutine(Partida.ReplayOrContinuar(Navegacion.DoNavegarAPuntaje));
	}

	/// <summary>
	/// Default revives without a position. The other modes use a stored position when one exists
	/// for the player and otherwise fall back to Default.
	/// </summary>
	public RevivenType reviven = RevivenType.DondeAparecen;
	Dictionary<Jugador, Vector3> posicionesParaRevivir = new Dictionary<Jugador, Vector3>();

	void AlReportarMuerte(Ataque ataque, ShadowBrawler personaje)
	{
		if (reviven == RevivenType.DondeMurieron)
		{
            // In DondeMurieron mode the latest death position overwrites any earlier one.
            if (posicionesParaRevivir.ContainsKey(personaje))
                posicionesParaRevivir[personaje] = personaje.Position;
            else
                posicionesParaRevivir.Add(personaje, personaje.Position);
		}

		if (personaje == portadorDeLuz)
		{
			if (freezeFrames)
				TimeManager.Add(new EstadoTiempo(0, "freeze Frame", tiempoFreeze));

			// If a character made the kill it takes the light directly. Otherwise the light is
			// unparented where the carrier was and listens again for the next hit.
			if (ataque.ShadowBrawler)
			{
				AlLuzSerAtacada(ataque);
			}
			else
			{
				LuzPortada.AlRecibirAtaque.AddListener(AlLuzSerAtacada);
				portadorDeLuz = null;

				LuzPortada.Agarrada = false;
				LuzPortada.transform.parent = null;
			}

			personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;
		}
		else
		{
			// A death that is not the carrier's, while someone holds the light, raises
			// AlMatarAliado.
			if (portadorDeLuz != null)
			{
				AlMatarAliado.Invoke();
			}

			// With muerteMayorSoloEnQuitarLuz on, only the carrier's death gets the major effect.
			if (muerteMayorSoloEnQuitarLuz)
			{
				personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMenor;
			}
			else
			{
				personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;
			}
		}

		if (reviven == RevivenType.Default)
		{
			StartCoroutine(personaje.Jugador.Liberar(gameObject));
		}
		else
		{
			if (posicionesParaRevivir.ContainsKey(personaje.Jugador))
				StartCoroutine(personaje.Jugador.Liberar(gameObject, true, posicionesParaRevivir[personaje.Jugador]));
			else
				StartCoroutine(personaje.Jugador.Liberar(gameObject));
		}
	}
}
