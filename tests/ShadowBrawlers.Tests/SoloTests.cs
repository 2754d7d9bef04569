using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// Playing Solo as a user would: the title's Solo, a level of the menu, a brawler striking what stands at a point.
static class Solo
{
	// The solo menu on the given level, the levels before it completed.
	public static MenuModoSingle AbrirMenu(int nivel)
	{
		// Marking every level before this one completed is what unlocks it; for level 0 the loop
		// does nothing.
		for (int i = 0; i < nivel; i++) ModoSinglePlayer.SetSingleCompleted(i, true);
		// Set before the title loads, so the menu opens on this level.
		PlayerPrefs.SetInt("ModoSinglePlayer.escenaActual", nivel);
		SceneManager.LoadScene(Recursos.Portada);
		Escenas.Frames(1);
		// Return on the title picks Solo.
		Escenas.Tecla(KeyCode.Return);
		// Waits for the wipe to end as well as for the scene, so the keys that follow reach the
		// menu.
		EsperarHasta(() => SceneManager.GetActiveScene().path == Recursos.MenuSolo && !Transicion.Activa, 2f);
		return Object.FindObjectOfType<MenuModoSingle>();
	}

	// The level, the skin and the colour accepted: the level starts with the player's brawler, its crystals come
	// out and the brawler's first second (seen by all) passes.
	public static ShadowBrawler Jugar(int nivel)
	{
		AbrirMenu(nivel);
		// Three Returns: the level, the skin and the colour.
		Sala.Teclas(KeyCode.Return, 3);
		EsperarHasta(() => ShadowBrawler.Todos.Count > 0, 2f);
		var ronda = Object.FindObjectOfType<ControlRondaSinglePlayer>();
		// One cage per crystal position; a level with no crystals passes this at once.
		EsperarHasta(() => Object.FindObjectsOfType<JaulaMonstruo>().Length == ronda.PosCristales.Count, 3f);
		Escenas.Esperar(1f);
		return ShadowBrawler.Todos.Single();
	}

	public static void Golpear(ShadowBrawler b, Vector3 punto)
	{
		// Stands 0.6 to the left of the point facing right, so the J attack lands on it.
		b.transform.position = punto - Vector3.right * 0.6f;
		b.DireccionAccion = Vector2.right;
		Escenas.Tecla(KeyCode.J);
	}

	// Frames until the condition holds (at most the given seconds).
	public static void EsperarHasta(Func<bool> condicion, float segundos)
	{
		// Time is counted as Escenas.Dt per frame. It returns quietly when time runs out, so
		// callers assert afterwards.
		for (float t = 0f; t < segundos && !condicion(); t += Escenas.Dt) Escenas.Frames(1);
	}

	public static PopUpContenidoResultadosSingle Popup => Object.FindObjectOfType<PopUpContenidoResultadosSingle>();

	// No mode, no players, no saves, the skins locked again; the title loaded.
	public static void Cerrar()
	{
		// Destroyed before the title loads, so no run carries into the next test.
		foreach (var modo in Object.FindObjectsOfType<ModoSinglePlayer>()) Object.Destroy(modo.gameObject);
		Sala.Cerrar();
		SceneManager.LoadScene(Recursos.Portada);
		// Two frames, because Destroy and LoadScene only take effect on later frames.
		Escenas.Frames(2);
		ModoSinglePlayer.ClearAllSingleStat();
		ModoSinglePlayer.EscenaActual = 0;
		Recursos.SkinCompleta.Reset();
		Recursos.SkinPerfecta.Reset();
		// Put back because the tutorial's world changes it (see the palette assertion below).
		PaletasDeColores.IndiceActual = 0;
	}
}

// The single-player campaign.
[Collection("Juego")]
public class SoloTests : IDisposable
{
	/// <summary>
	/// xUnit disposes after every test, failed ones too, so each test starts from the title with no
	/// saves.
	/// </summary>
	public void Dispose() => Solo.Cerrar();

	/// <summary>
	/// A medal is saved as 1 under the prefix, the medal and the level, e.g. prefix + "OnTime." +
	/// 0.
	/// </summary>
	static bool Guardado(string medalla, int nivel) => PlayerPrefs.GetInt(ModoSinglePlayer.Single_Save_Prefix + medalla + nivel, 0) == 1;

