/*
 * Abstract input source that the game reads instead of a concrete device. Subclasses supply the
 * axes, per-frame button states and config persistence, and the activity flags here are derived
 * from those members.
 */
using UnityEngine;

public abstract class ControlGenerico : MonoBehaviour
{
	/// <summary>
	/// Rumble defaults to a no-op that always reads 0; only subclasses that override it keep a
	/// value.
	/// </summary>
	public virtual float MotorIzquierdo { get => 0; set { } }
	public virtual float MotorDerecho { get => 0; set { } }
	public abstract Traductor.String Nombre { get; }
	/// <summary>
	/// True while either axis is off zero or any button reports a press this frame. Bailar and the
	/// Released flags are not counted.
	/// </summary>
	public bool Actividad { get => X != 0 || Y != 0 || ActividadBoton; }
	public bool ActividadBoton { get => AccionDePersonaje || Start || Volver || Pausa || Aceptar || Config; }
	public bool AccionDePersonaje { get => Saltar || Escudar || Dashear || Camuflar || Atacar; }
	public abstract float X { get; }
	public abstract float Y { get; }

	public abstract bool Saltar { get; }
	public abstract bool SaltarReleased { get; }
	public abstract bool Escudar { get; }
	public abstract bool Dashear { get; }
	public abstract bool DashearReleased { get; }
	public abstract bool Camuflar { get; }
	public abstract bool CamuflarReleased { get; }
	public abstract bool Atacar { get; }
	public abstract bool AtacarReleased { get; }
	public abstract bool Start { get; }
	public abstract bool Volver { get; }
	public abstract bool Aceptar { get; }
	public abstract bool Pausa { get; }
	public abstract bool Bailar { get; }
	public abstract bool Config { get; }

	public abstract void CargarConfiguracion();
	public abstract void GuardarConfiguracion();
	public virtual void OlvidarConfiguracion() { }
}
