// The host: starts Shadow Brawlers on the engine stand-in and plays it from typed commands, one a line, at 60 fps.
// The game's log lines are printed as they come; lines the host adds start with "~".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rewired;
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
				string.Format(CultureInfo.InvariantCulture, "altura {0:0.00}", t.SpriteTorre.size.y) + (t.luzTriunfo.activeSelf ? ", gana" : ""));
		var resultados = Object.FindObjectOfType<PantallaResultados>();
		foreach (var f in Object.FindObjectsOfType<ResultadosPremio>())
			Console.WriteLine($"~ fila de {(f.transform.parent == resultados.rectGanadoresStats ? "ganador" : "perdedor")}: " +
				$"{f.Kills} kills, {f.Muertes} muertes, {f.Puntos} puntos");
		Console.WriteLine("~ brawlers vivos: " + ShadowBrawler.Todos.Count(b => b));
		foreach (var b in ShadowBrawler.Todos.Where(b => b))
			Console.WriteLine($"~ brawler de {(b.Jugador ? b.Jugador.name : "nadie")}: color {(int)b.Color}, equipo {b.Equipo}, " +
				$"en {Posicion(b.Position)}, arma {(b.Arma ? b.Arma.Id : "ninguna")}, {(b.HaySuelo ? "en el suelo" : "en el aire")}");
		foreach (var f in Fantasmin.fantasmines.Where(f => f.Value))
			Console.WriteLine($"~ fantasma de {f.Key.name} en {Posicion(f.Value.transform.position)}");
		foreach (var c in NinjaMuerto.cadaveres.Where(c => c.Value))
			Console.WriteLine($"~ cadaver de {c.Key.name} en {Posicion(c.Value.transform.position)}");
		VerTiempoYSonido();
		VerEscenario();
	}

	// The time scale and the states asking for it, the camera in the level and its zoom, the mixers, the music and
	// sounds playing and the effects shown.
	static void VerTiempoYSonido()
	{
		var estados = TimeManager.Estados.Where(e => !e.Eliminar).Select(e => $"{(e.Identificador == "" ? "sin nombre" : e.Identificador)} {N(e.timescale)}").ToList();
		Console.WriteLine($"~ tiempo: escala {N(Time.timeScale)}, paso fijo {Time.fixedDeltaTime.ToString("0.0000", CultureInfo.InvariantCulture)}" +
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
			Console.WriteLine($"~ agua en {Posicion(agua.transform.position)}: ola {ola.ToString("0.000", CultureInfo.InvariantCulture)}, " +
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

	static string N(float x)
	{
		return x.ToString("0.00", CultureInfo.InvariantCulture);
	}

	static string Posicion(Vector3 p)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);
	}
}
