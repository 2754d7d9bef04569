// The join room: four slots that any control joins, the room's floor, walls and one-way platform with its spawn
// points and a kill zone below; and the 2-player warning of the modes that have one.
using UnityEngine;
using UnityEngine.UI;

public static partial class Escenas
{
	public static void SalaDeUnion()
	{
		Camara();
		Nivel();

		var go = new GameObject("MenuJoinRoom");
		var sala = go.AddComponent<MenuJoinRoom>();
		sala.start = Recursos.Hijo(go, "Start");
		sala.start.AddComponent<Text>().text = "Press start";
		sala.back = Recursos.Hijo(go, "Back");
		sala.textoEsperandoJugs = Recursos.Hijo(go, "Esperando").AddComponent<Text>();
		sala.textoDosJugadores = "sala/dosjugadores";
		sala.textoDosEquipos = "sala/dosequipos";
		sala.textoJugadoresEligiendo = "sala/eligiendo";
		sala.pjSelectAudio = new[] { "Menu.Aceptar" };
		sala.selectAllAudio = "Menu.Aceptar";
		for (int i = 0; i < 4; i++) sala.espaciosLibres.Add(Espacio(go, i));
	}

	// A slot: its texts, where its brawler appears, its team stamp and the weapon it shows.
	static EspacioJoineable Espacio(GameObject sala, int i)
	{
		var go = Recursos.Hijo(sala, "Espacio " + (i + 1));
		var espacio = go.AddComponent<EspacioJoineable>();
		espacio.Join = Recursos.Hijo(go, "Join").AddComponent<Text>();
		Recursos.Traducido(espacio.Join.gameObject, "sala/unirse");
		espacio.Nombre = Recursos.Hijo(go, "Nombre").AddComponent<Text>();
		espacio.Nombre.gameObject.SetActive(false);
		espacio.ErrorEquipo = Recursos.Hijo(go, "ErrorEquipo").AddComponent<Text>();
		espacio.ErrorEquipo.text = "Team full";
		espacio.ErrorEquipo.enabled = false;
		espacio.PosReferenciaSpawn = Recursos.Rect(go, "Spawn");
		espacio.PosReferenciaSpawn.position = new Vector3(-4.5f + 3f * i, -2f, 0f);
		espacio.teamStampAnimator = Recursos.Hijo(go, "TeamStamp").AddComponent<Animator>();
		espacio.teamStampColor = espacio.teamStampAnimator.gameObject.AddComponent<ColorAgrupado>();
		espacio.stampVariableOn = "on";
		espacio.muestraArma = Recursos.Hijo(go, "MuestraArma").AddComponent<MuestraArma>();
		espacio.muestraArma.gameObject.SetActive(false);
		return espacio;
	}

	// A room 16 wide: floor (with a pit on the left, if asked), walls, a one-way platform in the middle, three spawn
	// points and a kill zone below.
	public static void Nivel(bool pozo = false)
	{
		Bloque("Piso", new Vector2(pozo ? 0.75f : 0f, -3f), new Vector2(pozo ? 13.5f : 16f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-8f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(8f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("Plataforma", new Vector2(0f, -1f), new Vector2(4f, 0.2f), Recursos.CapaPasables);
		foreach (var x in new[] { -5f, 5f, 0f })
			new GameObject("PosicionInicial").AddComponent<PosicionInicial>().transform.position = new Vector3(x, x == 0f ? 0f : -2f, 0f);
		var zona = Bloque("MataSinAtaque", new Vector2(0f, -7f), new Vector2(30f, 1f), 0);
		zona.GetComponent<BoxCollider2D>().isTrigger = true;
		zona.AddComponent<MataSinAtaque>();
	}

	public static GameObject Bloque(string nombre, Vector2 centro, Vector2 tam, int capa)
	{
		var go = new GameObject(nombre);
		go.layer = capa;
		go.transform.position = centro;
		go.AddComponent<BoxCollider2D>().size = tam;
		return go;
	}

	// The warning shown with two players in a mode made for more: switch to the first unlocked mode, or go on.
	public static PopupContenido AvisoPocosJugadores()
	{
		var contenido = Recursos.Contenido<PopupContenido>("AvisoPocosJugadores", "avisos/pocosjugadores", "avisos/pocosjugadores/explicacion");
		var go = contenido.gameObject;
		var menu = go.AddComponent<MenuModoPocosJugadores>();
		menu.controlDefault = go.AddComponent<InputTodos>();
		menu.botonCambiarADethmach = Recursos.Opcion(Recursos.Hijo(go, "Cambiar"), "Switch", TemplateOpcion.Tipo.Boton);
		menu.botonCambiarADethmach.transform.localPosition = Vector3.up;
		menu.botonSeguirAsi = Recursos.Opcion(Recursos.Hijo(go, "Seguir"), "Keep", TemplateOpcion.Tipo.Boton);
		return contenido;
	}
}
