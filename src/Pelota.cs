/*
 * Makes a ball that a ShadowBrawler picks up by attacking it or, when SeAgarraTocando is set, by
 * touching it. While carried, the ball turns off its physics simulation, follows the carrier in
 * LateUpdate and takes on the carrier's color. Holding attack charges a throw, and the carrier's
 * death also drops and launches the ball. The shared estadoTengoBocha state is added to the
 * carrier's state sets on pickup and interrupted on drop, and a cooldown stops the last carrier
 * from picking the ball up again straight away.
 */
using UnityEngine;
public class Pelota : MonoBehaviour
{
	public bool BloqueaAtaque = true;

	public bool Arrojable = true;

	private Rigidbody2D rigid;

	private Atacable atacable;

	public ShadowBrawler Portador { get; private set; }

	/// <summary>
	/// The most recent carrier, which Agarrar refuses until ChanguiVolverAgarrar clears it after
	/// CooldownVolverAgarrar seconds.
	/// </summary>
	private ShadowBrawler portadorAnterior;

	public float TiempoCargaLanzamiento = 0.75f;

	public float VelocidadLanzamiento = 4f;

	public float VelocidadMatado = 4f;

	public float CooldownVolverAgarrar = 0.5f;

	public bool SeAgarraTocando;

	public Sprite SpriteAgarrado;

	public Sprite SpriteSuelto;

	public Material MaterialAgarrado;

	public Material MaterialSuelto;

	private ParticleSystem partSys;

	private ParticleSystem.MainModule partSysMain;

	private ParticleSystem.EmissionModule partSysEmisor;

	private ParticleSystem.MinMaxGradient colorSuelto;

	private float emisorOverTime;

	private float emisorOverDistance;

	public float DuracionLerpPosicion = 0.5f;

	public bool PortadorVisible = true;

	private SpriteRenderer spriteRenderer;

	public VfxBasico vfxCargaLanzamiento;

	private float cargaLanzamiento;

	private float lerpPosicion;

	public SpriteCarga iconoCarga;

	private float carga;

	private bool cargando;

	/// <summary>
	/// Returns -1 while nobody carries the ball.
	/// </summary>
	public int Equipo
	{
		get
		{
			if (!Portador)
			{
				return -1;
			}
			return Portador.Equipo;
		}
	}

	private MivoroEstado estadoTengoBocha;

	private bool rigidDinamico;

	private bool agarrado;

	public Vector3 Position => base.transform.position;

	private void Awake()
	{
		// Replaces the prefab reference with a child instance, so later code changes the copy that
		// moves with the ball.
		iconoCarga = Object.Instantiate(iconoCarga, base.transform.position, Quaternion.identity, base.transform);
		iconoCarga.Visible = false;
		rigid = GetComponent<Rigidbody2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		if (SpriteSuelto)
		{
			spriteRenderer.sprite = SpriteSuelto;
		}
		if (MaterialSuelto)
		{
			spriteRenderer.sharedMaterial = MaterialSuelto;
		}
		partSys = GetComponent<ParticleSystem>();
		if (partSys)
		{
			partSysMain = partSys.main;
			partSysEmisor = partSys.emission;
			// Saves the loose-state color and emission rates so Soltar and Agarrar can swap
			// between them. Emission over time starts at zero because the ball starts loose.
			colorSuelto = partSysMain.startColor;
			emisorOverTime = partSysEmisor.rateOverTimeMultiplier;
			emisorOverDistance = partSysEmisor.rateOverDistanceMultiplier;
			partSysEmisor.rateOverTimeMultiplier = 0f;
		}
		if (rigid)
		{
			// Remembers whether the body was dynamic, so Soltar only turns off isKinematic for
			// bodies that were dynamic to begin with.
			rigidDinamico = !rigid.isKinematic;
		}
		ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
		atacable = GetComponent<Atacable>();
		if (!atacable)
		{
			atacable = base.gameObject.AddComponent<Atacable>();
		}
		atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
	}

	private void OnDestroy()
	{
		ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
	}

	private void OnDisable()
	{
		// enabled is false only when this component itself was disabled, not when its GameObject
		// is deactivated, so only that case drops the ball.
		if (agarrado && !base.enabled)
		{
			Soltar();
		}
		if (rigid)
		{
			rigid.simulated = false;
		}
	}

	private void OnEnable()
	{
		if (rigid)
		{
			rigid.simulated = true;
			rigid.velocity = Vector3.zero;
		}
	}

