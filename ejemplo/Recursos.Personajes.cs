// The brawler and what it needs: the physics layers, the brawler prefab with its katana, shield and dash, the ghost,
// the corpse, two skins, the blank VFX its paths instantiate and the sounds they play.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Recursos
{
	// The layers of the host's levels (no names: the game asks for none of these by name).
	public const int CapaSolidos = 9, CapaPasables = 10, CapaPersonajes = 11, CapaAtaques = 12, CapaCadaveres = 13;

	public static ShadowBrawler PrefabShadowBrawler;
	public static ArmaMultiflex Katana;
	public static NinjaMuerto Cadaver;
	public static List<Skin> Skins;
	public static VfxBasico VfxMuerte;

	static void ConstruirPersonajes()
	{
		// Brawlers pass through each other and through the attacks; corpses only meet the floor.
		Physics2D.IgnoreLayerCollision(CapaPersonajes, CapaPersonajes);
		Physics2D.IgnoreLayerCollision(CapaCadaveres, CapaPersonajes);
		Physics2D.IgnoreLayerCollision(CapaCadaveres, CapaCadaveres);
		Physics2D.IgnoreLayerCollision(CapaAtaques, CapaSolidos);
		Physics2D.IgnoreLayerCollision(CapaAtaques, CapaPasables);

		VfxMuerte = Vfx("Runa");
		Katana = ConstruirKatana();
		Cadaver = ConstruirCadaver();
		Skins = new List<Skin> { Skin("kunoichi"), Skin("ronin") };
		PrefabShadowBrawler = ConstruirShadowBrawler();
		Audios.audios = Audios.audios.Concat(new[] { Sonido("Personaje", "Saltar"), Sonido("Personaje", "Aterrizar") }).ToArray();
	}

	// The values ConfiguracionShadowBrawlers hands on to the brawler's code. Attacks find brawlers, other attacks
	// (a clash) and solid ground (where arrows stop).
	public static void ConfigurarPersonajes(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.layerMaskSolidos = 1 << CapaSolidos;
		configuracion.layerMaskPasables = 1 << CapaPasables;
		configuracion.filtroAtacables = new ContactFilter2D { useLayerMask = true, layerMask = (1 << CapaPersonajes) | (1 << CapaAtaques) | (1 << CapaSolidos), useTriggers = true };
		configuracion.prefabShadowBrawler = PrefabShadowBrawler;
		configuracion.ninjaMuerto = Cadaver;
		configuracion.vfxMuerteMayor = VfxMuerte;
		configuracion.vfxMuerteMenor = VfxMuerte;
		configuracion.listaDeArmas = new List<Arma> { Katana };
		configuracion.listaDeSkins = Skins;
	}

	static RuntimeAnimatorController animacionVfx;

	// A blank effect: it plays its half-second clip, whose end event (FinalizarClip) removes it.
	public static VfxBasico Vfx(string nombre)
	{
		if (animacionVfx == null)
		{
			var clip = new AnimationClip { name = "Vfx", length = 0.5f };
			EngineHost.EventoDeAnimacion(clip, clip.length, "FinalizarClip");
			animacionVfx = new RuntimeAnimatorController { animationClips = new[] { clip } };
		}
		var go = EngineHost.NuevoPrefab("Vfx " + nombre);
		go.AddComponent<Animator>().runtimeAnimatorController = animacionVfx;
		var vfx = go.AddComponent<VfxBasico>();
		vfx.AnimacionDefault = "Vfx";
		return vfx;
	}

	static AudioMivoro Sonido(string categoria, string nombre)
	{
		return new AudioMivoro { name = nombre, categoria = categoria, clips = new[] { new AudioClip { name = nombre, length = 0.2f } } };
	}

	// The melee weapon: a short-lived trigger box in front of the brawler, lethal; another attack that meets it
	// (it is attackable) interrupts it. Two cuts make a combo, and a dash cuts too; its aim assist turns a cut towards
	// a brawler seen close ahead (the weapon's default range and cone).
	static ArmaMultiflex ConstruirKatana()
	{
		var ataque = EngineHost.NuevoPrefab("AtaqueKatana");
		ataque.layer = CapaAtaques;
		ataque.transform.localPosition = new Vector3(0.45f, 0f, 0f);
		var caja = ataque.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = new Vector2(0.7f, 0.6f);
		ataque.AddComponent<Atacable>();
		ataque.AddComponent<Ataque>().interrumpible = true;

		var go = EngineHost.NuevoPrefab("Katana");
		var katana = go.AddComponent<KatanaMultiflex>();
		Campo(katana, "id", "katana");
		katana.Nombre = "armas/katana";
		katana.prefabsAtaqueCombo = new[] { ataque.GetComponent<Ataque>(), ataque.GetComponent<Ataque>() };
		katana.atacaCuandoDashea = true;
		katana.ataqueDash = ataque.GetComponent<Ataque>();
		katana.usaAutoAim = true;
		return katana;
	}

	// A corpse: a small body that falls, bounces and rests on the floor.
	static NinjaMuerto ConstruirCadaver()
	{
		var go = EngineHost.NuevoPrefab("NinjaMuerto");
		go.layer = CapaCadaveres;
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.3f);
		var cadaver = go.AddComponent<NinjaMuerto>();
		cadaver.layersPiso = (1 << CapaSolidos) | (1 << CapaPasables);
		return cadaver;
	}

	// A skin: its animator (a blank sprite), its portrait and the effect of its brawler teleporting out.
	static Skin Skin(string id)
	{
		var animador = EngineHost.NuevoPrefab("Skin " + id);
		animador.AddComponent<SpriteRenderer>();
		var perfil = EngineHost.NuevoPrefab("Perfil " + id);
		perfil.AddComponent<SpriteRenderer>();
		return new Skin { id = id, Nombre = id, Animator = animador.AddComponent<Animator>(), perfilSkin = perfil.AddComponent<PerfilSkin>(),
			TeleportOut = Vfx("TeleportOut " + id) };
	}

	static ShadowBrawler ConstruirShadowBrawler()
	{
		var go = EngineHost.NuevoPrefab("ShadowBrawler");
		go.layer = CapaPersonajes;
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.7f);
		var brawler = go.AddComponent<ShadowBrawler>();
		go.GetComponent<Rigidbody2D>().freezeRotation = true;
		go.AddComponent<Atacable>();
		go.AddComponent<Visible>();
		go.AddComponent<MivoroAgarraItems>();
		// The states the brawler's shield, dash and stun play on its animator, held while "pausa" is on.
		var animador = go.AddComponent<ShadowBrawlerAnimator>();
		animador.aEscudo = "Escudo";
		animador.aDash = "Dash";
		animador.aAturdido = "Aturdido";
		animador.bPausa = "pausa";
		var efectos = go.AddComponent<EfectosJugador>();
		efectos.efectoSaltar = Vfx("Saltar");
		efectos.efectoAterrizar = Vfx("Aterrizar");
		var audio = go.AddComponent<ShadowBrawlerAudio>();
		audio.saltar = "Personaje.Saltar";
		audio.aterrizar = "Personaje.Aterrizar";
		brawler.armaInicial = Katana;
		brawler.habilidadDefensivaInicial = ConstruirEscudo();
		brawler.habilidadMovilidadInicial = ConstruirDash();
		brawler.VfxMorir = Vfx("Morir");

		var fantasma = EngineHost.NuevoPrefab("Fantasmin");
		fantasma.AddComponent<SpriteRenderer>();
		brawler.FantasminPrefab = fantasma.AddComponent<Fantasmin>();
		return brawler;
	}

	// The shield the brawler raises when it appears and with its shield key: an attackable box around it that
	// blocks one hit; once down it comes back after a cooldown.
	static EscudoMultiflex ConstruirEscudo()
	{
		var escudo = EngineHost.NuevoPrefab("Escudo");
		escudo.layer = CapaPersonajes;
		var caja = escudo.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = new Vector2(0.8f, 0.9f);
		var habilidad = EngineHost.NuevoPrefab("EscudoMultiflex").AddComponent<EscudoMultiflex>();
		habilidad.prefabEscudo = escudo.AddComponent<Atacable>();
		habilidad.cooldownEstatico = 1f;
		return habilidad;
	}
}
