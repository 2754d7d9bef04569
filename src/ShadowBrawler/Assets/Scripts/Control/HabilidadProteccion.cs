/*
 * Base for shield abilities, mirroring the movement base: blocked while the owner dashes or
 * attacks. Subscription happens in Start and removal in OnDestroy. Equipo reports the owner's team
 * so shields can be told apart by side.
 */
using UnityEngine;
using System.Collections;

public abstract class HabilidadProteccion : MonoBehaviour, ITieneEquipo {

	public ShadowBrawler Creador;

	[System.NonSerialized] public MivoroEstado proteccionActiva;

	protected bool esperandoMovilidad = false;

	protected bool esperandoAtaque = false;

	protected bool esperandoProteccion = false;

	public int Equipo {
		get {
			// Without an owner the shield reports team -1.
			if (!Creador)
				return -1;
			return Creador.Equipo;
		}
	}

	public virtual bool Disponible => !esperandoAtaque && !esperandoMovilidad && !esperandoProteccion;

	public void Activar () {
		StartCoroutine (ActivarCo ());
	}

	protected abstract IEnumerator ActivarCo ();

	// Suscripcion a eventos
	void Start () {
		Creador.AlIniciarDash.AddListener (AlIniciarMovilidad);
		// Attack blocking is paired with AlFinalizarAtaque below; both must fire for the shield to
		// become available again.
		Creador.AlAtacar.AddListener (AlIniciarAtaque);
		Creador.AlFinalizarDash.AddListener (AlFinalizarMovilidad);
		Creador.AlFinalizarAtaque.AddListener (AlFinalizarAtaque);
	}

	// Des-suscripcion a eventos
	void OnDestroy () {
		Creador.AlIniciarDash.RemoveListener (AlIniciarMovilidad);
		Creador.AlAtacar.RemoveListener (AlIniciarAtaque);
		Creador.AlFinalizarDash.RemoveListener (AlFinalizarMovilidad);
		Creador.AlFinalizarAtaque.RemoveListener (AlFinalizarAtaque);
	}

	protected virtual void AlIniciarMovilidad () {
		esperandoMovilidad = true;
	}

	protected virtual void AlIniciarAtaque () {
		esperandoAtaque = true;
	}

	protected virtual void AlFinalizarMovilidad () {
		esperandoMovilidad = false;
	}

	protected virtual void AlFinalizarAtaque () {
		esperandoAtaque = false;
	}
}
