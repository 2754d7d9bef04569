/*
 * Checks melee kills, same-team and invulnerability filtering, and the kill zone in the join room.
 * Tests watch deaths through the static ShadowBrawler.AlReportarMuerte event and remove their
 * listener before finishing, since the event outlives each test. Pareja loads the room and builds
 * two opposing brawlers directly, without going through joining.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// Melee combat and death in the join room.
[Collection("Juego")]
public class CombateTests
{
	[Fact]
	public void UnGolpeMataAlOtroEquipoAcreditaAlAtacanteDejaFantasmaYCadaverYElJugadorVuelve()
	{
		Sala.Abrir();
		var atacante = Sala.TecladoListo();
		var victima = Sala.PadListo(1, out int pad);
		var muertes = new List<(Jugador asesino, Jugador muerto)>();
		// Unity's bool conversion makes a missing or destroyed Ataque count as false, so a death
		// with no attack records a null killer.
		UnityAction<Ataque, ShadowBrawler> alMorir = (a, sb) => muertes.Add((a ? a.jugador : null, sb.Jugador));
		ShadowBrawler.AlReportarMuerte.AddListener(alMorir);
		Escenas.Esperar(1.5f);

		// The keyboard's brawler walks up to the pad's and strikes.
		Sala.Mantener(KeyCode.D, 0.75f);
		Escenas.Esperar(0.3f);
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.2f);
		Assert.Equal(new[] { (atacante, victima) }, muertes);
		// Right after the blow the victim has no brawler, and its ghost and corpse are both
		// registered.
		Assert.Null(Sala.Brawler(victima));
		Assert.True(Fantasmin.fantasmines.ContainsKey(victima));
		Assert.True(NinjaMuerto.cadaveres.ContainsKey(victima));

		// Three seconds later the victim has a brawler again and its ghost is gone.
		Escenas.Esperar(3f);
		ShadowBrawler.AlReportarMuerte.RemoveListener(alMorir);
		Assert.NotNull(Sala.Brawler(victima));
		Assert.False(Fantasmin.fantasmines.ContainsKey(victima));
		Sala.Cerrar(pad);
	}

	// Two brawlers side by side, made as the room makes them but with no spawn shield.
	static (ShadowBrawler, ShadowBrawler) Pareja()
	{
		Partida.Actual = Recursos.Modos[0];
		UnityEngine.SceneManagement.SceneManager.LoadScene(Recursos.JoinRoom);
		Escenas.Frames(1);
		var a = new GameObject("Jugador A").AddComponent<Jugador>();
		var b = new GameObject("Jugador B").AddComponent<Jugador>();
		a.Color = 0;
		b.Color = 1;
		// The two spawn points are 0.5 apart, close enough for A's strike to reach B. The colours
		// differ so the players are not on the same side.
		var pareja = (a.Crear(new Vector3(-1f, -2f, 0f), false), b.Crear(new Vector3(-0.5f, -2f, 0f), false));
		Escenas.Esperar(0.5f);
		return pareja;
	}

	[Fact]
	public void ElMismoEquipoYElInvulnerableNoSufrenElGolpe()
	{
		var (atacante, victima) = Pareja();
		victima.Jugador.Equipo = atacante.Jugador.Equipo;
		atacante.Atacar();
		Escenas.Esperar(0.5f);
		// Unity's bool conversion reads a destroyed brawler as false, so true here means the
		// victim survived.
		Assert.True(victima);

		victima.Jugador.Equipo = 7;
		// The invulnerability lasts 1 s. Waiting 0.5 s and then 1 s more puts the third strike
		// past it, so that strike kills.
		victima.invulnerable += new MivoroEstado("Prueba", 1f);
		atacante.Atacar();
		Escenas.Esperar(0.5f);
		Assert.True(victima);

		Escenas.Esperar(1f);
		atacante.Atacar();
		Escenas.Esperar(0.5f);
		Assert.False(victima);
		Sala.Cerrar();
	}

	[Fact]
	public void LaZonaMortalMataSinAtaqueAlQueCaeEnElla()
	{
		var (brawler, _) = Pareja();
		var muertes = new List<Ataque>();
		UnityAction<Ataque, ShadowBrawler> alMorir = (a, sb) => { if (sb == brawler) muertes.Add(a); };
		ShadowBrawler.AlReportarMuerte.AddListener(alMorir);
		// The brawler is teleported to (-10, -5), inside the kill zone. Its death is reported with
		// a null Ataque.
		brawler.transform.position = new Vector3(-10f, -5f, 0f);
		Escenas.Esperar(1f);
		ShadowBrawler.AlReportarMuerte.RemoveListener(alMorir);
		Assert.Equal(new Ataque[] { null }, muertes);
		Assert.False(brawler);
		Assert.True(Fantasmin.fantasmines.ContainsKey(brawler.Jugador));
		Sala.Cerrar();
	}
}
