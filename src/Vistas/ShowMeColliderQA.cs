using UnityEngine;

// Vista de QA: mientras existe, dibuja el contorno de todos los colliders 2D activos.
public class ShowMeColliderQA : MonoBehaviour
{
    public Color colorSolido = Color.green;
    public Color colorTrigger = Color.yellow;

    void LateUpdate()
    {
        // This scans the whole scene every frame and skips inactive objects. Disabled colliders
        // are left out below.
        foreach (var c in FindObjectsOfType<Collider2D>())
        {
            if (c.enabled)
                MivoroGizmoSpawner.DibujarCaja(c.bounds.center, c.bounds.size, c.isTrigger ? colorTrigger : colorSolido, 0f);
        }
    }
}
