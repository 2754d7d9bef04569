/*
 * Runs a thief round mode in which one player per round is the thief who must break crystals while
 * the others spawn later as guards and try to kill them. Rounds are driven by scene transitions:
 * AlFadeIn starts the Iniciar coroutine, and AlFadeOut clears per-level state and either waits for
 * the next fade-in or destroys the controller once the porJugar queue is empty. The crystal
 * overloads, AlReportarMuerte and RevivirConDelay share jugadorActual, personajeActual, enRonda
 * and the crystal list. Whichever happens first, the winning crystal or the thief's death, calls
 * TerminarRonda, which picks the next level or the score screen.
 */
using UnityEngine;
using Replay = InstantReplay.InstantReplay;
using System.Collections;
using System.Collections.Generic;

public class ControlRondaLadron : ControlRonda {

	/// <summary>
	/// Chooses where a dead guard revives: Default lets Liberar decide, DondeMurieron reuses the
	/// death spot, and DondeAparecen reuses the first spawn spot recorded this round.
	/// </summary>
	public enum RevivenType{ Default, DondeMurieron, DondeAparecen }

	/// <summary>
	/// Settings stored as MivoroPlayerPrefsVariable; the properties below read them through
	/// implicit bool, int and float conversions.
	/// </summary>
	[SerializeField] MivoroPlayerPrefsVariable repetirNivel = new MivoroPlayerPrefsVariable(true);
	[SerializeField] MivoroPlayerPrefsVariable delayInicioGuardias = new MivoroPlayerPrefsVariable(1.5f);
	[SerializeField] MivoroPlayerPrefsVariable tiempoRespawnGuardias = new MivoroPlayerPrefsVariable(1f);
	[SerializeField] MivoroPlayerPrefsVariable friendlyFire = new MivoroPlayerPrefsVariable(false);
	[SerializeField] MivoroPlayerPrefsVariable puntosPorCristal = new MivoroPlayerPrefsVariable(5);
	[SerializeField] MivoroPlayerPrefsVariable puntosPorUltimoCristal = new MivoroPlayerPrefsVariable(15);
	[SerializeField] MivoroPlayerPrefsVariable puntosPorCazar = new MivoroPlayerPrefsVariable(3);
	[SerializeField] MivoroPlayerPrefsVariable puntajeParaGanar = new MivoroPlayerPrefsVariable(100);
	[SerializeField] MivoroPlayerPrefsVariable minimaCantidadCristales = new MivoroPlayerPrefsVariable(0);
	[SerializeField] MivoroPlayerPrefsVariable cantidadCristalesInicial = new MivoroPlayerPrefsVariable(3);
	[SerializeField] MivoroPlayerPrefsVariable cantidadCristalesParaGanar = new MivoroPlayerPrefsVariable(3);
	[SerializeField] MivoroPlayerPrefsVariable delaySpawnEntreCristales = new MivoroPlayerPrefsVariable(1f);
	[SerializeField] MivoroPlayerPrefsVariable lucesOn = new MivoroPlayerPrefsVariable(false);
	public bool SubenPuntosPorCristal;
	public bool muerteMayorSoloLadron = true;
	public RevivenType reviven = RevivenType.DondeAparecen;
	public bool zoomAlFinal = true;
	public float tiempoEntradaZoom = 0.35f;
	public bool freezeFrames = true;
	public float tiempoFreeze = 0.1f;
	public float tiempoFreezeFinal = 0.2f;
	public float factorZoomReplay = 1.1f;
	public int momentosReplayCount = 3;
	public float delayCristalesIniciales = 0.2f;
	public int cantidadPopUpAntesDePreguntar = 3;
	public PowerUp powerUpGuardiasPrefab;
	public VfxBasico efectoCristalPorAparecer;
	public VfxBasico efectoUltimoCristal;
	public VfxBasico efectoStunGuardia;
	public PopUpRondaLadron popUpRondaLadron;

	/// <summary>
	/// Revive positions, filled by IniciarBrawler or AlReportarMuerte depending on reviven, and
	/// emptied at the start of each round.
	/// </summary>
	Dictionary<Jugador, Vector3> posicionesParaRevivir = new Dictionary<Jugador, Vector3>();
	public bool cristalesEnStartPos = true;
	public float cristalStartPosHorizontal = .5f;
	public LayerMask layersSolidos;

