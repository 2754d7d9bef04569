/*
 * Static registry of spots used for random picks. Enabled instances live in pateames; disabled
 * ones move to pateamesOcupados and count as taken positions that MasLejano keeps away from. Each
 * query sorts a copy of the enabled list and picks at random among the first tolerancia entries.
 * MasLejano stores each spot's nearest-point distance on the instance before sorting.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pateame : MonoBehaviour
{
    public static Pateame Random
    {
        get
        {
            if (pateames.Count == 0)
                return null;
            else
                return pateames[UnityEngine.Random.Range(0, pateames.Count)];
        }
    }
    public static int Count
    {
        get
        {
            return pateames.Count;
        }
    }
    /// <summary>
    /// Sorts nearest first. With tolerancia 2 and five spots, it returns the nearest or the second
    /// nearest.
    /// </summary>
    public static Pateame MasCercano(Vector3 pos, int tolerancia = 2)
    {
        if (pateames.Count == 0)
            return null;

        var copiaPateames = new List<Pateame>(pateames);
        copiaPateames.Sort((a, b) => Vector3.Distance(a, pos).CompareTo(Vector3.Distance(b, pos)));
        return copiaPateames[UnityEngine.Random.Range(0, Mathf.Min(tolerancia, copiaPateames.Count))];
    }
    public static Pateame MasLejano(Vector3 pos, int tolerancia = 2)
    {
        return MasLejano(new Vector3[] { pos }, tolerancia);
    }
    /// <summary>
    /// Each enabled spot is scored by its distance to the closest of the given positions and the
    /// occupied spots, then sorted farthest first.
    /// </summary>
    public static Pateame MasLejano(Vector3[] pos, int tolerancia = 2)
    {
        if (pateames.Count == 0)
            return null;

        var copiaPateames = new List<Pateame>(pateames);
        var copiaPosiciones = new List<Vector3>(pos);
        foreach (var item in pateamesOcupados)
        {
            copiaPosiciones.Add(item);
        }
        foreach (var item in pateames)
        {
            item.DistanciaMasCercana(copiaPosiciones);
        }

        copiaPateames.Sort((a, b) => b.distanciaMasCorta.CompareTo(a.distanciaMasCorta));
        return copiaPateames[UnityEngine.Random.Range(0, Mathf.Min(tolerancia, copiaPateames.Count))];
    }
    /// <summary>
    /// Only occupied spots count here. If none are occupied, every score is random and the pick is
    /// random.
    /// </summary>
    public static Pateame MasLejano(int tolerancia = 2)
    {
        if (pateames.Count == 0)
            return null;

        var copiaPateames = new List<Pateame>(pateames);
        var copiaPosiciones = new List<Vector3>();
        foreach (var item in pateamesOcupados)
        {
            copiaPosiciones.Add(item);
        }
        foreach (var item in pateames)
        {
            item.DistanciaMasCercana(copiaPosiciones);
        }

        copiaPateames.Sort((a, b) => b.distanciaMasCorta.CompareTo(a.distanciaMasCorta));
        return copiaPateames[UnityEngine.Random.Range(0, Mathf.Min(tolerancia, copiaPateames.Count))];
    }

    /// <summary>
    /// Lets a spot be passed wherever a position is expected, as in the distance calls above.
    /// </summary>
    public static implicit operator Vector3(Pateame p)
    {
        return p.transform.position;
    }

    public static List<Pateame> pateames = new List<Pateame>();
    public static List<Pateame> pateamesOcupados = new List<Pateame>();

    private float distanciaMasCorta = float.PositiveInfinity;

    private void OnEnable()
    {
        pateames.Add(this);
        // Re-enabling takes a spot out of the occupied list; OnDestroy removes it from both lists.
        pateamesOcupados.Remove(this);
    }
    private void OnDisable()
    {
        pateames.Remove(this);
        pateamesOcupados.Add(this);
    }
    private void OnDestroy()
    {
        pateames.Remove(this);
        pateamesOcupados.Remove(this);
    }
    private void DistanciaMasCercana(List<Vector3> puntos)
    {
        distanciaMasCorta = float.PositiveInfinity;
        // With no points, a random value in [0, 1] replaces infinity, so the sort shuffles instead
        // of tying.
        if (puntos.Count == 0)
            distanciaMasCorta = UnityEngine.Random.value;
        foreach (var p in puntos)
        {
            float dist = Vector3.Distance(this, p);
            if (dist < distanciaMasCorta)
                distanciaMasCorta = dist;
        }
    }
}
