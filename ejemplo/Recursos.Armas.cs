// The ranged and special weapons and the abilities: the bow and its arrow, the paint bow, the multi-bow, the kunai
// (a tap throws, a charge throws farther and pierces), the shurikens, the kama (thrown, dropped, called back), the
// hammer (tap, charged, aerial slam with its area effect), their charge bars; the brawler's dash, and the power-ups
// that bring the blink shield, a longer dash and the dancing decoy.
using UnityEngine;

public static partial class Recursos
{
	public static ArcoMultiflex Arco, ArcoPintura, Multiflecha;
	public static KunaiMultiflex Kunai;
	public static ShurikensMultiflex Shurikens;
	public static KamaMultiflex Kama;
	public static MazoMultiflex Mazo;
	public static PowerUp PowerUpBlink, PowerUpDash;
	public static PowerUpDecoy PowerUpDecoy;

	static void ConstruirArmas()
	{
		// A dropped arrow falls on the floor and meets nothing else.
		int neutral = LayerMask.NameToLayer("NeutralNoChocante");
		foreach (var capa in new[] { neutral, CapaPersonajes, CapaCadaveres, CapaAtaques })
			Physics2D.IgnoreLayerCollision(neutral, capa);

		var flecha = Proyectil<Flecha>("Flecha", new Vector2(0.4f, 0.1f), 12f, 8f);
		flecha.dejaFlechita = true;
		flecha.Duracion = 1f;
		var pintura = Proyectil<FlechaPintura>("FlechaPintura", new Vector2(0.4f, 0.1f), 12f, 8f);
		Arco = Arma<ArcoMultiflex>("arco", flecha);
		Arco.iconoCarga = IconoCarga<SpriteCarga>("CargaArco");
		ArcoPintura = Arma<ArcoMultiflex>("arcopintura", pintura);
		ArcoPintura.iconoCarga = Arco.iconoCarga;

		var multiple = EngineHost.NuevoPrefab("AtaqueMultipleFlechas").AddComponent<AtaqueMultipleFlechas>();
		multiple.prefabFlecha = flecha;
		multiple.cantidad = 5;
		multiple.anguloCono = 40f;
		Multiflecha = Arma<ArcoMultiflex>("multiflecha", multiple);
		Multiflecha.iconoCarga = Arco.iconoCarga;

		var kunai = Proyectil<Flecha>("KunaiLanzado", new Vector2(0.3f, 0.1f), 12f, 3f);
		kunai.transform.localPosition = new Vector3(0.3f, 0f, 0f);
		Kunai = Arma<KunaiMultiflex>("kunai", null);
		Kunai.prefabsAtaqueCombo = new Ataque[] { kunai };
		Kunai.prefabAtaqueProyectil = Proyectil<Flecha>("KunaiCargado", new Vector2(0.3f, 0.1f), 14f, 10f);
		((Flecha)Kunai.prefabAtaqueProyectil).atraviesa = true;
		var cargaKunai = IconoCarga<SpriteCargaAnimacion>("CargaKunai");
		cargaKunai.anim = Hijo(cargaKunai.gameObject, "Animacion").AddComponent<Animator>();
		cargaKunai.animVarTiempo = "tiempo";
		Kunai.iconoCarga = cargaKunai;

		var shuriken = Proyectil<Flecha>("Shuriken", new Vector2(0.2f, 0.2f), 10f, 6f);
		shuriken.transform.localPosition = new Vector3(0.3f, 0f, 0f);
		Shurikens = Arma<ShurikensMultiflex>("shurikens", shuriken);
		Shurikens.enfriamiento = 1f;

		Kama = ConstruirKama();
		Mazo = ConstruirMazo();

		PowerUpBlink = PowerUpDeHabilidad("blink");
		var blink = EngineHost.NuevoPrefab("EscudoMultiflexBlink").AddComponent<EscudoMultiflexBlink>();
		blink.prefabEscudo = ((EscudoMultiflex)PrefabShadowBrawler.habilidadDefensivaInicial).prefabEscudo;
		blink.atacarAutomatico = true;
		blink.layersSolidos = 1 << CapaSolidos;
		PowerUpBlink.proteccion = blink;

		PowerUpDash = PowerUpDeHabilidad("superdash");
		var dash = EngineHost.NuevoPrefab("HabilidadDash").AddComponent<HabilidadDash>();
		dash.FactorVelocidad = 4f;
		dash.RecargaEnAire = true;
		PowerUpDash.movilidad = dash;

		PowerUpDecoy = ConstruirDecoy();
	}