	[Fact]
	public void UnNivelSeJuegaDelMenuASusMedallasSeGuardaYStartLlevaAlSiguiente()
	{
		var b = Solo.Jugar(0);
		Assert.Equal(Recursos.NivelTutorial, SceneManager.GetActiveScene().path);
		var campana = Object.FindObjectsOfType<Atacable>().Single(a => a.name == "Campana(Clone)");

		// No crystals: the bell is there at once. The brawler runs up to it and strikes.
		Input.EstablecerTecla(KeyCode.D, true);
		while (b.Position.x < campana.transform.position.x - 0.8f) Escenas.Frames(1);
		// Stopping 0.8 short of the bell leaves it within the strike's reach.
		Input.EstablecerTecla(KeyCode.D, false);
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(2.5f);
		// The brawler is destroyed once the level is complete; a destroyed Unity object tests
		// false.
		Assert.False(b);
		Assert.True(Solo.Popup.Complete && Solo.Popup.Invisible && Solo.Popup.ATiempo && Solo.Popup.Desvalijado && Solo.Popup.Perfecto);
		foreach (var medalla in new[] { "Completed.", "OnTime.", "Cristals.", "Ghost.", "Perfecto." })
			Assert.True(Guardado(medalla, 0), medalla);
		Assert.InRange(ModoSinglePlayer.GetSingleBestTime(0), 1f, 10f);

		// Start on the results loads the next level and moves the current index to 1.
		Escenas.Tecla(KeyCode.Return);
		Solo.EsperarHasta(() => ShadowBrawler.Todos.Count > 0, 2f);
		Assert.Equal(Recursos.NivelGuardia, SceneManager.GetActiveScene().path);
		Assert.Equal(1, ModoSinglePlayer.EscenaActual);
		Assert.Single(ShadowBrawler.Todos);
	}

	[Fact]
	public void UnNivelEstaBloqueadoHastaCompletarElAnteriorYElIndiceDaLaVuelta()
	{
		// The tutorial's world brings its palette.
		var menu = Solo.AbrirMenu(0);
		Assert.Equal(1, PaletasDeColores.IndiceActual);
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal(1, menu.SeleccionActual);
		Assert.True(menu.ActualLockeado);
		Escenas.Tecla(KeyCode.Return);
		// A locked level shows no skin profile when accepted.
		Assert.Null(menu.padrePerfilSkin.GetComponentInChildren<PerfilSkin>());
		// Only the first level and the locked one after it: the index wraps between them.
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal(0, menu.SeleccionActual);
		Escenas.Tecla(KeyCode.LeftArrow);
		Assert.Equal(1, menu.SeleccionActual);

		ModoSinglePlayer.SetSingleCompleted(0, true);
		Assert.False(menu.ActualLockeado);
		// Level 1 is completed but 2 is not, so 2 is locked. With three levels, 3 wraps to 0 and
		// -1 to 2.
		ModoSinglePlayer.EscenaActual = 2;
		Assert.True(menu.ActualLockeado);
		ModoSinglePlayer.EscenaActual = 3;
		Assert.Equal(0, ModoSinglePlayer.EscenaActual);
		ModoSinglePlayer.EscenaActual = -1;
		Assert.Equal(2, ModoSinglePlayer.EscenaActual);
		// The scene list wraps an index past either end.
		Assert.Equal(Recursos.NivelTutorial, Recursos.Lista.GetEscenaSinglePlayer(3).nivel);
		Assert.Equal(Recursos.NivelTemplo, Recursos.Lista.GetEscenaSinglePlayer(-1).nivel);
	}

	[Fact]
	public void CadaMedallaSeGuardaSoloSiSeGano()
	{
		// Late in the tutorial: completed and its time, not on time nor perfect.
		var b = Solo.Jugar(0);
		// A 0.1 s limit makes sure the strike comes too late for the on-time medal.
		Object.FindObjectOfType<ControlRondaSinglePlayer>().tiempoParaGanar = 0.1f;
		Solo.Golpear(b, new Vector3(3f, -2f, 0f));
		Escenas.Esperar(0.5f);
		Assert.True(Guardado("Completed.", 0) && Guardado("Ghost.", 0) && Guardado("Cristals.", 0));
		Assert.False(Guardado("OnTime.", 0) || Guardado("Perfecto.", 0));
		Assert.True(ModoSinglePlayer.GetSingleBestTime(0) > 0f);
		Solo.Cerrar();

		// The forest with two crystals of three, the guard alert once: no crystals' nor ghost medal.
		b = Solo.Jugar(1);
		var guardia = Object.FindObjectOfType<BotBasico>();
		// Full attention and then none counts as one alert, which loses the ghost medal even
		// though it was reset. The guard is then disabled so it can't interfere.
		guardia.Atencion.Carga = guardia.Atencion.AtencionMaxima;
		guardia.Atencion.Carga = 0f;
		guardia.gameObject.SetActive(false);
		Solo.Golpear(b, new Vector3(-1f, -2.2f, 0f));
		Escenas.Esperar(0.2f);
		// One crystal alone doesn't bring the bell out.
		Assert.DoesNotContain(Object.FindObjectsOfType<Atacable>(), a => a.name == "Campana(Clone)");
		Solo.Golpear(b, new Vector3(5f, -2.2f, 0f));
		Escenas.Esperar(0.2f);
		Solo.Golpear(b, new Vector3(10.5f, -2f, 0f));
		Escenas.Esperar(0.5f);
		Assert.True(Guardado("Completed.", 1) && Guardado("OnTime.", 1));
		Assert.False(Guardado("Cristals.", 1) || Guardado("Ghost.", 1) || Guardado("Perfecto.", 1));
	}

