/*
 * Applies a tint, a material and a portrait animation state to every matching renderer, Graphic or
 * Animator under this object. These are write-side setters; only the tint is remembered and
 * readable back.
 */
using UnityEngine;
using UnityEngine.UI;

// Retrato de una skin (menus, resultados, popups).
public class PerfilSkin : MonoBehaviour
{
    public enum EstadoPerfil { Select, Gana, Pierde }

    [AnimatorStateString] public string estadoSelect = "Select";
    [AnimatorStateString] public string estadoGana = "Gana";
    [AnimatorStateString] public string estadoPierde = "Pierde";

    private Color color = Color.white;

    public Color Color
    {
        get { return color; }
        set
        {
            color = value;
            foreach (var sr in GetComponentsInChildren<SpriteRenderer>())
                sr.color = color.ColorAlfa(sr.color.a);
            foreach (var g in GetComponentsInChildren<Graphic>())
                g.color = color.ColorAlfa(g.color.a);
        }
    }

    public Material Material
    {
        set
        {
            // Assigns the shared material, so every renderer under this object uses the same
            // material.
            foreach (var r in GetComponentsInChildren<Renderer>())
                r.sharedMaterial = value;
            foreach (var g in GetComponentsInChildren<Graphic>())
                g.material = value;
        }
    }

    public EstadoPerfil Estado
    {
        set
        {
            var animator = GetComponentInChildren<Animator>();
            // Only the first Animator found is driven. Any value other than Gana or Pierde plays
            // estadoSelect.
            if (animator)
                animator.Play(value == EstadoPerfil.Gana ? estadoGana : value == EstadoPerfil.Pierde ? estadoPierde : estadoSelect);
        }
    }
}
