/*
 * Turns on go during Awake: at once if delay is not positive, otherwise after delay seconds.
 */
using UnityEngine;

public class ActivarConDelay : MonoBehaviour {

    public float delay;
    public GameObject go;

    private void Awake()
    {
        if (delay > 0)
            Invoke("Activar", delay);
        else
            Activar();
    }

    void Activar()
    {
        go.SetActive(true);
    }
}
