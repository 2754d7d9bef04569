using UnityEngine;

/** @ingroup Escuadra
	 Carpeta contenedora de los AudioData del juego. Las clases que pertenecen a la escuadra \b Escucha Requieren que todo se pase a través de esta libreria
	, Posee todas las configuraciaciones globales por categoria de sonidos, las unicas excepciones son la musica
 */
[CreateAssetMenu(fileName = "LibreriaAudioMivoro", menuName = "AudioMivoro/LibreriaAudio", order = 1)]
public class LibreriaAudio : ScriptableObject {
	public AudioMivoro[] audios = new AudioMivoro[0];
}
