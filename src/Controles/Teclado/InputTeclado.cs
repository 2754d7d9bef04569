/*
 * Keyboard ControlGenerico with a main KeyCode per action and, for some actions, an alternate. At
 * startup the static registration adds one instance under the controls object. The bindings are
 * the public fields, saved as JSON in PlayerPrefs and reset by copying a fresh component's
 * defaults. Axes come from pairs of opposing keys, and buttons from Unity's legacy Input key
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InputTeclado : ControlGenerico
{
	/// <summary>
	/// PlayerPrefs key that holds the JSON of all public binding fields.
	/// </summary>
	const string keyInput = "InputTeclado";

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void RegistrarInicializadorDeTeclado()
	{
		Controles.tiposDeControles.Add(typeof(InputTeclado));
		Controles.AlInicializarControles.AddListener(InicializadorDeTeclado);
	}

	public static void InicializadorDeTeclado(List<ControlGenerico> Todos, GameObject objeto)
	{
		GameObject nuevo = new GameObject("Teclado");
		InputTeclado input = nuevo.AddComponent<InputTeclado>();
		input.CargarConfiguracion();
		nuevo.transform.parent = objeto.transform;
		Todos.Add(input);
	}

	public override Traductor.String Nombre
	{
		get
		{
			return "inputdevice/teclado";
		}
	}

	public KeyCode TeclaArriba = KeyCode.W;
	public KeyCode TeclaDerecha = KeyCode.D;
	public KeyCode TeclaAbajo = KeyCode.S;
	public KeyCode TeclaIzquierda = KeyCode.A;
	public KeyCode TeclaPausa = KeyCode.Escape;
	public KeyCode TeclaAceptar = KeyCode.Return;
	public KeyCode TeclaSaltar = KeyCode.K;
	public KeyCode TeclaAtacar = KeyCode.J;
	public KeyCode TeclaEscudar = KeyCode.L;
	public KeyCode TeclaDashear = KeyCode.LeftShift;
	public KeyCode TeclaCamuflar = KeyCode.I;
	/// <summary>
	/// Several defaults share a key: Return for Aceptar and Start, Escape for Pausa and Volver, and
	/// K, L and H each for two actions. One press can therefore report two actions, and
	/// ControlEventos with navigation on fires only the first of them.
	/// </summary>
	public KeyCode TeclaStart = KeyCode.Return;
	public KeyCode TeclaVolver = KeyCode.Escape;
	public KeyCode TeclaBailar = KeyCode.H;
	public KeyCode TeclaConfig = KeyCode.H;

	public KeyCode TeclaDashearAlt = KeyCode.RightShift;
	public KeyCode TeclaAceptarAlt = KeyCode.K;
	public KeyCode TeclaPausaAlt = KeyCode.Space;
	public KeyCode TeclaVolverAlt = KeyCode.L;
	public KeyCode TeclaArribaAlt = KeyCode.UpArrow;
	public KeyCode TeclaDerechaAlt = KeyCode.RightArrow;
	public KeyCode TeclaAbajoAlt = KeyCode.DownArrow;
	public KeyCode TeclaIzquierdaAlt = KeyCode.LeftArrow;

	public override void CargarConfiguracion()
	{
		if (PlayerPrefs.HasKey(keyInput))
		{
			// Overwrites only the fields present in the saved JSON; any field missing from it
			// keeps its current value.
			JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(keyInput), this);
		}
		else
		{
			// With no saved data yet, the bindings start from the defaults.
			OlvidarConfiguracion();
		}
	}

	public override void GuardarConfiguracion()
	{
		PlayerPrefs.SetString(keyInput, JsonUtility.ToJson(this));
	}

	public override void OlvidarConfiguracion()
	{
		// The temporary component carries the field initializers. Its JSON is copied over this
		// one, and then it is destroyed at the end of the frame.
		var renovar = gameObject.AddComponent<InputTeclado>();
		string json = JsonUtility.ToJson(renovar);
		JsonUtility.FromJsonOverwrite(json, this);
		Destroy(renovar);
	}

	public override float X
	{
		get
		{
			// Opposite directions cancel, so holding both or neither gives 0. For example, D plus
			// LeftArrow gives 0, and A alone gives -1.
			if ((Input.GetKey(TeclaDerecha) || Input.GetKey(TeclaDerechaAlt)) ==
				(Input.GetKey(TeclaIzquierda) || Input.GetKey(TeclaIzquierdaAlt)))
			{
				return 0;
			}
			return (Input.GetKey(TeclaIzquierda) || Input.GetKey(TeclaIzquierdaAlt)) ? -1 : 1;
		}
	}

	public override float Y
	{
		get
		{
			if ((Input.GetKey(TeclaAbajo) || Input.GetKey(TeclaAbajoAlt)) ==
				(Input.GetKey(TeclaArriba) || Input.GetKey(TeclaArribaAlt)))
			{
				return 0;
			}
			return (Input.GetKey(TeclaAbajo) || Input.GetKey(TeclaAbajoAlt)) ? -1 : 1;
		}
	}

	public override bool Saltar
	{
		get
		{
			// Saltar, Atacar, Escudar, Camuflar, Start and Config have no alternate key.
			return Input.GetKeyDown(TeclaSaltar);
		}
	}

	public override bool Aceptar
	{
		get
		{
			return Input.GetKeyDown(TeclaAceptar) || Input.GetKeyDown(TeclaAceptarAlt);
		}
	}

	public override bool Pausa
	{
		get
		{
			return Input.GetKeyDown(TeclaPausa) || Input.GetKeyDown(TeclaPausaAlt);
		}
	}

	public override bool SaltarReleased
	{
		get
		{
			return !(Input.GetKey(TeclaSaltar));
		}
	}

	public override bool Camuflar
	{
		get
		{
			return Input.GetKeyDown(TeclaCamuflar);
		}
	}

	public override bool CamuflarReleased
	{
		get
		{
			return !(Input.GetKey(TeclaCamuflar));
		}
	}

	public override bool Dashear
	{
		get
		{
			return Input.GetKeyDown(TeclaDashear) || Input.GetKeyDown(TeclaDashearAlt);
		}
	}

	public override bool DashearReleased
	{
		get
		{
			return !(Input.GetKey(TeclaDashear) || Input.GetKey(TeclaDashearAlt));
		}
	}

	public override bool Atacar
	{
		get
		{
			return Input.GetKeyDown(TeclaAtacar);
		}
	}

	public override bool AtacarReleased
	{
		get
		{
			return !(Input.GetKey(TeclaAtacar));
		}
	}

	public override bool Escudar
	{
		get
		{
			return Input.GetKeyDown(TeclaEscudar);
		}
	}

	public override bool Start
	{
		get
		{
			return Input.GetKeyDown(TeclaStart);
		}
	}

	public override bool Bailar
	{
		get
		{
			return Input.GetKey(TeclaBailar);
		}
	}

	public override bool Volver
	{
		get
		{
			return Input.GetKeyDown(TeclaVolver) || Input.GetKeyDown(TeclaVolverAlt);
		}
	}

	public override bool Config
	{
		get
		{
			return Input.GetKeyDown(TeclaConfig);
		}
	}
}
