using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The pause: resume, restart, the title, the options, joining from the pause, the auto-pause of a lost pad.
[Collection("Juego")]
public class PausaTests
{
	// The keyboard and pad 1 (connected) join as the game joins them, one team each, and a Headhunters match starts
	// (the replay on or off): its first round, once the pause is enabled.
	public static (Jugador teclado, Jugador pad, int idPad) Ronda(bool replay = false)
	{
		// The returned id is what Sala.Cerrar later disconnects.
		int idPad = ReInput.Anfitrion.ConectarPad(1);
		var j = Sala.Empezar(0, replay, (Controles.Todos.OfType<InputTeclado>().Single(), 0),
			(Controles.Todos.OfType<InputRewiredPad>().Single(c => c.Player.id == 1), 1));
		// Up to 300 frames for the pause to be enabled, then half a second more; the assert below
		// catches the timeout.
		for (int i = 0; i < 300 && !MenuPausa.PausaHabilitada; i++) Escenas.Frames(1);
		Escenas.Esperar(0.5f);
		Assert.True(MenuPausa.PausaHabilitada);
		return (j[0], j[1], idPad);
	}

	/// <summary>
	/// Looked up on each use, so no reference is held across a scene load.
	/// </summary>
	static MenuPausa Pausa => Object.FindObjectOfType<MenuPausa>();

	// The options the pause shows, top to bottom.
	static string[] Opciones()
	{
		var p = Pausa;
		// The array order fixes the top-to-bottom order. Hidden options are dropped, so a list
		// without Join is one shorter.
		return new[] { p.resume, p.restart, p.options, p.join, p.menu }.Where(o => o.gameObject.activeSelf).Select(o => o.Nombre).ToArray();
	}

	[Fact]
	public void StartPausaLaRondaConElTiempoParadoYVolverLaReanuda()
	{
		var (t, p, idPad) = Ronda();
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.3f);
		Assert.True(MenuPausa.pausado);
		Assert.Same(t, MenuPausa.JugadorQuePauso);
		Assert.Equal(new[] { "Resume", "Restart", "Options", "Main menu" }, Opciones());
		// The menu's first tinted element takes the pausing player's colour.
		Assert.Equal((Color)t.Color, Pausa.colorear[0].color);
		Assert.Equal(0f, Time.timeScale);

		// Time stands still: running moves no one.
		var antes = Sala.Brawler(t).Position;
		// With the time scale at 0, holding D for half a second moves no one.
		Sala.Mantener(KeyCode.D, 0.5f);
		Assert.Equal(antes, Sala.Brawler(t).Position);

