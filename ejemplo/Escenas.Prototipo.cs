// The prototype scene: ProtoBot drives a brawler through its ControlBot, brought back when it dies, and the
// prototype movers and the physics test components each on a plain body of the same level.
using UnityEngine;
using UnityEngine.Events;

public static partial class Escenas
{
	public const string Prototipo = "Assets/Scenes/Prototipo.unity";

	public static void EscenaPrototipo()
	{
		Camara();
		Nivel();

		var eventos = new GameObject("EventosGenericos").AddComponent<EventosGenericosShadowBrawlers>();
		eventos.AlMorirBrawler = new UnityEvent();
		eventos.AlMorirBrawlerDataBrawler.AddListener(eventos.Revivir);

		var bot = new GameObject("ProtoBot").AddComponent<ProtoBot>();
		bot.autoAsignaControlAPersonaje = true;
		bot.jugador = new GameObject("Jugador Bot").AddComponent<Jugador>();
		bot.jugador.Control = bot;
		bot.jugador.Color = 0;
		bot.jugador.Crear(new Vector3(-5f, -2f, 0f));

		// The movers and tests on the brawlers' layer: they meet the level, not the brawler nor each other.
		Cuerpo("MovimientoNuevo", -6f).AddComponent<MovimientoNuevo>().Control = bot;
		Cuerpo("MovimientoSi", 6f).AddComponent<MovimientoSi>();
		Cuerpo("TestSalidaHaciaArriba", -3f).AddComponent<TestSalidaHaciaArriba>();
		var noDesliz = new GameObject("TestNoDesliz", typeof(Rigidbody2D), typeof(CapsuleCollider2D));
		noDesliz.layer = Recursos.CapaPersonajes;
		noDesliz.transform.position = new Vector3(3f, -2f, 0f);
		noDesliz.AddComponent<TestNoDesliz>();
		var prueba = Bloque("TestCiertaCosaConColisiones", new Vector2(4f, 1f), new Vector2(0.4f, 0.7f), Recursos.CapaPersonajes);
		prueba.AddComponent<TestCiertaCosaConColisiones>().collid = prueba.GetComponent<Collider2D>();

		// A hinge with no connected body pins its box in the air; the animated ledge gets its kinematic body.
		var junta = Cuerpo("JointCustom", -1f);
		junta.transform.position = new Vector3(-1f, 2f, 0f);
		junta.AddComponent<JointCustom>().Hinge = true;
		var animada = new GameObject("AnimacionFisica");
		animada.transform.position = new Vector3(-5f, 1f, 0f);
		Bloque("Saliente", Vector2.zero, new Vector2(2f, 0.2f), Recursos.CapaSolidos).transform.SetParent(animada.transform, false);
		animada.AddComponent<AnimacionFisica>();
		Recursos.HerramientasDelPrototipo(prueba);
	}

	// A falling box the size of a brawler, standing on the floor.
	static GameObject Cuerpo(string nombre, float x)
	{
		var go = Bloque(nombre, new Vector2(x, -2f), new Vector2(0.4f, 0.7f), Recursos.CapaPersonajes);
		go.AddComponent<Rigidbody2D>().freezeRotation = true;
		return go;
	}
}
