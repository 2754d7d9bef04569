using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// In the join room the keyboard's brawler runs, jumps, lands, grabs a wall and drops through the platform.
[Collection("Juego")]
public class MovimientoTests
{
	[Fact]
	public void CorreSaltaAterrizaSeAgarraDeLaParedYAtraviesaLaPlataforma()
	{
		Sala.Abrir();
		var brawler = Sala.Brawler(Sala.TecladoListo());
		int saltos = 0, aterrizajes = 0, agarres = 0;
		brawler.AlSaltar.AddListener(() => saltos++);
		brawler.AlAterrizar.AddListener(() => aterrizajes++);
		brawler.AlAgarrarse.AddListener(() => agarres++);
		Escenas.Esperar(1.5f);
		Assert.True(brawler.HaySuelo);
		// Floor height, against which both later drops are measured.
		float piso = brawler.Position.y;

		// Run right to under the one-way platform, jump through it and land on it.
		Sala.Mantener(KeyCode.D, 1.36f);
		Assert.InRange(brawler.Position.x, -0.5f, 0.5f);
		Sala.Mantener(KeyCode.K, 0.4f);
		Escenas.Esperar(1f);
		Assert.Equal(1, saltos);
		Assert.True(brawler.HaySuelo);
		// More than a unit above the floor means he is standing on the platform.
		Assert.True(brawler.Position.y > piso + 1f);

		// Down and jump drop through it to the floor.
		Input.EstablecerTecla(KeyCode.S, true);
		Escenas.Tecla(KeyCode.K);
		Escenas.Esperar(0.5f);
		Input.EstablecerTecla(KeyCode.S, false);
		Escenas.Esperar(1f);
		Assert.Equal(piso, brawler.Position.y, 2);
		Assert.True(aterrizajes >= 2);

		// Against the left wall in the air, it holds on until let go.
		Input.EstablecerTecla(KeyCode.A, true);
		Escenas.Esperar(3f);
		Sala.Mantener(KeyCode.K, 0.1f);
		Escenas.Esperar(1f);
		Assert.Equal(1, agarres);
		Assert.False(brawler.HaySuelo);
		float agarrado = brawler.Position.y;
		Escenas.Esperar(0.5f);
		// Exact equality: he does not slide while holding on.
		Assert.Equal(agarrado, brawler.Position.y);
		Input.EstablecerTecla(KeyCode.A, false);
		Escenas.Esperar(1f);
		Assert.Equal(piso, brawler.Position.y, 2);
		Sala.Cerrar();
	}

	[Fact]
	public void EnElPrototipoElBrawlerDeProtoBotCorreSaltaYAtacaSolo()
	{
		// A fixed seed makes the bot act the same way on every run.
		Random.InitState(3);
		SceneManager.LoadScene(Escenas.Prototipo);
		Escenas.Frames(2);
		var brawler = ShadowBrawler.Todos.Single(b => b && b.Jugador.name == "Jugador Bot");
		int saltos = 0, ataques = 0;
		brawler.AlSaltar.AddListener(() => saltos++);
		brawler.AlAtacar.AddListener(() => ataques++);
		var inicio = brawler.Position;
		Escenas.Esperar(5f);
		Assert.True(saltos > 0 && ataques > 0);
		Assert.NotEqual(inicio.x, brawler.Position.x);
		Sala.Cerrar();
	}
}
