using UnityEngine;

/** @ingroup Escuadra
    Data de un efecto y el conjunto de audios que pueden usarse, cada efecto especifica ademas el nivel de aleatoriedad del Clip y del pitch con el que suenan
 */
[System.Serializable]
public class AudioMivoro {
    /**  Un audio que se crea en la libreria, hay que poner un nombre descriptivo porque cuando se llame a el Clip se usa este nombre para acceder a el  */
    public string name;
    /** Si opcion es False, usa el clip cero siempre, si es True usa todos los clips de la lista, creando el Clip que se usa en la fuente
    */
    public bool diferentesClips;
    /**
    	Lista de clips que pueden ser reproducidos por la fuente
    */
    public AudioClip[] clips;
    /** Categoria del audio */
    public string categoria;
    /** Si es True el audio se reproduce en loop */
    public bool loop;
    /** Rango de volumen en Amplitud del Audio */
    [Range (0,1)]
    public float volumen = 1;
    /** Rango de Pitch que puede variar la cancion cuando genera una fuente */
    [Range(-5, 5)]
    public float pitchMin = 1;
    /** Nivel superior de pitch */
    [Range(-5, 5)]
    public float pitchMax = 1;
    /** Indica si cada vez que se instancia una fuente le cambia el pitch */
    public bool randomPitch;
    /** Mixer asignado a la cancion */
    public UnityEngine.Audio.AudioMixerGroup mixer;
    /** Chance de generar el audio reproducido */
    [Range(0,100)]
    public int chanceSonar = 100;

    private void Reset() {
    }

    /** Clip al que se realiza el llamado para que se reproduzca en una fuente */
    public AudioClip Clip {
        get {
            if(clips.Length==0) {
                return null;
            }
            if(chanceSonar<100 && Random.value*100f > chanceSonar) {
                return null;
            }
            if (diferentesClips) {
                return clips[Random.Range(0, clips.Length)];
            }
            else {
                return clips[0];
            }
        }
    }
    /** Valores de Pitch creados a partir del rango */
    public float Pitch {
        get {
            if (randomPitch) {
                return Random.Range(pitchMin, pitchMax);
            }
            else {
                return pitchMin;
            }
        }
    }
    /** Valores de Volumen creados a partir del rango */
    public float Volumen { get => volumen; }

}
/** 
	Un simple atributo que hace que en los Inpectors sea más facil compeltar los campos de audio que necesitan un string
 */
public class AudioString : UnityEngine.PropertyAttribute {

}