	private System.Collections.IEnumerator ChanguiVolverAgarrar(ShadowBrawler soltar)
	{
		portadorAnterior = soltar;
		yield return new WaitForSeconds(CooldownVolverAgarrar);
		// The equality check stops an older cooldown from clearing a newer carrier. For example,
		// if A drops, B grabs and then B drops, A's coroutine finds B and leaves it.
		if (portadorAnterior == soltar)
		{
			portadorAnterior = null;
		}
	}

	public float RealentizaCaida = 0.95f;

	private void LateUpdate()
	{
		if (Portador)
		{
			if (lerpPosicion < 1f)
			{
				// Uses unscaled time, so with a duration of 0.5 the ball catches up after half a
				// real second even when the game is paused. After that it snaps to the carrier
				// each frame.
				lerpPosicion += Time.unscaledDeltaTime / DuracionLerpPosicion;
				base.transform.position = Vector3.Lerp(base.transform.position, Portador.Position, lerpPosicion);
			}
			else
			{
				base.transform.position = Portador.Position;
			}
			// The default tint follows the carrier's Blanco flag, and the carrier's own Color wins
			// while visibleColoreado holds.
			Color c = (Portador.Blanco ? PaletasDeColores.Luz : PaletasDeColores.Oscuridad);
			if (Portador.visibleColoreado)
			{
				c = Portador.Color;
			}
			if (spriteRenderer)
			{
				spriteRenderer.color = c;
			}
			if (partSys)
			{
				partSysMain.startColor = new ParticleSystem.MinMaxGradient(c);
			}
		}
		else if (agarrado)
		{
			// The carrier became null, for example because it was destroyed, while the ball still
			// counts as held.
			Soltar();
		}
	}

	private void Update()
	{
		// Each frame that Atacar reads true starts another CargandoLanzamiento coroutine.
		if (Portador && Arrojable && Portador.Control && Portador.Control.Atacar)
		{
			StartCoroutine(CargandoLanzamiento(Portador));
		}
	}

	private System.Collections.IEnumerator CargandoLanzamiento(ShadowBrawler gp)
	{
		carga = 0f;
		cargando = true;
		// Waits one frame before showing the icon and adding the charge states to the carrier.
		yield return null;
		if (Portador)
		{
			if (iconoCarga)
			{
				iconoCarga.Visible = true;
				iconoCarga.Color = Portador.Color;
			}
			Portador.visibleInvertido += estadoTengoBocha;
			if (desactivaMovimiento)
			{
				Portador.movimientoDesactivado += estadoTengoBocha;
			}
		}
		while (Portador)
		{
			// Slows an airborne carrier a little each frame. At 0.95, about 60 frames leave
			// roughly 5% of the original speed.
			if (RealentizaCaida > 0f && !Portador.HaySuelo)
			{
				Portador.Velocidad *= RealentizaCaida;
			}
			// The effect spawns on the frame the charge first reaches TiempoCargaLanzamiento.
			if (carga <= TiempoCargaLanzamiento)
			{
				carga += Time.deltaTime;
				if (iconoCarga)
				{
					iconoCarga.Carga = carga / TiempoCargaLanzamiento;
				}
				if (carga >= TiempoCargaLanzamiento && vfxCargaLanzamiento)
				{
					Instanciador.Instantiate(vfxCargaLanzamiento, base.transform.position, vfxCargaLanzamiento.transform.rotation, Portador.Color);
				}
			}
			if (iconoCarga)
			{
				iconoCarga.transform.right = Portador.DireccionAccion;
			}
			if (Portador.Control && Portador.Control.AtacarReleased)
			{
				Portador.visibleInvertido -= estadoTengoBocha;
				if (desactivaMovimiento)
				{
					Portador.movimientoDesactivado -= estadoTengoBocha;
				}
				cargando = false;
				// With a full charge, the velocity is set before Soltar turns the simulation back
				// on, so the ball leaves at VelocidadMatado along the aim.
				if (carga >= TiempoCargaLanzamiento)
				{
					if (rigid)
					{
						rigid.velocity = Portador.DireccionAccion * VelocidadMatado;
					}
					if (iconoCarga)
					{
						iconoCarga.Visible = false;
					}
					Soltar();
				}
				else
				{
					// On a short release the carrier keeps the ball, and the icon keeps filling
					// briefly before it hides.
					StartCoroutine(fingirCarga(tiempoCargaFalsa, carga));
				}
				break;
			}
			yield return null;
		}
		// Reached when the carrier is lost mid-charge, so the icon still needs hiding here.
		if (cargando)
		{
			cargando = false;
			if (iconoCarga)
			{
				iconoCarga.Visible = false;
			}
		}
	}

