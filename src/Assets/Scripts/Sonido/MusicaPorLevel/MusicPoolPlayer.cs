/*
 * Plays one MusicaMivoro using sources from MusicPool. It plays either a single clip with an
 * optional intro, or layers that fade in and out as Intensidad crosses each clip's umbral. Volume
 * changes go through FadeVolume coroutines. After Stop clears IsPlaying, each finished fade stops
 * its source, and the object destroys itself once nothing it tracks is still playing. Play must
 * run before Intensidad is set, because Play builds dicClips and playingLayers.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MusicPoolPlayer : MonoBehaviour
{
    public MusicaMivoro musica;

    public float tiempoFade = 1;
    public int maxVoices = 5;

    Dictionary<MusicaMivoroClip, AudioSource> dicClips;
    List<AudioSource> playingLayers;
    AudioSource source;

    bool isPlaying = false;
    float intensidad = 0;
    public float Intensidad
    {
        get => intensidad;
        set
        {
            intensidad = value;
            CheckIntensidad();
        }
    }
    public bool IsPlaying { get => isPlaying; private set => isPlaying = value; }

    /// <summary>
    /// A layer joins when umbral &lt;= intensidad. For example, with umbrales 0, 0.5 and 1 at
    /// intensidad 0.6, the first two fade to musica.volumen and the third fades to 0 if it was
    /// playing. Layers faded out while playing keep their source running at volume 0.
    /// </summary>
    void CheckIntensidad()
    {
        foreach (var gil in dicClips)
        {
            if (gil.Key.umbral <= intensidad)
            {
                if (!playingLayers.Contains(gil.Value))
                {
                    playingLayers.Add(gil.Value);
                    gil.Value.Play();
                    StartCoroutine(FadeVolume(gil.Value, musica.volumen, tiempoFade, 0));
                }
            }
            else
            {
                if (playingLayers.Contains(gil.Value))
                {
                    playingLayers.Remove(gil.Value);
                    StartCoroutine(FadeVolume(gil.Value, 0, tiempoFade, 0));
                }
            }
        }
    }

    public void Play()
    {
        if (musica.layered)
        {
            playingLayers = new List<AudioSource>();
            dicClips = new Dictionary<MusicaMivoroClip, AudioSource>();
            foreach (var clip in musica.clips)
            {
                AudioSource audio = MusicPool.GetAudioSource();
                audio.pitch = musica.pitch;
                audio.clip = clip.clip;
                audio.loop = musica.loop;
                audio.volume = 0;
                audio.outputAudioMixerGroup = musica.mixerGroup ?  musica.mixerGroup : ConfiguracionShadowBrawlers.AudioMixerMusicaGlobal;
                dicClips.Add(clip, audio);
                // This is set inside the loop, so a layer with umbral <= 0 starts as soon as it is
                // added.
                Intensidad = 0;
            }
        }
        else
        {
            AudioSource audio = MusicPool.GetAudioSource();
            audio.pitch = musica.pitch;
            audio.clip = musica.clips[0].clip;
            audio.loop = musica.loop;
            audio.volume = 0;
            audio.outputAudioMixerGroup = musica.mixerGroup ? musica.mixerGroup : ConfiguracionShadowBrawlers.AudioMixerMusicaGlobal;
            source = audio;
            // With an intro, the intro plays at volume 1 through PlayOneShot, and the main clip is
            // scheduled on the DSP clock to start after the intro's length. No fade-in is applied.
            if (musica.clipIntro)
            {
                audio.volume = 1;
                audio.PlayOneShot(musica.clipIntro);
                audio.PlayScheduled(musica.clipIntro.length + AudioSettings.dspTime);
            }
            else
            {
                StartCoroutine(FadeVolume(audio, musica.volumen, tiempoFade, 0));
                audio.Play();
            }
        }
        IsPlaying = true;
    }
    public void Stop()
    {
        IsPlaying = false;
        // source is set by single-clip Play, and dicClips by layered Play.
        if (source)
        {
            StartCoroutine(FadeVolume(source, 0, tiempoFade, 0));
        }
        if (dicClips != null)
        {
            foreach (var gil in dicClips)
            {
                StartCoroutine(FadeVolume(gil.Value, 0, tiempoFade, 0));
            }
        }
    }
    IEnumerator FadeVolume(AudioSource audio, float to, float tiempo, float delay = 0)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        // Lerps from the starting volume to to over tiempo seconds; fading 1 to 0 over 1 s gives
        // 0.5 after half a second. A tiempo of 0 or less jumps straight to to.
        float t = tiempo;
        float v = audio.volume;
        while (t > 0)
        {
            audio.volume = Mathf.Lerp(v, to, (tiempo - t) / tiempo);
            t -= Time.deltaTime;
            yield return null;
        }
        audio.volume = to;
        // Only after Stop is the faded source stopped and the object considered for destruction.
        if (!IsPlaying)
        {
            audio.Stop();
            DestroyIfNotPlaying();
        }
    }
    void DestroyIfNotPlaying()
    {
        // The object is destroyed only when the single source is missing or silent and no source
        // in playingLayers is still playing.
        if (source == null || !source.isPlaying)
        {
            bool finalizado = false;
            if (playingLayers != null)
                foreach (var gil in playingLayers)
                {
                    if (gil.isPlaying)
                    {
                        finalizado = true;
                        break;
                    }
                }
            if (!finalizado)
                Destroy(gameObject);
        }
    }
}
