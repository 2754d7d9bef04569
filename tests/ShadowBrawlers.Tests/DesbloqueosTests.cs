using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The world bell, the skin capsule, the unlocks at match end and the achievements Steam keeps.
// Each test starts on a fresh Steam file and leaves the locks, the stats and Steam as it found them.
[Collection("Juego")]
public class DesbloqueosTests : IDisposable
{
	/// <summary>
	/// Field initialisers run before the constructor body, so this holds the file in use before the
	/// switch and Dispose can restore it.
	/// </summary>
	readonly string steamPrevio = SteamAnfitrion.Archivo;
	/// <summary>
	/// A new random file per test: no achievement from another test is present.
	/// </summary>
	readonly string steam = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	PowerUp powerUp;

	public DesbloqueosTests()
	{
		SteamAnfitrion.UsarArchivo(steam);
	}

	public void Dispose()
	{
		Sala.Cerrar();
		ConfiguracionShadowBrawlers.ListaPowerUps.Remove(powerUp);
		// Both limits back to 60 s, since single tests lower them.
		Desbloqueatron.Q.tiempoLoseAFriend = Desbloqueatron.Q.tiempoToTheBifes = 60f;
		foreach (var mundo in Recursos.Mundos) mundo.Reset();
		Recursos.Modos[3].Reset();
		foreach (var skin in Recursos.Skins) skin.Reset();
		// ToList first: deleting keys while enumerating the live key set would change it mid-loop.
		foreach (var clave in PlayerPrefs.Valores.Keys.Where(c => c.StartsWith("Colectable.") || c.StartsWith(LogroMivoro.achPrefix)).ToList())
			PlayerPrefs.DeleteKey(clave);
		// The temp file goes before Steam is pointed back at the earlier file.
		File.Delete(steam);
		SteamAnfitrion.UsarArchivo(steamPrevio);
	}

	/// <summary>
	/// True only when the call succeeds and the achievement is set.
	/// </summary>
	static bool Logrado(string id) => SteamUserStats.GetAchievement(id, out bool logrado) && logrado;

	static void Stats(int partidas, float tiempo)
	{
		Desbloqueatron.PartidasCompletadas = partidas;
		Desbloqueatron.TiempoGameplay = tiempo;
	}

	// The keyboard against a pad's player, a Headhunters match started as the warm-up starts it (the replay off: a
	// round's end goes straight on).
	static (Jugador teclado, Jugador otro) Empezar()
	{
		// The keyboard on team 0 and the first pad on team 1.
		var j = Sala.Empezar(0, false, (Controles.Todos.OfType<InputTeclado>().First(), 0), (Controles.Todos.OfType<InputRewiredPad>().First(), 1));
		Escenas.Esperar(5f);
		return (j[0], j[1]);
	}

	// The keyboard's brawler strikes what stands at that point from just left of it.
	static void Golpear(Jugador j, Vector3 punto)
	{
		var b = Sala.Brawler(j);
		// 0.6 to the left of the point, facing right, so the strike reaches it.
		b.transform.position = punto - Vector3.right * 0.6f;
		b.DireccionAccion = Vector2.right;
		Escenas.Tecla(KeyCode.J);
	}

	// The other's brawler, brought to the floor by the centre (away from the traps beside the outer spawn points),
	// struck there by the keyboard's.
	static void Matar(Jugador j, Jugador victima)
	{
		var b = Sala.Brawler(victima);
		// A floor point near the centre, clear of the traps.
		b.transform.position = new Vector3(1.5f, -2.15f, 0f);
		Golpear(j, b.Position);
	}

	static string[] Popup()
	{
		var popup = UnityEngine.Object.FindObjectOfType<PopUpGenerico>();
		// An empty array when no popup is open, so Assert.Empty can check that all are closed.
		return popup ? new[] { popup.Titulo, popup.Subtitulo } : new string[0];
	}

	[Fact]
	public void UnaRondaOfreceLaCampanaYGolpearlaDesbloqueaElMundoYEmpiezaLaRondaEnEl()
	{
		// One match and 10 s: the least that makes the world due (9 s is not enough).
		Stats(1, 10f);
		var (teclado, _) = Empezar();
		// Single: exactly one bell in the level.
		var campana = UnityEngine.Object.FindObjectsOfType<Atacable>().Single(a => a.name == "Campana(Clone)");
		Assert.Equal(PosicionCentral.Todas[0].transform.position, campana.transform.position);

		Golpear(teclado, campana.transform.position);
		Escenas.Esperar(4f);
		Assert.False(Recursos.Mundos[2].Bloqueado);
		Assert.True(Recursos.Mundos[2].Habilitado);
		Assert.Equal(0, PlayerPrefs.GetInt("Mundo.bloqueado.volcan", 1));
		Assert.Contains(SceneManager.GetActiveScene().path, Recursos.Mundos[2].niveles);
		Assert.Equal(new[] { "New world", "Volcano" }, Popup());
		Assert.True(Logrado("MundoVolcan"));
	}

