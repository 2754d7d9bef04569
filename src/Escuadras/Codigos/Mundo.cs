using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
/** @ingroup Escenas
	Estructura de las carpetas de los mundos que se configuran en la lista de la escena principal
 */
[System.Serializable]
public class Mundo {
    /** Identificador del mundo, se usa para los PlayerPrefs */
    public string id;
    /** Id de la tabla para traducir el título */
    public Traductor.String nombre;
    /** Orden de dificultad relativo, si se usa se ordenan las escenas en base a este valor  */
    public int ordenDeDificultad;
    /**  Lista de escenas del mundo */
    [SceneAssetPathAsString]
    public List<string> niveles;
    /** Niveles del mundo para single player */
    public List<NivelSinglePlayer> nivelesSinglePlayer;
    /** indice que indica cual es el nivel que arranca en el mundo */
    [System.NonSerialized]
    public int offsetIndice;
    /** Splash a mostrar en el título del nivel SP */
    public GameObject imagenSplash;
    /** Toggle en la configuración del juego para habilitar el mundo */
    public TemplateOpcion toggleMenuMundos;
    /** Habilitado por defecto, valor que se usa si no hay dato guardado */
    [SerializeField]
    private bool habilitadoPorDefecto = true;
    /**  Bloqueado por defecto, valor que se usa si no hay dato guardado */
    public bool bloqueadoPorDefecto;
    /** Si es true, el mundo se ignora cuando el juego está en modo early */
    public bool ignorarEnEarly = true;
    /** Cantidad de partidas que se necesitan en el menú principal para activar el estado de desbloqueo y abrir la caja de diálogo */
    public int partidasDesbloqueo;
    /** Tiempo en segundos que debe correr en el menú de pausa para poder desbloquear el estado bloqueado y abrir la caja de diálogo */
    [Tooltip("En segundos")]
    public float tiempoDesbloqueo = 300;
    /** Popup que se abre en el menú principal cuando se desbloquea */
    public PopupContenido popUpDesbloqueo;
    /** Skins que son utilizables en los niveles de este mundo, si la skin está bloqueada y este mundo está habilitado se desbloqueará  */
    [IntAsSkin]
    public List<int> skinsAsociados;
    /** Paletas utilizando este mundo */
    [IntAsPaleta]
    public int[] paletas;
    public bool IgnorarEnEarly {
        get {
            return ignorarEnEarly && ConfiguracionShadowBrawlers.ModoEarly;
        }
    }

    public NivelSinglePlayer GetSceneSingle(int i) {
        return nivelesSinglePlayer[i - offsetIndice];
    }
    public NivelSinglePlayer GetSceneSingle(string path) {
        foreach (NivelSinglePlayer niv in nivelesSinglePlayer) {
            if (niv.nivel.Equals(path)) {
                return niv;
            }
        }
        return null;
    }
    public string GetScene(int i) {
        return niveles[i - offsetIndice];
    }
    /** Obtiene un indice random del array de paletas */
    public int GetPaletaRandom() {
        if (paletas.Length == 0) {
            return -1;
        }
        else {
            return paletas[Random.Range(0, paletas.Length)];
        }
    }
    public int GetPaleta(int index) {
        if (paletas.Length == 0) {
            return -1;
        }
        else {
            index = ((index % paletas.Length) + paletas.Length) % paletas.Length;
            return paletas[index];
        }
    }
    public Mundo Copy() {
        var newMundo = new Mundo();
        foreach (FieldInfo variable in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
            var origValue = this;
            newMundo.GetType().GetField(variable.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(newMundo, variable.GetValue(origValue));
        }
        return newMundo;
    }

    //PlayerPrefs
    public const string PREFIX_MUNDO_BLOQUEADO = "Mundo.bloqueado.";
    public const string PREFIX_MUNDO_HABILITADO = "Mundo.habilitado.";
	/** Borra los datos del estado del mundo y reinicia el bloqueo */
	public void Reset() {
        PlayerPrefs.DeleteKey(PREFIX_MUNDO_BLOQUEADO + id);
        PlayerPrefs.DeleteKey(PREFIX_MUNDO_HABILITADO + id);
    }
    /** Datos guardados en el PlayerPrefs, si no existe devuelve un valor por defecto */
    public bool Bloqueado {
        get {
            if (IgnorarEnEarly) {
                return true;
            }
            if (id == null || id == string.Empty) {
                Debug.LogError("Mundo sin id");
                return bloqueadoPorDefecto;
            }
            return PlayerPrefs.GetInt(PREFIX_MUNDO_BLOQUEADO + id, bloqueadoPorDefecto?1:0) == 1;
        }
        set {
            if (id == null || id == string.Empty) {
                Debug.LogError("Mundo sin id");
                return;
            }
            PlayerPrefs.SetInt(PREFIX_MUNDO_BLOQUEADO + id, value ? 1 : 0);
        }
    }


    /** Datos guardados en el PlayerPrefs, si no existe devuelve un valor por defecto */
    public bool Habilitado {
        get {
            if (id == null || id == string.Empty) {
                Debug.LogError("Mundo sin id");
                return habilitadoPorDefecto;
            }
            return PlayerPrefs.GetInt(PREFIX_MUNDO_HABILITADO + id, habilitadoPorDefecto?1:0) == 1;
        }
        set {
            if (id == null || id == string.Empty) {
                Debug.LogError("Mundo sin id");
                return;
            }
            PlayerPrefs.SetInt(PREFIX_MUNDO_HABILITADO + id, value?1:0);
        }
    }
}

/** Atributo para que el inspector simplifique el llamado a escenas que pertenecen a los mundos  */
public class stringAsMundo : PropertyAttribute {

}
/** Atributo para que el inspector simplifique el llamado a la lista de skins que pertenecen a los mundos  */
public class IntAsSkin : PropertyAttribute {

}
