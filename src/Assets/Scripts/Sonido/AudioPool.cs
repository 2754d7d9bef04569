/*
 * Keeps one persistent pool of 3D AudioSources, one per real voice the audio configuration
 * reports, and hands them out round robin for sound effects. Every Play overload that takes a
 * source ends in GetAudioSource. That method prefers an idle source, then takes a non-looping one,
 * then any source, and resets it to default settings before use. Looping sources are stopped when
 * a scene unloads, while one-shots keep playing. The static cabezal position and the source array
 * are shared by all callers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class AudioPool : MonoBehaviour
{
    static AudioPool audioPoolContainer;

    public bool minDistCam = true;
    public float minDist = 6;
    public float maxDist = 100;

    static AudioSource[] audioSources;
    static int cabezal;

    /// <summary>
    /// AddComponent runs Awake right away, which fills audioSources and sets audioPoolContainer
    /// before this returns.
    /// </summary>
    public static AudioPool Inicializar()
    {
        if (!audioPoolContainer)
            return new GameObject("AudioPool").AddComponent<AudioPool>();
        return audioPoolContainer;
    }
    void Awake()
    {
        if (audioPoolContainer)
        {
            Debug.LogError("No deberia repetirse esto... igual, recreando audiomanager");
            Destroy(audioPoolContainer);
        }
        // The pool holds exactly as many sources as numRealVoices reports, and it never grows.
        audioSources = new AudioSource[AudioSettings.GetConfiguration().numRealVoices];//guardo todas las voces
        audioPoolContainer = this;
        for (int i = 0; i < audioSources.Length; i++)
        {
            AudioSource audio = new GameObject("Audio " + i).AddComponent<AudioSource>();
            audio.transform.parent = transform;
            audioSources[i] = audio;
        }
        DontDestroyOnLoad(audioPoolContainer);
        // This handler is removed again in OnDestroy, so a destroyed pool is not called when a
        // scene unloads.
        SceneManager.sceneUnloaded += AlUnloadEscene;
    }
    private void OnDestroy()
    {
        SceneManager.sceneUnloaded -= AlUnloadEscene;
    }
    void AlUnloadEscene(Scene esc)
    {
        foreach (var audio in audioSources)
        {
            if (audio.loop && audio.isPlaying)
            {
                audio.Stop();
            }
        }
    }
    public static AudioSource GetAudioSource()
    {
        if (audioSources == null)
            Inicializar();
        // Returning with cabezal++ can leave cabezal equal to Length. This wraps it back before it
        // is used as an index.
        if (cabezal >= audioSources.Length)
            cabezal %= audioSources.Length;
        //preferiria que no se corte el audio de algo que no es background
        for (int i = 0; i < audioSources.Length; i++)
        {
            // The first pass goes once around the ring, starting at cabezal, looking for an idle
            // source.
            if (!audioSources[cabezal].isPlaying)
            {
                return ResetAudioSource(audioSources[cabezal++]);
            }
            cabezal = (cabezal + 1) % audioSources.Length;
        }

        //entonces todos estan repro, pero el de atras de todo es el mas antiguo, en teoria. no amo del todo
        for (int i = 0; i < audioSources.Length; i++)
        {
            // Every source is busy, so this takes the first non-looping one and leaves background
            // loops playing.
            if (!audioSources[cabezal].loop)
            {
                return ResetAudioSource(audioSources[cabezal++]);
            }
            cabezal = (cabezal + 1) % audioSources.Length;
        }
        // Every source is playing a loop, so the one at cabezal is cut.
        return ResetAudioSource(audioSources[cabezal++]);
    }
    static AudioSource ResetAudioSource(AudioSource audio)
    {
        if (audio)
        {
            if (audio.isPlaying)
                audio.Stop();
            audio.loop = false;
            audio.maxDistance = audioPoolContainer.maxDist;
            // With minDistCam set and a main camera present, minDistance becomes the camera's
            // distance to z = 0; a camera at z = -10 gives 10. Otherwise minDist is used.
            audio.minDistance = Camera.main && audioPoolContainer.minDistCam ? -Camera.main.transform.position.z : audioPoolContainer.minDist;
            audio.mute = false;
            audio.pitch = 1;
            // The source is reset to fully 3D, with no doppler and no mixer group.
            // Play(AudioMivoro) assigns its own mixer group afterwards.
            audio.spatialBlend = 1;
            audio.volume = 1;
            audio.dopplerLevel = 0;
            audio.outputAudioMixerGroup = null;
        }
        return audio;
    }
    public static AudioSource Play(AudioClip clip)
    {
        // Without a position the sound plays at the main camera, which must exist.
        return Play(clip, Camera.main.transform.position);
    }
    /// <summary>
    /// dame audio, faite decir de posicion, aja, juas juas juas
    /// </summary>
    /// <param name="clip">audio</param>
    /// <param name="pos">posicion</param>
    public static AudioSource Play(AudioClip clip, Vector3 pos)
    {
        AudioSource audio = GetAudioSource();
        audio.transform.position = pos;
        audio.PlayOneShot(clip);
        return audio;
    }
    public static AudioSource Play(string clipString)
    {
        if (clipString == null || clipString == string.Empty)
            return null;
        return Play(clipString, Camera.main.transform.position);
    }
    public static AudioSource Play(string clipString, Vector3 pos)
    {
        if (clipString == null || clipString == string.Empty)
            return null;
        // Looks up the named AudioMivoro through ConfiguracionShadowBrawlers. A null or empty name
        // returns null without taking a source.
        return Play(ConfiguracionShadowBrawlers.GetAudioMivoro(clipString), pos);
    }
    public static AudioSource Play(AudioMivoro clipMivoro)
    {
        return Play(clipMivoro, Camera.main.transform.position);
    }
    /// <summary>
    /// dame audio, faite decir de posicion
    /// </summary>
    /// <param name="clipMivoro">audio</param>
    /// <param name="pos">posicion</param>
    /// <returns>el source que se usó para el audio</returns>
    public static AudioSource Play(AudioMivoro clipMivoro, Vector3 pos)
    {
        if (clipMivoro != null)
        {
            AudioClip clip = clipMivoro.Clip;
            if (clip)
            {
                AudioSource audio = GetAudioSource();
                audio.pitch = clipMivoro.Pitch;
                audio.volume = clipMivoro.Volumen;
                audio.transform.position = pos;
                // Looping clips are assigned to clip and started with Play so that loop applies.
                // Other clips use PlayOneShot.
                if (clipMivoro.loop)
                {
                    audio.loop = true;
                    audio.clip = clip;
                    audio.Play();
                }
                else
                {
                    audio.PlayOneShot(clip);
                }
                // Falls back to the global SFX mixer group when the AudioMivoro has none.
                audio.outputAudioMixerGroup = clipMivoro.mixer ? clipMivoro.mixer : ConfiguracionShadowBrawlers.AudioMixerSfxGlobal;
                return audio;
            }
        }

        // A null AudioMivoro or a missing clip takes no source and returns null.
        return null;
    }
}
