// The versus menu: the mode carousel (MenuModoVersus with its card, texts and buttons), the worlds menu and the
// match rules menu, driven by every control: left/right change mode, accept starts, back returns, config opens the rules.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Escenas
{
	public static void MenuVersus()
	{
		Camara();
		var go = new GameObject("MenuModoVersus");
		var menu = go.AddComponent<MenuModoVersus>();
		menu.textoLockeado = "versus/bloqueado";
		menu.textoLockeadoDescripcion = "versus/bloqueado/explicacion";
		menu.textoComingSoon = "versus/pronto";
		menu.textoNombre = Recursos.Hijo(go, "Nombre").AddComponent<Text>();
		menu.textoExplicacion = Recursos.Hijo(go, "Explicacion").AddComponent<Text>();
		menu.FlechaIzquierda = Recursos.Hijo(go, "FlechaIzquierda").AddComponent<Animator>();
		menu.FlechaDerecha = Recursos.Hijo(go, "FlechaDerecha").AddComponent<Animator>();
		menu.BotonAceptar = Recursos.Hijo(go, "BotonAceptar").AddComponent<Animator>();
		menu.BotonVolver = Recursos.Hijo(go, "BotonVolver").AddComponent<Animator>();
		menu.stateFlechaActiva = "Activa";
		menu.triggerBotonPresionado = "Presionado";
		menu.padreTarjetas = Recursos.Hijo(go, "Tarjetas").transform;

		var tarjeta = Recursos.Hijo(go, "Tarjeta").AddComponent<MenuTarjeta>();
		tarjeta.candado = Recursos.Hijo(tarjeta.gameObject, "Candado");
		tarjeta.candado.AddComponent<Text>().text = "[locked]";
		tarjeta.candado.SetActive(false);
		menu.referenciaTarjeta = tarjeta;

		menu.menuMundos = MenuMundos(go, false);
		menu.menuConfigPrefab = MenuConfig(go);

		var eventos = go.AddComponent<ControlEventos>();
		eventos.Control = go.AddComponent<InputTodos>();
		eventos.AlIzquierda.AddListener(menu.DoAnterior);
		eventos.AlDerecha.AddListener(menu.DoSiguiente);
		eventos.AlSaltar.AddListener(menu.DoAceptar);
		eventos.AlStart.AddListener(menu.DoAceptar);
		eventos.AlVolver.AddListener(menu.DoVolver);
		eventos.AlConfig.AddListener(menu.DoConfigMultiplayer);
	}

	// One toggle per world (locked worlds get the inert one), then back and continue; closed until opened.
	// On the carousel, back (the control's) is the carousel's own, which closes it.
	static MenuMundos MenuMundos(GameObject padre, bool conVolver)
	{
		var go = Recursos.Hijo(padre, "MenuMundos");
		var mundos = go.AddComponent<MenuMundos>();
		mundos.enabled = false;
		mundos.controlDefault = go.AddComponent<InputTodos>();
		mundos.containerLista = Recursos.Rect(go, "Lista");
		var toggle = Recursos.Toggle(Recursos.Hijo(go, "ToggleMundo"), "Mundo");
		toggle.gameObject.AddComponent<Animator>();
		toggle.gameObject.AddComponent<ToggleMundoAnimator>().templateOpcion = toggle;
		mundos.templateMundoActivo = toggle;
		mundos.templateMundoBloqueado = Recursos.Opcion(Recursos.Hijo(go, "MundoBloqueado"), "[locked]", TemplateOpcion.Tipo.Icono);
		Recursos.Campo(mundos.templateMundoBloqueado, "opcionBinaria", true);
		if (conVolver) mundos.botonVolver = Recursos.Opcion(Recursos.Hijo(go, "Volver"), "Back", TemplateOpcion.Tipo.Boton);
		mundos.botonContinuar = Recursos.Opcion(Recursos.Hijo(go, "Continuar"), "Continue", TemplateOpcion.Tipo.Boton);
		return mundos;
	}

	// The match rules: their title, start, worlds, the lobby and replay toggles, the mode's own options, reset and back.
	static MenuConfigMultiplayer MenuConfig(GameObject padre)
	{
		var go = Recursos.Hijo(padre, "MenuConfigMultiplayer");
		var config = go.AddComponent<MenuConfigMultiplayer>();
		config.enabled = false;
		config.AlCerrar = new UnityEvent();
		config.AlIniciar = new UnityEvent();
		config.controlDefault = go.AddComponent<InputTodos>();
		config.textTituloConfig = Recursos.Hijo(go, "Titulo").AddComponent<Text>();
		config.botonIniciar = Boton(go, "Start");
		config.botonMenuMundos = Boton(go, "Worlds");
		config.botonReset = Boton(go, "Reset");
		config.botonVolver = Boton(go, "Back");
		config.botonTilde = Recursos.Templates.toggleOnOff;
		config.menuConfirmarReplay = Recursos.AvisoReplay;
		config.menuMundos = MenuMundos(go, true);
		return config;
	}

	// A button hidden until its menu shows its options.
	static TemplateOpcion Boton(GameObject menu, string nombre)
	{
		var boton = Opcion(menu, nombre);
		boton.enabled = false;
		return boton;
	}
}
