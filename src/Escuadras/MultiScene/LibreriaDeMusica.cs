using UnityEngine;

/**@ingroup Escuadra
	OLD, servía para mantener un registro de la linea de tiempo de las musicas y en qué escenaas sonaba. Agregaba posibilidad de conectar pools de musica
	con este registro de las canciones y las escenas. Este data es configurable por GO y esta construcción se instancia una vez en GameManager siempre que el GO es usado.
 */
[CreateAssetMenu(fileName = "LibreriaMusicaMivoro", menuName = "AudioMivoro/LibreriaMusica", order = 1)]
public class LibreriaDeMusica : ScriptableObject {
    public MusicaEscena[] musicas;
}
