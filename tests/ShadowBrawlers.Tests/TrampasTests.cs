using UnityEngine;
using Xunit;

// The levels' traps.
[Collection("Juego")]
public class TrampasTests
{
	[Fact]
	public void UnaTrampaAturdeAlBrawlerQueLaPisaYSeRearma()
	{
		var j = Ronda.Empezar();
		var sb = Sala.Brawler(j[0]);
		var trampa = Object.FindObjectOfType<TrampaStuneadora>();
		int activaciones = 0;
		trampa.AlActivar.AddListener(() => activaciones++);

		// The keyboard's brawler runs right onto the trap by the wall: stunned, floating, the effect in his colour.
		sb.transform.position = trampa.transform.position + new Vector3(-1f, 0.15f, 0f);
		// He starts 1 unit left of the trap and 0.15 above it.
		Sala.Mantener(KeyCode.D, 0.4f);
		Assert.Equal(1, activaciones);
		Assert.True(sb.Aturdido);
		Assert.True(sb.GravedadDesactivada);
		Assert.Contains(Object.FindObjectsOfType<VfxBasico>(), v => v.name.StartsWith("Vfx Trampa") && v.Color == sb.Color);
		// A trap that has fired is no longer armed.
		Assert.False(trampa.GetComponent<Animator>().GetBool("armada"));

		// The stun lasts its second; once he has walked off, the trap re-arms.
		Escenas.Esperar(1.1f);
		Assert.False(sb.Aturdido);
		// Walking off for 0.3 s, then 0.7 s for the trap to re-arm.
		Sala.Mantener(KeyCode.A, 0.3f);
		Escenas.Esperar(0.7f);
		Assert.True(trampa.GetComponent<Animator>().GetBool("armada"));
		Sala.Cerrar();
	}

	[Fact]
	public void LaPintadoraPintaPorSuTiempoYLaSaltadoraLanzaHaciaSuArriba()
	{
		var (sb, otro) = Ronda.Nivel(new Vector3(-5.5f, -2.15f, 0f), new Vector3(5.5f, -2.15f, 0f));
		var pintadora = Object.FindObjectOfType<TrampaPintadora>();
		// Paint time shortened to 0.5 s: checked at 0.1 s and again at 0.6 s.
		pintadora.tiempoPintura = 0.5f;
		sb.transform.position = pintadora.transform.position + Vector3.up * 0.15f;
		Escenas.Esperar(0.1f);
		Assert.True(sb.visibleColoreado);
		Escenas.Esperar(0.5f);
		Assert.False(sb.visibleColoreado);

		var saltadora = Object.FindObjectOfType<TrampaSaltadora>();
		otro.transform.position = saltadora.transform.position + Vector3.up * 0.25f;
		Escenas.Esperar(0.3f);
		// Ground is at -2.15, so above -1 means he was launched.
		Assert.True(otro.Position.y > -1f);
		Sala.Cerrar();
	}

	[Fact]
	public void LaJaulaSostieneAlAtrapadoHastaQueSusGolpesOLosAjenosLaRompen_UnaVez()
	{
		var (sb, otro) = Ronda.Nivel(new Vector3(-5.5f, -2.15f, 0f), new Vector3(5.5f, -2.15f, 0f));
		var jaula = Object.FindObjectOfType<TrampaInmobilizadora>();
		// With reactivation at 0.5 s, the cage holds him again after half a second.
		jaula.tiempoReactivacion = 0.5f;
		int roturas = 0;
		jaula.AlRomperse.AddListener(() => roturas++);

		// Walked into, it pulls him to its centre and holds him there, his attack taken.
		sb.transform.position = jaula.transform.position + Vector3.left * 0.6f;
		Sala.Mantener(KeyCode.D, 0.2f);
		Escenas.Esperar(0.5f);
		// Held within 0.11 of the cage's centre.
		Assert.True(Vector2.Distance(sb.Position, jaula.Centro) < 0.11f);
		Assert.True(sb.ataqueDesactivado);

		// Three presses of his attack break it; it re-arms and, as he is still in it, holds him again.
		for (int vez = 1; vez <= 2; vez++)
		{
			// Each of the three presses waits 0.3 s.
			for (int i = 0; i < 3; i++)
			{
				Escenas.Tecla(KeyCode.J);
				Escenas.Esperar(0.3f);
			}
			Assert.Equal(vez, roturas);
			Assert.False(sb.ataqueDesactivado);
			if (vez == 1)
			{
				Escenas.Esperar(0.5f);
				Assert.True(sb.ataqueDesactivado);
			}
		}

		// The other caught; run up beside the cage on the platform, three cuts at it (not at him) break it, once.
		sb.transform.position = new Vector3(1.9f, -0.55f, 0f);
		// He stands on the platform right of the cage and walks left until x is at most 1.6.
		otro.transform.position = jaula.Centro;
		Escenas.Esperar(0.5f);
		Assert.True(otro.ataqueDesactivado);
		Input.EstablecerTecla(KeyCode.A, true);
		for (int i = 0; i < 60 && sb.Position.x > 1.6f; i++) Escenas.Frames(1);
		Input.EstablecerTecla(KeyCode.A, false);
		Escenas.Esperar(0.2f);
		for (int i = 0; i < 3; i++)
		{
			Escenas.Tecla(KeyCode.J);
			Escenas.Esperar(0.3f);
		}
		// The other brawler is still alive: the cuts hit the cage and not him.
		Assert.True(otro);
		// Two breaks from before, plus this one.
		Assert.Equal(3, roturas);
		Assert.False(otro.ataqueDesactivado);
		Sala.Cerrar();
	}
}
