// The pieces of the other versus modes: Ladrón's crystal, its sub-round popup with a slot per player and the
// guards' power-up; Portaluz's light with its time-left text and fill. MataMata needs nothing of its own beyond the
// brawler's ghost, the death effects and the floating points.
using UnityEngine;
using UnityEngine.UI;

public static partial class Recursos
{
	public static JaulaMonstruo Cristal;

	static void ConstruirModos()
	{
		Cristal = ConstruirCristal();
		var ladron = (ControlRondaLadron)Modos[2].Ronda;
		ladron.popUpRondaLadron = ConstruirPopUpLadron();
		ladron.layersSolidos = 1 << CapaSolidos;
		// Each guard comes in seeing the others, the thief in the dark too, for a while.
		ladron.powerUpGuardiasPrefab = EngineHost.NuevoPrefab("PowerUpGuardia").AddComponent<PowerUpTodosVisibles>();
		ladron.powerUpGuardiasPrefab.duracion = 3f;
		((ControlRondaPortaluz)Modos[3].Ronda).LuzPortada = ConstruirLuzPortable();
	}

	public static void ConfigurarModos(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.prefabCristal = Cristal;
	}

	// A crystal: struck by the thief it is stolen; its butterflies take his colour.
	static JaulaMonstruo ConstruirCristal()
	{
		var go = EngineHost.NuevoPrefab("Cristal");
		go.layer = CapaPersonajes;
		var caja = go.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = new Vector2(0.5f, 0.6f);
		go.AddComponent<Atacable>();
		var cristal = go.AddComponent<JaulaMonstruo>();
		cristal.collid = caja;
		cristal.mariposas = Hijo(go, "Mariposas").AddComponent<ParticleSystem>();
		return cristal;
	}

	// The popup before each thief's turn: the round, each player's slot and the thief's mark; the thief's jump or
	// start closes it.
	static PopUpRondaLadron ConstruirPopUpLadron()
	{
		var go = EngineHost.NuevoPrefab("PopUpRondaLadron");
		go.AddComponent<Canvas>();
		go.AddComponent<Animator>();
		var popUp = go.AddComponent<PopUpRondaLadron>();
		popUp.textNumeroRonda = Hijo(go, "Ronda").AddComponent<Text>();
		popUp.slotsJugadores = new SlotPlayerRound[4];
		for (int i = 0; i < 4; i++)
		{
			var slot = Hijo(go, "Slot " + (i + 1)).AddComponent<SlotPlayerRound>();
			slot.icono = Hijo(slot.gameObject, "Icono").AddComponent<Image>();
			slot.texto = Hijo(slot.gameObject, "Texto").AddComponent<Text>();
			slot.marcaLadron = Hijo(slot.gameObject, "Ladron");
			slot.marcaLadron.AddComponent<Text>().text = "Thief";
			slot.marcaLadron.SetActive(false);
			popUp.slotsJugadores[i] = slot;
		}
		return popUp;
	}

	// The light to carry: struck, it follows its carrier and shows the time left and the fill in his colour. Carried at
	// his centre, its circle stays above his feet (a shape of his body that sinks into a one-way platform drops him).
	static LuzPortable ConstruirLuzPortable()
	{
		var go = EngineHost.NuevoPrefab("LuzPortable");
		go.layer = CapaPersonajes;
		var circulo = go.AddComponent<CircleCollider2D>();
		circulo.isTrigger = true;
		circulo.radius = 0.3f;
		go.AddComponent<Atacable>();
		go.AddComponent<Animator>();
		go.AddComponent<ColorAgrupado>();
		var luz = go.AddComponent<LuzPortable>();
		luz.uiCarga = Hijo(go, "Carga").AddComponent<Image>();
		luz.contadorPuntos = Hijo(go, "Tiempo").AddComponent<Text>();
		luz.contadorPuntos.transform.localPosition = new Vector3(0f, 0.8f, 0f);
		luz.contadorPuntos.enabled = false;
		return luz;
	}
}
