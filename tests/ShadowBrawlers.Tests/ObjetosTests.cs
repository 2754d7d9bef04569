using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

// The items of the rounds, weapons and power-ups, the collectables' locks, the ball.
[Collection("Juego")]
public class ObjetosTests
{
	/// <summary>
	/// A lock is a PlayerPrefs key per collectable id, and unlocking deletes the key.
	/// </summary>
	static void Bloquear(IEnumerable<string> ids, bool bloqueado)
	{
		foreach (var id in ids)
			if (bloqueado) PlayerPrefs.SetInt("Colectable.Bloqueado." + id, 1);
			else PlayerPrefs.DeleteKey("Colectable.Bloqueado." + id);
	}

	// Every power-up of the game but the lights-out one.
	static string[] MenosTodosVisibles =>
		ConfiguracionShadowBrawlers.ListaPowerUps.Select(p => p.Id).Where(id => id != "todosvisibles").ToArray();

	[Fact]
	public void UnPowerUpRecogidoEnLaRondaActua()
	{
		// With only one power-up unlocked the round's items carry that one.
		var otros = MenosTodosVisibles;
		// The others are locked only while the round makes its items, then unlocked so later tests
		// see all of them.
		Bloquear(otros, true);
		var j = Ronda.Empezar();
		Bloquear(otros, false);
		var item = Object.FindObjectsOfType<Item>().First(i => i.enabled && i.PowerUp);
		Assert.Equal("todosvisibles", item.PowerUp.Id);

		// The keyboard's brawler runs to it from the middle: the lights go out and the other is shown.
		var sb = Sala.Brawler(j[0]);
		// lado is +1 when the item is right of centre. He starts a unit on the centre side of it
		// and runs toward it.
		float lado = item.transform.position.x > 0f ? 1f : -1f;
		sb.transform.position = new Vector3(item.transform.position.x - lado, -2.15f, 0f);
		Sala.Mantener(lado > 0f ? KeyCode.D : KeyCode.A, 0.3f);
		// A collected item is destroyed.
		Assert.False(item);
		Assert.All(Object.FindObjectsOfType<Luz2D>(), l => Assert.False(l.enabled));
		Assert.True(Sala.Brawler(j[1]).visibleColoreado);
		Sala.Cerrar();
	}

	// The item as a round makes it, with the power-up of that id, where the brawler stands: he takes it on touch.
	static Item Dar(ShadowBrawler sb, string id)
	{
		var item = Object.Instantiate(Recursos.ItemPowerUp, sb.Position, Quaternion.identity);
		// A single id in the random list fixes the power-up. The item is enabled only after that,
		// and two frames let the touch happen.
		Recursos.Campo(item, "powerUpRandom", new[] { id });
		item.enabled = true;
		Escenas.Frames(2);
		return item;
	}

	static void Golpear(ShadowBrawler atacante, ShadowBrawler victima)
	{
		// The striker faces the victim, whichever side it is on.
		atacante.DireccionAccion = victima.Position.x > atacante.Position.x ? Vector2.right : Vector2.left;
		atacante.Atacar();
		Escenas.Esperar(0.2f);
	}

	[Fact]
	public void LaVidaExtraAnulaElPrimerGolpeConUnChoqueYElInvencibleLoVuelveAturdimiento()
	{
		// The two brawlers stand 0.75 apart, within a blow's reach.
		var (sb, otro) = Ronda.Nivel(new Vector3(-1.5f, -2.15f, 0f), new Vector3(-0.75f, -2.15f, 0f));
		Dar(sb, "vidaextra");
		Assert.Equal(new[] { "vidaextra" }, sb.PowerUps.Select(p => p.Id));
		// Not cumulative: another is refused while he holds one.
		var otraVida = Dar(sb, "vidaextra");
		// The refused item is left in the world. It is destroyed by hand and given a frame to go.
		Assert.True(otraVida);
		Assert.Single(sb.PowerUps);
		Object.Destroy(otraVida.gameObject);
		Escenas.Frames(1);

		// The first hit is cancelled and its shock stuns the striker; then the power-up is gone.
		Golpear(otro, sb);
		Assert.True(sb);
		Assert.True(otro.Aturdido);
		Assert.Empty(sb.PowerUps);

		// Hits on the invincible one only stun him, for as long as he holds it.
		Dar(otro, "invenciblestun");
		Escenas.Esperar(1f);
		Assert.False(otro.Aturdido);
		Golpear(sb, otro);
		Assert.True(otro);
		Assert.True(otro.Aturdido);
		// The stun wears off within 0.6 s while the power-up stays.
		Escenas.Esperar(0.6f);
		Assert.False(otro.Aturdido);
		Assert.Equal(new[] { "invenciblestun" }, otro.PowerUps.Select(p => p.Id));

		// With the extra life spent, the next hit kills.
		Golpear(otro, sb);
		Assert.False(sb);
		Sala.Cerrar();
	}

