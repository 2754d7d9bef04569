using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// MataMata, Ladrón and Portaluz played on the host's levels, and the rules they rest on.
[Collection("Juego")]
public class ModosTests
{
	const int MataMata = 1, Ladron = 2, Portaluz = 3, Teclado = 8;

	// Players joined as the game joins them (the given controls, a colour each), then the mode's match started (the
	// replay off unless asked: a round's end goes straight on, a brawler killed is gone).
	static Jugador[] Empezar(int modo, params int[] controles) => Empezar(modo, false, controles);

	static Jugador[] Empezar(int modo, bool conReplay, params int[] controles)
	{
		// Each control is paired with its position in the list, so the player joined i-th gets
		// colour i.
		return Sala.Empezar(modo, conReplay, controles.Select((c, i) => (Controles.Todos[c], i)).ToArray());
	}

	// The striker hits what stands just in front of it.
	static void Golpear(ShadowBrawler a, Vector3 blanco)
	{
		// Standing 0.6 to the left and facing right puts the target inside the blow, and the 0.3 s
		// wait lets the hit land.
		a.transform.position = blanco + Vector3.left * 0.6f;
		a.DireccionAccion = Vector2.right;
		a.Atacar();
		Escenas.Esperar(0.3f);
	}

	static void Matar(Jugador asesino, Jugador victima)
	{
		Golpear(Sala.Brawler(asesino), Sala.Brawler(victima).Position);
		// With the replay off, the victim's brawler is gone at once.
		Assert.Null(Sala.Brawler(victima));
	}

	static void AlPuntaje()
	{
		Escenas.Esperar(3f);
		Assert.Equal(Recursos.Puntaje, SceneManager.GetActiveScene().path);
	}

	[Fact]
	public void MataMataQuienTieneATodosSeLlevaElPozoYLibrarseDeUnoSueltaASusVictimas()
	{
		var j = Empezar(MataMata, 0, 1, 2);
		Escenas.Esperar(3f);

		// c falls to a; a falls to b: a's victim c comes back where it fell, a waits in b's hold.
		Matar(j[0], j[2]);
		// The spot is read from c's corpse before a dies and sets c free.
		var dondeCayo = NinjaMuerto.cadaveres[j[2]].transform.position;
		Matar(j[1], j[0]);
		Escenas.Esperar(3f);
		Assert.True(Vector2.Distance(Sala.Brawler(j[2]).Position, dondeCayo) < 1f);
		Assert.Null(Sala.Brawler(j[0]));

		// b takes c too: holding all others, b gets the victory and the pot of the round's three kills.
		Matar(j[1], j[2]);
		// b gets 25 for the victory plus 25 for each of the three kills (25 + 75 = 100), and the
		// other two get nothing.
		Assert.Equal(new float[] { 0, 25 + 3 * 25, 0 }, j.Select(x => x.Puntos));
		AlPuntaje();
		Sala.Cerrar();
	}

	// The thief closes his popup with a jump (the keyboard's K) and hits the crystals he is put beside.
	static void RobarCristales(int cuantos)
	{
		Escenas.Esperar(2f);
		Escenas.Tecla(KeyCode.K);
		Escenas.Esperar(3f);
		// The thief is the only brawler that the keyboard controls.
		var ladron = ShadowBrawler.Todos.Single(b => b.Jugador.Control == Controles.Todos[Teclado]);
		for (int i = 0; i < cuantos; i++)
			Golpear(ladron, Object.FindObjectsOfType<JaulaMonstruo>().First(c => c.enabled).transform.position);
	}

	[Fact]
	public void LadronRobaLosCristalesYUnGuardiaLoCazaHastaQueTodosFueronLadron()
	{
		var j = Empezar(Ladron, Teclado, 1);
		// A pad is connected for player 1 so the second player can jump (below), and it is handed
		// to Sala.Cerrar to be taken away.
		int pad = Rewired.ReInput.Anfitrion.ConectarPad(1);
		RobarCristales(3);
		// Three crystals win the round, which is worth 25.
		Assert.Equal((25f, 0f), (j[0].Puntos, j[1].Puntos));

		// The level again, the other's turn; the guard catches him and the scoreboard follows.
		Escenas.Esperar(3.5f);
		Sala.Pad(1, InputActions.Jump);
		Escenas.Esperar(3.5f);
		Matar(j[0], j[1]);
		// Catching the thief is worth 3, so the guard has 25 + 3.
		Assert.Equal((28f, 0f), (j[0].Puntos, j[1].Puntos));
		AlPuntaje();
		Sala.Cerrar(pad);
	}