	[Fact]
	public void UnaMuerteDesbloqueaFirstBloodQueSteamGuardaYLaCorridaSiguienteVe()
	{
		var (teclado, otro) = Empezar();
		Matar(teclado, otro);
		Escenas.Esperar(0.5f);
		Assert.Null(Sala.Brawler(otro));
		Assert.True(Logrado("FirstBlood"));
		Assert.True(Achievements.IsUnlocked("FirstBlood"));

		// The next run reads the file; Steam's stats callback tells the game what was earned.
		PlayerPrefs.DeleteKey(LogroMivoro.achPrefix + "FirstBlood");
		// Reopening the same file, as the next run would.
		SteamAnfitrion.UsarArchivo(steam);
		SteamUserStats.RequestCurrentStats();
		// Two frames for the stats callback to arrive.
		Escenas.Frames(2);
		Assert.True(Logrado("FirstBlood"));
		Assert.True(Achievements.IsUnlocked("FirstBlood"));
	}

	[Fact]
	public void ElMundoBloqueadoSeOfreceConSusPartidasYSuTiempoOForzadoUnaVez()
	{
		// Zero matches is not enough, whatever the time played.
		Stats(0, 60f);
		Assert.Null(Desbloqueatron.MundoDesbloqueable);
		Stats(1, 9f);
		Assert.Null(Desbloqueatron.MundoDesbloqueable);
		Stats(1, 10f);
		Assert.Same(Recursos.Mundos[2], Desbloqueatron.MundoDesbloqueable);

		Stats(0, 0f);
		Desbloqueatron.forzarDesbloquearMundo = true;
		// Forcing offers it once; the second read finds the flag spent.
		Assert.Same(Recursos.Mundos[2], Desbloqueatron.MundoDesbloqueable);
		Assert.Null(Desbloqueatron.MundoDesbloqueable);

		Recursos.Mundos[2].Bloqueado = false;
		// An unlocked world is never offered again, even with the stats met.
		Stats(1, 10f);
		Assert.Null(Desbloqueatron.MundoDesbloqueable);
	}

	[Fact]
	public void LaCapsulaDelSkinDelMundoLoDaConSuArmaYSusPopups()
	{
		// Only the forest: its samurai is due after 5 s played there (or when forced).
		Recursos.Mundos[1].Habilitado = false;
		// 6 s is past the 5 s due time.
		PlayerPrefs.SetFloat("Mundo.Tiempo.bosque", 6f);
		var (teclado, _) = Empezar();
		var capsula = UnityEngine.Object.FindObjectOfType<CapsulaSkin>();
		Assert.NotNull(capsula);
		var samurai = Recursos.Skins.Single(s => s.id == "samurai");
		Assert.Same(samurai, Desbloqueatron.SkinDesbloqueable);
		// Exactly 5 s is not enough: the time must be past it.
		PlayerPrefs.SetFloat("Mundo.Tiempo.bosque", 5f);
		Assert.Null(Desbloqueatron.SkinDesbloqueable);
		Desbloqueatron.forzarDesbloquearSkin = true;
		Assert.Same(samurai, Desbloqueatron.SkinDesbloqueable);
		Assert.Null(Desbloqueatron.SkinDesbloqueable);

		// Struck: the brawler rises, comes back as a samurai with the nodachi; the skin's popup, then the weapon's.
		Golpear(teclado, capsula.transform.position);
		Escenas.Esperar(3f);
		Assert.Equal(new[] { "New brawler", "Samurai" }, Popup());
		Assert.Same(samurai, teclado.Skin);
		Assert.Equal("nodachi", Sala.Brawler(teclado).Arma.Id);
		Assert.False(samurai.Bloqueado);
		Assert.True(Logrado("SkinSamurai"));
		// Return closes the skin's popup; three frames for the weapon's to open.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Frames(3);
		Assert.Equal(new[] { "New weapon", "Nodachi" }, Popup());
		Assert.False(Recursos.Nodachi.Bloqueado);
		Assert.True(Logrado("ArmaNodachi"));
		Escenas.Tecla(KeyCode.Return);
		Escenas.Frames(3);
		Assert.Empty(Popup());
	}

