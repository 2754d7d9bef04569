// The single-player campaign: the solo menu (MenuModoSingle with its card, medals and texts, driven by every
// control), the levels (ControlRondaSinglePlayer with its crystals, bell and EscenaDefault, a lamp that lights, and
// the enemies: the forest's guard and birds, the temple's turret, flying eye and GloBot), the levels' shared
// EscenaDefault (the pit that kills) and Casa de Reyes (the ring of the levels and the capsules).
using UnityEngine;
using UnityEngine.UI;

public static partial class Escenas
{
	static void RegistrarSolo()
	{
		EngineHost.RegistrarEscena(Recursos.NivelTutorial, NivelTutorial);
		EngineHost.RegistrarEscena(Recursos.NivelGuardia, NivelGuardia);
		EngineHost.RegistrarEscena(Recursos.NivelTemplo, NivelTemplo);
		EngineHost.RegistrarEscena(Recursos.DefaultSolo, DefaultSolo);
		EngineHost.RegistrarEscena(Recursos.CasaDeReyes, CasaDeReyes);
	}

	// Left/right move the level (or, once accepted, the skin and then the colour), accept goes on, back goes back.
	public static void MenuSolo()
	{
		Camara();
		var go = new GameObject("MenuModoSingle");
		var menu = go.AddComponent<MenuModoSingle>();
		menu.modo = Recursos.PrefabModoSingle;
		menu.textoNombre = Recursos.Hijo(go, "Nombre").AddComponent<Text>();
		menu.textoPersonaje = Recursos.Hijo(go, "Personaje").AddComponent<Text>();
		menu.textoLocked = "solo/bloqueado";
		menu.animatorMenu = go.AddComponent<Animator>();
		menu.colorSeElije = true;
		menu.padrePerfilSkin = Recursos.Hijo(go, "Perfil").transform;
		menu.padreTarjetas = Recursos.Hijo(go, "Tarjetas").transform;
		var tarjeta = Recursos.Hijo(go, "Tarjeta").AddComponent<MenuTarjeta>();
		tarjeta.candado = Recursos.Hijo(tarjeta.gameObject, "Candado");
		tarjeta.candado.SetActive(false);
		menu.referenciaTarjeta = tarjeta;
		menu.iNivelLogro = "nivel";
		menu.medallaCompletado = Recursos.Hijo(go, "MedallaCompletado").AddComponent<Animator>();
		menu.medallaInvisible = Recursos.Hijo(go, "MedallaInvisible").AddComponent<Animator>();
		menu.medallaCodicia = Recursos.Hijo(go, "MedallaCodicia").AddComponent<Animator>();
		menu.medallaTiempo = Recursos.Hijo(go, "MedallaTiempo").AddComponent<Animator>();
		menu.tiempo = Recursos.Hijo(go, "Record").AddComponent<Text>();

		var eventos = go.AddComponent<ControlEventos>();
		eventos.Control = go.AddComponent<InputTodos>();
		eventos.AlIzquierda.AddListener(menu.DoAnterior);
		eventos.AlDerecha.AddListener(menu.DoSiguiente);
		eventos.AlSaltar.AddListener(menu.DoAceptar);
		eventos.AlStart.AddListener(menu.DoAceptar);
		eventos.AlVolver.AddListener(menu.DoVolver);
	}

	// The tutorial: no crystals, the bell rings at once.
	static void NivelTutorial()
	{
		NivelSolo(14f, new Vector2(-5f, -2f), new Vector2(3f, -2f), 0, 10f);
	}

	// The forest: three crystals (two needed), a lamp over the left, a guard patrolling the dark on the right and
	// birds on a platform by the start.
	static void NivelGuardia()
	{
		NivelSolo(24f, new Vector2(-10f, -2f), new Vector2(10.5f, -2f), 2, 25f,
			new Vector2(-1f, -2.2f), new Vector2(5f, -2.2f), new Vector2(9f, -2.2f));
		Lampara(new Vector2(-1f, 3f));
		Guardia(new Vector2(5f, -2.1f), 2f, 8f);
		var plataforma = Bloque("Plataforma", new Vector2(-7f, -1f), new Vector2(3f, 0.2f), Recursos.CapaPasables);
		var pajaritos = new GameObject("Pajaritos").AddComponent<PajaritosManager>();
		pajaritos.perchas = new Collider2D[] { plataforma.GetComponent<Collider2D>() };
		pajaritos.prefab = Recursos.PrefabPajarito;
		pajaritos.cantidad = 3;
		pajaritos.raycastLayers = (1 << Recursos.CapaSolidos) | (1 << Recursos.CapaPasables);
		pajaritos.audioAlStart = "";
	}

