/*
 * Applies one color to a group of UI graphics, sprites, lines, trails and particle systems,
 * passing each element's own current alpha along with the color. If floatRedAnimator is named and
 * an Animator is found, setting Color only writes color.r to that animator float, and Update
 * repaints whenever the stored color differs from the last frame's. Without an Animator, setting
 * Color repaints at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorAgrupado : MonoBehaviour, InstantReplay.IInstantReplayKeep
{
    [ColorDePaletaAttribute, SerializeField] private Color color;
    [AnimatorVariable] public string floatRedAnimator;

    public Graphic[] graficoUI = new Graphic[0];
    public SpriteRenderer[] sprites;
    public ParticleSystem[] partSys;
    public LineRenderer[] lines;
    public TrailRenderer[] trails;

    Animator animator;

    private Color ultimoColor;

    /// <summary>
    /// Total number of collected elements, with a null array counting as zero.
    /// </summary>
    public int Count => (graficoUI == null ? 0 : graficoUI.Length) + (sprites == null ? 0 : sprites.Length) + (partSys == null ? 0 : partSys.Length) + (trails == null ? 0 : trails.Length) + (lines == null ? 0 : lines.Length);
    public Color Color { get => color; set { color = value; if (animator) animator.SetFloat(floatRedAnimator, color.r); else UpdateColores(); } }

    void Awake()
    {
        BuscarImagenes();
        // An empty parameter name means no Animator is looked up, which selects the
        // immediate-repaint mode.
        if (!string.IsNullOrEmpty(floatRedAnimator))
            animator = GetComponent<Animator>();
    }

    void Start()
    {
        if (animator)
        {
            // Evaluates the Animator once so that it is initialised before the red value is
            // pushed.
            animator.Update(0);
            animator.SetFloat(floatRedAnimator, color.r);

            UpdateColores();
        }
        // Sets the baseline that Update compares against, so the first frame does not repaint
        // again.
        ultimoColor = color;
    }

    void Update()
    {
        if (animator)
        {
            if (ultimoColor != color)
                UpdateColores();
            ultimoColor = color;
        }
    }

    public void Clear()
    {
        sprites = new SpriteRenderer[0];
        // A Text array fits here because arrays of derived types can be assigned to Graphic[].
        graficoUI = new Text[0];
        partSys = new ParticleSystem[0];
        trails = new TrailRenderer[0];
        lines = new LineRenderer[0];
    }

    public void BuscarImagenes()
    {
        // Searches children only when every array is empty, so lists filled in the inspector are
        // kept. A later call after Clear searches again.
        if (Count == 0)
        {
            sprites = GetComponentsInChildren<SpriteRenderer>();
            graficoUI = GetComponentsInChildren<Text>();
            partSys = GetComponentsInChildren<ParticleSystem>();
            trails = GetComponentsInChildren<TrailRenderer>();
            lines = GetComponentsInChildren<LineRenderer>();
        }
    }
    public void UpdateColores()
    {
        if (graficoUI != null)
            foreach (var spr in graficoUI)
            {
                if (spr)
                    spr.color = Mivoro.ColorAlfa(Color, spr.color.a);
            }

        if (sprites != null)
            foreach (var spr in sprites)
            {
                if (spr)
                    spr.color = Mivoro.ColorAlfa(Color, spr.color.a);
            }

        if (lines != null)
            foreach (var lin in lines)
            {
                if (lin)
                    lin.startColor = lin.endColor = Mivoro.ColorAlfa(Color, lin.startColor.a);
            }

        if (trails != null)
            foreach (var tra in trails)
            {
                if (tra)
                    tra.startColor = tra.endColor = Mivoro.ColorAlfa(Color, tra.startColor.a);
            }

        if (partSys != null)
            foreach (var ps in partSys)
            {
                if (ps)
                {
                    // main is a handle into the particle system, so assigning startColor through
                    // it changes the system. Only the single-color value's alpha is carried over.
                    var main = ps.main;
                    main.startColor = Mivoro.ColorAlfa(Color, main.startColor.color.a);
                }
            }
    }
}
