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
		return colecciones.OrderBy(c => c.DisplayName.Contains("hasta salir"));
	}
}

public class JuegoIniciado : IDisposable
{
	public const float VolumenMusicaGuardado = 0.25f;
	static readonly string prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	static bool iniciado;
	static string escenaTrasArranque;
	public string Prefs => prefs;

	// The scene the boot led to in the first frame.
	public string EscenaTrasArranque => escenaTrasArranque;

	// A run before this one saved the music volume; then the game starts (once) and runs its first frame.
	public JuegoIniciado()
	{
		if (iniciado) return;
		iniciado = true;
		PlayerPrefs.UsarArchivo(Prefs);
		PlayerPrefs.SetFloat(new ConfiguracionShadowBrawlers.ValoresConfigurablesWrapper().volumenMusica.Key, VolumenMusicaGuardado);
		PlayerPrefs.Save();
		PlayerPrefs.UsarArchivo(Prefs);
		Steamworks.SteamAnfitrion.UsarArchivo(Prefs + ".steam");
		Escenas.Iniciar();
		Escenas.Frames(1);
		escenaTrasArranque = SceneManager.GetActiveScene().path;
	}

	public void Dispose()
	{
		File.Delete(Prefs);
		File.Delete(Prefs + ".steam");
	}
}