	int cristalesRobados;
	Jugador jugadorActual;
	ShadowBrawler personajeActual;
	/// <summary>
	/// Queue of players still due to be thief. The first entry is taken each round, and the match
	/// ends when the queue is empty after a round.
	/// </summary>
	List<Jugador> porJugar = new List<Jugador>();
	List<JaulaMonstruo> cristales = new List<JaulaMonstruo>();
	/// <summary>
	/// Shuffled spawn points: index 0 is the thief's, and the rest go to the guards in
	/// Jugador.Todes order. The list is kept across rounds while RepetirNivel is true, so a
	/// replayed level reuses the same layout.
	/// </summary>
	List<Vector3> posIniJugadores;
	bool enRonda;// jugadorActual está vivo
	MivoroEstado estadoGuardia;
	/// <summary>
	/// Next index into posIniJugadores for a start-position crystal; it starts at 1 so the thief's
	/// own spawn is skipped until the index wraps.
	/// </summary>
	int posCristal = 1;
	/// <summary>
	/// Cursor into pateamesListaRandom, so repeated levels place spawn-point crystals in the same
	/// order.
	/// </summary>
	int pateameIndex;
	List<Vector3> pateamesListaRandom = new List<Vector3>();

	public float DelayInicio{ get { return ConfiguracionShadowBrawlers.DelayInicioRonda; } }
	public override DescriptorModoJuego.ModoEquipos Equipos {
		get { return DescriptorModoJuego.ModoEquipos.SinEquipos; }
	}
	public bool RepetirNivel{ get { return repetirNivel; } }
	public float DelayInicioGuardias { get { return delayInicioGuardias; } }
	public float TiempoRespawnGuardias {
		get {
			// Base respawn time plus the spawn power-up's duration when one is configured, plus
			// the extra floating time. This total also sets how long a revived guard stays stunned
			// and invulnerable.
			return tiempoRespawnGuardias + (ConfiguracionShadowBrawlers.PowerUpSpawn ? ConfiguracionShadowBrawlers.PowerUpSpawn.duracion : 0f) +
			    ConfiguracionShadowBrawlers.TiempoExtraFlotando;
		}
	}
	public bool FriendlyFire { get { return friendlyFire; } }
	public int PuntosPorCristal { get { return puntosPorCristal; } }
	public int PuntosPorUltimoCristal { get { return puntosPorUltimoCristal; } }
	public int PuntosPorCazar { get { return puntosPorCazar; } }
	public override int PuntajeParaGanar { get { return puntajeParaGanar; } }
	public int MinimaCantidadCristales { get { return minimaCantidadCristales; } }
	/// <summary>
	/// A stored value of 0 or less means one crystal per guard; for example, 4 players give 3.
	/// </summary>
	public int CantidadCristalesInicial { get { return cantidadCristalesInicial > 0 ? cantidadCristalesInicial : Jugador.Count - 1; } }
	public int CantidadCristalesParaGanar { get { return cantidadCristalesParaGanar; } }
	public float DelaySpawnEntreCristales { get { return delaySpawnEntreCristales; } }
	public override bool LucesApagadas { get { return !lucesOn; } }
	/// <summary>
	/// The menu toggle turns this off by setting the count to 0. With it off, collecting crystals
	/// never ends the round, which then ends only when the thief dies.
	/// </summary>
	public bool HayCristalFinal { get { return CantidadCristalesParaGanar > 0; } }
	int ShiftJugadorInicial {
		get {
			// Starts from the round-rotation index and moves to any player with strictly more
			// points, so ties keep the earlier candidate. For example, round 2 of 3 players with
			// points [4,4,2] starts at 1, and player 0 does not replace it.
			int higherScore = (Partida.Actual.NumeroDeRonda - 1) % Jugador.Count;
			for(int i = 0; i < Jugador.Count; i++)if(Jugador.Todes[i].Puntos > Jugador.Todes[higherScore].Puntos) higherScore = i;
			return higherScore;
		}
	}
	#region variablesDefault
	public JaulaMonstruo CristalPrefab{ get { return ConfiguracionShadowBrawlers.CristalDefault;} }
	public VfxBasico EfectoCristalPorAparecer { get { return efectoCristalPorAparecer ? efectoCristalPorAparecer : ConfiguracionShadowBrawlers.VfxAparecerPowerUp; } }
	#endregion