	[Fact]
	public void ElEscudoGastaSusUsosElSlowMoYElTodosVisiblesDuranSuTiempo()
	{
		// The brawlers stand 11 apart, so neither reaches the other.
		var (sb, otro) = Ronda.Nivel(new Vector3(-5.5f, -2.15f, 0f), new Vector3(5.5f, -2.15f, 0f));
		var escudo = sb.HabilidadDefensiva;
		Dar(sb, "superescudo");
		var superEscudo = sb.HabilidadDefensiva;
		Assert.NotEqual(escudo, superEscudo);
		// (Each raise once the one before is down and its cooldown over.)
		for (int usos = 2; usos >= 0; usos--)
		{
			Escenas.Tecla(KeyCode.L);
			Escenas.Esperar(1.2f);
			Assert.Equal(usos > 0 ? new[] { usos } : new int[0], sb.PowerUps.Select(p => p.usos));
		}
		// The super shield is destroyed and the default EscudoMultiflex is back.
		Assert.False(superEscudo);
		Assert.IsType<EscudoMultiflex>(sb.HabilidadDefensiva);

		// Shortened for the test: slow motion and the lights out last a second.
		var slowMo = Recursos.PowerUps.Single(p => p.Id == "slowmo");
		var todosVisibles = Recursos.PowerUps.Single(p => p.Id == "todosvisibles");
		// These are shared assets. They are put back to 3 and 5 at the end of the test.
		slowMo.duracion = todosVisibles.duracion = 1f;
		Dar(sb, "slowmo");
		// Slow motion halves the time scale.
		Assert.Equal(0.5f, Time.timeScale);
		Escenas.Esperar(1.1f);
		Assert.Equal(1f, Time.timeScale);

		Dar(sb, "todosvisibles");
		var lampara = Object.FindObjectOfType<Luz2D>();
		Assert.False(lampara.enabled);
		Assert.True(otro.visibleColoreado);
		Assert.False(sb.visibleColoreado);
		Escenas.Esperar(1.1f);
		Assert.True(lampara.enabled);
		Assert.False(otro.visibleColoreado);
		Assert.Empty(sb.PowerUps);
		slowMo.duracion = 3f;
		todosVisibles.duracion = 5f;
		Sala.Cerrar();
	}

	[Fact]
	public void LosBloqueadosYLosQueElModoExcluyeNoAparecen()
	{
		// A fixed seed makes the 20 draws repeat.
		Random.InitState(1);
		Partida.Actual = Recursos.Modos[0];
		var vidaExtra = Recursos.PowerUps.Single(p => p.Id == "vidaextra");
		Bloquear(new[] { "slowmo" }, true);
		Recursos.Modos[0].colectableBlackList.Add(vidaExtra);
		var items = Enumerable.Range(0, 20).Select(i => Object.Instantiate(Recursos.ItemPowerUp)).ToList();
		items.ForEach(i => i.enabled = true);
		// slowmo (locked) and vidaextra (blacklisted by the mode) must be missing from the ids
		// drawn.
		Assert.Equal(new[] { "blink", "decoy", "invenciblestun", "superdash", "superescudo", "todosvisibles" },
			items.Select(i => i.PowerUp.Id).Distinct().OrderBy(id => id));
		items.ForEach(i => Object.Destroy(i.gameObject));
		Recursos.Modos[0].colectableBlackList.Clear();
		Bloquear(new[] { "slowmo" }, false);
		Sala.Cerrar();
	}

	// A weapon with loads, as a bow with its arrows: the same weapon found on the floor loads it again.
	class ArmaConCargas : ArmaMultiflex
	{
		/// <summary>
		/// Starts with one load, and every reload adds one and is accepted.
		/// </summary>
		public int cargas = 1;
		public override bool Recargar(Arma arma) { cargas++; return true; }
	}

	static T Arma<T>(string id) where T : ArmaMultiflex
	{
		// The id is set through Recursos.Campo, and the katana's attack prefab is borrowed so the
		// weapon can strike.
		var arma = new GameObject(id).AddComponent<T>();
		Recursos.Campo(arma, "id", id);
		arma.prefabAtaque = Recursos.Katana.prefabAtaque;
		return arma;
	}

	// Over the item, toward it (down) and attack.
	static void Recoger(ShadowBrawler sb, Item item, params KeyCode[] hacia)
	{
		// He stands at the item's x on the floor, and two frames let that settle before he reaches
		// for it.
		sb.transform.position = new Vector3(item.transform.position.x, -2.15f, 0f);
		Escenas.Frames(2);
		foreach (var tecla in hacia) Input.EstablecerTecla(tecla, true);
		Escenas.Tecla(KeyCode.J);
		foreach (var tecla in hacia) Input.EstablecerTecla(tecla, false);
		Escenas.Esperar(0.3f);
	}

