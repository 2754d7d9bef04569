/*
 * Moves every child renderer to one sorting layer and order for as long as this component is
 * enabled. The original values are saved in parallel arrays and restored when it is disabled.
 */
using UnityEngine;

// Mientras esta activo pone todos los renderers hijos en una misma capa y orden; al desactivarse los restaura.
public class SortingLayerAgrupado : MonoBehaviour
{
    public string sortingLayerName = "Default";
    public int sortingOrder = 100;

    /// <summary>
    /// Starts empty, so an OnDisable that runs before any OnEnable has nothing to restore.
    /// </summary>
    private Renderer[] renderers = new Renderer[0];
    private string[] capasOriginales;
    private int[] ordenesOriginales;

    void OnEnable()
    {
        // The children are captured at enable time. Renderers added later are neither grouped nor
        // restored.
        renderers = GetComponentsInChildren<Renderer>();
        capasOriginales = new string[renderers.Length];
        ordenesOriginales = new int[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            capasOriginales[i] = renderers[i].sortingLayerName;
            ordenesOriginales[i] = renderers[i].sortingOrder;
            renderers[i].sortingLayerName = sortingLayerName;
            renderers[i].sortingOrder = sortingOrder;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            // Renderers destroyed in the meantime are skipped.
            if (renderers[i])
            {
                renderers[i].sortingLayerName = capasOriginales[i];
                renderers[i].sortingOrder = ordenesOriginales[i];
            }
        }
        // Cleared so a repeated OnDisable does not restore the same values again.
        renderers = new Renderer[0];
    }
}
