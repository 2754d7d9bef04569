// The host: starts Shadow Brawlers on the engine stand-in and plays it from typed commands, one a line, at 60 fps.
// The game's log lines are printed as they come; lines the host adds start with "~".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Programa
{
	static readonly Dictionary<int, int> pads = new Dictionary<int, int>();

	public static void Main()
	{
		SceneManager.sceneLoaded += (escena, modo) => Console.WriteLine($"~ escena cargada: {escena.path} ({modo})");
		Transicion.AlIniciar.AddListener(() => Console.WriteLine("~ transicion: AlIniciar"));
		Transicion.AlFadeOut.AddListener(() => Console.WriteLine("~ transicion: AlFadeOut"));
		Transicion.AlTerminarCarga.AddListener(() => Console.WriteLine("~ transicion: AlTerminarCarga"));
		Transicion.AlFadeIn.AddListener(() => Console.WriteLine("~ transicion: AlFadeIn"));

		Escenas.Iniciar();
		string linea;
		while (!EngineHost.Terminado && (linea = Console.ReadLine()) != null)
		{
			if (linea.Trim().Length == 0 || linea.TrimStart().StartsWith("#")) continue;
			Console.WriteLine("> " + linea.Trim());
			try { Ejecutar(linea.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("~ no entiendo: " + linea.Trim());
			}
		}
		// Closing the window: the game quits (and PlayerPrefs are saved).
		Application.Quit();
		Console.WriteLine("~ fin");
	}

	static void Ejecutar(string[] p)
	{
		switch (p[0])
		{
			case "esperar": Escenas.Esperar(float.Parse(p[1], CultureInfo.InvariantCulture)); break;
			case "tecla": Escenas.Tecla(Enum.Parse<KeyCode>(p[1], true)); break;
			case "mantener": Input.EstablecerTecla(Enum.Parse<KeyCode>(p[1], true), true); Escenas.Frames(1); break;
			case "soltar": Input.EstablecerTecla(Enum.Parse<KeyCode>(p[1], true), false); Escenas.Frames(1); break;
			case "pad": Pad(int.Parse(p[1]), p[2], p.Length > 3 ? p[3] : null); break;
			case "ver": Ver(); break;
			case "prefs":
				foreach (var kv in PlayerPrefs.Valores.OrderBy(kv => kv.Key))
					Console.WriteLine($"~ {kv.Key} = {Convert.ToString(kv.Value, CultureInfo.InvariantCulture)}");
				break;
			case "escena": SceneManager.LoadScene(p[1]); Escenas.Frames(1); break;
			case "logros": Logros(); break;
			default: throw new FormatException();
		}
	}

	// pad <jugador> conectar|desconectar|<accion> [valor]: an action without a value is pressed for one frame.
	static void Pad(int jugador, string que, string valor)
	{
		if (que == "conectar")
		{
			pads[jugador] = ReInput.Anfitrion.ConectarPad(jugador);
			Escenas.Frames(1);
			return;
		}
		if (que == "desconectar")
		{
			ReInput.Anfitrion.DesconectarPad(pads[jugador]);
			pads.Remove(jugador);
			Escenas.Frames(1);
			return;
		}
		var campo = typeof(InputActions).GetField(que) ?? throw new ArgumentException(que);
		int accion = (int)campo.GetValue(null);
		if (!ReInput.Anfitrion.Accion(jugador, accion, valor == null ? 1f : float.Parse(valor, CultureInfo.InvariantCulture)))
		{
			Console.WriteLine($"~ el jugador {jugador} no tiene pad con {que}");
			return;
		}
		Escenas.Frames(1);
		if (valor == null)
		{
			ReInput.Anfitrion.Accion(jugador, accion, 0f);
			Escenas.Frames(1);
		}
	}

	// What the screen would show: the scene, the texts (">" marks a menu's selected option), players and brawlers.
	static void Ver()
	{
		Console.WriteLine($"~ escena: {SceneManager.GetActiveScene().path}");
		var elegidas = Object.FindObjectsOfType<MenuGenerico>().Where(m => m.enabled).Select(m => m.OpcionSeleccionada).ToList();
		// An option shows as "name = value" while it is shown (a hidden option is a disabled TemplateOpcion).
		// A menu's options in their order in the hierarchy, after the other texts.
		var textos = new List<string>();
		var opciones = new List<TemplateOpcion>();
		foreach (var t in Object.FindObjectsOfType<Text>().Where(t => t.enabled))
		{
			var opcion = t.GetComponentInParent<TemplateOpcion>();
			if (opcion == null) textos.Add(t.text);
			else if (opcion.enabled && !opciones.Contains(opcion)) opciones.Add(opcion);
		}
		foreach (var grupo in opciones.GroupBy(o => o.transform.parent))
			foreach (var opcion in grupo.OrderBy(o => o.transform.GetSiblingIndex()))
				textos.Add((elegidas.Contains(opcion) ? "> " : "") + opcion.Nombre +
					(string.IsNullOrEmpty(opcion.DisplayValor) ? "" : " = " + opcion.DisplayValor));
		Console.WriteLine("~ textos: " + string.Join(" | ", textos));
		if (Partida.Actual)
			Console.WriteLine($"~ partida: {Partida.ModoDeJuego.id}, {Partida.PuntajeGanador} puntos para ganar, ronda {Partida.Actual.NumeroDeRonda}");
		if (Partida.ronda)
		{
			var luces = Object.FindObjectsOfType<Luz2D>();
			var items = Object.FindObjectsOfType<Item>().Where(i => i.enabled)
				.Select(i => $"{(i.Arma ? i.Arma.Id : i.PowerUp ? i.PowerUp.Id : "?")} en {Posicion(i.transform.position)}");
			Console.WriteLine($"~ nivel: luces encendidas {luces.Count(l => l.enabled)} de {luces.Length}, " +
				$"trampas {Object.FindObjectsOfType<Trampa>().Length}, items: {string.Join(", ", items)}");
		}
		var jugadores = Jugador.Todes.Select(j => $"{j.name} (color {(int)j.Color}, {j.Puntos} puntos, antes {j.PuntosPrevios})");
		Console.WriteLine("~ jugadores: " + string.Join(", ", jugadores));
		// The scoreboard's towers (the winner's lit) and the results' rows.
		foreach (var t in Object.FindObjectsOfType<TorreDePuntos>())
			Console.WriteLine($"~ torre de {string.Join(" y ", t.Jugadores.Select(j => j ? j.name : "nadie"))}: {t.Texto.text} puntos, " +
				$"altura {N(t.SpriteTorre.size.y)}" + (t.luzTriunfo.activeSelf ? ", gana" : ""));
		var resultados = Object.FindObjectOfType<PantallaResultados>();
		foreach (var f in Object.FindObjectsOfType<ResultadosPremio>())
			Console.WriteLine($"~ fila de {(f.transform.parent == resultados.rectGanadoresStats ? "ganador" : "perdedor")}: " +
				$"{f.Kills} kills, {f.Muertes} muertes, {f.Puntos} puntos");
		// Each brawler alive: where it is; its shield and dash with what is going on (charge, shield up, the state its
		// animator holds, hyper-dash, the direction of its attack); how it is seen (as its Visible holds it), its states
		// and power-ups.
		var vivos = ShadowBrawler.Todos.Where(b => b && b.gameObject.activeInHierarchy).ToList();
		Console.WriteLine("~ brawlers vivos: " + vivos.Count);
		foreach (var b in vivos)
		{
			string nombre = b.Jugador ? b.Jugador.name : "nadie";
			Console.WriteLine($"~ brawler de {nombre}: color {(int)b.Color}, equipo {b.Equipo}, " +
				$"en {Posicion(b.Position)}, arma {(b.Arma ? b.Arma.Id : "ninguna")}, {(b.HaySuelo ? "en el suelo" : "en el aire")}");
			var estado = b.GetComponentsInChildren<SpriteCarga>().Where(c => c.Visible).Select(c => "carga " + N(c.Carga)).ToList();
			if (b.HabilidadDefensiva && b.HabilidadDefensiva.proteccionActiva != null) estado.Add("escudo arriba");
			var animador = b.GetComponent<ShadowBrawlerAnimator>();
			if (animador.Animator.GetBool(animador.bPausa))
				estado.AddRange(new[] { animador.aEscudo, animador.aDash, animador.aAturdido }
					.Where(a => animador.Animator.GetCurrentAnimatorStateInfo(0).IsName(a)).Select(a => "animacion " + a));
			if (b.GetComponentsInChildren<VfxBasico>().Any(v => v.name.StartsWith("Vfx HyperDash"))) estado.Add("hyperdash");
			if (b.invulnerable) estado.Add("invulnerable");
			if (b.Aturdido) estado.Add("aturdido");
			estado.AddRange(b.GetComponentsInChildren<Ataque>().Select(a => "ataque hacia " + Posicion(a.transform.right)));
			if (b.visibleColoreado) estado.Add("pintado");
			Console.WriteLine($"~ habilidades de {nombre}: " +
				$"{(b.HabilidadDefensiva ? b.HabilidadDefensiva.GetType().Name : "ninguna")}, " +
				$"{(b.HabilidadMovilidad ? b.HabilidadMovilidad.GetType().Name : "ninguna")}" +
				(b.PowerUps.Count > 0 ? ", power-ups " + string.Join(" ", b.PowerUps.Select(p => p.Id)) : "") +
				(estado.Count > 0 ? "; " + string.Join(", ", estado) : ""));
			Console.WriteLine($"~ {nombre} se ve: {(b.Blanco ? "blanco" : "negro")}, " +
				(b.Visible.TotalmenteVisible ? "visto" : b.Visible.ParcialmenteVisible ? "visto a medias" : "oculto") +
				(b.visibleColoreado ? ", coloreado" : "") + (b.Aturdido ? ", aturdido" : "") + (b.ataqueDesactivado ? ", sin atacar" : "") +
				(b.invulnerable ? ", invulnerable" : "") +
				string.Concat(b.PowerUps.Where(p => p).Select(p => $", power-up {p.Id}" + (p.usos > 0 ? $" ({p.usos} usos)" : ""))));
		}
		foreach (var f in Fantasmin.fantasmines.Where(f => f.Value))
			Console.WriteLine($"~ fantasma de {f.Key.name} en {Posicion(f.Value.transform.position)}");
		foreach (var c in NinjaMuerto.cadaveres.Where(c => c.Value))
			Console.WriteLine($"~ cadaver de {c.Key.name} en {Posicion(c.Value.transform.position)}");
		// What a round offers to unlock (the bell, a skin's capsule) and the players' skins.
		foreach (var a in Object.FindObjectsOfType<Atacable>().Where(a => a.enabled && a.name.StartsWith(Recursos.Campana.name + "(")))
			Console.WriteLine($"~ campana en {Posicion(a.transform.position)}");
		foreach (var c in Object.FindObjectsOfType<CapsulaSkin>().Where(c => c.enabled))
			Console.WriteLine($"~ capsula en {Posicion(c.transform.position)}");
		if (Jugador.Count > 0)
			Console.WriteLine("~ skins: " + string.Join(", ", Jugador.Todes.Select(j => $"{j.name} {(j.Skin != null ? j.Skin.id : "ninguna")}")));
		// The pause: by whom (a control with no player, or every control when a pad was lost), the menu's colour,
		// the portrait and team stamp; the instant replay: recording, or the moment it plays (its zoom and focus) and
		// its speed.
		var pausa = Object.FindObjectOfType<MenuPausa>();
		if (MenuPausa.pausado && pausa)
		{
			var control = MenuPausa.ControlQuePauso;
			string quien = control && control.name.StartsWith("auto control") ? "todos los controles (pad perdido)"
				: MenuPausa.JugadorQuePauso ? MenuPausa.JugadorQuePauso.name : "un control sin jugador (" + (control ? control.name : "?") + ")";
			var perfil = pausa.containerPerfil ? pausa.containerPerfil.GetComponentInChildren<PerfilSkin>() : null;
			Console.WriteLine($"~ pausa: por {quien}, menu en {ColorDe(pausa.colorear[0].color)}" +
				(perfil ? $", retrato {perfil.name.Replace("Perfil ", "").Replace("(Clone)", "")} en {ColorDe(perfil.Color)}" : "") +
				(pausa.TeamStampShow ? ", sello de equipo" : ""));
		}
		else if (MenuPausa.PausaHabilitada)
			Console.WriteLine("~ pausa: no");
		var replay = InstantReplay.InstantReplay.Activa;
		if (replay && replay.enabled) Console.WriteLine("~ replay: grabando");
		else if (replay)
		{
			var momento = ZoomManager.Estados.LastOrDefault(z => !z.Interrumpido && z.UnscaledTime && z.Identificador != "");
			var foco = momento?.ObjetivoFoco ? momento.ObjetivoFoco.GetComponent<ShadowBrawler>() : null;
			Console.WriteLine("~ replay: " + (momento == null ? "entre momentos" : $"momento \"{momento.Identificador}\", zoom {N(momento.FactorZoom)}" +
				(momento.ObjetivoFoco ? $" sobre {(foco && foco.Jugador ? "el brawler de " + foco.Jugador.name : momento.ObjetivoFoco.name)} en {Posicion(momento.ObjetivoFoco.position)}" : "")) +
				$", velocidad {N(replay.timeScaleDeReplay)}");
		}
		// The options: the palette and the language (the mixers' volumes are with the sounds); with the graphics menu,
		// the screen and the camera's post-processing; with a prompt shown, the last control used and which prompts it
		// shows.
		if (Object.FindObjectOfType<MenuOpciones>())
		{
			Console.WriteLine($"~ paleta: {PaletasDeColores.Actual.NombreVisible} ({PaletasDeColores.IndiceActual}), idioma: {Traductor.Actual.id}");
		}
		if (Object.FindObjectOfType<MenuGraficos>())
		{
			var post = Object.FindObjectOfType<UnityEngine.PostProcessing.PostProcessingBehaviour>();
			Console.WriteLine($"~ pantalla: {Screen.width}x{Screen.height} {Screen.fullScreenMode}, postprocesado {(post ? post.enabled ? "on" : "off" : "ninguno")}");
		}
		var aviso = Object.FindObjectOfType<VariacionPorTeclado>();
		if (aviso)
			Console.WriteLine($"~ controles: el ultimo usado {(Controles.Dominante ? Controles.Dominante.name : "ninguno")}, avisos de {(aviso.Teclado ? "teclado" : "pad")}");
		foreach (var c in Controles.Todos.Where(c => c && (c.MotorIzquierdo != 0 || c.MotorDerecho != 0)))
			Console.WriteLine($"~ motores de {c.name}: izquierdo {N(c.MotorIzquierdo)}, derecho {N(c.MotorDerecho)}");
		// The projectiles, the dropped kamas and the decoys.
		foreach (var f in Object.FindObjectsOfType<Flecha>())
			Console.WriteLine($"~ proyectil {f.name.Replace("(Clone)", "")} de {(f.jugador ? f.jugador.name : "nadie")} " +
				$"en {Posicion(f.Position)}, {(f.Interrumpido ? "detenido" : "en vuelo")}");
		foreach (var k in Object.FindObjectsOfType<ColorAgrupado>().Where(k => k.name.StartsWith("KamaCaida")))
			Console.WriteLine($"~ kama caida en {Posicion(k.transform.position)}, color " +
				string.Join("", Jugador.Todes.Where(j => (Color)j.Color == k.Color).Select(j => (int)j.Color)));
		foreach (var d in Object.FindObjectsOfType<DecoyBailarin>())
			Console.WriteLine($"~ señuelo de {(d.Creador ? d.Creador.Jugador.name : "nadie")} en {Posicion(d.transform.position)}" +
				(d.Animator && d.Animator.GetBool(d.variableBailaAnim) ? ", bailando" : ""));
		VerTiempoYSonido();
		VerEscenario();
		// The raffle: the participants left, the animation shown and, once found, the winner.
		var sorteo = Object.FindObjectOfType<RaffleLink>();
		if (sorteo)
		{
			var animacion = new[] { sorteo.errorAnim, sorteo.buscandoAnim, sorteo.encontradoAnim }
				.FirstOrDefault(a => sorteo.animatorControl.GetCurrentAnimatorStateInfo(0).IsName(a));
			var nombres = sorteo.grupo?.participantes?.Select(p => p.alias).ToList();
			Console.WriteLine($"~ sorteo: participantes {(nombres?.Count > 0 ? string.Join(", ", nombres) : "ninguno")}, " +
				$"animacion {animacion ?? "ninguna"}" + (animacion == sorteo.encontradoAnim ? ", gana " + sorteo.textAlias.text : ""));
		}
		// The developer tools: the collider overlay and the debug lines shown, the target frame rate, what a key turns
		// off and on, the post-processing effects, a replay made full.
		int lineas = EngineHost.LineasDeDepuracion;
		bool vista = Object.FindObjectOfType<ShowMeColliderQA>();
		if (vista || lineas > 0 || Partida.ronda)
			Console.WriteLine($"~ depuracion: vista de colliders {(vista ? "si" : "no")}, {lineas} lineas" +
				(Application.targetFrameRate > 0 ? $", fps objetivo {Application.targetFrameRate}" : ""));
		foreach (var a in Object.FindObjectsOfType<PrenderApagarAlgo>().Where(a => a.quien))
			Console.WriteLine($"~ {a.Tecla} prende y apaga {a.quien.name}: {(a.quien.activeSelf ? "prendido" : "apagado")}");
		foreach (var perfil in Object.FindObjectsOfType<PrenderApagarGlow>().Select(g => g.Efectos).Where(e => e).Distinct())
			Console.WriteLine($"~ postprocesado {perfil.name}: bloom {(perfil.bloom.enabled ? "si" : "no")}, viñeta {(perfil.vignette.enabled ? "si" : "no")}");
		if (replay && replay.FullReplay)
			Console.WriteLine("~ replay completo: " + (replay.enabled ? "graba la ronda entera" : "reproduce todo lo grabado"));
		// The modes: MataMata's chains of victims, the thief with his stolen and standing crystals, the light's carrier.
		if (Partida.ronda && Partida.ronda is ControlRondaMataMata)
			foreach (var c in Privado<Dictionary<Jugador, List<Jugador>>>(Partida.ronda, "matados").Where(c => c.Key && c.Value.Count > 0))
				Console.WriteLine($"~ cadena de {c.Key.name}: {string.Join(", ", c.Value.Select(j => j.name))}");
		if (Partida.ronda && Partida.ronda is ControlRondaLadron ladron && Privado<Jugador>(ladron, "jugadorActual"))
			Console.WriteLine($"~ ladron: {Privado<Jugador>(ladron, "jugadorActual").name}, robados {Privado<int>(ladron, "cristalesRobados")} de " +
				$"{ladron.CantidadCristalesParaGanar}, cristales: {string.Join(", ", Object.FindObjectsOfType<JaulaMonstruo>().Where(c => c.enabled).Select(c => Posicion(c.transform.position)).DefaultIfEmpty("ninguno"))}");
		if (Partida.ronda && Partida.ronda is ControlRondaPortaluz portaluz && portaluz.LuzPortada && portaluz.LuzPortada.gameObject.activeInHierarchy)
		{
			var portador = portaluz.LuzPortada.GetComponentInParent<ShadowBrawler>();
			Console.WriteLine($"~ luz en {Posicion(portaluz.LuzPortada.transform.position)}, " + (portador ? $"de {portador.Jugador.name}, " +
				(portaluz.LuzPortada.Text == "" ? "" : $"faltan {portaluz.LuzPortada.Text}, ") + "carga " + N(portaluz.LuzPortada.Carga) : "libre"));
		}
		// Solo: the menu's level (locked or not) with its medals; in a level the crystals left, the time, each
		// enemy's attention, the colour of its light and whether it is stunned, their attacks, the
		// GloBot and the birds; the results popup's medals and buttons; Casa de Reyes' ring.
		var menuSolo = Object.FindObjectOfType<MenuModoSingle>();
		if (menuSolo)
		{
			Console.WriteLine($"~ solo: nivel {menuSolo.SeleccionActual} de {Navegacion.ListaDeEscenas.CantidadSinglePlayer}" +
				(menuSolo.ActualLockeado ? " (bloqueado)" : "") + $", paleta {PaletasDeColores.IndiceActual}, medallas: " + Medallas(menuSolo.iNivelLogro,
				("completado", menuSolo.medallaCompletado), ("invisible", menuSolo.medallaInvisible), ("cristales", menuSolo.medallaCodicia),
				("a tiempo", menuSolo.medallaTiempo)) +
				(menuSolo.padrePerfilSkin.GetComponentInChildren<PerfilSkin>() is PerfilSkin retrato ? $", retrato en {ColorDe(retrato.Color)}" : ""));
		}
		var rondaSolo = Object.FindObjectOfType<ControlRondaSinglePlayer>();
		if (rondaSolo)
		{
			// The level's time as the results keep it: taken at its end, running until then ("-" for a level opened
			// without the solo mode, which keeps no results).
			var tiempos = ResultadosSinglePlayer.newestInstance;
			string tiempo = !tiempos ? "-" : N(tiempos.PanelActivo ? Privado<float>(tiempos, "tiempoTomado") : Time.time - Privado<float>(tiempos, "tiempoInicioNivel"));
			var cristales = Object.FindObjectsOfType<JaulaMonstruo>();
			Console.WriteLine($"~ nivel solo {ModoSinglePlayer.EscenaActual}: cristales {cristales.Count(c => c.enabled)} de {cristales.Length} " +
				$"(hacen falta {rondaSolo.CristalesNecesarios}), tiempo {tiempo} de {N(rondaSolo.tiempoParaGanar)}" +
				$", cristales en {string.Join(", ", cristales.Select(c => Posicion(c.transform.position)).DefaultIfEmpty("ninguno"))}, campana en {Posicion(rondaSolo.PosCampana)}");
		}
		foreach (var a in Object.FindObjectsOfType<Atencion>())
		{
			var luz = a.GetComponentInChildren<Luz2D>();
			var bot = a.GetComponent<BotBasico>();
			bool aturdido = bot ? bot.AturdidoInterno : a.GetComponent<PersonajeGenerico>().Aturdido;
			string[] niveles = { "tranquila", "atenta", "alerta" };
			var colores = new[] { ConfiguracionShadowBrawlers.ColorTranquiloEnemigos, ConfiguracionShadowBrawlers.ColorAtentoEnemigos, ConfiguracionShadowBrawlers.ColorAlertaEnemigos };
			Console.WriteLine($"~ {a.name} en {Posicion(a.transform.position)}: atencion {a.Nivel} (carga {N(a.Carga)})" +
				(luz ? ", luz " + niveles[Math.Max(0, Array.IndexOf(colores, luz.color))] : "") + (aturdido ? ", aturdido" : ""));
		}
		foreach (var at in Object.FindObjectsOfType<Ataque>().Where(x => x.enabled && x.Creador && !x.ShadowBrawler && !(x is Flecha)))
			Console.WriteLine($"~ ataque {at.name.Replace("(Clone)", "")} de {at.Creador.name} en {Posicion(at.Position)}");
		foreach (var g in Object.FindObjectsOfType<GloBot>())
			Console.WriteLine($"~ GloBot en {Posicion(g.transform.position)}: {(g.Peligroso ? "peligroso" : "quieto")}, " +
				$"del lado de {(g.GetComponent<Ataque>().jugador ? g.GetComponent<Ataque>().jugador.name : "nadie")}, " +
				(Jugador.Todes.FirstOrDefault(j => (Color)j.Color == g.GetComponentInChildren<ColorAgrupado>().Color) is Jugador j ? "en el color de " + j.name : "en su color"));
		if (Pajarito.todes.Count > 0)
			Console.WriteLine($"~ pajaritos: {Pajarito.todes.Count(p => !p.Volando)} posados, {Pajarito.todes.Count(p => p.Volando)} volando");
		var resultadosSolo = Object.FindObjectOfType<PopUpContenidoResultadosSingle>();
		if (resultadosSolo)
		{
			var botones = resultadosSolo.GetComponentInParent<PopUpGenerico>().botones;
			var r = resultadosSolo;
			Console.WriteLine("~ resultados solo: medallas " + Medallas(r.nivelDeLogro, ("completado", r.animatorBasica),
				("invisible", r.animatorSilencioso), ("a tiempo", r.animatorRapido), ("cristales", r.animatorJaula)) +
				$"; start: {botones.StartString}, back: {(string.IsNullOrEmpty(botones.BackString) ? "nada" : botones.BackString)}");
		}
		var casa = Object.FindObjectOfType<CasaDeReyes>();
		if (casa)
		{
			var grietas = casa.referenciaGrieta.transform.parent.GetComponentsInChildren<SpriteRenderer>();
			Console.WriteLine($"~ casa de reyes: grietas encendidas {grietas.Count(g => g.color == (Color)casa.colorEncendido)} de {grietas.Length}");
		}
		// The traps (armed or gone off); the ball, its holder and keep-ups, and the goals.
		foreach (var t in Object.FindObjectsOfType<Trampa>())
			Console.WriteLine($"~ {t.GetType().Name} en {Posicion(t.transform.position)}: {(t.GetComponent<Animator>().GetBool("armada") ? "armada" : "disparada")}");
		foreach (var p in Object.FindObjectsOfType<Pelota>())
			Console.WriteLine($"~ pelota en {Posicion(p.Position)}: {(p.Portador ? "la tiene " + p.Portador.Jugador.name : "suelta")}, " +
				$"jueguitos {p.GetComponent<PelotaJueguito>().Jueguitos}");
		foreach (var a in Object.FindObjectsOfType<CanastaMetegol>())
			Console.WriteLine($"~ arco del equipo {a.equipo} en {Posicion(a.transform.position)}" +
				(Object.FindObjectsOfType<Pelota>().Any(p => a.EnRadio(p.Position)) ? ", con la pelota" : ""));
	}

	static T Privado<T>(object objeto, string campo)
	{
		return (T)objeto.GetType().GetField(campo, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(objeto);
	}

	// The time scale and the states asking for it, the camera in the level and its zoom, the mixers, the music and
	// sounds playing and the effects shown.
	static void VerTiempoYSonido()
	{
		var estados = TimeManager.Estados.Where(e => !e.Eliminar).Select(e => $"{(e.Identificador == "" ? "sin nombre" : e.Identificador)} {N(e.timescale)}").ToList();
		Console.WriteLine($"~ tiempo: escala {N(Time.timeScale)}, paso fijo {N(Time.fixedDeltaTime, 4)}" +
			(estados.Count > 0 ? ", estados: " + string.Join(", ", estados) : ""));
		var camara = Camera.main;
		if (camara)
		{
			var nivel = ZoomManager.LimitesDeNivel;
			var zooms = ZoomManager.Estados.Where(e => !e.Eliminar).Select(e => $"{e.Identificador} x{N(e.FactorZoom)}").ToList();
			Console.WriteLine($"~ camara: tamaño {N(camara.orthographicSize)} en {Posicion(camara.transform.position)}, " +
				$"nivel {Posicion(new Vector2(nivel.xMin, nivel.yMin))} a {Posicion(new Vector2(nivel.xMax, nivel.yMax))}" +
				(zooms.Count > 0 ? ", zoom: " + string.Join(", ", zooms) : ""));
		}
		Console.WriteLine("~ mezcla: " + string.Join(", ", new[] { Recursos.MixerMusica, Recursos.MixerSonido, Recursos.MixerAmbiente }.Select(m =>
			$"{m.name} {(m.audioMixer.GetFloat("Volumen", out float v) ? N(v) + " dB" : "-")}{(m.audioMixer.GetFloat("Pitch", out float p) ? " tono " + N(p) : "")}")));
		var musica = MusicPool.audioSources.Where(a => a && a.isPlaying).Select(Sonando).ToList();
		if (musica.Count > 0) Console.WriteLine("~ musica: " + string.Join(", ", musica));
		var pool = Object.FindObjectOfType<AudioPool>();
		// A sound heard from several sources at once shows once, with how many.
		var sonidos = pool ? pool.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).GroupBy(a => (EngineHost.UltimoDisparo(a) ?? a.clip)?.name)
			.Select(g => Sonando(g.First()) + (g.Count() > 1 ? " x" + g.Count() : "") + " en " + Posicion(g.First().transform.position)).ToList() : null;
		if (sonidos != null && sonidos.Count > 0) Console.WriteLine("~ sonidos: " + string.Join(", ", sonidos));
		var efectos = Object.FindObjectsOfType<VfxBasico>().Select(v => $"{v.name.Replace("(Clone)", "")} en {Posicion(v.transform.position)}" + (v.pool > 0 ? " (pool)" : "")).ToList();
		if (efectos.Count > 0) Console.WriteLine("~ efectos: " + string.Join(", ", efectos));
	}

	static string Sonando(AudioSource a)
	{
		var clip = EngineHost.UltimoDisparo(a) ?? a.clip;
		return $"{(clip ? clip.name : "?")} (volumen {N(a.volume)}, tono {N(a.pitch)}{(a.outputAudioMixerGroup ? ", " + a.outputAudioMixerGroup.name : "")})";
	}

	// The stage pieces: the water's highest wave and last splash, the moving platform, the door's angle, how much of
	// its height the squash box keeps, the slow-motion zone, who passed the waypoint, the shards and the helpers.
	static void VerEscenario()
	{
		foreach (var agua in Object.FindObjectsOfType<AguaResponsiva>())
		{
			float ola = agua.GetComponent<MeshFilter>().mesh.vertices.Where((v, i) => i % 2 == 0).Max(v => Mathf.Abs(v.y - agua.alto));
			Console.WriteLine($"~ agua en {Posicion(agua.transform.position)}: ola {N(ola, 3)}, " +
				$"salpicadura en {Posicion(agua.salpica.transform.position)}");
		}
		foreach (var p in Object.FindObjectsOfType<PlataformaMovil>())
			Console.WriteLine($"~ plataforma movil en {Posicion(p.transform.position)}");
		foreach (var r in Object.FindObjectsOfType<Rotator>())
			Console.WriteLine($"~ {r.name}: {N(r.transform.eulerAngles.z)} grados");
		foreach (var c in Object.FindObjectsOfType<Squashable>())
			Console.WriteLine($"~ caja aplastable: alto {N(c.GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("Squashable Sprite")).localScale.y)}");
		foreach (var t in Object.FindObjectsOfType<TimeScaleTrigger>())
			Console.WriteLine($"~ camara lenta {N(t.timeScale)}: {(t.enabled ? "activa" : "quieta")}");
		foreach (var w in Object.FindObjectsOfType<Waypoint>())
			Console.WriteLine("~ waypoint: pasaron " + string.Join(", ", Jugador.Todes.Where(j => w[j]).Select(j => j.name)));
		var piezas = Object.FindObjectsOfType<ObjetoReactivo>().Select(o => Posicion(o.transform.position)).ToList();
		if (piezas.Count > 0) Console.WriteLine("~ piezas en " + string.Join(", ", piezas));
		var antorcha = Object.FindObjectsOfType<ActivarUnoRandom>().SelectMany(a => a.paraActivar.Where(g => g.activeSelf)).Select(g => g.name);
		var campana = Object.FindObjectsOfType<GanchosDeAnimationClip>().Select(g => g.name + " sonando");
		var orbes = Object.FindObjectsOfType<FlashearMovePosition>().Select(f => $"{f.name} en {Posicion(f.transform.position)}");
		var utileria = antorcha.Concat(campana).Concat(orbes).ToList();
		if (utileria.Count > 0) Console.WriteLine("~ utileria: " + string.Join(", ", utileria) + ", barrida hacia " + Posicion(Transicion.PosOut));
	}

	// Every number ver prints: two decimals unless asked for more.
	static string N(float x, int decimales = 2)
	{
		return x.ToString("F" + decimales, CultureInfo.InvariantCulture);
	}

	// The achievements Steam reports earned, of those the game lists.
	static void Logros()
	{
		var logrados = Achievements.LogrosMivoro.Select(l => l.serverIDS[0]).Where(id => SteamUserStats.GetAchievement(id, out bool logrado) && logrado);
		Console.WriteLine("~ logros: " + string.Join(", ", logrados));
	}

	// Medals as a menu or popup shows them, the integer each animator was given: 0 none, 1 won, 2 perfect; "-" when
	// the level has no such medal.
	static string Medallas(string nivel, params (string nombre, Animator medalla)[] medallas)
	{
		return string.Join(", ", medallas.Select(m => $"{m.nombre} {(m.medalla.gameObject.activeSelf ? m.medalla.GetInteger(nivel).ToString() : "-")}"));
	}

	// A player's colour by its index, or the light's.
	static string ColorDe(Color c)
	{
		for (int i = 0; i < PaletasDeColores.JugadorCount; i++)
			if (PaletasDeColores.Jugador(i) == c) return "color " + i;
		return c == PaletasDeColores.Luz ? "luz" : "blanco";
	}

	static string Posicion(Vector3 p)
	{
		return $"({N(p.x)}, {N(p.y)})";
	}
}
