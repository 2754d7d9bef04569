using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Juego")]
public class ArranqueTests
{
	readonly JuegoIniciado juego;

	public ArranqueTests(JuegoIniciado juego)
	{
		this.juego = juego;
	}

	[Fact]
	public void ElArranqueRegistraLosControlesDespiertaLosObjetosYLeeLaConfiguracionGuardada()
	{
		// The keyboard and pad types registered before the first scene, so Controles.Init made one of each.
		Assert.Equal(1 + Escenas.Jugadores.Length, Controles.Todos.Count);
		Assert.Single(Controles.Todos.OfType<InputTeclado>());
		Assert.Equal(Enumerable.Range(0, Escenas.Jugadores.Length),
			Controles.Todos.OfType<InputRewiredPad>().Select(c => c.Player.id).OrderBy(id => id));

		// The music and ambient volumes saved in the earlier run reach their mixers.
		Assert.True(Recursos.MixerMusica.audioMixer.GetFloat("Volumen", out float db));
		Assert.Equal(20f * Mathf.Log(JuegoIniciado.VolumenMusicaGuardado), db, 3);
		// The fixture reads this once, right after the boot; null means the mixer's GetFloat
		// failed then.
		Assert.NotNull(juego.AmbienteTrasArranque);
		Assert.Equal(20f * Mathf.Log(JuegoIniciado.VolumenAmbienteGuardado), juego.AmbienteTrasArranque.Value, 3);
	}
}
