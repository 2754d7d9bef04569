/*
 * Base for weapons held by a character. Assigning Creador toggles the component, so OnEnable and
 * OnDisable subscribe to and unsubscribe from the owner's dash and shield events. While a dash or
 * shield is running, the esperando flags make Disponible false. Morir detaches the live attack and
 * clears the flags, and subclasses supply Atacar.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class Arma : Colectable {

	// El tiempo de vida del ataque.
	public float Duracion = .083333333f;

	public float Retraso = 0f;

	public bool persisteAlReemplazar = true;

	public bool noElegible = false;

	protected PersonajeGenerico creador;

	// Ataque en curso (si lo hay)
	protected Ataque ataqueActual;

	// Spawnea y atacar
	public abstract void Atacar (Vector3 direccion);

	public virtual PersonajeGenerico Creador { 
		get {
			return creador;
		}
		set {
			// Desactivar si vuelo creador nulo
			enabled = false;
			creador = value;
			enabled = creador;
		}
	}

	public ShadowBrawler ShadowBrawler {
		get {
			if (Creador)
				return Creador.ShadowBrawler;
			else
				return null;
		}
	}

	public virtual bool Disponible => !esperandoProteccion && !esperandoMovilidad && !esperandoAtaque && enabled;

	void OnEnable () {
		if(ShadowBrawler) {
			ShadowBrawler.AlIniciarDash.AddListener (AlIniciarMovilidad);
			ShadowBrawler.AlIniciarEscudar.AddListener (AlIniciarProteccion);
			ShadowBrawler.AlFinalizarDash.AddListener (AlFinalizarMovilidad);
			ShadowBrawler.AlFinalizarEscudar.AddListener (AlFinalizarProteccion);
		}
	}

	void OnDisable () {
		if(ShadowBrawler) {
			// Losing the weapon ends any attack state on the owner.
			ShadowBrawler.AlFinalizarAtaque.Invoke ();

			ShadowBrawler.AlIniciarDash.RemoveListener (AlIniciarMovilidad);
			ShadowBrawler.AlIniciarEscudar.RemoveListener (AlIniciarProteccion);
			ShadowBrawler.AlFinalizarDash.RemoveListener (AlFinalizarMovilidad);
			ShadowBrawler.AlFinalizarEscudar.RemoveListener (AlFinalizarProteccion);
		}
	}

	public virtual void Morir () {

		// Unparenting lets the live attack outlive the weapon's object.
		if(ataqueActual)
			ataqueActual.transform.parent = null;
		
		esperandoProteccion = false;
		esperandoMovilidad = false;
		esperandoAtaque = false;
	}

	protected bool esperandoMovilidad = false;
	protected bool esperandoProteccion = false;
	protected bool esperandoAtaque = false;
	protected virtual void AlIniciarMovilidad () { esperandoMovilidad = true; }
	protected virtual void AlIniciarProteccion () { esperandoProteccion = true; }
	protected virtual void AlFinalizarMovilidad () { esperandoMovilidad = false; }
	protected virtual void AlFinalizarProteccion () { esperandoProteccion = false; }

	/// <summary>
	/// By default a weapon refuses to be recharged from another weapon.
	/// </summary>
	public virtual bool Recargar (Arma arma) {
		return false;
	}
}