	#region interfazConfigurable
	/// <summary>
	/// Resets only the options this mode shows in its menu, on top of the base reset.
	/// </summary>
	public override void ReiniciarConfig(){
		base.ReiniciarConfig();
		puntajeParaGanar.Reset();
		lucesOn.Reset();
		friendlyFire.Reset();
		cantidadCristalesParaGanar.Reset();
	}
	public override List<TemplateOpcion> IniciarMenuConfigurable(Transform padre){
		List<TemplateOpcion> lista = new List<TemplateOpcion>();
		TemplateOpcion nuevaOpcion = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, padre);
		nuevaOpcion.Nombre = Traductor.Actual[PrepararKeyParaTraducir(puntajeParaGanar.Key)];
		nuevaOpcion.Iniciar(()=>puntajeParaGanar.Int, val=>puntajeParaGanar.Int = val, 5, 10, 997);
		lista.Add(nuevaOpcion);

		nuevaOpcion = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		nuevaOpcion.Nombre = Traductor.Actual[PrepararKeyParaTraducir(lucesOn.Key)];
		nuevaOpcion.Iniciar(()=>lucesOn.Bool, val=>lucesOn.Bool = val);
		lista.Add(nuevaOpcion);

		nuevaOpcion = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		nuevaOpcion.Nombre = Traductor.Actual[PrepararKeyParaTraducir(friendlyFire.Key)];
		nuevaOpcion.Iniciar(()=>friendlyFire.Bool, val=>friendlyFire.Bool = val);
		lista.Add(nuevaOpcion);

		nuevaOpcion = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		nuevaOpcion.Nombre = Traductor.Actual[PrepararKeyParaTraducir(cantidadCristalesParaGanar.Key)];
		// The toggle shows HayCristalFinal; switching it on restores the default crystal count and
		// switching it off stores 0.
		nuevaOpcion.Iniciar(()=>HayCristalFinal, val=>{ if(val) cantidadCristalesParaGanar.Reset(); else cantidadCristalesParaGanar.Int = 0;});
		lista.Add(nuevaOpcion);

		nuevaOpcion = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		nuevaOpcion.Nombre = Traductor.Actual[PrepararKeyParaTraducir(conTrampas.Key)];
		nuevaOpcion.Iniciar(()=>conTrampas.Bool, val=>conTrampas.Bool = val);
		lista.Add(nuevaOpcion);

