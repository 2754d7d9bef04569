// The single-player campaign's assets: the tutorial world (in the night palette) and the single-player levels of the
// forest and the temple, the mode that lives through a run of levels (its start/back bound to the popups), the results
// and fail popup with its medals, the crystal, the enemies' vision cone and attacks, the bird, and the two skins the
// campaign unlocks in Casa de Reyes (the finished one and the perfect one: no weapon, an empty string as Unity keeps it).
using UnityEngine;
using UnityEngine.UI;

public static partial class Recursos
{
	public const string NivelTutorial = "Assets/Scenes/Solo/Tutorial.unity";
	public const string NivelGuardia = "Assets/Scenes/Solo/Guardia.unity";
	public const string NivelTemplo = "Assets/Scenes/Solo/Templo.unity";
	public const string DefaultSolo = "Assets/Scenes/Solo/DefaultSolo.unity";
	public const string CasaDeReyes = "Assets/Scenes/Solo/CasaDeReyes.unity";
	// The enemies' layer: the players' attacks find it, the enemies' own attacks leave it out.
	public const int CapaEnemigos = 14;

	public static Mundo MundoTutorial;
	public static ModoSinglePlayer PrefabModoSingle;
	public static Luz2D VisionEnemigo;
	public static Ataque AtaqueCercano, AtaqueOjo, ExplosionOjo;
	public static Pajarito PrefabPajarito;
	public static Skin SkinCompleta, SkinPerfecta;

	static void ConstruirSolo()
	{
		Physics2D.IgnoreLayerCollision(CapaEnemigos, CapaPersonajes);
		Physics2D.IgnoreLayerCollision(CapaEnemigos, CapaCadaveres);
		Physics2D.IgnoreLayerCollision(CapaEnemigos, CapaEnemigos);
		Physics2D.IgnoreLayerCollision(CapaEnemigos, LayerMask.NameToLayer("NeutralNoChocante"));

		MundoTutorial = Mundo("tutorial", false);
		MundoTutorial.niveles.Clear();
		MundoTutorial.paletas = new[] { 1 };
		MundoTutorial.nivelesSinglePlayer.Add(new NivelSinglePlayer { nivel = NivelTutorial, gemas = false, visiones = false });
		Mundos[0].nivelesSinglePlayer.Add(new NivelSinglePlayer { nivel = NivelGuardia });
		Mundos[1].nivelesSinglePlayer.Add(new NivelSinglePlayer { nivel = NivelTemplo });
		Lista.mundoTutorial = MundoTutorial;

		var modo = EngineHost.NuevoPrefab("ModoSinglePlayer");
		// Every button of every control reaches the popups' start and back.
		var eventos = modo.AddComponent<ControlEventos>();
		eventos.Control = modo.AddComponent<InputTodos>();
		eventos.Navegacion = false;
		PrefabModoSingle = modo.AddComponent<ModoSinglePlayer>();
		PrefabModoSingle.casaDeReyes = CasaDeReyes;
		PrefabModoSingle.ResultadosSinglePlayerPrefab = EngineHost.NuevoPrefab("ResultadosSinglePlayer").AddComponent<ResultadosSinglePlayer>();
		PrefabModoSingle.ResultadosSinglePlayerPrefab.popUpPrefab = ConstruirResultadosSingle();

		VisionEnemigo = EngineHost.NuevoPrefab("VisionEnemigo").AddComponent<Luz2D>();
		AtaqueCercano = AtaqueEnemigo("AtaqueCercano", new Vector2(0.5f, 0f), 0.5f);
		AtaqueOjo = AtaqueEnemigo("AtaqueOjo", Vector2.zero, 0.6f);
		ExplosionOjo = AtaqueEnemigo("ExplosionOjo", Vector2.zero, 1f);
		PrefabPajarito = ConstruirPajarito();

		SkinCompleta = Skin("patata");
		SkinPerfecta = Skin("rey");
		foreach (var skin in new[] { SkinCompleta, SkinPerfecta })
		{
			skin.bloqueadoPorDefecto = true;
			skin.armaAsociada = "";
			Skins.Add(skin);
		}
	}

