// The versus levels' traps: paint by the left wall, stun by the right wall, a jump pad and a cage on the left
// one-way platform; and the ball's room, where the players' brawlers (the keyboard's if no one
// has joined) play with the ball between two goals.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public static partial class Escenas
{
	public const string Pelota = "Assets/Scenes/Pelota.unity";

	// A trap's state shows in its animator: "armada" while it can go off.
	static void Trampas(float borde, float plataforma)
	{
		var pintadora = Trampa<TrampaPintadora>("TrampaPintadora", new Vector2(-borde + 0.5f, -2.3f), new Vector2(0.6f, 0.4f));
		pintadora.tiempoPintura = 3f;
		pintadora.activableVar = "armada";
		Trampa<TrampaStuneadora>("TrampaStuneadora", new Vector2(borde - 0.5f, -2.3f), new Vector2(0.6f, 0.4f)).activableVar = "armada";
		Trampa<TrampaSaltadora>("TrampaSaltadora", new Vector2(plataforma + 0.4f, -0.8f), new Vector2(0.6f, 0.2f)).activableVar = "armada";

		// The cage: its box (its bars, wider than the one it holds) on the brawlers' layer takes the others' hits, so
		// a cut from beside it reaches it; a smaller sensor on the default layer catches the brawler that walks in
		// (brawlers do not meet their own layer); it holds him in its centre, standing on the platform. The jump pad
		// and the cage are on the left platform, away from the spawn and item points of the floor.
		var jaula = Trampa<TrampaInmobilizadora>("TrampaInmobilizadora", new Vector2(plataforma + 2f, -0.55f), new Vector2(1.6f, 1f));
		jaula.gameObject.layer = Recursos.CapaPersonajes;
		jaula.GetComponent<Rigidbody2D>().isKinematic = true;
		jaula.gameObject.AddComponent<Atacable>();
		jaula.activableVar = "armada";
		var sensor = Recursos.Hijo(jaula.gameObject, "Sensor").AddComponent<BoxCollider2D>();
		sensor.isTrigger = true;
		sensor.size = new Vector2(0.6f, 0.7f);
	}

	// A trigger box that goes off under a brawler, with its effect in his colour.
	static T Trampa<T>(string nombre, Vector2 centro, Vector2 tam) where T : Trampa
	{
		var go = Bloque(nombre, centro, tam, 0);
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		var trampa = go.AddComponent<T>();
		trampa.AlActivar = new UnityEvent();
		trampa.AlReiniciar = new UnityEvent();
		trampa.VfxTrampa = Recursos.VfxTrampa;
		return trampa;
	}

	// The ball on the floor, two goals on the goal points by the walls, and the brawlers, brought back when they die.
	public static void EscenaPelota()
	{
		Camara();
		Nivel();
		var go = new GameObject("Pelota");
		go.layer = Recursos.CapaPersonajes;
		go.transform.position = new Vector3(3f, -2f, 0f);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Rigidbody2D>().freezeRotation = true;
		go.AddComponent<CircleCollider2D>().radius = 0.2f;
		go.AddComponent<Pelota>().iconoCarga = Recursos.IconoCargaPelota;
		go.AddComponent<PelotaJueguito>().terminaJuegitos = new ContactFilter2D
		{
			useLayerMask = true, layerMask = (1 << Recursos.CapaSolidos) | (1 << Recursos.CapaPasables),
			useNormalAngle = true, minNormalAngle = 45f, maxNormalAngle = 135f,
		};
		for (int equipo = 0; equipo < 2; equipo++)
		{
			var punto = Punto<PosicionArcos>(new Vector2(equipo == 0 ? -6.5f : 6.5f, -1.5f));
			var arco = Recursos.Hijo(punto.gameObject, "CanastaMetegol").AddComponent<CanastaMetegol>();
			arco.equipo = equipo;
		}

		var eventos = new GameObject("EventosGenericos").AddComponent<EventosGenericosShadowBrawlers>();
		eventos.AlMorirBrawler = new UnityEvent();
		eventos.AlMorirBrawlerDataBrawler.AddListener(eventos.Revivir);
		var jugadores = Jugador.Todes.Count > 0 ? Jugador.Todes.ToList()
			: new List<Jugador> { Partida.JoinJugadorDefault(Controles.Todos.OfType<InputTeclado>().First(), null, 0, false) };
		for (int i = 0; i < jugadores.Count; i++)
			jugadores[i].Crear(new Vector3(i % 2 == 0 ? -4f - i / 2 : 4f + i / 2, -2f, 0f));
	}
}
