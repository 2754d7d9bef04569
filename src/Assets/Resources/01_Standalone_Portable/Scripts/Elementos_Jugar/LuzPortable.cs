/*
 * Drives a light that follows a player, using an Animator bool in which "false" means the light is
 * held. Releasing it resets its color, empties the charge fill and hides the point counter. The
 * charge, text and color properties pass through to optional components and do nothing when those
 * are missing. Each frame the point counter flips to the opposite side when it would sit near the
 * top of the screen.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Gestiona objeto que sigue al jugador. Gestiona color y UI del mismo
/// </summary>
public class LuzPortable : MonoBehaviour
{
    #region Atributos
    private Atacable atacable;
    /// <summary>
    /// Toma el componente Atacable. Lo añade si no lo hubiera
    /// </summary>
    public Atacable Atacable
    {
        get
        {
            // Looks up the component once and adds it if absent, so the property never returns
            // null.
            if (atacable == null) atacable = GetComponent<Atacable>();
            if (atacable == null) atacable = gameObject.AddComponent<Atacable>();
            return atacable;
        }
    }
    public UnityEventAtaque AlRecibirAtaque { get => Atacable.AlRecibirAtaque; }

    [AnimatorVariable]
    public string bActivo = "activo";
    private Animator animator;
    private Animator Animator
    {
        get
        {
            if (animator == null) animator = GetComponent<Animator>();
            return animator;
        }
    }

    public ColorAgrupado colorAgrupado;
    public Image uiCarga;
    public Text contadorPuntos;
    private Vector3 posOriginalContPunt;

    #endregion

    private void Awake()
    {
        // Replaces any value set in the Inspector; if no component exists, Color falls back to the
        // default palette color.
        colorAgrupado = GetComponent<ColorAgrupado>();

        if (contadorPuntos)
        {
            // Saves the authored offset so Update always mirrors from it and the flips don't pile
            // up.
            posOriginalContPunt = contadorPuntos.transform.localPosition;
        }
    }

    public float Carga
    {
        get
        {
            if (uiCarga) return uiCarga.fillAmount;
            return 0;
        }
        set
        {
            if (uiCarga) uiCarga.fillAmount = value;
        }
    }
    public string Text
    {
        get
        {
            if (contadorPuntos) return contadorPuntos.text;
            return string.Empty;
        }
        set
        {
            if (contadorPuntos)
            {
                contadorPuntos.enabled = true;
                contadorPuntos.text = value;
            }
        }
    }
    public Color Color
    {
        get
        {
            if (colorAgrupado) return colorAgrupado.Color;
            return PaletasDeColores.Oficialista;
        }
        set
        {
            if (colorAgrupado) colorAgrupado.Color = value;
        }
    }
    public bool Agarrada
    {
        // Inverted: held means the bool is false; with no Animator or empty parameter name it
        // reports not held.
        get => !string.IsNullOrEmpty(bActivo) && Animator && !Animator.GetBool(bActivo);
        set
        {
            if (!string.IsNullOrEmpty(bActivo) && Animator) Animator.SetBool(bActivo, !value);
            // On release, restore the default color, clear the fill and hide the counter until
            // Text is set again.
            if (!value)
            {
                Color = PaletasDeColores.Oficialista;
                Carga = 0f;
                if (contadorPuntos) contadorPuntos.enabled = false;
            }
        }
    }

    private void Update()
    {
        if (contadorPuntos)
        {
            Vector3 posGlobal = contadorPuntos.transform.parent.TransformPoint(posOriginalContPunt);
            // Viewport y above 0.95 is the top 5% of the screen; an offset of (0,1,0) then becomes
            // (0,-1,0), placing the counter on the other side.
            if (Camera.main.WorldToViewportPoint(posGlobal).y > 0.95f)
            {
                contadorPuntos.transform.localPosition = -posOriginalContPunt;
            }
            else
            {
                contadorPuntos.transform.localPosition = posOriginalContPunt;
            }
        }
    }
}
