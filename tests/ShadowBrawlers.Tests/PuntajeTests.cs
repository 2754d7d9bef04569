using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The end of a match: the scoreboard, the next round, the duel, the results and the rematch.
[Collection("Juego")]
public class PuntajeTests
{
	// The keyboard and a pad join in the join room and the match starts (as the warm-up ends it); with these points
	// the keyboard's brawler strikes the pad's down (J) (+10): the round ends, from then on pause is refused, and the
	// scoreboard comes (the replay off: straight on).
	static (Jugador teclado, Jugador pad, int idPad) RondaGanadaPorElTeclado(float teclado, float pad)
	{
		// Replay off, so the round's end goes straight to the scoreboard.
		ConfiguracionShadowBrawlers.ReplayActivo = false;
		Sala.Abrir();
		var t = Sala.TecladoListo();
		var p = Sala.PadListo(1, out int idPad);
		// The tip is marked as seen, so none holds up the start.
		Recursos.Modos[0].yaMostroTip = true;
		Partida.IniciarPartida();
		// Five seconds for the level and both brawlers to be in place.
		Escenas.Esperar(5f);
		t.Puntos = teclado;
		p.Puntos = pad;
		var a = Sala.Brawler(t);
		// The pad's brawler is put 0.6 to the right, and the keyboard's faces it, so J lands.
		Sala.Brawler(p).transform.position = a.Position + Vector3.right * 0.6f;
		a.DireccionAccion = Vector2.right;
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.2f);
		// Escape right after the round ends must not pause.
		Escenas.Tecla(KeyCode.Escape);
		Assert.False(MenuPausa.pausado);
		// 0.2 + 3.8 = 4 seconds after the blow, the scoreboard is up.
		Escenas.Esperar(3.8f);
		Assert.Equal(Recursos.Puntaje, SceneManager.GetActiveScene().path);
		return (t, p, idPad);
	}

	static TorreDePuntos Torre(Jugador j)
	{
		// Single: each player stands in exactly one tower.
		return Object.FindObjectsOfType<TorreDePuntos>().Single(x => x.Jugadores.Contains(j));
	}

	[Fact]
	public void SinGanadorLasTorresSubenYStartEmpiezaLaRondaSiguiente()
	{
		// 20 + 10 = 30 against 10: no one reaches the winning score.
		var (t, p, idPad) = RondaGanadaPorElTeclado(20, 10);
		Escenas.Esperar(2f);
		Assert.Equal("30", Torre(t).Texto.text);
		Assert.Equal("10", Torre(p).Texto.text);
		Assert.True(Torre(t).SpriteTorre.size.y > Torre(p).SpriteTorre.size.y);
		Assert.DoesNotContain(Object.FindObjectsOfType<TorreDePuntos>(), x => x.luzTriunfo.activeSelf);
		Assert.True(Object.FindObjectOfType<MenuPuntaje>().cartelStart.activeSelf);

		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(1f);
		Assert.Equal(2, Partida.Actual.NumeroDeRonda);
		Assert.Contains(SceneManager.GetActiveScene().path, Recursos.Mundos.SelectMany(m => m.niveles));
		// The 30 are carried into the next round as the previous points.
		Assert.Equal(30, t.PuntosPrevios);
		Sala.Cerrar(idPad);
	}

	// Rematch (skipping the lobby or not, with the warm-up off or not), Versus and Main.
	[Theory]
	[InlineData(0, true, false, "nivel")]
	[InlineData(0, false, false, Recursos.Precombate)]
	[InlineData(1, true, false, Recursos.MenuVersus)]
	[InlineData(2, true, false, Recursos.Portada)]
	public void ConGanadorLosResultadosMuestranLasFilasYLaRevanchaLlevaASuDestino(int opcion, bool saltearLobby, bool sinPrecombate, string destino)
	{
		// 90 + 10 = 100, which wins, against 40.
		var (t, p, idPad) = RondaGanadaPorElTeclado(90, 40);
		Escenas.Esperar(6f);
		Assert.True(Torre(t).luzTriunfo.activeSelf);
		Assert.False(Torre(p).luzTriunfo.activeSelf);

		// The results: the winner's row and the loser's, with the kills and deaths of the match.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(1.5f);
		var resultados = Object.FindObjectOfType<PantallaResultados>();
		var ganador = resultados.rectGanadoresStats.GetComponentInChildren<ResultadosPremio>();
		var perdedor = resultados.rectPerdedoresStats.GetComponentInChildren<ResultadosPremio>();
		// The winner: 100 points, 1 kill, 0 deaths. The loser: 40 points, 0 kills, 1 death.
		Assert.Equal((100, 1, 0), (ganador.Puntos, ganador.Kills, ganador.Muertes));
		Assert.Equal((40, 0, 1), (perdedor.Puntos, perdedor.Kills, perdedor.Muertes));

		// Start: the rematch menu; down to the choice, accept.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.3f);
		var menu = Object.FindObjectOfType<MenuRematch>();
		Assert.Equal("Rematch", menu.OpcionSeleccionada.Nombre);
		// Set once the rematch menu is open, and reset after the scene change, so later tests see
		// the defaults.
		ConfiguracionShadowBrawlers.ValoresConfigurables.saltearLobbyEnRematch.Bool = saltearLobby;
		ConfiguracionShadowBrawlers.PrecombateDeshabilitado = sinPrecombate;
		// The number of presses down from Rematch: 0 is Rematch, 1 is Versus, 2 is Main.
		Sala.Teclas(KeyCode.DownArrow, opcion);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		ConfiguracionShadowBrawlers.ValoresConfigurables.saltearLobbyEnRematch.Reset();
		ConfiguracionShadowBrawlers.PrecombateDeshabilitado = false;

		var escena = SceneManager.GetActiveScene().path;
		if (destino == "nivel")
		{
			Assert.Contains(escena, Recursos.Mundos.SelectMany(m => m.niveles));
			Assert.Equal(1, Partida.Actual.NumeroDeRonda);
			Assert.Equal(new float[] { 0, 0 }, new[] { t.Puntos, p.Puntos });
		}
		else Assert.Equal(destino, escena);
		// Only a rematch keeps the two players.
		Assert.Equal(opcion == 0 ? 2 : 0, Jugador.Count);
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void UnEmpateEnElPuntajeGanadorLlevaAlDueloYElUltimoEnPieSumaUno()
	{
		// 90 + 10 for the kill against 100: tied at the winning score.
		var (t, p, idPad) = RondaGanadaPorElTeclado(90, 100);
		// Twelve seconds for the scoreboard to give way to the duel.
		Escenas.Esperar(12f);

		// The towers go, the tied brawlers come back as ghosts and appear on the duel's spawn points.
		Assert.Empty(Object.FindObjectsOfType<TorreDePuntos>());
		var a = Sala.Brawler(t);
		var b = Sala.Brawler(p);
		Assert.NotNull(a);
		Assert.NotNull(b);
		Assert.All(new[] { a, b }, x => Assert.Contains(PosicionInicial.Todas, pi => Vector2.Distance(pi.transform.position, x.Position) < 0.5f));

		b.transform.position = a.Position + Vector3.right * 0.6f;
		a.DireccionAccion = Vector2.right;
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(1f);
		// The last one standing gets one point: 100 + 1 = 101.
		Assert.Equal((101f, 100f), (t.Puntos, p.Puntos));
		// Sorted as strings, so "100" comes before "101".
		Assert.Equal(new[] { "100", "101" }, Object.FindObjectOfType<ConteoDePuntos>().containerPuntos
			.GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text).OrderBy(x => x));

		// Twenty seconds until the results scene.
		Escenas.Esperar(20f);
		Assert.Equal(Recursos.Resultados, SceneManager.GetActiveScene().path);
		Sala.Cerrar(idPad);
	}
}
