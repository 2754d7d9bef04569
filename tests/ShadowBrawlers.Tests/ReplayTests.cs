using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Replay = InstantReplay.InstantReplay;

// The instant replay: a round's kill marked and played again at its end, the replay menu's skip, slow and
// rewind.
[Collection("Juego")]
public class ReplayTests
{
	// With the replay on (the versus set-up's option) the keyboard's brawler strikes the pad's down (J), the last of
	// the other team: the round ends.
	static (int idPad, GameObject victima) RondaConMuerte()
	{
		// The round comes with the replay on.
		var (t, p, idPad) = PausaTests.Ronda(true);
		// The replay is enabled while the round plays. Momento waits for it to be disabled while
		// the kill's zoom runs.
		Assert.True(Replay.Activa.enabled);
		var a = Sala.Brawler(t);
		var v = Sala.Brawler(p);
		v.transform.position = a.Position + Vector3.right * 0.6f;
		a.DireccionAccion = Vector2.right;
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.2f);
		return (idPad, v.gameObject);
	}

	// Waits (up to 4 s) for the replay to play the kill: its zoom on the victim.
	static EstadoZoom Momento(GameObject victima)
	{
		// 240 frames, one at a time.
		for (int i = 0; i < 240; i++, Escenas.Frames(1))
		{
			var zoom = ZoomManager.Estados.FirstOrDefault(z => !z.Interrumpido && z.Identificador == "Muerte en deathmatch");
			// Returns null when the zoom is not seen within those frames.
			if (zoom != null && Replay.Activa && !Replay.Activa.enabled) return zoom;
		}
		return null;
	}

	static void Cerrar(int idPad)
	{
		// Ronda(true) turned the replay on, so it is turned off before closing.
		ConfiguracionShadowBrawlers.ReplayActivo = false;
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void UnaRondaConReplayReproduceSuMuerteMarcadaYSigueAlPuntaje()
	{
		// The kill logs no error (the engine's log is the standard output).
		var salida = System.Console.Out;
		var registro = new StringWriter();
		System.Console.SetOut(registro);
		var (idPad, victima) = RondaConMuerte();
		// Straight after the blow, the victim is inactive.
		Assert.False(victima.activeSelf);
		var momento = Momento(victima);
		// The output is restored before any assert, so a failure cannot leave it captured.
		System.Console.SetOut(salida);
		Assert.DoesNotContain("[Error]", registro.ToString());
		Assert.Same(victima.transform, momento.ObjetivoFoco);
		Assert.NotNull(Object.FindObjectOfType<MenuReplay>());
		// Game time stays frozen while the replay plays.
		Assert.Equal(0f, Time.timeScale);
		// The struck brawler stands again, as it did before the blow.
		Assert.True(victima.activeSelf);
		Escenas.Esperar(4f);
		Assert.Equal(Recursos.Puntaje, SceneManager.GetActiveScene().path);
		Cerrar(idPad);
	}

	// Holding camouflage (I) slows it to 0.1, holding dash (left shift) rewinds it at -0.5, start skips it.
	[Fact]
	public void ElMenuDeReplayRalentizaRebobinaYSalta()
	{
		var (idPad, victima) = RondaConMuerte();
		Momento(victima);
		Input.EstablecerTecla(KeyCode.I, true);
		Escenas.Esperar(1f);
		Assert.Equal(0.1f, Replay.Activa.timeScaleDeReplay);
		// Held for no time, it releases after one frame, and the speed goes back to 1.
		Sala.Mantener(KeyCode.I, 0f);
		Assert.Equal(1f, Replay.Activa.timeScaleDeReplay);

		// Past the blow the victim is gone; rewinding brings it back.
		for (int i = 0; i < 180 && victima.activeSelf; i++) Escenas.Frames(1);
		Assert.False(victima.activeSelf);
		Input.EstablecerTecla(KeyCode.LeftShift, true);
		Escenas.Esperar(0.5f);
		Assert.Equal(-0.5f, Replay.Activa.timeScaleDeReplay);
		Assert.True(victima.activeSelf);
		Sala.Mantener(KeyCode.LeftShift, 0f);

		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.5f);
		Assert.Equal(Recursos.Puntaje, SceneManager.GetActiveScene().path);
		Cerrar(idPad);
	}
}
