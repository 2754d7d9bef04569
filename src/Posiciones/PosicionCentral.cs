/*
 * Tracks the level's central points through a static list. Each instance is in Todas only while
 * enabled. Aleatoria picks one uniformly, or null when there are none. Converting to Vector3
 * covers the null case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Punto central del nivel (campana, capsula, luz).
/// </summary>
public class PosicionCentral : MonoBehaviour
{
    public static List<PosicionCentral> Todas = new List<PosicionCentral>();
    public static PosicionCentral Aleatoria { get { if (Todas.Count > 0) return Todas[Random.Range(0, Todas.Count)]; else return null; } }
    public static int Count => Todas.Count;

    public static implicit operator Vector3(PosicionCentral pc)
    {
        // With no central point, the code logs the scene and uses a random spawn point instead. If
        // there are no spawn points either, that conversion gives Vector3.zero.
        if (pc == null)
        {
            Debug.Log("Falta Posicion Central en " + SceneManager.GetActiveScene().name);
            return PosicionInicial.Aleatoria;
        }
        else
        {
            return pc.transform.position;
        }
    }

    private void OnEnable()
    {
        Todas.Add(this);
    }

    private void OnDisable()
    {
        Todas.Remove(this);
    }
}
