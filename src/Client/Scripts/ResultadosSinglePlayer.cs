/*
 * Builds the single-player end-of-level results popup and records the level's medals. Awake
 * subscribes to the static round events and hides the object. IniciarNivel resets the counters and
 * re-hooks every Atencion in the scene. DestruirCristal and NivelAtencion accumulate crystals and
 * the highest alert level during play. TerminarNivel turns those counters into medal flags,
 * persists each earned one through ModoSinglePlayer and shows a popup whose medals a coroutine
 * reveals one by one. FailLevel shows the same popup with every medal off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

public class ResultadosSinglePlayer : MonoBehaviour{
	float tiempoInicioNivel;
	int cristales;
	public static UnityEventBool AlFinNivelVisto = new UnityEventBool();
	Atencion[] visors;
	int stealthNivel;
	float tiempoTomado;

	public static ResultadosSinglePlayer newestInstance;

	public PopUpContenidoResultadosSingle popUpPrefab;

	public float tiempoPreActivar = 1f;
	public float tiempoEntreActivarlos = 0.25f;

	PopUpGenerico padrePopup;

	/// <summary>
	/// With no parent popup the getter reports true and the setter does nothing, so this is only
	/// meaningful after GenerarYMostrar has assigned padrePopup.
	/// </summary>
	public bool Cerrable{
		get{
			return (!padrePopup || padrePopup.cerrable);
		}
		set{
			if(padrePopup)padrePopup.cerrable = value;
		}
	}


	public bool PanelActivo{
		get{
			return gameObject.activeSelf;
		}
		set{
			gameObject.SetActive(value);
		}
	}

	bool listo;
	public bool CompletadoExitoso{
		get{
			return listo;
		}
		set{
			listo = value;
		}
	}

	/// <summary>
	/// The object is hidden right after subscribing. The events are static, so the handlers still
	/// fire while it is inactive.
	/// </summary>
	private void Awake(){
		newestInstance = this;

		Subscribir();
		gameObject.SetActive(false);
	}
		

	void Subscribir(){
		ControlRondaSinglePlayer.AlIniciarNivel.AddListener(IniciarNivel);
		ControlRondaSinglePlayer.AlTerminarNivel.AddListener(TerminarNivel);
		ControlRondaSinglePlayer.AlDestruirCristal.AddListener(DestruirCristal);
	}
	void Unsubscribir(){
		ControlRondaSinglePlayer.AlIniciarNivel.RemoveListener(IniciarNivel);
		ControlRondaSinglePlayer.AlTerminarNivel.RemoveListener(TerminarNivel);
		ControlRondaSinglePlayer.AlDestruirCristal.RemoveListener(DestruirCristal);
	}

	void IniciarNivel(ControlRondaSinglePlayer ronda){
		// Detaches from the previous level's observers first, skipping any that were destroyed, so
		// old ones don't keep a reference to this handler.
		if(visors != null){
			foreach(Atencion v in visors){
				if(v)
					v.AlCambiarNivelAtencion.RemoveListener(NivelAtencion);
			}
		}

		visors = FindObjectsOfType<Atencion>();
		foreach(Atencion v in visors){
			v.AlCambiarNivelAtencion.AddListener(NivelAtencion);
		}

		tiempoInicioNivel = Time.time;
		cristales = 0;
		stealthNivel = 0;
	}

	/// <summary>
	/// The static events outlive this instance, so leaving the listeners in place would keep
	/// calling a destroyed object.
	/// </summary>
	void OnDestroy(){
		Unsubscribir ();
	}


	public void TerminarNivel(ControlRondaSinglePlayer ronda){
		// StartCoroutine below fails on an inactive GameObject, so the object must be reactivated
		// before the reveal animation starts.
		gameObject.SetActive(true);

		tiempoTomado = Time.time - tiempoInicioNivel;

		PopUpContenidoResultadosSingle newResultados = Instantiate<PopUpContenidoResultadosSingle>(popUpPrefab);

		bool completado = true;
		// Alert levels 0 and 1 keep the ghost medal; any observer reaching 2 or more at any point
		// loses it, because NivelAtencion keeps only the maximum.
		bool invisible = (stealthNivel < 2);

		// A limit of zero or less means no time limit. For example, 42 s against a limit of 60 s
		// passes, and so does any time against a limit of 0.
		bool aTiempo = (tiempoTomado <= ronda.tiempoParaGanar || ronda.tiempoParaGanar <=0);

		bool desvalijado = (cristales >= ronda.PosCristales.Count);
		bool nuevoRecord = false;

		AlFinNivelVisto.Invoke(invisible);

		// Medals are only ever written as earned, never cleared, so a worse run keeps the medals
		// from earlier runs.
		if(invisible){
			ModoSinglePlayer.SetSingleGhost(ModoSinglePlayer.EscenaActual, invisible);
		}
		if(aTiempo){
			ModoSinglePlayer.SetSingleOnTime(ModoSinglePlayer.EscenaActual, aTiempo);
		}
		// A stored best time of zero or less counts as no record yet, so the first completion
		// always sets one.
		if(tiempoTomado < ModoSinglePlayer.GetSingleBestTime(ModoSinglePlayer.EscenaActual) || ModoSinglePlayer.GetSingleBestTime(ModoSinglePlayer.EscenaActual) <=0){
			ModoSinglePlayer.SetSingleBestTime(ModoSinglePlayer.EscenaActual, tiempoTomado);
			nuevoRecord = true;
		}
		if(desvalijado){
			ModoSinglePlayer.SetSingleCristals(ModoSinglePlayer.EscenaActual, desvalijado);
		}
		if(invisible && aTiempo && desvalijado){
			ModoSinglePlayer.SetSinglePerfecto(ModoSinglePlayer.EscenaActual, true);
		}

		ModoSinglePlayer.SetSingleCompleted(ModoSinglePlayer.EscenaActual, true);

		newResultados.SetMedallasActivas(Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(ModoSinglePlayer.EscenaActual).visiones, true, Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(ModoSinglePlayer.EscenaActual).gemas);

		newResultados.CristalesNecesarios = ronda.CristalesNecesarios;
		newResultados.CristalesTotales = ronda.PosCristales.Count;

		newResultados.TiempoTomado = tiempoTomado;
		newResultados.TiempoParaGanar = ronda.tiempoParaGanar;

		newResultados.Skin = Instantiate(Jugador.Todes[0].Skin.perfilSkin);
		newResultados.Skin.Estado = PerfilSkin.EstadoPerfil.Gana;

		newResultados.Skin.Color = Jugador.Todes[0].Color;



		CompletadoExitoso = true;
		padrePopup = PopUpGenerico.GenerarYMostrar(newResultados, false);

		ronda.modoSinglePlayer.VincularPopUpResultados(ronda.modoSinglePlayer.Continuar, ronda.modoSinglePlayer.ReintentarAnterior);

		// The popup stays locked until the coroutine finishes revealing the medals.
		Cerrable = false;

		if(completado){
			StartCoroutine(AnimarPopUpSinglePlayer(newResultados, tiempoPreActivar, tiempoEntreActivarlos, completado, invisible, aTiempo, desvalijado, nuevoRecord));
		}
	}

	/// <summary>
	/// Uses real-time waits so the reveal still advances if Time.timeScale is 0. Each medal appears
	/// interDelays apart after delayInicial, and closing is re-enabled at the end.
	/// </summary>
	IEnumerator AnimarPopUpSinglePlayer(PopUpContenidoResultadosSingle popup, float delayInicial, float interDelays, bool completado, bool invisible, bool aTiempo, bool desvalijado, bool nuevoRecord){

		yield return new WaitForSecondsRealtime(delayInicial);


		if(completado)
			popup.Complete = completado;


		yield return new WaitForSecondsRealtime(interDelays);

		if(invisible)
			popup.Invisible = invisible;

		yield return new WaitForSecondsRealtime(interDelays);
		if(aTiempo)
			popup.ATiempo = aTiempo;

		yield return new WaitForSecondsRealtime(interDelays);

		if(desvalijado)
			popup.Desvalijado = desvalijado;

		yield return new WaitForSecondsRealtime(interDelays);

		if(desvalijado && aTiempo && invisible)
			popup.Perfecto = true;

		yield return new WaitForSecondsRealtime(interDelays);

		Cerrable = true;
	}


	/// <summary>
	/// Builds the failure popup directly, with no staged reveal, so it can be closed at once. Its
	/// buttons are bound to retry and go back, instead of continue and retry on success.
	/// </summary>
	public void FailLevel(ControlRondaSinglePlayer ronda){
		PopUpContenidoResultadosSingle newResultados = Instantiate<PopUpContenidoResultadosSingle>(popUpPrefab);
		newResultados.SetMedallasActivas(Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(ModoSinglePlayer.EscenaActual).visiones, true, Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(ModoSinglePlayer.EscenaActual).gemas);
		newResultados.Invisible = false;
		newResultados.Desvalijado = false;
		newResultados.ATiempo = false;

		newResultados.TiempoTomado = tiempoTomado;
		newResultados.TiempoParaGanar = ronda.tiempoParaGanar;

		newResultados.CristalesNecesarios = ronda.CristalesNecesarios;
		newResultados.CristalesTotales = ronda.PosCristales.Count;

		newResultados.Complete = false;

		newResultados.Skin = Instantiate(Jugador.Todes[0].Skin.perfilSkin);
		newResultados.Skin.Estado = PerfilSkin.EstadoPerfil.Pierde;
		newResultados.Skin.Color = Jugador.Todes[0].Color;

		newResultados.SetTextosFailEnBackYStart();
		CompletadoExitoso = false;
		padrePopup = PopUpGenerico.GenerarYMostrar(newResultados, false);

		ronda.modoSinglePlayer.VincularPopUpResultados(ronda.modoSinglePlayer.Reintentar, ronda.modoSinglePlayer.Volver);
		gameObject.SetActive(true);
		Cerrable = true;
	}

	void DestruirCristal(){
		cristales++;
	}

	/// <summary>
	/// Keeps only the highest level reported since IniciarNivel reset it. For example, reports of
	/// 1, 2 and then 0 leave 2.
	/// </summary>
	void NivelAtencion(int nivel){
		stealthNivel = Mathf.Max(stealthNivel, nivel);
	}
}
