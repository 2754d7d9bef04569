/*
 * Confirmation dialog whose accept and cancel options both report the choice through AlElegir, try
 * to mark the notice as seen and close the enclosing popup. The seen flag is written to
 * PlayerPrefs only when keyYaMostrado is non-empty and the dialog stayed open longer than
 * tiempoMinimo unscaled seconds.
 */
using UnityEngine;

public class MenuAvisoConfirmar : MenuGenerico
{
	public UnityEventBool AlElegir = new UnityEventBool();
	public string keyYaMostrado = "";

	[Ocultador( "keyYaMostrado" )]
	public float tiempoMinimo = 3;

	public TemplateOpcion botAceptar;
	public TemplateOpcion botCancelar;
	float tAbierto;

	public static bool NoFueMostrado( MenuAvisoConfirmar tipo )
	{
		return !PlayerPrefs.HasKey( tipo.keyYaMostrado );
	}

	public override void Volver()
	{
		AlElegir.Invoke( false );
		SetVisto();

		enabled = false;
		var popuo = GetComponentInParent<PopUpGenerico>();
		if (popuo)
		{
			popuo.Cerrar();
		}
	}

	[ContextMenu("Forget it")]
	void ForgetIt()
	{
		PlayerPrefs.DeleteKey( keyYaMostrado );
	}

	public PopupContenido PopUp => GetComponent<PopupContenido>();

	void Awake()
	{
		tAbierto = Time.unscaledTime;

		if (botAceptar)
		{
			botAceptar.Iniciar( () =>
			{
				AlElegir.Invoke( true );
				SetVisto();

				enabled = false;
				var popuo = GetComponentInParent<PopUpGenerico>();
				if (popuo)
				{
					popuo.Cerrar();
				}
			} );
			opciones.Add( botAceptar );
		}

		if (botCancelar)
		{
			botCancelar.Iniciar( Volver );
			opciones.Add( botCancelar );
		}

		OrdenarMenu();
	}

	public void SetVisto()
	{
		if (!string.IsNullOrEmpty( keyYaMostrado ))
		{
			// Example: opened at 10 s with tiempoMinimo 3, a choice at 12.5 s stores nothing, so
			// NoFueMostrado still returns true; at 13.5 s the key is saved.
			if (Time.unscaledTime > tAbierto + tiempoMinimo)
			{
				PlayerPrefs.SetInt( keyYaMostrado, 1 );
			}
		}
	}

}