	public static void ConfigurarArmas(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.listaDeArmas.AddRange(new Arma[] { Arco, ArcoPintura, Multiflecha, Kunai, Shurikens, Kama, Mazo });
		configuracion.listaDePowerUps.AddRange(new PowerUp[] { PowerUpBlink, PowerUpDash, PowerUpDecoy });
	}

	// A weapon with its id, its name key and the attack it makes.
	static T Arma<T>(string id, Ataque ataque) where T : ArmaMultiflex
	{
		var arma = EngineHost.NuevoPrefab(id).AddComponent<T>();
		Campo(arma, "id", id);
		arma.Nombre = "armas/" + id;
		arma.prefabAtaque = ataque;
		return arma;
	}

	// A projectile: a lethal, ranged, interruptible attack that flies straight, is attackable (it clashes) and
	// stops at solid ground; a range of 0 has no end.
	static T Proyectil<T>(string nombre, Vector2 tam, float velocidad, float rango) where T : Flecha
	{
		var go = EngineHost.NuevoPrefab(nombre);
		go.layer = CapaAtaques;
		var caja = go.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = tam;
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		go.AddComponent<Atacable>();
		var proyectil = go.AddComponent<T>();
		proyectil.esLetal = proyectil.esDeRango = proyectil.interrumpible = true;
		proyectil.Velocidad = Vector2.right * velocidad;
		proyectil.rango = rango;
		proyectil.layersImpasables = 1 << CapaSolidos;
		return proyectil;
	}

	// A charge bar: a blank sprite whose width follows the charge.
	static T IconoCarga<T>(string nombre) where T : SpriteCarga
	{
		var go = EngineHost.NuevoPrefab(nombre);
		var barra = Hijo(go, "Barra").AddComponent<SpriteRenderer>();
		barra.transform.localPosition = new Vector3(0f, 0.6f, 0f);
		var icono = go.AddComponent<T>();
		Campo(icono, "sprite", barra);
		icono.size = new Vector2(0.8f, 0.1f);
		icono.curvaCarga = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		return icono;
	}

