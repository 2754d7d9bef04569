using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one static world: the tests run one at a time, on one game started by the host's builders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Juego")]
public class ColeccionJuego : ICollectionFixture<JuegoIniciado>
{
}

public class JuegoIniciado : IDisposable
{
	public const float VolumenMusicaGuardado = 0.25f;
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	// A run before this one saved the music volume; then the game starts and runs its first frame.
	public JuegoIniciado()
	{
		PlayerPrefs.UsarArchivo(Prefs);
		PlayerPrefs.SetFloat(new ConfiguracionShadowBrawlers.ValoresConfigurablesWrapper().volumenMusica.Key, VolumenMusicaGuardado);
		PlayerPrefs.Save();
		PlayerPrefs.UsarArchivo(Prefs);
		Escenas.Iniciar();
		Escenas.Frames(1);
	}

	public void Dispose()
	{
		File.Delete(Prefs);
	}
}
