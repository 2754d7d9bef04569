/*
 * Drives a skin's Animator from the state of a ShadowBrawler on the same object. Awake subscribes
 * to the brawler's events. One-shot actions (attack, shield, dash, stun, landing, wall jump) play
 * their states directly, and the update event runs ActualizarAnimacion, which picks one base state
 * and sets its bool while clearing the others. Update pushes the colour flags every frame, and
 * LateUpdate handles facing, flipping and dash rotation. The Animator is a copy of the skin's
 * prefab, created as a child on first access, so any path that touches Animator can trigger that
 * creation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ShadowBrawler))]
[DisallowMultipleComponent]
public class ShadowBrawlerAnimator : MonoBehaviour {
	public Animator animatorReferenciaEstadosYVariables;
	[AnimatorStateString("animatorReferenciaEstadosYVariables")] public string aAterriza;
	[AnimatorStateString("animatorReferenciaEstadosYVariables")] public string aEscudo;
	[AnimatorStateString("animatorReferenciaEstadosYVariables")] public string aAtaca;
	[AnimatorStateString("animatorReferenciaEstadosYVariables")] public string aWallJump;
	[AnimatorStateString("animatorReferenciaEstadosYVariables")] public string aDash;
	[AnimatorStateString("animatorReferenciaEstadosYVariables")] public string aAturdido;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bFlipX = "flipX";
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bFlipY = "flipY";
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bColorBlanco = "blanco";
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bColoreado = "coloreado";
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bInvertido = "invertido";
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bMuro;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bIdle;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bCae;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bCorre;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bAgacha;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bSube;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bPausa;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bMiraDerecha;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bDash;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string fAtaque;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bBorde;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bMiraArriba;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bBaila;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bCarga;
	[AnimatorVariable("animatorReferenciaEstadosYVariables")] public string bFlota;
	public float radioSensorBordes;
	public bool bailarColorea = true;
	public bool animacionCargandoAerea = true;

	private ShadowBrawler shadowBrawler;
	private MivoroPlatformerConFisica platformer;
	private Animator animator;
	private SpriteRenderer spriteRenderer;

	public Skin Skin {
		// Falls back to a random skin when no Jugador is found.
		get { return !Jugador?
				Skin.Aleatorio
			:	Jugador.Skin;
		}
	}
	private ShadowBrawler ShadowBrawler {
		get {
			return !shadowBrawler?
				shadowBrawler = GetComponent<ShadowBrawler>()
			:	shadowBrawler;
		}
	}
	private MivoroPlatformerConFisica Platformer {
		get {
			return !platformer?
				platformer = GetComponent<MivoroPlatformerConFisica>()
			:	platformer;
		}
	}
	private Jugador Jugador {
		get { return !ShadowBrawler?
				null
			:	ShadowBrawler.Jugador;
		}
	}
	public Animator Animator {
		get {
			if (!animator) {
				// Instantiated under this transform on first access. The skin interface, when
				// present, receives the player so it can colour the sprite.
				animator = Instantiate(Skin.Animator, transform);
				var rf = animator.GetComponent<ShadowBrawlerSkinAnimatorInterface>();
				if (rf) rf.jugador = ShadowBrawler.Jugador;
			}
			return animator;
		}
	}
	public SpriteRenderer SpriteRenderer {
		get {
			return !spriteRenderer?
				spriteRenderer = Animator.GetComponent<SpriteRenderer>()
			:	spriteRenderer;
		}
	}
	/// <summary>
	/// The backing fields cache the value so LateUpdate can read it back; every set writes the
	/// Animator bool, even when the value is unchanged.
	/// </summary>
	private bool FlipX {
		get { return flipX; }
		set { Animator.SetBool(bFlipX, flipX = value); }
	}
	private bool FlipY {
		get { return flipY; }
		set { Animator.SetBool(bFlipY, flipY = value); }
	}
	public bool enBorde{ get; private set; }
	/// <summary>
	/// Reused buffer for VerBordes; only the hit count is read.
	/// </summary>
	private RaycastHit2D[] hits = new RaycastHit2D[10];
	/// <summary>
	/// Filled in Awake with the base-state bool names; EstadoBase keeps at most one of them true.
	/// </summary>
	private string[] estadosAnimator = new string[0];


	/// <summary>
	/// Name of the last state whose event set bPausa, so a Finalizar handler only clears a pause it
	/// started itself.
	/// </summary>
	private string aUltimaEnPausar="";
	public string EstadoBase {
		get { return estadoBase; }
		set {
			// Acts only on a change: every listed bool is set false except the one equal to value.
			// For example, going from bIdle to bCorre clears bIdle and sets bCorre. A value
			// outside the list clears them all.
			if (estadoBase != value && Animator) {
				foreach (var estadoAnimator in estadosAnimator) {
					Animator.SetBool(estadoAnimator, estadoAnimator.Equals(value));
				}
			}
			estadoBase = value;
		}
	}
	public bool AnimacionEspecialDisponible {
		get {
			// Uses the state info cached by the last ActualizarAnimacion, so it can lag one update
			// behind the Animator.
			return !Animator || (
				!animatorStateInfo.IsName(aAtaca)
				&&	!Animator.GetBool(bPausa)
			);
		}
	}
	AnimatorStateInfo animatorStateInfo;
	string estadoBase = "";
	private float pausa;
	private int cantHits;
	private bool flipX;
	private bool flipY;

	public float Pausa {
		get { return pausa; }
		set {
			if (Animator) {
				// The bool is only written when the value crosses zero. For example, 0.3 to 0.1
				// leaves it set, while 0.1 to 0 clears it.
				if (pausa > 0 && value <= 0) {
					Animator.SetBool(bPausa, false);
				}else if (pausa <= 0 && value > 0) {
					Animator.SetBool(bPausa, true);
				}
			}
			pausa = value;
		}
	}
	public void Play(string anim) {
		// Resets the numeric pause first. bPausa only clears here if that pause was positive, not
		// when an event set it directly.
		Pausa = 0;
		if (Animator) Animator.Play(anim);
	}



	private void Awake() {
		// Built here rather than at declaration because the names come from serialized fields.
		estadosAnimator = new[]{
			bMuro, bIdle,
			bCae, bCorre,
			bAgacha, bSube,
			bMiraArriba, bBaila,
			bCarga
		};
		ShadowBrawler.AlActualizarAnimaciones.AddListener(ActualizarAnimacion);
		ShadowBrawler.AlIniciarDash.AddListener(AlIniciarDash);
		ShadowBrawler.AlFinalizarDash.AddListener(AlFinalizarDash);
		ShadowBrawler.AlWallJumpear.AddListener(AlWallJump);
		ShadowBrawler.AlAterrizar.AddListener(AlAterrizar);
		ShadowBrawler.AlAtacar.AddListener(AlAtacar);
		ShadowBrawler.AlIniciarEscudar.AddListener(AlIniciarEscudar);
		ShadowBrawler.AlFinalizarEscudar.AddListener(AlFinalizarEscudar);
		ShadowBrawler.AlIniciarAturdimiento.AddListener(AlIniciarAturdimiento);
		ShadowBrawler.AlFinalizarAturdimiento.AddListener(
			AlFinalizarAturdimiento);
		// Catches a stun that was already active before the listener was attached.
		if (ShadowBrawler.Aturdido) AlIniciarAturdimiento();
	}
	private void Update() {
		Animator.SetBool(bColorBlanco, ShadowBrawler.Blanco);
		Animator.SetBool(bColoreado, ShadowBrawler.visibleColoreado);
		Animator.SetBool(bInvertido, ShadowBrawler.visibleInvertido);
	}
	private void LateUpdate() {
		Animator.SetBool(bFlota, ShadowBrawler.animacionFlotando);
		// aDash is checked as a tag here, so every state with that tag gets the rotation.
		if (animatorStateInfo.IsTag(aDash)) {
			FlipX = false;
			if (ShadowBrawler.Velocidad == Vector2.zero) {
				// When standing still, the sprite points along the facing direction. FlipY keeps
				// it upright when it is rotated 180° to face left.
				Animator.transform.right =
					ShadowBrawler.MiraDerecha?
						Vector3.right
					:	Vector3.left;
				FlipY = !ShadowBrawler.MiraDerecha;
			}else {
				// When moving, the sprite's right axis follows the velocity. For example, (-1, 1)
				// rotates it 135°, and because x < 0, FlipY keeps it from rendering upside down.
				Animator.transform.right = ShadowBrawler.Velocidad;
				FlipY = ShadowBrawler.Velocidad.x < 0;
			}
		} else {
			// Outside a dash, facing is done with FlipX and the rotation is reset.
			FlipX = !ShadowBrawler.MiraDerecha;
			FlipY = false;
			Animator.transform.rotation = Quaternion.identity;
		}
	}


	public void ActualizarAnimacion() {
		if (!ShadowBrawler || !Animator) return;
		// Cached for AnimacionEspecialDisponible and for the dash tag check in LateUpdate.
		animatorStateInfo = Animator.GetCurrentAnimatorStateInfo(0);
		// The branches run in priority order: wall grab; then charging (on the ground, or in the
		// air when animacionCargandoAerea is set); then ground states; then rising or falling.
		Animator.SetBool(bMiraDerecha, ShadowBrawler.MiraDerecha);
		// EstadoBase
		if (ShadowBrawler.ColliderAgarrado) {
			EstadoBase = bMuro;
		}else if (ShadowBrawler.cargando && (
			ShadowBrawler.HaySuelo
			 ||	animacionCargandoAerea
		)) {
			// Passes the vertical action direction, as AlAtacar does.
			Animator.SetFloat(
				fAtaque,
				ShadowBrawler.DireccionAccion.y);
			EstadoBase = bCarga;
		}else if (ShadowBrawler.HaySuelo) {
			// On the ground, running beats dancing, which beats the idle family. A null Control
			// counts as no dance and no vertical input.
			if (ShadowBrawler.VelocidadLateralRelativa != 0) {
				EstadoBase = bCorre;
			}else if (ShadowBrawler.Control ? ShadowBrawler.Control.Bailar : false) {
				// The colouring coroutine starts only on entering the dance, not on every update
				// while dancing.
				if (EstadoBase != bBaila && bailarColorea)
					StartCoroutine(ColorearConBaile());
				EstadoBase = bBaila;
			}else{
				// Edges are probed only when standing still without dancing; otherwise enBorde
				// keeps the last probe's result.
				Animator.SetBool(bBorde, enBorde=VerBordes());
				EstadoBase =
					(ShadowBrawler.Control ? ShadowBrawler.Control.Y != 0 : false)?
						ShadowBrawler.Control.Y < 0?
							bAgacha
						:	bMiraArriba
					:	bIdle ;
			}
		}else {
			// In the air, zero vertical speed counts as falling.
			EstadoBase =
				ShadowBrawler.Velocidad.y > 0?
					bSube
				:	bCae;
		}
	}

	/// <summary>
	/// Adds a state to visibleColoreado while the dance input is held, checking Control.Bailar once
	/// per frame, then marks that state interrupted.
	/// </summary>
	IEnumerator ColorearConBaile() {
		var coloreadoBailando = new MivoroEstado("bailando");
		ShadowBrawler.visibleColoreado += coloreadoBailando;
		while (ShadowBrawler.Control.Bailar) yield return null;
		coloreadoBailando.Interrumpido = true;
	}

	private bool VerBordes() {
		// A radius of zero or less disables edge detection.
		if (radioSensorBordes <= 0) return false;
		if (!ShadowBrawler.HaySuelo) return false;
		// The drop depth allowed before it counts as an edge. For example, a 45° MaximoAnguloSuelo
		// and a radius of 0.5 give tan(45°)·0.5 = 0.5.
		float maxAltura =
			Mathf.Tan(Mathf.Deg2Rad * Platformer.MaximoAnguloSuelo)
			 * radioSensorBordes;
		// Starts at the bottom of the bounds; x is moved to the centre before each cast.
		var raycastStart = (Vector2)Platformer.Bounds.min;
		// Only the facing side is checked, and only when no wall is already known on that side.
		if (
			!Platformer.HayParedDerecha
			 && ShadowBrawler.MiraDerecha
		) {
			raycastStart.x = Platformer.Bounds.center.x;
			// The first cast looks for a wall within the radius at foot height; a wall means no
			// edge.
			cantHits = Physics2D.Raycast(
				raycastStart,
				Vector2.right,
				Platformer.filtroParedDer,
				hits,
				radioSensorBordes);
			if (cantHits == 0) {
				raycastStart.x = Platformer.Bounds.center.x
					+ radioSensorBordes;

				// Then casts down from a point one radius ahead; no floor within maxAltura means
				// an edge.
				cantHits = Physics2D.Raycast(
					raycastStart,
					Vector2.down,
					Platformer.filtroPiso,
					hits,
					maxAltura);
				if (cantHits == 0) return true;
			}
		}
		if (
			!Platformer.HayParedIzquierda
			 && !ShadowBrawler.MiraDerecha
		) {
			raycastStart.x = Platformer.Bounds.center.x;
			// The same two casts, mirrored to the left.
			cantHits = Physics2D.Raycast(
				raycastStart,
				Vector2.left,
				Platformer.filtroParedIzq,
				hits,
				radioSensorBordes);
			if (cantHits == 0) {
				raycastStart.x = Platformer.Bounds.center.x
					- radioSensorBordes;

				cantHits = Physics2D.Raycast(
					raycastStart,
					Vector2.down,
					Platformer.filtroPiso,
					hits,
					maxAltura);
				if (cantHits == 0) return true;
			}
		}
		return false;
	}

	public void AlAtacar() {
		// fAtaque is set before the attack state is played.
		Animator.SetFloat(fAtaque, ShadowBrawler.DireccionAccion.y);
		Play(aAtaca);
	}

	public void AlIniciarEscudar() {
		// The pause bool is set directly rather than through Pausa, and the state name is recorded
		// for AlFinalizarEscudar.
		Play(aEscudo);
		aUltimaEnPausar = aEscudo;
		Animator.SetBool(bPausa, true);
	}

	public void AlFinalizarEscudar() {
		// Leaves the pause alone if a later dash or stun has taken it over.
		if (aUltimaEnPausar.Equals(aEscudo) && Animator)
			Animator.SetBool(bPausa, false);
	}

	public void AlWallJump() {
		// Skipped while attacking or paused, so the landing and wall-jump states never cut those
		// off.
		if (AnimacionEspecialDisponible) Play(aWallJump);
	}

	public void AlAterrizar() {
		if (AnimacionEspecialDisponible) Play(aAterriza);
	}

	public void AlIniciarDash() {
		Play(aDash);
		aUltimaEnPausar = aDash;
		Animator.SetBool(bPausa, true);
	}

	public void AlFinalizarDash() {
		// Same ownership check as AlFinalizarEscudar.
		if (aUltimaEnPausar.Equals(aDash)) Animator.SetBool(bPausa, false);
	}

	public void AlIniciarAturdimiento() {
		Play(aAturdido);
		aUltimaEnPausar = aAturdido;
		Animator.SetBool(bPausa, true);
	}

	public void AlFinalizarAturdimiento() {
		if (aUltimaEnPausar.Equals(aAturdido)) Animator.SetBool(bPausa, false);
	}
}