	[Fact]
	public void ElLadronEsPrimeroElDeMasPuntosLosGuardiasVuelvenAturdidosYSiUnoLoMataLeTocaAlSiguiente()
	{
		// The keyboard's player leads on points: he is the first thief, the others the guards (team 1), who see him
		// for a while as they come.
		var j = Empezar(Ladron, 1, Teclado, 2);
		// The keyboard's player is given the lead, which makes him the first thief.
		j[1].Puntos = 10;
		RobarCristales(0);
		Assert.Equal(3, ShadowBrawler.Todos.Count);
		Assert.Equal(new[] { 1, 0, 1 }, j.Select(x => x.Equipo));
		Assert.True(Sala.Brawler(j[1]).visibleColoreado);
		Escenas.Esperar(3f);
		Assert.False(Sala.Brawler(j[1]).visibleColoreado);

		// A guard the thief kills comes back stunned.
		Matar(j[1], j[0]);
		// Waits up to 300 frames for the respawn, then 2 more frames before the stun is checked.
		for (int i = 0; i < 300 && !Sala.Brawler(j[0]); i++) Escenas.Frames(1);
		Escenas.Frames(2);
		Assert.True(Sala.Brawler(j[0]).Aturdido);

		Matar(j[2], j[1]);
		// The guard who kills the thief gets 3.
		Assert.Equal(3f, j[2].Puntos);
		Escenas.Esperar(3f);
		var ladron = ShadowBrawler.Todos.Single();
		Assert.Same(j[2], ladron.Jugador);
		Assert.All(Object.FindObjectsOfType<JaulaMonstruo>(), c => Assert.Equal((Color)j[2], c.Color));
		Sala.Cerrar();
	}

	[Fact]
	public void SinRepetirNivelLosCristalesVuelvenALasPosicionesDeInicio()
	{
		// These are set before the match so the round reads them at its start, and deleted once it
		// is running so later tests get the defaults.
		PlayerPrefs.SetInt("ControlRondaLadron.repetirNivel", 0);
		PlayerPrefs.SetInt("ControlRondaLadron.cantidadCristalesParaGanar", 0);
		Empezar(Ladron, Teclado, 1);
		RobarCristales(3);
		Escenas.Esperar(1.5f);
		PlayerPrefs.DeleteKey("ControlRondaLadron.repetirNivel");
		PlayerPrefs.DeleteKey("ControlRondaLadron.cantidadCristalesParaGanar");
		var cristal = Object.FindObjectsOfType<JaulaMonstruo>().Single(c => c.enabled);
		Assert.Contains(PosicionInicial.Todas, p => Vector2.Distance(p.transform.position, cristal.transform.position) <= 0.5f);
		Sala.Cerrar();
	}

	/// <summary>
	/// The light of the Portaluz round now running.
	/// </summary>
	static LuzPortable Luz => ((ControlRondaPortaluz)Partida.ronda).LuzPortada;

	[Fact]
	public void PortaluzConLucesApagadasQuienLlevaLaLuzElTiempoParaGanarGanaLaRonda()
	{
		// Three seconds to win, so the carrier wins within the test's wait.
		PlayerPrefs.SetFloat("portaLuz.tiempoParaGanar", 3f);
		var j = Empezar(Portaluz, 0, 1);
		Escenas.Esperar(3f);
		Assert.All(Object.FindObjectsOfType<Luz2D>(), l => Assert.False(l.enabled));
		// The light starts exactly on one of the central positions.
		Assert.Contains(PosicionCentral.Todas, p => p.transform.position == Luz.transform.position);

		Golpear(Sala.Brawler(j[0]), Luz.transform.position);
		Assert.Same(Sala.Brawler(j[0]).transform, Luz.transform.parent);
		Escenas.Esperar(3f);
		PlayerPrefs.DeleteKey("portaLuz.tiempoParaGanar");
		// One point for each second carried (3) plus 25 for the round.
		Assert.Equal((3f + 25f, 0f), (j[0].Puntos, j[1].Puntos));
		Assert.True(Sala.Brawler(j[0]).invulnerable);
		AlPuntaje();
		Sala.Cerrar();
	}

