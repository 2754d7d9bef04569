// The end of a match: the scoreboard's tower, the duel's killing blow, a results row and the rematch menu shown
// in the popup.
using UnityEngine;
using UnityEngine.UI;

public static partial class Recursos
{
	public const string Puntaje = "Assets/Scenes/Puntaje.unity";
	public const string Resultados = "Assets/Scenes/Resultados.unity";

	public static TorreDePuntos TorrePuntos;
	public static Ataque AtaqueDuelo;
	public static ResultadosPremio FilaResultados;
	public static RectTransform PopUpRematch;

	static void ConstruirPuntaje()
	{
		Lista.puntaje = Puntaje;
		Lista.resultados = Resultados;
		TorrePuntos = ConstruirTorre();
		// The duel strikes down those short of the tie with a blow of no one's.
		AtaqueDuelo = EngineHost.NuevoPrefab("AtaqueDuelo").AddComponent<Ataque>();
		FilaResultados = ConstruirFila();
		PopUpRematch = ConstruirRematch();
	}

	// A team's tower: a solid column that grows with the points (its height in world units), its points text and
	// the winner's light on top, off until it wins.
	static TorreDePuntos ConstruirTorre()
	{
		var go = EngineHost.NuevoPrefab("TorreDePuntos");
		var torre = go.AddComponent<TorreDePuntos>();
		torre.AlturaMinima = 0.5f;
		torre.AlturaMaxima = 4f;
		torre.SpriteTorre = Hijo(go, "Torre").AddComponent<SpriteRenderer>();
		torre.SpriteTorre.gameObject.layer = CapaSolidos;
		torre.SpriteTorre.size = new Vector2(1f, 1f);
		torre.SpriteTorre.gameObject.AddComponent<BoxCollider2D>();
		torre.Texto = Hijo(go, "Puntos").AddComponent<Text>();
		torre.luzTriunfo = Hijo(go, "LuzTriunfo");
		torre.luzTriunfo.SetActive(false);
		return torre;
	}

	static ResultadosPremio ConstruirFila()
	{
		var go = EngineHost.NuevoPrefab("ResultadosPremio");
		go.AddComponent<ColorAgrupado>();
		var fila = go.AddComponent<ResultadosPremio>();
		fila.textoKills = Hijo(go, "Kills").AddComponent<Text>();
		fila.textoMuertes = Hijo(go, "Muertes").AddComponent<Text>();
		fila.textoPuntos = Hijo(go, "Puntos").AddComponent<Text>();
		return fila;
	}

	// Rematch, Versus and Main, top to bottom, for every control.
	static RectTransform ConstruirRematch()
	{
		var go = Contenido<PopupContenido>("PopUpRematch", "resultados/revancha", "").gameObject;
		var menu = go.AddComponent<MenuRematch>();
		menu.controlDefault = go.AddComponent<InputTodos>();
		menu.botonRematch = Opcion(Hijo(go, "Rematch"), "Rematch", TemplateOpcion.Tipo.Boton);
		menu.botonRematch.transform.localPosition = 2f * Vector3.up;
		menu.botonVersus = Opcion(Hijo(go, "Versus"), "Versus", TemplateOpcion.Tipo.Boton);
		menu.botonVersus.transform.localPosition = Vector3.up;
		menu.botonMainMenu = Opcion(Hijo(go, "Main"), "Main", TemplateOpcion.Tipo.Boton);
		return (RectTransform)go.transform;
	}
}