		nuevaOpcion = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.toggleOnOff, padre);
		nuevaOpcion.Nombre = Traductor.Actual[PrepararKeyParaTraducir(humoDeSalto.Key)];
		nuevaOpcion.Iniciar(()=>humoDeSalto.Bool, val=>humoDeSalto.Bool = val);
		lista.Add(nuevaOpcion);

		return lista;
	}
	#endregion

	void Awake(){
		// A root object survives scene loads, so one controller spans every round of the match.
		if(!transform.parent) DontDestroyOnLoad(gameObject);
		Transicion.AlFadeIn.AddListener(AlFadeIn);
		ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
		if(LucesApagadas) Partida.ApagarLucesAlCargar();
		if(!ConTrampas) Partida.DestruirTrampasAlCargar();
		estadoGuardia = new MivoroEstado("Guardia Visible");
		porJugar.AddRange(Jugador.Todes);

		// Rotates the queue left so the top scorer from ShiftJugadorInicial is the first thief.
		for(int i=0; i < ShiftJugadorInicial; i++){
			porJugar.Add(porJugar[0]);
			porJugar.RemoveAt(0);
		}
	}

	public override void JoinJugador(ControlGenerico control, Skin skin = null, int color = -1)
	{
		Jugador jugador = Partida.JoinJugadorDefault(control, skin, color, false);
		// Late joiners go to the end of the queue and get their turn as thief after everyone
		// already queued.
		if(jugador) porJugar.Add(jugador);
	}


	void AlFadeIn(){
		Transicion.AlFadeIn.RemoveListener(AlFadeIn);
		Transicion.AlFadeOut.AddListener(AlFadeOut);
		StartCoroutine(Iniciar());
	}

	/// <summary>
	/// Drops references into the level being left. The spawn and crystal-spot caches survive only
	/// when the same level will be replayed.
	/// </summary>
	void AlFadeOut(){
		jugadorActual = null;
		personajeActual = null;
		cristales.Clear();
		if(!RepetirNivel){
			posIniJugadores = null;
			pateamesListaRandom.Clear();
		}
		StopAllCoroutines();
		Transicion.AlFadeOut.RemoveListener(AlFadeOut);
		// With players still queued, waits for the next level's fade-in; otherwise unsubscribes
		// from static events and destroys itself, because it would outlive the scene.
		if(porJugar.Count > 0){
			Transicion.AlFadeIn.AddListener(AlFadeIn);
			if(LucesApagadas) Partida.ApagarLucesAlCargar();
		}else {
			ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
			ShadowBrawler.AlReportarCreacion.RemoveListener(IniciarBrawler);
			Destroy(gameObject);
		}
	}

	IEnumerator Iniciar(){
		posicionesParaRevivir.Clear();

		// True only on the first thief turn of a full queue with more than 2 players; it is
		// checked before the thief is removed from porJugar.
		bool highest = porJugar.Count == Jugador.Todes.Count && Jugador.Todes.Count > 2;

		jugadorActual = porJugar[0];
		porJugar.Remove(jugadorActual);
		ShadowBrawler.AlReportarCreacion.RemoveListener(IniciarBrawler);
		ShadowBrawler.AlReportarCreacion.AddListener(IniciarBrawler);

		cristalesRobados = 0;
		if(posIniJugadores == null) {
			posIniJugadores = new List<Vector3>();
			List<PosicionInicial> poniJug = new List<PosicionInicial>(PosicionInicial.Todas);
			// Draws random entries without replacement, giving a shuffled copy of all start
			// positions.
			for(int i = poniJug.Count-1; i >= 0; i--){
				PosicionInicial posRandom = poniJug[Random.Range(0, poniJug.Count)];
				posIniJugadores.Add(posRandom);
				poniJug.Remove(posRandom);
			}
		}
		float delay;
		MivoroEstado estadoArrancando = new MivoroEstado("arrancando");
		delay = .25f;
		StartCoroutine(Partida.GenerarPersonajeDesdeAfuera(jugadorActual, posIniJugadores[0], delay, 0f, estadoArrancando));
		GenerarCristales();
		yield return new WaitForSecondsRealtime(delay + DelayInicio);

		PopUpRondaLadron popUp = Instantiate(popUpRondaLadron);
		popUp.Ladron = jugadorActual;
		popUp.Ronda = Partida.Actual.NumeroDeRonda;
		// Keeps the intro pop-up up until the thief presses Start or Jump; in-game time keeps
		// running meanwhile.
		while(!jugadorActual.Control.Start && !jugadorActual.Control.Saltar) {
			yield return null;
		}
		popUp.Cerrar();
		Partida.AlIniciarRonda.Invoke();
		while(popUp.Animando) yield return null;
		Destroy(popUp.gameObject);

		if(highest){
			// The most a thief can earn from crystals in one round; with the defaults this is
			// 5*(3-1)+15 = 25, so highest stakes needs every player to have more than 0 points and
			// at least 75 of 100.
			float maximoBotin = (PuntosPorCristal * (CantidadCristalesParaGanar-1)) + PuntosPorUltimoCristal;
			for(int i = 0; i < Jugador.Todes.Count; i++){
				if(Jugador.Todes[i].Puntos <= 0 || Jugador.Todes[i].Puntos < (PuntajeParaGanar - maximoBotin)){
					highest = false;
					break;// no alcanza para ganar
				}
			}
			if(highest) AlHighestStakes.Invoke();
		}

		enRonda = true;
		// Relies on IniciarBrawler having already stored the thief's brawler, so it must have
		// reported creation during the earlier wait.
		personajeActual.Control = personajeActual.Jugador.Control;
		estadoArrancando.Interrumpido = true;
		// Without friendly fire the thief is team 0 and guards get team 1 in IniciarBrawler, so
		// guards can't hurt each other.
		if(!FriendlyFire) jugadorActual.Equipo = 0;
		yield return new WaitForSecondsRealtime(DelayInicioGuardias);
		MenuPausa.PausaHabilitada = true;
		if(ConReplay) Instantiate(ConfiguracionShadowBrawlers.InstantReplay);

		int pos = 1;
		// Guards enter only after DelayInicioGuardias, each taking the next shuffled position;
		// this needs at least as many start positions as players.
		foreach(Jugador j in Jugador.Todes){
			if(j == jugadorActual) continue;
			StartCoroutine(Partida.GenerarPersonajeDesdeAfuera(j, posIniJugadores[pos++], .25f, 0f, null));
		}
	}

	void GenerarCristales(){
		int cristales = CantidadCristalesInicial;
		// Never asks for more crystals than there are Pateame spots.
		if(Pateame.Count < cristales) cristales = Pateame.Count;
		posCristal = 1;
		pateameIndex = 0;
		for(int i=0; i < cristales; i++) {
			if(cristalesEnStartPos){
				// Uses guard spawn points 1, 2, 3 and so on, wrapping with the modulo, so with 4
				// positions and 5 crystals the fourth lands at index 0. Delays stagger as 0.2,
				// 0.4, 0.6 seconds.
				GenerarCristal(PosicionInicialEn(posIniJugadores[posCristal % posIniJugadores.Count]), delayCristalesIniciales * (i+1));
				posCristal++;
			} else {
				GenerarCristal(PateameRandomConsistente(posIniJugadores[0], 2), delayCristalesIniciales * (i+1));
				pateameIndex++;
			}
		}
	}

	/// <summary>
	/// Places a crystal at an explicit point, used for Pateame spots. Its break handler replaces
	/// crystals using Pateame spots too.
	/// </summary>
	void GenerarCristal(Vector3 pat, float delay = 0){
		JaulaMonstruo cristal = Instantiate(CristalPrefab, pat, CristalPrefab.transform.rotation);
		cristal.Color = jugadorActual;
		cristales.Add(cristal);
		cristal.AlRecibirAtaque.AddListener(at=>{
			// Only hits by the current thief count; the second test fails once AlFadeOut has
			// nulled jugadorActual.
			if(at.jugador == jugadorActual && jugadorActual){
				Ataque ataque = at;
				if(Replay.Activa){
					Replay.Activa.MarcarMomentoReplay("robo de cristal", ataque, null, factorZoomReplay);
					Replay.Activa.LimitarMomentosReplay(momentosReplayCount);
				}
				int puntos;
				// The winning crystal pays PuntosPorUltimoCristal. With SubenPuntosPorCristal,
				// each crystal also adds (players-1) times the number already stolen; for example,
				// with 4 players and 2 stolen the last one pays 15+6 = 21.
				if(cristalesRobados+1 == CantidadCristalesParaGanar && HayCristalFinal) puntos = PuntosPorUltimoCristal;
				else puntos = PuntosPorCristal;
				if(SubenPuntosPorCristal) puntos += (Jugador.Todes.Count-1)*cristalesRobados;
				cristalesRobados++;
				MuestraPuntos.Generar(cristal.transform.position, puntos, jugadorActual);
				jugadorActual.Puntos += puntos;
				if(freezeFrames) TimeManager.Add(new EstadoTiempo(0f, "freeze Frame", tiempoFreeze));
				cristales.Remove(cristal);
				cristal.enabled = false;
				// Reaching the target ends the round. If players are still queued the match
				// continues; otherwise the final round ends and every player's team is set to -1.
				if(HayCristalFinal && cristalesRobados >= CantidadCristalesParaGanar){ // GANÓ! salió colorado al ladron, el y las cazadoras son inmortales
					at.ShadowBrawler.invulnerable += new MivoroEstado("Fin Nivel");
					if(porJugar.Count > 0) {
						if(efectoUltimoCristal) 
							Instanciador.Instantiate(efectoUltimoCristal, at.Position, efectoUltimoCristal.transform.rotation, jugadorActual.Color);
						Transicion.PosIn = cristal.transform.position;
						TerminarRonda(cristal.transform.position, true);
					} else {
						if(efectoUltimoCristal) 
							Instanciador.Instantiate(efectoUltimoCristal, at.Position, efectoUltimoCristal.transform.rotation, jugadorActual.Color);
						Transicion.PosIn = cristal.transform.position;
						TerminarRonda(cristal.transform.position, false);
						foreach(Jugador j in Jugador.Todes) j.Equipo = -1;
					}
					// Cleared after ending so later deaths in AlReportarMuerte are ignored.
					enRonda = false;
				} else {
					// Refills when fewer than the minimum remain, or when none do, picking a spot
					// far from the thief's current position.
					if(cristales.Count < MinimaCantidadCristales || cristales.Count == 0){
						GenerarCristal(PateameRandomConsistente(personajeActual.Position, 2), DelaySpawnEntreCristales);
						pateameIndex++;
					}
				}
			}
		});
		if(delay > 0) StartCoroutine(DelayAparicionCristal(cristal, delay));
	}
	/// <summary>
	/// Same scoring as the Vector3 overload, but the crystal is pushed sideways off a start
	/// position and a replacement goes to the next start position.
	/// </summary>
	void GenerarCristal(PosicionInicial startPos, float delay = 0) {
		RaycastHit2D hit = Physics2D.Raycast((Vector3)startPos, Vector2.right, cristalStartPosHorizontal, layersSolidos.value);
		RaycastHit2D hitL = Physics2D.Raycast((Vector3)startPos, Vector2.left, cristalStartPosHorizontal, layersSolidos.value);
		Vector3 cristalPos = startPos;

		// At x<0 it prefers shifting right and otherwise prefers left. If both rays hit, it moves
		// toward the farther wall by that hit distance; for example, left 0.3 and right 0.2 give a
		// shift of 0.3 to the left.
		if(((Vector3)startPos).x < 0){ // derecha
			if(!hit) cristalPos = startPos + Vector3.right * cristalStartPosHorizontal;
			else if(!hitL) cristalPos = startPos + Vector3.left * cristalStartPosHorizontal;
			else if(hitL.distance > hit.distance) cristalPos = startPos + Vector3.left * hitL.distance;
			else cristalPos = startPos + Vector3.right * hit.distance;
		} else { // izquierda
			if(!hitL) cristalPos = startPos + Vector3.left * cristalStartPosHorizontal;
			else if(!hit) cristalPos = startPos + Vector3.right * cristalStartPosHorizontal;
			else if(hitL.distance > hit.distance) cristalPos = startPos + Vector3.left * hitL.distance;
			else cristalPos = startPos + Vector3.right * hit.distance;
		}

		JaulaMonstruo cristal = Instantiate(CristalPrefab, cristalPos, CristalPrefab.transform.rotation);
		cristal.Color = jugadorActual;
		cristales.Add(cristal);
		cristal.AlRecibirAtaque.AddListener(at=>{
			if(at.jugador == jugadorActual && jugadorActual){
				Ataque ataque = at;
				if(Replay.Activa){
					Replay.Activa.MarcarMomentoReplay("Robo cristal", ataque, null, factorZoomReplay);
					Replay.Activa.LimitarMomentosReplay(momentosReplayCount);
				}
				int puntos;
				if(cristalesRobados+1 == CantidadCristalesParaGanar && HayCristalFinal) puntos = PuntosPorUltimoCristal;
				else puntos = PuntosPorCristal;
				if(SubenPuntosPorCristal) puntos += (Jugador.Todes.Count-1)*cristalesRobados;
				cristalesRobados++;
				MuestraPuntos.Generar(cristal.transform.position, puntos, jugadorActual);
				jugadorActual.Puntos += puntos;
				if(freezeFrames) TimeManager.Add(new EstadoTiempo(0f, "freeze Frame", tiempoFreeze));
				cristales.Remove(cristal);
				cristal.enabled = false;
				if(HayCristalFinal && cristalesRobados >= CantidadCristalesParaGanar){ // GANÓ! salió colorado al ladron, el y las cazadoras son inmortales
					at.ShadowBrawler.invulnerable += new MivoroEstado("Fin Nivel");
					if(porJugar.Count > 0) {
						if(efectoUltimoCristal) 
							Instanciador.Instantiate(efectoUltimoCristal, at.Position, efectoUltimoCristal.transform.rotation, jugadorActual.Color);
						Transicion.PosIn = cristal.transform.position;
						TerminarRonda(cristal.transform.position, true);
					} else {
						if(efectoUltimoCristal) 
							Instanciador.Instantiate(efectoUltimoCristal, at.Position, efectoUltimoCristal.transform.rotation, jugadorActual.Color);
						Transicion.PosIn = cristal.transform.position;
						TerminarRonda(cristal.transform.position, false);
						foreach(Jugador j in Jugador.Todes) j.Equipo = -1;
					}
					enRonda = false;
				} else {
					if(cristales.Count < MinimaCantidadCristales || cristales.Count == 0){
						GenerarCristal(PosicionInicialEn(posIniJugadores[posCristal % posIniJugadores.Count]), DelaySpawnEntreCristales);
						posCristal++;
					}
				}
			}
		});
		if(delay > 0) StartCoroutine(DelayAparicionCristal(cristal, delay));
	}

	PosicionInicial PosicionInicialEn(Vector3 aqui) {
		PosicionInicial posPos = null;
		foreach(PosicionInicial pp in PosicionInicial.Todas) {
			if((Vector3) pp == aqui) {
				posPos = pp;
				break;
			}
		}
		return posPos;
	}

	Vector3 PateameRandomConsistente(Vector3 lejosDe, int tolerancia = 2) {
		// Reuses an earlier pick while the cache has one at this index, so repeated levels get the
		// same sequence; only new picks are random.
		if(pateameIndex < pateamesListaRandom.Count) return pateamesListaRandom[pateameIndex];
		Pateame patRand = Pateame.MasLejano(lejosDe, tolerancia);
		// Disabling the chosen Pateame keeps a later pick away from it.
		patRand.enabled = false; // marcar como desactivado sólo para esta ronda
		pateamesListaRandom.Add(patRand); // agregar a la lista sólo para esta ronda
		return patRand;
	}

	/// <summary>
	/// Keeps the crystal inactive, so it can't be hit, while the warning effect plays for t, then
	/// shows a flash and activates it.
	/// </summary>
	IEnumerator DelayAparicionCristal(JaulaMonstruo cristal, float t){
		VfxBasico vfx = null;
		if(EfectoCristalPorAparecer) {
			vfx = Instanciador.Instantiate(EfectoCristalPorAparecer, cristal.transform.position, EfectoCristalPorAparecer.transform.rotation, jugadorActual.Color);
			vfx.AnimarPorTiempo(t, false);
		}
		cristal.gameObject.SetActive(false);
		// Scaled time, so freeze frames and slow motion stretch this wait.
		yield return new WaitForSeconds(t);

		if(vfx) vfx.enabled = false;
		if(ConfiguracionShadowBrawlers.VfxPowerUpFlash) vfx = Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxPowerUpFlash, cristal.transform.position, ConfiguracionShadowBrawlers.VfxPowerUpFlash.transform.rotation, jugadorActual.Color);
		cristal.gameObject.SetActive(true);
	}

	/// <summary>
	/// Called for every brawler creation this round: it stores the thief's brawler, and gives
	/// guards the power-up plus, once the round is live, the guard team and visible state.
	/// </summary>
	void IniciarBrawler(ShadowBrawler sb){
		if(sb.Jugador == jugadorActual){
			personajeActual = sb;
		}else {
			// powerup en pies:
			if(powerUpGuardiasPrefab){
				PowerUp powerUp = Instantiate(powerUpGuardiasPrefab, sb.transform);
				powerUp.Agarrar(sb);
				powerUp.Equipar(sb);
			}
			if(enRonda){
				if(!FriendlyFire) sb.Equipo = 1;
				sb.visibleColoreado += estadoGuardia;
			}
		}
		// The ContainsKey check keeps only the first spawn point, so a respawn does not overwrite
		// it.
		if(reviven == RevivenType.DondeAparecen && !posicionesParaRevivir.ContainsKey(sb)) posicionesParaRevivir.Add(sb, sb.Position);
	}
	void AlReportarMuerte(Ataque ataque, ShadowBrawler personaje){
		if(!enRonda) return;
		if(reviven == RevivenType.DondeMurieron){
			if(posicionesParaRevivir.ContainsKey(personaje)) posicionesParaRevivir[personaje] = personaje.Position;
			else posicionesParaRevivir.Add(personaje, personaje.Position);
		}

		if(personaje == personajeActual){ // muerte ladron
			// Points for the kill go only when the attack has a player; the thief's death ends the
			// round either way.
			if(ataque.jugador){
				if(PuntosPorCazar > 0) {
					MuestraPuntos.Generar(ataque.ShadowBrawler ? ataque.ShadowBrawler.Position : personaje.Position, PuntosPorCazar, ataque.Color);
					ataque.jugador.Puntos += PuntosPorCazar;
				}
				if(Replay.Activa){
					Ataque at = ataque;
					Replay.Activa.MarcarMomentoReplay("Muerte de ladron", at, personaje, factorZoomReplay);
					Replay.Activa.LimitarMomentosReplay(momentosReplayCount);
				}
			}
			personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;
			Transicion.PosIn = personaje.Position;
			if(porJugar.Count > 0) TerminarRonda(personaje.Position, true);
			else TerminarRonda(personaje.Position, false);
			enRonda = false;
		}else {
			if(muerteMayorSoloLadron) personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMenor;
			else personaje.VfxMorir = ConfiguracionShadowBrawlers.VfxMuerteMayor;

			// The stun and invulnerability granted on revive last as long as this delay.
			StartCoroutine(RevivirConDelay(personaje.Jugador, TiempoRespawnGuardias));
			// revivir no lo personaje porque hay que cambiarle el personaje (quitarle el componente) por el guardia y aparte el personaje que se muere es el mismo
			// que se usa como referencia de comportamieto en el original (que se supone que está en algun lugar fuera de la pantalla)
		}
	}

	IEnumerator RevivirConDelay(Jugador j, float delay){
		// Declared as null first so each lambda can remove itself and the other from their events.
		UnityEngine.Events.UnityAction<ShadowBrawler> guardiaRevive = null; // guardiaRevive var para que se llame antes que la asignación
		UnityEngine.Events.UnityAction cancelarRevivir = null; // guardiaRevive var para que se llame antes que la asignación
		guardiaRevive = sb => {
			// Reacts only to that player's next brawler and then unsubscribes, so a later creation
			// is not stunned again.
			if(sb.Jugador == j){
				ShadowBrawler.AlReportarCreacion.RemoveListener(guardiaRevive);
				Transicion.AlFadeOut.RemoveListener(cancelarRevivir);
				sb.Aturdir(delay);
				var gue = new MivoroEstado("guardia creado", delay);
				sb.invulnerable += gue;
				if(efectoStunGuardia){
					VfxBasico efecto = Instanciador.Instantiate(efectoStunGuardia, sb.transform);
					float inicio = Time.realtimeSinceStartup;
					StartCoroutine(Mivoro.EsperarFalseYEntonces(()=> Time.realtimeSinceStartup - inicio < delay, () => efecto.enabled = false));
				}
			}
		};
		// A level change cancels a pending revive, so its handler can't act on the next level's
		// brawlers.
		cancelarRevivir = () => {
			ShadowBrawler.AlReportarCreacion.RemoveListener(guardiaRevive);
			Transicion.AlFadeOut.RemoveListener(cancelarRevivir);
		};
		ShadowBrawler.AlReportarCreacion.AddListener(guardiaRevive);
		Transicion.AlFadeOut.AddListener(cancelarRevivir);
		if(reviven == RevivenType.Default){
			yield return StartCoroutine(j.Liberar(gameObject));
		}else if(posicionesParaRevivir.ContainsKey(j)){
			yield return StartCoroutine(j.Liberar(gameObject, true, posicionesParaRevivir[j]));
		} else {
			yield return StartCoroutine(j.Liberar(gameObject));
		}
	}

	void TerminarRonda(Vector3 target, bool siguienteRonda){
		if(zoomAlFinal) ZoomManager.Add(new EstadoZoom(target, -1f, tiempoEntradaZoom));
		StartCoroutine(Siguiente(siguienteRonda));
	}

	/// <summary>
	/// The final round shows the score screen; otherwise, after slow motion, it replays the same
	/// level or moves to the next one in the cycle.
	/// </summary>
	IEnumerator Siguiente(bool siguienteRonda){
		if(!siguienteRonda){
			yield return StartCoroutine(Partida.TerminarRondaDefault(donavpunt: false));
			yield return StartCoroutine(Partida.ReplayOrContinuar(Navegacion.DoNavegarAPuntaje));
		} else {
			yield return StartCoroutine(SiguienteConDelay());
			if(RepetirNivel) yield return StartCoroutine(Partida.ReplayOrContinuar(Navegacion.DoNavegarAUltimo));
			else yield return StartCoroutine(Partida.ReplayOrContinuar(Navegacion.DoNavegarANivelCiclico));
		}
	}

	/// <summary>
	/// Realtime waits: 0.65 s at 0.1 time scale, then 1 s more, with pausing disabled until the
	/// next round enables it.
	/// </summary>
	IEnumerator SiguienteConDelay(float Delay = 1f, float DuracionSlowMo = .65f, float SlowMo = .1f){
		MenuPausa.PausaHabilitada = false;
		LimpiarDesbloqueable();
		EstadoTiempo slowT = new EstadoTiempo(SlowMo, "Slow mo Partida end");
		TimeManager.Add(slowT);
		yield return new WaitForSecondsRealtime(DuracionSlowMo);
		slowT.Interrumpido = true;
		if(Delay > 0) yield return new WaitForSecondsRealtime(Delay);
	}

}
