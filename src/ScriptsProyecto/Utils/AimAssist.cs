/*
 * Keeps a static registry of enabled AimAssist instances and lets callers bend an aim direction
 * toward the best registered target. AssistAim returns the offset from pos to the target closest
 * in angle to dir, or dir unchanged if no target qualifies.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimAssist : MonoBehaviour {

    static List<AimAssist> todes = new List<AimAssist>();

    Visible visible;

    /// <summary>
    /// A target can be aimed at when it has no Visible child or when that child reports full
    /// visibility.
    /// </summary>
    public bool Apuntable => visible == null || visible.TotalmenteVisible;

    public static Vector2 AssistAim(Vector3 pos, Vector2 dir, float angleRange, float distRange)//coordenadas, direccion, rango angular, rango de distancia
    {
        float minAngle = Mathf.Infinity;
        Vector2 target = dir;
        // Iterates backwards so that RemoveAt on destroyed entries does not skip the next element.
        for (int i = todes.Count - 1; i >= 0; i--)
        {
            // Distance is compared squared to avoid a square root. An object exactly at pos is
            // skipped, since its zero offset would give no angle.
            if (todes[i] != null && todes[i].transform.position != pos && (todes[i].transform.position - pos).sqrMagnitude <= distRange * distRange && todes[i].Apuntable)
            {
                var angle = Vector2.Angle((Vector2)(todes[i].transform.position - pos), dir);
                // angleRange is the full cone width; with 30, targets up to 15 degrees off dir
                // qualify. The angle ignores z, but the distance check includes it.
                if (angle < angleRange * 0.5f)
                {
                    if (angle < minAngle)
                    {
                        minAngle = angle;
                        // The returned vector is the raw offset, not normalized, so callers get
                        // the target's distance in its length.
                        target = (Vector2)(todes[i].transform.position - pos);
                    }
                }
            }
            else if (todes[i] == null)
            {
                todes.RemoveAt(i);
            }
        }
        return target;
    }

    private void Awake()
    {
        visible = GetComponentInChildren<Visible>();
    }

    private void OnEnable()
    {
        AddMe();
    }

    private void OnDisable()
    {
        RemoveMe();
    }

    void AddMe()
    {
        if (todes != null)
        {
            if (!todes.Contains(this))
                todes.Add(this);
        }
        else Debug.LogError("La lista de AimAssist esta null, no tiene sentido.");
    }

    void RemoveMe()
    {
        if (todes != null)
        {
            if (todes.Contains(this))
            {
                todes.Remove(this);
                return;
            }
        }
        else Debug.LogError("La lista de AimAssist esta null, no tiene sentido.");

        if (!todes.Contains(this))
            Debug.LogWarning("Intentando remover un AimAssist que ya no está en la lista");
    }

}
