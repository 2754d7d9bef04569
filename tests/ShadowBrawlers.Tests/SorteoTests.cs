using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The raffle: the participants come from the sign-up script's replacement (stubs/Sorteo/servidor.py),
// started here on a free local port that SHADOWBRAWLERS_WEB points the game's requests at.
[Collection("Juego")]
public class SorteoTests
{
	// The server, listening on a port it picks, over the given file of sign-ups.
	static Process Servidor(string archivo, out string direccion)
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "stubs", "Sorteo", "servidor.py"))) dir = dir.Parent;
		// Standard error is drained below, so a full pipe can't stall the server.
		var inicio = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
		// Port 0 lets the server pick a free port; it prints its address on the first line.
		foreach (var a in new[] { Path.Combine(dir.FullName, "stubs", "Sorteo", "servidor.py"), "--puerto", "0", "--archivo", archivo })
			inicio.ArgumentList.Add(a);
		var servidor = Process.Start(inicio);
		servidor.BeginErrorReadLine();
		direccion = servidor.StandardOutput.ReadLine().Split(' ').First(p => p.StartsWith("http://"));
		return servidor;
	}

	// The raffle scene loaded with the game's requests sent to the given address; its request is answered by the
	// next frame.
	static RaffleLink Abrir(string direccion)
	{
		// Set only while the scene makes its request, then cleared so later tests use the default
		// address.
		Environment.SetEnvironmentVariable("SHADOWBRAWLERS_WEB", direccion);
		SceneManager.LoadScene(Escenas.Sorteo);
		Escenas.Frames(4);
		Environment.SetEnvironmentVariable("SHADOWBRAWLERS_WEB", null);
		return UnityEngine.Object.FindObjectOfType<RaffleLink>();
	}

	static bool Animacion(RaffleLink sorteo, string estado) => sorteo.animatorControl.GetCurrentAnimatorStateInfo(0).IsName(estado);

	static string[] Nombres(RaffleLink sorteo) => sorteo.grupo.participantes.Select(p => p.alias).ToArray();

	[Fact]
	public void ElSorteoTraeTresParticipantesEligeUnGanadorYElSegundoSorteoOtro()
	{
		var archivo = Path.GetTempFileName();
		// A CSV header and three sign-ups.
		File.WriteAllText(archivo, "email,timestamp,alias,twitter,wantit\n" +
			"ana@example.com,1,Ana,@ana,yes\nbeto@example.com,2,Beto,@beto,yes\ncaro@example.com,3,Caro,@caro,yes\n");
		var servidor = Servidor(archivo, out string direccion);
		try
		{
			var sorteo = Abrir(direccion);
			Assert.Equal(new[] { "Ana", "Beto", "Caro" }, Nombres(sorteo));
			int elegidos = 0;
			sorteo.AlElegirParticipante.AddListener(() => elegidos++);

			// Accept: names pass for five seconds, then the winner stays and leaves the list.
			Escenas.Tecla(KeyCode.Return);
			Escenas.Esperar(2f);
			Assert.True(Animacion(sorteo, sorteo.buscandoAnim));
			Escenas.Esperar(4f);
			Assert.True(Animacion(sorteo, sorteo.encontradoAnim));
			string primero = sorteo.textAlias.text;
			Assert.Equal(1, elegidos);
			// The winner leaves the list and the others keep their order.
			Assert.Equal(new[] { "Ana", "Beto", "Caro" }.Where(n => n != primero), Nombres(sorteo));

			Escenas.Tecla(KeyCode.Return);
			// Six seconds cover the five seconds of names passing.
			Escenas.Esperar(6f);
			Assert.Equal(2, elegidos);
			Assert.NotEqual(primero, sorteo.textAlias.text);
			Assert.Single(Nombres(sorteo));
		}
		finally
		{
			// The server is stopped and waited for before its file is deleted.
			servidor.Kill();
			servidor.WaitForExit();
			File.Delete(archivo);
			Sala.Cerrar();
		}
	}

	// With no server at the address the error animation plays and the error text says why.
	[Fact]
	public void ConElServidorCaidoSeVeElError()
	{
		// Binding to port 0 gets a free port; stopping the listener leaves nothing there, so the
		// connection is refused.
		var oyente = new TcpListener(IPAddress.Loopback, 0);
		oyente.Start();
		int puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
		oyente.Stop();
		var sorteo = Abrir("http://127.0.0.1:" + puerto);
		Assert.True(Animacion(sorteo, sorteo.errorAnim));
		Assert.Contains("127.0.0.1:" + puerto, sorteo.textError.text);
		Assert.Empty(Nombres(sorteo));
		Sala.Cerrar();
	}
}
