using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Playing as a user would: the title, the versus menu, the join room, the keyboard and a pad.
static class Sala
{
	public static void Teclas(KeyCode tecla, int veces)
	{
		for (int i = 0; i < veces; i++) Escenas.Tecla(tecla);
	}

	public static void Mantener(KeyCode tecla, float segundos)
	{
		Input.EstablecerTecla(tecla, true);
		Escenas.Esperar(segundos);
		Input.EstablecerTecla(tecla, false);
		// A frame after the release, so the release is seen.
		Escenas.Frames(1);
	}

	// From the title to the versus menu showing the given mode.
	public static MenuModoVersus AbrirMenuVersus(int modo)
	{
		// The saved selection decides which mode the versus menu shows.
		PlayerPrefs.SetInt("MenuModoVersus.seleccionActual", modo);
		SceneManager.LoadScene(Recursos.Portada);
		Escenas.Frames(1);
		// Down from Solo is Versus.
		Escenas.Tecla(KeyCode.DownArrow);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.MenuVersus, SceneManager.GetActiveScene().path);
		return Object.FindObjectOfType<MenuModoVersus>();
	}

	// The mode is started from the versus menu (accept, then Continue in the worlds) and lands in the join room.
	public static MenuJoinRoom Abrir(int modo = 0)
	{
		AbrirMenuVersus(modo);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.5f);
		// Left reaches Continue.
		Escenas.Tecla(KeyCode.LeftArrow);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.JoinRoom, SceneManager.GetActiveScene().path);
		return Object.FindObjectOfType<MenuJoinRoom>();
	}

	// A match of the mode started as the warm-up starts it: the players joined as the game joins them (a control and
	// a colour each), the mode's tip already seen, the replay on or off; the round then comes.
	public static Jugador[] Empezar(int modo, bool replay, params (ControlGenerico control, int color)[] jugadores)
	{
		// A fixed seed keeps the joins and the round repeatable.
		Random.InitState(5);
		ConfiguracionShadowBrawlers.ReplayActivo = replay;
		Partida.Actual = Recursos.Modos[modo];
		Recursos.Modos[modo].yaMostroTip = true;
		var unidos = jugadores.Select(j => Partida.JoinJugadorDefault(j.control, null, j.color, false)).ToArray();
		Partida.IniciarPartida();
		return unidos;
	}

	// A pad action pressed for one frame.
	public static void Pad(int jugador, int accion)
	{
		ReInput.Anfitrion.Accion(jugador, accion, 1f);
		Escenas.Frames(1);
		ReInput.Anfitrion.Accion(jugador, accion, 0f);
		// Released, with a frame each way, so the next press counts as new.
		Escenas.Frames(1);
	}

	// The keyboard joins, keeps the first skin and colour and is ready; its brawler appears in the first slot.
	public static Jugador TecladoListo()
	{
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.2f);
		// The first Return keeps the skin, the second the colour and readies.
		Teclas(KeyCode.Return, 2);
		Escenas.Esperar(0.2f);
		return Jugador.Todes.Last();
	}

	// The pad joins, steps to the next free colour (another team) and is ready.
	public static Jugador PadListo(int jugador, out int pad)
	{
		pad = ReInput.Anfitrion.ConectarPad(jugador);
		Escenas.Frames(1);
		// Attack joins the pad.
		Pad(jugador, InputActions.Attack);
		Escenas.Esperar(0.2f);
		Pad(jugador, InputActions.Aceptar);
		Escenas.Esperar(0.2f);
		Pad(jugador, InputActions.Aceptar);
		Escenas.Esperar(0.2f);
		return Jugador.Todes.Last();
	}

	public static ShadowBrawler Brawler(Jugador jugador)
	{
		// Skips brawlers that are destroyed but still listed.
		return ShadowBrawler.Todos.FirstOrDefault(b => b && b.Jugador == jugador);
	}

	// Back to no match and no players, the pad gone (once the players and the pause are: losing a player's pad
	// pauses the game), no popup open, no wipe under way and no progress toward an unlock (the stats of matches,
	// rounds and time played, overall and per world, count from zero again).
	public static void Cerrar(int pad = -1)
	{
		// Disabled first, so the pad's disconnect below cannot pause the game.
		MenuPausa.PausaHabilitada = false;
		foreach (var popup in Object.FindObjectsOfType<PopUpGenerico>()) popup.Cerrar();
		Partida.Cerrar();
		Escenas.Frames(1);
		// Copied to a list first, so keys are not deleted from the collection being enumerated.
		foreach (var clave in PlayerPrefs.Valores.Keys.Where(c => c.StartsWith("Stats.") || c.StartsWith("Mundo.Tiempo.") ||
			c.StartsWith("Mundo.Rondas.") || c.StartsWith("Mundo.UltimoDesbloqueo")).ToList())
			PlayerPrefs.DeleteKey(clave);
		// The pad goes only once the players are gone.
		if (pad >= 0) ReInput.Anfitrion.DesconectarPad(pad);
		// Up to 300 frames for any transition to end, then two more.
		for (int i = 0; i < 300 && Transicion.Activa; i++) Escenas.Frames(1);
		Escenas.Frames(2);
	}
}
