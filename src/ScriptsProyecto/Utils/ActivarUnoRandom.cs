/*
 * Each time it is enabled, turns on one randomly picked object from paraActivar and turns that
 * object off again on disable. TrasDelay fires after delaySiguiente seconds, or in the same frame
 * when that value is not positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ActivarUnoRandom : MonoBehaviour
{
    public GameObject[] paraActivar;
    public float delaySiguiente;

    public UnityEvent TrasDelay = new UnityEvent();

    GameObject activado;

    private void OnEnable()
    {
        if (paraActivar != null)
        {
            // The integer Random.Range excludes its upper bound, so the index is always between 0
            // and Length-1.
            if (paraActivar.Length > 0)
                activado = paraActivar[Random.Range(0, paraActivar.Length)];
            if (activado)
                activado.SetActive(true);
        }
        StartCoroutine(ActivarTrasDelay());
    }

    private void OnDisable()
    {
        if (activado)
            activado.SetActive(false);
    }

    IEnumerator ActivarTrasDelay()
    {
        if (delaySiguiente > 0)
            yield return new WaitForSeconds(delaySiguiente);
        // Runs whether or not an object was picked.
        TrasDelay.Invoke();
    }
}
