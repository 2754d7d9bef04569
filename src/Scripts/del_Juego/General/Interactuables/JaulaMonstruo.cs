/*
 * Gives a cage an Atacable, creating one if absent, and exposes its hit event. It tints the
 * butterfly particles' start color and switches the Atacable, Vfx and collider on and off together
 * with this component.
 */
using UnityEngine;

public class JaulaMonstruo : MonoBehaviour
{
    Atacable atacable;
    public Atacable Atacable
    {
        get
        {
            // The getter adds Atacable at runtime when missing, so callers never get null.
            if (atacable == null)
                atacable = GetComponent<Atacable>();
            if (atacable == null)
                atacable = gameObject.AddComponent<Atacable>();
            return atacable;
        }
    }
    public UnityEventAtaque AlRecibirAtaque { get { return Atacable.AlRecibirAtaque; } }

    VfxBasico vfx;
    public VfxBasico Vfx { get { if (vfx == null) vfx = GetComponent<VfxBasico>(); return vfx; } }

    public ParticleSystem mariposas;
    public Collider2D collid;
    public Color Color
    {
        get { if (mariposas) return mariposas.main.startColor.color; return Color.black; }
        set
        {
            if (mariposas)
            {
                var main = mariposas.main;
                main.startColor = value;
            }
        }
    }
    /// <summary>
    /// enabled is true here and false in OnDisable, so passing it mirrors this component's own
    /// state onto its companions.
    /// </summary>
    void OnEnable()
    {
        if (Vfx)
            Vfx.enabled = enabled;
        Atacable.enabled = enabled;
        if (collid)
            collid.enabled = enabled;
    }

    void OnDisable()
    {
        if (Vfx)
            Vfx.enabled = enabled;
        Atacable.enabled = enabled;
        if (collid)
            collid.enabled = enabled;
    }
}
