/*
 * Drives the versus set-up menu with simulated keys: the mode carousel, the rules options, the
 * worlds step and the thief mode's final-crystal option. State set here persists between tests
 * (PlayerPrefs, the worlds' enabled flags, Partida), so each test closes its match or resets the
 * worlds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The versus set-up, played with the keyboard as on the title.
[Collection("Juego")]
public class MenuVersusTests
{
	[Fact]
	public void CambiaDeModoCambiaYReiniciaUnaOpcionEIniciaLaPartidaEnLaSalaDeUnion()
	{
		var menu = Sala.AbrirMenuVersus(0);
		Assert.Equal("Headhunters", menu.textoNombre.text);

		// The next mode's card slides in, the old one goes, the texts cross-fade and the choice is saved.
		Escenas.Tecla(KeyCode.RightArrow);
		Escenas.Esperar(1f);
		var mataMata = Recursos.Modos[1];
		// The chosen mode's index is saved to PlayerPrefs as soon as the carousel moves.
		Assert.Equal(1, PlayerPrefs.GetInt("MenuModoVersus.seleccionActual"));
		Assert.Equal("MataMata", menu.textoNombre.text);
		Assert.Equal((string)mataMata.Explicacion, menu.textoExplicacion.text);
		Assert.Single(Object.FindObjectsOfType<MenuTarjeta>());

		// Config opens the mode's rules; the points to win go up by 5 and are saved; Reset brings back 100.
		Escenas.Tecla(KeyCode.H);
		var config = menu.menuConfigPrefab;
		Assert.True(config.Activo);
		Assert.Equal("Match rules", config.textTituloConfig.text);
		// Four steps down from the first option land on "Points to win". One step right adds 5,
		// taking MataMata's default of 100 to 105, which is saved at once.
		Sala.Teclas(KeyCode.DownArrow, 4);
		Assert.Equal("Points to win", config.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal("105", config.OpcionSeleccionada.DisplayValor);
		Assert.Equal(105, PlayerPrefs.GetInt("ControlRondaMataMata.puntajeParaGanar"));
		// Six steps up reach Reset, which restores 100. Two steps down from there reach Start.
		Sala.Teclas(KeyCode.UpArrow, 6);
		Assert.Equal("Reset", config.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.Return);
		Assert.Equal(100, mataMata.PuntajeParaGanar);

		// Start: the match of the shown mode outlives the load of the join room.
		Sala.Teclas(KeyCode.DownArrow, 2);
		Assert.Equal("Start", config.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.JoinRoom, SceneManager.GetActiveScene().path);
		Assert.Same(mataMata, Partida.ModoDeJuego);
		Assert.Equal(100, Partida.PuntajeGanador);
		// The match is closed and a frame passes so the next test starts with no active match.
		Partida.Cerrar();
		Escenas.Frames(1);
	}

	[Fact]
	public void ElCarruselDaLaVueltaYUnModoBloqueadoNoSeInicia()
	{
		var menu = Sala.AbrirMenuVersus(0);
		// Left from mode 0 wraps around to the last mode, 3, which is locked.
		Escenas.Tecla(KeyCode.LeftArrow);
		Escenas.Esperar(1f);
		Assert.Equal(3, MenuModoVersus.SeleccionActual);
		Assert.Equal("Locked", menu.textoNombre.text);
		Assert.True(Object.FindObjectOfType<MenuTarjeta>().candado.activeSelf);

		// On a locked mode both Accept and Config do nothing: the scene stays, and neither the
		// worlds menu nor the config menu opens.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Tecla(KeyCode.H);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.MenuVersus, SceneManager.GetActiveScene().path);
		Assert.False(menu.menuMundos.enabled);
		Assert.False(menu.menuConfigPrefab.Activo);

		// Right from the last mode wraps back to 0.
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal(0, MenuModoVersus.SeleccionActual);
	}

	[Fact]
	public void ContinuarSinMundosHabilitadosSeRechaza()
	{
		var menu = Sala.AbrirMenuVersus(0);
		int rechazos = 0;
		UnityEngine.Events.UnityAction rechazo = () => rechazos++;
		MenuModoVersus.AlAceptarSinMundos.AddListener(rechazo);

		// Accept opens the worlds; both unlocked worlds are turned off, then Continue.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(0.5f);
		var mundos = menu.menuMundos;
		Assert.True(mundos.enabled);
		// Return toggles the first world off; Right then Return toggles the second.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Tecla(KeyCode.RightArrow);
		Escenas.Tecla(KeyCode.Return);
		Assert.False(Recursos.Mundos[0].Habilitado || Recursos.Mundos[1].Habilitado);
		Sala.Teclas(KeyCode.RightArrow, 2);
		Assert.Equal("Continue", mundos.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);

		MenuModoVersus.AlAceptarSinMundos.RemoveListener(rechazo);
		// The worlds are reset before the asserts, so they are back on for later tests even if an
		// assert fails.
		foreach (var mundo in Recursos.Mundos) mundo.Reset();
		Assert.Equal(1, rechazos);
		Assert.Equal(Recursos.MenuVersus, SceneManager.GetActiveScene().path);
		// The rejection leaves the menu in place and creates no match.
		Assert.False(Partida.Actual);
	}

	[Fact]
	public void ElCristalFinalDelLadronApagadoEsCeroYPrendidoVuelveAlDefault()
	{
		var ladron = (ControlRondaLadron)Recursos.Modos[2].Ronda;
		var padre = new GameObject("Opciones");
		var cristalFinal = ladron.IniciarMenuConfigurable(padre.transform).Single(o => o.Nombre == "Final crystal");
		Assert.True(ladron.HayCristalFinal);

		// Turning the final crystal off sets the crystal count to 0. Turning it back on restores
		// the default of 3.
		cristalFinal.Accion();
		Assert.False(ladron.HayCristalFinal);
		Assert.Equal(0, ladron.CantidadCristalesParaGanar);
		cristalFinal.Accion();
		Assert.Equal(3, ladron.CantidadCristalesParaGanar);
		Object.Destroy(padre);
	}
}
