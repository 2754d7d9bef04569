// The options: the MenuOpciones prefab (the options scene holds one; the pause menu can open it) with its
// sub-menu prefabs (controls with the control-editing sub-menu, palettes, graphics, audio, the debug menu), the
// option templates they instantiate, the second palette and the rumble of a brawler appearing and dying.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Recursos
{
	public static DefinicionPaleta PaletaNoche;
	public static MenuOpciones PrefabOpciones;
	public static VibracionControl VibracionNacer, VibracionMorir;
	static TemplateOpcion botonSinConfirmar, botonConfirmar, opcionControl;

	static void ConstruirOpciones()
	{
		PaletaNoche = ScriptableObject.CreateInstance<DefinicionPaleta>();
		PaletaNoche.name = "Noche";
		PaletaNoche.escenario = new Color[]
		{
			new Color32(0, 0, 24, 255), new Color32(12, 12, 48, 255), new Color32(24, 48, 96, 255), new Color32(96, 128, 200, 255), new Color32(200, 230, 255, 255),
		};

		botonSinConfirmar = Opcion(EngineHost.NuevoPrefab("BotonSinConfirmar"), "Opcion", TemplateOpcion.Tipo.Boton);
		botonConfirmar = Opcion(EngineHost.NuevoPrefab("BotonConfirmar"), "Opcion", TemplateOpcion.Tipo.Boton);
		Campo(botonConfirmar, "botonDebeConfirmar", true);
		Campo(botonConfirmar, "animatorValor", Hijo(botonConfirmar.gameObject, "Confirmar").AddComponent<Animator>());
		opcionControl = Opcion(EngineHost.NuevoPrefab("OpcionControl"), "Opcion", TemplateOpcion.Tipo.Control);
		Campo(opcionControl, "textoValor", Hijo(opcionControl.gameObject, "Valor").AddComponent<Text>());

		var go = EngineHost.NuevoPrefab("MenuOpciones");
		var menu = PrefabOpciones = go.AddComponent<MenuOpciones>();
		menu.AlCerrar = new UnityEvent();
		menu.controlDefault = go.AddComponent<InputTodos>();
		Traducido(Hijo(go, "Titulo"), "opciones/titulo");
		var lista = Hijo(go, "Lista");
		menu.controles = Boton(lista, "opciones/controles");
		menu.paleta = Boton(lista, "opciones/paletas");
		menu.graficos = Boton(lista, "opciones/graficos");
		menu.audio = Boton(lista, "opciones/audio");
		menu.idioma = Texto(lista, "opciones/idioma");
		menu.debugero = botonSinConfirmar;
		// The prompt of the back button, shown for the keyboard or for a pad.
		var aviso = Hijo(go, "AvisoVolver");
		aviso.AddComponent<Animator>();
		aviso.AddComponent<VariacionPorTeclado>().variableTipoInput = "tipoInput";

		menu.menuAudio = ConstruirMenuAudio();
		menu.menuGraficos = ConstruirMenuGraficos();
		menu.menuPaleta = ConstruirMenuPaletas();
		menu.menuControles = ConstruirMenuControles();
		menu.menuDebugero = ConstruirMenuDebug();

		// A pad rumbles when its brawler appears (fading out over a second) and when it dies (a short full jolt).
		VibracionNacer = Vibracion("VibracionNacer", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)), 1f);
		VibracionMorir = Vibracion("VibracionMorir", AnimationCurve.Constant(0f, 1f, 1f), 0.4f);
		var efectos = PrefabShadowBrawler.GetComponent<EfectosJugador>();
		efectos.vibracionNacer = VibracionNacer;
		efectos.vibracionMorir = VibracionMorir;
	}

	// The configuration's defaults: Unity reads the language packs in name order, so the first pack by name
	// (english) is the language of a first start; the folder's listing here comes in no set order.
	public static void ConfigurarOpciones(ConfiguracionShadowBrawlers configuracion)
	{
		var paquetes = Directory.GetFiles(Path.Combine(Application.dataPath, "textoslocalizacion"), "*.json");
		Campo(configuracion.valoresConfigurables.idioma, "valorInt", System.Array.IndexOf(paquetes, paquetes.Min(System.StringComparer.Ordinal)));
	}

	static MenuAudio ConstruirMenuAudio()
	{
		var go = EngineHost.NuevoPrefab("MenuAudio");
		var menu = go.AddComponent<MenuAudio>();
		menu.volverCierra = true;
		var lista = Hijo(go, "Lista");
		menu.musica = Barras(lista, "audio/musica", menu.cantidadBarritasMusica);
		menu.sonido = Barras(lista, "audio/sonido", menu.cantidadBarritasSonido);
		menu.ambiente = Barras(lista, "audio/ambiente", menu.cantidadBarritasAmbiente);
		return menu;
	}

	static MenuGraficos ConstruirMenuGraficos()
	{
		var go = EngineHost.NuevoPrefab("MenuGraficos");
		var menu = go.AddComponent<MenuGraficos>();
		menu.volverCierra = true;
		var lista = Hijo(go, "Lista");
		menu.pantallaCompleta = Texto(lista, "graficos/pantalla");
		menu.resolucion = Texto(lista, "graficos/resolucion");
		menu.vsyncTilde = Tilde(lista, "graficos/vsync");
		menu.gama = Barras(lista, "graficos/gama", menu.cantidadBarritasGama);
		menu.calidadGraficos = Texto(lista, "graficos/calidad");
		menu.calidadParticulasOpc = Texto(lista, "graficos/particulas");
		menu.calidadTexturasOpc = Texto(lista, "graficos/texturas");
		menu.antiAliasing = Texto(lista, "graficos/antialiasing");
		menu.postprocTilde = Tilde(lista, "graficos/postprocesado");
		menu.graficosChiste = Tilde(lista, "graficos/ciclapaletas");
		return menu;
	}

	// One button per palette after the palette-cycling toggle.
	static MenuPaletas ConstruirMenuPaletas()
	{
		var go = EngineHost.NuevoPrefab("MenuPaletas");
		var menu = go.AddComponent<MenuPaletas>();
		menu.volverCierra = true;
		menu.padreLista = Hijo(go, "Lista").AddComponent<VerticalLayoutGroup>();
		menu.templateOpcionRefe = botonSinConfirmar;
		menu.tildeCiclaPaletas = Templates.toggleOnOff;
		menu.sCiclaPaletas = "paletas/cicla";
		return menu;
	}

	// The control to edit (left/right), save and undo; accepting the control opens its sub-menu.
	static MenuControles ConstruirMenuControles()
	{
		var go = EngineHost.NuevoPrefab("MenuControles");
		var menu = go.AddComponent<MenuControles>();
		menu.volverCierra = true;
		var lista = Hijo(go, "Lista");
		menu.seleccionControl = Texto(lista, "controles/control");
		menu.guardar = Boton(lista, "controles/guardar");
		menu.undo = Boton(lista, "controles/deshacer");
		menu.containerSubmenus = Rect(go, "Submenus");
		menu.prefabConfigControl = ConstruirSubmenuControl();
		return menu;
	}

	// The sub-menu the control types' generators fill with one option per key or pad action, or a notice.
	static SubmenuConfigControl ConstruirSubmenuControl()
	{
		var go = EngineHost.NuevoPrefab("SubmenuConfigControl");
		var sub = go.AddComponent<SubmenuConfigControl>();
		sub.enabled = false;
		sub.volverCierra = true;
		sub.notifText = Hijo(go, "Aviso").AddComponent<Text>();
		sub.canvasListaOpciones = Hijo(go, "ListaOpciones").AddComponent<Canvas>();
		sub.contenedorOpciones = Rect(sub.canvasListaOpciones.gameObject, "Opciones");
		sub.contenedorReset = Rect(go, "Reset");
		sub.factoryReset = Boton(sub.contenedorReset.gameObject, "controles/reset");
		sub.opcionBase = opcionControl;
		sub.sAlternativo = "controles/alternativo";
		sub.sSaltar = "controles/Jump";
		sub.sAtacar = "controles/Attack";
		sub.sEscudo = "controles/Block";
		sub.sDash = "controles/Dash";
		sub.sCamuflar = "controles/Camuflar";
		sub.sTaunt = "controles/Taunt";
		sub.sPausa = "controles/Pausa";
		sub.sVolver = "controles/Volver";
		sub.sAceptar = "controles/Aceptar";
		sub.sCancelar = "controles/cancelar";
		sub.sConfig = "controles/Config";
		sub.sArriba = "controles/arriba";
		sub.sAbajo = "controles/abajo";
		sub.sIzq = "controles/izquierda";
		sub.sDer = "controles/derecha";
		sub.sTeclado = "inputdevice/teclado";
		sub.sGamepad = "inputdevice/rewiredpad";
		sub.sSinAsignar = "controles/sinasignar";
		return sub;
	}

	static MenuExtraDebugero ConstruirMenuDebug()
	{
		var go = EngineHost.NuevoPrefab("MenuExtraDebugero");
		var menu = go.AddComponent<MenuExtraDebugero>();
		menu.volverCierra = true;
		menu.contenedorLista = Rect(go, "Lista");
		menu.templateBoton = botonSinConfirmar;
		menu.templateBotonConfirm = botonConfirmar;
		menu.templateTilde = Templates.toggleOnOff;
		return menu;
	}

	// Options of the menus' own: their names come from the language pack.
	static TemplateOpcion Boton(GameObject padre, string clave)
	{
		return Traducida(Opcion(Hijo(padre, clave), "", TemplateOpcion.Tipo.Boton), clave);
	}

	static TemplateOpcion Texto(GameObject padre, string clave)
	{
		return Traducida(Opcion(Hijo(padre, clave), "", TemplateOpcion.Tipo.Texto), clave);
	}

	static TemplateOpcion Tilde(GameObject padre, string clave)
	{
		return Traducida(Toggle(Hijo(padre, clave), ""), clave);
	}

	// Bars: the value's text and one animator per bar (its "activo" lit up to the value).
	static TemplateOpcion Barras(GameObject padre, string clave, int cantidad)
	{
		var opcion = Texto(padre, clave);
		Campo(opcion, "tipo", TemplateOpcion.Tipo.Barra);
		var barras = Hijo(opcion.gameObject, "Barras");
		for (int i = 0; i < cantidad; i++) Hijo(barras, "Barra").AddComponent<Animator>();
		Campo(opcion, "animatorValor", barras.transform.GetChild(0).GetComponent<Animator>());
		return opcion;
	}

	// Its name text is its first child.
	static TemplateOpcion Traducida(TemplateOpcion opcion, string clave)
	{
		Traducido(opcion.transform.GetChild(0).gameObject, clave);
		return opcion;
	}

	public static void Traducido(GameObject go, string clave)
	{
		if (!go.GetComponent<Text>()) go.AddComponent<Text>();
		Campo(go.AddComponent<TraductorDeText>(), "key", (Traductor.String)clave);
	}

	// Off in the prefab: Instanciar gives it its control, then enables it.
	static VibracionControl Vibracion(string nombre, AnimationCurve curva, float duracion)
	{
		var vibracion = EngineHost.NuevoPrefab(nombre).AddComponent<VibracionControl>();
		vibracion.curvaIzq = vibracion.curvaDer = curva;
		vibracion.duracion = duracion;
		vibracion.repeticiones = 1;
		vibracion.enabled = false;
		return vibracion;
	}
}
