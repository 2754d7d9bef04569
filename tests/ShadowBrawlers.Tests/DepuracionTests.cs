using System.Linq;
using UnityEngine;
using Xunit;
using Replay = InstantReplay.InstantReplay;

// The developer tools that DebugerMaster keeps across the game: F2's collider overlay, F3's full replay,
// F5's bell and crystals brought to the player in a single-player level.
[Collection("Juego")]
public class DepuracionTests
{
	[Fact]
	public void F2EnUnNivelMuestraYOcultaLaVistaDeColliders()
	{
		var (_, _, idPad) = PausaTests.Ronda();
		Escenas.Tecla(KeyCode.F2);
		var vista = Object.FindObjectOfType<ShowMeColliderQA>();
		// The overlay follows the camera as its child.
		Assert.Same(Camera.main.transform, vista.transform.parent);
		// Four lines a box, each frame, for every collider on.
		int cajas = 4 * Object.FindObjectsOfType<Collider2D>().Count(c => c.enabled);
		int conVista = EngineHost.LineasDeDepuracion;
		// At least the boxes, since other debug lines may be drawn in the same frame.
		Assert.True(conVista >= cajas);

		Escenas.Tecla(KeyCode.F2);
		Assert.False(Object.FindObjectOfType<ShowMeColliderQA>());
		// Turning it off takes away at least every box's four lines.
		Assert.True(EngineHost.LineasDeDepuracion <= conVista - cajas);
		Sala.Cerrar(idPad);
	}

	// F3 while a round records: its replay plays everything recorded, without the kill's zoom.
	[Fact]
	public void F3HaceCompletoElReplayDeLaRonda()
	{
		var (t, p, idPad) = PausaTests.Ronda(true);
		Escenas.Tecla(KeyCode.F3);
		// The replay is now the full one and is kept rather than cleared on its own.
		Assert.True(Replay.Activa.FullReplay);
		Assert.False(Replay.Activa.autoLimpia);

		var a = Sala.Brawler(t);
		Sala.Brawler(p).transform.position = a.Position + Vector3.right * 0.6f;
		a.DireccionAccion = Vector2.right;
		Escenas.Tecla(KeyCode.J);
		// Bounded at 300 frames so the test can't hang if the replay never ends.
		for (int i = 0; i < 300 && Replay.Activa.enabled; i++) Escenas.Frames(1);
		Escenas.Esperar(0.5f);
		Assert.False(Replay.Activa.enabled);
		// No uninterrupted kill zoom may be left behind by the full replay.
		Assert.DoesNotContain(ZoomManager.Estados, z => !z.Interrumpido && z.Identificador == "Muerte en deathmatch");
		// The replay setting is turned back off for the tests that follow.
		ConfiguracionShadowBrawlers.ReplayActivo = false;
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void F5EnUnNivelSoloLlevaLaCampanaYLosCristalesAlJugador()
	{
		var b = Solo.Jugar(1);
		var ronda = Object.FindObjectOfType<ControlRondaSinglePlayer>();
		Assert.NotEmpty(Object.FindObjectsOfType<JaulaMonstruo>());
		Escenas.Tecla(KeyCode.F5);
		// Every cage lands exactly on the brawler, as does the bell.
		Assert.All(Object.FindObjectsOfType<JaulaMonstruo>(), j => Assert.Equal(b.Position, j.transform.position));
		Assert.Equal(b.Position, ronda.PosCampana);
		Solo.Cerrar();
	}
}
