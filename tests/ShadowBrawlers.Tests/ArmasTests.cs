/*
 * Weapon behaviour is checked through whole frames of the game. Each test builds either a
 * Headhunters round with the keyboard, a Rewired pad and a third player (Ronda), or a bare
 * two-brawler duel on the first level of the first world (Duelo). It then places the brawlers,
 * drives them by keys, pad actions or direct calls, lets game time pass, and asserts on
 * projectiles, deaths, stun and invulnerability. Every test ends with Sala.Cerrar, given the pad's
 * id when a pad was connected. Tests in one xUnit collection do not run in parallel, which matters
 * because input and prefs are static state.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The ranged and special weapons, the shield, the dash and the decoy.
[Collection("Juego")]
public class ArmasTests
{
	/// <summary>
	/// The first control that is an InputTeclado; First throws if there is none.
	/// </summary>
	static ControlGenerico Teclado => Controles.Todos.OfType<InputTeclado>().First();

	// A Headhunters round of the keyboard's player against pad 1's, with their weapons, and a third player on the
	// pad's team far on the right (so that a kill does not end the round); the replay off (a kill is gone at once).
	static (Jugador teclado, Jugador pad, int idPad) Ronda(Arma armaTeclado, Arma armaPad)
	{
		// The id returned here is what Sala.Cerrar needs at the end of the test.
		int idPad = ReInput.Anfitrion.ConectarPad(1);
		// Each pair is a control and its team: the keyboard is team 0 and both pads are team 1.
		var j = Sala.Empezar(0, false, (Teclado, 0), (Pad(2), 1), (Pad(3), 1));
		var (t, p, tercero) = (j[0], j[1], j[2]);
		// The starting weapons are set before any game time passes.
		t.armaInicial = armaTeclado;
		p.armaInicial = armaPad;
		Escenas.Esperar(5f);
		Sala.Brawler(tercero).transform.position = new Vector3(4f, -2.15f, 0f);
		return (t, p, idPad);
	}

	/// <summary>
	/// First throws if no control has that name.
	/// </summary>
	static ControlGenerico Pad(int n) => Controles.Todos.First(c => c.name == "RewiredPad Player " + n);

	// Two brawlers of two teams on a level, facing each other at the given distance, with no spawn shield.
	static (ShadowBrawler, ShadowBrawler) Duelo(Arma armaA, Arma armaB, float distancia, ControlGenerico controlA = null)
	{
		Partida.Actual = Recursos.Modos[0];
		SceneManager.LoadScene(Recursos.Mundos[0].niveles[0]);
		// One frame lets the loaded scene take effect before the players are created.
		Escenas.Frames(1);
		var jugadores = new[] { armaA, armaB }.Select((arma, i) =>
		{
			// "AB"[i] names them "Jugador A" and "Jugador B"; the index is also their colour.
			var j = new GameObject("Jugador " + "AB"[i]).AddComponent<Jugador>();
			j.Color = (ColorIndexado)i;
			j.armaInicial = arma;
			return j;
		}).ToArray();
		// Only A may get a control; B is driven by direct calls such as Atacar.
		jugadores[0].Control = controlA;
		var a = jugadores[0].Crear(new Vector3(-3f, -2.15f, 0f), false);
		// B stands at -3 + distancia; for example, 9.2 puts B at x 6.2.
		var b = jugadores[1].Crear(new Vector3(-3f + distancia, -2.15f, 0f), false);
		Escenas.Esperar(0.3f);
		a.DireccionAccion = Vector2.right;
		b.DireccionAccion = Vector2.left;
		return (a, b);
	}

	/// <summary>
	/// Single throws unless exactly one projectile matches, so it also checks that there is only
	/// one.
	/// </summary>
	static Flecha Proyectil(string nombre) => Object.FindObjectsOfType<Flecha>().Single(f => f.name.StartsWith(nombre));

	[Fact]
	public void UnaFlechaDisparadaEnUnNivelMataAlBrawlerDelOtroEquipo()
	{
		var (t, p, idPad) = Ronda(Recursos.Arco, Recursos.Katana);
		var muertes = new List<(Jugador, Jugador)>();
		// The delegate is kept in a variable so that RemoveListener, which matches by Equals,
		// removes this same listener.
		UnityEngine.Events.UnityAction<Ataque, ShadowBrawler> alMorir = (a, sb) => muertes.Add((a.jugador, sb.Jugador));
		ShadowBrawler.AlReportarMuerte.AddListener(alMorir);
		var arquero = Sala.Brawler(t);
		arquero.transform.position = new Vector3(-4f, -2.15f, 0f);
		Sala.Brawler(p).transform.position = new Vector3(-1f, -2.15f, 0f);
		arquero.DireccionAccion = Vector2.right;

		// The key is held long enough for a charged shot; the arrow already exists when the next
		// assertion runs.
		Sala.Mantener(KeyCode.J, 0.7f);
		Assert.Equal(t, Proyectil("Flecha").jugador);
		Escenas.Esperar(0.4f);
		ShadowBrawler.AlReportarMuerte.RemoveListener(alMorir);
		Assert.Equal(new[] { (t, p) }, muertes);
		Assert.Null(Sala.Brawler(p));
		// The target stood at x -1, and the arrow ends between -2.5 and -1.
		Assert.InRange(Proyectil("Flecha").Position.x, -2.5f, -1f);
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void ElEscudoBloqueaLaFlechaYLaDevuelveComoSuya()
	{
		var (t, p, idPad) = Ronda(Recursos.Katana, Recursos.Arco);
		var arquero = Sala.Brawler(p);
		arquero.transform.position = new Vector3(-1f, -2.15f, 0f);
		Sala.Brawler(t).transform.position = new Vector3(-4f, -2.15f, 0f);
		arquero.DireccionAccion = Vector2.left;

		// Pad 1 holds Attack for 0.7 seconds and then releases it, firing the charged arrow at the
		// keyboard's brawler.
		ReInput.Anfitrion.Accion(1, InputActions.Attack, 1f);
		Escenas.Esperar(0.7f);
		ReInput.Anfitrion.Accion(1, InputActions.Attack, 0f);
		Escenas.Tecla(KeyCode.L);
		Assert.NotNull(Sala.Brawler(t).HabilidadDefensiva.proteccionActiva);
		Escenas.Esperar(0.3f);
		Assert.Equal(t, Proyectil("Flecha").jugador);
		Assert.NotNull(Sala.Brawler(t));
		Escenas.Esperar(0.4f);
		Assert.Null(Sala.Brawler(p));
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void ElArcoDisparaSoloCargadoYLaFlechaQuedaInofensivaAlFinDeSuAlcanceOSeClavaEnLaPared()
	{
		// With B at 6.2, an arrow from -3 with a range of 8 stops near 5, short of B.
		var (a, b) = Duelo(Recursos.Arco, Recursos.Katana, 9.2f, Teclado);
		// A tap without charging fires nothing.
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.3f);
		Assert.Empty(Object.FindObjectsOfType<Flecha>());

		// Held: the arrow flies its range (8) and falls, harmless, before reaching the brawler beyond it.
		Sala.Mantener(KeyCode.J, 0.7f);
		Escenas.Esperar(1f);
		var flecha = Proyectil("Flecha");
		Assert.True(flecha.Interrumpido && !flecha.Peligrosa);
		Assert.True(b);
		Escenas.Esperar(1f);
		a.DireccionAccion = Vector2.left;
		Sala.Mantener(KeyCode.J, 0.7f);
		Escenas.Esperar(0.35f);
		flecha = Proyectil("Flecha");
		Assert.True(flecha.Interrumpido);
		// Turned left, the arrow stops between -7.1 and -6.3 instead of flying its full range.
		Assert.InRange(flecha.Position.x, -7.1f, -6.3f);
		Sala.Cerrar();
	}

	[Fact]
	public void LaKamaCaeDelColorDeSuDuenoYAlLlamarlaVuelveASusManos()
	{
		var (a, _) = Duelo(Recursos.Kama, Recursos.Katana, 12f);
		a.DireccionAccion = Vector2.left;
		a.Atacar();
		Escenas.Esperar(0.6f);
		var caida = Object.FindObjectsOfType<ColorAgrupado>().Single(c => c.name.StartsWith("KamaCaida"));
		Assert.Equal((Color)a.Color, caida.Color);
		Assert.InRange(caida.transform.position.x, -7f, -6.5f);
		Assert.Empty(Object.FindObjectsOfType<Flecha>());

		// Called back it flies to its owner, wherever he went, and he can throw it again.
		a.transform.position = new Vector3(-4f, 0f, 0f);
		a.Atacar();
		Escenas.Frames(2);
		// A destroyed UnityEngine.Object reads as false.
		Assert.False(caida);
		Assert.Equal("KamaVuelve(Clone)", Object.FindObjectOfType<Flecha>().name);
		Escenas.Esperar(0.8f);
		Assert.Empty(Object.FindObjectsOfType<Flecha>());
		a.Atacar();
		Escenas.Frames(2);
		Assert.Equal("KamaLanzada(Clone)", Object.FindObjectOfType<Flecha>().name);
		Sala.Cerrar();
	}

	[Fact]
	public void UnGolpeDeEspadaContraElMazoLoParaYAturdeYEmpujaAlAtacante()
	{
		var (espada, mazo) = Duelo(Recursos.Katana, Recursos.Mazo, 1.4f);
		mazo.Atacar();
		espada.Atacar();
		Escenas.Frames(2);
		Assert.True(espada.Aturdido);
		Escenas.Esperar(0.3f);
		Assert.True(espada && mazo);
		Assert.True(espada.Position.x < -3.5f);
		Sala.Cerrar();
	}

	[Fact]
	public void ElKunaiCargadoAtraviesaYNoVuelveAGolpearAlMismoBrawler()
	{
		var (a, b) = Duelo(Recursos.Kunai, Recursos.Katana, 2f, Teclado);
		// Two seconds of invulnerability keep B alive, so the hits can be counted.
		b.invulnerable += new MivoroEstado("Prueba", 2f);
		int golpes = 0;
		// Only attacks whose name starts with KunaiCargado are counted, so exactly one hit means
		// the kunai did not strike again.
		b.Atacable.AlRecibirAtaque.AddListener(x => golpes += x.name.StartsWith("KunaiCargado") ? 1 : 0);
		Sala.Mantener(KeyCode.J, 0.7f);
		Escenas.Esperar(0.4f);
		var kunai = Proyectil("KunaiCargado");
		Assert.False(kunai.Interrumpido);
		Assert.True(kunai.Position.x > b.Position.x + 1f);
		Assert.Equal(1, golpes);
		Assert.True(b);
		Sala.Cerrar();
	}

	[Fact]
	public void LaFlechaQueChocaContraOtroAtaqueLoDesviaSinDueno()
	{
		var (a, b) = Duelo(Recursos.Arco, Recursos.Arco, 6f);
		var prefab = (Flecha)Recursos.Arco.prefabAtaque;
		var f1 = Object.Instantiate(prefab, a.Position + Vector3.right, Quaternion.identity);
		// The 180° rotation sends the second arrow left, so the two arrows meet between the
		// brawlers.
		var f2 = Object.Instantiate(prefab, b.Position + Vector3.left, Quaternion.Euler(0f, 0f, 180f));
		f1.Creador = a;
		f2.Creador = b;
		Escenas.Esperar(0.25f);
		var flechas = new[] { f1, f2 };
		// Exactly one arrow has lost its creator, and exactly one still has one and keeps flying.
		Assert.Single(flechas, f => !f.Creador);
		Assert.Single(flechas, f => f.Creador && !f.Interrumpido);
		Sala.Cerrar();
	}

	[Fact]
	public void ElDashEsInvulnerableMientrasDura()
	{
		// At 0.6 apart, B's katana reaches A.
		var (a, b) = Duelo(Recursos.Arco, Recursos.Katana, 0.6f, Teclado);
		Escenas.Tecla(KeyCode.LeftShift);
		b.Atacar();
		Assert.True(a.invulnerable);
		Escenas.Esperar(0.5f);
		Assert.True(a);
		Assert.False(a.invulnerable);

		// Past the dash, the same blow kills.
		b.DireccionAccion = a.Position.x > b.Position.x ? Vector2.right : Vector2.left;
		b.Atacar();
		Escenas.Esperar(0.2f);
		Assert.False(a);
		Sala.Cerrar();
	}

	[Fact]
	public void ElSenueloBailaYQuienLoGolpeaQuedaAturdidoYPintado()
	{
		var (a, b) = Duelo(Recursos.Katana, Recursos.Katana, 0.6f, Teclado);
		var powerUp = Object.Instantiate(Recursos.PowerUpDecoy);
		powerUp.Agarrar(a);
		powerUp.Equipar(a);
		Escenas.Frames(2);
		Escenas.Tecla(KeyCode.H);
		var decoy = Object.FindObjectOfType<DecoyBailarin>();
		Assert.True(decoy.Animator.GetBool(decoy.variableBailaAnim));
		// A is moved away so that B's blow lands on the decoy and not on A.
		a.transform.position = new Vector3(-6f, -2.15f, 0f);
		Escenas.Esperar(0.8f);

		b.Atacar();
		Escenas.Frames(2);
		Assert.True(b.Aturdido && b.visibleColoreado);
		Assert.False(decoy);
		Assert.True(a);
		Sala.Cerrar();
	}
}
