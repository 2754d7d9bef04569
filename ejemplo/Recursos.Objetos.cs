// Visibility and items: the brawler's camouflage sounds and aim-assist target, the weapon item's throw
// (ItemRevoleado), the power-ups the items carry (each a Colectable with its id), the extra life's shock, the
// ball's charge icon and the traps' effect.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Recursos
{
	public static List<PowerUp> PowerUps;
	public static SpriteCarga IconoCargaPelota;
	public static VfxBasico VfxTrampa;

	static void ConstruirObjetos()
	{
		// Camouflage: the brawler's sounds for hiding and showing; every brawler is a target of the aim assist.
		var audio = PrefabShadowBrawler.GetComponent<ShadowBrawlerAudio>();
		audio.camuflar = "Personaje.Camuflar";
		audio.camuflarNot = "Personaje.CamuflarNot";
		Audios.audios = Audios.audios.Concat(new[] { Sonido("Personaje", "Camuflar"), Sonido("Personaje", "CamuflarNot") }).ToArray();
		PrefabShadowBrawler.gameObject.AddComponent<AimAssist>();

		// A weapon left behind flies off in an arc and lands where it is picked up again; power-ups go on touch.
		var revoleado = EngineHost.NuevoPrefab("ItemRevoleado");
		revoleado.layer = CapaCadaveres;
		revoleado.AddComponent<CircleCollider2D>().radius = 0.15f;
		ItemArma.itemRevoleado = revoleado.AddComponent<ItemRevoleado>();
		revoleado.GetComponent<Rigidbody2D>().freezeRotation = true;
		ItemPowerUp.agarraOnTouch = true;

		var invencible = PowerUp<PowerUpInvencibleStun>("invenciblestun");
		var slowMo = PowerUp<PowerUpSlowMo>("slowmo");
		slowMo.duracion = 3f;
		var superEscudo = PowerUp<PowerUpSuperShield>("superescudo");
		superEscudo.usos = 3;
		superEscudo.proteccion = ConstruirEscudo();
		var todosVisibles = PowerUp<PowerUpTodosVisibles>("todosvisibles");
		todosVisibles.duracion = 5f;
		var vidaExtra = PowerUp<PowerUpVidaExtra>("vidaextra");
		vidaExtra.usos = 1;
		vidaExtra.vfxTerminar = Choque();
		PowerUps = new List<PowerUp> { invencible, slowMo, superEscudo, todosVisibles, vidaExtra };

		// The ball's throw charge, shown over it while its holder holds the attack.
		IconoCargaPelota = IconoCarga<SpriteCarga>("CargaPelota");
		// A trap going off, in the colour of the brawler that set it off.
		VfxTrampa = Vfx("Trampa");
		VfxTrampa.gameObject.AddComponent<ColorAgrupado>();
	}

	public static void ConfigurarObjetos(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.listaDePowerUps.AddRange(PowerUps);
	}

	static T PowerUp<T>(string id) where T : PowerUp
	{
		var powerUp = EngineHost.NuevoPrefab("PowerUp " + id).AddComponent<T>();
		Campo(powerUp, "id", id);
		return powerUp;
	}

	// The extra life's shock: where the hit was cancelled, it stuns the other brawlers around for a second.
	static VfxBasico Choque()
	{
		var vfx = Vfx("Choque");
		var area = Hijo(vfx.gameObject, "Area");
		var circulo = area.AddComponent<CircleCollider2D>();
		circulo.isTrigger = true;
		circulo.radius = 1.5f;
		var efecto = area.AddComponent<EfectoEnArea>();
		efecto.stun = true;
		efecto.tiempoStun = 1f;
		efecto.contactFilter = new ContactFilter2D { useLayerMask = true, layerMask = 1 << CapaPersonajes };
		efecto.enabled = false;
		return vfx;
	}
}
