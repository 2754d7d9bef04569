using System;
using System.Collections;
using UnityEngine;

// Utilidades de la libreria Mivoro usadas en todo el juego.
public static class Mivoro
{
    // Rotacion en z que apunta el eje x hacia dir.
    public static Quaternion QuaternionEuler(this Vector2 dir)
    {
        if (dir == Vector2.zero)
            return Quaternion.identity;
        return Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, dir));
    }

    public static Quaternion QuaternionRandom2D
    {
        get { return Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)); }
    }

    public static Vector2 Vector2DesdeAngulo(float grados)
    {
        float rad = grados * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    public static Color ColorAlfa(this Color c, float alfa)
    {
        c.a = alfa;
        return c;
    }

    // Espera mientras la condicion sea verdadera y despues ejecuta la accion.
    public static IEnumerator EsperarFalseYEntonces(Func<bool> mientras, Action entonces)
    {
        while (mientras())
            yield return null;
        entonces();
    }

    public static IEnumerator DelayYEntonces(float t, Action accion, bool unscaled = false)
    {
        if (unscaled)
            yield return new WaitForSecondsRealtime(t);
        else
            yield return new WaitForSeconds(t);
        accion();
    }

    public static Mesh MeshDeSprite(Sprite sprite)
    {
        var mesh = new Mesh();
        mesh.vertices = Array.ConvertAll(sprite.vertices, v => (Vector3)v);
        mesh.uv = sprite.uv;
        mesh.triangles = Array.ConvertAll(sprite.triangles, t => (int)t);
        return mesh;
    }
}
