/*
 * Drives a flying eye enemy that patrols, notices targets, chases them and attacks, all on top of
 * a physics body. Awake and Start cache components, spawn the charge indicators and vision light,
 * and subscribe to attention, sight and hit events. Update turns the view and keeps or drops the
 * tracked target; FixedUpdate picks a heading (route following and wall avoidance, or chasing),
 * then blends in Perlin noise and steers the Rigidbody2D velocity. Attack coroutines share the
 * `atacando` flag so only one charge runs at a time, and any stun cuts charges short and blocks
 * steering until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class OjoVolador : PersonajeGenerico
{
    private Quaternion _rot90 = Quaternion.Euler(0, 0, 0);

    /// <summary>
    /// Buffer for OverlapCircle in DireccionAlejaPared; at most five nearby colliders are
    /// considered per step.
    /// </summary>
    private Collider2D[] overlaps = new Collider2D[5];
    public float AceleracionFuerte = 90;
    public float AceleracionSuave = 30;
    public float velocidadLinealMaxima = 30;
    public float velocidadLinealMaximaAtacando = 30;
    [Tooltip("Distancia del bot para evitar paredes")]
    public float RadioEvade = 0.35f;
    [Tooltip("Noise en el movimiento para que no vaya en linea recta")]
    public float FactorNoise = 0.1f;
    [Tooltip("Noise en el movimiento para que no vaya en linea recta")]
    public float FrecuenciaNoise = 0.1f;
    public float TiempoParaCambiarAnguloRandomNoise = 10;
    [Tooltip("Tiempo que tarda en preparar un ataque")]
    public float TiempoCargaAtaque = 0.6f;
    [Tooltip("Tiempo que tarda en recuperarse de un ataque para comenzar el siguiente")]
    public float EnfriamientoAtaque = 0.5f;
    public float EnfriamientoSecundario = 0.5f;
    public float TiempoCargaSecundario = 0.5f;

    public float ExtraDuracionStun = 1;
    public float DuracionStunAtacado = 0.125f;
    public float factorEmpujeGolpeado = 0.5f;
    public float rangoDeAtaque = 0.45f;
    public float rangoCercaDeInteres = 0.3f;

    public float rangoVelocidadFlip = 0.5f;
    public float tiempoOverrideFlip = 1f;
    [Tooltip("El ojo debería seguir una ruta de nodos?")]
    public bool sigueRuta;
    [Tooltip("Define si al llegar al siguiente nodo, debería decidir si cambia de direccion random")]
    public bool dirRandom;
    [Tooltip("Chance cambiar direccion cuando decide")]
    public float chanceCambiarDir = .25f;
    [Tooltip("Deberia decidir cada cierto tiempo?")]
    public bool decidirPorTiempo;
    [Tooltip("Tiempo entre decisiones")]
    public float tiempoDecision;
    /// <summary>
    /// Countdown used by Decidir; it is reloaded with tiempoDecision plus or minus
    /// variacionTiempoDecision.
    /// </summary>
    private float tiempoDecisionActual = 0;
    [Tooltip("Variacion en el tiempo de decision")]
    public float variacionTiempoDecision;
    [Tooltip("Nodos de la ruta, debe tener al menos 2 para que funcione")]
    public Vector2[] nodosRuta;
    /// <summary>
    /// Time spent patrolling without reaching a node; once above tiempoReset, DireccionNodos snaps
    /// the destination back onto the route.
    /// </summary>
    private float tiempoResetactual = 0;
    [Tooltip("Si esta fuera de la ruta, cuanto tarda en intentar corregir")]
    public float tiempoReset = 5;
    /// <summary>
    /// Arrival radius for a route node; compared squared (0.04) in ElegirDestino.
    /// </summary>
    private float distanciaDeNodos = 0.2f;
    [Tooltip("Como hace el loop de la ruta")]
    public ModoLoop modoLoop;
    /// <summary>
    /// Current walking direction along nodosRuta; ElegirDestino, Decidir and PuntoCercanoRuta all
    /// flip or read it.
    /// </summary>
    private bool adelante = true;
    public Vector2 puntoExpresion;
    [Tooltip("Qué objetos debería considerar como evadibles")]
    public ContactFilter2D EvadirEsto;
    public Luz2D PrefabVision;
    public SpriteCarga spriteCargaAtaque;
    public Animator spriteCargaSecundario;
    [AnimatorVariable("spriteCargaSecundario")]
    public string animVarCargaVelocidad;
    [AnimatorStateString("spriteCargaSecundario")]
    public string animStateCargaSecundaria;
    public string animClipNombreParaDuracion;
    public Color ColorTranquilo => ConfiguracionShadowBrawlers.ColorTranquiloEnemigos;
    public Color ColorAtento => ConfiguracionShadowBrawlers.ColorAtentoEnemigos;
    public Color ColorAlerta => ConfiguracionShadowBrawlers.ColorAlertaEnemigos;
    public Color ColorRecarga => ConfiguracionShadowBrawlers.ColorTranquiloEnemigos;
    public Color ColorBase => ConfiguracionShadowBrawlers.ColorAtentoEnemigos;
    public Color ColorAtaca => ConfiguracionShadowBrawlers.ColorAlertaEnemigos;

    private Vector2 direccionBuscada;
    private Ataque ultimoAtaqueRecibido;
    private Luz2D luz;
    [AudioString]
    public string audioAtento;
    [AudioString]
    public string audioAlerta;
    public Atencion Atencion
    {
        get
        {
            if (!atencion)
                atencion = GetComponent<Atencion>();
            return atencion;
        }
    }
    private Animator Anim
    {
        get
        {
            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }
            return anim;
        }
    }

    public LayerMask layersIgnorados;
    public Ataque PrefabAtaque;
    public Ataque PrefabAtaquePre;
    [Tooltip("Tipo de mirada: \nHorizontal: Mira hacia izquierda o derecha\nVelocidad: Mira hacia donde esá yendo\nObjetivo: Mira hacia donde quiere ir\nVertical: Mira hacia arriba o hacia abajo")]
    public TipoMirada mirada;
    public float velocidadMira;
    public float velocidadMiraAlerta;

    [AudioString]
    public string sonidoVerAlgo;
    [AudioString]
    public string sonidoAtacar;
    [AudioString]
    public string sonidoCalmarse;
    [AudioString]
    public string sonidoAlertarse;
    #region RefComponente
    private Atencion atencion;

    private Atacable atacable;
    private Rigidbody2D rigid;
    private Visor visor;
    private SpriteCarga spriteCargaAtaqueRuntime;
    private Animator spriteCargaSecundarioRuntime;
    #endregion

    #region VariablesInternas
    private int cantOverlaps;

    private float randomAngleOffset;
    private Vector2 randomNoisePos;
    private Vector2 velocidadBuscada;
    private Ataque ataqueActual;
    private Visible objetoDeInteres;
    private Vector2 puntoDeInteres;
    #endregion
    #region WrapVariablesInterna
    public Animator expAlertaAnim;
    [AnimatorVariable("expAlertaAnim")]
    public string expVariableEstado;
    [AnimatorVariable("expAlertaAnim")]
    public string expVariableCambiar;
    [AnimatorVariable]
    public string animVarFlipeado;
    [AnimatorVariable]
    public string animVarIdleIn;
    [AnimatorVariable]
    public string animVarEstado;
    [AnimatorVariable]
    public string animVarAturdido;
    public VfxBasico vfxRecibirAtaque;
    private Animator anim;
    private bool atacando;
    private Vector3 escalaSpriteVision;
    private SpriteRenderer sprite;
    private bool investigando;
    private bool aturdido;
    private float aperturaVisorOriginal;
    private float distanciaVisorOriginal;
    private float velocidadCargaSecundarioAnim;
    private int nivelAnterior;
    private bool lastAtacando;
    private bool lastFlipCheck;
    private float tiempoFlipActual;
    private bool flip;
    private float direccionVisor;
    private int nodoActual;
    private Vector2 destinoActual;

    /// <summary>
    /// Every write is mirrored into Atencion.BloquearDescarga, so the flag and the attention
    /// component never disagree.
    /// </summary>
    private bool Investigando { get => investigando; set { investigando = value; Atencion.BloquearDescarga = investigando; } }
    public Visible ObjetoDeInteres
    {
        get => objetoDeInteres;
        // Seeing something clears investigation, plays the sighting sound only when nothing was
        // tracked before, and feeds the attention level. Losing a target while at least attentive
        // starts investigating toward the last puntoDeInteres, which AlVerAlgo kept updated.
        set
        {
            if (value != null)
            {
                Investigando = false;
                if (objetoDeInteres == null)
                    AudioPool.Play(sonidoVerAlgo);
                Atencion.VerAlgo(value.Pj);
            }
            else
            {
                if (objetoDeInteres != null && Atencion.Nivel >= 1)
                {
                    Investigando = true;
                }
                Atencion.Desinteres();
            }
            objetoDeInteres = value;
        }
    }
    public override bool Aturdido => AturdidoInterno;

    public override Vector2 Velocidad
    {
        get
        {
            if (!rigid)
                return Vector2.zero;
            return rigid.velocity;
        }
        set
        {
            if (rigid)
            {
                rigid.velocity = value;
            }
        }
    }
    /// <summary>
    /// Uses the attacking top speed while alert or investigating and not yet within range of the
    /// point of interest, and also while stunned; otherwise the patrol top speed.
    /// </summary>
    public float VelocidadLinealMaxima => ((Atencion.Nivel == 2 || Investigando) && !CercaDeInteres) || Aturdido ? velocidadLinealMaximaAtacando : velocidadLinealMaxima;
    /// <summary>
    /// Compares squared distances to avoid a square root: at alert level the radius is
    /// rangoDeAtaque (0.45, so 0.2025), otherwise rangoCercaDeInteres (0.3, so 0.09).
    /// </summary>
    public bool CercaDeInteres => Vector2.SqrMagnitude((Vector2)transform.position - puntoDeInteres) < (Atencion.Nivel == 2 ? rangoDeAtaque * rangoDeAtaque : rangoCercaDeInteres * rangoCercaDeInteres);
    public bool AturdidoInterno
    {
        get => aturdido;
        set
        {
            // Leaving the stunned state also fires the idle trigger so the animator restarts from
            // idle.
            aturdido = value;
            if (Anim)
            {
                Anim.SetBool(animVarAturdido, value);
                if (!value)
                    Anim.SetTrigger(animVarIdleIn);
            }
        }
    }
    #endregion
    #region Propiedad
    #endregion


    void Awake()
    {
        atencion = GetComponent<Atencion>();
        sprite = GetComponent<SpriteRenderer>();
        rigid = GetComponent<Rigidbody2D>();
        visor = GetComponent<Visor>();
        atacable = GetComponent<Atacable>();
        // Two or fewer nodes cannot form a useful loop, so ping-pong is forced.
        if (nodosRuta.Length <= 2)
            modoLoop = ModoLoop.PingPong;

        if (spriteCargaAtaque)
        {
            // The indicator is spawned as a child so it follows the eye and starts hidden until
            // Carga shows it.
            spriteCargaAtaqueRuntime = Instantiate(spriteCargaAtaque, transform.position, Quaternion.identity, transform);
            spriteCargaAtaqueRuntime.Visible = false;
            spriteCargaAtaqueRuntime.Color = PaletasDeColores.Oficialista;
        }
        if (spriteCargaSecundario)
        {
            spriteCargaSecundarioRuntime = Instantiate(spriteCargaSecundario, transform.position, Quaternion.identity, transform);
            spriteCargaSecundarioRuntime.gameObject.SetActive(false);
            velocidadCargaSecundarioAnim = 0;
            var rac = spriteCargaSecundarioRuntime.runtimeAnimatorController;
            for (int i = 0; i < rac.animationClips.Length; i++)
            {
                if (rac.animationClips[i].name == animClipNombreParaDuracion)
                {
                    velocidadCargaSecundarioAnim = rac.animationClips[i].length;
                    break;
                }
            }
            // Turns the clip length into a playback speed that makes the clip last
            // TiempoCargaSecundario: a 1 s clip with a 0.5 s charge gives 1 / (0.5 / 1) = 2. If no
            // clip name matches, the length stays 0, 0.5 / 0 is infinity and the speed ends up 0.
            velocidadCargaSecundarioAnim = 1 / (TiempoCargaSecundario / velocidadCargaSecundarioAnim);
        }
        atencion.AlCambiarNivelAtencion.AddListener(AlCambiarAtencion);
        if (sigueRuta && nodosRuta.Length > 1)
        {
            // Starts the patrol at the closest point of the route, which also sets nodoActual.
            destinoActual = PuntoCercanoRuta();
            if (dirRandom && decidirPorTiempo)
                tiempoDecisionActual = tiempoDecision + Random.Range(-variacionTiempoDecision, variacionTiempoDecision);
        }
        // Marks every collider as used by the effector added below, whose collider mask is set to
        // the layers in EvadirEsto.
        foreach (var c in GetComponents<Collider2D>())
            c.usedByEffector = true;
        var ped = GetComponent<PlatformEffector2D>();
        if (!ped)
            ped = gameObject.AddComponent<PlatformEffector2D>();
        ped.useOneWay = false;
        ped.useColliderMask = true;
        ped.colliderMask = EvadirEsto.layerMask.value;
    }
    void Start()
    {
        if (PrefabVision)
        {
            luz = Instantiate(PrefabVision, visor.Origen, visor.Rotacion * _rot90, transform);
            luz.Angulo = visor.Apertura;
            luz.Layer = visor.mascara.layerMask;
            // Light color and sorting order follow the attention level at spawn: each level lowers
            // sortingOrder by one below the prefab's.
            luz.color = Atencion.Nivel == 2 ? ColorAlerta : Atencion.Nivel == 1 ? ColorAtento : ColorTranquilo;
            luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            if (visor.Distancia > 0)
                luz.Radio = visor.Distancia;
            // Saved so AturdidoCorut can hand the original cone back to the visor after a stun.
            aperturaVisorOriginal = visor.Apertura;
            distanciaVisorOriginal = visor.Distancia;
        }
        visor.OffsetOjo = rigid.centerOfMass;
        visor.AlVerAlgo.AddListener(AlVerAlgo);
        StartCoroutine(CambiarAnguloRandomNoise());
        // A random offset up to 100 units from the origin so each eye samples its own region of
        // the Perlin noise in Acelera.
        randomNoisePos = Random.insideUnitCircle * 100f;
        // Initial heading is a random unit direction scaled by the current top speed.
        direccionBuscada = Random.insideUnitCircle.normalized * VelocidadLinealMaxima;
        if (atacable)
        {
            atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
        }
    }

    private IEnumerator CambiarAnguloRandomNoise()
    {
        // Picks a new angle offset, waits in unscaled time, then starts a fresh copy of itself, so
        // the offset changes every TiempoParaCambiarAnguloRandomNoise seconds for the life of the
        // object.
        randomAngleOffset = Random.value * 360;
        yield return new WaitForSecondsRealtime(TiempoParaCambiarAnguloRandomNoise);
        StartCoroutine(CambiarAnguloRandomNoise());
    }

    /// <summary>
    /// Called by the attention component on each level change; updates both animators, plays rise
    /// or calm sounds by comparing with nivelAnterior, and recolors and re-sorts the light. Level 2
    /// is alert, 1 attentive, 0 calm.
    /// </summary>
    public void AlCambiarAtencion(int nivel)
    {
        if (expAlertaAnim)
        {
            expAlertaAnim.SetInteger(expVariableEstado, nivel);
            expAlertaAnim.SetTrigger(expVariableCambiar);
        }
        if (Anim)
        {
            Anim.SetInteger(animVarEstado, nivel);
            Anim.SetTrigger(animVarIdleIn);
        }

        if (nivel == 2)
        {
            if (nivelAnterior < nivel)
                AudioPool.Play(sonidoAlertarse);
            if (luz)
            {
                luz.color = ColorAlerta;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }

            if (ObjetoDeInteres)
                AudioPool.Play(audioAlerta, transform.position);
            nivelAnterior = nivel;
        }
        else if (nivel == 1)
        {
            if (nivelAnterior > nivel)
                AudioPool.Play(sonidoCalmarse);
            else if (nivelAnterior < nivel)
                AudioPool.Play(sonidoAlertarse);
            if (luz)
            {
                luz.color = ColorAtento;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
            AudioPool.Play(audioAtento, transform.position);
            nivelAnterior = nivel;
        }
        else if (nivel == 0)
        {
            if (nivelAnterior > nivel)
                AudioPool.Play(sonidoCalmarse);
            if (luz)
            {
                luz.color = ColorTranquilo;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
        }
    }
    /// <summary>
    /// Returns at once if another charge is running; the flag stays set through charge and
    /// cooldown. When the target is out of sight but attention is still alert afterwards, the
    /// secondary attack is chained.
    /// </summary>
    private IEnumerator PrepararAtaque()
    {
        if (atacando)
            yield break;
        atacando = true;
        // Charging ends early if a stun starts; in that case the attack and its cooldown are
        // skipped.
        yield return StartCoroutine(CargaAtaque(TiempoCargaAtaque));
        if (!Aturdido)
        {
            // Aims from the body's center of mass toward the last known point of interest.
            Atacar(puntoDeInteres - rigid.worldCenterOfMass);
            yield return new WaitForSeconds(EnfriamientoAtaque);
        }
        atacando = false;
        if (Atencion.Nivel == 2 && !ObjetoDeInteres)
            StartCoroutine(PrepararSecundario());
    }

    private IEnumerator PrepararSecundario()
    {
        if (atacando)
            yield break;
        atacando = true;
        yield return StartCoroutine(CargaSecundario());
        if (!Aturdido)
        {
            ActivarSecundario();
            yield return new WaitForSeconds(EnfriamientoSecundario);
        }
        atacando = false;
    }

    /// <summary>
    /// The main charge shows the SpriteCarga indicator and keeps it pointed at the target.
    /// </summary>
    private IEnumerator CargaAtaque(float dur) => Carga(dur, spriteCargaAtaqueRuntime, true);
    private IEnumerator CargaSecundario()
    {
        float t = 0;
        if (spriteCargaSecundarioRuntime)
        {
            spriteCargaSecundarioRuntime.gameObject.SetActive(true);
            spriteCargaSecundarioRuntime.Play(animStateCargaSecundaria);
            spriteCargaSecundarioRuntime.SetFloat(animVarCargaVelocidad, velocidadCargaSecundarioAnim);
        }
        // Waits frame by frame until the charge time elapses or a stun interrupts it; the
        // indicator is hidden either way.
        while (t < TiempoCargaSecundario && !Aturdido)
        {
            yield return null;
            t += Time.deltaTime;
        }
        if (spriteCargaSecundarioRuntime)
        {
            spriteCargaSecundarioRuntime.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Progress goes 0 to 1 as t / duracion, e.g. 0.3 s into a 0.6 s charge shows 0.5. The
    /// indicator is rotated toward puntoDeInteres, with an extra 180 degrees while flipped.
    /// </summary>
    private IEnumerator Carga(float duracion, SpriteCarga carga, bool direccionado)
    {
        float t = 0;
        if (carga)
            carga.Visible = true;
        while (t < duracion && !Aturdido)
        {
            if (carga)
            {
                carga.Carga = t / duracion;
                if (direccionado)
                    carga.transform.rotation = Mivoro.QuaternionEuler((puntoDeInteres - (Vector2)transform.position).Rotate(Flip ? 180 : 0));
            }
            yield return null;
            t += Time.deltaTime;
        }
        if (carga)
            carga.Visible = false;
    }
    /// <summary>
    /// Entry point for visor sightings and per-frame refreshes: stores the target and its position,
    /// and starts an attack only when alert, idle and already in range.
    /// </summary>
    public void AlVerAlgo(Visible visible)
    {
        ObjetoDeInteres = visible;
        puntoDeInteres = ObjetoDeInteres.transform.position;
        if (!atacando)
        {
            if (Atencion.Nivel == 2)
            {
                if (CercaDeInteres)
                    StartCoroutine(PrepararAtaque());
            }
        }
    }

    void Update()
    {
        // Turns the view before checking visibility, so the check uses this frame's direction.
        Mirar();
        if (ObjetoDeInteres != null)
        {
            // A tracked target stays tracked only while the visor still sees it; otherwise it is
            // dropped, which may start an investigation via the setter.
            if (visor.EsVisible(ObjetoDeInteres))
            {
                AlVerAlgo(ObjetoDeInteres);
            }
            else
            {
                ObjetoDeInteres = null;
            }
        }
        else
        {
            visor.Vigilar();
        }
        // The light keeps matching the visor's cone, which stuns and attention may change at
        // runtime.
        if (luz && visor.Distancia >= 0)
        {
            luz.Radio = visor.Distancia;
        }
        if (luz)
            luz.Angulo = visor.Apertura;
    }
    public void AlRecibirAtaque(Ataque at)
    {
        // Ignores friendly attacks and repeated reports of the same attack instance, so one attack
        // hitting over several frames counts once.
        if (Jugador.MismoEquipo(at, this))
            return;
        if (ultimoAtaqueRecibido == at)
            return;
        ultimoAtaqueRecibido = at;
        // Marks the attack as interrupted when it lands on this eye.
        at.Interrumpido = true;
        if (!Aturdido)
            Aturdir(DuracionStunAtacado - ExtraDuracionStun);
        if (Atencion.Nivel <= 0)
        {
            Atencion.Nivel = 1;
            // A calm eye jumps straight to attentive with its charge at the midpoint between
            // thresholds, e.g. thresholds 1 and 3 give 1 + (3 - 1) / 2 = 2, and investigates where
            // the attacker stood.
            Atencion.Carga = Atencion.UmbralAtento + (Atencion.UmbralAlerta - Atencion.UmbralAtento) / 2;
            if (at.Creador)
            {
                Investigando = true;
                puntoDeInteres = at.Creador.Position;
            }
        }
        if (vfxRecibirAtaque)
            Instanciador.Instantiate(vfxRecibirAtaque, transform.position, Mivoro.QuaternionRandom2D);
        // StartCoroutine runs the stun up to its first yield right away, so velocity was just
        // zeroed and Aturdido is true; the knockback impulse therefore scales with the attacking
        // top speed.
        rigid.AddForce(at.Direccion * VelocidadLinealMaxima * factorEmpujeGolpeado, ForceMode2D.Impulse);
    }
    public void Atacar(Vector2 dir)
    {
        AudioPool.Play(sonidoAtacar);
        // The attack is parented to the eye, placed at its center of mass and turned toward dir,
        // with an extra 180 degrees while flipped.
        ataqueActual = Instantiate(PrefabAtaque, rigid.worldCenterOfMass, Mivoro.QuaternionEuler(dir.Rotate(Flip ? 180 : 0)), transform);
        var filtro = ataqueActual.FiltroAtacable;
        // Clears the bits of layersIgnorados from the attack's target mask; the struct is copied,
        // edited and written back.
        filtro.layerMask &= ~layersIgnorados;
        ataqueActual.FiltroAtacable = filtro;
        ataqueActual.Creador = this;
    }
    public void ActivarSecundario()
    {
        // The secondary attack is spawned in world space, unparented and unrotated, at the eye's
        // position.
        var ataqueActual = Instantiate(PrefabAtaquePre, transform.position, Quaternion.identity);
        var filtro = ataqueActual.FiltroAtacable;
        filtro.layerMask &= ~layersIgnorados;
        ataqueActual.FiltroAtacable = filtro;
        ataqueActual.Creador = this;
    }

    /// <summary>
    /// Decidir runs even while stunned, so timed route reversals keep counting; steering and facing
    /// stop until the stun ends.
    /// </summary>
    void FixedUpdate()
    {
        Decidir();
        if (Aturdido)
            return;
        // Chases while an attack coroutine runs, while a target is seen at attentive level or
        // above, or while investigating; the route timeout is reset so patrol resumes cleanly.
        if (atacando || ((ObjetoDeInteres && Atencion.Nivel >= 1) || Investigando))
        {
            DireccionAtaca();
            Acelera();
            tiempoResetactual = 0;
        }
        else
        {
            // Route steering comes first so DireccionAlejaPared can then blend in or override the
            // wall normal.
            if (sigueRuta && nodosRuta.Length > 1)
                DireccionNodos();
            DireccionAlejaPared();
            Acelera();
        }
        // Right after an attack ends with no target, patrol resumes from the nearest point of the
        // route.
        if (!atacando && lastAtacando && !ObjetoDeInteres && sigueRuta && nodosRuta.Length > 1)
            destinoActual = PuntoCercanoRuta();

        if (atacando)
        {
            // During attacks the view points at the target regardless of the configured mirada
            // mode.
            direccionVisor = Vector2.SignedAngle(Vector2.right, puntoDeInteres - (Vector2)transform.position);
        }
        else
        {
            switch (mirada)
            {
                case TipoMirada.Velocidad:
                    direccionVisor = Vector2.SignedAngle(Vector2.right, rigid.velocity);
                    break;
                case TipoMirada.Objetivo:
                    direccionVisor = Vector2.SignedAngle(Vector2.right, destinoActual - (Vector2)transform.position);
                    break;
                case TipoMirada.Horizontal:
                    direccionVisor = rigid.velocity.x < 0 ? 180 : 0;
                    break;
                case TipoMirada.Vertical:
                    direccionVisor = rigid.velocity.y < 0 ? -90 : 90;
                    break;
                default:
                    break;
            }
        }
        lastAtacando = atacando;
        // Facing follows horizontal velocity immediately when its speed exceeds
        // rangoVelocidadFlip; slower motion must keep the same sign for tiempoOverrideFlip seconds
        // before it flips, which stops jitter near zero speed.
        if (Mathf.Abs(rigid.velocity.x) > rangoVelocidadFlip)
            Flip = rigid.velocity.x < 0;
        else
        {
            if ((rigid.velocity.x < 0) == lastFlipCheck)
            {
                tiempoFlipActual += Time.deltaTime;
            }
            else
            {
                tiempoFlipActual = 0;
            }
            lastFlipCheck = rigid.velocity.x < 0;
            if (tiempoFlipActual >= tiempoOverrideFlip)
                Flip = lastFlipCheck;
        }
    }

    public bool Flip { get => flip; private set { flip = value; if (Anim) Anim.SetBool(animVarFlipeado, value); } }

    /// <summary>
    /// Turns the visor toward direccionVisor at velocidadMira degrees per second, or
    /// velocidadMiraAlerta while attacking; a speed of zero or less snaps instantly. The light is
    /// rotated from the visor's rotation.
    /// </summary>
    private void Mirar()
    {
        if (luz)
            luz.transform.rotation = visor.Rotacion * _rot90;
        if (atacando)
        {
            if (velocidadMiraAlerta <= 0)
            {
                visor.Direccion = direccionVisor;
            }
            else
            {
                visor.Direccion = Mathf.MoveTowardsAngle(visor.Direccion, direccionVisor, velocidadMiraAlerta * Time.deltaTime);
            }
        }
        else
        {
            if (velocidadMira <= 0)
            {
                visor.Direccion = direccionVisor;
            }
            else
            {
                visor.Direccion = Mathf.MoveTowardsAngle(visor.Direccion, direccionVisor, velocidadMira * Time.deltaTime);
            }
        }
    }
    public void DireccionAlejaPared()
    {
        // Only colliders matching EvadirEsto inside RadioEvade of the center of mass count, up to
        // the buffer size.
        cantOverlaps = Physics2D.OverlapCircle(rigid.worldCenterOfMass, RadioEvade, this.EvadirEsto, overlaps);
        if (cantOverlaps > 0)
        {
            var d = rigid.Distance(overlaps[0]);
            var d1 = d;
            // Finds the nearest overlap by ColliderDistance2D distance; index 0 always seeds the
            // choice.
            for (int i = 0; i < cantOverlaps; i++)
            {
                if (i > 0)
                {
                    d1 = rigid.Distance(overlaps[i]);
                }
                if (d1.distance < d.distance || i == 0)
                    d = d1;
            }
            if (sigueRuta && nodosRuta.Length > 1)
            {
                // On a route the wall normal is added to the route heading and renormalized,
                // bending the path instead of replacing it.
                direccionBuscada += d.normal;
                direccionBuscada.Normalize();
            }
            else
            {
                direccionBuscada = d.normal;
            }
            // A distance of zero or less means the colliders already overlap, and the direction is
            // reversed.
            if (d.distance <= 0)
                direccionBuscada *= -1;
        }
    }
    public void DireccionAtaca()
    {
        // Refreshes the target while visible; otherwise, when investigating and close enough to
        // the remembered point, stops investigating and attacks if alert or fires the secondary if
        // only attentive.
        if (ObjetoDeInteres && visor.EsVisible(ObjetoDeInteres))
        {
            AlVerAlgo(ObjetoDeInteres);
        }
        else if (Investigando)
        {
            float rangoParaInvestigar = (Atencion.Nivel == 2 ? rangoDeAtaque : rangoCercaDeInteres);
            if (Vector2.SqrMagnitude((Vector2)transform.position - puntoDeInteres) <= rangoParaInvestigar * rangoParaInvestigar)
            {
                Investigando = false;
                if (Atencion.Nivel >= 2)
                    StartCoroutine(PrepararAtaque());
                else
                    StartCoroutine(PrepararSecundario());
            }
        }
        direccionBuscada = (puntoDeInteres - rigid.worldCenterOfMass).normalized;
        // When current velocity is more than 30 degrees off the target direction, it is pulled
        // hard toward velocidadBuscada from the previous Acelera, for a sharper turn.
        if (Vector3.Angle(rigid.velocity, direccionBuscada) > 30)
            rigid.velocity = Vector2.MoveTowards(rigid.velocity, velocidadBuscada, AceleracionFuerte * Time.deltaTime);
    }
    public void Acelera()
    {
        // Samples Perlin noise at the scaled position plus this eye's offset, giving a smoothly
        // varying angle of 0 to 360 degrees plus randomAngleOffset.
        Vector2 posNoise = ((Vector2)transform.position * FrecuenciaNoise) + randomNoisePos;
        velocidadBuscada = Mivoro.Vector2DesdeAngulo(Mathf.PerlinNoise(posNoise.x, posNoise.y) * 360 + randomAngleOffset);
        // Unclamped blend of heading and noise direction: with FactorNoise 0.1 it is 90% heading
        // and 10% noise, scaled to the top speed and then clamped to it.
        velocidadBuscada = Vector2.LerpUnclamped(direccionBuscada, velocidadBuscada, FactorNoise) * VelocidadLinealMaxima;
        if (velocidadBuscada.sqrMagnitude > VelocidadLinealMaxima * VelocidadLinealMaxima)
        {
            velocidadBuscada = velocidadBuscada.normalized * VelocidadLinealMaxima;
        }
        // Strong acceleration while over the speed limit, investigating or alert, soft otherwise;
        // e.g. 30 units/s² over a 0.02 s step moves velocity by at most 0.6.
        rigid.velocity = Vector2.MoveTowards(rigid.velocity, velocidadBuscada, (rigid.velocity.magnitude > VelocidadLinealMaxima || Investigando || Atencion.Nivel == 2 ? AceleracionFuerte : AceleracionSuave) * Time.deltaTime);
    }

    public override void Aturdir(float duracion) => StartCoroutine(AturdidoCorut(duracion));

    /// <summary>
    /// Blinds the visor, unfreezes rotation so the body can tumble, and zeroes velocity; afterwards
    /// rotation is frozen and reset to 0 and the visor gets its original cone back.
    /// </summary>
    private IEnumerator AturdidoCorut(float duracion)
    {
        if (visor)
            visor.CortarVision();
        // ExtraDuracionStun is added to every stun requested through Aturdir.
        duracion += ExtraDuracionStun;
        AturdidoInterno = true;
        rigid.freezeRotation = false;
        rigid.velocity = Vector2.zero;
        yield return new WaitForSeconds(duracion);
        rigid.freezeRotation = true;
        rigid.angularVelocity = rigid.rotation = 0;
        AturdidoInterno = false;
        if (visor)
            visor.RecuperarVision(distanciaVisorOriginal, aperturaVisorOriginal);
    }

    public void DireccionNodos()
    {
        // If no node is reached within tiempoReset seconds, the destination is recomputed from the
        // nearest route point.
        tiempoResetactual += Time.deltaTime;
        if (tiempoResetactual > tiempoReset)
        {
            destinoActual = PuntoCercanoRuta();
            tiempoResetactual = 0;
        }
        ElegirDestino();
        // Heading is the unit vector toward the current destination.
        direccionBuscada = destinoActual - (Vector2)transform.position;
        direccionBuscada.Normalize();
    }

    private void ElegirDestino()
    {
        // Arrival is within distanciaDeNodos; the next node is then chosen and the reset timer
        // cleared.
        if (Vector2.SqrMagnitude((Vector2)transform.position - destinoActual) <= distanciaDeNodos * distanciaDeNodos)
        {
            tiempoResetactual = 0;
            // In random mode the eye keeps going with chance 1 - chanceCambiarDir or reverses
            // otherwise, and the index wraps both ways whatever modoLoop says.
            if (dirRandom)
            {
                if (Random.value > chanceCambiarDir)
                {
                    nodoActual += adelante ? 1 : -1;
                }
                else
                {
                    nodoActual += adelante ? -1 : 1;
                    adelante = !adelante;
                }
                if (nodoActual < 0)
                    nodoActual += nodosRuta.Length;
                tiempoDecisionActual = tiempoDecision + Random.Range(-variacionTiempoDecision, variacionTiempoDecision);
            }
            else
            {
                nodoActual += adelante ? 1 : -1;
                // Loop wraps past either end; PingPong clamps to the end node and reverses, e.g. 4
                // nodes going forward from index 3 gives 4, clamped to 3 with adelante false.
                switch (modoLoop)
                {
                    case ModoLoop.Loop:
                        if (nodoActual < 0)
                            nodoActual += nodosRuta.Length;
                        break;
                    default:
                    case ModoLoop.PingPong:
                        if (nodoActual < 0)
                        {
                            nodoActual = 0;
                            adelante = true;
                        }
                        else if (nodoActual >= nodosRuta.Length)
                        {
                            nodoActual = nodosRuta.Length - 1;
                            adelante = false;
                        }
                        break;
                }
            }
            // Wraps indices that ran past the end in Loop or random mode.
            nodoActual %= nodosRuta.Length;
            destinoActual = nodosRuta[nodoActual];
        }
    }
    private void Decidir()
    {
        if (dirRandom && decidirPorTiempo)
        {
            // When the countdown expires, the timer reloads and with chance chanceCambiarDir the
            // eye turns around and retargets the previous node in its old direction of travel.
            tiempoDecisionActual -= Time.deltaTime;
            if (tiempoDecisionActual <= 0)
            {
                tiempoResetactual = 0;
                tiempoDecisionActual = tiempoDecision + Random.Range(-variacionTiempoDecision, variacionTiempoDecision);
                if (Random.value < chanceCambiarDir)
                {
                    if (adelante)
                    {
                        nodoActual -= 1;
                        if (nodoActual < 0)
                            nodoActual += nodosRuta.Length;
                    }
                    else
                        nodoActual += 1;
                    adelante = !adelante;
                    nodoActual %= nodosRuta.Length;
                    destinoActual = nodosRuta[nodoActual];
                }
            }
        }
    }

    /// <summary>
    /// Projects the position onto every route segment, plus the closing segment from last to first
    /// node in Loop mode, returns the nearest projection and sets nodoActual from that segment's
    /// index.
    /// </summary>
    public Vector3 PuntoCercanoRuta()
    {
        // One entry per segment: Length - 1 open segments, plus the closing one in Loop mode.
        Vector3[] nodosMasCercanos = new Vector3[nodosRuta.Length - (modoLoop == ModoLoop.Loop ? 0 : 1)];

        for (int i = 0; i < nodosRuta.Length - 1; i++)
        {
            nodosMasCercanos[i] = PuntoCercanoLinea(nodosRuta[i], nodosRuta[i + 1], transform.position);
        }

        if (modoLoop == ModoLoop.Loop)
            nodosMasCercanos[nodosMasCercanos.Length - 1] = PuntoCercanoLinea(nodosRuta[0], nodosRuta[nodosRuta.Length - 1], transform.position);
        float mag = float.PositiveInfinity;
        float magcticmp = float.PositiveInfinity;
        int indMag = 0;
        for (int i = 0; i < nodosMasCercanos.Length; i++)
        {
            magcticmp = Vector2.SqrMagnitude(transform.position - nodosMasCercanos[i]);
            // Ties go to the later segment because of the <= comparison.
            if (magcticmp <= mag)
            {
                mag = magcticmp;
                indMag = i;
            }
        }
        // Forward uses the segment's index, backward the index plus one; the result is then
        // wrapped for Loop or clamped with direction reversal for PingPong.
        nodoActual = adelante ? indMag : indMag + 1;
        switch (modoLoop)
        {
            case ModoLoop.Loop:
                if (nodoActual < 0)
                    nodoActual += nodosRuta.Length;
                nodoActual %= nodosRuta.Length;
                break;
            default:
            case ModoLoop.PingPong:
                if (nodoActual < 0)
                {
                    nodoActual = 0;
                    adelante = true;
                }
                else if (nodoActual >= nodosRuta.Length)
                {
                    nodoActual = nodosRuta.Length - 1;
                    adelante = false;
                }
                break;
        }
        return nodosMasCercanos[indMag];
    }
    public static Vector3 PuntoCercanoLinea(Vector2 _lineStartPoint, Vector2 _lineEndPoint, Vector2 _testPoint)
    {
        //Get heading
        Vector2 heading = _testPoint - _lineStartPoint;
        Vector2 TrackDirection = (_lineEndPoint - _lineStartPoint).normalized;
        // Squared segment length, compared with dotP squared so no square root is needed; e.g.
        // from (0,0) to (2,0) with point (1,1) gives dotP 1, 1 < 4, so the result is (1,0).
        float max = Vector2.SqrMagnitude(_lineStartPoint - _lineEndPoint);

        //Do projection from the start point to the end point
        float dotP = Vector2.Dot(TrackDirection, heading);

        //If the closest point is outside the track line bounds, it means the actual closest point is one of the track pointBs.
        //if the closest point is less than 0, it is beyond the LineStartPoint which means LineStartPoint is the closest point.
        if (dotP <= 0)
            return _lineStartPoint;

        //if the closest point is more than length then the linEndPoint is the closest point.
        else if (dotP * dotP >= max)
            return _lineEndPoint;

        //otherwise, calculate the point on the line using the hit distance
        else
        {
            Vector2 onTrack = TrackDirection * dotP;
            return _lineStartPoint + onTrack;
        }
    }

    private enum ExpresionTipo
    {
        Atento,
        Alerta,
        Calmar,
        Atacar,
        AtacarPre,
    }

    /// <summary>
    /// Loop treats the route as closed and wraps indices; PingPong walks back and forth between the
    /// end nodes.
    /// </summary>
    public enum ModoLoop
    {
        Loop,
        PingPong,
    }

    public enum TipoMirada
    {
        Horizontal,
        Velocidad,
        Objetivo,
        Vertical,
    }
}
