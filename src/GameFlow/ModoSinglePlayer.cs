/*
 * Runs single-player mode across scenes: it saves each level's results in PlayerPrefs, tracks the
 * current level, and routes the results pop-up's buttons to the next scene. Awake keeps the object
 * alive across scene loads and subscribes to round and transition events. When a level loads, it
 * spawns one results instance and hands itself to the round controller. The pop-up binds its start
 * and back actions through VincularPopUpResultados, and Continuar, Reintentar and Volver navigate
 * and unbind them. If a fade-in happens while no results instance exists, the object destroys
 * itself and clears Jugador.
 */
using UnityEngine;
using UnityEngine.Events;

public class ModoSinglePlayer : MonoBehaviour
{
	/// <summary>
	/// Each event fires with the level number right after the matching setter writes its value.
	/// </summary>
	public static UnityEventInt AlSetSingleCompleted = new UnityEventInt();
	public static UnityEventInt AlSetSingleOnTime = new UnityEventInt();
	public static UnityEventInt AlSetSingleTime = new UnityEventInt();
	public static UnityEventInt AlSetSingleCristals = new UnityEventInt();
	public static UnityEventInt AlSetSingleGhost = new UnityEventInt();
	public static UnityEventInt AlSetSinglePerfecto = new UnityEventInt();

	/// <summary>
	/// A key is the prefix, the suffix and the level number joined, so level 3's completion is
	/// stored under Single.Save.Completed.3.
	/// </summary>
	public const string Single_Save_Prefix = "Single.Save.";
	public const string Single_Save_Sufix_Completed = "Completed.";
	public const string Single_Save_Sufix_OnTime = "OnTime.";
	public const string Single_Save_Sufix_Time = "Time.";
	public const string Single_Save_Sufix_Cristals = "Cristals.";
	public const string Single_Save_Sufix_Ghost = "Ghost.";
	public const string Single_Save_Sufix_Perfecto = "Perfecto.";


	/// <summary>
	/// Scene that Continuar navigates to when the run ends.
	/// </summary>
	[SceneAssetPathAsString]
	public string casaDeReyes;

	/// <summary>
	/// Cached copy: the getter overwrites it from PlayerPrefs on every read and only uses it as the
	/// default when the key is missing.
	/// </summary>
	private static int escenaActual = 0;
	public static int EscenaActual { 
		get
		{
			escenaActual = PlayerPrefs.GetInt("ModoSinglePlayer.escenaActual", escenaActual);
			return escenaActual;
		}
		set
		{
			// n ends as 2 plus the index of the first uncompleted level, or at
			// CantidadSinglePlayer (never below 2) if the loop finds none, so levels 0 to n-1 are
			// selectable. With 5 scenes where levels 0 and 1 are completed and level 2 is not, n
			// is 4.
			int n = 2;
			for (n = 2; n < Navegacion.ListaDeEscenas.CantidadSinglePlayer; n++)
				if (!GetSave(n - 2).completado)
					break;
			// The double modulo also wraps negatives, because C# % keeps the dividend's sign: with
			// n = 4, value 4 becomes 0 and -1 becomes 3.
			escenaActual = (value % n + n) % n;
			
			PlayerPrefs.SetInt("ModoSinglePlayer.escenaActual", escenaActual);
		}
	}


	public ResultadosSinglePlayer ResultadosSinglePlayerPrefab;
	ResultadosSinglePlayer resultadosNivel;

	public struct SinglePlayerSave
	{
		/// <summary>
		/// Reads all six stats for one level at construction time, so later PlayerPrefs changes do
		/// not show in an existing instance.
		/// </summary>
		public SinglePlayerSave(int level)
		{
			completado = GetSingleCompleted(level);
			aTiempo = GetSingleOnTime(level);
			codicia = GetSingleCristals(level);
			invisible = GetSingleGhost(level);
			tiempo = GetSingleBestTime(level);
			perfecto = GetSinglePerfecto(level);
		}

		public bool completado { get; private set; }
		public bool aTiempo { get; private set; }
		public bool codicia { get; private set; }
		public bool invisible { get; private set; }
		public float tiempo { get; private set; }
		public bool perfecto { get; private set; }
	}

	ControlEventos controlEventos;

