/*
 * Runs a charged shot. Atacar starts a coroutine that runs while the attack button stays held.
 * Each frame it fills a charge icon, turns the icon and a spawned bow effect toward the aim, and
 * slows falling. On release or interruption, a full charge spawns prefabAtaque ahead of the
 * character. A short charge spawns nothing, and the icon plays a brief fake fill before hiding.
 * The cargando flag stops a second press from starting a parallel charge, and it also stops the
 * fake fill once a new charge begins.
 */
using UnityEngine;
using System.Collections;

public class ArcoMultiflex : ArmaMultiflex {

	public VfxBasico materializacionDeArco;

	public VfxBasico FxCarga;

	public SpriteCarga iconoCarga;

	public float tiempoCarga = .6f;
	public float tiempoCargaFalsa = .25f;

	public float RealentizaCaida = .95f;
	public bool desactivaMovimiento = true;
	public bool haceVisible = true;
	public float offsetFlechaAdelante = .3f;

	[AudioString]
	public string sonidoCargar;

	Vector2 direccion;
	SpriteCarga iconoCargaRuntime;
	VfxBasico arcoMaterializado;

	bool cargando = false;

	void Awake () {
		// The icon is created once as a child of the weapon and reused for every charge. It stays
		// hidden between charges.
		iconoCargaRuntime = Instantiate (iconoCarga, transform.position, Quaternion.identity, transform);
		iconoCargaRuntime.Visible = false;
	}

	public override void Atacar (Vector3 direccion) {
		StartCoroutine (Cargando ());
	}

	IEnumerator Cargando () {

		// Guard against a second press while a charge is already running.
		if (cargando)
			yield break;

		float carga = 0f;

		if (!ShadowBrawler)
			yield break;

		if (!ShadowBrawler.Control)
			yield break;

		// Set only after the null checks, so an early exit never leaves the flag stuck at true.
		cargando = true;

		AudioPool.Play (sonidoCargar);

		if (iconoCargaRuntime) {
			iconoCargaRuntime.Carga = 0f;
			iconoCargaRuntime.Color = ShadowBrawler.Color;
			iconoCargaRuntime.Visible = true;
		}

		if (materializacionDeArco) {
			arcoMaterializado = Instanciador.Instantiate (
				materializacionDeArco,
				this.transform.position,
				Mivoro.QuaternionEuler (ShadowBrawler.DireccionAccion),
				ShadowBrawler.transform,
				ShadowBrawler.Color);
		}

		// Bloquear acciones
		MivoroEstado estadoCargando = new MivoroEstado ("Cargando Arco");
		// The same state object goes into the action lock, visibility, movement and charging sets,
		// so one Interrumpido covers all of them. It is also linked to AlFinalizarAtaque.
		ShadowBrawler.matrizDeAccionesOcupadas += estadoCargando;

		if (haceVisible)
			ShadowBrawler.visibleInvertido += estadoCargando;

		if (desactivaMovimiento)
			ShadowBrawler.movimientoDesactivado += estadoCargando;
		
		ShadowBrawler.cargando += estadoCargando;
		estadoCargando.VincularInterrupcion (ShadowBrawler.AlFinalizarAtaque);

		// Cargar
		while (!ShadowBrawler.Control.AtacarReleased) {
			
			// Yield before checking, so the check runs after the wait and catches a brawler
			// destroyed or interrupted during that frame.
			yield return null;

			if (estadoCargando.Interrumpido || !ShadowBrawler || !ShadowBrawler.Control)
				break;

			// Charge stops growing once it reaches tiempoCarga, so FxCarga spawns only on the
			// frame that crosses it. At 60 fps with tiempoCarga 0.6 that is about frame 36.
			if (carga < tiempoCarga) {
				carga += Time.deltaTime;
				if (iconoCargaRuntime && tiempoCarga > 0f)
					iconoCargaRuntime.Carga = carga / tiempoCarga;

				if (carga >= tiempoCarga && FxCarga) {
					Instanciador.Instantiate (
						FxCarga,
						this.transform.position,
						Mivoro.QuaternionRandom2D,
						ShadowBrawler.transform,
						ShadowBrawler.Color);
				}
			}

			// Recibir input de direccion
			direccion = ShadowBrawler.DireccionAccion;
			AsistirAim (ref direccion);
			if (iconoCargaRuntime)
				iconoCargaRuntime.transform.right = direccion;
			if (arcoMaterializado)
				arcoMaterializado.transform.right = direccion;

			// Applied every airborne frame. With 0.95 at 60 fps, vertical and horizontal speed
			// drop to about 5% within one second.
			if (RealentizaCaida > 0f && !ShadowBrawler.HaySuelo)
				ShadowBrawler.Velocidad *= RealentizaCaida;
		}

		if (arcoMaterializado) {
			// A short charge removes the bow effect entirely. A full charge keeps the object and
			// only disables its component.
			if (carga < tiempoCarga)
				InstantReplay.InstantReplay.Destroy (arcoMaterializado.gameObject, true);
			else
				arcoMaterializado.enabled = false;
		}

		// Atacar
		if (ShadowBrawler) {
			// Direction is read again at release. Aim assist is applied only when a shot is
			// actually fired.
			direccion = ShadowBrawler.DireccionAccion;

			if (carga >= tiempoCarga) {
				AsistirAim (ref direccion);

				// Spawned unparented, offset offsetFlechaAdelante units along the aim from the
				// creator's position.
				ataqueActual = Instantiate (prefabAtaque, Creador.Position + (Vector3)direccion * offsetFlechaAdelante, Mivoro.QuaternionEuler (direccion));
				ataqueActual.Creador = ShadowBrawler;
				ShadowBrawler.AlAtacar.Invoke ();
			}

			// Terminar estado de ataque
			ShadowBrawler.AlFinalizarAtaque.Invoke ();
		}

		// Cleared before the fake fill starts, because fingirCarga only runs while cargando is
		// false. A new charge sets it true, which stops the fake fill without hiding the icon.
		cargando = false;
		if (iconoCargaRuntime) {
			if (carga < tiempoCarga)
				StartCoroutine (fingirCarga (tiempoCargaFalsa, carga));
			else
				iconoCargaRuntime.Visible = false;
		}
	}

	/// <summary>
	/// Keeps filling the icon from the released charge for tiempo seconds, then hides it. Example:
	/// released at 0.3 of 0.6 shows 0.5. After 0.25 s it shows about 0.92, then it hides.
	/// </summary>
	IEnumerator fingirCarga (float tiempo, float c) {
		if (iconoCargaRuntime) {
			float t = 0f;
			float carga = c;
			while (t < tiempo && !cargando) {
				t += Time.deltaTime;
				carga += Time.deltaTime;
				iconoCargaRuntime.Carga = carga / tiempoCarga;
				yield return null;
			}
			if (!cargando)
				iconoCargaRuntime.Visible = false;
		}
	}
}
