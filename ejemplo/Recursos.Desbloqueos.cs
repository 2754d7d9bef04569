// Unlocks and achievements: the world bell and the skin capsule a round offers, the unlock popups (world, skin,
// weapon, power-up, mode), the forest's locked samurai with its locked nodachi, thresholds a short run reaches
// (the volcano after a match and 10 s of play, the samurai after 5 s in the forest, Portaluz after two matches),
// and the achievements Desbloqueatron unlocks: listed for the game and defined on Steam.
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

public static partial class Recursos
{
	public static Atacable Campana;
	public static CapsulaSkin Capsula;
	public static PopupContenido PopUpMundo, PopUpModo, PopUpPowerUp;
	public static PopUpContenidoSkin PopUpSkin;
	public static ArmaMultiflex Nodachi;
	public static ListaDeLogros Logros;

	static void ConstruirDesbloqueos()
	{
		Campana = Golpeable("Campana").AddComponent<Atacable>();
		Capsula = Golpeable("CapsulaSkin").AddComponent<CapsulaSkin>();

		// The world's and the mode's titles come from the configuration, their names from the world or mode; a
		// power-up's name from the power-up (none is built yet: this is the popup they take).
		PopUpMundo = Contenido<PopupContenido>("PopUpMundo", "", "");
		PopUpModo = Contenido<PopupContenido>("PopUpModo", "", "");
		PopUpPowerUp = Contenido<PopupContenido>("PopUpPowerUp", "desbloqueos/powerup", "");
		PopUpSkin = Contenido<PopUpContenidoSkin>("PopUpSkin", "desbloqueos/personaje", "");
		PopUpSkin.skinEjemplo = Rect(PopUpSkin.gameObject, "SkinEjemplo");
		foreach (var mundo in Mundos) mundo.popUpDesbloqueo = PopUpMundo;
		foreach (var modo in Modos) modo.popUpDesbloqueo = PopUpModo;
		Mundos[2].partidasDesbloqueo = 1;
		Mundos[2].tiempoDesbloqueo = 10f;
		Modos[3].partidasParaDesbloquear = 2;

		Nodachi = EngineHost.NuevoPrefab("Nodachi").AddComponent<ArmaMultiflex>();
		Campo(Nodachi, "id", "nodachi");
		Nodachi.Nombre = "armas/nodachi";
		Nodachi.prefabAtaque = Katana.prefabAtaque;
		Nodachi.bloqueadoPorDefecto = true;
		Nodachi.popUpDesbloqueo = Contenido<PopupContenido>("PopUpNodachi", "desbloqueos/arma", "armas/nodachi");

		var samurai = Skin("samurai");
		samurai.bloqueadoPorDefecto = true;
		samurai.armaAsociada = Nodachi.Id;
		samurai.tiempoDesbloqueo = 5f;
		Skins.Add(samurai);
		Mundos[0].skinsAsociados.Add(Skins.IndexOf(samurai));

		Logros = ScriptableObject.CreateInstance<ListaDeLogros>();
		Logros.plataforma = Achievements.PlataformaType.Steam;
		// One for each achievement Desbloqueatron unlocks by name (the boot names it after its field, without
		// "logro"), then the groups by their condition: completed matches, a world, a skin, a weapon.
		Logros.achievements = typeof(Desbloqueatron).GetFields()
			.Where(c => c.Name.StartsWith("logro") && c.FieldType == typeof(string))
			.Select(c => Logro(c.Name.Substring("logro".Length), null, 0))
			.Concat(new[] { Logro("Partidas1", null, 1), Logro("Partidas5", null, 5), Logro("MundoVolcan", Mundos[2].id, 0),
				Logro("SkinSamurai", samurai.id, 0), Logro("ArmaNodachi", Nodachi.Id, 0) })
			.ToArray();
		foreach (var logro in Logros.achievements) SteamAnfitrion.DefinirLogro(logro.serverIDS[0], logro.titulo, logro.descripcion);
	}

	public static void ConfigurarDesbloqueos(ConfiguracionShadowBrawlers configuracion, Desbloqueatron desbloqueatron)
	{
		configuracion.prefabCampana = Campana;
		configuracion.prefabCapsulaSkin = Capsula;
		configuracion.tituloMundoUnlock = "desbloqueos/mundo";
		configuracion.tituloModoUnlock = "desbloqueos/modo";
		Campo(configuracion.popUp, "popUpSkinPrefab", PopUpSkin);
		configuracion.listaDeArmas.Add(Nodachi);
		configuracion.listaDeAchievements = Logros;
		// The brawler who strikes the capsule rises a metre in a second, lit by a bolt, and comes back in the new skin.
		configuracion.skinUnlockProp = new ConfiguracionShadowBrawlers.UnlockSkin
		{
			vfxTeleportIn = Vfx("SkinTeleportIn"), vfxTeleportOut = Vfx("SkinTeleportOut"), vfxRayo = Vfx("SkinRayo"),
			tiempoAscencion = 1f, distanciaAsencion = 1f, tiempoDespuesdeRayo = 0.3f, slowMo = 0.5f,
			factorZoom = 1.5f, curvaZoom = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)), tiempoEntradaZoom = 0.3f,
			tiempoRetrasoPlayer = 0.3f, tiempoFlotar = 0.5f,
		};

		desbloqueatron.logrosPartidas = new[] { "Partidas1", "Partidas5" };
		desbloqueatron.logrosMundos = new[] { "MundoVolcan" };
		desbloqueatron.logrosSkins = new[] { "SkinSamurai" };
		desbloqueatron.logrosArmas = new[] { "ArmaNodachi" };
		desbloqueatron.logrosItems = new string[0];
		// What an ignored bell or capsule sets back (as the worlds' and skins' thresholds above).
		Campo(desbloqueatron, "tMundosUnlock", 10f);
		Campo(desbloqueatron, "pMundosUnlock", 1);
		Campo(desbloqueatron, "tSkinsUnlock", 5f);
		Campo(desbloqueatron, "esperaIgnorarTiempo", 5f);
		Campo(desbloqueatron, "esperaIgnorarRondas", 1);
	}

	// Something a brawler strikes: a trigger box among the characters, which the attacks search.
	static GameObject Golpeable(string nombre)
	{
		var go = EngineHost.NuevoPrefab(nombre);
		go.layer = CapaPersonajes;
		var caja = go.AddComponent<BoxCollider2D>();
		caja.isTrigger = true;
		caja.size = Vector2.one;
		return go;
	}

	// A popup's content: a prefab with its title and subtitle, shown inside the popup.
	public static T Contenido<T>(string nombre, string titulo, string subtitulo) where T : PopupContenido
	{
		var go = new GameObject(nombre, typeof(RectTransform));
		go.transform.SetParent(EngineHost.ContenedorDePrefabs.transform, false);
		var contenido = go.AddComponent<T>();
		contenido.titulo = titulo;
		contenido.subtitulo = subtitulo;
		return contenido;
	}

	static LogroMivoro Logro(string id, string condicion, int cantidad)
	{
		var logro = new LogroMivoro { titulo = id, descripcion = "", localID = id, serverIDS = new[] { id } };
		Campo(logro, "condicionString", condicion);
		Campo(logro, "condicionInt", cantidad);
		return logro;
	}
}