	// The kama flies to its range or to a wall and drops there in its owner's colour; the next press calls it back
	// through walls and brawlers to its owner.
	static KamaMultiflex ConstruirKama()
	{
		var kama = Arma<KamaMultiflex>("kama", Proyectil<AtaqueKama>("KamaLanzada", new Vector2(0.4f, 0.4f), 10f, 6f));
		kama.prefabAtaqueVolver = Proyectil<AtaqueKama>("KamaVuelve", new Vector2(0.4f, 0.4f), 10f, 0f);
		kama.layersImpasablesIr = 1 << CapaSolidos;
		kama.volverAtraviesa = true;
		kama.vfxVolver = Vfx("KamaVuelve");
		kama.vfxAtajar = Vfx("KamaAtajada");

		var caida = EngineHost.NuevoPrefab("KamaCaida");
		caida.layer = CapaCadaveres;
		caida.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.2f);
		caida.AddComponent<Rigidbody2D>();
		caida.AddComponent<SpriteRenderer>();
		caida.AddComponent<ColorAgrupado>();
		kama.kamaDropPrefab = caida.transform;
		return kama;
	}

	// The hammer: a slow blow in front (a tap), a wider one when charged on the ground, and from the air a fall
	// whose landing stuns and pushes those around. Its blows are attackable: a melee attack that meets one is parried.
	static MazoMultiflex ConstruirMazo()
	{
		var golpe = Vfx("GolpeMazo");
		var area = Hijo(golpe.gameObject, "Area");
		area.AddComponent<CircleCollider2D>().radius = 1.5f;
		var efecto = area.AddComponent<EfectoEnArea>();
		efecto.enabled = false;
		efecto.contactFilter = new ContactFilter2D { useLayerMask = true, layerMask = 1 << CapaPersonajes };
		efecto.stun = efecto.empujar = true;
		efecto.tiempoStun = 1f;
		efecto.tiempoEmpuje = 0.2f;
		efecto.velocidadEmpuje = 6f;
		efecto.tipoEmpuje = EfectoEnArea.TipoEmpuje.Radial;

		var mazo = Arma<MazoMultiflex>("mazo", null);
		mazo.Duracion = 0.25f;
		mazo.enfriamiento = 0.5f;
		mazo.tiempoCarga = 0.5f;
		mazo.prefabAtaqueNormal = GolpeMazo("GolpeMazoNormal", new Vector2(0.5f, 0f), new Vector2(0.8f, 0.6f), null);
		mazo.prefabAtaqueCargado = GolpeMazo("GolpeMazoCargado", new Vector2(0.7f, 0f), new Vector2(1.2f, 0.8f), null);
		mazo.prefabAtaqueAire = GolpeMazo("GolpeMazoAire", new Vector2(0f, -0.3f), new Vector2(0.8f, 0.6f), golpe);

		var carga = IconoCarga<SpriteCargaMazo>("CargaMazo");
		Hijo(carga.gameObject, "Animacion").AddComponent<Animator>();
		carga.gameObject.AddComponent<AudioPoolPlayer>();
		carga.cargaTransform = carga.transform.GetChild(0);
		mazo.iconoCarga = carga;
		return mazo;
	}

	// A hammer blow: its box lies off the brawler's centre, so that flipping its scale turns it round.
	static AtaqueMazo GolpeMazo(string nombre, Vector2 centro, Vector2 tam, VfxBasico fx)
	{
		var go = EngineHost.NuevoPrefab(nombre);
		go.layer = CapaAtaques;
		var caja = go.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.offset = centro;
		caja.size = tam;
		go.AddComponent<Atacable>();
		var golpe = go.AddComponent<AtaqueMazo>();
		golpe.FxGolpeaPiso = fx;
		return golpe;
	}

	// The brawler's dash: a burst along its aim, invulnerable while it lasts; a dash up from a jump is a hyper-dash
	// with its trail and burst.
	static DashMultiflex ConstruirDash()
	{
		var dash = EngineHost.NuevoPrefab("DashMultiflex").AddComponent<DashMultiflex>();
		dash.dashSumaSalto = true;
		dash.hyperDashVfxTrail = Vfx("HyperDashEstela");
		dash.hyperDashVfxExplosion = Vfx("HyperDashExplosion");
		return dash;
	}

	// A power-up that, once picked up, takes the place of one of the brawler's abilities while it lives.
	static PowerUp PowerUpDeHabilidad(string id)
	{
		return PowerUpConId(EngineHost.NuevoPrefab(id).AddComponent<PowerUp>(), id);
	}

	static T PowerUpConId<T>(T powerUp, string id) where T : PowerUp
	{
		Campo(powerUp, "id", id);
		powerUp.Nombre = "powerups/" + id;
		return powerUp;
	}

	// The decoy: a tap of the dance key on the ground leaves a dancing double; whoever strikes it is stunned and
	// painted, his attack stopped, and the double is gone.
	static PowerUpDecoy ConstruirDecoy()
	{
		var go = EngineHost.NuevoPrefab("DecoyBailarin");
		go.layer = CapaPersonajes;
		var caja = go.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = new Vector2(0.4f, 0.7f);
		go.AddComponent<Atacable>();
		var decoy = go.AddComponent<DecoyBailarin>();
		decoy.tiempoEfecto = 1.5f;
		decoy.efecto = DecoyBailarin.EfectoType.AturdirYPintar;
		decoy.animStateBaila = "Baila";
		decoy.variableBailaAnim = "baila";

		var powerUp = PowerUpConId(EngineHost.NuevoPrefab("decoy").AddComponent<PowerUpDecoy>(), "decoy");
		powerUp.usos = 1;
		powerUp.decoyBase = decoy;
		return powerUp;
	}
}