	// The temple: two crystals (one needed), the bell by the start; a turret on a ledge looking down to the left,
	// a flying eye patrolling the right and a GloBot bouncing along the floor.
	static void NivelTemplo()
	{
		NivelSolo(24f, new Vector2(-10f, -2f), new Vector2(-8f, -2f), 1, 20f, new Vector2(-5f, -2.2f), new Vector2(6f, -2.2f));
		Lampara(new Vector2(6f, 3f));
		Bloque("Repisa", new Vector2(3f, 1f), new Vector2(2f, 0.5f), Recursos.CapaSolidos);
		Torreta(new Vector2(2.5f, 0.5f), -160f);
		Ojo(new Vector2(6f, 0f), new Vector2(4f, 0f), new Vector2(10f, 0f));
		GloBot(new Vector2(0f, -2.25f));
	}

	// A level: its camera, floor and walls, and its round (the shared EscenaDefault, the bell, the crystals).
	static ControlRondaSinglePlayer NivelSolo(float ancho, Vector2 inicio, Vector2 campana, int necesarios, float tiempo, params Vector2[] cristales)
	{
		Camara();
		float borde = ancho / 2f;
		Bloque("Piso", new Vector2(0f, -3f), new Vector2(ancho + 2f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-borde - 0.5f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(borde + 0.5f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		var ronda = new GameObject("ControlRondaSinglePlayer").AddComponent<ControlRondaSinglePlayer>();
		ronda.EscenaDefault = Recursos.DefaultSolo;
		ronda.CampanaPrefab = Recursos.Campana;
		ronda.PosicionInicial = inicio;
		ronda.PosCampana = campana;
		ronda.CristalesNecesarios = necesarios;
		ronda.tiempoParaGanar = tiempo;
		foreach (var c in cristales) ronda.PosCristales.Add(c);
		return ronda;
	}

	// What every level shares: the pit below that kills.
	static void DefaultSolo()
	{
		var zona = Bloque("MataSinAtaque", new Vector2(0f, -7f), new Vector2(40f, 1f), 0);
		zona.GetComponent<BoxCollider2D>().isTrigger = true;
		zona.AddComponent<MataSinAtaque>();
	}

	// A lamp shining down: what it lights is seen by the enemies (a white brawler hides in it, a black one shows).
	static void Lampara(Vector2 posicion)
	{
		var lampara = new GameObject("Lampara");
		lampara.transform.position = posicion;
		lampara.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
		var luz = lampara.AddComponent<Luz2D>();
		luz.Layer = 1 << Recursos.CapaSolidos;
		luz.Angulo = 25f;
		luz.Radio = 6f;
		lampara.AddComponent<FuenteDeVisibilidad>();
	}

	// What an enemy sees with: its eye and its attention.
	static GameObject Enemigo(string nombre, Vector2 posicion, float apertura, float distancia, float direccion)
	{
		var go = new GameObject(nombre);
		go.layer = Recursos.CapaEnemigos;
		go.transform.position = posicion;
		var visor = go.AddComponent<Visor>();
		visor.Apertura = apertura;
		visor.Distancia = distancia;
		visor.Direccion = direccion;
		visor.mascara = new ContactFilter2D { useLayerMask = true, layerMask = 1 << Recursos.CapaSolidos };
		go.AddComponent<Atencion>();
		return go;
	}

	// A guard: it walks its stretch of floor, turns, and when it notices someone shoots an arrow at him; alert, it
	// runs at him and strikes.
	static BotBasico Guardia(Vector2 posicion, float izquierda, float derecha)
	{
		var go = Enemigo("Guardia", posicion, 30f, 5f, 0f);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.8f);
		go.AddComponent<Rigidbody2D>().freezeRotation = true;
		go.AddComponent<Atacable>();
		go.GetComponent<Visor>().OffsetOjo = new Vector3(0f, 0.25f, 0f);
		var patas = go.AddComponent<PatasBotBasico>();
		patas.animator = Recursos.Hijo(go, "Patas").AddComponent<Animator>();
		patas.iTipoAnimacion = "tipo";
		patas.fVelocidadAnimacion = "velocidad";
		var bot = go.AddComponent<BotBasico>();
		bot.velocidadMov = 1f;
		bot.velocidadMovAlerta = 2.5f;
		bot.aceleracion = 4f;
		bot.aceleracionAlerta = 10f;
		bot.desaceleracion = 8f;
		bot.tiempoDecision = 2f;
		bot.variacionTiempoDecision = 0.5f;
		bot.LimiteIzquierdo = izquierda;
		bot.LimiteDerecho = derecha;
		bot.chequeoAnchoBorde = 0.3f;
		bot.layersParedes = 1 << Recursos.CapaSolidos;
		bot.layersIgnorados = 1 << Recursos.CapaEnemigos;
		bot.PrefabVision = Recursos.VisionEnemigo;
		bot.AtaquePrefab = Recursos.AtaqueCercano;
		bot.Enfriamiento = 1f;
		bot.rangoDeAtaque = 0.8f;
		bot.AtaquePrefabPre = Recursos.Arco.prefabAtaque;
		bot.EnfriamientoPre = 3f;
		bot.tiempoCargaPreAtaque = 0.8f;
		bot.rangoDeAtaquePre = 4f;
		bot.rangoDeAtaquePreMin = 1.5f;
		Exclamacion(go, out bot.expAlertaAnim, out bot.expVariableEstado, out bot.expVariableCambiar);
		return bot;
	}

	// A turret: it looks around its direction and, alert, shoots arrows.
	static TorretaNoTanBasica Torreta(Vector2 posicion, float direccion)
	{
		var go = Enemigo("Torreta", posicion, 25f, 7f, direccion);
		var torreta = go.AddComponent<TorretaNoTanBasica>();
		torreta.PrefabVision = Recursos.VisionEnemigo;
		torreta.AtaquePrefab = Recursos.Arco.prefabAtaque;
		torreta.layersIgnorados = 1 << Recursos.CapaEnemigos;
		torreta.tiempoDecision = 2f;
		torreta.variacionTiempoDecision = 0.5f;
		torreta.variacionMirar = 30f;
		torreta.velocidadMirar = 45f;
		Exclamacion(go, out torreta.expAlertaAnim, out torreta.expVariableEstado, out torreta.expVariableCambiar);
		return torreta;
	}

	// A flying eye: it patrols between two points and, alert, flies at whom it saw and bites; losing him, it bursts.
	static OjoVolador Ojo(Vector2 posicion, params Vector2[] ruta)
	{
		var go = Enemigo("OjoVolador", posicion, 40f, 4f, 0f);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<CircleCollider2D>().radius = 0.3f;
		var cuerpo = go.AddComponent<Rigidbody2D>();
		cuerpo.gravityScale = 0f;
		cuerpo.freezeRotation = true;
		go.AddComponent<Atacable>();
		var ojo = go.AddComponent<OjoVolador>();
		ojo.PrefabVision = Recursos.VisionEnemigo;
		ojo.PrefabAtaque = Recursos.AtaqueOjo;
		ojo.PrefabAtaquePre = Recursos.ExplosionOjo;
		ojo.layersIgnorados = 1 << Recursos.CapaEnemigos;
		ojo.EvadirEsto = new ContactFilter2D { useLayerMask = true, layerMask = 1 << Recursos.CapaSolidos };
		ojo.nodosRuta = ruta;
		ojo.sigueRuta = true;
		ojo.mirada = OjoVolador.TipoMirada.Velocidad;
		ojo.velocidadLinealMaxima = 1.5f;
		ojo.velocidadLinealMaximaAtacando = 3f;
		ojo.AceleracionFuerte = 10f;
		ojo.AceleracionSuave = 3f;
		ojo.velocidadMira = 180f;
		ojo.velocidadMiraAlerta = 360f;
		Exclamacion(go, out ojo.expAlertaAnim, out ojo.expVariableEstado, out ojo.expVariableCambiar);
		return ojo;
	}

	// The "!" over an enemy: its level of attention.
	static void Exclamacion(GameObject enemigo, out Animator animador, out string estado, out string cambiar)
	{
		animador = Recursos.Hijo(enemigo, "Exclamacion").AddComponent<Animator>();
		estado = "estado";
		cambiar = "cambiar";
	}

	// A GloBot: it bounces along the floor between the walls; a hit (or a shield it meets) gives it that brawler's
	// colour and side.
	static GloBot GloBot(Vector2 posicion)
	{
		var go = new GameObject("GloBot");
		go.layer = Recursos.CapaEnemigos;
		go.transform.position = posicion;
		var caja = go.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = new Vector2(0.4f, 0.4f);
		go.AddComponent<Atacable>();
		go.AddComponent<Animator>();
		Recursos.Hijo(go, "Color").AddComponent<ColorAgrupado>();
		var glo = go.AddComponent<GloBot>();
		glo.animacionActivo = glo.animacionPreparar = "Base Layer.Activo";
		glo.animacionStun = "Base Layer.Aturdido";
		glo.velocidadBase = 2f;
		glo.direccionInicialRandom = false;
		glo.cargadaChocaCon = 1 << Recursos.CapaSolidos;
		return glo;
	}

	// Casa de Reyes: a room entered on the left, with the ring of the levels (one crack each, lit when perfect) over
	// the middle, where the perfect skin's capsule hangs, and the finished skin's capsule on the floor to the right.
	static void CasaDeReyes()
	{
		Camara();
		Bloque("Piso", new Vector2(0f, -3f), new Vector2(12f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-6f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(6f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Punto<PosicionInicial>(new Vector2(-3f, -2f));
		var anillo = new GameObject("Anillo");
		anillo.transform.position = new Vector3(0f, 1.5f, 0f);
		var grieta = Recursos.Hijo(anillo, "Grieta");
		Recursos.Hijo(grieta, "Sprite").AddComponent<SpriteRenderer>().transform.localPosition = new Vector3(0f, 1f, 0f);
		var casa = new GameObject("CasaDeReyes").AddComponent<CasaDeReyes>();
		casa.referenciaGrieta = grieta;
		casa.colorApagado = new ColorIndexado(0, false);
		casa.colorEncendido = new ColorIndexado(1, false);
		casa.posicionPatata = new GameObject("PosicionPatata").transform;
		casa.posicionPatata.position = new Vector3(3f, -2f, 0f);
		casa.tiempoParaIrse = 1f;
		casa.escenaParaVolver = Recursos.MenuSolo;
	}
}
