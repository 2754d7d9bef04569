/*
 * Keeps a persistent pool of 2D AudioSources for music that grows on demand up to numRealVoices.
 * GetAudioSource returns the first idle source; otherwise it creates a new one, and if the pool is
 * full it cuts the source after cabezal. Each source is reset before it is returned. The Instancia
 * getter creates the pool object when none exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicPool : MonoBehaviour
{
    public bool minDistCam = true;
    public float minDist = 6;
    public float maxDist = 100;
    public static List<AudioSource> audioSources = new List<AudioSource>();

    private static MusicPool instancia;
    public static MusicPool Instancia
    {
        get
        {
            Inicializar();
            return instancia;
        }
        set => instancia = value;
    }

    static int cabezal;
    /// <summary>
    /// Read once, when the class is first initialised.
    /// </summary>
    static int maxVoices = AudioSettings.GetConfiguration().numRealVoices;

    public static MusicPool Inicializar()
    {
        if (!instancia)
            return new GameObject("MusicPool").AddComponent<MusicPool>();
        return instancia;
    }

    void Awake()
    {
        if (instancia)
        {
            Debug.LogError("No deberia repetirse esto... igual, recreando musicmanager");
            Destroy(Instancia);
        }
        instancia = this;
        DontDestroyOnLoad(Instancia);
    }

    public static AudioSource GetAudioSource()
    {
        if (audioSources == null)
            Inicializar();
        // The Count > 0 check stops an empty list from causing a modulo by zero.
        if (audioSources.Count > 0 && cabezal >= audioSources.Count)
            cabezal %= audioSources.Count;
        //preferiria que no se corte el audio de algo que no es background
        for (int i = 0; i < audioSources.Count; i++)
        {
            // The scan starts at index 0, not at cabezal, and points cabezal at the idle source it
            // takes.
            if (!audioSources[i].isPlaying)
            {
                cabezal = i;
                return ResetAudioSource(audioSources[i]);
            }
        }

        // Returns null once the list holds maxVoices sources.
        AudioSource audio = Instancia.CreateAudioSource();
        if (audio)
            return ResetAudioSource(audio);

        // Every source is in use and the pool is full, so cabezal advances (for example from 2 to
        // 3 out of 4) and that source is cut.
        cabezal++;
        cabezal %= audioSources.Count;
        return ResetAudioSource(audioSources[cabezal]);
    }
    AudioSource CreateAudioSource()
    {
        if (audioSources.Count < maxVoices)
        {
            AudioSource audio = new GameObject("Audio " + audioSources.Count).AddComponent<AudioSource>();
            audio.transform.parent = transform;
            audioSources.Add(audio);
            return audio;
        }
        return null;
    }

    static AudioSource ResetAudioSource(AudioSource audio)
    {
        if (audio)
        {
            if (audio.isPlaying)
                audio.Stop();
            audio.loop = false;
            audio.maxDistance = Instancia.maxDist;
            audio.minDistance = Camera.main && Instancia.minDistCam ? -Camera.main.transform.position.z : Instancia.minDist;
            audio.mute = false;
            audio.pitch = 1;
            // spatialBlend 0 makes music 2D, unlike AudioPool's 3D sources.
            audio.spatialBlend = 0;
            audio.volume = 1;
            audio.dopplerLevel = 0;
            audio.outputAudioMixerGroup = null;
        }
        return audio;
    }
}
