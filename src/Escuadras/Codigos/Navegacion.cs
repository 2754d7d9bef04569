using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/** @ingroup Escenas
	Organiza las navegaciones para realizar o llamar a un listener, esto sirve para que Mochilero pueda hacer ciertas cosas antes y después de la navegacion, también para animaciones de Mando, todo esto se activa al llamar una navegación en esta clase
 */
public class Navegacion : MonoBehaviour {
    public const string DirNavegacionPrefab = "Assets/Prefabs/PlaceholdersPaQueFuncionen/ConfiguraListaNivles.prefab";
    private static ListaDeEscenas listaDeEscenas;
    /** Listeners que hacen algo después de hacer exit */
    public static UnityEvent AlOut = new UnityEvent();
    /** Esta configurado en la escena de navegación */
    public bool NavegacionDirecta;
    /** Master data de listaDeEscenas */
    public ListaDeEscenas SetearListaDeEscenas;
    /** Get la lista de escenas */
    public static ListaDeEscenas ListaDeEscenas {
        get {
            if (!listaDeEscenas) {
                var n = FindObjectOfType<Navegacion>();
                if (n) {
                    ListaDeEscenas = n.SetearListaDeEscenas;
                }
            }
            return listaDeEscenas;
        }
        set {
            if (value != null) {
                listaDeEscenas = value;
            }
        }
    }
    private static string navegando = null;
    private static string ultimoCargado = null;
    /** El string no se borra hasta que cambia el striging navegando, y es el ultimo que se cargó tipicamente usado para recargar la escena actual */
    public static string UltimoCargado {
        get {
            return ultimoCargado;
        }
    }

    public static bool HayMundosSeleccionados {
        get {
            foreach (Mundo mundo in ListaDeEscenas.Mundos) {
                if (mundo.Habilitado && !mundo.Bloqueado) {
                    return true;
                }
            }
            return false;
        }
    }
    /** Get el navegando */
    public static string Navegando {
        get {
            return navegando;
        }
    }

    /** Llamados */
    public static void DoNavegarANivelRandom() {
        DoNavegar(listaDeEscenas.Random);
    }
    /** Llamados */
    public static void DoNavegarAUltimo() {
        DoNavegar(ultimoCargado);
    }
    /** Llamados */
    public static void DoNavegarANivelCiclico() { 
        DoNavegar(listaDeEscenas.Siguiente);
    }
    public static void DoNavegarAMenuVersus() {
        DoNavegar(ListaDeEscenas.menuversus);
    }
    public static void DoNavegarAMenuSolo() {
        DoNavegar(ListaDeEscenas.menusolo);
    }
    public static void DoNavegarAPortada() {
        DoNavegar(ListaDeEscenas.portada,true);
    }
    public static void DoNavegarAPortada(bool directa) {
        navegacionDirecta = directa;
        DoNavegar(ListaDeEscenas.portada, true);
    }
    public static void DoNavegarAIntro() {
        if(string.IsNullOrEmpty(ListaDeEscenas.intro) || ConfiguracionShadowBrawlers.ModoEarly) {
            DoNavegar(ListaDeEscenas.portada);
        }
        else {
            DoNavegar(ListaDeEscenas.intro);
        }
    }
    public static void DoNavegarAPuntaje() {
        DoNavegar(ListaDeEscenas.puntaje);
    }
    public static void DoNavegarAJoinRoom() {
        DoNavegar(ListaDeEscenas.joinroom);
    }
    public static void DoNavegarAResultados() {
        DoNavegar(ListaDeEscenas.resultados);
    }
    public static void DoNavegarAPreCombate() {
		DoNavegar((Partida.EscenarioPreCombate==null) ? ListaDeEscenas.precombate : Partida.EscenarioPreCombate);
    }
    public static void DoCerrarAplicacion() {
        Transicion.Iniciar(false);
        Transicion.AlFadeOut.AddListener(delegate () {
            Application.Quit();
        });
    }
	/**
	 * El parámetro sinTransOut existe para que la transición de salida de escena sea instantanea y no vaya la barrida
	 */
    public static void DoNavegar(string destino, bool sinTransOut = false) {
        if (Transicion.Activa) {
            Debug.LogWarning("Navegacion cancelada por transicion ya activa de antes, viteh");
            return;
        }
        navegando = destino;
        
        if (navegacionDirecta) {
            ultimoCargado = navegando;
            SceneManager.LoadScene(destino);
            navegacionDirecta = false;
        }
        else {
            Transicion.AlFadeOut.RemoveListener(AlFadeOut);
            Transicion.AlFadeOut.AddListener(AlFadeOut);
            Transicion.sinBarridaOut = sinTransOut;
            Transicion.Iniciar(false);
        }
    }
    private static void AlFadeOut() {
        Transicion.AlFadeOut.RemoveListener(AlFadeOut);
        if (navegando != null) {
            SceneManager.LoadScene(navegando);
        }
        ultimoCargado = navegando;
        navegando = null;
        SceneManager.sceneLoaded += AlSceneChange;
    }
    private static void AlSceneChange(Scene scene, LoadSceneMode mode) {
        SceneManager.sceneLoaded -= AlSceneChange;
        AlOut.Invoke();
    }
    private static bool navegacionDirecta = false;
    public void NavegarAMenuVersus() {
        navegacionDirecta = NavegacionDirecta;
        DoNavegarAMenuVersus();
    }
    public void NavegarAPortada() {
        navegacionDirecta = NavegacionDirecta;
        DoNavegarAPortada();
    }
    public void NavegarAIntro() {
        navegacionDirecta = NavegacionDirecta;
        DoNavegarAIntro();
    }
    public void Navegar(string escena) {
        DoNavegar(escena);
    }

    private void Awake() {
        ListaDeEscenas = SetearListaDeEscenas;
    }
}
