// The scoreboard: a room with the teams' towers on its floor, the light over them, the start sign, the duel's
// arena (two spawn points its intro turns on) and the points count; and the results: winners and losers with
// their rows.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;

public static partial class Escenas
{
	public static void Puntaje()
	{
		Camara();
		Bloque("Piso", new Vector2(0f, -3f), new Vector2(16f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-8f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(8f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		var zona = Bloque("MataSinAtaque", new Vector2(0f, -7f), new Vector2(30f, 1f), 0);
		zona.GetComponent<BoxCollider2D>().isTrigger = true;
		zona.AddComponent<MataSinAtaque>();

		var go = new GameObject("MenuPuntaje");
		var menu = go.AddComponent<MenuPuntaje>();
		menu.TorrePuntosPrefab = Recursos.TorrePuntos;
		menu.prefabAtaque = Recursos.AtaqueDuelo;
		menu.musicaShowdown = "showdown";
		menu.ContainerTorres = Recursos.Rect(go, "Torres");
		menu.ContainerTorres.position = new Vector3(0f, -2.5f, 0f);
		menu.cartelStart = Recursos.Hijo(go, "CartelStart");
		menu.cartelStart.AddComponent<Text>().text = "Press start";
		menu.cartelStart.SetActive(false);

		// The light shines down on the towers, cut by them.
		menu.Luz = Recursos.Hijo(go, "Luz").AddComponent<Luz2D>();
		menu.Luz.transform.position = new Vector3(0f, 4f, 0f);
		menu.Luz.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
		menu.Luz.Layer = 1 << Recursos.CapaSolidos;
		menu.Luz.Radio = 8f;
		menu.Luz.gameObject.AddComponent<FuenteDeVisibilidad>();

		// The duel's intro turns on its arena: two spawn points on the floor, facing each other.
		var arena = Recursos.Hijo(go, "Duelo");
		foreach (var x in new[] { -1.5f, 1.5f })
			Recursos.Hijo(arena, "PosicionInicial").AddComponent<PosicionInicial>().transform.position = new Vector3(x, -2f, 0f);
		arena.SetActive(false);
		menu.animacionDueloIntro = Recursos.Hijo(go, "DueloIntro").AddComponent<PlayableDirector>();
		EngineHost.PistaDeActivacion(menu.animacionDueloIntro, 1.5, arena);
		menu.posRayoWinDuelo = Recursos.Hijo(go, "RayoDuelo").transform;
		menu.posRayoWinDuelo.position = new Vector3(0f, 2f, 0f);

		// Each player's points, shown when the scoreboard opens and counted up after a death (the duel's point).
		var conteo = Recursos.Hijo(go, "ConteoDePuntos").AddComponent<ConteoDePuntos>();
		conteo.containerPuntos = Recursos.Rect(conteo.gameObject, "Puntos");
		conteo.referenciaTextPuntos = Recursos.Hijo(conteo.gameObject, "Referencia").AddComponent<Text>();
		conteo.referenciaTextPuntos.gameObject.SetActive(false);
		conteo.gameObject.AddComponent<EventoOnEnable>().AlEnable.AddListener(conteo.Inicializar);
		var eventos = conteo.gameObject.AddComponent<EventosGenericosShadowBrawlers>();
		eventos.AlMorirBrawler = new UnityEvent();
		eventos.AlMorirBrawler.AddListener(conteo.Mostrar);
	}

	public static void Resultados()
	{
		Camara();
		var go = new GameObject("PantallaResultados");
		var pantalla = go.AddComponent<PantallaResultados>();
		pantalla.rectGanadores = Recursos.Rect(go, "Ganadores");
		pantalla.rectPerdedores = Recursos.Rect(go, "Perdedores");
		pantalla.rectGanadoresStats = Recursos.Rect(go, "GanadoresStats");
		pantalla.rectPerdedoresStats = Recursos.Rect(go, "PerdedoresStats");
		pantalla.premioPrefab = Recursos.FilaResultados;
		pantalla.fondosGanador = new[] { Recursos.Hijo(go, "Fondo").AddComponent<Image>() };
	}
}
