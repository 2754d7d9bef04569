/*
 * Small extension helpers for Vector2, Vector3 and Color. WithAlpha hands off to Mivoro.ColorAlfa,
 * and Rotate is what MivoroGizmoSpawner uses to angle arrowheads.
 */
using UnityEngine;

public static class MivoroExtensiones
{
    // Rota el vector en sentido antihorario.
    public static Vector2 Rotate(this Vector2 v, float grados)
    {
        float rad = grados * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
        // Standard 2D rotation matrix. For example, (1,0) rotated by 90 comes out at about (0,1),
        // and rotated by -90 at about (0,-1).
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    public static Vector2 PointTo(this Vector2 desde, Vector2 hasta)
    {
        return hasta - desde;
    }

    public static Vector3 PointTo(this Vector3 desde, Vector3 hasta)
    {
        return hasta - desde;
    }

    public static Vector2 WithX(this Vector2 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Color WithAlpha(this Color c, float alfa)
    {
        return c.ColorAlfa(alfa);
    }
}
