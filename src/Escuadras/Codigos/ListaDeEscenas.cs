using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/** @ingroup Escenas
	Esta clase es la base del manejador lógico de escenas en el juego, a través de ella se generan botones que cargan las escenas y son ValueProvider de los nombres de las escenas o sus indices, 
	es una herramienta de Validación de Escenas muy importante para prevenir errores de Misstypeo. Tiene un sistema predefinido que genera el manejo por indices, donde se pueden navegar los mundos y las escenas funcionando de manera cíclica. Carga los data de SinglePlayer y modifica el data segun si termino o no la partida
	además de bloquear o desbloquear mundos.
 */
[CreateAssetMenu]
public class ListaDeEscenas : ScriptableObject {
    [SceneAssetPathAsString]
    public string postloading = "";
    [SceneAssetPathAsString]
    public string intro = "";
    [SceneAssetPathAsString]
    public string portada = "";
    [SceneAssetPathAsString]
    public string menuversus = "";
    [SceneAssetPathAsString]
    public string menusolo = "";
    [SceneAssetPathAsString]
    public string joinroom = "";
    [SceneAssetPathAsString]
	public string puntaje = "";
    [SceneAssetPathAsString]
    public string precombate = "";
    [SceneAssetPathAsString]
    public string resultados = "";
    /** Lista de mundos  */
    [SerializeField]
    protected List<Mundo> mundos = new List<Mundo>();
    public Mundo mundoTutorial;
    /** Lista de niveles que se cargan en memória sin instanciarse, generalmente son mini-juegos que nunca se usan en el juego principal pero que podrían hacerse en algún momento */
    [SceneAssetPathAsString]
    public List<string> extrasEnBuild;
    /**  Mundo que no se habilitó por defecto y que no ignora cuando se carga en Modo Early el juego */
    public Mundo MundoParaDesbloquear {
        get {
            foreach (Mundo mundoEnBucle in mundos) {
                if (!mundoEnBucle.IgnorarEnEarly && mundoEnBucle.Bloqueado) {
                    return mundoEnBucle;
                }
            }
            return null;
        }
    }
    /**  Click para ver la animación de desbloqueo de un mundo */
    [ContextMenu("Popup Mundo")]
    public void PopupMundo() {
        if (Application.isPlaying) {
            Mundo mundoPopup = mundos[UnityEngine.Random.Range(0, mundos.Count)];
            PopupContenido popup = Instantiate(mundoPopup.popUpDesbloqueo);
            popup.titulo = (Traductor.String)ConfiguracionShadowBrawlers.TituloMundoUnlock;
            popup.subtitulo = mundoPopup.nombre;
            PopUpGenerico.Desbloquear(popup, false);
        }
    }

	/** Escena que está en turno y es del Mundo que está desbloqueado */
	public string Siguiente {
        get {
            if (urnaDisponible == null) {
                Debug.LogError("urna disponible no existe");
                return null;
            }
            if (urnaDisponible.Count == 0) {
                if(urnaUsada!=null && urnaUsada.Count > 0) {
                    ReciclarUrna();
                }
                else {
                    Debug.LogError("Urna de disponibles vacía");
                    return null;
                }
            }
            return this[0];
        }
    }

	/** Escena que está random y es del Mundo que está desbloqueado */
	public string Random {
        get {
            if (urnaDisponible == null) {
                Debug.LogError("urna disponible no existe");
                return null;
            }
            if (urnaDisponible.Count == 0) {
                if (urnaUsada != null && urnaUsada.Count > 0) {
                    ReciclarUrna();
                }
                else {
                    Debug.LogError("Urna de disponibles vacía");
                    return null;
                }
            }
            return this[UnityEngine.Random.Range(0, urnaDisponible.Count)];
        }
    }

	/** Escena que está indicada, y es del Mundo que está desbloqueado */
	public string this[int index] {
        get {
            if (urnaDisponible == null) {
                Debug.LogError("Urna de deisponibles no existe");
                return null;
            }
            if(urnaDisponible.Count == 0) {
                if (urnaUsada != null && urnaUsada.Count > 0) {
                    ReciclarUrna();
                }
                else {
                    Debug.LogError("Urna de disponibles vacía");
                    return null;
                }
            }
            int indice = ((index % urnaDisponible.Count) + urnaDisponible.Count) % urnaDisponible.Count;
            string escena = urnaDisponible[indice];
            urnaDisponible.RemoveAt(indice);
            urnaUsada.Add(escena);
            return escena;
        }
    }

