// Pause and instant replay: the options menu the pause opens (only what the pause needs of it), the InstantReplay
// a round records with and the replay menu shown while it plays.
using UnityEngine;
using UnityEngine.Events;

public static partial class Recursos
{
	public static InstantReplay.InstantReplay PrefabReplay;
	public static MenuReplay PrefabMenuReplay;

	static void ConstruirReplay()
	{
		PrefabReplay = EngineHost.NuevoPrefab("InstantReplay").AddComponent<InstantReplay.InstantReplay>();

		// Any control drives it: start skips, camouflage held slows it, dash held rewinds it.
		var go = EngineHost.NuevoPrefab("MenuReplay");
		go.AddComponent<Canvas>();
		PrefabMenuReplay = go.AddComponent<MenuReplay>();
		PrefabMenuReplay.controlDefault = go.AddComponent<InputTodos>();
	}

	public static void ConfigurarReplay(ConfiguracionShadowBrawlers configuracion)
	{
		configuracion.instantReplay = PrefabReplay;
		configuracion.menuDeReplay = PrefabMenuReplay;
	}
}
