/*
 * Spawns visual effects and controller vibrations when the ShadowBrawler on the same object raises
 * its events. Awake caches that component and subscribes the handlers. Each movement handler turns
 * a configured offset into a world position before it instantiates its effect.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ShadowBrawler))]
public class EfectosJugador : MonoBehaviour {
	public VfxBasico efectoDash;
	public Vector2 efectoDashOffset;
	public VfxBasico efectoSaltar;
	public Vector2 efectoSaltarOffset;
	public VfxBasico efectoAterrizar;
	public Vector2 efectoAterrizarOffset;

	public VibracionControl vibracionMorir;
	public VibracionControl vibracionNacer;
	public VibracionControl vibracionAturdir;

	ShadowBrawler pj;

	private void AlMorir(){
		if(vibracionMorir){
			vibracionMorir.Instanciar(pj.Control);
		}
	}

	private void AlAturdir() {
		if (vibracionAturdir) {
			vibracionAturdir.Instanciar(pj.Control);
		}
	}

	private void Awake() {
		pj = GetComponent<ShadowBrawler>();
		pj.AlAterrizar.AddListener(Aterrizar);
		pj.AlIniciarDash.AddListener(Dash);
		pj.AlSaltar.AddListener(Saltar);
		pj.AlWallJumpear.AddListener(AlWallJumpear);
		pj.AlMorir.AddListener(AlMorir);
		pj.AlIniciarAturdimiento.AddListener(AlAturdir);

	}
	private void Start(){
		if(vibracionNacer){
			vibracionNacer.Instanciar(pj.Control);
		}
	}

	private void OnDestroy(){
		pj.AlAterrizar.RemoveListener(Aterrizar);
		pj.AlIniciarDash.RemoveListener(Dash);
		pj.AlSaltar.RemoveListener(Saltar);
	}
	private void Aterrizar() {
		// This only skips when a round exists and has EfectoDePolvo off. With no current round,
		// the effect still plays.
		if(Partida.ronda&&!Partida.ronda.EfectoDePolvo){ return; }
		if (efectoAterrizar) {
			Vector3 vec = efectoAterrizarOffset;
			if(pj.Control){
				// The offset's x is scaled by the control's X. For example, offset (0.5, -1) with
				// X = -1 becomes (-0.5, -1) before TransformPoint moves it into world space. With
				// no control, the offset is used unchanged.
				vec.x *= pj.Control.X;
			}
			vec = transform.TransformPoint(vec);
			Instanciador.Instantiate(efectoAterrizar, vec, transform.rotation, !pj.MiraDerecha);
		}
	}
	private void Saltar() {
			if(Partida.ronda&&!Partida.ronda.EfectoDePolvo){ return; }

		if (efectoSaltar) {
			Vector3 vec = efectoSaltarOffset;
			if(pj.Control){
				vec.x *= pj.Control.X;
			}
			vec = transform.TransformPoint(vec);
			Instanciador.Instantiate(efectoSaltar, vec, transform.rotation, !pj.MiraDerecha);
		}
	}

	private void AlWallJumpear() {
		if(Partida.ronda&&!Partida.ronda.EfectoDePolvo){ return; }
		if (efectoSaltar) {
			Vector3 vec = efectoSaltarOffset;
			if(pj.Control){
				vec.x *= pj.Control.X;
			}
			vec = transform.TransformPoint(vec);
			// Unlike the plain jump, the dust is rotated from pj.Velocidad and turned a further
			// -90 degrees around z.
			Instanciador.Instantiate(efectoSaltar, vec, pj.Velocidad.QuaternionEuler() * Quaternion.Euler(0, 0, -90), !pj.MiraDerecha);
		}
	}

	private void Dash() {
		if (efectoDash) {
			Vector3 vec = efectoDashOffset;
			if(pj.Control){
				vec.x *= pj.Control.X;
			}
			vec = transform.TransformPoint(vec);
			// Dash has no dust check, and its rotation comes from pj.DireccionAccion rather than
			// from the transform.
			Instanciador.Instantiate(efectoDash, vec, pj.DireccionAccion.QuaternionEuler(), !pj.MiraDerecha);
		}
	}
}
