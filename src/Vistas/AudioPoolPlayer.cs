/*
 * Plays its clip through AudioPool, positioned at this object unless sinPosicion is set. The
 * returned source is kept only when it loops, so StopLoop or disabling the component can silence
 * it.
 */
using UnityEngine;

// Como AudioPoolPlayerArray, con un solo clip.
public class AudioPoolPlayer : MonoBehaviour
{
    public bool sinPosicion;
    public string clip;
    private AudioSource sourceActual;

    public void Play()
    {
        // Stops any loop left from the previous Play before starting again.
        StopLoop();
        if (sinPosicion)
            sourceActual = AudioPool.Play(clip);
        else
            sourceActual = AudioPool.Play(clip, transform.position);
        // One-shot sources are dropped, so StopLoop never cuts a non-looping sound.
        if (sourceActual && !sourceActual.loop)
            sourceActual = null;
    }

    private void OnDisable()
    {
        StopLoop();
    }

    public void StopLoop()
    {
        if (sourceActual != null)
        {
            sourceActual.Stop();
            sourceActual = null;
        }
    }
}
