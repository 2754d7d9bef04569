/*
 * Drives the options scene with simulated keys and checks where each choice lands: PlayerPrefs,
 * the configurable values, the audio mixers, the screen, palettes, language and input maps.
 * AbrirOpciones loads the scene and returns its menu, Ir steps the selection to an option by name,
 * Elegir adds Return, and Abrir<T> chooses an entry of the options menu and finds the submenu of
 * type T it opened. Tests share one static configuration and PlayerPrefs through the "Juego"
 * collection. So each test puts back what it changed, such as volumes, saved keys, screen mode and
 * palette index, before Sala.Cerrar.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

// The options from the title: audio, graphics, palettes, language, controls; the rumble of a pad.
[Collection("Juego")]
public class OpcionesTests
{
	static ConfiguracionShadowBrawlers.ValoresConfigurablesWrapper Valores => ConfiguracionShadowBrawlers.ValoresConfigurables;

	// A frame first: right after the boot, the intro's first frame loads the title along with it.
	static MenuOpciones AbrirOpciones()
	{
		Escenas.Frames(1);
		SceneManager.LoadScene(Recursos.Opciones);
		Escenas.Frames(2);
		return Object.FindObjectOfType<MenuOpciones>();
	}

	// Down (or up) to the option of that name.
	static void Ir(MenuGenerico menu, string nombre, KeyCode tecla = KeyCode.DownArrow)
	{
		// The 30-press cap keeps a name that is never reached from looping forever; the assert
		// below then fails with the name actually selected.
		for (int i = 0; i < 30 && menu.OpcionSeleccionada.Nombre != nombre; i++) Escenas.Tecla(tecla);
		Assert.Equal(nombre, menu.OpcionSeleccionada.Nombre);
	}

	static void Elegir(MenuGenerico menu, string nombre)
	{
		Ir(menu, nombre);
		Escenas.Tecla(KeyCode.Return);
	}

	static T Abrir<T>(string nombre) where T : MenuGenerico
	{
		Elegir(Object.FindObjectOfType<MenuOpciones>(), nombre);
		Escenas.Frames(2);
		return Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// Reads the exposed "Volumen" parameter of the group's mixer. NaN when it cannot be read, so
	/// any equality check against it fails.
	/// </summary>
	static float Volumen(AudioMixerGroup m) => m.audioMixer.GetFloat("Volumen", out float db) ? db : float.NaN;

	[Fact]
	public void UnVolumenCambiadoEnAudioSeGuardaYLlegaAlMezcladorYVolverDejaLasOpciones()
	{
		Escenas.Frames(1);
		SceneManager.LoadScene(Recursos.Portada);
		Escenas.Frames(1);
		// From the title, two steps down and Return reach the options; the two-second wait covers
		// the scene transition.
		Sala.Teclas(KeyCode.DownArrow, 2);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.Opciones, SceneManager.GetActiveScene().path);

		var audio = Abrir<MenuAudio>("Audio");
		Assert.True(audio.enabled);
		// One step down reaches the sound bar, and two steps left take it from 17 to 15.
		Escenas.Tecla(KeyCode.DownArrow);
		Sala.Teclas(KeyCode.LeftArrow, 2);
		Assert.Equal("15", audio.OpcionSeleccionada.DisplayValor);
		// The bar stores its step over 17 as a fraction: 15 gives about 0.882.
		Assert.Equal(15f / 17f, Valores.volumenSonido.Float, 5);
		// The mixer gets 20 times the natural log of that fraction: 20 × ln(0.882) is about -2.5
		// dB.
		Assert.Equal(20f * Mathf.Log(15f / 17f), Volumen(ConfiguracionShadowBrawlers.AudioMixerSfxGlobal), 3);

		// Back closes the audio menu, then the options, which go back to the title.
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Frames(1);
		Assert.False(audio);
		Assert.True(Object.FindObjectOfType<MenuOpciones>().enabled);
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.Portada, SceneManager.GetActiveScene().path);
		// Puts full volume back so later tests do not start quieter.
		Valores.VolumenSonido = 1f;
		Sala.Cerrar();
	}

	[Fact]
	public void UnaTeclaReasignadaYGuardadaEsLaQueLeeElTecladoAlArrancar()
	{
		AbrirOpciones();
		var controles = Abrir<MenuControles>("Controls");
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal("Keyboard", controles.OpcionSeleccionada.DisplayValor);
		Escenas.Tecla(KeyCode.Return);
		var teclas = Object.FindObjectOfType<SubmenuConfigControl>();
		Assert.True(teclas.enabled);
		Elegir(teclas, "Jump");
		// With Jump selected, the next key pressed becomes its binding and is shown by its name.
		Escenas.Tecla(KeyCode.M);
		Assert.Equal("M", teclas.OpcionSeleccionada.DisplayValor);
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Frames(1);
		Elegir(controles, "Save");

		// The keyboard of the next start reads the saved keys.
		var teclados = new List<ControlGenerico>();
		var arranque = new GameObject("Arranque");
		// A keyboard built the way startup builds it, into the list, reading the keys saved just
		// before.
		InputTeclado.InicializadorDeTeclado(teclados, arranque);
		Input.EstablecerTecla(KeyCode.M, true);
		Escenas.Frames(1);
		Assert.True(teclados[0].Saltar);
		Input.EstablecerTecla(KeyCode.M, false);
		Object.Destroy(arranque);
		// Drops the saved keyboard map so later tests get the default keys again; the two Escapes
		// close the remaining menus.
		PlayerPrefs.DeleteKey("InputTeclado");
		Sala.Teclas(KeyCode.Escape, 2);
		Sala.Cerrar();
	}

	[Fact]
	public void LasBarrasDeAudioVanDeCeroAlMaximoYElAmbienteLlegaASuMezclador()
	{
		AbrirOpciones();
		var audio = Abrir<MenuAudio>("Audio");
		Sala.Teclas(KeyCode.DownArrow, 2);
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal("17", audio.OpcionSeleccionada.DisplayValor);
		Assert.Equal(1f, Valores.VolumenAmbiente);
		// Eighteen presses are one more than the 17 steps down, so the bar is shown to stop at 0
		// rather than wrap.
		Sala.Teclas(KeyCode.LeftArrow, 18);
		Assert.Equal("0", audio.OpcionSeleccionada.DisplayValor);
		Assert.Equal(0f, Valores.VolumenAmbiente);
		// The ambient mixer gets the decibel value that VolumenDB gives for zero.
		Assert.Equal(Valores.VolumenDB(0f), Volumen(ConfiguracionShadowBrawlers.AudioMixerAmbientGlobal), 3);
		Valores.VolumenAmbiente = 1f;
		Sala.Cerrar();
	}

	[Fact]
	public void LosGraficosCambianSuAjusteLoGuardanYElModoDePantallaDaLaVuelta()
	{
		AbrirOpciones();
		var graficos = Abrir<MenuGraficos>("Graphics");
		Assert.Equal("Borderless", graficos.OpcionSeleccionada.DisplayValor);
		Sala.Teclas(KeyCode.LeftArrow, 2);
		// The screen mode is applied as soon as the value changes, not on leaving the menu.
		Assert.Equal("Window", graficos.OpcionSeleccionada.DisplayValor);
		Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
		// Post-processing is toggled twice: the first press turns the effect off and saves 0, the
		// second sets it back.
		Elegir(graficos, "Post-processing");
		Assert.False(Object.FindObjectOfType<PostProcessingBehaviour>().enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("Graficos.PostProcessing", 1));
		Elegir(graficos, "Post-processing");

		// A screen left maximized, a mode the menu has no name for, opens as the first mode.
		Screen.fullScreenMode = FullScreenMode.MaximizedWindow;
		AbrirOpciones();
		Assert.Equal("Fullscreen", Abrir<MenuGraficos>("Graphics").OpcionSeleccionada.DisplayValor);
		Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
		Sala.Cerrar();
	}

	[Fact]
	public void LasPaletasSeVenAlMoverseAceptarLaGuardaYVolverDejaLaDeAntes()
	{
		AbrirOpciones();
		var paletas = Abrir<MenuPaletas>("Palettes");
		Assert.Equal("Palette per world", paletas.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.DownArrow);
		// Moving over a palette applies it at once as a preview.
		Escenas.Tecla(KeyCode.DownArrow);
		Assert.Same(Recursos.PaletaNoche, PaletasDeColores.Actual);
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Frames(1);
		// Escape without accepting puts back the palette that was in use before.
		Assert.Equal(0, PaletasDeColores.IndiceActual);

		paletas = Abrir<MenuPaletas>("Palettes");
		Sala.Teclas(KeyCode.DownArrow, 2);
		// Return accepts: the palette's index is saved and palette cycling is switched off.
		Escenas.Tecla(KeyCode.Return);
		Escenas.Frames(1);
		Assert.False(paletas);
		Assert.Equal(1, PlayerPrefs.GetInt("PaletaActual", 0));
		Assert.False(Valores.ciclaPaletas.Bool);

		// With palette cycling off the menu opens on the palette in use: after the toggle, or first without it.
		paletas = Abrir<MenuPaletas>("Palettes");
		Assert.Equal("Night", paletas.OpcionSeleccionada.Nombre);
		// A copy of the menu prefab without its cycling toggle, made under the host's prefab
		// container, then instantiated again to see which option it opens on.
		var sinTilde = Object.Instantiate(Recursos.PrefabOpciones.menuPaleta, EngineHost.ContenedorDePrefabs.transform);
		sinTilde.tildeCiclaPaletas = null;
		Assert.Equal("Night", Object.Instantiate(sinTilde).OpcionSeleccionada.Nombre);
		Object.Destroy(sinTilde.gameObject);
		// Restores the first palette and palette cycling for the tests that follow.
		PaletasDeColores.IndiceActual = 0;
		Valores.ciclaPaletas.Reset();
		Sala.Cerrar();
	}

	[Fact]
	public void ElColorDePaletaDeUnasParticulasEsElDeLaPaletaConSuAlfa()
	{
		var go = new GameObject("Particulas");
		var modulo = go.AddComponent<ParticleSystem>().main;
		modulo.startColor = new Color(1f, 0f, 0f, 0.5f);
		go.AddComponent<ColorDePaleta>();
		Color paleta = new ColorIndexado(2, false);
		// The component swaps the start colour's red, green and blue for palette colour 2 and
		// keeps the particles' own alpha of 0.5.
		Assert.Equal(new Color(paleta.r, paleta.g, paleta.b, 0.5f), go.GetComponent<ParticleSystem>().main.startColor.colorMax);
		Object.Destroy(go);
	}

	[Fact]
	public void CambiarElIdiomaCambiaLosTextosYSeGuarda()
	{
		var opciones = AbrirOpciones();
		Ir(opciones, "Language");
		Assert.Equal("english", Traductor.Actual.id);
		// English keys taken before switching, so every one can be checked against the Spanish
		// pack.
		var claves = Traductor.Actual.textosEditables.Select(t => t.Key).ToList();
		Escenas.Tecla(KeyCode.RightArrow);
		Assert.Equal("espanol", Traductor.Actual.id);
		// Every text of the English pack has its Spanish one.
		Assert.Empty(claves.Except(Traductor.Actual.textosEditables.Select(t => t.Key)));
		Assert.Equal("espanol", opciones.OpcionSeleccionada.DisplayValor);
		// The option's own label is translated too, so Ir must look it up as "Idioma" while
		// Spanish is active.
		Assert.Equal("Idioma", opciones.OpcionSeleccionada.Nombre);
		Assert.Equal(Traductor.ActualIndex, Valores.idioma.Int);
		Escenas.Tecla(KeyCode.LeftArrow);
		Assert.Equal("Language", opciones.OpcionSeleccionada.Nombre);
		Sala.Cerrar();
	}

	[Fact]
	public void SinPadSePideConectarUnoYConUnoSuBotonReasignadoSeGuardaYSeCargaAlConectarlo()
	{
		AbrirOpciones();
		var controles = Abrir<MenuControles>("Controls");
		var sub = Object.FindObjectOfType<SubmenuConfigControl>();
		Assert.Equal("Pad", controles.OpcionSeleccionada.DisplayValor);
		// Without a pad the submenu only shows a notice, and Return does not enable it.
		Assert.Equal("Connect a pad", sub.Notificacion);
		Escenas.Tecla(KeyCode.Return);
		Assert.False(sub.enabled);

		int pad = ReInput.Anfitrion.ConectarPad(0);
		Sala.Teclas(KeyCode.RightArrow, 2);
		// Once a pad is connected and two steps right are taken, the notice is empty and Return
		// opens the submenu.
		Assert.Equal("", sub.Notificacion);
		Escenas.Tecla(KeyCode.Return);
		Ir(sub, "Jump", KeyCode.UpArrow);
		Assert.Equal("A", sub.OpcionSeleccionada.DisplayValor);
		Escenas.Tecla(KeyCode.Return);
		// Pressing the pad's Camuflar button while Jump waits for a binding rebinds Jump to that
		// button, shown as Y.
		Sala.Pad(0, InputActions.Camuflar);
		Assert.Equal("Y", sub.OpcionSeleccionada.DisplayValor);
		Escenas.Tecla(KeyCode.Escape);
		Escenas.Frames(1);
		Elegir(controles, "Save");
		Escenas.Tecla(KeyCode.Escape);

		ReInput.Anfitrion.DesconectarPad(pad);
		// Reconnecting loads the map saved under player 0, so Jump reads Y there.
		pad = ReInput.Anfitrion.ConectarPad(0);
		var salto = ReInput.players.GetPlayer(0).controllers.maps.GetFirstElementMapWithAction(InputActions.Jump, false);
		Assert.Equal("Y", salto.elementIdentifierName);
		// Removes the saved pad map so later pads start from the default layout.
		PlayerPrefs.DeleteKey("Rewired.Player0.JoystickMap0");
		Sala.Cerrar(pad);
	}

	[Fact]
	public void LaVibracionLlevaLosMotoresDelPadPorSuCurvaYLosApagaAlTerminar()
	{
		var pad = Controles.Todos.OfType<InputRewiredPad>().First(c => c.Player.id == 1);
		var vibracion = VibracionControl.Instanciar(Recursos.VibracionNacer, pad);
		Escenas.Frames(1);
		// On the first frame the left motor runs near full strength, and by half a second it is
		// between 0.3 and 0.7, with both motors kept equal.
		Assert.True(pad.MotorIzquierdo > 0.9f);
		Escenas.Esperar(0.5f);
		Assert.InRange(pad.MotorIzquierdo, 0.3f, 0.7f);
		Assert.Equal(pad.MotorIzquierdo, pad.MotorDerecho);
		Escenas.Esperar(0.6f);
		// After 1.1 seconds the vibration object is gone, and it has left both motors at zero.
		Assert.False(vibracion);
		Assert.Equal(0f, pad.MotorIzquierdo);
		Sala.Cerrar();
	}
}
