/*
 * A melee-style attack. Atacar aims, registers a timed state that locks bloquearEstasAcciones,
 * spawns prefabAtaque under the brawler and starts a cooldown. AlFinalizarAtaque fires once the
 * attack state is interrupted. Disponible replaces the base rule: the dash and shield flags are
 * ignored, and only the cooldown, enabled and the lock mask count.
 */
using UnityEngine;
using UnityEngine.Events;

public class ArmaMultiflex : Arma {

	[MascaraDeBloqueoDeAcciones]
	public uint bloquearEstasAcciones;
	[MascaraDeBloqueoDeAcciones]
	public uint chequearEstosBloqueos;

	// Prefab del ataque a spawnear
	public Ataque prefabAtaque;

	public float enfriamiento = .25f;

	public bool esLetal = true;

	public bool usaAutoAim = false;
	public float autoAimRange = .5f;
	public float autoAimMaxAngle = 30f;

	// Estado en enfriamiento
	protected MivoroEstado enEnfriamiento;

	public override bool Disponible { get {
			// An expired cooldown is dropped lazily here, on read, rather than by a timer.
			if (enEnfriamiento != null && enEnfriamiento.Eliminar)
				enEnfriamiento = null;
			return enEnfriamiento == null && enabled && !AccionOcupada;
		} }

	public bool AccionOcupada { get {
			// Example: occupied bits 0b0101 with mask 0b0100 give a non-zero AND, so the action is
			// busy. With no brawler the weapon is never busy.
			return ShadowBrawler && ((ShadowBrawler.matrizDeAccionesOcupadas.Bits () & chequearEstosBloqueos) != 0);
		} }

	/// <summary>
	/// Reinicia el estado de enfriamiento y destruye cualquier ataque en curso.
	/// </summary>
	public virtual void ReiniciarEnfriamiento () {
		// Marking it interrupted lets anything still holding the state see it has ended.
		if (enEnfriamiento != null) {
			enEnfriamiento.Interrumpido = true;
			enEnfriamiento = null;
		}

		if (ataqueActual)
			ataqueActual.transform.parent = null;
	}

	public override void Atacar (Vector3 direccion) {
		AsistirAim (ref direccion);

		// Crear estado de ataque y bloquear acciones indicadas
		var ataqueMachete = new MivoroEstado ("Ataque Multiflex", Duracion, bloquearEstasAcciones);
		ShadowBrawler.matrizDeAccionesOcupadas += ataqueMachete;
		var rot = Mivoro.QuaternionEuler ((Vector2)direccion);
		// The prefab's local offset is rotated by the aim. A localPosition of (0.5, 0) aimed
		// straight up spawns 0.5 above the brawler.
		ataqueActual = Instantiate (prefabAtaque,
			ShadowBrawler.Position + rot * prefabAtaque.transform.localPosition,
			rot,
			ShadowBrawler.transform) as Ataque;
		ataqueActual.esLetal = esLetal;
		ataqueActual.ShadowBrawler = ShadowBrawler;
		ataqueActual.Duracion = Duracion;

		// Poner en tiempo de espera
		enEnfriamiento = new MivoroEstado ("enfriamiento", enfriamiento);

		if (ShadowBrawler) {
			ShadowBrawler.AlAtacar.Invoke ();
			ShadowBrawler.visibleInvertido += ataqueMachete;

			// Terminar estado de ataque cuando la duracion acabe.
			var shadow = ShadowBrawler;
			// The brawler is captured now, so the callback ends the attack on this owner even if
			// Creador changes or dies first.
			StartCoroutine (Mivoro.EsperarFalseYEntonces (
				() => {
					return !ataqueMachete.Interrumpido;
				},
				() => {
					if (shadow)
						shadow.AlFinalizarAtaque.Invoke ();
				}
			));
		}
	}

	protected void AsistirAim (ref Vector3 direccion) {
		if(usaAutoAim)
			direccion = AimAssist.AssistAim (ShadowBrawler.Position, (Vector2)direccion, autoAimMaxAngle, autoAimRange);
	}

	/// <summary>
	/// Vector2 overload, used by the bow while it tracks the aim each frame.
	/// </summary>
	protected void AsistirAim (ref Vector2 direccion) {
		if (usaAutoAim)
			direccion = AimAssist.AssistAim (ShadowBrawler.Position, direccion, autoAimMaxAngle, autoAimRange);
	}
}