	private void Awake()
	{
		// Surviving scene loads lets it receive the next level's load event. OnDestroy removes the
		// static listeners so a destroyed instance is not called.
		DontDestroyOnLoad(gameObject);
		controlEventos = GetComponent<ControlEventos>();
		ControlRondaSinglePlayer.AlCargaDeNivel.AddListener(AlCargarNivelSinglePlayer);
		ControlRondaSinglePlayer.AlTerminarNivel.AddListener(CompletarNivel);
		Transicion.AlFadeIn.AddListener(AlFadeIn);
	}

	void OnDestroy()
	{
		ControlRondaSinglePlayer.AlCargaDeNivel.RemoveListener(AlCargarNivelSinglePlayer);
		ControlRondaSinglePlayer.AlTerminarNivel.RemoveListener(CompletarNivel);
		Transicion.AlFadeIn.RemoveListener(AlFadeIn);
	}

	private void AlFadeIn()
	{
		// With no results instance, no single-player level is in progress, so the mode shuts
		// itself down on this transition.
		if(!resultadosNivel)
		{
			Destroy(gameObject);
			Jugador.Clear();
		}
	}

	#region Savedata
	public static bool GetSingleCompleted(int nivel)
	{
		// Booleans are stored as 1 or 0, and a missing key reads as 0, so levels never played
		// report false.
		return PlayerPrefs.GetInt(Single_Save_Prefix + Single_Save_Sufix_Completed + nivel, 0) == 1;
	}
	public static void SetSingleCompleted(int nivel, bool value)
	{
		PlayerPrefs.SetInt(Single_Save_Prefix + Single_Save_Sufix_Completed + nivel, value ? 1 : 0);
		AlSetSingleCompleted.Invoke(nivel);
	}

	public static bool GetSingleOnTime(int nivel)
	{
		return PlayerPrefs.GetInt(Single_Save_Prefix + Single_Save_Sufix_OnTime + nivel, 0) == 1;
	}
	public static void SetSingleOnTime(int nivel, bool value)
	{
		PlayerPrefs.SetInt(Single_Save_Prefix + Single_Save_Sufix_OnTime + nivel, value ? 1 : 0);
		AlSetSingleOnTime.Invoke(nivel);
	}
	public static float GetSingleBestTime(int nivel)
	{
		// Levels that were never timed report 0 seconds.
		return PlayerPrefs.GetFloat(Single_Save_Prefix + Single_Save_Sufix_Time + nivel, 0f);
	}
	public static void SetSingleBestTime(int nivel, float value)
	{
		PlayerPrefs.SetFloat(Single_Save_Prefix + Single_Save_Sufix_Time + nivel, value);
		AlSetSingleTime.Invoke(nivel);
	}


	public static bool GetSinglePerfecto(int nivel)
	{
		return PlayerPrefs.GetInt(Single_Save_Prefix + Single_Save_Sufix_Perfecto + nivel, 0) == 1;
	}
	public static void SetSinglePerfecto(int nivel, bool value) 
	{
		PlayerPrefs.SetInt(Single_Save_Prefix + Single_Save_Sufix_Perfecto + nivel, value ? 1 : 0);
		AlSetSinglePerfecto.Invoke(nivel);
	}



	public static bool GetSingleCristals(int nivel)
	{
		return PlayerPrefs.GetInt(Single_Save_Prefix + Single_Save_Sufix_Cristals + nivel, 0) == 1;
	}
	public static void SetSingleCristals(int nivel, bool value)
	{
		PlayerPrefs.SetInt(Single_Save_Prefix + Single_Save_Sufix_Cristals + nivel, value ? 1 : 0);
		AlSetSingleCristals.Invoke(nivel);
	}

	public static bool GetSingleGhost(int nivel)
	{
		return PlayerPrefs.GetInt(Single_Save_Prefix + Single_Save_Sufix_Ghost + nivel, 0) == 1;
	}
	public static void SetSingleGhost(int nivel, bool value)
	{
		PlayerPrefs.SetInt(Single_Save_Prefix + Single_Save_Sufix_Ghost + nivel, value ? 1 : 0);
		AlSetSingleGhost.Invoke(nivel);
	}
	#endregion

	#region Utiles
	/// <summary>
	/// Deletes all six keys for one level without firing any of the change events.
	/// </summary>
	public static void ClearSingleStat(int nivel)
	{
		PlayerPrefs.DeleteKey(Single_Save_Prefix + Single_Save_Sufix_Completed + nivel);
		PlayerPrefs.DeleteKey(Single_Save_Prefix + Single_Save_Sufix_OnTime + nivel);
		PlayerPrefs.DeleteKey(Single_Save_Prefix + Single_Save_Sufix_Time + nivel);
		PlayerPrefs.DeleteKey(Single_Save_Prefix + Single_Save_Sufix_Ghost + nivel);
		PlayerPrefs.DeleteKey(Single_Save_Prefix + Single_Save_Sufix_Cristals + nivel);
		PlayerPrefs.DeleteKey(Single_Save_Prefix + Single_Save_Sufix_Perfecto + nivel);
	}

