/*
 * Turns a ControlGenerico's per-frame readings into UnityEvents for menu navigation. Each Update
 * first fires button events through AccionesBotones. It then fires one direction event per
 * non-zero axis whenever the repeat cooldown has run out. AccionConEnfriamiento sets that cooldown
 * and shortens it on each repeat while the stick stays held.
 */
using UnityEngine;
using UnityEngine.Events;

public class ControlEventos : MonoBehaviour
{
	public ControlGenerico Control;

	public UnityEvent AlStart = new UnityEvent();
	public UnityEvent AlIzquierda = new UnityEvent();
	public UnityEvent AlDerecha = new UnityEvent();
	public UnityEvent AlSaltar = new UnityEvent();
	public UnityEvent AlVolver = new UnityEvent();
	public UnityEvent AlArriba = new UnityEvent();
	public UnityEvent AlAbajo = new UnityEvent();
	public UnityEvent AlConfig = new UnityEvent();

	public bool Navegacion = true;
	private float enfriamientoNavegacion;
	private float enfriamientoPorNivel = 0.075f;

	private int nivelEnfriamiento = 6;
	private int nivelBaseEnfriamiento = 6;

	private void Update()
	{
		if(Control == null)
		{
			return;
		}
		// A centered stick, or navigation switched off, restarts the repeat speed. With Navegacion
		// false the timer is zeroed every frame, so a held direction fires every frame.
		if (!Navegacion || (Control.X == 0 && Control.Y == 0))
		{
			nivelEnfriamiento = nivelBaseEnfriamiento;
			enfriamientoNavegacion = 0;
		}
		AccionesBotones();
		if (enfriamientoNavegacion > 0)
		{
			// Unscaled time keeps the countdown running while Time.timeScale is 0.
			enfriamientoNavegacion -= Time.unscaledDeltaTime;
		}
		else
		{
			if (Control != null)
			{
				float x = Control.X;
				float y = Control.Y;
				if (x < 0)
				{
					AccionConEnfriamiento(AlIzquierda);
				}
				if (x > 0)
				{
					AccionConEnfriamiento(AlDerecha);
				}
				if (y < 0)
				{
					AccionConEnfriamiento(AlAbajo);
				}
				if (y > 0)
				{
					AccionConEnfriamiento(AlArriba);
				}
			}
		}
	}

	private void AccionesBotones()
	{
		bool start = Control.Start;
		bool aceptar = Control.Aceptar;
		bool volver = Control.Volver;
		bool config = Control.Config;
		// With Navegacion on, only the first pressed of Aceptar, Start, Volver and Config fires,
		// in that order; with it off, every pressed one fires.
		if (aceptar)
		{
			AlSaltar.Invoke();
			if (Navegacion)
			{
				return;
			}
		}
		if (start)
		{
			AlStart.Invoke();
			if (Navegacion)
			{
				return;
			}
		}
		if (volver)
		{
			AlVolver.Invoke();
			if (Navegacion)
			{
				return;
			}
		}
		if (config)
		{
			AlConfig.Invoke();
			if (Navegacion)
			{
				return;
			}
		}
	}

	private void AccionConEnfriamiento(UnityEvent accion)
	{
		// For a held direction the waits are 6*0.075 = 0.45 s, then 0.375, 0.3 and so on, down to
		// a floor of 0.075 s at level 1. A diagonal calls this twice in one frame and steps the
		// level down twice.
		enfriamientoNavegacion = nivelEnfriamiento * enfriamientoPorNivel;
		if (nivelEnfriamiento > 1)
		{
			nivelEnfriamiento -= 1;
		}
		accion.Invoke();
	}
}
