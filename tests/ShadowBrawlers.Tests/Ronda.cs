using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Brawlers in a level: a Headhunters round with the keyboard's player and an idle one (the replay off: a kill is
// gone at once and a round's end goes straight on), or the first level loaded straight with their two brawlers (no
// round, no items, no spawn shield) for the rules, once past the second a new brawler is shown in colour.
static class Ronda
{
	static ControlGenerico Teclado => Controles.Todos.OfType<InputTeclado>().First();

	public static Jugador[] Empezar()
	{
		// The first control that is not the keyboard plays the idle player, on colour 1.
		var jugadores = Sala.Empezar(0, false, (Teclado, 0), (Controles.Todos.First(c => !(c is InputTeclado)), 1));
		// Up to 600 frames for both brawlers to appear, then 1.1 seconds more.
		for (int i = 0; i < 600 && !jugadores.All(j => Sala.Brawler(j)); i++) Escenas.Frames(1);
		Escenas.Esperar(1.1f);
		return jugadores;
	}

	public static (ShadowBrawler teclado, ShadowBrawler otro) Nivel(Vector3 a, Vector3 b)
	{
		Partida.Actual = Recursos.Modos[0];
		SceneManager.LoadScene(Recursos.Mundos[0].niveles[0]);
		// LoadScene completes on the next frame.
		Escenas.Frames(1);
		var ja = new GameObject("Jugador Teclado").AddComponent<Jugador>();
		var jb = new GameObject("Jugador B").AddComponent<Jugador>();
		ja.Control = Teclado;
		jb.Control = Controles.Todos.First(c => !(c is InputTeclado));
		// Colour and team are the same number: 0 for the keyboard, 1 for the other.
		ja.Color = ja.Equipo = 0;
		jb.Color = jb.Equipo = 1;
		var brawlers = (ja.Crear(a, false), jb.Crear(b, false));
		// 1.1 seconds: just past the second after which a new brawler shows in colour.
		Escenas.Esperar(1.1f);
		return brawlers;
	}
}