	public static void ClearAllSingleStat()
	{
		// Does nothing outside play mode or when no scene list is assigned.
		if (Application.isPlaying && Navegacion.ListaDeEscenas)
		{
			for (int i = 0; i < Navegacion.ListaDeEscenas.CantidadSinglePlayer; i++)
			{
				ClearSingleStat(i);
			}
		}
	}

	public static SinglePlayerSave GetSave()
	{
		return GetSave(EscenaActual);
	}

	public static SinglePlayerSave GetSave(int level)
	{
		return new SinglePlayerSave(level);
	}
	#endregion
	private void CompletarNivel(ControlRondaSinglePlayer ronda)
	{

	}

	private void AlCargarNivelSinglePlayer(ControlRondaSinglePlayer controlRonda)
	{
		// Only one results instance is spawned per run; the navigation methods null the reference
		// when they leave.
		if (!resultadosNivel)
		{
			resultadosNivel = Instantiate(ResultadosSinglePlayerPrefab);
		}
		controlRonda.modoSinglePlayer = this;
	}

	public void VincularPopUpResultados(UnityAction alStart, UnityAction alVolver)
	{
		// Clearing first removes handlers added earlier, so binding again does not stack them.
		Desvincular();
		controlEventos.AlStart.AddListener(alStart);
		controlEventos.AlVolver.AddListener(alVolver);
	}

	public void Desvincular()
	{
		controlEventos.AlStart.RemoveAllListeners();
		controlEventos.AlVolver.RemoveAllListeners();
	}

	public void Continuar()
	{
		// The run ends at casaDeReyes in three cases: the finished skin is still locked and every
		// level is completed; outside early mode, the perfect skin is locked and every level is
		// also perfect; or the current level has wrapped to 0. Otherwise the current level loads
		// and this object stays alive.
		if (ConfiguracionShadowBrawlers.ListaDeSkins[ConfiguracionShadowBrawlers.SkinFinishedIndex].Bloqueado && TodosNiveles())
		{
			Navegacion.DoNavegar(casaDeReyes);
			resultadosNivel = null;
			Destroy(gameObject);
		}
		else if (!ConfiguracionShadowBrawlers.ModoEarly && ConfiguracionShadowBrawlers.ListaDeSkins[ConfiguracionShadowBrawlers.SkinPerfectIndex].Bloqueado && TodosNiveles(true))
		{
			Navegacion.DoNavegar(casaDeReyes);
			resultadosNivel = null;
			Destroy(gameObject);
		}
		else if (EscenaActual == 0)
		{
			Navegacion.DoNavegar(casaDeReyes);
			resultadosNivel = null;
			Destroy(gameObject);
		}
		else
		{
			Navegacion.DoNavegar(Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(EscenaActual));
			resultadosNivel = null;
		}
		Desvincular();
	}

	bool TodosNiveles(bool perfect = false)
	{
		// Returns false at the first level that fails the check; with perfect set, a level must be
		// both completed and perfect.
		for (int i = 0; i < Navegacion.ListaDeEscenas.CantidadSinglePlayer; i++)
		{
			if (!GetSingleCompleted(i))
				return false;
			if (perfect && !GetSinglePerfecto(i))
				return false;
		}
		return true;
	}

	public void Reintentar()
	{
		Navegacion.DoNavegar(Navegacion.ListaDeEscenas.GetEscenaSinglePlayer(EscenaActual));
		resultadosNivel = null;
		Desvincular();
	}
	public void ReintentarAnterior()
	{
		// Ignored while controlEventos.Control.Escudar is true.
		if (controlEventos.Control.Escudar)
			return;
		// The decrement goes through the setter, so from level 0 it wraps to the highest unlocked
		// level, n-1.
		EscenaActual--;
		Reintentar();
		Desvincular();
	}
	public void Volver()
	{
		if (controlEventos.Control.Escudar)
			return;
		// Leaves for the solo menu and ends the mode: players are cleared and this object is
		// destroyed.
		resultadosNivel = null;
		Navegacion.DoNavegarAMenuSolo();
		Jugador.Clear();
		Destroy(gameObject);
		Desvincular();
	}
}
