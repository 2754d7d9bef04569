/*
 * Spawns a copy of the configured score prefab, labels it with the signed value and color, and
 * schedules its destruction after duracion. While it lives, Update lifts it and fades its text.
 */
using UnityEngine;
using UnityEngine.UI;

// Texto flotante "+N" / "-N" que sube y se desvanece donde se ganaron o perdieron puntos.
public class MuestraPuntos : MonoBehaviour
{
    public Text texto;
    public float duracion = 1f;
    public float subida = 1f;

    private float t;

    public static MuestraPuntos Generar(Vector3 pos, int puntos, Color color)
    {
        var prefab = ConfiguracionShadowBrawlers.MuestraPuntos;
        // With no prefab configured, nothing is spawned and null is returned.
        if (!prefab)
            return null;
        var muestra = Instantiate(prefab, pos, Quaternion.identity);
        if (!muestra.texto)
            muestra.texto = muestra.GetComponentInChildren<Text>();
        if (muestra.texto)
        {
            // Only zero and positive values get an explicit "+". Examples: 5 gives "+5", 0 gives
            // "+0", and -3 gives "-3".
            muestra.texto.text = (puntos >= 0 ? "+" : "") + puntos;
            muestra.texto.color = color;
        }
        Destroy(muestra.gameObject, muestra.duracion);
        return muestra;
    }

    void Update()
    {
        t += Time.deltaTime;
        // Spread over duracion seconds, the total rise comes to subida units.
        transform.position += Vector3.up * subida * Time.deltaTime / duracion;
        if (texto)
            texto.color = texto.color.ColorAlfa(1f - t / duracion);
    }
}
