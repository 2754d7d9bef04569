using UnityEngine;

[CreateAssetMenu]
public class DescriptorModoJuego : ScriptableObject
{
    public string id;

    public static implicit operator string(DescriptorModoJuego d)
    {
        return d.Nombre;
    }

    /// <summary>
    /// El nombre del modo de juego
    /// </summary>
    public Traductor.String Nombre = "Modo Multijugador";
    public Traductor.String Explicacion = "Matar todos, da puntos, lala;";

    public PopupContenido menuModoWarning;
    public GameObject SplashScreen;

    public ModoEquipos Equipos => Ronda != null ? Ronda.Equipos : ModoEquipos.SinEquipos;
    /// <summary>
    /// Si se llega a este puntaje y alguien tiene mas, el juego se acaba
    /// </summary>
    [SerializeField]
    private int puntajeGanadorIndefinido = 100;
    /// <summary>
    /// Si se llega a este puntaje y alguien tiene mas, el juego se acaba
    /// </summary>
    public int PuntajeParaGanar => Ronda != null ? Ronda.PuntajeParaGanar : puntajeGanadorIndefinido;

    /// <summary>
    /// El generador de contenido habitual de este modo de juego
    /// </summary>
    [Tooltip("Debe contener algun Generador de opciones")]
    [SerializeField]
    private GameObject opciones;

    public PopupContenido popUpDesbloqueo;
    public PopupContenido popupTip;
    [System.NonSerialized]
    public bool yaMostroTip = false;

    [SceneAssetPathAsString]
    public string EscenaDeSeleccion = "";
    [SceneAssetPathAsString]
    public string EscenaPreCombate = "";

    [SceneAssetPathAsString]
    public System.Collections.Generic.List<string> EscenasBlacklist = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<Colectable> colectableBlackList = new System.Collections.Generic.List<Colectable>();

    public ControlRonda Ronda;

    [SerializeField]
    private bool bloqueadoPorDefecto = false;
    /// <summary>
    /// En segundos
    /// </summary>
    [Tooltip("En segundos")]
    public float tiempoParaDesbloquear = 0f;
    public int partidasParaDesbloquear = 10;
    /// <summary>
    /// Si esta en true no funciona si es Early Acces o WindowsStoreVersion
    /// </summary>
    public bool ignorarEnEarly = true;
    public const string PREFIX_BLOQUEADO = "ModoDeJuego.Bloqueado.";
    public bool Bloqueado
    {
        get
        {
            if (Ronda == null)
                return false;
            if (!string.IsNullOrEmpty(id))
                return PlayerPrefs.GetInt(PREFIX_BLOQUEADO + id, bloqueadoPorDefecto ? 1 : 0) == 1;
            else
            {
                Debug.LogError("Modo de juego sin ID");
                return true;
            }
        }
        set
        {
            if (!string.IsNullOrEmpty(id))
                PlayerPrefs.SetInt(PREFIX_BLOQUEADO + id, value ? 1 : 0);
            else
                Debug.LogError("Modo de juego sin ID");
            ModosDeJuego.GenerarListaDesbloqueados();
        }
    }

    [IntAsPaleta]
    public int paletaMenuMultiplayer;

    public void Reset()
    {
        PlayerPrefs.DeleteKey(PREFIX_BLOQUEADO + id);
        ModosDeJuego.GenerarListaDesbloqueados();
    }

    [ContextMenu("Abrir Popup")]
    public void DispararPopUp()
    {
        if (Application.isPlaying)
            Desbloqueatron.ChequearModoUnlock(this);
    }

    public enum ModoEquipos
    {
        SinEquipos,
        EquiposLibres,
        DosEquipos
    }
}
