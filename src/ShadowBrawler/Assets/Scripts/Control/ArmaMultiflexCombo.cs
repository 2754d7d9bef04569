/*
 * Turns the weapon into a combo that plays a list of attack prefabs in order. Each Atacar picks
 * the next prefab and goes back to the first one if more than tiempoReinicioCombo seconds have
 * passed since the last attack. Finishing the last prefab starts a separate combo cooldown state.
 * Disponible blocks attacks while either cooldown state is still alive. An optional coroutine
 * restarts the combo, with a cooldown, if a mid-combo attack gets interrupted.
 */
using UnityEngine;
using System.Collections;

public class ArmaMultiflexCombo : ArmaMultiflex {

	public bool enfriamientoComboDiferente = false;
	public bool cooldownDeComboSiSeCae = true;
	public float enfriamientoCombo = .1f;
	public float tiempoReinicioCombo = 1f;
	protected MivoroEstado enEnfriamientoCombo;
	protected float ultimoAtaque;
	public Ataque[] prefabsAtaqueCombo;
	public bool interrumpirAtaqueGarcaCombo = false;
	int indexAt = 0;

	public override bool Disponible { get {
			// Example: with ultimoAtaque 5, reset time 1 and combo cooldown 0.1, the weapon is
			// unavailable from 6 to 6.1, after an unfinished combo lapses.
			if (enfriamientoComboDiferente && cooldownDeComboSiSeCae && 
				(Time.time > (ultimoAtaque + tiempoReinicioCombo)) &&
				(Time.time < ultimoAtaque + tiempoReinicioCombo + enfriamientoCombo))
				return false;
			// Expired states are cleared lazily here, whenever availability is checked.
			if (enEnfriamiento != null && enEnfriamiento.Eliminar)
				enEnfriamiento = null;
			if (enEnfriamientoCombo != null && enEnfriamientoCombo.Eliminar)
				enEnfriamientoCombo = null;
			return enEnfriamiento == null && enEnfriamientoCombo == null && enabled && !AccionOcupada;
		} }

	/// <summary>
	/// Reinicia el estado de enfriamiento y destruye cualquier ataque en curso.
	/// </summary>
	public override void ReiniciarEnfriamiento () {
		if (enEnfriamiento != null) {
			enEnfriamiento.Interrumpido = true;
			enEnfriamiento = null;
		}
		if (enEnfriamientoCombo != null) {
			enEnfriamientoCombo.Interrumpido = true;
			enEnfriamientoCombo = null;
		}

		if (ataqueActual)
			ataqueActual.transform.parent = null;
	}

	public override void Atacar (Vector3 direccion) {
		// Example: with a reset time of 1, an attack 1.5 seconds after the previous one restarts
		// at the first prefab.
		if (Time.time > (ultimoAtaque + tiempoReinicioCombo)) {
			indexAt = 0;
		}
		ultimoAtaque = Time.time;
		if (prefabsAtaqueCombo.Length > 0) {
			prefabAtaque = prefabsAtaqueCombo [indexAt];
			indexAt++;
			// After the last prefab, the cooldown uses enfriamientoCombo only when
			// enfriamientoComboDiferente is set, otherwise the base enfriamiento.
			if (indexAt >= prefabsAtaqueCombo.Length)
			{
				enEnfriamientoCombo = new MivoroEstado ("enfriamientoCombo",
					enfriamientoComboDiferente ? enfriamientoCombo : enfriamiento);
				indexAt = 0;
			}
			base.Atacar (direccion);
			if (interrumpirAtaqueGarcaCombo) {
				StartCoroutine (AtaqueInterrumpidoComboGarcado (ataqueActual));
			}
		}
	}

	IEnumerator AtaqueInterrumpidoComboGarcado (Ataque att)
	{
		// indexAt 0 means this attack closed the combo, which already has its cooldown.
		if(indexAt == 0)
			yield break;
		// Polls every frame until the attack object is destroyed.
		while (att) {
			if(att.Interrumpido)
			{
				ultimoAtaque = Time.time;
				enEnfriamientoCombo = new MivoroEstado ("enfriamientoCombo",
					enfriamientoComboDiferente ? enfriamientoCombo + enfriamiento : enfriamiento);
				indexAt = 0;
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Fires the given prefab directly, leaving the combo index and timing untouched.
	/// </summary>
	public virtual void Atacar (Vector3 direccion, Ataque at)
	{
		prefabAtaque = at;
		base.Atacar (direccion);
	}
}
