/*
 * Walks the game's front end as a user would, in one test. The intro reaches the title, Versus
 * loads its menu, and the transition's events are recorded in order. The title left idle goes back
 * to the intro, and Quit ends the game. The JuegoIniciado fixture supplies the scene the boot led
 * to, and accepting Quit leaves EngineHost.Terminado set, so nothing can follow it here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Juego hasta salir")]
public class PortadaTests
{
	readonly JuegoIniciado juego;

	public PortadaTests(JuegoIniciado juego)
	{
		this.juego = juego;
	}

	[Fact]
	public void LaIntroLlegaALaPortadaVersusCargaSuMenuTrasLaBarridaInactivaVuelveALaIntroYQuitTermina()
	{
		// The boot led to the intro; the other tests have run since, so the intro is loaded again.
		Assert.Equal(Recursos.Intro, juego.EscenaTrasArranque);
		SceneManager.LoadScene(Recursos.Intro);
		Escenas.Frames(1);
		Assert.Equal(Recursos.Intro, SceneManager.GetActiveScene().path);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.Portada, SceneManager.GetActiveScene().path);

		var menu = Object.FindObjectOfType<MenuPrincipal>();
		Assert.Equal("Solo", menu.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.DownArrow);
		Assert.Equal("Versus", menu.OpcionSeleccionada.Nombre);

		// Each listener appends its event's name, and sceneLoaded appends the scene's path, so the
		// list shows that the menu's load falls between AlFadeOut and AlTerminarCarga.
		var eventos = new List<string>();
		UnityAction iniciar = () => eventos.Add("AlIniciar"), fadeOut = () => eventos.Add("AlFadeOut"),
			carga = () => eventos.Add("AlTerminarCarga"), fadeIn = () => eventos.Add("AlFadeIn");
		UnityAction<Scene, LoadSceneMode> cargada = (escena, modo) => eventos.Add(escena.path);
		Transicion.AlIniciar.AddListener(iniciar);
		Transicion.AlFadeOut.AddListener(fadeOut);
		Transicion.AlTerminarCarga.AddListener(carga);
		Transicion.AlFadeIn.AddListener(fadeIn);
		SceneManager.sceneLoaded += cargada;
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		// The handlers come off before the assertions, so later transitions or loads add nothing
		// to this list.
		Transicion.AlIniciar.RemoveListener(iniciar);
		Transicion.AlFadeOut.RemoveListener(fadeOut);
		Transicion.AlTerminarCarga.RemoveListener(carga);
		Transicion.AlFadeIn.RemoveListener(fadeIn);
		SceneManager.sceneLoaded -= cargada;
		Assert.Equal(new[] { "AlIniciar", "AlFadeOut", Recursos.MenuVersus, "AlTerminarCarga", "AlFadeIn" }, eventos);
		Assert.Equal(Recursos.MenuVersus, SceneManager.GetActiveScene().path);

		// Back on the title and left idle, Desbloqueatron returns to the intro, which lands on the title again.
		SceneManager.LoadScene(Recursos.Portada);
		// The idle timeout plus one second, so the automatic return to the intro has surely
		// started.
		Escenas.Esperar(Desbloqueatron.Q.tiempoDeEsperaIntroAuto + 1f);
		Assert.Equal(Recursos.Intro, Navegacion.UltimoCargado);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.Portada, SceneManager.GetActiveScene().path);

		// Up from Solo wraps to Quit; accepting it ends the game.
		menu = Object.FindObjectOfType<MenuPrincipal>();
		Escenas.Tecla(KeyCode.UpArrow);
		Assert.Equal("Quit", menu.OpcionSeleccionada.Nombre);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.True(EngineHost.Terminado);
	}
}
