// Starts the game as Unity's player would, and builds each scene the game loads: one builder per scene path.
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Escenas
{
	public const float Dt = 1f / 60f;

	public static readonly string[] Jugadores =
		{ "Player 1", "Player 2", "Player 3", "Player 4", "Player 5", "Player 6", "Player 7", "Player 8" };

	// The project's Rewired actions (ids from RewiredConsts) and the pad element each default map binds.
	public static InputAction[] Acciones()
	{
		return new[]
		{
			Accion(InputActions.Pausa, "Pausa", 13), Accion(InputActions.Aceptar, "Aceptar", 6),
			Accion(InputActions.Jump, "Jump", 6), Accion(InputActions.Attack, "Attack", 8),
			Accion(InputActions.Block, "Block", 11), Accion(InputActions.Dash, "Dash", 10),
			Accion(InputActions.Camuflar, "Camuflar", 9), Accion(InputActions.Start, "Start", 13),
			Accion(InputActions.Volver, "Volver", 7), Accion(InputActions.Taunt, "Taunt", 16),
			Accion(InputActions.Config, "Config", 12),
			Accion(InputActions.ALTPausa, "ALT+Pausa", -1), Accion(InputActions.ALTAceptar, "ALT+Aceptar", -1),
			Accion(InputActions.ALTJump, "ALT+Jump", -1), Accion(InputActions.ALTAttack, "ALT+Attack", -1),
			Accion(InputActions.ALTBlock, "ALT+Block", -1), Accion(InputActions.ALTDash, "ALT+Dash", -1),
			Accion(InputActions.ALTCamuflar, "ALT+Camuflar", -1), Accion(InputActions.ALTVolver, "ALT+Volver", -1),
			new InputAction(InputActions.Run, "Run", 0, false, 0),
			new InputAction(InputActions.Vertical, "Vertical", 0, false, 1),
		};
	}

	static InputAction Accion(int id, string nombre, int elemento)
	{
		return new InputAction(id, nombre, 0, true, elemento);
	}

	// Rewired first (Controles' initializers read its players), then the assets, the scenes and the boot scene.
	public static void Iniciar()
	{
		ReInput.Anfitrion.Iniciar(Jugadores, Acciones());
		Recursos.Construir();
		EngineHost.RegistrarEscena(Recursos.Boot, Boot);
		EngineHost.RegistrarEscena(Recursos.Intro, Intro);
		EngineHost.RegistrarEscena(Recursos.Portada, Portada);
		EngineHost.RegistrarEscena(Recursos.MenuVersus, MenuVersus);
		EngineHost.RegistrarEscena(Recursos.JoinRoom, SalaDeUnion);
		EngineHost.RegistrarEscena(Prototipo, EscenaPrototipo);
		EngineHost.RegistrarEscena(Recursos.Precombate, Precombate);
		EngineHost.RegistrarEscena(Recursos.Puntaje, Puntaje);
		EngineHost.RegistrarEscena(Recursos.Resultados, Resultados);
		RegistrarNiveles();
		EngineHost.RegistrarEscena(Recursos.MenuSolo, MenuSolo);
		EngineHost.RegistrarEscena(Recursos.Opciones, Opciones);
		EngineHost.RegistrarEscena(Recursos.Creditos, Camara);
		EngineHost.RegistrarEscena(Escenario, EscenaEscenario);
		EngineHost.RegistrarEscena(Sorteo, EscenaSorteo);
		RegistrarSolo();
		EngineHost.RegistrarEscena(Pelota, EscenaPelota);
		EngineHost.Iniciar(Recursos.Boot, typeof(Controles).Assembly);
		// The boot goes to the intro through its wipe; what is played starts once that is done.
		Frames(1);
		for (int i = 0; i < 300 && Transicion.Activa; i++) Frames(1);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineHost.Terminado; i++)
		{
			ReInput.Anfitrion.AvanzarFrame();
			EngineHost.AvanzarFrames(1, Dt);
		}
	}

	public static void Esperar(float segundos)
	{
		Frames(Mathf.RoundToInt(segundos / Dt));
	}

	// Down for one frame, then up.
	public static void Tecla(KeyCode tecla)
	{
		Input.EstablecerTecla(tecla, true);
		Frames(1);
		Input.EstablecerTecla(tecla, false);
		Frames(1);
	}

	// The objects that live through the whole game; in the first frame the navigation goes on to the intro through the
	// wipe, whose start applies the saved volumes.
	public static void Boot()
	{
		var configuracion = new GameObject("Configuracion").AddComponent<ConfiguracionShadowBrawlers>();
		configuracion.libreriaMusica = Recursos.Musica;
		configuracion.mixerMusicaGlobal = Recursos.MixerMusica;
		configuracion.mixerSfxGlobal = Recursos.MixerSonido;
		configuracion.mixerAmbientGlobal = Recursos.MixerAmbiente;
		configuracion.templatesDeOpciones = Recursos.Templates;
		configuracion.libreriaAudios = Recursos.Audios;
		Recursos.ConfigurarPersonajes(configuracion);
		Recursos.ConfigurarPartida(configuracion);
		Recursos.Campo(configuracion.audioMenus, "audioMover", "Menu.Mover");
		Recursos.Campo(configuracion.audioMenus, "audioAccept", "Menu.Aceptar");
		Recursos.Campo(configuracion.audioMenus, "audioBack", "Menu.Volver");
		Recursos.Campo(configuracion.audioMenus, "audioCambioModo", "Menu.CambioModo");
		configuracion.popUp = new ConfiguracionShadowBrawlers.PopUpWrapper();
		Recursos.Campo(configuracion.popUp, "prefabPopUp", Recursos.PrefabPopUp);
		configuracion.popUp.popUpQuitarPrecombate = QuitarPrecombate();
		configuracion.popUp.popUpRematch = Recursos.PopUpRematch;
		Recursos.ConfigurarReplay(configuracion);
		Recursos.ConfigurarOpciones(configuracion);
		Recursos.ConfigurarArmas(configuracion);
		Recursos.ConfigurarSonido(configuracion);
		Recursos.Depurador();
		Recursos.ConfigurarModos(configuracion);
		Recursos.ConfigurarSolo(configuracion);
		Recursos.ConfigurarObjetos(configuracion);
		new GameObject("ModosDeJuego").AddComponent<ModosDeJuego>().Modos = Recursos.Modos;

		new GameObject("TimeManager").AddComponent<TimeManager>();
		new GameObject("ContadorMedallas").AddComponent<ContadorMedallas>();
		var desbloqueatron = new GameObject("Desbloqueatron").AddComponent<Desbloqueatron>();
		desbloqueatron.tiempoDeEsperaIntroAuto = 30f;
		desbloqueatron.logrosPartidas = new string[0];
		// Each achievement the Desbloqueatron unlocks has an id: its field's name without "logro".
		foreach (var campo in typeof(Desbloqueatron).GetFields().Where(c => c.Name.StartsWith("logro") && c.FieldType == typeof(string)))
			campo.SetValue(desbloqueatron, campo.Name.Substring("logro".Length));
		Recursos.ConfigurarDesbloqueos(configuracion, desbloqueatron);
		new GameObject("Paletas").AddComponent<PaletasDeColores>().paletas.AddRange(new[] { Recursos.Paleta, Recursos.PaletaNoche });

		var steam = new GameObject("Steam");
		steam.AddComponent<SteamManager>();
		steam.AddComponent<SteamScript>();

		Object.Instantiate(Recursos.PrefabTransicion);
		Camara();

		var navegacion = new GameObject("Navegacion").AddComponent<Navegacion>();
		navegacion.SetearListaDeEscenas = Recursos.Lista;
		navegacion.Invoke(nameof(Navegacion.NavegarAIntro), 0f);
	}

	// The intro video; accepting or start skips it.
	public static void Intro()
	{
		Camara();
		var go = new GameObject("IntroVideo");
		var intro = go.AddComponent<IntroVideo>();
		go.GetComponent<VideoPlayer>().clip = Recursos.ClipIntro;
		var eventos = go.AddComponent<ControlEventos>();
		eventos.Control = go.AddComponent<InputTodos>();
		eventos.AlSaltar.AddListener(intro.SaltarIntro);
		eventos.AlStart.AddListener(intro.SaltarIntro);
	}

	// The title: MenuPrincipal with its five options, driven by every control (MenuGenerico adds its ControlEventos).
	public static void Portada()
	{
		Camara();
		var go = new GameObject("MenuPrincipal");
		var menu = go.AddComponent<MenuPrincipal>();
		menu.controlDefault = go.AddComponent<InputTodos>();
		menu.escenaOpciones = Recursos.Opciones;
		menu.escenaCreditos = Recursos.Creditos;
		menu.solo = Opcion(go, "Solo");
		menu.multiplayer = Opcion(go, "Versus");
		menu.options = Opcion(go, "Options");
		menu.creditos = Opcion(go, "Credits");
		menu.salir = Opcion(go, "Quit");
	}

	static TemplateOpcion Opcion(GameObject menu, string nombre)
	{
		return Recursos.Opcion(Recursos.Hijo(menu, nombre), nombre, TemplateOpcion.Tipo.Boton);
	}

	// A scene with only its camera.
	public static void Camara()
	{
		var go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
	}
}
