using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The enemies of the single-player levels.
[Collection("Juego")]
public class EnemigosTests : IDisposable
{
	/// <summary>
	/// Every test leaves the single-player level closed.
	/// </summary>
	public void Dispose() => Solo.Cerrar();

	// The forest's guard at x, looking left at its lamp, where the brawler stands (white unless camouflaged).
	static (ShadowBrawler, BotBasico) GuardiaFrenteAlJugador(float x, bool negro)
	{
		// A fixed seed so the level's random choices repeat each run.
		UnityEngine.Random.InitState(3);
		var b = Solo.Jugar(1);
		if (negro) Escenas.Tecla(KeyCode.I);
		// On the floor at x = 0.
		b.transform.position = new Vector3(0f, -2.15f, 0f);
		var guardia = Object.FindObjectOfType<BotBasico>();
		guardia.transform.position = new Vector3(x, -2.1f, 0f);
		guardia.Flip = true;
		return (b, guardia);
	}

	[Fact]
	public void UnGuardiaQueVeAUnJugadorIluminadoLoAtacaYLoMata()
	{
		var (b, guardia) = GuardiaFrenteAlJugador(3f, true);
		Escenas.Esperar(0.5f);
		// Half a second in view raises attention to level 1, shown by the lamp's alert colour.
		Assert.Equal(1, guardia.Atencion.Nivel);
		Assert.Equal(ConfiguracionShadowBrawlers.ColorAtentoEnemigos, guardia.GetComponentInChildren<Luz2D>().color);
		// It readies its bow and shoots (the arrow flies on its own).
		Solo.EsperarHasta(() => Object.FindObjectOfType<Flecha>(), 1f);
		// A null parent: the arrow is detached from the guard.
		Assert.Null(Object.FindObjectOfType<Flecha>().transform.parent);
		Escenas.Esperar(0.5f);
		Assert.False(b);
		// The level is not counted as complete after the player's death.
		Assert.False(Solo.Popup.Complete);
	}

	[Fact]
	public void LaAtencionSubeSoloConUnJugadorVisible()
	{
		// White in the light: hidden.
		var (b, guardia) = GuardiaFrenteAlJugador(3f, false);
		Escenas.Esperar(0.5f);
		// Hidden, the charge stays exactly zero.
		Assert.Equal(0f, guardia.Atencion.Carga);
		// Black in the light: seen.
		Escenas.Tecla(KeyCode.I);
		guardia.Flip = true;
		Escenas.Esperar(0.3f);
		Assert.True(guardia.Atencion.Carga > 0f);
		Assert.True(b);
	}

	[Fact]
	public void UnGuardiaGolpeadoOBloqueadoQuedaAturdidoYGolpeadoSeVuelveHostilHaciaElJugador()
	{
		// Struck from behind: pushed away, stunned, then turned to the brawler and attentive.
		var (b, guardia) = GuardiaFrenteAlJugador(-3f, false);
		guardia.Flip = false;
		Solo.Golpear(b, guardia.transform.position);
		Escenas.Frames(2);
		Assert.True(guardia.AturdidoInterno);
		Assert.True(guardia.Velocidad.x > 0f);
		// The stun is over within 0.6 s.
		Escenas.Esperar(0.6f);
		Assert.False(guardia.AturdidoInterno);
		Assert.True(guardia.Flip);
		Assert.True(guardia.Atencion.Nivel >= 1);

		// Alert, it strikes a brawler whose shield is up: the shield stops it and stuns it.
		Solo.Cerrar();
		(b, guardia) = GuardiaFrenteAlJugador(0.6f, false);
		// L raises the shield; one frame for it to be up before the guard acts.
		Input.EstablecerTecla(KeyCode.L, true);
		Escenas.Frames(1);
		guardia.PuntoDeInteres = b.Position;
		// Full attention and a point on the brawler, so the guard strikes at once.
		guardia.Atencion.Carga = guardia.Atencion.AtencionMaxima;
		Escenas.Esperar(0.2f);
		Input.EstablecerTecla(KeyCode.L, false);
		Assert.True(guardia.AturdidoInterno);
		Assert.True(b);
	}

	[Fact]
	public void ElGloBotTomaElColorYElLadoDeQuienLoBloqueaOLoGolpea()
	{
		var b = Solo.Jugar(2);
		var glo = Object.FindObjectOfType<GloBot>();
		var ataque = glo.GetComponent<Ataque>();
		Assert.Null(ataque.jugador);
		Assert.True(glo.Peligroso);

		// It runs into the brawler's raised shield: the brawler's side.
		b.transform.position = glo.transform.position + Vector3.right * 0.5f;
		Input.EstablecerTecla(KeyCode.L, true);
		Escenas.Esperar(0.3f);
		Input.EstablecerTecla(KeyCode.L, false);
		Assert.Equal(b.Jugador, ataque.jugador);
		Assert.Equal((Color)b.Color, glo.GetComponentInChildren<ColorAgrupado>().Color);

		// Going right, struck from the right: it goes left, and its attack with it.
		Escenas.Esperar(0.5f);
		Assert.Equal(Vector2.right, glo.Direccion);
		b.transform.position = glo.transform.position + Vector3.right * 0.6f;
		b.DireccionAccion = Vector2.left;
		Escenas.Tecla(KeyCode.J);
		Assert.Equal(Vector2.left, glo.Direccion);
		Assert.Equal(Vector2.left, ataque.Direccion);
		Assert.Equal(b.Jugador, ataque.jugador);
	}

	[Fact]
	public void ElGloBotPeligrosoMataAlQueToca()
	{
		var b = Solo.Jugar(2);
		var glo = Object.FindObjectOfType<GloBot>();
		Assert.True(glo.Peligroso);
		b.transform.position = glo.transform.position;
		Escenas.Esperar(0.3f);
		Assert.False(b);
	}

	[Fact]
	public void ElOjoVoladorAlertaMuerdeSoloCercaDeLoQueVio()
	{
		var b = Solo.Jugar(2);
		var ojo = Object.FindObjectOfType<OjoVolador>();
		ojo.Atencion.Carga = ojo.Atencion.AtencionMaxima;
		b.transform.position = new Vector3(-8f, -2.15f, 0f);
		ojo.transform.position = b.transform.position + Vector3.right * 0.6f;
		ojo.AlVerAlgo(b.GetComponent<Visible>());
		// 0.6 away is farther than its range of 0.45.
		Assert.False(ojo.CercaDeInteres);
		ojo.transform.position = b.transform.position + Vector3.right * 0.4f;
		// 0.4 is within the 0.45 range.
		Assert.True(ojo.CercaDeInteres);
		// Seen again from the near point, so it bites.
		ojo.AlVerAlgo(b.GetComponent<Visible>());
		Escenas.Esperar(1f);
		Assert.False(b);
	}
}
