// The raffle scene: RaffleLink asks the sign-up script for its participants (see stubs/Sorteo/servidor.py and
// SHADOWBRAWLERS_WEB), shows each name it passes over in its texts, with an animator for searching, found and
// error; accept (any control) starts a draw.
using UnityEngine;
using UnityEngine.UI;

public static partial class Escenas
{
	public const string Sorteo = "Assets/Scenes/Sorteo.unity";

	public static void EscenaSorteo()
	{
		Camara();
		var go = new GameObject("RaffleLink");
		var sorteo = go.AddComponent<RaffleLink>();
		sorteo.animatorControl = go.AddComponent<Animator>();
		sorteo.errorAnim = "Error";
		sorteo.buscandoAnim = "Buscando";
		sorteo.encontradoAnim = "Encontrado";
		sorteo.textError = Recursos.Hijo(go, "Error").AddComponent<Text>();
		sorteo.textAlias = Recursos.Hijo(go, "Alias").AddComponent<Text>();
		sorteo.textTwitter = Recursos.Hijo(go, "Twitter").AddComponent<Text>();
		sorteo.textWantit = Recursos.Hijo(go, "Wantit").AddComponent<Text>();
		var eventos = go.AddComponent<ControlEventos>();
		eventos.Control = go.AddComponent<InputTodos>();
		eventos.AlSaltar.AddListener(sorteo.IniciarSorteo);
	}
}
