using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

public class Controles : MonoBehaviour
{
	[RuntimeInitializeOnLoadMethod]
	public static void Init()
	{
		// Adding the component through the constructor runs Awake at once, so instancia is set
		// before Init returns.
		GameObject obj = new GameObject("Controles", new Type[1] { typeof(Controles) });
	}

	public static UnityEventInitControles AlInicializarControles = new UnityEventInitControles();
	public class UnityEventInitControles : UnityEvent<List<ControlGenerico>, GameObject> { }

	public static List<Type> tiposDeControles = new List<Type>();
	public static Dictionary<Type, Action<SubmenuConfigControl, ControlGenerico>> generadoresConfig = new Dictionary<Type, Action<SubmenuConfigControl, ControlGenerico>>();


	public static List<ControlGenerico> Todos = new List<ControlGenerico>();

	private static Controles instancia;

	public static Controles Q
	{
		get
		{
			// Recreates the singleton lazily if it was never made or has been destroyed.
			if (!instancia)
			{
				Init();
			}
			return instancia;
		}
	}

	[SerializeField]
	private ControlGenerico ultimoActivo;
	[SerializeField]
	private ControlGenerico lockeadoManualmente;

	private float ultimoActivoUltimaActividad;

	public float tiempoUltimoActivoDomina = 0.3f;
	public static ControlGenerico Dominante {
		get {
			if (Q.lockeadoManualmente)
			{
				return Q.lockeadoManualmente;
			}
			return Q.ultimoActivo;
		}
	}

	public static void GenerarOpcionesParaConfiguracion(SubmenuConfigControl menu, ControlGenerico generico)
	{
		if (generico && menu)
		{
			Type tipo = generico.GetType();
			// Lookup uses the exact runtime type, so a subclass without its own entry gets no
			// options.
			if (generadoresConfig.ContainsKey(tipo))
			{
				generadoresConfig[tipo](menu, generico);
			}
		}
	}

	private void Awake()
	{
		if (instancia)
		{
			Debug.LogError("Segunda creacion de Controles, lo cual deberia ser imposible, sin embargo, reemplazamos", gameObject);
			Destroy(instancia);
		}
		instancia = this;
		DontDestroyOnLoad(gameObject);
		// Lets controls registered before the singleton existed get parented under it.
		AlInicializarControles.Invoke(Todos, gameObject);
	}

	public static void InicializarControl(ControlGenerico control)
	{
		Todos.Add(control);
		if (instancia)
		{
			control.transform.parent = Q.transform;
		}
		else
		{
			UnityAction<List<ControlGenerico>, GameObject> luego = (Todos, objeto) => {
				// The control was already added on registration, so this check keeps it from being
				// added twice.
				if (!Todos.Contains(control)) Todos.Add(control);
				control.transform.parent = Q.transform;
			};
			AlInicializarControles.AddListener(luego);
		}
	}

	private void Update()
	{
		if (!lockeadoManualmente)
		{
			if (ultimoActivo && Time.realtimeSinceStartup - ultimoActivoUltimaActividad < tiempoUltimoActivoDomina)
			{
				if (ultimoActivo.Actividad)
				{
					ultimoActivoUltimaActividad = Time.realtimeSinceStartup;
				}
			}
			else
			{
				foreach (ControlGenerico control in Todos)
				{
					if (control.Actividad)
					{
						ultimoActivo = control;
						ultimoActivoUltimaActividad = Time.realtimeSinceStartup;
						break;
					}
				}
			}
		}
	}
}
