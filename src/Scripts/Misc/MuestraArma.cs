/*
 * Shows a weapon icon on either a UI Image or a SpriteRenderer, whichever is assigned. Setting the
 * icon replays a change animation, and color is forwarded to a ColorAgrupado on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuestraArma : MonoBehaviour {

	[AnimatorVariable] public string sActivo = "activo";
	[AnimatorStateString] public string sCambioAnim = "";
	private bool ANMExists => ANM;
	private bool ANMCambioAnimExists => !string.IsNullOrEmpty(sCambioAnim);

	[SerializeField] private Image icono;
	[SerializeField] private SpriteRenderer iconoSR;

	private ColorAgrupado col;
	private Animator animator;

    public Sprite Icono
    {
		get
		{
			if (icono)
				return icono.sprite;
			else if (iconoSR)
				return iconoSR.sprite;
			// Returns null when neither renderer is assigned.
			return null;
		}
        set
        {
			// The change state restarts from time zero on every assignment, even when the same
			// sprite is assigned again.
			if(ANMExists && ANMCambioAnimExists)
				ANM.Play(sCambioAnim, -1, 0);
			if(icono)
				icono.sprite = value;
			if(iconoSR)
				iconoSR.sprite = value;
        }
    }

	/// <summary>
	/// The lookup is cached after the first successful GetComponent.
	/// </summary>
	private ColorAgrupado ColorAgru { get { if (col == null) col = GetComponent<ColorAgrupado>(); return col; } }

	private Animator ANM { get { if (!animator) animator = GetComponent<Animator>(); return animator; } }

	public Color Color
    {
		get
        {
			if (ColorAgru)
				return ColorAgru.Color;
			// Magenta is returned when no ColorAgrupado is found; in that case the setter does
			// nothing.
			return Color.magenta;
        }
        set
        {
			if (ColorAgru)
				ColorAgru.Color = value;
        }
    }

    private void OnEnable()
    {
		if (ANMExists && !string.IsNullOrEmpty(sActivo))
			ANM.SetBool(sActivo, true);
	}
}
