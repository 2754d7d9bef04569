/*
 * Drives a bot that slides along a direction, bounces off colliders and, while dangerous, hits the
 * Atacable objects it overlaps through a disabled dummy Ataque component it adds to itself. Awake
 * records original colors, sizes buffers, creates the dummy and subscribes to this object's own
 * hit event; Start sets the first direction. Each Update counts down the activation or stun timer,
 * eases velActual, casts ahead to move or bounce, then resolves overlaps. Being struck redirects
 * it, tints it with the striker's color and can speed it up; being blocked by a target stuns it
 * until the timer reactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GloBot : PersonajeGenerico
{
    public float radioDeHit = 0.3f; //Para armar la máscara de impulso en la recepción de golpes
	public float velocidadBase = 1f;
	public float velocidadColoreadoMult = 1.5f;
	public float velocidadDormido = .01f;
    RaycastHit2D[] rayHits = new RaycastHit2D[1]; //funcione como sonda de movimiento al preparar

	public bool direccionInicialRandom = true; //arranca en una dirección random o mirando a la derecha
	public float tiempoActivacionAutomatica = 1; //si no hay ataques que lo peguen, se activa solo
	public float tiempoDeStun = 1;
	public float duracionCambioVel = 1;
	public float grosorPielRebote = 0.05f;
	public bool interrumpirCambiaDireccion = true; //cambiar el sentido horizontal o sólo el vertical al interrumpir
	public bool escudarColorea = true; //cuando te escuda el pretendiente toma su color

	public VfxBasico vfxActivo;

	public ContactFilter2D rebotaContra;
	public LayerMask cargadaChocaCon;

	float activacionAutomatica;
	/// <summary>
	/// Returns null when unassigned or when the effect is not in a loaded scene, as with a prefab
	/// asset.
	/// </summary>
	VfxBasico VfxActivo
	{
		get
		{
			if (!vfxActivo)
				return null;
			if (vfxActivo.gameObject.scene.rootCount  == 0)
				return null;
			return vfxActivo;
		}
	}
	/// <summary>
	/// Danger is a negative timer: true stores -1, false stores tiempoDeStun, which Update counts
	/// down until it plays animacionPreparar and stores -1. A timer of exactly 0 is neither
	/// dangerous nor counting, so a tiempoActivacionAutomatica of 0 leaves the bot idle until
	/// struck.
	/// </summary>
	public bool Peligroso
	{
		get => ActivacionAutomatica < 0;
		set => ActivacionAutomatica = value ? -1 : tiempoDeStun;
	}
	float ActivacionAutomatica
	{
		get => activacionAutomatica;
		set => activacionAutomatica = value;
	}

	/// <summary>
	/// Size of the overlaps buffer; contacts beyond this count in one frame are not resolved.
	/// </summary>
	public int cantidadOverlapPorFrame = 32;
	[AnimatorStateString]
	public string animacionActivo;
	int animacionActivoHash;
	[AnimatorStateString]
	public string animacionPreparar;
	[AnimatorStateString]
	public string animacionStun;

	[AudioString]
	public string audioChocaPared;
	[AudioString]
	public string audioActiva;

	Dictionary<ColorAgrupado, Color> coloresOriginales = new Dictionary<ColorAgrupado, Color>();

	Animator animator;
	public Animator MyAnimator
	{
		get {
				if (!animator)
					return animator = GetComponent<Animator>();
				return animator;
			}
	}

	List<Atacable> ataIgnorados = new List<Atacable>();

	public float tiempoIgnoraColider = 1;

	Collider2D collider;
	Collider2D Collider { get 
		{
				if (!collider)
					return collider = GetComponentInChildren<Collider2D>();
				return collider;
		}
	}
	SpriteRenderer sprite;
	SpriteRenderer Sprite { get { if (sprite == null) { sprite = GetComponent<SpriteRenderer>(); } return sprite; } }

	[System.Serializable]
	class AtaqueGloBotDummy : Ataque {
		public Vector2 direccion;

		public override Vector2 Direccion => direccion;

		public override IEnumerator Start()
		{
			yield return null;
		}
		/// <summary>
		/// Sets the target before running the base attack, so one call hits exactly the given
		/// Atacable.
		/// </summary>
		public void AplicarAtaque( Atacable at)
		{
			atacableAhora = at;
			AplicarAtaque();
		}

		public override bool Interrumpido
		{
			set => interrumpido = value;
			get => interrumpido;
		}

		protected override void IgnorarJugador(Jugador j)
		{
			StartCoroutine(IgnorarJugadorCorut(j));
		}
		/// <summary>
		/// Each player is skipped for 0.75 s; the Contains checks prevent duplicates and a second
		/// removal.
		/// </summary>
		IEnumerator IgnorarJugadorCorut(Jugador j)
		{
			if (j && !jugadoresIgnorados.Contains(j))
				jugadoresIgnorados.Add(j);
			yield return new WaitForSeconds(0.75f);
			if (j && jugadoresIgnorados.Contains(j))
				jugadoresIgnorados.Remove(j);
		}
	}

	Jugador jugador;
	public Color Color
	{
		get
		{
			if (!jugador)
				return PaletasDeColores.Oficialista;
			return jugador.Color;
		}
	}
	Collider2D[] overlaps;
	int overlapsCount;
	int rayHitsCount;

	public bool unSoloEje = true; //rebota solo en el eje mira a la derecha (flechas)
	Vector2 rightOriginal;            //en lugar de 360 grados de dirección libre (fuegos artificiales).

	public Vector2 Direccion
	{
		get => direccion;
		// In single-axis mode the value is snapped to ±rightOriginal by its rounded projection.
		// Example with rightOriginal (1,0): (0.8,0.6) gives dot 0.8, rounds to 1, result (1,0);
		// (0.3,0.95) rounds to 0, so the current direction is reversed instead.
		set
		{
			if (unSoloEje)
			{
				dirHorizontal = Mathf.RoundToInt(Vector3.Dot(value, rightOriginal));
				if (dirHorizontal == 0)
				{
					value = -direccion;
				}
				else
				{
					value = rightOriginal * dirHorizontal;
				}
			}
			if (ataque)
				ataque.direccion = value;
			direccion = value;
		}
	}

	Vector2 direccion;
	int dirHorizontal;
	GloBot.AtaqueGloBotDummy ataque;

	private void Awake()
	{
		// Allocated once so OverlapCollider does not allocate each frame.
		overlaps = new Collider2D[cantidadOverlapPorFrame];
		animacionActivoHash = Animator.StringToHash(animacionActivo);
		foreach (ColorAgrupado col in gameObject.GetComponentsInChildren<ColorAgrupado>())
		{
			coloresOriginales.Add(col, col.Color);
		}
		if (vfxActivo)
		{
			// A prefab asset is replaced by an instance parented to this bot.
			if (vfxActivo.gameObject.scene.rootCount == 0)
				vfxActivo = Instantiate(vfxActivo, transform);
			if (!vfxActivo.gameObject.activeSelf)
				vfxActivo.gameObject.SetActive(true);
		}
		// Without a configured mask, bouncing uses solid and passable layers.
		if (!rebotaContra.useLayerMask)
		{
			rebotaContra.useLayerMask = true;
			rebotaContra.layerMask = ConfiguracionShadowBrawlers.LayerMaskSolidos | ConfiguracionShadowBrawlers.LayerMaskPasables;
		}
		ataque = gameObject.AddComponent<AtaqueGloBotDummy>();
		ataque.enabled = false;
		ActivacionAutomatica = tiempoActivacionAutomatica;
		// Saved after the default mask is applied so Colorear can restore it.
		rebotaOrig = rebotaContra.layerMask;
		// Uses the Atacable property, which adds the component if missing.
		Atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
		ataque.AlSerBloqueado.AddListener(AlSerBloqueado);
	}
	Atacable atacable;
	private Atacable Atacable
	{
		get
		{
			if (atacable == null)
			{
				atacable = GetComponent<Atacable>();
			}
			if (atacable == null)
			{
				atacable = gameObject.AddComponent<Atacable>();
			}
			return atacable;
		}
	}

	private void Start()
	{
		foreach (KeyValuePair<ColorAgrupado, Color> col in coloresOriginales)
		{
			col.Key.Color = col.Value;
		}
		// Must be recorded before the first Direccion set, since the setter projects onto it.
		rightOriginal = transform.right;
		if (unSoloEje)
		{
			Direccion = transform.right;
			// The getter returns direccion, so this flips it and the setter snaps it to
			// -rightOriginal.
			if (direccionInicialRandom)
				Direccion *= Random.value > 0.5f ? 1 : -1;
		}
		else
			Direccion = direccionInicialRandom ? Random.insideUnitCircle.normalized : (Vector2) transform.right;
		if (VfxActivo)
			VfxActivo.Color = Color;
	}

	private void Update()
	{
		//activa el bichitoo
		if (ActivacionAutomatica > 0)
		{
			ActivacionAutomatica -= Time.deltaTime;
			if (ActivacionAutomatica <= 0)
			{
				MyAnimator.Play(animacionPreparar);
				if (!string.IsNullOrEmpty(audioActiva))
					AudioPool.Play(audioActiva, transform.position);
				ActivacionAutomatica = -1;
			}
		}

		ControlVelocidad();
		// Above 1 speed scales linearly; below it blends from the sleeping speed. Example:
		// velActual 0.5, base 1, dormido 0.01 gives 0.505; velActual 1.5 gives 1.5.
		var speed = velActual >= 1 ? velocidadBase * velActual : Mathf.Lerp( velocidadDormido, velocidadBase ,velActual );
		if (speed > 0)
		{
			// Sweeps the collider this frame's distance; only the nearest hit is kept.
			rayHitsCount = Collider.Cast(Direccion, rebotaContra, rayHits, speed * Time.deltaTime);
			if (rayHitsCount > 0)
			{
				// Stops short of the wall by the skin, reflects and plays the wall sound; the rest
				// of this frame's movement is dropped.
				if (rayHits[0].distance > 0)
				{
					transform.Translate(Direccion * (rayHits[0].distance - grosorPielRebote), Space.World);
					Direccion = Vector2.Reflect(Direccion, rayHits[0].normal);
					AudioPool.Play(audioChocaPared);
				}
				else
				{
					// Already touching: uses the field filled when Collider was read for the Cast,
					// reflects on the separation normal and pushes out by the separation plus a
					// skin step.
					var distance = collider.Distance(rayHits[0].collider);
					Direccion = Vector2.Reflect(Direccion, distance.normal);
					transform.Translate(distance.normal * distance.distance + Direccion * grosorPielRebote, Space.World);
				}
			}
			else
			{
				transform.Translate(Direccion * speed * Time.deltaTime, Space.World);
			}
		}
		if (Peligroso)
		{
			// Hits are applied only while the active animation state is playing.
			if (MyAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == animacionActivoHash)
			{
				overlapsCount = Collider.OverlapCollider(ConfiguracionShadowBrawlers.FiltroAtacables, overlaps);
				for (int i = 0; i < overlapsCount; i++)
				{
					ResolverContacto(overlaps[i]);
				}
			}
		}
		// Clears any interruption left by contacts so the next frame starts fresh.
		if (Peligroso)
		{
			ataque.Interrumpido = false;
		}
	}

	void AlSerBloqueado(HabilidadProteccion prot)
	{
		if (escudarColorea && prot.Creador != null)
		{
			StartCoroutine(Colorear(prot.Creador, duracionColorJugador));
		}
	}
	void AlRecibirAtaque(Ataque at)
	{
		// The same Ataque is ignored for 1 s, so repeated events from one swing redirect only
		// once.
		if (!ataquesIgnorados.Contains(at))
		{
			StartCoroutine(IgnorarAtaque(at));
			ataque.Creador = null;
			Direccion = at.Direccion;
			// Hands the dummy attack back to the striker, with no creator set yet.
			at.AlRecibirAtaque(ataque);
			Collider.enabled = true;
			ataque.Interrumpido = false;
			if (at.ShadowBrawler)
				StartCoroutine(Colorear(at.ShadowBrawler, duracionColorJugador));
		}
	}

	public float duracionColorJugador = 0;

	List<Ataque> ataquesIgnorados = new List<Ataque>();

	IEnumerator Colorear(ShadowBrawler nuevoCreador, float duracionDominio)
	{
		ataque.Creador = nuevoCreador;
		foreach (KeyValuePair<ColorAgrupado, Color> col in coloresOriginales)
		{
			col.Key.Color = nuevoCreador.Color;
		}
		tiempoColor = duracionDominio;
		Peligroso = true;
		MyAnimator.Play(animacionActivo);
		if (ataqueAceleraDeGolpe)
			velActual = velocidadColoreadoMult;
		// Only the first call runs the countdown; later calls while colored reset tiempoColor,
		// creator and tint, extending the running loop. With a duration of 0 or less the swapped
		// mask and colored state stay in place.
		if (!coloreado)
		{
			coloreado = true;
			rebotaContra.layerMask = cargadaChocaCon;
			if (tiempoColor > 0)
			{
				while (tiempoColor > 0)
				{
					tiempoColor -= Time.deltaTime;
					yield return null;
				}
				rebotaContra.layerMask = rebotaOrig;
				coloreado = false;
				ataque.Creador = null;
				foreach (KeyValuePair<ColorAgrupado, Color> col in coloresOriginales)
				{
					col.Key.Color = col.Value;
				}
			}
		}
	}
	float tiempoColor;
	bool coloreado;
	LayerMask rebotaOrig;
	public bool ataqueAceleraDeGolpe;
	public bool bloqueoFrenaDeGolpe;

	/// <summary>
	/// hay coliciona la caja, hay que ver si es el personaje o qué
	/// </summary>
	private void ResolverContacto(Collider2D otro)
	{
		// Colliders carrying an Ataque are not hit.
		if (otro.GetComponent<Ataque>())
		{
			return;//esquiva ataques
		}
		var col = otro.GetComponentInChildren<Atacable>();
		if(col && !ataIgnorados.Contains(col))
		{
			IgnorarAtacable(col);
			// Points the hit from this bot's Position toward the target.
			ataque.direccion = otro.transform.position - Position;
			ataque.AplicarAtaque(col);
			Collider.enabled = true;
			// An interrupted hit stops danger, starting the stun timer, and may reverse and halt
			// the bot.
			if (ataque.Interrumpido)
			{
				Peligroso = false;
				if (interrumpirCambiaDireccion)
					Direccion = -Direccion;
				MyAnimator.Play(animacionStun);
				if (bloqueoFrenaDeGolpe)
				{
					velActual = 0;
				}
			}
		}
		ataque.Interrumpido = false;
	}
	void IgnorarAtacable(Atacable col)
	{
		StartCoroutine(IgnorarAtacableCorut(col));
	}
	/// <summary>
	/// Each target is skipped for tiempoIgnoraColider seconds after being hit.
	/// </summary>
	IEnumerator IgnorarAtacableCorut(Atacable col)
	{
		ataIgnorados.Add(col);
		yield return new WaitForSeconds(tiempoIgnoraColider);
		ataIgnorados.Remove(col);
	}
	IEnumerator IgnorarAtaque(Ataque a)
	{
		ataquesIgnorados.Add(a);
		yield return new WaitForSeconds(1f);
		ataquesIgnorados.Remove(a);
	}
	float velActual;
	/// <summary>
	/// Moves velActual at 1/duracionCambioVel per second: toward velocidadColoreadoMult when
	/// colored, toward 1 when only dangerous, down to 0 otherwise. Example with duration 1: 0 to 1
	/// takes 1 s, 1 to 1.5 takes 0.5 s. A duration of 0 or less jumps directly.
	/// </summary>
	void ControlVelocidad()
	{
		if (Peligroso)
		{
			if (coloreado)
			{
				if (velActual != velocidadColoreadoMult)
				{
					if (duracionCambioVel > 0)
					{
						velActual = Mathf.MoveTowards(velActual, velocidadColoreadoMult, Time.deltaTime / duracionCambioVel);
					}
					else
						velActual = velocidadColoreadoMult;
				}
			}
			else
			{
				if (velActual != 1)
				{
					if (duracionCambioVel > 0)
					{
						velActual = Mathf.MoveTowards(velActual, 1, Time.deltaTime / duracionCambioVel);
					}
					else
						velActual = 1;
				}
			}
		}
		else
		{
			if (velActual > 0)
			{
				if (duracionCambioVel > 0 )
				{
					velActual -= Time.deltaTime / duracionCambioVel;
					if (velActual < 0)
					{
						velActual = 0;
					}
				}
				else
				{
					velActual = 0;
				}
			}
		}
	}

}
