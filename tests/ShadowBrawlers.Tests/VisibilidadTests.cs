using System.Linq;
using UnityEngine;
using Xunit;

// Camouflage, the levels' lamp and who is seen, aim assist.
[Collection("Juego")]
public class VisibilidadTests
{
	[Fact]
	public void CamuflarseEnLaOscuridadEscondeAlBrawlerYLaLuzLoMuestra()
	{
		var j = Ronda.Empezar();
		var sb = Sala.Brawler(j[0]);
		// Far from the lamp, by the left wall: a white brawler stands out in the dark.
		sb.transform.position = new Vector3(PosicionInicial.Todas.Min(p => p.transform.position.x), -2.15f, 0f);
		// This is the leftmost spawn point's x.
		Escenas.Esperar(0.2f);
		Assert.True(sb.Blanco);
		Assert.True(sb.Visible.TotalmenteVisible);
		Escenas.Frames(1);

		// Camouflage turns him black: hidden, with its sound where he is and the animator told.
		int camuflajes = 0;
		sb.AlCamuflar.AddListener(() => camuflajes++);
		Escenas.Tecla(KeyCode.I);
		Assert.False(sb.Blanco);
		Assert.False(sb.Visible.ParcialmenteVisible);
		Assert.Equal(1, camuflajes);
		// Camouflage's sound plays within 0.01 of him.
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && Vector3.Distance(a.transform.position, sb.Position) < 0.01f);
		Assert.False(sb.GetComponent<ShadowBrawlerAnimator>().Animator.GetBool("blanco"));

		// On the platform under the lamp a black brawler is seen.
		sb.transform.position = new Vector3(1.75f, -0.55f, 0f);
		Escenas.Esperar(0.2f);
		Assert.True(sb.Visible.TotalmenteVisible);
		Sala.Cerrar();
	}

	[Fact]
	public void ElBlancoSeVeEnLaOscuridadYElNegroALaLuzSalvoQueLaLuzNoLlegueOSeApague()
	{
		var (sb, _) = Ronda.Nivel(new Vector3(-5.5f, -2.15f, 0f), new Vector3(5.5f, -2.15f, 0f));
		var lampara = Object.FindObjectOfType<Luz2D>();
		// (x, y, lit): on the platform under the lamp; under the platform that cuts its light; outside its cone.
		var lugares = new[] { (1f, -0.55f, true), (1f, -2.15f, false), (-5.5f, -2.15f, false) };
		// He is seen only when white differs from lit: white in the dark, black in the light.
		// Turning the lamp off makes every place dark.
		foreach (var apagada in new[] { false, true })
		{
			lampara.enabled = !apagada;
			foreach (var (x, y, luz) in lugares)
				foreach (var blanco in new[] { true, false })
				{
					sb.transform.position = new Vector3(x, y, 0f);
					sb.Blanco = blanco;
					// Two frames for visibility to update.
					Escenas.Frames(2);
					Assert.Equal(blanco != (luz && !apagada), sb.Visible.TotalmenteVisible);
					Assert.Equal(blanco != (luz && !apagada), sb.Visible.ParcialmenteVisible);
				}
		}

		// Half in the light at the edge of the platform's shadow; coloured, a brawler is seen anywhere.
		lampara.enabled = true;
		// At x = 2.6 he is half lit: partly seen but not fully.
		sb.transform.position = new Vector3(2.6f, -2.15f, 0f);
		Escenas.Frames(2);
		Assert.True(sb.Visible.ParcialmenteVisible && !sb.Visible.TotalmenteVisible);
		sb.visibleColoreado += new MivoroEstado("pintado");
		Escenas.Frames(2);
		Assert.True(sb.Visible.TotalmenteVisible);
		Sala.Cerrar();
	}

	[Fact]
	public void LaAsistenciaDeApunteGiraElAtaqueHaciaUnBlancoVisibleEnSuCono()
	{
		// The host's katana: the one up ahead within its range (0.5) and cone (30 degrees), kept alive by the cut.
		var (sb, otro) = Ronda.Nivel(new Vector3(-0.55f, -2.15f, 0f), new Vector3(-0.1f, -2.15f, 0f));
		// He floats 0.11 above the ground and is invulnerable, so the cut leaves him alive for the
		// second attack.
		otro.GravedadDesactivada += new MivoroEstado("flota");
		otro.transform.position += Vector3.up * 0.11f;
		otro.invulnerable += new MivoroEstado("blanco");
		Escenas.Esperar(0.3f);
		Vector2 haciaElOtro = (otro.Position - sb.Position).normalized;

		// Under the platform, in its shadow: seen (white), the one up ahead draws the attack; hidden, it goes straight.
		foreach (var blanco in new[] { true, false })
		{
			otro.Blanco = blanco;
			sb.DireccionAccion = Vector2.right;
			sb.Atacar();
			var ataque = Object.FindObjectsOfType<Ataque>().Single(a => a.ShadowBrawler == sb);
			// The attack must point within 1 degree of the expected direction.
			Assert.True(Vector2.Angle(blanco ? haciaElOtro : Vector2.right, ataque.transform.right) < 1f);
			// The first attack has ended before the next one, since Single expects just one attack
			// from this brawler.
			Escenas.Esperar(0.4f);
		}
		Sala.Cerrar();
	}
}