	[Fact]
	public void UnArmaNuevaReemplazaALaVieja_QueSaleRevoleada_YLaMismaRecarga()
	{
		var (sb, otro) = Ronda.Nivel(new Vector3(-5.5f, -2.15f, 0f), new Vector3(5.5f, -2.15f, 0f));
		// A weapon thrown in an arc lands ahead and can then be picked up.
		Item.Generar(new Vector3(-1.5f, -2.2f, 0f), Arma<ArmaMultiflex>("wakizashi"), true);
		var item = Object.FindObjectOfType<Item>();
		// A weapon thrown in an arc cannot be grabbed while it is still flying.
		Assert.False(item.Agarrable);
		Escenas.Esperar(1f);
		Assert.True(item.Agarrable);
		// It lands ahead of where it was thrown, which was x = -1.5.
		Assert.True(item.transform.position.x > -1.4f);

		// Taken: the katana flies off in the same item and lands.
		Recoger(sb, item, KeyCode.S);
		Assert.Equal("wakizashi", sb.Arma.Id);
		// The same Item object now holds the katana.
		Assert.Equal("katana", item.Arma.Id);
		Assert.False(item.Agarrable);
		Escenas.Esperar(1f);
		Assert.True(item.Agarrable);

		// The same weapon loads his; the item is used up.
		var arco = Arma<ArmaConCargas>("arco");
		// A bow is equipped first so the bow on the floor counts as the same weapon and reloads
		// it.
		sb.Equipar(arco, true);
		Item.Generar(sb.Position, Arma<ArmaConCargas>("arco"), true);
		Escenas.Esperar(1f);
		var otroArco = Object.FindObjectsOfType<Item>().Single(i => i.Arma.Id == "arco");
		// (Taken toward down-right, where a brawler made to grab that way reaches: x = -y is an input too.)
		sb.GetComponent<MivoroAgarraItems>().direccionAgarrarItem = new Vector2(1f, -1f);
		Recoger(sb, otroArco, KeyCode.S, KeyCode.D);
		Assert.Equal(2, arco.cargas);
		Assert.False(otroArco);

		// Killed, he leaves the weapon that was not his first on the floor.
		otro.transform.position = sb.Position + Vector3.right * 0.6f;
		Golpear(otro, sb);
		Assert.Contains(Object.FindObjectsOfType<Item>(), i => i.Arma && i.Arma.Id == "arco");
		Sala.Cerrar();
	}

	static void Tomar(ShadowBrawler sb, Pelota pelota)
	{
		// 0.5 to the left of the ball and facing it.
		sb.transform.position = new Vector3(pelota.Position.x - 0.5f, -2.15f, 0f);
		sb.DireccionAccion = Vector2.right;
		Escenas.Frames(2);
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.1f);
		Assert.Equal(sb, pelota.Portador);
	}

	[Fact]
	public void LaPelotaSeAgarraSeLanzaCargadaCuentaJueguitosYCaeConSuPortador()
	{
		// Two players joined directly, the keyboard and the first control that is not a keyboard,
		// on colours 0 and 1.
		var teclado = Partida.JoinJugadorDefault(Controles.Todos.OfType<InputTeclado>().First(), null, 0, false);
		var otroJugador = Partida.JoinJugadorDefault(Controles.Todos.First(c => !(c is InputTeclado)), null, 1, false);
		SceneManager.LoadScene(Escenas.Pelota);
		Escenas.Esperar(1.2f);
		var pelota = Object.FindObjectOfType<Pelota>();
		var (sb, otro) = (Sala.Brawler(teclado), Sala.Brawler(otroJugador));
		var jueguitos = new List<int>();
		UnityAction<int> contar = jueguitos.Add;
		PelotaJueguito.AlJueguito.AddListener(contar);

		// A hit takes the ball: its holder is seen and cannot attack.
		Tomar(sb, pelota);
		Assert.True(sb.visibleColoreado && sb.ataqueDesactivado);

		// Held attack, released: thrown up; caught again in the air, a second keep-up.
		Input.EstablecerTecla(KeyCode.W, true);
		Sala.Mantener(KeyCode.J, 1f);
		Assert.Null(pelota.Portador);
		Escenas.Esperar(0.55f);
		Assert.True(pelota.Position.y > sb.Position.y + 0.3f);
		Escenas.Tecla(KeyCode.J);
		Escenas.Esperar(0.1f);
		Assert.Equal(sb, pelota.Portador);
		Assert.Equal(new[] { 1, 2 }, jueguitos);

		// Thrown again and left to fall: on the floor the keep-ups start over.
		Sala.Mantener(KeyCode.J, 1f);
		Input.EstablecerTecla(KeyCode.W, false);
		Escenas.Esperar(1.5f);
		// Touching the floor sets the keep-ups back to 0.
		Assert.Equal(0, pelota.GetComponent<PelotaJueguito>().Jueguitos);

		// Killed with it, he drops it, and the blow that killed him takes it.
		Tomar(sb, pelota);
		otro.transform.position = sb.Position + Vector3.right * 0.6f;
		Golpear(otro, sb);
		Assert.False(sb);
		// The blow that kills the holder takes the ball.
		Assert.Equal(otro, pelota.Portador);
		PelotaJueguito.AlJueguito.RemoveListener(contar);
		Sala.Cerrar();
	}
}
