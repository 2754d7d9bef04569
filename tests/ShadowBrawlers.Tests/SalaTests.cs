/*
 * Drives the join room through the keyboard and a pad. Two players on different teams show Start
 * and reach the warm-up. A control pressing join twice still makes only one player. Two players on
 * the same colour leave Start hidden, and accepting keeps them in the join room. Each test ends
 * with Sala.Cerrar, which disconnects the pad.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The join room: join, choose, ready, start.
[Collection("Juego")]
public class SalaTests
{
	[Fact]
	public void DosJugadoresSeUnenEligenEstanListosYStartLlevaAlPrecombate()
	{
		var sala = Sala.Abrir();
		var teclado = Sala.TecladoListo();
		var pad = Sala.PadListo(1, out int idPad);

		Assert.Equal("Jugador Teclado", teclado.name);
		Assert.NotEqual(teclado.Equipo, pad.Equipo);
		// Counting only live brawlers shows that both ready players have a body in the room.
		Assert.Equal(2, ShadowBrawler.Todos.Count(b => b));
		Assert.True(sala.start.activeSelf);

		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.Precombate, SceneManager.GetActiveScene().path);
		Assert.Equal(2, Jugador.Count);
		Sala.Cerrar(idPad);
	}

	[Fact]
	public void UnControlSeUneUnaSolaVezYUnSoloEquipoNoEmpieza()
	{
		var sala = Sala.Abrir();
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.2f);
		// A second join press from the same keyboard must not add a player or take another slot.
		Escenas.Tecla(KeyCode.J);
		Assert.Equal(1, Jugador.Count);
		Assert.Single(sala.espaciosOcupados);

		// Both take colour 0 (the pad steps back to it): one team, so Start is neither shown nor taken.
		Sala.Teclas(KeyCode.Return, 2);
		int idPad = Rewired.ReInput.Anfitrion.ConectarPad(1);
		Escenas.Frames(1);
		Sala.Pad(1, InputActions.Attack);
		Escenas.Esperar(0.2f);
		Sala.Pad(1, InputActions.Aceptar);
		Escenas.Esperar(0.2f);
		// Run held left for two frames steps the pad's colour back to 0.
		Rewired.ReInput.Anfitrion.Accion(1, InputActions.Run, -1f);
		Escenas.Frames(2);
		Rewired.ReInput.Anfitrion.Accion(1, InputActions.Run, 0f);
		Escenas.Esperar(0.2f);
		Sala.Pad(1, InputActions.Aceptar);
		Escenas.Esperar(0.2f);
		Assert.True(sala.todosListos);
		Assert.Equal(Jugador.Todes[0].Equipo, Jugador.Todes[1].Equipo);
		Assert.False(sala.start.activeSelf);
		Escenas.Tecla(KeyCode.Return);
		Escenas.Esperar(2f);
		Assert.Equal(Recursos.JoinRoom, SceneManager.GetActiveScene().path);
		Sala.Cerrar(idPad);
	}
}
