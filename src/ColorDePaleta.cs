/*
 * Keeps a persistent singleton list of palette definitions and a static current index, saved in
 * PlayerPrefs, that selects the active palette. Setting the index wraps it into range, saves it,
 * caches dark and light colors, and pushes the palette texture and two sampling floats to global
 * shader properties. Colors share one integer space: scene entries first, then the Oficialista
 * slot, then player entries. Without colorPosta, each slot maps to a gray at the center of its
 * band, for shader lookup. A load-time hook reapplies the saved index and ties palette cycling to
 * navigation events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ColorDePaletaAttribute : PropertyAttribute {

}

[AddComponentMenu("")]
public class PaletasDeColores : MonoBehaviour {

	public const string _PaletaGlobal = "_PaletaGlobal";
	public const string _PaletaGlobalClaro = "_PaletaGlobalClaro";
	public const string _PaletaGlobalOscuro = "_PaletaGlobalOscuro";

	private static int indiceActual;

	[RuntimeInitializeOnLoadMethod()]
	public static void CargarPaleta(){
		// Assigning the index to itself runs the setter, so the saved palette is applied to the
		// shaders at startup.
		IndiceActual = IndiceActual;
        // Removing before adding leaves a single subscription if this runs more than once.
        Navegacion.AlOut.RemoveListener(CambiarPaletasAutomaticamente);
        Navegacion.AlOut.AddListener(CambiarPaletasAutomaticamente);
    }

    private static void CambiarPaletasAutomaticamente()
    {
        CambiarPaletasAutomaticamente(Navegacion.UltimoCargado);
    }

	public static void CambiarPaletasAutomaticamente(string nivel){
        if (ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool && Desbloqueatron.MundosIndexados.ContainsKey(nivel))
        {
            int cantPaletas = Desbloqueatron.MundosIndexados[nivel].paletas.Length;
            // The palette is chosen by the number of started games; the double modulo keeps
            // negatives in range, e.g. -1 with 3 palettes gives 2.
            if (cantPaletas > 0)
                IndiceActual = (Desbloqueatron.MundosIndexados[nivel].paletas[(Partida.numeroDePartidasIniciadas % cantPaletas + cantPaletas) % cantPaletas]);
		}
    }


    public static int EncontrarIndice(Color c){		
		// Reverses the grayscale mapping: with Count 8, slot 3 has r = 3.5/8, so 3.5 - 0.5 rounds
		// to 3.
		return (int)Mathf.RoundToInt(c.r * Actual.Count - 0.5f);
	}

    public static Color DePaletaEntera(int i, bool colorPosta = false)
    {
        if (i < EscenarioCount)
        {
            return Escenario(i, colorPosta);
        } else if(i == EscenarioCount)
        {
            return (colorPosta) ? OficialistaPosta : Oficialista;
        } else
        {
            // Past the scene entries and the Oficialista slot, the remaining offset is the player
            // index.
            return Jugador(i - EscenarioCount - 1, colorPosta);
        }
    }

    public static Color Escenario(int i, bool colorPosta = false) {
		
		i = (i % EscenarioCount + EscenarioCount) % EscenarioCount;
		//paso fondo en i, indice en paleta
		
		if(colorPosta){// devuelve el color delpaleta actual
			return Actual.escenario[i];	
		} else{//escala de grises
			// Gray at the center of slot i among Actual.Count slots, e.g. i 0 of 8 gives 0.0625.
			return Color.Lerp(Color.black, Color.white, ((float)i + 0.5f) / (float)Actual.Count);
		}
	}
	
	public static Color Jugador(int i, bool colorPosta = false) {
		i = (i % JugadorCount + JugadorCount) % JugadorCount;
		//paso color jugador en i, indice en paleta
		
		if(colorPosta){// devuelve el color delpaleta actual
			return Actual.jugadores[i];	
		} else{//escala de grises
			// Player slots follow the scene slots and the Oficialista slot, hence the
			// EscenarioCount + 1 offset.
			return Color.Lerp(Color.black, Color.white, ((float)(i + 1 + EscenarioCount) + 0.5f) / (float)Actual.Count);
		}
	}

	public static Color Oficialista { get { return Color.Lerp(Color.black, Color.white, ((float)EscenarioCount + 0.5f) / (float)Actual.Count);; } }

	public static Color OficialistaPosta { get { return Actual.oficialista; } }

	public static int CantidadDePaletas { get { return (instancia) ? instancia.paletas.Count : 0; } }

	public static int AleatorioJugador{ get { return UnityEngine.Random.Range(0, JugadorCount); } }

	public static int EscenarioCount { get { return Actual.escenario.Length; } }

	public static int JugadorCount { get { return Actual.jugadores.Length; } }
	public static DefinicionPaleta Actual {
		get {
			if(instancia && CantidadDePaletas > 0){
				return instancia.paletas[ ((IndiceActual % CantidadDePaletas) + CantidadDePaletas) % CantidadDePaletas ];
            }
			return null;
		}
	}

	public static int IndiceActual {
		// Each read refreshes the field from PlayerPrefs, falling back to the field when nothing
		// is stored.
		get{ return indiceActual = PlayerPrefs.GetInt("PaletaActual", indiceActual); }
		set{ 
			if(CantidadDePaletas > 0){
				value = (value % CantidadDePaletas + CantidadDePaletas) % CantidadDePaletas;
			}
			PlayerPrefs.SetInt("PaletaActual", indiceActual = value);
			if(Actual){
				Oscuridad = Escenario(Actual.indiceOscuridad);
				Luz = Escenario(Actual.indiceLuz);
				Shader.SetGlobalTexture(_PaletaGlobal, Actual.Textura);//Pasa la textura cargada al shader	
				Shader.SetGlobalFloat(_PaletaGlobalOscuro, (1f) / (2f * Actual.Count));//distancia entre puntos de muestra
				Shader.SetGlobalFloat(_PaletaGlobalClaro, (EscenarioCount - 0.5f) / Actual.Count);//Por cual punto de muestra del shader empieza el brillo
			}
		}
	}

    #region Opciones del editor
    public static Color Oscuridad { get; private set; }
	public static Color Luz { get; private set; }
    #endregion

    public List<DefinicionPaleta> paletas = new List<DefinicionPaleta>();

    public int Count { get { return (paletas != null) ? paletas.Count : 0; } }

	public DefinicionPaleta this[int index] {
		// Wraps negative or oversized indices onto the list; returns null when it is empty.
		get { return (paletas != null && paletas.Count > 0) ? paletas[((index % paletas.Count) + paletas.Count) % paletas.Count] : null; }
	}

	#region singleton
	private static PaletasDeColores instancia;
	public static PaletasDeColores Q{get{
		return instancia;
	}}

	void Awake(){
		if(instancia){
			if(instancia.gameObject.scene.rootCount > 0){
				Debug.LogWarning("No deberia haber otra paleta? aun asi, reemplazamos", gameObject);
				Destroy(instancia);
			}
		}
		// The newest instance always takes the static reference and survives scene loads.
		instancia = this;
		DontDestroyOnLoad(gameObject);
	}
    #endregion
    #region Testear paletas mid-game
    void Update(){
		// Palette and language hotkeys only respond outside the editor.
		if(!Application.isEditor){
			if(Input.GetKeyDown(KeyCode.F11)){
				IndiceActual--;
			}
			if(Input.GetKeyDown(KeyCode.F12)){
				IndiceActual++;
			}
			if(Input.GetKeyDown(KeyCode.F8)){
				Traductor.ActualIndex--;
			}
			if(Input.GetKeyDown(KeyCode.F9)){
				Traductor.ActualIndex++;
			}
		}
    }
    #endregion
}
