// Time, camera, sounds, music and effects: the zoom and slow-down settings, the sounds of the stage and the dash,
// the music of each scene and world (with an intro, with layers, by id) and its players, the pools of the
// effects the brawlers spawn most, and the audio and music pools.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Recursos
{
	public static MusicPoolPlayer PrefabMusica, PrefabMusicaCapas;
	public static VfxBasico VfxPunto;

	static void ConstruirSonido()
	{
		var fuego = Sonido("Escenario", "Fuego");
		fuego.loop = true;
		fuego.volumen = 0.5f;
		fuego.mixer = MixerAmbiente;
		fuego.clips[0].length = 4f;
		var charco = Sonido("Escenario", "Charco");
		charco.volumen = 0.6f;
		charco.randomPitch = true;
		charco.pitchMin = 0.9f;
		charco.pitchMax = 1.1f;
		var campana = Sonido("Escenario", "Campana");
		campana.clips[0].length = 1.5f;
		Audios.audios = Audios.audios.Concat(new[] { Sonido("Personaje", "Dash"), charco, fuego, Sonido("Escenario", "Puerta"), campana }).ToArray();

		PrefabMusica = Reproductor("MusicPoolPlayer", 1f);
		PrefabMusicaCapas = Reproductor("MusicPoolPlayer Capas", 2f);
		var menu = Pista("Menu");
		menu.clipIntro = new AudioClip { name = "Menu Intro", length = 2f };
		var capas = Pista("Precombate", "Precombate Tambores");
		capas.layered = true;
		capas.clips[1].umbral = 0.5f;
		var puntaje = Pista("Puntaje");
		puntaje.volumen = 0.6f;
		Musica.musicas = new[]
		{
			MusicaDe("menu", menu, null, Portada, MenuVersus, JoinRoom, MenuSolo, Opciones, Creditos),
			MusicaDe("precombate", capas, null, Precombate),
			MusicaDe("bosque", Pista("Bosque"), "bosque"),
			MusicaDe("templo", Pista("Templo"), "templo"),
			MusicaDe("volcan", Pista("Volcan"), "volcan"),
			MusicaDe("puntaje", puntaje, null, Puntaje, Resultados),
			MusicaDe("showdown", Pista("Showdown"), null),
			MusicaDe("escenario", Pista("Escenario"), null, Escenas.Escenario),
		};
		Musica.musicas[1].player = PrefabMusicaCapas;

		// The jump, landing and death effects come from pools; a sprite takes their colour.
		var efectos = PrefabShadowBrawler.GetComponent<EfectosJugador>();
		VfxPunto = Vfx("Punto");
		foreach (var vfx in new[] { efectos.efectoSaltar, efectos.efectoAterrizar, VfxMuerte, VfxPunto })
		{
			vfx.pool = 4;
			vfx.gameObject.AddComponent<SpriteRenderer>();
		}
	}

	// What Boot's configuration holds of these, and the pools that play every sound and track.
	public static void ConfigurarSonido(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.musicPlayerDefault = PrefabMusica;
		configuracion.timeManagerConf = new ConfiguracionShadowBrawlers.ConfigTimeManager { slowDownSFX = 0.5f, slowDownMusic = 0.25f };
		configuracion.zoomDefault = new ConfiguracionZoomManager
		{
			factorZoom = 2f,
			tiempoEntrada = 0.15f,
			advanced = new ConfiguracionZoomManager.ConfigZoomAvanzada { velocidadAjusteZoom = 5f, velocidadZoomOut = 5f, velocidadMovimiento = 22f },
		};
		new GameObject("AudioPool").AddComponent<AudioPool>();
		new GameObject("MusicPool").AddComponent<MusicPool>();
	}

	static MusicPoolPlayer Reproductor(string nombre, float fade)
	{
		var player = EngineHost.NuevoPrefab(nombre).AddComponent<MusicPoolPlayer>();
		player.tiempoFade = fade;
		return player;
	}

	// A track: one looping clip, or one a layer, the first from the start.
	static MusicaMivoro Pista(params string[] clips)
	{
		return new MusicaMivoro
		{
			volumen = 0.8f,
			clips = clips.Select(c => new MusicaMivoroClip { clip = new AudioClip { name = c, length = 30f } }).ToArray(),
		};
	}

	// The music of the given scenes, or of the levels of a world, known by its id.
	static MusicaEscena MusicaDe(string id, MusicaMivoro musica, string mundo, params string[] escenas)
	{
		var m = new MusicaEscena { id = id, musica = musica, escenas = escenas };
		Campo(m, "mundos", mundo == null ? new List<string>() : new List<string> { mundo });
		return m;
	}
}
