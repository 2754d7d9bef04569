using System.Collections.Generic;
using UnityEngine;
/** @ingroup Escuadra
	Obsoleto por el sistema de mundos y de reproductor de musica en base a players que crean mundos diferentes. Asociaba una lista de escenas a una lista de mundos, para asignarles una música especifica
 */

[System.Serializable]
public class MusicaEscena {
    /** Identificador */
    public string id;
    [SceneAssetPathAsString]
    /** Escenas en las que se activa la musica */
    public string[] escenas;
    /** Mundos en los que se activa la musica */
    [SerializeField, stringAsMundo]
    private List<string> mundos;
    /** Reference a la musica que se reproduce */
    public MusicaMivoro musica;
    /** Asociación con un player de pools de musica, lo ideal es que cada escena de musica tenga un pool de player independiente */
    public MusicPoolPlayer player;
    public List<Mundo> Mundos {
        get {
            List<Mundo> mundosDeLista = new List<Mundo>();
            foreach (Mundo mundo in Navegacion.ListaDeEscenas.Mundos) {
                if (mundos.Contains(mundo.id)) {
                    mundosDeLista.Add(mundo);
                }
            }
            return mundosDeLista;
        }
    }
}
/** Atributo para que el Inspector se acomode y en este caso llame a los valores de Las escenas directamente  */
public class StringAsMusica : PropertyAttribute {

}
