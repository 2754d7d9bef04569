// The versus assets: the four mode descriptors with their round controllers and blank cards, three worlds of two
// levels (the last one locked), the option templates, the menu sounds, the popup and the replay warning.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Recursos
{
	public const string JoinRoom = "Assets/Scenes/JoinRoom.unity";
	public const string Precombate = "Assets/Scenes/Precombate.unity";

	public static List<DescriptorModoJuego> Modos;
	public static List<Mundo> Mundos;
	public static ConfiguracionShadowBrawlers.TemplatesDeOpciones Templates;
	public static LibreriaAudio Audios;
	public static PopUpGenerico PrefabPopUp;
	public static MenuAvisoConfirmar AvisoReplay;

	static void ConstruirVersus()
	{
		Lista.joinroom = JoinRoom;
		Lista.precombate = Precombate;
		Modos = new List<DescriptorModoJuego>
		{
			Modo<ControlRondaHeadhunters>("headhunters", false),
			Modo<ControlRondaMataMata>("matamata", false),
			Modo<ControlRondaLadron>("ladron", false),
			Modo<ControlRondaPortaluz>("portaluz", true),
		};
		Modos[1].menuModoWarning = Modos[2].menuModoWarning = Escenas.AvisoPocosJugadores();
		Mundos = new List<Mundo> { Mundo("bosque", false), Mundo("templo", false), Mundo("volcan", true) };
		Campo(Lista, "mundos", Mundos);

		Templates = new ConfiguracionShadowBrawlers.TemplatesDeOpciones
		{
			textoIzqDer = Opcion(EngineHost.NuevoPrefab("TextoIzqDer"), "Opcion", TemplateOpcion.Tipo.Texto),
			toggleOnOff = Toggle(EngineHost.NuevoPrefab("ToggleOnOff"), "Opcion"),
		};

		Audios = ScriptableObject.CreateInstance<LibreriaAudio>();
		Audios.audios = new[] { Sonido("Menu", "Mover"), Sonido("Menu", "Aceptar"), Sonido("Menu", "Volver"), Sonido("Menu", "CambioModo") };

		PrefabPopUp = ConstruirPopUp();
		AvisoReplay = ConstruirAvisoReplay();
	}

	// A mode: its name and description keys, a blank card and its round controller (a prefab: its Awake never runs).
	static DescriptorModoJuego Modo<T>(string id, bool bloqueado) where T : ControlRonda
	{
		var modo = ScriptableObject.CreateInstance<DescriptorModoJuego>();
		modo.name = modo.id = id;
		modo.Nombre = "modos/" + id;
		modo.Explicacion = "modos/" + id + "/explicacion";
		modo.SplashScreen = EngineHost.NuevoPrefab("Tarjeta " + id);
		modo.SplashScreen.AddComponent<Image>();
		modo.Ronda = EngineHost.NuevoPrefab("Ronda " + id).AddComponent<T>();
		Campo(modo, "bloqueadoPorDefecto", bloqueado);
		return modo;
	}

	static Mundo Mundo(string id, bool bloqueado)
	{
		return new Mundo
		{
			id = id,
			nombre = "mundos/" + id,
			niveles = new List<string> { $"Assets/Scenes/Niveles/{id}1.unity", $"Assets/Scenes/Niveles/{id}2.unity" },
			nivelesSinglePlayer = new List<NivelSinglePlayer>(),
			skinsAsociados = new List<int>(),
			paletas = new int[0],
			bloqueadoPorDefecto = bloqueado,
		};
	}

	// An option of a menu: its name text and, for a text option, its value text.
	public static TemplateOpcion Opcion(GameObject go, string nombre, TemplateOpcion.Tipo tipo)
	{
		var opcion = go.AddComponent<TemplateOpcion>();
		Campo(opcion, "tipo", tipo);
		Campo(opcion, "textoOpcion", Hijo(go, "Nombre").AddComponent<Text>());
		opcion.Nombre = nombre;
		if (tipo == TemplateOpcion.Tipo.Texto) Campo(opcion, "textoValor", Hijo(go, "Valor").AddComponent<Text>());
		return opcion;
	}

	public static TemplateOpcion Toggle(GameObject go, string nombre)
	{
		var opcion = Opcion(go, nombre, TemplateOpcion.Tipo.Texto);
		Campo(opcion, "opcionBinaria", true);
		Campo(opcion, "textoOn", "On");
		Campo(opcion, "textoOff", "Off");
		return opcion;
	}

	// The generic popup: title, subtitle, buttons and the place its content goes.
	static PopUpGenerico ConstruirPopUp()
	{
		var go = EngineHost.NuevoPrefab("PopUpGenerico");
		go.AddComponent<Canvas>();
		var popUp = go.AddComponent<PopUpGenerico>();
		popUp.textoTitulo = Hijo(go, "Titulo").AddComponent<Text>();
		popUp.textoSubtitulo = Hijo(go, "Subtitulo").AddComponent<Text>();
		popUp.botones = Hijo(go, "Botones").AddComponent<PopUpBotones>();
		popUp.contenido = Rect(go, "Contenido");
		return popUp;
	}

	// The one-time warning shown when the replay is turned on.
	static MenuAvisoConfirmar ConstruirAvisoReplay()
	{
		var go = Contenido<PopupContenido>("AvisoReplay", "avisos/replay", "avisos/replay/explicacion").gameObject;
		var aviso = go.AddComponent<MenuAvisoConfirmar>();
		aviso.keyYaMostrado = "MenuConfigMultiplayer.avisoReplay";
		aviso.controlDefault = go.AddComponent<InputTodos>();
		aviso.botAceptar = Opcion(Hijo(go, "Aceptar"), "OK", TemplateOpcion.Tipo.Boton);
		aviso.botAceptar.transform.localPosition = Vector3.up;
		aviso.botCancelar = Opcion(Hijo(go, "Cancelar"), "Cancel", TemplateOpcion.Tipo.Boton);
		return aviso;
	}
}
