/*
 * Global hotkeys on an object kept across scene loads. Q toggles post effects. Releasing F1
 * outside a transition calls DoNavegarAPortada and Partida.Cerrar. Holding Escape quits.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PrenderApagarGlow : MonoBehaviour {


    public PostProcessingProfile Efectos;
    float salir = 0;

    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Q)) {
            // Bloom takes vignette's new state, so the two stay in step.
            Efectos.bloom.enabled = Efectos.vignette.enabled = !Efectos.vignette.enabled;
        }

        if (Input.GetKeyUp(KeyCode.F1) && !Transicion.Activa) {
            Navegacion.DoNavegarAPortada();
            Partida.Cerrar();
        }

        if (Input.GetKey(KeyCode.Escape)) {
            salir += Time.unscaledDeltaTime;
            // Counted in unscaled time; holding Escape for more than 1 s quits even when timeScale
            // is zero.
            if (salir > 1) {
                Application.Quit();
                return;
            }
        } else {
            salir = 0;
        }
    }
}
