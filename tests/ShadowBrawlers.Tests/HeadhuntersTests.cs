using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Headhunters' scoring by team and the end of a round.
[Collection("Juego")]
public class HeadhuntersTests
{
	// Players joined as the game joins them (one control each, a colour per team), then the match started (the
	// replay off: a round's end goes straight on).
	static Jugador[] EmpezarHeadhunters(params int[] equipos)
	{
		// Player i uses control i and joins team equipos[i].
		var jugadores = Sala.Empezar(0, false, equipos.Select((e, i) => (Controles.Todos[i], e)).ToArray());
		Escenas.Esperar(5f);
		// Every brawler is standing once the warm-up is over.
		Assert.Equal(jugadores.Length, ShadowBrawler.Todos.Count(b => b));
		return jugadores;
	}

	// The killer strikes the victim standing just in front of it.
	static void Matar(Jugador asesino, Jugador victima)
	{
		var a = Sala.Brawler(asesino);
		Sala.Brawler(victima).transform.position = a.Position + Vector3.right * 0.6f;
		a.DireccionAccion = Vector2.right;
		a.Atacar();
		Escenas.Esperar(0.3f);
		// The kill must remove the victim's brawler.
		Assert.Null(Sala.Brawler(victima));
	}

	[Fact]
	public void LasMuertesPuntuanPorEquipoLasSierrasLleganConDosEnPieYLaRondaTerminaConUnEquipo()
	{
		// Sudden death starts 0.5 s into the round, so the saws come within the test's waits.
		PlayerPrefs.SetFloat("ControlRondaHeadhunters.tiempoSubitaInicial", 0.5f);
		var j = EmpezarHeadhunters(0, 0, 1, 1);
		Escenas.Esperar(1f);

		// A kill gives PuntosPorKill to every player of the killer's team.
		Matar(j[0], j[2]);
		// 10 points for each of the killer's team, none for the other.
		Assert.Equal(new float[] { 10, 10, 0, 0 }, j.Select(x => x.Puntos));

		// A death with no killing player (the saw) takes the penalty from the victim's team.
		var sierra = Object.Instantiate(((ControlRondaHeadhunters)Recursos.Modos[0].Ronda).Peligro, Sala.Brawler(j[1]).Position, Quaternion.identity);
		Escenas.Esperar(0.3f);
		Object.Destroy(sierra);
		// The penalty takes 5 from team 0: 10 - 5 = 5 each.
		Assert.Equal(new float[] { 5, 5, 0, 0 }, j.Select(x => x.Puntos));
		// The round goes on: each team still has a player standing.
		Assert.Contains(SceneManager.GetActiveScene().path, Recursos.Mundos.SelectMany(m => m.niveles));

		// Two left of four: the sudden death sends saws to the spawn points.
		Sala.Brawler(j[0]).transform.position = new Vector3(3f, -2f, 0f);
		Escenas.Esperar(0.2f);
		Sala.Brawler(j[3]).transform.position = new Vector3(-3f, -2f, 0f);
		Escenas.Esperar(1f);
		// A saw shows as an Ataque with no creator sitting exactly on a spawn point.
		Assert.Contains(Object.FindObjectsOfType<Ataque>(), a => !a.Creador && PosicionInicial.Todas.Any(p => p.transform.position == a.transform.position));

		// The last of the other team falls: the round ends and the scoreboard comes.
		Matar(j[0], j[3]);
		// 5 + 10 = 15 for team 0.
		Assert.Equal(new float[] { 15, 15, 0, 0 }, j.Select(x => x.Puntos));
		Escenas.Esperar(4f);
		// The scoreboard is the last scene loaded.
		Assert.Equal(Recursos.Lista.puntaje, Navegacion.UltimoCargado);
		PlayerPrefs.DeleteKey("ControlRondaHeadhunters.tiempoSubitaInicial");
		Sala.Cerrar();
	}

	[Fact]
	public void LaUrnaTieneSoloLosNivelesDeMundosHabilitadosYDesbloqueados()
	{
		Recursos.Mundos[0].Habilitado = false;
		Recursos.Lista.GenerarUrna();
		// Reset right after the urn is built, so later tests see world 0 enabled.
		Recursos.Mundos[0].Reset();
		// Compared in sorted order: the urn's order is not checked.
		Assert.Equal(Recursos.Mundos[1].niveles.OrderBy(n => n), ListaDeEscenas.urnaDisponible.OrderBy(n => n));
	}

	[Fact]
	public void SinLucesNiTrampasElNivelCargadoLasApagaYLasQuita()
	{
		PlayerPrefs.SetInt("ControlRondaHeadhunters.lucesOn", 0);
		PlayerPrefs.SetInt("ControlRonda.conTrampas", 0);
		EmpezarHeadhunters(0, 1);
		// Deleted once the level has loaded, since it read them while loading.
		PlayerPrefs.DeleteKey("ControlRondaHeadhunters.lucesOn");
		PlayerPrefs.DeleteKey("ControlRonda.conTrampas");
		var luces = Object.FindObjectsOfType<Luz2D>();
		Assert.NotEmpty(luces);
		// The lights stay in the level, switched off.
		Assert.All(luces, l => Assert.False(l.enabled));
		Assert.Empty(Object.FindObjectsOfType<Trampa>());
		Sala.Cerrar();
	}
}
