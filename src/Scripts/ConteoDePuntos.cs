using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ConteoDePuntos : MonoBehaviour
{
    public RectTransform containerPuntos;
    public Text referenciaTextPuntos;
    /// <summary>
    /// Score currently shown for each player. It lags behind Puntos and counts up toward it.
    /// </summary>
    Dictionary<Jugador, float> puntosMostrados = new Dictionary<Jugador, float>();
    Dictionary<Jugador, Text> displayPuntos = new Dictionary<Jugador, Text>();
    public float CuentaPuntosPorSegundo = 30;
    int actualizacionesRestantes;
    /// <summary>
    /// Rebuilds the texts and seeds the shown scores from the current Puntos, so a later Mostrar
    /// animates only gains made after this call.
    /// </summary>
    public void Inicializar()
    {
        puntosMostrados.Clear();
        foreach (var item in displayPuntos.Values)
        {
            Destroy(item.gameObject);
        }
        displayPuntos.Clear();
        foreach (var jug in Jugador.Todes)
        {
            // ContainsKey skips a player listed twice in Todes.
            if (!puntosMostrados.ContainsKey(jug)) puntosMostrados.Add(jug, jug.Puntos);
            if (!displayPuntos.ContainsKey(jug)) CrearTextoPuntos(jug);
        }
    }
    void CrearTextoPuntos(Jugador j)
    {
        Text Clonare = Instantiate(referenciaTextPuntos, containerPuntos);
        Clonare.color = j.Color;
        Clonare.text = puntosMostrados[j].ToString("0.##");
        Clonare.gameObject.SetActive(true);
        displayPuntos.Add(j, Clonare);
    }
    public void Mostrar()
    {
        StartCoroutine(Actualizar());
    }
    /// <summary>
    /// Starts one counting coroutine per player, then yields each frame while
    /// actualizacionesRestantes stays positive.
    /// </summary>
    IEnumerator Actualizar()
    {
        actualizacionesRestantes = puntosMostrados.Count;
        foreach (var item in Jugador.Todes)
        {
            StartCoroutine(Actualizar(item));
        }
        while (actualizacionesRestantes > 0)
        {
            yield return null;
        }
        yield break;
    }
    IEnumerator Actualizar(Jugador j)
    {
        // A player added after Inicializar counts up from zero and gets its own text here.
        if (!puntosMostrados.ContainsKey(j)) puntosMostrados.Add(j, 0);
        if (!displayPuntos.ContainsKey(j)) CrearTextoPuntos(j);
        // The realtime wait and unscaledDeltaTime keep counting while timeScale is zero.
        yield return new WaitForSecondsRealtime(0.6f);
        // The count only rises, so a lower Puntos leaves the shown value as it is.
        while (puntosMostrados[j] < j.Puntos)
        {
            // At 30 per second and 60 fps, each frame adds 0.5 until the value lands exactly on
            // Puntos.
            puntosMostrados[j] = Mathf.MoveTowards(puntosMostrados[j], j.Puntos, CuentaPuntosPorSegundo * Time.unscaledDeltaTime);
            displayPuntos[j].text = puntosMostrados[j].ToString(j.Puntos % 1 == 0 ? "0" : "0.00");
            yield return null;
        }
        yield break;
    }
}
