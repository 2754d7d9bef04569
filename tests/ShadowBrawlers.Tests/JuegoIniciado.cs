using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

// The engine is one static world: the tests run one at a time, on one game started by the host's builders.
// The title's test ends the game (Quit), so its collection runs after the others.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("OrdenDeColecciones", "ShadowBrawlers.Tests")]

[CollectionDefinition("Juego")]
public class ColeccionJuego : ICollectionFixture<JuegoIniciado>
{
}

[CollectionDefinition("Juego hasta salir")]
public class ColeccionJuegoHastaSalir : ICollectionFixture<JuegoIniciado>
{
}

public class OrdenDeColecciones : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> colecciones)
	{
		// A bool key sorts false before true, so the collection whose name holds "hasta salir"
		// runs last.
		return colecciones.OrderBy(c => c.DisplayName.Contains("hasta salir"));
	}
}

public class JuegoIniciado : IDisposable
{
	// The ambient one bar below the top of its 17.
	public const float VolumenMusicaGuardado = 0.25f, VolumenAmbienteGuardado = 16f / 17f;
	/// <summary>
	/// Static: one prefs file for the whole run, shared by both fixtures.
	/// </summary>
	static readonly string prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	static bool iniciado;
	static string escenaTrasArranque;
	static float? ambienteTrasArranque;
	public string Prefs => prefs;

	// The scene the boot led to through its wipe.
	public string EscenaTrasArranque => escenaTrasArranque;

	// The ambient mixer's volume then, if the boot set it.
	public float? AmbienteTrasArranque => ambienteTrasArranque;

	// A run before this one saved the music and ambient volumes; then the game starts (once), through the boot's wipe.
	public JuegoIniciado()
	{
		// xUnit makes one fixture per collection; the static flag keeps the game from booting
		// twice.
		if (iniciado) return;
		iniciado = true;
		PlayerPrefs.UsarArchivo(Prefs);
		var valores = new ConfiguracionShadowBrawlers.ValoresConfigurablesWrapper();
		PlayerPrefs.SetFloat(valores.volumenMusica.Key, VolumenMusicaGuardado);
		PlayerPrefs.SetFloat(valores.volumenAmbiente.Key, VolumenAmbienteGuardado);
		// Saved and reopened, so the game reads these values as left by an earlier run.
		PlayerPrefs.Save();
		PlayerPrefs.UsarArchivo(Prefs);
		Steamworks.SteamAnfitrion.UsarArchivo(Prefs + ".steam");
		Escenas.Iniciar();
		escenaTrasArranque = SceneManager.GetActiveScene().path;
		// Read now, before any test can change the mixer.
		ambienteTrasArranque = Recursos.MixerAmbiente.audioMixer.GetFloat("Volumen", out float db) ? db : null;
	}

	public void Dispose()
	{
		// Both fixtures delete the same files; File.Delete does not throw when the file is already
		// gone.
		File.Delete(Prefs);
		File.Delete(Prefs + ".steam");
	}
}
