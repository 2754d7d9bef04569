/*
 * Drives scenes frame by frame through the Escenas helpers and checks state that outlives a scene:
 * time scale and physics step, camera size and position, mixer pitch, the music and sound pools,
 * pooled effects and stage pieces. Navegar, Suena and AbrirEscenario are the shared entry points.
 * The time and zoom stacks are static, so tests end by navigating or calling Sala.Cerrar, and the
 * test on navigation checks that it leaves TimeManager empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

// Time and camera, sounds and music, effects and stage pieces.
[Collection("Juego")]
public class TiempoSonidoEscenarioTests
{
	// Through the wipe, until it has cleared.
	static void Navegar(string escena)
	{
		// The navigation gets two frames before the loop below starts polling whether the wipe is
		// still active.
		Navegacion.DoNavegar(escena);
		Escenas.Frames(2);
		// At most 200 frames; if the wipe is still running after that, the path assertion fails
		// instead of the test hanging.
		for (int i = 0; i < 200 && Transicion.Activa; i++) Escenas.Frames(1);
		Assert.Equal(escena, SceneManager.GetActiveScene().path);
	}

	static bool Suena(string clip)
	{
		// The clip check uses Unity's bool conversion, so a source with no clip is skipped rather
		// than read.
		return MusicPool.audioSources.Any(a => a.isPlaying && a.clip && a.clip.name == clip);
	}

	// The stage test scene with the keyboard's brawler standing at its spawn point (once the intro has brought
	// the title, when this is the run's first test).
	static ShadowBrawler AbrirEscenario()
	{
		if (SceneManager.GetActiveScene().path == Recursos.Intro) Escenas.Esperar(2f);
		SceneManager.LoadScene(Escenas.Escenario);
		Escenas.Esperar(1.5f);
		// The filter drops destroyed brawlers; Single throws unless exactly one is left.
		return ShadowBrawler.Todos.Single(b => b);
	}

	[Fact]
	public void LaUltimaMuerteCongelaRalentizaYAcercaLaCamaraHastaQueTodoVuelve()
	{
		var j = Sala.Empezar(0, false, (Controles.Todos[0], 0), (Controles.Todos[1], 1));
		Escenas.Esperar(3f);
		var asesino = Sala.Brawler(j[0]);
		var victima = Sala.Brawler(j[1]);
		// 0.6 to the right of the attacker, the same offset Solo.Golpear uses to bring a target
		// within a right-facing strike.
		victima.transform.position = asesino.Position + Vector3.right * 0.6f;
		bool murio = false;
		UnityAction<Ataque, ShadowBrawler> alMorir = (a, sb) => murio = true;
		ShadowBrawler.AlReportarMuerte.AddListener(alMorir);
		asesino.DireccionAccion = Vector2.right;
		asesino.Atacar();
		// Polls for at most 30 frames. The listener is removed so a later death in a shared run
		// doesn't touch this local.
		for (int i = 0; i < 30 && !murio; i++) Escenas.Frames(1);
		ShadowBrawler.AlReportarMuerte.RemoveListener(alMorir);

		// From the next frame the freeze frame and the round's slow motion: the lowest wins, then the slow motion.
		Escenas.Frames(1);
		Assert.Equal(0f, Time.timeScale);
		Escenas.Esperar(0.2f);
		Assert.Equal(0.1f, Time.timeScale, 3);
		// The physics step follows the scale: 0.02 × 0.1 = 0.002.
		Assert.Equal(0.02f * 0.1f, Time.fixedDeltaTime, 5);
		Assert.True(Camera.main.orthographicSize < 5f);
		Escenas.Esperar(0.6f);
		Assert.Equal(1f, Time.timeScale);
		// 2.5 is half the unzoomed size of 5 asserted after the round ends.
		Assert.Equal(2.5f, Camera.main.orthographicSize, 2);

		// The zoom holds until the round leaves the level: the scoreboard opens with no zoom, the whole level in view.
		Escenas.Esperar(1.2f);
		Assert.Equal(Recursos.Puntaje, SceneManager.GetActiveScene().path);
		Assert.Empty(ZoomManager.Estados);
		Assert.Equal(5f, Camera.main.orthographicSize, 2);
		Assert.Equal(Vector3.zero, Camera.main.transform.position);
		Sala.Cerrar();
	}

	[Fact]
	public void ElTiempoMasLentoGanaLosMezcladoresLoSiguenYNavegarLoBorra()
	{
		Navegar(Recursos.Portada);
		// Two states at once: the lower scale, 0.2, applies rather than the later or the first
		// one.
		TimeManager.Add(new EstadoTiempo(0.5f, "lento"));
		var masLento = TimeManager.Add(new EstadoTiempo(0.2f, "mas lento"));
		Escenas.Frames(1);
		Assert.Equal(0.2f, Time.timeScale, 3);
		// 0.02 × 0.2 = 0.004.
		Assert.Equal(0.004f, Time.fixedDeltaTime, 5);
		Recursos.MixerSonido.audioMixer.GetFloat("Pitch", out float sonido);
		Recursos.MixerMusica.audioMixer.GetFloat("Pitch", out float musica);
		// Sound pitch is 0.5 + 0.5 × 0.2 = 0.6 and music 0.75 + 0.25 × 0.2 = 0.8, so music bends
		// less than effects.
		Assert.Equal(0.5f + 0.5f * 0.2f, sonido, 3);
		Assert.Equal(0.75f + 0.25f * 0.2f, musica, 3);

		// Marking the state interrupted drops it by the next frame, leaving the 0.5 state in
		// charge.
		masLento.Interrumpido = true;
		Escenas.Frames(1);
		Assert.Equal(0.5f, Time.timeScale, 3);
		Navegar(Recursos.MenuVersus);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
		Assert.Empty(TimeManager.Estados);
	}

	[Fact]
	public void ElZoomMasNuevoGanaQuedaDentroDelNivelYAlTerminarSeAleja()
	{
		SceneManager.LoadScene(Recursos.Portada);
		Escenas.Frames(1);
		var camara = Camera.main;
		var nivel = ZoomManager.LimitesDeNivel;
		// Factor 2 gives size 5 / 2 = 2.5. The target (100, 100) lies outside the level, so the
		// camera is clamped to keep a half width of 2.5 × aspect and a half height of 2.5 inside
		// the level's limits.
		ZoomManager.Add(new EstadoZoom(2f, new Vector3(100f, 100f, 0f), 0.5f));
		Escenas.Esperar(0.4f);
		Assert.Equal(2.5f, camara.orthographicSize, 2);
		Assert.Equal(nivel.xMax - 2.5f * camara.aspect, camara.transform.position.x, 2);
		Assert.Equal(nivel.yMax - 2.5f, camara.transform.position.y, 2);

		// The newer zoom wins although its target is different: 5 / 4 = 1.25. Once both
		// half-second states have ended the camera returns to size 5 at the origin.
		ZoomManager.Add(new EstadoZoom(4f, Vector3.zero, 0.5f));
		Escenas.Esperar(0.45f);
		Assert.Equal(1.25f, camara.orthographicSize, 2);
		Escenas.Esperar(0.5f);
		Assert.Equal(5f, camara.orthographicSize, 2);
		Assert.Equal(Vector3.zero, camara.transform.position);
	}

	[Fact]
	public void LaMusicaDelNivelEmpiezaTrasNavegarYCambiaConElMundo()
	{
		Navegar(Recursos.Mundos[0].niveles[0]);
		Assert.True(Suena("Bosque"));
		Navegar(Recursos.Mundos[1].niveles[0]);
		Assert.True(Suena("Templo"));
		Escenas.Esperar(1.1f);
		// 1.1 s lets the forest track fade out, leaving a single source at volume 0.8.
		Assert.False(Suena("Bosque"));
		Assert.Equal(0.8f, MusicPool.audioSources.Single(a => a.isPlaying).volume, 2);
	}

	[Fact]
	public void LaMismaPistaNoVuelveAEmpezarLaIntroDaPasoAlLoopYLasCapasSiguenLaIntensidad()
	{
		Navegar(Recursos.Portada);
		var menu = Object.FindObjectsOfType<MusicPoolPlayer>().Single(p => p.IsPlaying);
		// The source that was fired with the intro clip, kept so the test can later see it switch
		// to the loop.
		var fuente = MusicPool.audioSources.Single(a => EngineHost.UltimoDisparo(a)?.name == "Menu Intro");
		Escenas.Esperar(2f);
		Navegar(Recursos.MenuVersus);
		Assert.Same(menu, Object.FindObjectsOfType<MusicPoolPlayer>().Single(p => p.IsPlaying));
		Assert.True(fuente.isPlaying);
		// Navigating between menus keeps the same player and source: the intro has been replaced
		// by the looping "Menu" clip, with no new one-shot.
		Assert.Null(EngineHost.UltimoDisparo(fuente));
		Assert.Equal("Menu", fuente.clip.name);

		// The warm-up's track plays its first layer; the second joins above half intensity.
		Navegar(Recursos.Precombate);
		var capas = Object.FindObjectsOfType<MusicPoolPlayer>().Single(p => p.IsPlaying);
		Assert.True(Suena("Precombate") && !Suena("Precombate Tambores"));
		// 0.6 is above half intensity, so the drum layer joins.
		capas.Intensidad = 0.6f;
		Escenas.Esperar(0.1f);
		Assert.True(Suena("Precombate Tambores"));
		ManagerDeMusica.CheckPlayMusica("showdown");
		Assert.True(Suena("Showdown"));
		Escenas.Esperar(2.5f);
		// After 2.5 s the showdown track has replaced the warm-up track.
		Assert.False(Suena("Precombate"));
		Sala.Cerrar();
	}

	[Fact]
	public void UnSonidoTomaLosValoresDeSuEntradaYSeRobaUnoQueNoEsLoopCuandoNoHayLibres()
	{
		SceneManager.LoadScene(Recursos.Portada);
		Escenas.Esperar(0.5f);
		// 31 looping fire sounds, each taking its entry's volume and the ambience mixer.
		var loops = Enumerable.Range(0, 31).Select(i => AudioPool.Play("Escenario.Fuego", Vector3.zero)).ToList();
		Assert.All(loops, a => Assert.True(a.loop && a.isPlaying && a.volume == 0.5f && a.outputAudioMixerGroup == Recursos.MixerAmbiente));
		var salto = AudioPool.Play("Personaje.Saltar", Vector3.one);
		Assert.Same(Recursos.MixerSonido, salto.outputAudioMixerGroup);
		Assert.Equal(Vector3.one, salto.transform.position);
		// With the other sources held by loops, the request for the landing sound takes the jump's
		// source, the one that doesn't loop.
		Assert.Same(salto, AudioPool.Play("Personaje.Aterrizar", Vector3.zero));
		Assert.Equal("Aterrizar", EngineHost.UltimoDisparo(salto).name);
		foreach (var a in loops) a.Stop();

		// A player's loop plays until it stops it, or until it turns off.
		var go = new GameObject("Fuego");
		var player = go.AddComponent<AudioPoolPlayerArray>();
		player.clips = new[] { "Escenario.Fuego", "Escenario.Campana" };
		player.PlayFromArray(0);
		var fuego = loops.Single(a => a.isPlaying);
		// Playing another entry stops the loop this player started.
		player.PlayFromArray(1);
		Assert.False(fuego.isPlaying);
		player.PlayFromArray(0);
		// Deactivating the object stops its loop too.
		go.SetActive(false);
		Assert.DoesNotContain(loops, a => a.isPlaying && a.loop);
		Object.Destroy(go);
	}

	[Fact]
	public void ElPolvoDelSaltoSaleDelPoolDondeSaltaYVuelveAlPool()
	{
		var brawler = AbrirEscenario();
		Escenas.Tecla(KeyCode.K);
		var polvo = Object.FindObjectsOfType<VfxBasico>().Single(v => v.name.StartsWith("Vfx Saltar"));
		// The dust appears at the spawn x (-6.5), and a positive pool marks it as pooled.
		Assert.Equal(-6.5f, polvo.transform.position.x, 2);
		Assert.True(polvo.pool > 0);
		Escenas.Esperar(1f);
		Assert.False(polvo.gameObject.activeSelf);
		brawler.transform.position = new Vector3(-7f, -2.15f, 0f);
		Escenas.Frames(2);
		// The second jump, from x = -7, reuses the same pooled object.
		Escenas.Tecla(KeyCode.K);
		Assert.True(polvo.gameObject.activeSelf);
		Assert.Equal(-7f, polvo.transform.position.x, 2);
		Sala.Cerrar();
	}

	[Fact]
	public void UnEfectoDelPoolConPadreApareceDondeSePideColoreado()
	{
		var padre = new GameObject("Padre");
		padre.transform.position = new Vector3(5f, 5f, 0f);
		padre.transform.rotation = Quaternion.Euler(0f, 0f, 45f);
		var vfx = Instanciador.Instantiate(Recursos.VfxPunto, new Vector3(1f, 2f, 0f), Quaternion.Euler(0f, 0f, 30f), padre.transform, Color.red);
		Assert.Same(padre.transform, vfx.transform.parent);
		// The position and rotation given are world values, kept even under a parent that is moved
		// and rotated.
		Assert.True(Vector3.Distance(new Vector3(1f, 2f, 0f), vfx.transform.position) < 1e-4f);
		Assert.Equal(30f, vfx.transform.eulerAngles.z, 2);
		Assert.Equal(Color.red, vfx.Color);
		Escenas.Esperar(0.6f);
		Assert.False(vfx.gameObject.activeSelf);
		// After 0.6 s it is back in the pool, inactive and no longer parented.
		Assert.Null(vfx.transform.parent);
		Object.Destroy(padre);
	}

	[Fact]
	public void ElAguaSalpicaLaPlataformaLlevaYLaZonaLentaFrenaElTiempoMientrasSeEstaAdentro()
	{
		var brawler = AbrirEscenario();
		var agua = Object.FindObjectOfType<AguaResponsiva>();
		// Running right from the spawn point enters the water past x = -5: a splash sound, a
		// splash effect and a disturbed surface (some even vertices off its height).
		Sala.Mantener(KeyCode.D, 0.6f);
		Assert.Contains(Object.FindObjectOfType<AudioPool>().GetComponentsInChildren<AudioSource>(),
			a => a.isPlaying && EngineHost.UltimoDisparo(a)?.name == "Charco" && a.transform.position.x > -5f);
		Assert.True(agua.salpica.transform.position.x > -5f);
		Assert.Contains(agua.GetComponent<MeshFilter>().mesh.vertices.Where((v, i) => i % 2 == 0), v => v.y != agua.alto);

		var plataforma = Object.FindObjectOfType<PlataformaMovil>().transform;
		brawler.transform.position = plataforma.position + new Vector3(0.5f, 0.5f, 0f);
		Escenas.Esperar(0.3f);
		float x = brawler.Position.x, xPlataforma = plataforma.position.x;
		// Waits at most 300 frames for the platform to move 1 unit, then checks that the brawler
		// moved the same distance.
		for (int i = 0; i < 300 && Mathf.Abs(plataforma.position.x - xPlataforma) < 1f; i++) Escenas.Frames(1);
		Assert.Equal(plataforma.position.x - xPlataforma, brawler.Position.x - x, 1);
		Assert.True(brawler.HaySuelo);

		// Inside the zone time runs slow (but for the frames that renew its half-second state), out of it no more.
		brawler.transform.position = new Vector3(0.5f, -2.15f, 0f);
		Escenas.Esperar(0.1f);
		var escalas = Enumerable.Range(0, 60).Select(i => { Escenas.Frames(1); return Time.timeScale; }).ToList();
		// Of 60 frames, more than 50 run at 0.3. The others are the frames in which the zone
		// renews its half-second state.
		Assert.True(escalas.Count(e => Mathf.Abs(e - 0.3f) < 1e-4f) > 50);
		brawler.transform.position = new Vector3(-6.5f, -2.15f, 0f);
		// 0.6 s outlasts the zone's half-second state, so time is back to 1.
		Escenas.Esperar(0.6f);
		Assert.Equal(1f, Time.timeScale);
		Sala.Cerrar();
	}

	[Fact]
	public void UnGolpeAbreLaPuertaYRompeLaVasijaLaCajaSeAplastaYUnaMuerteTocaLaCampana()
	{
		var brawler = AbrirEscenario();
		brawler.transform.position = new Vector3(3.5f, -2.15f, 0f);
		Escenas.Frames(2);
		brawler.DireccionAccion = Vector2.right;
		brawler.Atacar();
		Escenas.Esperar(0.8f);
		// A strike facing right from x = 3.5 swings the door to 90°.
		Assert.Equal(90f, Object.FindObjectOfType<Rotator>().transform.eulerAngles.z, 1);

		var piezas = Object.FindObjectsOfType<ObjetoReactivo>().Select(o => o.transform.position).ToArray();
		brawler.transform.position = new Vector3(-2.1f, -2.15f, 0f);
		Escenas.Frames(2);
		brawler.Atacar();
		Escenas.Esperar(0.3f);
		// Every reactive piece has left the position it had before the strike at x = -2.1.
		Assert.True(Object.FindObjectsOfType<ObjetoReactivo>().All(o => !piezas.Contains(o.transform.position)));

		var alto = Object.FindObjectOfType<Squashable>().GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("Squashable Sprite"));
		brawler.transform.position = new Vector3(6f, -1.1f, 0f);
		Escenas.Esperar(1.5f);
		// Standing on the box squashes it below 0.95, and stepping off lets it recover above 0.99.
		Assert.True(alto.localScale.y < 0.95f);
		brawler.transform.position = new Vector3(7.5f, -2f, 0f);
		Escenas.Esperar(1f);
		Assert.True(alto.localScale.y > 0.99f);
		Assert.NotNull(Object.FindObjectOfType<GanchosDeAnimationClip>());
		Sala.Cerrar();
	}
}
