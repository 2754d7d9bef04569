using UnityEngine;
using UnityEngine.Audio;
/** @ingroup Escuadra
	Obsoleta, el data de las canciones que eran creadas individualmente y no teniendo en cuenta si existía algun pool que estas pertenecieran
 */
[System.Serializable]
public class MusicaMivoro {
    /** Clip opcional al inicio */
    public AudioClip clipIntro;
    /** En cooperative la musica es en capas, entonces cuando se activa este data habilita el Layered, que en una construccion mas moderna toma la funcionalidad de los pools */
    public bool layered;
    /** Clips que sonaran luego de la intro */
    public MusicaMivoroClip[] clips = new MusicaMivoroClip[0];
    /** Volumen híbrido con el del mixer y el del manager */
    [Range(0,1)]
    public float volumen = 1;
    /** Pitch de pista */
    public float pitch = 1;
    /** True si está en loop o se para al llegar al final de la pista */
    public bool loop = true;
    /** Mixer al que pertenece */
    public AudioMixerGroup mixerGroup;
}

/** Definición del clip en relación al nivel para saltar de una pista a otra */
[System.Serializable]
public class MusicaMivoroClip {
    public AudioClip clip;
    [Range(0, 1)]
    public float umbral;
}
