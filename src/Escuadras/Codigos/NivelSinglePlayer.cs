using UnityEngine;

/** @ingroup Escenas
 	Estructura que contienen el path, modelo de interfaz y data de item y escena del nivel en el que se puede jugar y en el que se tiene acceso al Evento
 */
[System.Serializable]
public class NivelSinglePlayer {
    [SceneAssetPathAsString]
    public string nivel;
    /** Splash, underconstruction */
    public Sprite vistaPrevia;
    /** Si hay items (ya que se bautizaron gemas y visiones, y que se puedan conseguir en SP o no o no y el resultado del evento  cambie por esto) */
    public bool gemas = true;
    /** Idem gemas pero para los otros items */
    public bool visiones = true;
    /** Utilizado para facilitar la transformación en la construcción anterior directamente a un string */
    public static implicit operator string(NivelSinglePlayer yo) {
        return yo.nivel;
    }
}
