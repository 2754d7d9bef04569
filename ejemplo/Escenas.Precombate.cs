// The warm-up: the join room's walls and one-way platform over a floor with a pit on the left (the kill zone
// below it), the bell against the right wall, and EscenaPrecombate with its "Jugador N" label; and the
// "disable warm-up?" question it asks from the seventh warm-up on.
using UnityEngine;
using UnityEngine.UI;

public static partial class Escenas
{
	public static void Precombate()
	{
		Camara();
		Bloque("Piso", new Vector2(0.75f, -3f), new Vector2(13.5f, 1f), Recursos.CapaSolidos);
		Bloque("ParedIzquierda", new Vector2(-8f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("ParedDerecha", new Vector2(8f, 1f), new Vector2(1f, 9f), Recursos.CapaSolidos);
		Bloque("Plataforma", new Vector2(0f, -1f), new Vector2(4f, 0.2f), Recursos.CapaPasables);
		foreach (var x in new[] { -5f, 5f, 0f })
			new GameObject("PosicionInicial").AddComponent<PosicionInicial>().transform.position = new Vector3(x, x == 0f ? 0f : -2f, 0f);
		var zona = Bloque("MataSinAtaque", new Vector2(0f, -7f), new Vector2(30f, 1f), 0);
		zona.GetComponent<BoxCollider2D>().isTrigger = true;
		zona.AddComponent<MataSinAtaque>();

		// The bell hangs on the right wall, where a brawler that runs right stops and strikes it.
		var campana = Bloque("Campana", new Vector2(7.3f, -2.1f), new Vector2(0.8f, 0.8f), Recursos.CapaPersonajes);
		campana.GetComponent<BoxCollider2D>().isTrigger = true;
		campana.SetActive(false);

		var go = new GameObject("EscenaPrecombate");
		var escena = go.AddComponent<EscenaPrecombate>();
		escena.campana = campana.AddComponent<Atacable>();
		escena.curvaZoom = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		escena.umbralXDataVisible = 8f;
		escena.dataJugador = Recursos.Hijo(go, "DataJugador").AddComponent<Text>();
		escena.dataJugador.transform.localPosition = Vector3.up;
		escena.dataJugador.gameObject.SetActive(false);
	}

	// The question: OK turns the warm-up off and starts the match, No goes on with the warm-up.
	public static RectTransform QuitarPrecombate()
	{
		var go = Recursos.Contenido<PopupContenido>("QuitarPrecombate", "avisos/quitarprecombate", "avisos/quitarprecombate/explicacion").gameObject;
		var menu = go.AddComponent<MenuQuitarPrecombate>();
		menu.controlDefault = go.AddComponent<InputTodos>();
		menu.botonOk = Recursos.Opcion(Recursos.Hijo(go, "Ok"), "OK", TemplateOpcion.Tipo.Boton);
		menu.botonOk.transform.localPosition = Vector3.up;
		menu.botonNah = Recursos.Opcion(Recursos.Hijo(go, "Nah"), "No", TemplateOpcion.Tipo.Boton);
		return (RectTransform)go.transform;
	}
}