	[Fact]
	public void ElPopupDeFalloReintentaConStartYVuelveAlMenuConBack()
	{
		var b = Solo.Jugar(0);
		// Dying from a new, ownerless attack fails the level.
		b.Morir(new GameObject("Golpe").AddComponent<Ataque>());
		Escenas.Esperar(0.5f);
		Assert.False(Solo.Popup.Complete);
		Assert.Equal("Retry", Object.FindObjectOfType<PopUpGenerico>().botones.StartString);
		Escenas.Tecla(KeyCode.Return);
		Solo.EsperarHasta(() => ShadowBrawler.Todos.Count > 0, 2f);
		Assert.Equal(Recursos.NivelTutorial, SceneManager.GetActiveScene().path);
		Assert.Null(Solo.Popup);

		ShadowBrawler.Todos.Single().Morir(new GameObject("Golpe").AddComponent<Ataque>());
		Escenas.Esperar(0.5f);
		// Escape is Back: it ends the run, leaving no players and no mode.
		Escenas.Tecla(KeyCode.Escape);
		Solo.EsperarHasta(() => SceneManager.GetActiveScene().path == Recursos.MenuSolo, 2f);
		Assert.Equal(Recursos.MenuSolo, SceneManager.GetActiveScene().path);
		Assert.Equal(0, Jugador.Count);
		Assert.Null(Object.FindObjectOfType<ModoSinglePlayer>());
	}

	[Fact]
	public void CasaDeReyesEnciendeLosPerfectosYSuCapsulaDesbloqueaLaSkinYVuelveAlMenu()
	{
		// The last level done: its results' start leads to Casa de Reyes.
		ModoSinglePlayer.SetSinglePerfecto(0, true);
		// Only level 0 is marked perfect, so one of the three cracks is lit.
		var b = Solo.Jugar(2);
		Solo.Golpear(b, new Vector3(-5f, -2.2f, 0f));
		Escenas.Esperar(0.2f);
		Solo.Golpear(b, new Vector3(-8f, -2f, 0f));
		Escenas.Esperar(0.5f);
		Escenas.Tecla(KeyCode.Return);
		Solo.EsperarHasta(() => ShadowBrawler.Todos.Count > 0, 2f);
		Assert.Equal(Recursos.CasaDeReyes, SceneManager.GetActiveScene().path);
		var casa = Object.FindObjectOfType<CasaDeReyes>();
		var grietas = casa.referenciaGrieta.transform.parent.GetComponentsInChildren<SpriteRenderer>();
		Assert.Equal(new Color[] { casa.colorEncendido, casa.colorApagado, casa.colorApagado }, grietas.Select(g => g.color));

		// Only the finished skin's capsule: striking it makes the brawler the potato, then back to the menu.
		var capsula = Object.FindObjectsOfType<CapsulaSkin>().Single();
		Solo.Golpear(ShadowBrawler.Todos.Single(), capsula.transform.position);
		// Four seconds cover the capsule breaking, the skin unlocking and the change to the
		// potato. Solo.Cerrar locks the skin again.
		Escenas.Esperar(4f);
		Assert.False(Recursos.SkinCompleta.Bloqueado);
		Assert.Equal(Recursos.SkinCompleta, Jugador.Todes[0].Skin);
		Escenas.Tecla(KeyCode.Return);
		Solo.EsperarHasta(() => SceneManager.GetActiveScene().path == Recursos.MenuSolo, 3f);
		Assert.Equal(Recursos.MenuSolo, SceneManager.GetActiveScene().path);
	}
}
