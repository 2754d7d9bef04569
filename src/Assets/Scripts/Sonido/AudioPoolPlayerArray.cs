/*
 * Plays entries of clips by index through AudioPool. It keeps the source only when that source
 * loops, so StopLoop or disabling the component can stop it.
 */
using UnityEngine;

public class AudioPoolPlayerArray : MonoBehaviour
{
    public bool sinPosicion;
    public string[] clips;
    private AudioSource sourceActual;

    /// <summary>
    /// i must be a valid index into clips.
    /// </summary>
    public void PlayFromArray(int i)
    {
        StopLoop();
        if (sinPosicion)
            sourceActual = AudioPool.Play(clips[i]);
        else
            sourceActual = AudioPool.Play(clips[i], transform.position);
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
