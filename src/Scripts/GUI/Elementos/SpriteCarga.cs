/*
 * Shows a fill amount between 0 and 1 as a sprite whose width follows curvaCarga, with a copy of
 * the sprite drawn behind it as a background. Awake builds that copy and pushes the stored color
 * into both renderers and any ColorAgrupado child. After that, setting Carga, Color, Visible or
 * MiraDerecha updates the renderers directly. Showing a hidden bar plays the AudioPoolPlayer on
 * the same object.
 */
using UnityEngine;




public class SpriteCarga : MonoBehaviour
{
    float xScaleOriginal;
    bool miraDerecha;
    public bool MiraDerecha
    {
        get =>miraDerecha;

        set
        {
            // A zero value means the original x scale has not been captured yet, so the first set
            // records it and applies the facing, even when the value equals the default false.
            if (xScaleOriginal == 0)
            {
                xScaleOriginal = transform.localScale.x;
                transform.localScale = new Vector2(xScaleOriginal * (value ? 1 : -1), transform.localScale.y);
            }

            if (miraDerecha != value)
            {
                transform.localScale = new Vector2(xScaleOriginal * (value ? 1 : -1), transform.localScale.y);
            }

            miraDerecha = value;
        }
    }

	protected float carga;
    public virtual float Carga
    {
        get => carga;

        set
		{
			carga =Mathf.Clamp(value,0,1);

            if (sprite)
            {
                // Only the width follows the curve: with size.x = 2 and curvaCarga mapping 0.5 to
                // 0.5, a Carga of 0.5 gives width 1. Inputs outside 0 to 1 are clamped first.
                sprite.size = size.WithX(size.x * curvaCarga.Evaluate(carga));
            }
		}
    }

    Color color;
    public Color Color
    {
        set
        {
            color = value;

            var foregroundColor = color.WithAlpha(alphaForeground);

            if (sprite)
            {
                sprite.color =foregroundColor;
            }

            if (colorAgrupado)
            {
                colorAgrupado.Color = foregroundColor;
            }

            if (spriteBack)
            {
                spriteBack.color = color.WithAlpha(alphaBackground);
            }
        }
        get => color;
    }

	protected bool visible;
    public virtual bool Visible
    {
        get => visible;

        set
        {
            // Sound plays only on the hidden-to-visible transition, not when Visible is set true
            // again while already shown.
            if (!visible & value && AudioPool)
            {
                AudioPool.Play();
            }

            visible = value;
            if (sprite)
            {
                sprite.enabled = value;
            }
            if (spriteBack)
            {
                spriteBack.enabled = value;
            }
        }
    }

    [SerializeField] protected SpriteRenderer sprite;
    protected SpriteRenderer spriteBack;
    private ColorAgrupado colorAgrupado;


    [HideInInspector] public Vector2 size;
    [Range(0,1)]public float alphaForeground = 1;
    [Range(0,1)]public float alphaBackground = 1;


    public AnimationCurve curvaCarga;

    AudioPoolPlayer audioPool;
    public AudioPoolPlayer AudioPool
    {
        get
        {
            if (audioPool) return audioPool;
            return audioPool = GetComponent<AudioPoolPlayer>();
        }
    }

    public void StopAudio() => AudioPool.StopLoop();

    protected void Awake()
    {
        colorAgrupado = GetComponentInChildren<ColorAgrupado>();

        if (sprite)
        {
            // The copy is parented to the sprite with unit local scale, so it inherits the
            // sprite's scale, and its lower sorting order draws it behind the foreground.
            spriteBack = Instantiate(sprite, sprite.transform.position, sprite.transform.rotation, sprite.transform);
            spriteBack.transform.localScale = Vector3.one;
            spriteBack.sortingOrder--;
        }

        Color = color;
    }
}
