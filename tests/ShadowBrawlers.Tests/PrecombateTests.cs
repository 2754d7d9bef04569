using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The warm-up: labelled brawlers that come back when they die, the bell, and the "disable warm-up?" question.
[Collection("Juego")]
public class PrecombateTests
{
	/// <summary>
	/// The three saved warm-up keys that these tests change.
	/// </summary>
	static readonly string[] Claves = { "CantidadPrecombate_PlayerPref", "PrecombatePreguntado_PlayerPref", "PrecombateDeshabilitado_PlayerPref" };

	// The saved warm-up keys as they were, to put back at the end.
	static int?[] Guardar()
	{
		// A null marks a missing key, so Restaurar deletes it instead of writing a value.
		return Claves.Select(c => PlayerPrefs.HasKey(c) ? PlayerPrefs.GetInt(c) : (int?)null).ToArray();
	}

	static void Restaurar(int?[] valores)
	{
		for (int i = 0; i < Claves.Length; i++)
			if (valores[i].HasValue) PlayerPrefs.SetInt(Claves[i], valores[i].Value);
			else PlayerPrefs.DeleteKey(Claves[i]);
	}

	// The keyboard and pad 1 join, ready, and start goes on to the warm-up with the given count of warm-ups saved.
	static int AlPrecombate(int cantidad, out Jugador teclado, out Jugador pad)
	{
		// Fixes the count, and clears the asked and disabled flags, so the warm-up comes and
		// nothing is asked before it.
		ConfiguracionShadowBrawlers.CantidadPrecombate = cantidad;
		ConfiguracionShadowBrawlers.PrecombatePreguntado = false;
		ConfiguracionShadowBrawlers.PrecombateDeshabilitado = false;
		Sala.Abrir();
		teclado = Sala.TecladoListo();
		pad = Sala.PadListo(1, out int idPad);
		// With both ready, start in the join room goes on to the warm-up.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.Precombate, SceneManager.GetActiveScene().path);
		return idPad;
	}

	static void EmpezoLaPartida()
	{
		Assert.Equal(1, Partida.Actual.NumeroDeRonda);
		// The match must start in a level of the first two worlds.
		var niveles = Recursos.Mundos[0].niveles.Concat(Recursos.Mundos[1].niveles);
		Assert.Contains(SceneManager.GetActiveScene().path, niveles);
	}

	[Fact]
	public void LosBrawlersRevivenTocanLaCampanaYEmpiezaLaPartida()
	{
		var prefs = Guardar();
		int idPad = AlPrecombate(0, out var teclado, out var pad);
		Escenas.Esperar(1f);
		var textos = Object.FindObjectsOfType<Text>().Where(t => t.enabled).ToList();
		// Each brawler's enabled label names its player, in join order.
		Assert.Equal("Jugador 1", textos.Single(t => t.GetComponentInParent<ShadowBrawler>() == Sala.Brawler(teclado)).text);
		Assert.Equal("Jugador 2", textos.Single(t => t.GetComponentInParent<ShadowBrawler>() == Sala.Brawler(pad)).text);

		// The pad's brawler runs left into the pit: it dies and its ghost brings a new one back.
		var primero = Sala.Brawler(pad);
		// The pad runs left for four seconds, into the pit.
		ReInput.Anfitrion.Accion(1, InputActions.Run, -1f);
		Escenas.Esperar(4f);
		ReInput.Anfitrion.Accion(1, InputActions.Run, 0f);
		Escenas.Esperar(1.5f);
		// A destroyed brawler compares as false.
		Assert.False(primero);
		Escenas.Esperar(5f);
		Assert.True(Sala.Brawler(pad));
		// Entering the warm-up counted one: 0 became 1.
		Assert.Equal(1, ConfiguracionShadowBrawlers.CantidadPrecombate);

		// Both run to the bell on the right wall; each one that strikes it goes, and with both gone the match starts.
		Input.EstablecerTecla(KeyCode.D, true);
		ReInput.Anfitrion.Accion(1, InputActions.Run, 1f);
		Escenas.Esperar(5f);
		Input.EstablecerTecla(KeyCode.D, false);
		ReInput.Anfitrion.Accion(1, InputActions.Run, 0f);
		// J strikes the bell. The keyboard's brawler goes, but the round stays at 0 while one
		// brawler is left.
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.3f);
		Assert.False(Sala.Brawler(teclado));
		Assert.True(Sala.Brawler(pad));
		Assert.Equal(0, Partida.Actual.NumeroDeRonda);
		// The pad strikes with Attack; with both gone, the match starts within three seconds.
		Sala.Pad(1, InputActions.Attack);
		Escenas.Esperar(0.3f);
		Assert.False(Sala.Brawler(pad));
		Escenas.Esperar(3f);
		EmpezoLaPartida();
		Restaurar(prefs);
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void TrasSeisPrecombatesPreguntaConElTiempoParadoYOkLoDeshabilitaYEmpieza()
	{
		var prefs = Guardar();
		// Five warm-ups counted: no question, the brawlers come and the count goes on to six.
		int idPad = AlPrecombate(5, out var teclado, out _);
		Escenas.Esperar(1f);
		Assert.Null(Object.FindObjectOfType<MenuQuitarPrecombate>());
		Assert.True(Sala.Brawler(teclado));
		Assert.Equal(6, ConfiguracionShadowBrawlers.CantidadPrecombate);

		// The next warm-up asks first, with time frozen and no brawlers yet; OK turns it off and starts the match.
		Partida.Restart();
		Escenas.Esperar(3f);
		Assert.Equal(Recursos.Precombate, SceneManager.GetActiveScene().path);
		Assert.NotNull(Object.FindObjectOfType<MenuQuitarPrecombate>());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Sala.Brawler(teclado));
		// The asked flag is set as soon as the question shows.
		Assert.True(ConfiguracionShadowBrawlers.PrecombatePreguntado);
		// Return accepts OK.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(3f);
		Assert.True(ConfiguracionShadowBrawlers.PrecombateDeshabilitado);
		Assert.Equal(1f, Time.timeScale);
		EmpezoLaPartida();
		Restaurar(prefs);
		Sala.Cerrar(idPad);
	}
}