    [System.Serializable]
    public class StageSinglePlayer {
        [System.NonSerialized]
        public int offsetIndice;
        public string this[int i] {
            get {
                return escenas[i - offsetIndice];
            }
        }
        public string nombre = "Stage.";
        [SceneAssetPathAsString]
        public List<string> escenas = new List<string>();
        public GameObject imagenSplash;
    }
    /** Construcción que relaciona nivel y vista previa en la carpeta de Stages de Single Player */
	[System.NonSerialized]
	private List<Mundo> stagesSinglePlayerOrdenados;
	/** Cantidad de niveles habilitados para single player */
	public int CantidadSinglePlayer {
		get {
			if (stagesSinglePlayerOrdenados == null) {
				ConstruirDataSinglePlayer();
			}
			return stagesSinglePlayerOrdenados.Count;
		}
	}
	/** Todos los Mundos */
	public List<Mundo> Mundos {
        get {
            return mundos;
        }
    }
	/** Cantidad de mundos desbloqueados */
	public int MundosDesbloqueadosCount {
        get {
            int sum = 0;
            foreach (var mundo in Mundos) {
                if(!mundo.Bloqueado) {
                    sum++;
                }
            }
            return sum;
        }
    }
    /** Indice de la lista ordenada de single player */
    public Mundo GetStageSinglePlayer(int indice) {
        if(stagesSinglePlayerOrdenados == null) {
            ConstruirDataSinglePlayer();
        }
        int i = ((indice % CantidadSinglePlayer) + CantidadSinglePlayer) % CantidadSinglePlayer;
        return stagesSinglePlayerOrdenados[i];
    }
    /** Indice de la lista ordenada de single player */
    public NivelSinglePlayer GetEscenaSinglePlayer(int indice) {
        if(stagesSinglePlayerOrdenados == null) {
            ConstruirDataSinglePlayer();
        }
        int i = ((indice % CantidadSinglePlayer) + CantidadSinglePlayer) % CantidadSinglePlayer;
        return stagesSinglePlayerOrdenados[i].GetSceneSingle(i);
    }
    /** Path de la lista ordenada de single player */
    public NivelSinglePlayer GetEscenaSinglePlayer(string path) {
        foreach (Mundo mundo in mundos) {
            NivelSinglePlayer nivelSI = mundo.GetSceneSingle(path);
            if (nivelSI != null) {
                return nivelSI;
            }
        }
        return mundoTutorial.GetSceneSingle(path);
    }

    /** Sirve para limpiar y actualizar los datos de las escenas cada vez que se vuelve a cargar y se puede actualizar el data de las mismas */
    public void ClearMundosSinglePlayer() {
        stagesSinglePlayerOrdenados = null;
    }

    /** Construye la lista que existe en memoria utiizando los data individuales de cada nivel de cada mundo */
    private void ConstruirDataSinglePlayer() {
        stagesSinglePlayerOrdenados = new List<Mundo>();
        mundoTutorial.offsetIndice= stagesSinglePlayerOrdenados.Count;
        
        foreach (NivelSinglePlayer nivel in mundoTutorial.nivelesSinglePlayer) {
            stagesSinglePlayerOrdenados.Add(mundoTutorial);
        }
        for (int i = 0; i < mundos.Count; i++) {
            if(mundos[i].IgnorarEnEarly) {
                continue;
            }
            mundos[i].offsetIndice = stagesSinglePlayerOrdenados.Count;
            foreach (NivelSinglePlayer nivel in mundos[i].nivelesSinglePlayer) {
                stagesSinglePlayerOrdenados.Add(mundos[i]);
            }
        }
    }
    /** Urna de escenas disponibles */
    public static List<string> urnaDisponible;
    public static List<string> urnaUsada;
    /** Cuando se agotan las escenas que se indicaron, les regenera el path a las escenas disponibles */
    private static void ReciclarUrna() {
        for (int i = 0; i < urnaUsada.Count; i++) {
            urnaDisponible.Add(urnaUsada[i]);
        }
        urnaUsada.Clear();
    }
    public void GenerarUrna() {
        GenerarUrna(new List<string>());
    }
    public void GenerarUrna(List<string> blacklist) {
        GenerarUrna(blacklist, null);
    }

    private static int siguiente = 0;
    public void GenerarUrna(List<string> blacklist, Mundo primerMundo) {
        List<Mundo> mundosBarajado = new List<Mundo>();
        mundosBarajado.AddRange(Mundos);
        if (primerMundo != null && mundosBarajado.Contains(primerMundo)) {
            mundosBarajado.Remove(primerMundo);
            mundosBarajado.Insert(0, primerMundo);
        }
        urnaDisponible = new List<string>();
        urnaUsada = new List<string>();
        for (int i = 0; i < mundosBarajado.Count; i++) {
            if (mundosBarajado[i].Habilitado && !mundosBarajado[i].Bloqueado) {
                for (int j = 0; j < mundosBarajado[i].niveles.Count; j++) {
                    if (!blacklist.Contains(mundosBarajado[i].niveles[j])) {
                        urnaDisponible.Add(mundosBarajado[i].niveles[j]);
                    }
                }
            }
        }
    }
}