	[Fact]
	public void AlCerrarLosResultadosSeDesbloqueanLosPowerUpsYLuegoElModoQueElMenuVersusElige()
	{
		// The host's power-ups are all unlocked from the start: one more, locked, due after two matches.
		powerUp = EngineHost.NuevoPrefab("PowerUpPrueba").AddComponent<PowerUp>();
		Recursos.Campo(powerUp, "id", "prueba");
		powerUp.Nombre = "Prueba";
		powerUp.bloqueadoPorDefecto = true;
		// Due after two completed matches.
		powerUp.partidasDesbloqueo = 2;
		powerUp.popUpDesbloqueo = Recursos.PopUpPowerUp;
		ConfiguracionShadowBrawlers.ListaPowerUps.Add(powerUp);

		// The second match completed: the kill that reaches the winning score.
		Stats(1, 0f);
		var (teclado, otro) = Empezar();
		// 90 plus the kill's 10 reaches the winning score.
		teclado.Puntos = 90;
		Matar(teclado, otro);
		// Ten seconds for the round's end and the match's close.
		Escenas.Esperar(10f);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(1.5f);
		Assert.Equal(2, Desbloqueatron.PartidasCompletadas);
		Assert.Equal(Recursos.Resultados, SceneManager.GetActiveScene().path);

		Escenas.Tecla(KeyCode.Return);
		// The power-up's popup comes first, then the mode's.
		Assert.Equal(new[] { "New power-up", "Prueba" }, Popup());
		Assert.False(powerUp.Bloqueado);
		Escenas.Tecla(KeyCode.Return);
		Assert.Equal(new[] { "New mode", "Portaluz" }, Popup());
		Assert.False(Recursos.Modos[3].Bloqueado);
		// The mode's unlock stamps the current gameplay time.
		Assert.Equal(Desbloqueatron.TiempoGameplay, Desbloqueatron.UltimoDesbloqueoItemTiempo);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.MenuVersus, SceneManager.GetActiveScene().path);
		// The versus menu selects the mode just unlocked, index 3.
		Assert.Equal(3, MenuModoVersus.SeleccionActual);
		// No players are left once back in the menu.
		Assert.Equal(0, Jugador.Count);
	}

	[Fact]
	public void LaPortadaDaLosLogrosDeLoYaDesbloqueado()
	{
		Recursos.Skins.Single(s => s.id == "samurai").Bloqueado = false;
		Recursos.Nodachi.Bloqueado = false;
		SceneManager.LoadScene(Recursos.Portada);
		Escenas.Frames(2);
		// Items unlocked before this run get their achievements when the title loads.
		Assert.True(Logrado("SkinSamurai"));
		Assert.True(Logrado("ArmaNodachi"));
	}

	// The pause does not make a player idle ("Lose a friend"), and "To the bifes" counts the round on one clock.
	[Fact]
	public void LaPausaNoCuentaComoInactividadYLaRondaSeMideEnUnSoloReloj()
	{
		float inicio = 0f;
		// Unscaled time, so the seconds paused are counted too.
		UnityEngine.Events.UnityAction alIniciar = () => inicio = Time.unscaledTime;
		Partida.AlIniciarRonda.AddListener(alIniciar);
		var (teclado, otro) = Empezar();
		Partida.AlIniciarRonda.RemoveListener(alIniciar);

		// Paused for two seconds: the other player is idle for two seconds once the game goes on.
		Escenas.Tecla(KeyCode.Return);
		Assert.True(MenuPausa.pausado);
		// The idle limit lowered to the two seconds of the pause.
		Desbloqueatron.Q.tiempoLoseAFriend = 2f;
		Escenas.Esperar(2f);
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Esperar(0.5f);
		Assert.False(MenuPausa.pausado);
		// (Holding down, where he stands: running, he would meet the level's traps and power-ups.)
		Sala.Mantener(KeyCode.S, 2.5f);
		Assert.True(Logrado("LoseAFriend"));

		// A round a second longer than the limit, two seconds of it paused, is not quick enough.
		Desbloqueatron.Q.tiempoToTheBifes = Time.unscaledTime - inicio - 1f;
		Matar(teclado, otro);
		Escenas.Esperar(1.5f);
		// Exactly one round ended by this kill.
		Assert.Equal(1, Desbloqueatron.RondasTerminadas);
		Assert.False(Logrado("ToTheBifes"));
	}
}
