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
		Nivel(true);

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
