/*
 * Keeps a static list of enabled instances for random picks. Converting to Vector3 falls back to a
 * random PosicionInicial when the instance is null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PosicionArcos : MonoBehaviour
{
    public static List<PosicionArcos> Todas = new List<PosicionArcos>();
    public static PosicionArcos Aleatoria { get { if (Todas.Count > 0) return Todas[Random.Range(0, Todas.Count)]; else return null; } }
    public static implicit operator Vector3(PosicionArcos pi)
    {
        // This makes the null from Aleatoria, when no instance is registered, still give a usable
        // position, and logs the scene name.
        if (pi == null)
        {
            Debug.Log("Falta Posicion Arcos en " + SceneManager.GetActiveScene().name);
            return PosicionInicial.Aleatoria;
        }
        else
        {
            return pi.transform.position;
        }
    }
    public static int Count => Todas.Count;

    private void OnEnable()
    {
        Todas.Add(this);
    }

    private void OnDisable()
    {
        Todas.Remove(this);
    }
}
