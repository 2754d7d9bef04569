/*
 * Tracks an enemy's attention as a charge that rises while something of interest is set and drains
 * otherwise, and answers whether a point is lit by any enabled 2D light. Each frame, Atencion's
 * Update either charges or, unless draining is blocked, discharges. The Carga setter clamps the
 * value to between 0 and AtencionMaxima and derives Nivel from it, and Nivel raises its event only
 * when the level changes. FuenteDeVisibilidad keeps a static registry of enabled sources and tests
 * each point against every source's radius, cone and obstacles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Atencion : MonoBehaviour {

    public float UmbralAtento = 0.29f;
    public float UmbralAlerta = 2;
    public float AtencionMaxima = 2.5f;

    public float FactorDescargaAtento = 0.5f;
    public float FactorDescargaAlerta = 0.1f;

    public float FactorCargaPintado = 2f;
    public float FactorCargaNegativo = 2f;

    public UnityEventInt AlCambiarNivelAtencion = new UnityEventInt();
    
    public Image barraAtencion;
    public float barraDeAtencionAlpha = -1;

    bool descargaHabilitada = true;
    /// <summary>
    /// The stored flag is the inverse, so setting this to true stops Update from draining the
    /// charge.
    /// </summary>
    public bool BloquearDescarga {
        get {
            return descargaHabilitada;
        }
        set {
            descargaHabilitada = !value;
        }
    }

    int nivel;
    public int Nivel {
        get {
            return nivel;
        }
        set {
            if (nivel != value) {
                nivel = value;
                AlCambiarNivelAtencion.Invoke(nivel);
            }
        }
    }

    /// <summary>
    /// Starting at -1 makes the assignment of 0 in Start differ from the stored value, so the level
    /// is derived then.
    /// </summary>
    float carga = -1;
    public float Carga {
        get {
            return carga;
        }
        set {
            // Clamping happens before the level is chosen; with the defaults, 1.5 gives level 1,
            // and 2.7 is clamped to 2.5 and gives level 2.
            if (value > AtencionMaxima) value = AtencionMaxima;
            else if (value < 0) value = 0;
            if (carga != value) {
                carga = value;

                if (carga >= UmbralAlerta)
                    Nivel = 2;
                else if (carga >= UmbralAtento)
                    Nivel = 1;
                else
                    Nivel = 0;

            }
        }
    }

    public void Cargar() {
        // Factors multiply, so with the defaults an interest both colored and inverted charges at
        // 4 per second.
        float f = 1; // multiplicador de velocidad de carga
        if (interes) {
            if (interes.visibleColoreado)
                f *= FactorCargaPintado;
            if (interes.visibleInvertido)
                f *= FactorCargaNegativo;
        }
        Carga += Time.deltaTime * f;
    }

    public void Descargar() {
        // Higher levels drain slower; with the defaults, level 2 drains 0.1 per second, so going
        // from 2.5 down below 2 takes 5 seconds.
        if (Nivel == 0) Carga -= Time.deltaTime;
        else if (Nivel == 1) Carga -= Time.deltaTime * FactorDescargaAtento;
        else if (Nivel == 2) Carga -= Time.deltaTime * FactorDescargaAlerta;
    }

    ShadowBrawler interes;//si no tiene un interes -> descarga
    public void VerAlgo(ShadowBrawler inte) {
        interes = inte;
    }
    public void Desinteres() {
        interes = null;
    }

    // Use this for initialization
    IEnumerator Start() {
        //espero a que el enem cargue las cosas que necesite

        yield return null;
        // Waits one frame before setting the charge.
        Carga = 0;
    }

    // Update is called once per frame
    void Update() {
        if (interes) {
            Cargar();
        } else if (descargaHabilitada) {
            Descargar();
        }

        if (barraAtencion) {
            UpdateBarraAtencion();
        }
    }

    void UpdateBarraAtencion() {
        //color
        Color color = Nivel == 2 ? ConfiguracionShadowBrawlers.ColorAlertaEnemigos : Nivel == 1 ? ConfiguracionShadowBrawlers.ColorAtentoEnemigos : ConfiguracionShadowBrawlers.ColorTranquiloEnemigos;
        // A negative alpha keeps the configured color's own alpha.
        if (barraDeAtencionAlpha >= 0) color.a = barraDeAtencionAlpha;
        barraAtencion.color = color;

        //fill
        float fill = 0;
        // Fill is progress within the current level's band; at level 1 with the defaults, a charge
        // of 1.0 gives (1 - 0.29) / 1.71, about 0.415. Empty bands skip the division and leave
        // fill at 0.
        if (Nivel == 0) {
            if (UmbralAtento > 0)
                fill = Carga / UmbralAtento;
        } else if (Nivel == 1) {
            if (UmbralAlerta - UmbralAtento > 0)
                fill = (Carga - UmbralAtento) / (UmbralAlerta - UmbralAtento);
        } else if (Nivel == 2) {
            if (AtencionMaxima - UmbralAlerta > 0)
                fill = (Carga - UmbralAlerta) / (AtencionMaxima - UmbralAlerta);
        }

        barraAtencion.fillAmount = fill;
    }
}

public class FuenteDeVisibilidad : MonoBehaviour {

    public bool MostrarGizmos = true;

    /// <summary>
    /// Shared by all instances, and OnEnable and OnDisable limit it to enabled components.
    /// </summary>
    static List<FuenteDeVisibilidad> todas = new List<FuenteDeVisibilidad>();

    Luz2D luz;
    Luz2D Luz {
        get {
            // Fetches the light lazily in case this is read before Awake runs.
            if (luz == null) luz = GetComponent<Luz2D>();
            return luz;
        }
    }

    int cantHits;
    /// <summary>
    /// One slot is enough, since only whether anything was hit matters.
    /// </summary>
    RaycastHit2D[] hits = new RaycastHit2D[1];

    void Awake() {
        luz = GetComponent<Luz2D>();
    }

    void OnEnable() {
        todas.Add(this);
    }
    void OnDisable() {
        todas.Remove(this);
    }

    /// <summary>
    /// Devuelve si el punto es visible y alcanzable por alguna luz
    /// </summary>
    public static bool PuntoIluminado(Vector3 punto) {
        // Returns at the first source that lights the point, and false when no sources are
        // registered.
        foreach (var g in todas) {
            if (g.PuntoIluminadoSingular(punto))
                return true;
        }
        return false;
    }

    public bool PuntoIluminadoSingular(Vector3 punto) {

        if (!Luz.enabled) return false;


        //distancia
        Vector3 distancia = punto - transform.position;
        float distMag = distancia.magnitude;
        if (distMag > Luz.Radio)
            return false;

        //angulo
        if (Vector3.Angle(transform.right, distancia) > Luz.Angulo)
            return false;

        //sin obstaculos
        cantHits = Physics2D.RaycastNonAlloc(transform.position, punto - transform.position, hits, distMag, Luz.filtro.layerMask);
        return cantHits == 0;

    }


}