	[Fact]
	public void PortaluzPuntuaPorSegundoLaLuzPasaAlAsesinoYOtraMuerteLaSuelta()
	{
		var j = Empezar(Portaluz, 0, 1);
		Escenas.Esperar(3f);
		Golpear(Sala.Brawler(j[0]), Luz.transform.position);
		Escenas.Esperar(2.5f);
		// 2.8 s after the grab (0.3 in Golpear plus 2.5) the carrier has 2 whole points, with 7.2
		// s left and a charge of 2.8 / 10. These numbers fit a time to win of 10 s.
		Assert.Equal(2f, j[0].Puntos);
		Assert.Equal("7.2", Luz.Text);
		Assert.Equal(0.28f, Luz.Carga, 2);

		// Killed, the carrier hands it to his killer; the killer's time starts from its own count.
		Matar(j[1], j[0]);
		Assert.Same(Sala.Brawler(j[1]).transform, Luz.transform.parent);
		Escenas.Esperar(1.2f);
		// Matar's 0.3 s plus 1.2 s makes 1.5 s carried, so the killer has 1 point counted from 0.
		Assert.Equal(1f, j[1].Puntos);

		// A death of no one's (the saw) drops it where he falls; both come back.
		var sierra = Object.Instantiate(((ControlRondaHeadhunters)Recursos.Modos[0].Ronda).Peligro, Sala.Brawler(j[1]).Position, Quaternion.identity);
		Escenas.Esperar(0.3f);
		Object.Destroy(sierra);
		Assert.Null(Luz.transform.parent);
		Assert.False(Luz.Agarrada);
		Escenas.Esperar(4f);
		// Count(b => b) leaves out destroyed brawlers.
		Assert.Equal(2, ShadowBrawler.Todos.Count(b => b));
		Sala.Cerrar();
	}

	// With the replay on a killed brawler is kept hidden for the replay, yet gone to the game: the carrier killed stops
	// scoring, his killer scores instead.
	[Fact]
	public void ConReplayElPortadorMuertoDejaDePuntuar()
	{
		var j = Empezar(Portaluz, true, 0, 1);
		Escenas.Esperar(3f);
		Golpear(Sala.Brawler(j[0]), Luz.transform.position);
		Escenas.Esperar(1.2f);
		// Golpear rather than Matar: with the replay on, the victim's brawler is hidden, not null,
		// so Matar's assert would fail.
		Golpear(Sala.Brawler(j[1]), Sala.Brawler(j[0]).Position);
		Assert.Same(Sala.Brawler(j[1]).transform, Luz.transform.parent);
		float puntos = j[0].Puntos;
		Escenas.Esperar(2.2f);
		// The replay is turned back off before the asserts so it does not reach the next tests.
		ConfiguracionShadowBrawlers.ReplayActivo = false;
		// The killer scores for 0.3 + 2.2 = 2.5 s, which gives 2 points, while the dead carrier's
		// points stay where they were.
		Assert.Equal((puntos, 2f), (j[0].Puntos, j[1].Puntos));
		Sala.Cerrar();
	}

	// Carried at his centre, the light does not drop its carrier through a one-way platform (one spans x = 1.8 on every
	// level).
	[Fact]
	public void QuienLlevaLaLuzSeSostieneSobreUnaPlataforma()
	{
		var j = Empezar(Portaluz, 0, 1);
		Escenas.Esperar(3f);
		Golpear(Sala.Brawler(j[0]), Luz.transform.position);
		Sala.Brawler(j[0]).transform.position = new Vector3(1.8f, 0f, 0f);
		Escenas.Esperar(1f);
		Assert.Same(Sala.Brawler(j[0]).transform, Luz.transform.parent);
		// The carrier rests on the platform, at y = -0.55.
		Assert.Equal(-0.55f, Sala.Brawler(j[0]).Position.y, 2);
		Sala.Cerrar();
	}

	// With the replay on, the end of a MataMata or Portaluz round opens the replay with its soft wipe, then goes on to
	// the scoreboard with one wipe.
	[Theory]
	[InlineData(MataMata)]
	[InlineData(Portaluz)]
	public void ConReplayElFinDeRondaMuestraElReplayYLuegoVaAlPuntaje(int modo)
	{
		// One second to win, so a Portaluz round ends right after the grab.
		PlayerPrefs.SetFloat("portaLuz.tiempoParaGanar", 1f);
		var j = Empezar(modo, true, 0, 1);
		Escenas.Esperar(3f);
		int suaves = 0, barridas = 0;
		UnityEngine.Events.UnityAction suave = () => suaves++, barrida = () => barridas++;
		Transicion.AlIniciarSuave.AddListener(suave);
		Transicion.AlIniciar.AddListener(barrida);
		Golpear(Sala.Brawler(j[0]), modo == MataMata ? Sala.Brawler(j[1]).Position : Luz.transform.position);
		// 6.5 s covers the replay and the wipe to the scoreboard.
		Escenas.Esperar(6.5f);
		ConfiguracionShadowBrawlers.ReplayActivo = false;
		Transicion.AlIniciarSuave.RemoveListener(suave);
		Transicion.AlIniciar.RemoveListener(barrida);
		PlayerPrefs.DeleteKey("portaLuz.tiempoParaGanar");
		Assert.Equal((1, 1), (suaves, barridas));
		Assert.Equal(Recursos.Puntaje, SceneManager.GetActiveScene().path);
		Sala.Cerrar();
	}
}