		Escenas.Tecla(KeyCode.Escape);
		Escenas.Esperar(0.3f);
		Assert.False(MenuPausa.pausado);
		Assert.Equal(1f, Time.timeScale);
		Sala.Mantener(KeyCode.D, 0.5f);
		Assert.True(Sala.Brawler(t).Position.x > antes.x);
		// Closing disables the pause before the pad goes, so its loss does not pause again.
		Sala.Cerrar(idPad);
	}

	// Restart (one down) starts the match again, through the warm-up or straight on (its first round, the points back
	// to 0); Main menu (one up, round to the bottom) goes to the title and closes the match.
	[Theory]
	[InlineData(KeyCode.DownArrow, false, Recursos.Precombate)]
	[InlineData(KeyCode.DownArrow, true, "nivel")]
	[InlineData(KeyCode.UpArrow, false, Recursos.Portada)]
	public void RestartYMenuDesdeLaPausa(KeyCode tecla, bool sinPrecombate, string destino)
	{
		// This is a saved setting. It is put back before the asserts, so a failing assert cannot
		// leave it on for later tests.
		ConfiguracionShadowBrawlers.PrecombateDeshabilitado = sinPrecombate;
		var (t, p, idPad) = Ronda();
		// Nonzero, so that a restart back to 0 can be seen.
		t.Puntos = 30;
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.3f);
		// From Resume, down is Restart and up wraps round to Main menu.
		Escenas.Tecla(tecla);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		ConfiguracionShadowBrawlers.PrecombateDeshabilitado = false;
		Assert.False(MenuPausa.pausado);
		Assert.Equal(1f, Time.timeScale);
		var escena = SceneManager.GetActiveScene().path;
		if (destino == "nivel")
		{
			Assert.Contains(escena, Recursos.Mundos.SelectMany(m => m.niveles));
			Assert.Equal(1, Partida.Actual.NumeroDeRonda);
			Assert.Equal(0, t.Puntos);
		}
		else Assert.Equal(destino, escena);
		// Only the title closes the match.
		Assert.Equal(destino != Recursos.Portada, (bool)Partida.Actual);
		// A restart keeps both players; the title drops them all.
		Assert.Equal(destino == Recursos.Portada ? 0 : 2, Jugador.Count);
		Sala.Cerrar(idPad);
	}

	// Options (two down) opens the options menu for the pausing control; back closes it and the pause comes back;
	// back again resumes.
	[Fact]
	public void LasOpcionesDesdeLaPausaVuelvenALaPausa()
	{
		var (t, p, idPad) = Ronda();
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.3f);
		// Two down from Resume: Restart, then Options.
		Sala.Teclas(KeyCode.DownArrow, 2);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.3f);
		var opciones = Object.FindObjectOfType<MenuOpciones>();
		Assert.True(opciones.enabled);
		// The options menu is driven by the control that paused.
		Assert.Same(t.Control, opciones.Control);
		// The pause menu is disabled while the game stays paused.
		Assert.False(Pausa.enabled);
		Assert.True(MenuPausa.pausado);

		Escenas.Tecla(KeyCode.Escape);
		Escenas.Esperar(0.3f);
		Assert.Null(Object.FindObjectOfType<MenuOpciones>());
		Assert.True(Pausa.enabled);
		Assert.True(MenuPausa.pausado);
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Esperar(0.3f);
		Assert.False(MenuPausa.pausado);
		Sala.Cerrar(idPad);
	}

	// A control with no player (pad 2) pauses and gets Join: accept shows a skin's portrait, accept again the first
	// colour (the keyboard's team, stamped), right the pad's team, and accept joins it there: a ghost, then a brawler.
	[Fact]
	public void UnControlSinJugadorSeUneDesdeLaPausaAUnEquipo()
	{
		var (t, p, idPad) = Ronda();
		// Pad 2 is connected mid-round, so it has no player.
		int idPad2 = ReInput.Anfitrion.ConectarPad(2);
		// One frame, so the new pad is seen before it presses Start.
		Escenas.Frames(1);
		Sala.Pad(2, InputActions.Start);
		Escenas.Esperar(0.3f);
		Assert.True(MenuPausa.pausado);
		// No player paused, so there is none, and the options are Resume, Join and Main menu.
		Assert.Null(MenuPausa.JugadorQuePauso);
		Assert.Equal(new[] { "Resume", "Join", "Main menu" }, Opciones());

		// One down from Resume reaches Join.
		Eje(InputActions.Vertical, -1f);
		Sala.Pad(2, InputActions.Aceptar);
		var retrato = Pausa.containerPerfil.GetComponentInChildren<PerfilSkin>();
		Assert.NotNull(retrato);
		Sala.Pad(2, InputActions.Aceptar);
		Assert.Equal((Color)t.Color, retrato.Color);
		Assert.True(Pausa.TeamStampShow);
		// Run to the right steps to the next colour, the pad's team.
		Eje(InputActions.Run, 1f);
		Assert.Equal((Color)p.Color, retrato.Color);
		Sala.Pad(2, InputActions.Aceptar);

		var nuevo = Jugador.Todes.Last();
		Assert.Equal(3, Jugador.Count);
		Assert.Equal(p.Color, nuevo.Color);
		Assert.Equal(p.Equipo, nuevo.Equipo);
		Escenas.Esperar(0.1f);
		Assert.False(MenuPausa.pausado);
		// The new player first comes as a ghost; its brawler follows half a second later.
		Assert.True(Fantasmin.fantasmines.ContainsKey(nuevo));
		Escenas.Esperar(0.5f);
		Assert.NotNull(Sala.Brawler(nuevo));
		Sala.Cerrar(idPad);
		// Pad 2 goes after the close, once its player is gone.
		ReInput.Anfitrion.DesconectarPad(idPad2);
	}

	// Pad 2's stick pushed for one frame.
	static void Eje(int accion, float valor)
	{
		ReInput.Anfitrion.Accion(2, accion, valor);
		Escenas.Frames(1);
		// Released, with a frame each way, so the next push counts as a new one.
		ReInput.Anfitrion.Accion(2, accion, 0f);
		Escenas.Frames(1);
	}

	// A mode of two teams.
	class RondaDosEquipos : ControlRonda
	{
		public override DescriptorModoJuego.ModoEquipos Equipos => DescriptorModoJuego.ModoEquipos.DosEquipos;
		public override int PuntajeParaGanar => 100;
	}

	// A player joining a two-player match of two teams with no colour of its own takes either player's team.
	[Fact]
	public void QuienSeUneADosJugadoresDeDosEquiposTomaElEquipoDeCualquieraDeLosDos()
	{
		var modo = ScriptableObject.CreateInstance<DescriptorModoJuego>();
		modo.Ronda = EngineHost.NuevoPrefab("Ronda dos equipos").AddComponent<RondaDosEquipos>();
		Partida.Actual = modo;
		// Two players on colours 0 and 1, one per team.
		Partida.JoinJugadorDefault(Controles.Todos[0], null, 0, false);
		Partida.JoinJugadorDefault(Controles.Todos[1], null, 1, false);
		// A fixed seed makes the ten joins below repeatable.
		Random.InitState(3);
		var colores = Enumerable.Range(0, 10).Select(i =>
		{
			// Passing -1 as the colour leaves the choice to the join.
			var j = Partida.JoinJugadorDefault(Controles.Todos[2], null, -1, false);
			// Destroy takes effect at the end of the frame. The frame waited means each join sees
			// only the first two players.
			Object.Destroy(j.gameObject);
			Escenas.Frames(1);
			return (int)j.Color;
		}).Distinct().OrderBy(c => c);
		// Across the ten joins, both teams' colours come up.
		Assert.Equal(new[] { 0, 1 }, colores);
		Sala.Cerrar();
	}

	// A lost pad pauses the game for every control (the menu in the first player's colour) until one resumes.
	[Fact]
	public void UnPadQueSeDesconectaPausaElJuegoHastaQueAlguienReanude()
	{
		var (t, p, idPad) = Ronda();
		// Losing pad 1, which belongs to a player, pauses the game.
		ReInput.Anfitrion.DesconectarPad(idPad);
		Escenas.Esperar(1f);
		Assert.True(MenuPausa.pausado);
		// The pause is owned by every control at once, so any of them can resume.
		Assert.IsType<InputTodos>(MenuPausa.ControlQuePauso);
		Assert.Same(t, MenuPausa.JugadorQuePauso);
		Assert.Equal(0f, Time.timeScale);

		Escenas.Tecla(KeyCode.Escape);
		Escenas.Esperar(0.3f);
		Assert.False(MenuPausa.pausado);
		Assert.Equal(1f, Time.timeScale);
		// No pad id: it is already disconnected.
		Sala.Cerrar();
	}
}