	public float tiempoCargaFalsa = 0.25f;

	public bool desactivaMovimiento = true;

	/// <summary>
	/// When the carrier dies, the ball is dropped and launched along the killing attack's
	/// direction.
	/// </summary>
	private void AlReportarMuerte(Ataque at, ShadowBrawler muerto)
	{
		if (muerto == Portador)
		{
			Soltar();
			if (rigid)
			{
				rigid.velocity = at.Direccion * VelocidadMatado;
			}
		}
	}

	private System.Collections.IEnumerator fingirCarga(float tiempo, float c)
	{
		if (iconoCarga)
		{
			float t = 0f;
			float carga = c;
			// Stops early if a new charge starts, and leaves the icon visible for that charge.
			while (t < tiempo && !cargando)
			{
				t += Time.deltaTime;
				carga += Time.deltaTime;
				iconoCarga.Carga = carga / TiempoCargaLanzamiento;
				yield return null;
			}
			if (!cargando)
			{
				iconoCarga.Visible = false;
			}
		}
	}

	public void Soltar()
	{
		if (rigid)
		{
			rigid.simulated = true;
		}
		if (Portador)
		{
			// Started before Portador is cleared, because the cooldown needs the current carrier.
			StartCoroutine(ChanguiVolverAgarrar(Portador));
		}
		if (SpriteSuelto)
		{
			spriteRenderer.sprite = SpriteSuelto;
		}
		if (MaterialSuelto)
		{
			spriteRenderer.sharedMaterial = MaterialSuelto;
		}
		Portador = null;
		agarrado = false;
		spriteRenderer.color = PaletasDeColores.Luz;
		lerpPosicion = 0f;
		if (estadoTengoBocha != null)
		{
			// Marks the state that was added to the carrier as interrupted. The next pickup
			// creates a fresh one.
			estadoTengoBocha.Interrumpido = true;
			estadoTengoBocha = null;
		}
		if (partSys)
		{
			partSysMain.startColor = colorSuelto;
			// A loose ball emits particles per distance moved, and a carried ball emits per unit
			// of time.
			partSysEmisor.rateOverTimeMultiplier = 0f;
			partSysEmisor.rateOverDistanceMultiplier = emisorOverDistance;
		}
		if (rigidDinamico)
		{
			rigid.isKinematic = false;
		}
	}

	private void Agarrar(ShadowBrawler gp)
	{
		if (gp == portadorAnterior)
		{
			return;
		}
		// Sets Portador and agarrado together, with agarrado taking the truth value of the Unity
		// object.
		agarrado = (Portador = gp);
		if (SpriteAgarrado)
		{
			spriteRenderer.sprite = SpriteAgarrado;
		}
		if (MaterialAgarrado)
		{
			spriteRenderer.sharedMaterial = MaterialAgarrado;
		}
		if (BloqueaAtaque)
		{
			estadoTengoBocha = new MivoroEstado("Tengo Pelota");
			if (PortadorVisible)
			{
				Portador.visibleColoreado += estadoTengoBocha;
			}
			Portador.ataqueDesactivado += estadoTengoBocha;
		}
		if (partSys)
		{
			partSysEmisor.rateOverTimeMultiplier = emisorOverTime;
			partSysEmisor.rateOverDistanceMultiplier = 0f;
		}
		if (rigid)
		{
			rigid.simulated = false;
		}
	}

	private void AlRecibirAtaque(Ataque at)
	{
		// Only a loose, enabled ball reacts, and only to attacks that have an attacking brawler.
		if (enabled && !Portador && at.ShadowBrawler)
		{
			Agarrar(at.ShadowBrawler);
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		Tocar(collision);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		Tocar(collision.collider);
	}

	private void Tocar(Collider2D collider)
	{
		// Touch pickup needs SeAgarraTocando and a collider that has a ShadowBrawler component.
		if (enabled && SeAgarraTocando && !Portador)
		{
			ShadowBrawler component = collider.GetComponent<ShadowBrawler>();
			if (component)
			{
				Agarrar(component);
			}
		}
	}
}
