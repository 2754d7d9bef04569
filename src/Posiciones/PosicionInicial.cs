/*
 * Tracks enabled spawn points in a static list, added in OnEnable and removed in OnDisable.
 * Callers can take a random one or the one farthest from the active ShadowBrawlers. A null point
 * converts to Vector3.zero with a log line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Punto de aparicion de personajes. Solo cuentan los habilitados.
/// </summary>
public class PosicionInicial : MonoBehaviour
{
    public static List<PosicionInicial> Todas = new List<PosicionInicial>();
    public static PosicionInicial Aleatoria { get { if (Todas.Count > 0) return Todas[Random.Range(0, Todas.Count)]; else return null; } }
    public static int Count => Todas.Count;

    /// <summary>
    /// El punto mas lejano de los ShadowBrawlers vivos.
    /// </summary>
    public static PosicionInicial MasLibreDePersonajes
    {
        get
        {
            PosicionInicial mejor = null;
            // The start of -1 lets the first point win against any real distance. With Todas empty
            // the result is null.
            float mejorDistancia = -1;
            foreach (PosicionInicial pi in Todas)
            {
                // Each point scores the distance to its nearest active brawler. With no active
                // brawler every point scores float.MaxValue.
                float distancia = float.MaxValue;
                foreach (ShadowBrawler sb in ShadowBrawler.Todos)
                {
                    if (sb && sb.gameObject.activeInHierarchy)
                    {
                        distancia = Mathf.Min(distancia, Vector3.Distance(pi.transform.position, sb.Position));
                    }
                }
                // The strict > keeps the earlier point on ties. Example: A scores min(3, 8) = 3, B
                // scores min(5, 6) = 5, so B is chosen.
                if (distancia > mejorDistancia)
                {
                    mejorDistancia = distancia;
                    mejor = pi;
                }
            }
            return mejor;
        }
    }

    public static implicit operator Vector3(PosicionInicial pi)
    {
        if (pi == null)
        {
            Debug.Log("Falta Posicion Inicial en " + SceneManager.GetActiveScene().name);
            return Vector3.zero;
        }
        else
        {
            return pi.transform.position;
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
