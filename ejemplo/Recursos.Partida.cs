// What the rounds instantiate: the weapon and power-up items of the Pateame points, the floating points, the
// round-start and item effects, Headhunters' saw and the first-time tip of each mode.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Recursos
{
	public static Item ItemArma, ItemPowerUp;
	public static MuestraPuntos PrefabMuestraPuntos;
	public static MenuPausa PrefabPausa;

	static void ConstruirPartida()
	{
		ItemArma = Item("ItemArma", global::Item.Clase.Arma);
		ItemPowerUp = Item("ItemPowerUp", global::Item.Clase.PowerUp);

		var muestra = EngineHost.NuevoPrefab("MuestraPuntos");
		PrefabMuestraPuntos = muestra.AddComponent<MuestraPuntos>();
		PrefabMuestraPuntos.texto = Hijo(muestra, "Texto").AddComponent<Text>();

		// Headhunters' saw: a neutral, lethal attack that stays ten seconds where it appears.
		var sierra = EngineHost.NuevoPrefab("Sierra");
		sierra.layer = CapaAtaques;
		var circulo = sierra.AddComponent<CircleCollider2D>();
		circulo.isTrigger = true;
		circulo.radius = 0.4f;
		var ataque = sierra.AddComponent<Ataque>();
		ataque.esLetal = true;
		ataque.Duracion = 10f;
		var headhunters = (ControlRondaHeadhunters)Modos[0].Ronda;
		headhunters.Peligro = headhunters.PeligroIgnoraPasables = sierra;
		headhunters.vfxSierraSpawn = Vfx("SierraSpawn");

		PrefabPausa = ConstruirPausa();

		foreach (var modo in Modos)
			modo.popupTip = Contenido<PopupContenido>("Tip " + modo.id, "tips/titulo", modo.Explicacion.key);
	}

	public static void ConfigurarPartida(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.prefabArmaAgarrable = ItemArma;
		configuracion.prefabPowerUpAgarrable = ItemPowerUp;
		configuracion.muestraPuntos = PrefabMuestraPuntos;
		configuracion.menuDePausa = PrefabPausa;
		configuracion.vfxInicioDeRonda = Vfx("InicioDeRonda");
		configuracion.powerUpsConfig.vfxAparecePowerUp = Vfx("AparecePowerUp");
		configuracion.powerUpsConfig.vfxPowerUpFlash = Vfx("PowerUpFlash");
	}

	// The pause menu a round enables: its options show when a player pauses, over its background, in the pausing
	// player's colour (its frame and the options' names) with that player's portrait; a control with no player
	// gets Join, whose skin and colour show in the portrait with the team stamp when it joins a team. Options opens
	// the options menu. Its canvas starts off (resuming waits for it to be off, which in Unity its animation does).
	static MenuPausa ConstruirPausa()
	{
		var go = EngineHost.NuevoPrefab("MenuPausa");
		go.AddComponent<Canvas>().enabled = false;
		var pausa = go.AddComponent<MenuPausa>();
		pausa.fondo = Hijo(go, "Fondo").AddComponent<Image>();
		pausa.resume = BotonOculto(go, "Resume");
		pausa.restart = BotonOculto(go, "Restart");
		pausa.options = BotonOculto(go, "Options");
		pausa.join = BotonOculto(go, "Join");
		pausa.menu = BotonOculto(go, "Main menu");
		pausa.opcionesPrefab = PrefabOpciones;
		pausa.colorear = new[] { Hijo(go, "Marco").AddComponent<Image>() };
		pausa.colorearText = new[] { pausa.resume, pausa.restart, pausa.options, pausa.join, pausa.menu }
			.Select(o => o.GetComponentsInChildren<Text>(true)[0]).ToArray();
		pausa.containerPerfil = Rect(go, "Perfil");
		pausa.teamStamp = Hijo(go, "TeamStamp").AddComponent<Animator>();
		pausa.teamStamp.gameObject.SetActive(false);
		return pausa;
	}

	static TemplateOpcion BotonOculto(GameObject menu, string nombre)
	{
		var boton = Opcion(Hijo(menu, nombre), nombre, TemplateOpcion.Tipo.Boton);
		boton.gameObject.SetActive(false);
		return boton;
	}

	// An item waiting on the floor to be picked up: it comes out (enabled) when the round's effect ends.
	static Item Item(string nombre, Item.Clase clase)
	{
		var go = EngineHost.NuevoPrefab(nombre);
		go.AddComponent<CircleCollider2D>().isTrigger = true;
		var item = go.AddComponent<Item>();
		Campo(item, "clase", clase);
		item.enabled = false;
		return item;
	}
}
