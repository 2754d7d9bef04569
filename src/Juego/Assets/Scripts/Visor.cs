using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Se encarga de avisar cuando un visible queda dentro del cono visual definido por la apertura y la distancia de vision.
/// </summary>
public class Visor : MonoBehaviour {
    #region Variables
    /// <summary>
    /// Ángulo de apertura de la vision.
    /// </summary>
    [Range(0, 180)]
    public float Apertura = 30;
    /// <summary>
    /// Direccion donde mira el visor.
    /// </summary>
    [Range(-180, 180)]
    public float Direccion;
    /// <summary>
    /// Distancia máxima a la que permite ver.
    /// </summary>
    public float Distancia = -1;
    /// <summary>
    /// Indica si la vista está flipeada o no.
    /// </summary>
    public bool Flip;
    /// <summary>
    /// Donde se posiciona el ojo.
    /// </summary>
    public Vector3 OffsetOjo = Vector3.zero;
    /// <summary>
    /// Tiempo que tarda en recuperar la distancia y la apertura de la vision.
    /// </summary>
    public float tiempoRecuperarVision = 0.1f;
    public bool reducirDistancia = true;
    public bool reducirApertura = true;
    /// <summary>
    /// Lo que pasa cuando el visor ve a un visible.
    /// </summary>
    public UnityEventVisible AlVerAlgo = new UnityEventVisible();
    /// <summary>
    /// Obstaculos para validar la visibilidad.
    /// </summary>
    public ContactFilter2D mascara;

    private Vector3 tempVector;
    private Quaternion rotacion = Quaternion.identity;
    #endregion

    #region Propiedades
    /// <summary>
    /// Indica la posición donde está el ojo del visor.
    /// </summary>
    public Vector3 Origen {
        get {
            tempVector.Set(OffsetOjo.x, OffsetOjo.y, OffsetOjo.z);
            return transform.TransformPoint(tempVector);
        }
    }
    /// <summary>
    /// Indica la rotación a la que está el visor.
    /// </summary>
    public Quaternion Rotacion {
        get {
            tempVector.Set(0, 0, (float)Direccion);
            rotacion.eulerAngles = tempVector;

            if (Flip) {
                rotacion.Set(rotacion.x, rotacion.y, rotacion.w, rotacion.z);
            }
            return transform.rotation * rotacion;
        }
    }
    #endregion

    #region FuncionesPrincipales
    /// <summary>
    /// Actualiza la visibilidad de todos los visibles del nivel.
    /// </summary>
    public bool Vigilar() {
        bool visto = false;

        //Todos los visibles del nivel. Los que se activan y desactivan en runtime tambien.
        foreach (Visible v in Visible.todos) {
            if (this.EsVisible(v)) {
                visto = true;
                AlVerAlgo.Invoke(v);
            }
        }

        return visto;
    }
    #endregion

    private static RaycastHit2D[] hits = new RaycastHit2D[1];

    /// <summary>
    /// Verifica si el visible es visible desde este visor.
    /// </summary>
    /// <param name="v">Visible a comprobar si puede ser visto por este visor.</param>
    public bool EsVisible(Visible v){
        return EsVisible(v, Origen, Rotacion*Vector3.right, mascara, Apertura, Distancia);
    }

    /// <summary>
    /// Verifica si el visible es visible desde una fuente con los parámetros definidos.
    /// </summary>
    public static bool EsVisible(Visible v, Vector3 origin, Vector3 direction, ContactFilter2D mascara, float apertura=180, float distancia=-1){

        //Si está fuera de la distancia o del arco de visión ya no se ve.
        bool aperturaEnRango = apertura<180;
        bool distanciaEnRango = distancia>=0;
        bool visibilidad=true;

        //Apertura o distancia definidas.
        if(aperturaEnRango || distanciaEnRango){
            foreach(Vector3 p in v.Puntos){
                Vector3 diferencia = p - origin;

                //Apertura
                if(!aperturaEnRango || Vector2.Angle(direction, diferencia) <= apertura){
                    //Distancia
                    if(!distanciaEnRango || diferencia.magnitude <= distancia){
                        visibilidad = false;
                        break;
                    }
                }
            }
        }else{
            visibilidad = false;
        }       

        //Si no está dentro del campo de visión no se considera visible.
        if(visibilidad){
            return false;
        }

        //Si aún no puedo decir si es visible o no tengo que chequear con raycast.
        if(v.ParcialmenteVisible){
            var lista_de_puntos = v.Puntos;
            for(int i=0; i<lista_de_puntos.Length; ++i){
                if(v.visibilidad[i]){
                    Vector3 diferencia = lista_de_puntos[i] - origin;

                    //Verificación de que está dentro del cono de vision.
                    if(!aperturaEnRango || Vector2.Angle(direction, diferencia) <= apertura){
                        if(!distanciaEnRango || diferencia.magnitude <= distancia){

                            //Solo se considera visible si no hay nada entre el punto y el ojo
                            if(Physics2D.Linecast(origin, lista_de_puntos[i], mascara, hits)==0){
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        return false;
    }

    #region Cortar y recuperar acotado
    /// <summary>
    /// Corta de inmediato el campo de visión
    /// </summary>
    public void CortarVision(){
        if(reducirDistancia && Distancia>0)
            Distancia = 0;
        if(reducirApertura)
            Apertura = 0;
    }
    /// <summary>
    /// Recupera la visión del visor en un tiempo determinado desde el instante T.
    /// </summary>
    public void RecuperarVision(float volverDistancia, float volverApertura){
        StartCoroutine(RecuperarVisionCorut(tiempoRecuperarVision, volverDistancia, volverApertura));
    }
    private IEnumerator RecuperarVisionCorut(float tiempoRec, float volverDistancia, float volverApertura){
        float t=0;
        while(t<tiempoRec){
            t+=Time.deltaTime;
            t = t>tiempoRec ? tiempoRec : t;

            if(reducirDistancia)
                Distancia = (t/tiempoRec)*volverDistancia;
            if(reducirApertura)
                Apertura = (t/tiempoRec)*volverApertura;

            yield return null;
        }

        if(reducirDistancia)
            Distancia = volverDistancia;
        if(reducirApertura)
            Apertura = volverApertura;
    }
    /// <summary>
    /// Corta el campo de visión inmediatamente y lo recupera en un tiempo determinado.
    /// </summary>
    public void CortarYRecuperarEnT(float tiempo, float volverDistancia, float volverApertura){
        CortarVision();

        StartCoroutine(RecuperarEnT(tiempo, tiempoRecuperarVision, volverDistancia, volverApertura));
    }
    private IEnumerator RecuperarEnT(float tiempo, float tiempoRec, float volverDistancia, float volverApertura){
        yield return new WaitForSeconds(tiempo);
        RecuperarVision(volverDistancia, volverApertura);
    }
    #endregion
}
