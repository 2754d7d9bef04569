// The stage test scene (`escena Assets/Scenes/Escenario.unity`): the keyboard's brawler, brought back when it
// dies, on a floor with the stage pieces from left to right: water, a vase whose shards fly when it is hit, a
// slow-motion zone under a moving platform, a waypoint, a door a hit opens (its lever follows), a squash box and
// a pit; and the small helpers a scene wires: a sign shown after a second, one of three torches lit at random
// (then their fire sounds), a bell that rings at each death, an orb the waypoint flashes up, the wipe's aim.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Escenas
{
	public const string Escenario = "Assets/Scenes/Escenario.unity";

	static AnimationClip[] clipsEscenario;

	public static void EscenaEscenario()
	{
		Camara();
		Bloque("Piso", new Vector2(-0.5f, -3f), new Vector2(15f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-8.5f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(8.5f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		var zona = Bloque("MataSinAtaque", new Vector2(0f, -7f), new Vector2(30f, 1f), 0);
		zona.GetComponent<BoxCollider2D>().isTrigger = true;
		zona.AddComponent<MataSinAtaque>();
		var inicio = Punto<PosicionInicial>(new Vector2(-6.5f, -2f));
		inicio.gameObject.AddComponent<AtencionDeBarrida>().tipoAtencion = AtencionDeBarrida.TipoAtencion.Ambos;
		new GameObject("Musica").AddComponent<MusicPlayOnEnable>().soloAnunciar = true;

		var eventos = new GameObject("EventosGenericos").AddComponent<EventosGenericosShadowBrawlers>();
		eventos.AlMorirBrawler = new UnityEvent();
		eventos.AlMorirBrawlerDataBrawler.AddListener(eventos.Revivir);
		var teclado = Controles.Todos.OfType<InputTeclado>().First();
		var jugador = Jugador.Todes.FirstOrDefault(j => j.Control == teclado) ?? Partida.JoinJugadorDefault(teclado, null, 0, false);
		jugador.Crear(inicio.transform.position);

		Agua();
		Vasija();
		// A brawler in the zone keeps the trap's AlActivar turning the TimeScaleTrigger on again, each time for half a
		// second of slow motion: time runs slow while a brawler is inside.
		var zonaLenta = Bloque("CamaraLenta", new Vector2(0.5f, -2.2f), new Vector2(1.5f, 0.6f), 0);
		zonaLenta.GetComponent<BoxCollider2D>().isTrigger = true;
		var trampa = zonaLenta.AddComponent<Trampa>();
		trampa.AlActivar = new UnityEvent();
		trampa.AlReiniciar = new UnityEvent();
		var lenta = zonaLenta.AddComponent<TimeScaleTrigger>();
		lenta.timeScale = 0.3f;
		lenta.duracionTiempoReal = 0.5f;
		lenta.enabled = false;
		trampa.AlActivar.AddListener(() => lenta.enabled = true);

		// A one-way platform that rests, slides three units right, rests and comes back.
		var plataforma = Bloque("PlataformaMovil", new Vector2(-1f, -1.2f), new Vector2(3f, 0.2f), Recursos.CapaPasables);
		plataforma.AddComponent<Rigidbody2D>().isKinematic = true;
		var movil = plataforma.AddComponent<PlataformaMovil>();
		movil.puntoFinal = new Vector3(3f, 0f, 0f);
		movil.velocidad = 2f;

		// The waypoint marks who passed and flashes the orb half a unit up.
		var orbe = new GameObject("Orbe");
		orbe.transform.position = new Vector3(2.5f, 0f, 0f);
		orbe.AddComponent<CircleCollider2D>().radius = 0.2f;
		orbe.AddComponent<Rigidbody2D>().isKinematic = true;
		var flash = orbe.AddComponent<FlashearMovePosition>();
		flash.Offset = new Vector3(0f, 0.5f, 0f);
		flash.IrYVolver = false;
		Waypoint(new Vector2(2.5f, -2.2f)).AlPasarPersonaje.AddListener(sb => flash.Flashear());

		Puerta();
		// Its motor holds the box up against its own weight, not against a brawler's.
		var caja = Bloque("CajaAplastable", new Vector2(6f, -2f), new Vector2(1f, 1f), Recursos.CapaSolidos);
		var aplastable = caja.AddComponent<Squashable>();
		aplastable.squash = 0.5f;
		aplastable.fuerza = 11f;
		Utileria();
	}

	// A shallow pool on the floor, its splashes' particles and sound.
	static void Agua()
	{
		var go = new GameObject("Agua");
		go.transform.position = new Vector3(-5f, -2.5f, 0f);
		var agua = go.AddComponent<AguaResponsiva>();
		agua.ancho = 2f;
		agua.alto = 0.35f;
		agua.salpica = Particulas("Salpica");
		agua.salpicaHorizontal = Particulas("SalpicaHorizontal");
	}

	static ParticleSystem Particulas(string nombre)
	{
		var go = EngineHost.NuevoPrefab(nombre);
		go.AddComponent<PartSysHelper>();
		return go.AddComponent<ParticleSystem>();
	}

	// A vase that a hit breaks: its explosion pushes the three shards lying on it.
	static void Vasija()
	{
		var vasija = Bloque("Vasija", new Vector2(-1.5f, -2.2f), new Vector2(0.5f, 0.6f), Recursos.CapaPersonajes);
		vasija.GetComponent<BoxCollider2D>().isTrigger = true;
		var explosion = Recursos.Hijo(vasija, "Explosion").AddComponent<ExplosionDecorados>();
		explosion.transform.localPosition = new Vector3(0f, -0.4f, 0f);
		explosion.activarAutomatico = false;
		explosion.radio = 1f;
		vasija.AddComponent<Atacable>().AlRecibirAtaque.AddListener(a => explosion.Explode());
		foreach (var x in new[] { -1.75f, -1.5f, -1.25f })
		{
			var pieza = Bloque("Pieza", new Vector2(x, -2.4f), new Vector2(0.2f, 0.2f), Recursos.CapaPersonajes);
			pieza.AddComponent<Rigidbody2D>().drag = 2f;
			pieza.AddComponent<ObjetoReactivo>();
		}
	}

	// Passing it marks the player with its effect and its image, and calls its listeners.
	static Waypoint Waypoint(Vector2 posicion)
	{
		var waypoint = Punto<Waypoint>(posicion);
		waypoint.Radio = 0.6f;
		waypoint.VfxPunto = Recursos.VfxPunto;
		waypoint.TextUI = Recursos.Hijo(waypoint.gameObject, "Texto").AddComponent<Text>();
		waypoint.TextUI.text = "Waypoint";
		waypoint.TemplatePuntoPasado = Recursos.Hijo(waypoint.gameObject, "PuntoPasado").AddComponent<Image>();
		waypoint.TemplatePuntoPasado.gameObject.SetActive(false);
		return waypoint;
	}

	// A door hanging from its top that swings up a quarter turn when hit and down when hit again; its sound and
	// its lever's two clips follow.
	static void Puerta()
	{
		var puerta = Bloque("Puerta", new Vector2(4f, -1.5f), new Vector2(0.3f, 2f), Recursos.CapaSolidos);
		var rotador = puerta.AddComponent<Rotator>();
		rotador.autoLoop = false;
		rotador.responsivo = false;
		rotador.angleTop = 90f;
		rotador.anchorPoint = new Vector2(0f, 1f);
		Recursos.Campo(rotador, "curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f)));
		var golpe = Recursos.Hijo(puerta, "Golpeable");
		golpe.layer = Recursos.CapaPersonajes;
		var caja = golpe.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = new Vector2(0.5f, 2f);
		golpe.AddComponent<Atacable>().AlRecibirAtaque.AddListener(rotador.OpenClose);
		var sonido = puerta.AddComponent<AudioPoolPlayer>();
		sonido.clip = "Escenario.Puerta";
		rotador.AlAbrirCerrar.AddListener(sonido.Play);

		var palanca = new GameObject("Palanca");
		palanca.transform.position = new Vector3(3.3f, -1.5f, 0f);
		palanca.AddComponent<Animator>();
		var clips = palanca.AddComponent<PlayClipSimple>();
		clips.clips.Add(new AnimationClip { name = "PalancaArriba", length = 0.3f });
		clips.clips.Add(new AnimationClip { name = "PalancaAbajo", length = 0.3f });
		rotador.AlAbrirCerrar.AddListener(() => clips.Cambiar(1));
	}

	static void Utileria()
	{
		var cartel = new GameObject("Cartel");
		var titulo = Recursos.Hijo(cartel, "Titulo");
		titulo.AddComponent<Text>().text = "Stage test";
		titulo.SetActive(false);
		var delay = cartel.AddComponent<ActivarConDelay>();
		delay.delay = 1f;
		delay.go = titulo;

		var antorchas = new GameObject("Antorchas");
		var unaRandom = antorchas.AddComponent<ActivarUnoRandom>();
		unaRandom.paraActivar = Enumerable.Range(1, 3).Select(i => Recursos.Hijo(antorchas, "Antorcha " + i)).ToArray();
		foreach (var a in unaRandom.paraActivar) a.SetActive(false);
		unaRandom.delaySiguiente = 0.5f;
		var fuego = antorchas.AddComponent<AudioPoolPlayer>();
		fuego.clip = "Escenario.Fuego";
		unaRandom.TrasDelay.AddListener(fuego.Play);

		// The bell: each death turns it on; its clip rings it and, at its end, turns it off.
		if (clipsEscenario == null)
		{
			var tanido = new AnimationClip { name = "Tanido", length = 1f };
			EngineHost.EventoDeAnimacion(tanido, 0f, "PlaySonido");
			EngineHost.EventoDeAnimacion(tanido, 1f, "FinalizarClip");
			clipsEscenario = new[] { tanido };
		}
		var campana = new GameObject("Campana");
		campana.SetActive(false);
		campana.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clipsEscenario };
		Recursos.Campo(campana.AddComponent<AnimatorFireEvents>(), "fireEventsInicial", true);
		campana.AddComponent<AudioPersonajeEventos>().clipPaso = "Escenario.Campana";
		var ganchos = campana.AddComponent<GanchosDeAnimationClip>();
		ganchos.playOnEnable = "Tanido";
		ganchos.AlFinalizarClip.AddListener(() => campana.SetActive(false));
		new GameObject("AlMorir").AddComponent<EventoAlReportarMuerte>().AlReportarMuerte.AddListener(() => campana.SetActive(true));
	}
}