	public static void ConfigurarSolo(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.filtroAtacables.layerMask |= 1 << CapaEnemigos;
		configuracion.colorTranquiloEnemigos = new Color(0.3f, 0.3f, 0.3f, 1f);
		configuracion.colorAtentoEnemigos = new Color(0.6f, 0.6f, 0.6f, 1f);
		configuracion.colorAlertaEnemigos = new Color(0.9f, 0.9f, 0.9f, 1f);
		configuracion.skinSingleBasico = Skins.IndexOf(SkinCompleta);
		configuracion.skinSinglePerfect = Skins.IndexOf(SkinPerfecta);
	}

	// The popup of a level's end, won or failed: the missions' texts and their medals (0 none, 1 won, 2 perfect).
	static PopUpContenidoResultadosSingle ConstruirResultadosSingle()
	{
		var p = Contenido<PopUpContenidoResultadosSingle>("PopUpResultadosSingle", "solo/resultados", "");
		p.skinEjemplo = Rect(p.gameObject, "SkinEjemplo");
		p.textoBackFail = "solo/volver";
		p.textoStartFail = "solo/reintentar";
		p.misionBasicaBien = "solo/basica/bien";
		p.misionBasicaFail = "solo/basica/fallo";
		p.misionSilencioBien = "solo/silencio/bien";
		p.misionSilencioFail = "solo/silencio/fallo";
		p.misionRapidoBien = "solo/rapido/bien";
		p.misionRapidoFail = "solo/rapido/fallo";
		p.misionJaulasBien = "solo/jaulas/bien";
		p.misionJaulasFail = "solo/jaulas/fallo";
		p.textoBasica = Hijo(p.gameObject, "Basica").AddComponent<Text>();
		p.textoSilencio = Hijo(p.gameObject, "Silencio").AddComponent<Text>();
		p.textoRapido = Hijo(p.gameObject, "Rapido").AddComponent<Text>();
		p.textoJaulas = Hijo(p.gameObject, "Jaulas").AddComponent<Text>();
		p.animatorBasica = Hijo(p.gameObject, "MedallaBasica").AddComponent<Animator>();
		p.animatorSilencioso = Hijo(p.gameObject, "MedallaSilencio").AddComponent<Animator>();
		p.animatorRapido = Hijo(p.gameObject, "MedallaRapido").AddComponent<Animator>();
		p.animatorJaula = Hijo(p.gameObject, "MedallaJaulas").AddComponent<Animator>();
		return p;
	}

	// An enemy's attack: a lethal trigger circle (offset ahead of it) that lasts a moment; a shield stops it.
	static Ataque AtaqueEnemigo(string nombre, Vector2 centro, float radio)
	{
		var go = EngineHost.NuevoPrefab(nombre);
		go.layer = CapaAtaques;
		var circulo = go.AddComponent<CircleCollider2D>();
		circulo.isTrigger = true;
		circulo.offset = centro;
		circulo.radius = radio;
		var ataque = go.AddComponent<Ataque>();
		ataque.esLetal = ataque.interrumpible = true;
		ataque.Duracion = 0.2f;
		return ataque;
	}

	// A bird: it flies up and off along straight curves, waits and comes back to a perch; it never leaves alone.
	static Pajarito ConstruirPajarito()
	{
		var go = EngineHost.NuevoPrefab("Pajarito");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		var p = go.AddComponent<Pajarito>();
		p.variableVolar = "volar";
		p.chanceIrseSolo = 0f;
		p.tiempoViaje = 1.5f;
		p.variacionViaje = 0.5f;
		p.alturaVuelo = 4f;
		p.areaDeSusto = 1.5f;
		p.distanciaAlertaVecino = 2f;
		p.layersSusto = 1 << CapaPersonajes;
		p.curvaMovimientoOutX = p.curvaMovimientoOutY = p.curvaMovimientoInX = p.curvaMovimientoInY =
			new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		return p;
	}
}
