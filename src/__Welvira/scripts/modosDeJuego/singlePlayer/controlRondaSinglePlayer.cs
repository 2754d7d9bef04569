/*
 * Runs a single-player level. When its own scene loads it spawns crystals one after another, or
 * the bell directly when there are no crystal positions, and may load a default scene additively.
 * Breaking enough crystals spawns the bell, and hitting the bell ends the level and advances
 * ModoSinglePlayer.EscenaActual. On fade-in it waits for a player and creates every player's
 * character at PosicionInicial. The static events let other code follow level start, end, load,
 * crystal breaks and failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[AddComponentMenu("")]
public class ControlRondaSinglePlayer : MonoBehaviour
{
	public static UnityEventRondaSinglePlayer 
		AlIniciarNivel = new UnityEventRondaSinglePlayer(),
		AlTerminarNivel = new UnityEventRondaSinglePlayer();

	public static UnityEvent AlDestruirCristal = new UnityEvent();
	public static UnityEvent AlMorirSinglePlayer = new UnityEvent();

	public static UnityEventRondaSinglePlayer AlCargaDeNivel = new UnityEventRondaSinglePlayer();

	[SceneAssetPathAsString]
	public string EscenaDefault = "";

	public int CristalesNecesarios = 3;

	public JaulaMonstruo CristalPrefab => ConfiguracionShadowBrawlers.CristalDefault;
	public Atacable CampanaPrefab;

	public Vector3 PosicionInicial;
	public Vector3 PosCampana;

	public List<Vector3> PosCristales = new List<Vector3>();

	public float tiempoParaGanar = 27.5f;

	Atacable campana;
	List<JaulaMonstruo> cristales = new List<JaulaMonstruo>();

	int cristalesDestruidos;

	[NonSerialized] public ModoSinglePlayer modoSinglePlayer;
	ControlEventos controlEventos;

	void Awake ()
	{
		Transicion.AlFadeIn.AddListener(AlFadeIn);
		ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
		SceneManager.sceneLoaded += AlCargarNivel;
		Transicion.PosOut = PosicionInicial;
	}

	private void OnDestroy()
	{
		Transicion.AlFadeIn.RemoveListener(AlFadeIn);
		ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
		SceneManager.sceneLoaded -= AlCargarNivel;
	}

	/// <summary>
	/// Called for every scene load, including the additive one. Spawning happens only for this
	/// object's own scene, but AlCargaDeNivel is raised on each load.
	/// </summary>
	void AlCargarNivel(Scene sc, LoadSceneMode modo)
	{
		if (gameObject.scene == sc)
		{
			// The delay starts at half a step and grows by half before each crystal. With
			// TiempoEntreArmas 1 the crystals start at 1.0, 1.5 and 2.0 s.
			float delay = ConfiguracionShadowBrawlers.TiempoEntreArmas / 2;

			if (PosCristales.Count == 0)
			{
				GenerarCampana();
			}
			else
			{
				foreach (var pos in PosCristales)
				{
					delay += ConfiguracionShadowBrawlers.TiempoEntreArmas / 2;

					StartCoroutine(
						CrearCristalConDelay(pos,
							delay,
							ConfiguracionShadowBrawlers.TiempoAparecerArma / 2
						)
					);
				}
			}

			if (!string.IsNullOrEmpty(EscenaDefault))
			{
				// The default scene is loaded only when no loaded scene with that path has a name.
				if (string.IsNullOrEmpty(SceneManager.GetSceneByPath(EscenaDefault).name))
				{
					PaletasDeColores.CambiarPaletasAutomaticamente(EscenaDefault);
					SceneManager.LoadScene(EscenaDefault, LoadSceneMode.Additive);
				}
			}
		}

		AlCargaDeNivel.Invoke(this);
	}

	IEnumerator CrearCristalConDelay(Vector3 pos, float delay, float duracionEfecto)
	{
		yield return new WaitForSeconds(delay);

		// The appear effect runs for duracionEfecto before the crystal exists, then is disabled
		// once the crystal and flash are placed.
		var vfx = Instanciador.Instantiate(
			ConfiguracionShadowBrawlers.VfxAparecerPowerUp, pos,
			ConfiguracionShadowBrawlers.VfxAparecerPowerUp.transform.rotation);

		vfx.AnimarPorTiempo(duracionEfecto, false);

		yield return new WaitForSeconds(duracionEfecto);

		var cristal = Instantiate(CristalPrefab, pos, CristalPrefab.transform.rotation);
		cristal.Color = Jugador.Count > 0 ? Jugador.Todes[0].Color : new ColorIndexado(PaletasDeColores.AleatorioJugador);
		// The lambda captures this crystal so the handler knows which one was hit.
		cristal.AlRecibirAtaque.AddListener((Ataque att) => AlCristalRecibirAtaque(cristal, att));
		cristales.Add(cristal);

		if (ConfiguracionShadowBrawlers.VfxPowerUpFlash)
			Instanciador.Instantiate(ConfiguracionShadowBrawlers.VfxPowerUpFlash, pos,
			ConfiguracionShadowBrawlers.VfxPowerUpFlash.transform.rotation);

		if (vfx)
			vfx.enabled = false;
	}

	/// <summary>
	/// Only hits by a character count. The bell appears once, when the broken count reaches
	/// CristalesNecesarios or the number of positions, whichever comes first; with 3 needed and 2
	/// positions it appears after 2.
	/// </summary>
	void AlCristalRecibirAtaque(JaulaMonstruo cristal, Ataque att)
	{
		if (att.ShadowBrawler)
		{
			cristal.enabled = false;

			++cristalesDestruidos;
			AlDestruirCristal.Invoke();

			if (!campana)
			{
				if (cristalesDestruidos >= CristalesNecesarios || cristalesDestruidos >= PosCristales.Count)
				{
					if (att.jugador.TeleportIn)
						Instanciador.Instantiate(att.jugador.TeleportIn, PosCampana,
							att.jugador.TeleportIn.transform.rotation, att.Color);

					GenerarCampana();
				}
			}
		}
	}

	void GenerarCampana()
	{
		campana = Instantiate(CampanaPrefab, PosCampana, CampanaPrefab.transform.rotation);
		campana.AlRecibirAtaque.AddListener(AlCampanaRecibirAtaque);
	}

	/// <summary>
	/// Hits without a character are ignored. A valid hit raises AlTerminarNivel before the scene
	/// index advances, disables pause and removes the character.
	/// </summary>
	void AlCampanaRecibirAtaque(Ataque att)
    {
		if (att.ShadowBrawler)
        {
            if (att.jugador)
                Instanciador.Instantiate(att.jugador.TeleportOut, att.ShadowBrawler.Position, Quaternion.identity, att.Color);

            AlTerminarNivel.Invoke(this);
			ModoSinglePlayer.EscenaActual++;

			MenuPausa.PausaHabilitada = false;

			InstantReplay.InstantReplay.Destroy(att.ShadowBrawler.gameObject, true);
        }
	}

	void AlReportarMuerte(Ataque ataque, ShadowBrawler pj)
	{
		int teammatesNoDead = 0;

		foreach (var teammate in ShadowBrawler.Todos)
			if (pj != teammate)
				++teammatesNoDead;

		if (teammatesNoDead <= 0)
		{
			MenuPausa.PausaHabilitada = false;

			ResultadosSinglePlayer.newestInstance.FailLevel(this);
			AlMorirSinglePlayer.Invoke();
		}
	}

	void AlFadeIn()
	{
		StartCoroutine(Iniciar());
	}

	void AlFadeOut()
	{
		Destroy(gameObject);
	}

	IEnumerator Iniciar()
	{
		MenuPausa.PausaHabilitadaSinJoin = true;

		// Waits frame by frame until at least one player exists before creating characters.
		while (Jugador.Count == 0)
			yield return null;

		foreach (var jugador in Jugador.Todes)
			jugador.Crear(PosicionInicial, true);

		AlIniciarNivel.Invoke(this);
	}
}
