/*
 * Base for movement abilities of a ShadowBrawler. Activar runs the subclass coroutine, and
 * Disponible turns false while the owner shields or attacks. Listeners are added in Start and
 * removed in OnDestroy, so Creador must be set before Start.
 */
using System.Collections;
using UnityEngine;

public abstract class HabilidadMovilidad : MonoBehaviour {

	public ShadowBrawler Creador;

	protected bool esperandoProteccion = false;

	protected bool esperandoAtaque = false;

	protected bool esperandoMovilidad = false;

	public virtual bool Disponible => !esperandoAtaque && !esperandoProteccion && !esperandoMovilidad;

	public void Activar () {
		StartCoroutine (ActivarCo ());
	}

	protected abstract IEnumerator ActivarCo ();

	// Suscripcion a eventos
	void Start () {
		Creador.AlIniciarEscudar.AddListener (AlIniciarProteccion);
		// AlAtacar sets the attack flag and AlFinalizarAtaque clears it; an unpaired start leaves
		// the ability blocked.
		Creador.AlAtacar.AddListener (AlIniciarAtaque);
		Creador.AlFinalizarEscudar.AddListener (AlFinalizarProteccion);
		Creador.AlFinalizarAtaque.AddListener (AlFinalizarAtaque);
	}

	// Des-suscripcion a eventos
	void OnDestroy () {
		// Creador must still exist here, or unsubscribing throws.
		Creador.AlIniciarEscudar.RemoveListener (AlIniciarProteccion);
		Creador.AlAtacar.RemoveListener (AlIniciarAtaque);
		Creador.AlFinalizarEscudar.RemoveListener (AlFinalizarProteccion);
		Creador.AlFinalizarAtaque.RemoveListener (AlFinalizarAtaque);
	}

	public virtual void AlIniciarProteccion () {
		esperandoProteccion = true;
	}

	public virtual void AlIniciarAtaque () {
		esperandoAtaque = true;
	}

	public virtual void AlFinalizarProteccion () {
		esperandoProteccion = false;
	}

	public virtual void AlFinalizarAtaque () {
		esperandoAtaque = false;
	}
}
