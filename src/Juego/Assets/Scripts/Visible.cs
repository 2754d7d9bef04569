using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Referencia de visibilidad respecto de una fuente de iluminacion
/// </summary>
public class Visible : MonoBehaviour {
    /// <summary>
    /// Contiene todos los visibles del nivel.
    /// </summary>
    public static List<Visible> todos = new List<Visible>();

    /// <summary>
    /// Bandera para evitar multiples chequeos de visibilidad en el mismo tic.
    /// </summary>
    private bool actualizar = true;

    [System.NonSerialized]
    private bool[] iluminado = new bool[5];

    [System.NonSerialized]
    public bool[] visibilidad = new bool[5];

    [System.NonSerialized]
    private Vector3[] puntos = new Vector3[5];

    public Vector3[] Puntos {
        get {
            ActualizarPuntos();
            return puntos;
        }
    }

    private bool parcialmenteVisible;
    public bool ParcialmenteVisible {
        get {
            if (actualizar) {
                Actualizar();
            }

            return parcialmenteVisible;
        }
    }

    private bool totalmenteVisible;
    public bool TotalmenteVisible {
        get {
            if (actualizar) {
                Actualizar();
            }

            return totalmenteVisible;
        }
    }

    // Referencia del personaje
    private ShadowBrawler pj;
    public ShadowBrawler Pj {get {return pj;} private set {pj=value;}}
    private new Collider2D collider;

    /// <summary>
    /// Obtiene las referencias al personaje y al collider.
    /// </summary>
    private void Awake() {
        pj = GetComponent<ShadowBrawler>();

        collider = GetComponent<Collider2D>();
    }

    /// <summary>
    /// Se encarga de registrar la visibilidad en el momento que el componente se activa
    /// </summary>
    void OnEnable() {
        // This forces a fresh check if a reset coroutine was stopped while the object was
        // inactive.
        actualizar = true;
        todos.Add(this);
    }

    /// <summary>
    /// Se encarga de eliminar la visibilidad en el momento que el componente se desactiva
    /// </summary>
    void OnDisable() {
        todos.Remove(this);
    }

    /// <summary>
    /// Actualiza los puntos de visibilidad a chequear.
    /// </summary>
    public void ActualizarPuntos() {
        // Without a collider the points keep their previous values, which start at zero.
        if(!collider) { return; }

        puntos[4] = collider.bounds.center;
        // Points 0 and 1 start at 96.5% of the way from the center to bounds.min, and points 2 and
        // 3 toward bounds.max, so they sit just inside the collider. Vector2.Lerp drops z to 0.
        // For example, center (0,0) and min (-1,-1) give (-0.965,-0.965).
        puntos[0]=puntos[1]=Vector2.Lerp(puntos[4],collider.bounds.min,0.965f);
        puntos[3]=puntos[2]=Vector2.Lerp(puntos[4],collider.bounds.max,0.965f);

        // Swapping x values gives 0 bottom-left, 1 bottom-right, 2 top-left, 3 top-right.
        puntos[1].x = puntos[3].x;
        puntos[2].x = puntos[0].x;
    }

    /// <summary>
    /// Actualiza la informacion referente a esta instancia.
    /// </summary>
    public void Actualizar() {
        //La primera condicion veriica si ya se actualizo.
        if(!actualizar || !collider || !pj){ return;}

        // The flag is cleared before the work so later reads this frame reuse the results until
        // the coroutine resets it.
        actualizar = false;

        ActualizarPuntos();

        //Un personaje sin color se lo considera totalmente visible por definicion
        if(pj.visibleColoreado || pj.visibleInvertido){
            for(int i=0; i<puntos.Length; ++i){
                visibilidad[i] = true;
            }
            totalmenteVisible = parcialmenteVisible = true;
        }else{
            // These start at the identity values for OR and AND.
            parcialmenteVisible = false;
            totalmenteVisible = true;
            for(int i=0; i<puntos.Length; ++i){
                iluminado[i] = FuenteDeVisibilidad.PuntoIluminado(puntos[i]);

                // A point is visible when its lit state differs from Blanco.
                visibilidad[i] = (iluminado[i] != pj.Blanco);

                //Se considera parcialmente visible si al menos uno de los puntos es visible.
                parcialmenteVisible |= visibilidad[i];

                //Se considera totalmente visible si todos los puntos son visibles.
                totalmenteVisible &= visibilidad[i];
            }
        }

        StartCoroutine(BanderaParaActualizar());
    }

    /// <summary>
    /// Evita que el mismo visible se chequea varias veces en el mismo tic.
    /// </summary>
    IEnumerator BanderaParaActualizar(){
        yield return new WaitForEndOfFrame();
        actualizar=true;
        yield break;
    }
}
