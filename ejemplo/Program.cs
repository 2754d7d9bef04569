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
				(portaluz.LuzPortada.Text == "" ? "" : $"faltan {portaluz.LuzPortada.Text}, ") + string.Format(CultureInfo.InvariantCulture, "carga {0:0.00}", portaluz.LuzPortada.Carga) : "libre"));
		}
	}

	static T Privado<T>(object objeto, string campo)
	{
		return (T)objeto.GetType().GetField(campo, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(objeto);
	}

	static string Posicion(Vector3 p)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);
	}
}
