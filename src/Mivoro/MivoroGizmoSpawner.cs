/*
 * Builds debug shapes out of Debug.DrawLine segments: circles, arrowheads, boxes and a cross that
 * marks where text would go. Every segment of a shape gets the same color and duration. Circles,
 * crosses, boxes and arrow barbs are laid out in the XY plane.
 */
using UnityEngine;

// Dibujo de depuracion: lineas que duran "duracion" segundos (o un frame si es <= 0).
public static class MivoroGizmoSpawner
{
    /// <summary>
    /// Each circle is approximated by this many straight chords.
    /// </summary>
    const int segmentosCirculo = 16;
    const float tamMarcaTexto = 0.1f;

    public static void DibujarLinea(Vector3 a, Vector3 b, Color color, float duracion)
    {
        Debug.DrawLine(a, b, color, duracion);
    }

    public static void DibujarCirculo(Vector3 centro, float radio, Color color, float duracion)
    {
        // Starts at angle 0. Step i = 16 reaches 360 degrees, so the last chord closes back on
        // this point.
        Vector3 anterior = centro + Vector3.right * radio;
        for (int i = 1; i <= segmentosCirculo; i++)
        {
            Vector3 punto = centro + (Vector3)Mivoro.Vector2DesdeAngulo(360f * i / segmentosCirculo) * radio;
            Debug.DrawLine(anterior, punto, color, duracion);
            anterior = punto;
        }
    }

    // Debug no dibuja texto: se marca el punto con una cruz del color pedido.
    public static void DibujarTexto(string texto, Vector3 posicion, Color color, float duracion)
    {
        // Two segments, each 2 * tamMarcaTexto long, crossing at posicion. The text string itself
        // is not used.
        Debug.DrawLine(posicion - Vector3.right * tamMarcaTexto, posicion + Vector3.right * tamMarcaTexto, color, duracion);
        Debug.DrawLine(posicion - Vector3.up * tamMarcaTexto, posicion + Vector3.up * tamMarcaTexto, color, duracion);
    }

    public static void DibujarFlecha(Vector3 origen, Vector3 direccion, Color color, float duracion)
    {
        Vector3 punta = origen + direccion;
        // Barbs are a quarter of the arrow's length, pointing back from the tip and tilted 30
        // degrees each way. Only the x and y of direccion shape them: an arrow of (4,0,0) gets
        // barbs of length 1.
        Vector2 atras = -(Vector2)direccion * 0.25f;
        Debug.DrawLine(origen, punta, color, duracion);
        Debug.DrawLine(punta, punta + (Vector3)atras.Rotate(30f), color, duracion);
        Debug.DrawLine(punta, punta + (Vector3)atras.Rotate(-30f), color, duracion);
    }

    public static void DibujarCaja(Vector3 centro, Vector3 tam, Color color, float duracion)
    {
        // Half extents on x and y only. tam.z plays no part, so the box is a flat rectangle at
        // centro's z.
        Vector3 x = Vector3.right * tam.x * 0.5f, y = Vector3.up * tam.y * 0.5f;
        Debug.DrawLine(centro - x - y, centro + x - y, color, duracion);
        Debug.DrawLine(centro + x - y, centro + x + y, color, duracion);
        Debug.DrawLine(centro + x + y, centro - x + y, color, duracion);
        Debug.DrawLine(centro - x + y, centro - x - y, color, duracion);
    }
}
