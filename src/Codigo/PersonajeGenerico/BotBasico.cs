/*
 * Runs a 2D enemy bot whose behaviour follows the attention level (0, 1 or 2) held by the Atencion
 * component. FixedUpdate drives horizontal motion: below level 2 the bot patrols between
 * LimiteIzquierdo and LimiteDerecho and schedules a turn when it hits a bound or wall, and at
 * level 2 it chases PuntoDeInteres. Update counts down attack cooldowns, rechecks the current
 * target through the Visor and dispatches to UpdateTranquilo, UpdateAtento or UpdateAlerta, which
 * run random patrol decisions, aim the vision cone and launch attacks. The Visor's AlVerAlgo event
 * feeds ObjetoDeInteres and PuntoDeInteres, and Atencion's level-change event updates animators,
 * sounds and the vision light. Hits and stuns run a coroutine that cuts vision and freezes
 * movement and per-level logic until aturdidoTimer runs out, then, after a hit, turns toward the
 * attacker and charges a pre-attack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;

/// <summary>
/// Combinación de GUI mientras (Idle, Atento, Alerta), combinación de GUI completa (Patrullando, Persiguiendo) y cuando está buscando algo.
/// Estados en Pj: (Golpeado / Recibiendo Stun, NORMAL)
/// (Bot) -> Patrullar <-> Atento <-> Alerta.
/// (Bot) -> Buscar, con GUI.
/// </summary> 
public class BotBasico : PersonajeGenerico
{
    private enum ExpresionTipo { Atento, Alerta, Calmar, Atacar, AtacarPre }
    #region config
    /// <summary>
    /// Velocidad de movimiento del bot cuando está patrullando.
    /// </summary>
    public float velocidadMov;
    /// <summary>
    /// Target speed used by FixedUpdate instead of velocidadMov while Atencion.Nivel is 2.
    /// </summary>
    public float velocidadMovAlerta;
    /// <summary>
    /// Qué tan rápido llega a la velocidad de movimiento máxima.
    /// </summary>
    public float aceleracion;
    /// <summary>
    /// Rate toward the target speed at level 2, except when reversing against the current velocity,
    /// where desaceleracion is used instead.
    /// </summary>
    public float aceleracionAlerta;
    /// <summary>
    /// Qué tan rápido frena el bot.
    /// </summary>
    public float desaceleracion;
    /// <summary>
    /// Movement sign, +1 for right and -1 for left; Flip is set true exactly when this is -1, and
    /// the raycasts and target speed use it as their sign.
    /// </summary>
    private int dirMovimiento = 1;
    /// <summary>
    /// Horizontal speed written into rigid.velocity.x every FixedUpdate; setting AturdidoInterno
    /// either way resets it to 0.
    /// </summary>
    private float velocidadActual;
    private bool enMovimiento;
    /// <summary>
    /// Random turns stop once volteadasSeguidas reaches this count, but a turn forced by
    /// CloseToBounds in Decidir still happens.
    /// </summary>
    [Tooltip("Cantidad de voltear que puede hacer seguidas sin moverse primero")] public int volteadasSeguidasMax = 3;
    [Tooltip("Probabilidad de voltear cuando esta parado y decide")] public float chanceVoltearAlParar = 0.5f;
    [Tooltip("Probabilidad de parar cando está andando y decide")] public float chanceParar = 0.5f;
    [Tooltip("Tiempo entre decision y decision, las decision son parar, seguir y voltear")]
    public float tiempoDecision;
    [Tooltip("Variacion del tiempo de decision, para que tarde una cantidad random en volver a decidir")]
    public float variacionTiempoDecision;
    /// <summary>
    /// Seconds accumulated by DecidirCaminar; when it reaches tiempoDecisionSiguiente, Decidir runs
    /// and TiempoDecision draws a new interval. Example: tiempoDecision 2 and variacion 0.5 give a
    /// next interval anywhere in [1.5, 2.5].
    /// </summary>
    private float tiempoDecisionActual;
    private float tiempoDecisionSiguiente;
    /// <summary>
    /// World x limits; OutOfBounds treats x &lt;= LimiteIzquierdo while moving left, or x &gt;
    /// LimiteDerecho while moving right, as out of bounds.
    /// </summary>
    [Tooltip("Coordenada x mínima que va a patrullar el bot")] public float LimiteIzquierdo = -2;
    [Tooltip("Coordenada x máxima que va a patrullar el bot")] public float LimiteDerecho = 2;
    [Tooltip("A que distancia se da cuenta el bot que se va a chocar con una pared para detenerse")]
    public float distanciaRaycastPared = 0.5f;
    [Tooltip("Distancia de la pared a la que va a chequear para no moverse si ya se detuvo a esa distancia")]
    public float chequeoAnchoBorde;
    /// <summary>
    /// The first turn after start neither counts toward volteadasSeguidas nor plays
    /// sonidoVoltearse; once set, this stays true in this class.
    /// </summary>
    private bool volteoAntes;
    private int volteadasSeguidas;
    /// <summary>
    /// El centro de masa del rigidbody, bajarlo normalmente lo hace más estable al bot
    /// </summary>
    [Tooltip("El centro de masa del rigidbody, bajarlo normalmente lo hace más estable al bot")]
    public Vector2 centroDeMasa;
    /// <summary>
    /// El vfx básico que van a usar las expresiones. Las expresiones le aplican un sprite a ese vfx
    /// </summary>
    [Tooltip("El vfx básico que van a usar las expresiones. Las expresiones le aplican un sprite a ese vfx")] public VfxBasico vfxRecibirAtaque;
    private Animator anim;
    /// <summary>
    /// Es el animator para las expresiones (el signo de exclamación) cuando el bot ve algo. No hay un objeto en la escena por defecto, hay que crearlo a mano y referenciar al sistema para que pueda funcionar.
    /// </summary>
    public Animator expAlertaAnim;
    /// <summary>
    /// Parameter names on expAlertaAnim: AlCambiarAtencion sets the integer to the new attention
    /// level and then fires the trigger.
    /// </summary>
    [AnimatorVariable("expAlertaAnim")] public string expVariableEstado;
    [AnimatorVariable("expAlertaAnim")] public string expVariableCambiar;
    [AudioString] public string audioAtento;
    [AudioString] public string audioAlerta;
    [Tooltip("Qué layers cuentan como paredes")] public LayerMask layersParedes;
    #endregion
    #region visor
    /// <summary>
    /// World point the bot aims at, chases at level 2 and attacks; set by AlVerAlgo and, after a
    /// hit, to the attacker's position.
    /// </summary>
    public Vector3 PuntoDeInteres;
    /// <summary>
    /// Instantiated in Start as a child light that copies the Visor's origin, rotation, aperture
    /// and distance; without it luz stays null and all light updates are skipped.
    /// </summary>
    public Luz2D PrefabVision;
    /// <summary>
    /// Visor direction read in Awake; AcomodarMirada clamps around it and the calm and attentive
    /// updates reset the Visor to it.
    /// </summary>
    private float direccionVisionBase;
    /// <summary>
    /// Half-width of the clamp AcomodarMirada applies around direccionVisionBase.
    /// </summary>
    [Range(0, 90), Tooltip("Angulo offset para ajustar el cono de vision al visor de verdad")] public float CorreccionDireccionVision = 45;
    private float direccionVisionOffset;//para que el visor mirara a la izquierda, pero el bot siempre estaba mirando hacia la derecha
    private float angulo;
    #endregion
    #region combat
    /// <summary>
    /// Copy of the slider joint motor; JointMotor2D is a struct, so SaltarCorut changes this copy
    /// and must assign it back to torso.motor.
    /// </summary>
    private JointMotor2D motorTorzo;
    /// <summary>
    /// Fuerza para agacharse del bot
    /// </summary>
    [Tooltip("Fuerza para agacharse del bot")] public float torzoAgacha = 3.7f;
    /// <summary>
    /// Fuerza de salto del bot
    /// </summary>
    [Tooltip("Fuerza de salto del bot")] public float torzoSalta = 600f;
    /// <summary>
    /// These layers are cleared from the FiltroAtacable mask of every attack this bot spawns.
    /// </summary>
    public LayerMask layersIgnorados;
    /// <summary>
    /// Prefab de ataque pre, es el ataque que hace en cuanto ve algo
    /// </summary>
    [Tooltip("Prefab de ataque pre, es el ataque que hace en cuanto ve algo")]
    public Ataque AtaquePrefabPre;
    /// <summary>
    /// AtacarPreCorut sets the remaining cooldown to this plus tiempoCargaPreAtaque, so it counts
    /// from the start of the charge. Example: EnfriamientoPre 2 and carga 0.5 give 2.5 s from
    /// start, 2 s after the attack fires.
    /// </summary>
    public float EnfriamientoPre;
    /// <summary>
    /// Length of the charge loop in AtacarPreCorut; the icon fill is cargado divided by this, and
    /// at 0 the loop is skipped and the attack fires at once.
    /// </summary>
    public float tiempoCargaPreAtaque;
    /// <summary>
    /// Instantiated once in Awake as a child, then shown only while a pre-attack charges.
    /// </summary>
    public SpriteCarga iconoCarga;
    /// <summary>
    /// A new instance is made for each pre-attack and the previous one is disabled.
    /// </summary>
    public VfxBasico arcoMaterializado;
    /// <summary>
    /// Rango de ataque pre
    /// </summary>
    [Tooltip("Rango de ataque pre")] public float rangoDeAtaquePre = 0.45f;
    /// <summary>
    /// Rango minimo para ataque pre, tiene que estar más lejos que esto para poder atacar
    /// </summary>
    [Tooltip("Rango minimo para ataque pre, tiene que estar más lejos que esto para poder atacar")] public float rangoDeAtaquePreMin = 0.45f;
    /// <summary>
    /// Prefab de Ataque
    /// </summary>
    [Tooltip("Prefab de Ataque")] public Ataque AtaquePrefab;
    /// <summary>
    /// Seconds between main attacks, counted down in Update.
    /// </summary>
    public float Enfriamiento;
    /// <summary>
    /// Horizontal distance within which UpdateAlerta stops steering and tries to attack.
    /// </summary>
    public float rangoDeAtaque = 0.45f;
    #endregion
    #region compos
    private Rigidbody2D rigid;
    private Atacable atacable;
    private Visible objetoDeInteres;
    private Visor visor;
    private Atencion atencion;
    private SpriteRenderer spriteRenderer;
    private SliderJoint2D torso;
    /// <summary>
    /// Seconds the vision is cut on each turn through Visor.CortarYRecuperarEnT.
    /// </summary>
    public float tiempoSinVisionAlVoltear = 0.25f;
    #endregion
    #region nonconf
    private SpriteCarga iconoCargaRuntime;
    private VfxBasico arcoMaterializadoRuntime;
    /// <summary>
    /// Counted down in Update; an attack can start only when the value is at or below zero.
    /// </summary>
    private float enfriamientoRestante;
    private float enfriamientoRestantePre;
    /// <summary>
    /// Euler(0, 0, 0) is the identity, so the light's rotation ends up equal to Visor.Rotacion.
    /// </summary>
    private Quaternion _rot90 = Quaternion.Euler(0, 0, 0);
    /// <summary>
    /// Motor torque read in Awake and restored at the end of SaltarCorut.
    /// </summary>
    private float torsoFuerzaBase;
    private Luz2D luz;
    #endregion

    #region sound
    [AudioString] public string sonidoVerAlgo;
    [AudioString] public string sonidoAtacar;
    [AudioString] public string sonidoCalmarse;
    [AudioString] public string sonidoAlertarse;
    [AudioString] public string sonidoComienzaCaminar;
    [AudioString] public string sonidoPaso;
    [AudioString] public string sonidoPasoCorriendo;
    [AudioString] public string sonidoDetenerse;
    [AudioString] public string sonidoPensar;
    [AudioString] public string sonidoVoltearse;
    #endregion

    #region anim
    [AnimatorVariable] public string animVarFlipeado;
    /// <summary>
    /// El animator que anima el Idle de cada estado del Bot.
    /// Float "Velocidad" para el estado Normal
    /// Int "Estado" 0 = Normal, 1 = Atento, 2 = Alerta
    /// </summary>
    [AnimatorVariable] public string animVarIdleIn;
    [AnimatorVariable] public string animVarEstado;
    [AnimatorVariable] public string animVarGolpeado;
    [AnimatorVariable] public string animVarBloqueado;
    [AnimatorVariable] public string animVarAturdido;
    [AnimatorVariable] public string animVarVelocidad;
    [AnimatorVariable] public string animVarEnMovimiento;
    [AnimatorVariable] public string animVarPataleando;
    #endregion
    #region flags
    /// <summary>
    /// nivelAnterior is the last level handled by AlCambiarAtencion and picks the sound and whether
    /// to pre-attack; aturdidoTimer holds the stun seconds left; voltearLuego marks a turn queued
    /// by FixedUpdate for the next Decidir.
    /// </summary>
    private bool pataleando;
    private bool flip;
    private float aperturaVisorOriginal;
    private float distanciaVisorOriginal;
    private bool voltearLuego;
    private float aturdidoTimer;
    private int nivelAnterior;
    private bool aturdido;
    #endregion
    #region prop
    /// <summary>
    /// Looks up the Animator lazily, so it works even before Awake has run.
    /// </summary>
    private Animator Anim
    {
        get
        {
            if (anim == null)
                anim = GetComponent<Animator>();

            return anim;
        }
    }
    /// <summary>
    /// Reads as zero and ignores writes when there is no Rigidbody2D.
    /// </summary>
    public override Vector2 Velocidad { get => rigid ? rigid.velocity : Vector2.zero; set { if (rigid) rigid.velocity = value; } }
    public Visor Visor
    {
        get
        {
            if (!visor)
                visor = GetComponent<Visor>();

            return visor;
        }
    }
    public Atencion Atencion
    {
        get
        {
            if (!atencion)
                atencion = GetComponent<Atencion>();

            return atencion;
        }
    }
    public Color ColorTranquilo => ConfiguracionShadowBrawlers.ColorTranquiloEnemigos;
    public Color ColorAtento => ConfiguracionShadowBrawlers.ColorAtentoEnemigos;
    public Color ColorAlerta => ConfiguracionShadowBrawlers.ColorAlertaEnemigos;
    public bool Pataleando
    {
        get => pataleando;
        set { pataleando = value; if (Anim) Anim.SetBool(animVarPataleando, value); }
    }
    /// <summary>
    /// Animator flags fire only on an actual change, but the sprite, the Visor and the light are
    /// updated on every assignment; this relies on spriteRenderer being set in Awake.
    /// </summary>
    public bool Flip
    {
        get => flip;
        set
        {
            if (flip != value && Anim)
            {
                Anim.SetBool(animVarFlipeado, value);
                Anim.SetTrigger(animVarIdleIn);
            }
            flip = value;
            spriteRenderer.flipX = flip;
            Visor.Flip = flip;

            if (luz)
            {
                luz.transform.position = Visor.Origen;
                luz.transform.rotation = Visor.Rotacion * _rot90;
            }
        }
    }
    /// <summary>
    /// Plays sonidoVerAlgo only when going from null to a value, but calls Atencion.VerAlgo on
    /// every non-null assignment, which Update does each frame while the target stays visible.
    /// </summary>
    public Visible ObjetoDeInteres
    {
        get => objetoDeInteres;
        set
        {
            if (value != null)
            {
                if (objetoDeInteres == null)
                    AudioPool.Play(sonidoVerAlgo);

                Atencion.VerAlgo(value.Pj);
            }
            else
                Atencion.Desinteres();

            objetoDeInteres = value;
        }
    }
    /// <summary>
    /// Any write zeroes velocidadActual, so the bot starts from rest both when a stun begins and
    /// when it ends.
    /// </summary>
    public bool AturdidoInterno
    {
        get => aturdido;
        set
        {
            if (Anim)
                Anim.SetBool(animVarAturdido, value);

            velocidadActual = 0;
            aturdido = value;
        }
    }
    public bool EnMovimiento
    {
        get => enMovimiento;
        set
        {
            if (Anim)
                Anim.SetBool(animVarEnMovimiento, value);

            enMovimiento = value;
        }
    }
    #endregion
    #region events
    /// <summary>
    /// Rigidbody2D and Atencion are used without null checks, so both must be on this object. Each
    /// child collider gets a PlatformEffector2D with useColliderMask set, so those colliders only
    /// collide with layersParedes.
    /// </summary>
    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        rigid = GetComponent<Rigidbody2D>();
        rigid.centerOfMass = centroDeMasa;
        torso = GetComponentInChildren<SliderJoint2D>();
        atacable = GetComponent<Atacable>();
        if (torso)
        {
            motorTorzo = torso.motor;
            torsoFuerzaBase = motorTorzo.maxMotorTorque;
        }

        if (Visor)
        {
            Visor.AlVerAlgo.AddListener(AlVerAlgo);

            // Reads the field because the Visor getter in the check above has already filled it.
            direccionVisionBase = visor.Direccion;
        }
        if (iconoCarga)
        {
            iconoCargaRuntime = Instantiate(iconoCarga, transform.position, Quaternion.identity, transform);
            iconoCargaRuntime.Visible = false;
            iconoCargaRuntime.Color = PaletasDeColores.Oficialista;
        }
        atencion = GetComponent<Atencion>();
        atencion.AlCambiarNivelAtencion.AddListener(AlCambiarAtencion);

        foreach (var c in GetComponentsInChildren<Collider2D>())
        {
            var efector = c.gameObject.GetComponent<PlatformEffector2D>();
            if (!efector)
                efector = c.gameObject.AddComponent<PlatformEffector2D>();

            efector.useOneWay = false;
            efector.useColliderMask = true;
            efector.colliderMask = layersParedes.value;
            c.usedByEffector = true;
        }
    }
    /// <summary>
    /// The light's initial colour follows the starting level, and its sortingOrder drops by one per
    /// level; at level 2 it is the prefab's order minus 2. The original aperture and distance
    /// stored here are what vision is restored to after turns and stuns.
    /// </summary>
    private void Start()
    {
        if (PrefabVision)
        {
            luz = Instantiate(PrefabVision, Visor.Origen, Visor.Rotacion * _rot90, transform);
            luz.Angulo = Visor.Apertura;
            luz.Layer = Visor.mascara.layerMask;
            luz.color = Atencion.Nivel == 2 ? ColorAlerta : Atencion.Nivel == 1 ? ColorAtento : ColorTranquilo;
            luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;

            if (Visor.Distancia > 0)
                luz.Radio = Visor.Distancia;
            aperturaVisorOriginal = Visor.Apertura;
            distanciaVisorOriginal = Visor.Distancia;
        }

        if (atacable)
            atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);


        // Makes a first patrol decision right away and then starts the decision timer.
        Decidir();
        TiempoDecision();
    }
    private void TiempoDecision()
    {
        // Random.Range with floats can return either end of the range.
        tiempoDecisionSiguiente = Random.Range(tiempoDecision - variacionTiempoDecision, tiempoDecision + variacionTiempoDecision);
        tiempoDecisionActual = 0;
    }
    /// <summary>
    /// Decide qué hacer, la decisión no es decidir hacia dónde caminar, es decidir si voltearse, pararse o seguir, si caminar a la derecha o a la izquierda está escrito en el manager 
    /// </summary>
    private void Decidir()
    {
        // While walking, the only choice is whether to stop, and either way the turn streak
        // resets.
        if (EnMovimiento)
        {
            if (Random.value <= chanceParar)
            {
                EnMovimiento = false;
                AudioPool.Play(sonidoDetenerse);
            }
            volteadasSeguidas = 0;
            return;
        }

        // A turn queued by FixedUpdate after hitting a bound always runs before any random choice.
        if (voltearLuego)
        {
            voltearLuego = false;

            dirMovimiento *= -1;
            Flip = dirMovimiento == -1;
            Visor.CortarYRecuperarEnT(tiempoSinVisionAlVoltear, distanciaVisorOriginal, aperturaVisorOriginal);

            if (volteoAntes)
            {
                volteadasSeguidas++;
                AudioPool.Play(sonidoVoltearse);
            }
            else
                volteoAntes = true;

            return;

        }
        // && binds tighter than ||, so this reads (random chance and streak under the max) or
        // close to a bound.
        if (Random.value <= chanceVoltearAlParar && volteadasSeguidas < volteadasSeguidasMax || CloseToBounds())
        {
            // cerca is checked in the old direction, before dirMovimiento is flipped.
            var cerca = CloseToBounds();
            dirMovimiento *= -1;

            // Cancels a turn that would point past a limit. Example: LimiteIzquierdo -2, bot at x
            // = -2.1 facing right and not close to any bound: flipping to -1 makes OutOfBounds
            // true, so the direction returns to +1 and the bot walks right.
            if (OutOfBounds() && !cerca)
            {
                dirMovimiento *= -1;
                EnMovimiento = true;
                AudioPool.Play(sonidoComienzaCaminar);
            }
            else
            {
                Flip = dirMovimiento == -1;
                Visor.CortarYRecuperarEnT(tiempoSinVisionAlVoltear, distanciaVisorOriginal, aperturaVisorOriginal);

                if (volteoAntes)
                {
                    volteadasSeguidas++;
                    AudioPool.Play(sonidoVoltearse);
                }
                else
                    volteoAntes = true;

            }
            return;
        }
        // Reached when no turn was chosen: the bot starts walking in its current direction.
        AudioPool.Play(sonidoComienzaCaminar);

        EnMovimiento = true;
        volteadasSeguidas = 0;
    }
    /// <summary>
    /// Between these two methods, only the normal step plays below level 2 and only the running
    /// step at level 2.
    /// </summary>
    public void PlayPaso()
    {
        if (Atencion.Nivel < 2)
            AudioPool.Play(sonidoPaso);
    }
    public void PlayPasoCorriendo()
    {
        if (Atencion.Nivel >= 2)
            AudioPool.Play(sonidoPasoCorriendo);
    }
    private bool OutOfBounds()
    {
        // True when past a limit while moving outward, or when a wall in layersParedes lies within
        // distanciaRaycastPared ahead.
        if ((transform.position.x > LimiteDerecho && dirMovimiento > 0) || (transform.position.x <= LimiteIzquierdo && dirMovimiento < 0) || Physics2D.Raycast(transform.position, Vector2.right * dirMovimiento, distanciaRaycastPared, layersParedes.value))
            return true;
        return false;
    }
    private bool CloseToBounds()
    {
        // Same test as OutOfBounds, but the limits are moved inward by chequeoAnchoBorde and the
        // ray is that long.
        if ((transform.position.x + chequeoAnchoBorde > LimiteDerecho && dirMovimiento > 0) || (transform.position.x - chequeoAnchoBorde <= LimiteIzquierdo && dirMovimiento < 0) || Physics2D.Raycast(transform.position, Vector2.right * dirMovimiento, chequeoAnchoBorde, layersParedes.value))
            return true;
        return false;
    }
    /// <summary>
    /// Hits from the same team are ignored. Others push the bot along the attack direction,
    /// interrupt the attack and stun for at least 0.5 s. Only the first hit of a stun starts the
    /// coroutine, so later hits just extend the timer and their attacker position is not used.
    /// </summary>
    public void AlRecibirAtaque(Ataque at)
    {
        if (Jugador.MismoEquipo(at, this))
            return;

        rigid.AddForce(at.Direccion * velocidadMov * 3, ForceMode2D.Impulse);
        at.Interrumpido = true;
        aturdidoTimer = Mathf.Max(.5f, aturdidoTimer);

        if (!AturdidoInterno)
        {
            if (Anim)
                Anim.SetTrigger(animVarGolpeado);
            StartCoroutine(AturdidoCorut(true, at.Position));
        }
        if (vfxRecibirAtaque)
            Instanciador.Instantiate(vfxRecibirAtaque, transform.position, Mivoro.QuaternionRandom2D);
    }
    /// <summary>
    /// Aturdir al bot, recibe la duración del stun. El bot se frena, se apaga su visor para no volverse hostil, en el futuro tendrá una animación de recibiendo stun.
    /// </summary>
    public override void Aturdir(float duracion)
    {
        // Pushes the bot backward relative to where it faces: flipped means facing left, so the
        // velocity goes right.
        base.Aturdir(duracion);
        rigid.velocity = (Flip ? 1 : -1) * Vector2.right * velocidadMov * 3;
        // Never shortens a running stun. Example: duracion 2 with ExtraDuracionStun 1 makes at
        // least 3 s.
        aturdidoTimer = Mathf.Max(duracion + ExtraDuracionStun, aturdidoTimer);

        if (!AturdidoInterno)
        {
            if (Anim)
            {
                Anim.SetTrigger(animVarGolpeado);
                Anim.SetTrigger(animVarBloqueado);
            }
            StartCoroutine(AturdidoCorut());
        }
    }
    [Tooltip("El stun dura lo que dura normalmente sumado a esta variable")]
    public float ExtraDuracionStun = 1;
    /// <summary>
    /// Vision stays cut and AturdidoInterno blocks FixedUpdate and the per-level updates while
    /// aturdidoTimer counts down each frame. After a hit, the bot stops, restarts its decision
    /// timer, faces the attacker unless already alert, and raises attention to at least 1.
    /// </summary>
    private IEnumerator AturdidoCorut(bool meAtacaron = false, Vector2 atPos = default)
    {
        Visor.CortarVision();
        AturdidoInterno = true;
        while (aturdidoTimer > 0)
        {
            aturdidoTimer -= Time.deltaTime;
            yield return null;
        }
        AturdidoInterno = false;
        Visor.RecuperarVision(distanciaVisorOriginal, aperturaVisorOriginal);
        if (Anim)
            Anim.SetTrigger(animVarIdleIn);

        if (meAtacaron)
        {
            meAtacaron = false;
            EnMovimiento = false;
            tiempoDecisionActual = 0;
            if (Atencion.Nivel != 2)
                Flip = atPos.x < transform.position.x;
            PuntoDeInteres = atPos;
            Atencion.Nivel = Mathf.Max(Atencion.Nivel, 1);
            // Sets the charge halfway between the two thresholds. Example: UmbralAtento 10 and
            // UmbralAlerta 30 give 20.
            Atencion.Carga = Atencion.UmbralAtento + (Atencion.UmbralAlerta - Atencion.UmbralAtento) / 2;
            AtacarPre(PuntoDeInteres);
            AcomodarMirada();
        }

    }
    /// <summary>
    /// Listener on Atencion.AlCambiarNivelAtencion; it syncs both animators, then plays the sound
    /// and sets the light colour for the new level.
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
            AudioPool.Play(sonidoAlertarse);
            
            if (luz)
            {
                luz.color = ColorAlerta;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
            nivelAnterior = 2;
            tiempoDecisionActual = 0;
        }
        else if (nivel == 1)
        {
            // Rising from 0 plays the alert sound and falling from 2 plays the calm sound; only
            // rising from 0 starts a pre-attack.
            if (nivelAnterior < nivel)
                AudioPool.Play(sonidoAlertarse);
            else if (nivelAnterior > nivel)
                AudioPool.Play(sonidoCalmarse);

            if (nivelAnterior == 0)
                AtacarPre(PuntoDeInteres);

            EnMovimiento = false;
            tiempoDecisionActual = 0;
            if (luz)
            {
                luz.color = ColorAtento;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
            nivelAnterior = 1;
        }
        else if (nivel == 0)
        {
            // Back at level 0, the bot makes a patrol decision at once instead of waiting out the
            // old timer.
            AudioPool.Play(sonidoCalmarse);
            if (luz)
            {
                luz.color = ColorTranquilo;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
            nivelAnterior = 0;
            Decidir();
            TiempoDecision();
        }
    }
    private void Atacar(Vector3 objetivo)
    {
        // Ranged attacks spawn unparented; the others are parented to the bot so they move with
        // it.
        if (enfriamientoRestante <= 0 && AtaquePrefab)
        {
            AudioPool.Play(sonidoAtacar);
            enfriamientoRestante = Enfriamiento;
            var att = Instantiate(AtaquePrefab, transform.position, Quaternion.identity, AtaquePrefab.esDeRango ? null : transform);
            att.Creador = this;
            att.transform.right = objetivo - transform.position;
            var contact = att.FiltroAtacable;
            // The filter is read into a local, the layersIgnorados bits are cleared, and the
            // result is assigned back.
            contact.layerMask &= ~layersIgnorados;
            att.FiltroAtacable = contact;
        }
    }
    /// <summary>
    /// Only one pre-attack can charge at a time, because the coroutine sets enfriamientoRestantePre
    /// before its first yield.
    /// </summary>
    private void AtacarPre(Vector3 objetivo)
    {
        if (AtaquePrefabPre && enfriamientoRestantePre <= 0)
            StartCoroutine(AtacarPreCorut(objetivo));
    }
    /// <summary>
    /// The target is fixed at call time; each frame the arc and charge icon are turned toward it
    /// from the bot's current position, and the attack spawns when the charge ends.
    /// </summary>
    private IEnumerator AtacarPreCorut(Vector3 objetivo)
    {
        enfriamientoRestantePre = EnfriamientoPre + tiempoCargaPreAtaque;
        var cargado = 0f;

        if (arcoMaterializadoRuntime)
            arcoMaterializadoRuntime.enabled = false;

        if (arcoMaterializado)
            arcoMaterializadoRuntime = Instanciador.Instantiate(arcoMaterializado, transform, PaletasDeColores.Oficialista);

        if (iconoCargaRuntime)
            iconoCargaRuntime.Visible = true;

        while (cargado < tiempoCargaPreAtaque)
        {
            cargado += Time.deltaTime;

            if (arcoMaterializadoRuntime)
                arcoMaterializadoRuntime.transform.rotation = Mivoro.QuaternionEuler(objetivo - transform.position);

            if (iconoCargaRuntime)
            {
                iconoCargaRuntime.Carga = cargado / tiempoCargaPreAtaque;
                iconoCargaRuntime.transform.rotation = Mivoro.QuaternionEuler(objetivo - transform.position);
            }

            yield return null;
        }

        if (arcoMaterializadoRuntime)
            arcoMaterializadoRuntime.enabled = false;

        if (iconoCargaRuntime)
            iconoCargaRuntime.Visible = false;

        var att = Instantiate(AtaquePrefabPre, transform.position, Mivoro.QuaternionEuler(objetivo - transform.position), AtaquePrefabPre.esDeRango ? null : transform);
        att.Creador = this;
        var contact = att.FiltroAtacable;
        contact.layerMask &= ~layersIgnorados;
        att.FiltroAtacable = contact;
    }
    /// <summary>
    /// Saltar, por ahora simple, sólo hace que el bot se agache al tocar el suelo y salte al irse al aire, lo que hace que salte de mentira, necesita mejoras.
    /// </summary>
    public void Saltar()
    {
        StartCoroutine(SaltarCorut());
    }
    /// <summary>
    /// Low torque first lets the torso sink to its lower limit, then high torque drives it to the
    /// upper limit, then the base torque is restored; if the torso is destroyed midway, the
    /// coroutine ends.
    /// </summary>
    private IEnumerator SaltarCorut()
    {
        motorTorzo.maxMotorTorque = torzoAgacha;
        if (torso)
            torso.motor = motorTorzo;

        while (torso && torso.limitState != JointLimitState2D.LowerLimit)
            yield return null;

        if (!torso)
            yield break;

        motorTorzo.maxMotorTorque = torzoSalta;
        torso.motor = motorTorzo;

        while (torso && torso.limitState != JointLimitState2D.UpperLimit)
            yield return null;

        if (!torso)
            yield break;

        motorTorzo.maxMotorTorque = torsoFuerzaBase;
        torso.motor = motorTorzo;
    }

    private void FixedUpdate()
    {
        // While stunned, velocidadActual is left alone and the rigidbody keeps the velocity given
        // by the hit or the stun.
        if (AturdidoInterno)
            return;
        #region Movimiento
        if (Atencion.Nivel != 2)
        {
            // Stops the bot and queues a turn; TiempoDecision makes the turn happen after a full
            // decision interval rather than at once.
            if (OutOfBounds() && !voltearLuego)
            {
                EnMovimiento = false;
                AudioPool.Play(sonidoDetenerse);
                voltearLuego = true;
                TiempoDecision();
            }
        }
        else
        {
            // At level 2 the bot always moves toward PuntoDeInteres, and the decision timer is
            // held at zero.
            EnMovimiento = true;
            dirMovimiento = transform.position.x < PuntoDeInteres.x ? 1 : -1;
            Flip = dirMovimiento == -1;
            tiempoDecisionActual = 0;
        }

        if (EnMovimiento)
        {
            // Reversing uses desaceleracion. Example: velocidadActual 2, target -3, desaceleracion
            // 10, step 0.02 s gives 1.8.
            if ((dirMovimiento > 0 && rigid.velocity.x < 0) || (dirMovimiento < 0 && rigid.velocity.x > 0))//Si quiere girar sobre sus patas, tiene que frenar primero
                velocidadActual = Mathf.MoveTowards(velocidadActual, (Atencion.Nivel == 2 ? velocidadMovAlerta : velocidadMov) * dirMovimiento, desaceleracion * Time.deltaTime);
            else
                velocidadActual = Mathf.MoveTowards(velocidadActual, (Atencion.Nivel == 2 ? velocidadMovAlerta : velocidadMov) * dirMovimiento, (Atencion.Nivel == 2 ? aceleracionAlerta : aceleracion) * Time.deltaTime);
        }
        else
        {
            velocidadActual = Mathf.MoveTowards(velocidadActual, 0, desaceleracion * Time.deltaTime);
        }
        if (Anim)
        {
            // When flipped, both branches send -velocidadActual, so the animator gets speed
            // relative to facing. Example: flipped at -2 sends 2, at +1 sends -1.
            if (Flip && velocidadActual > 0)
                Anim.SetFloat(animVarVelocidad, -velocidadActual);
            else
                Anim.SetFloat(animVarVelocidad, Flip ? Mathf.Abs(velocidadActual) : velocidadActual);
        }


        // Only x is overwritten, so gravity and vertical impulses are kept.
        var tmp = rigid.velocity;
        tmp.x = velocidadActual;
        rigid.velocity = tmp;
        #endregion
    }
    private void Update()
    {
        if (enfriamientoRestante > 0)
            enfriamientoRestante -= Time.deltaTime;

        if (enfriamientoRestantePre > 0)
            enfriamientoRestantePre -= Time.deltaTime;

        // Rechecks the current target each frame: if it is still visible, AlVerAlgo refreshes the
        // point; if not, clearing it calls Atencion.Desinteres.
        if (ObjetoDeInteres != null)
        {
            if (visor.EsVisible(ObjetoDeInteres))
                AlVerAlgo(ObjetoDeInteres);
            else
                ObjetoDeInteres = null;
        }

        if (!AturdidoInterno)
        {
            if (Atencion.Nivel == 0)
                UpdateTranquilo();
            else if (Atencion.Nivel == 1)
                UpdateAtento();
            else if (Atencion.Nivel == 2)
                UpdateAlerta();
        }

        // Start sets the radius only for a distance above zero, while this also copies a distance
        // of zero.
        if (luz && Visor.Distancia >= 0)
            luz.Radio = Visor.Distancia;

        if (luz)
            luz.Angulo = Visor.Apertura;
    }
    private void UpdateAlerta()
    {
        // When visor.Vigilar() returns true, attention charges and the visor aims at the point.
        if (visor.Vigilar())
        {
            Atencion.Cargar();
            AcomodarMirada();
        }

        var distX = Mathf.Abs(transform.position.x - PuntoDeInteres.x);
        // Out of attack range, the bot steers toward the point; in range while cooling down, it
        // makes patrol decisions; in range and ready, it attacks and tops the charge up to
        // UmbralAlerta.
        if (distX > rangoDeAtaque)
        {
            dirMovimiento = transform.position.x < PuntoDeInteres.x ? 1 : -1;
            Flip = dirMovimiento == -1;
        }
        else if (enfriamientoRestante > 0)
            DecidirCaminar();
        else
        {
            Atacar(PuntoDeInteres);
            Atencion.Carga = Atencion.UmbralAlerta;
        }

        // The pre-attack fires only inside the band from rangoDeAtaquePreMin to rangoDeAtaquePre,
        // both ends included.
        if (distX <= rangoDeAtaquePre && distX >= rangoDeAtaquePreMin && enfriamientoRestantePre <= 0)
            AtacarPre(PuntoDeInteres);
    }
    private void UpdateAtento()
    {
        if (visor.Vigilar())
            AcomodarMirada();
        else if (Atencion.Carga == 0 && Visor.Direccion != direccionVisionBase)
        {
            Visor.Direccion = direccionVisionBase;
            if (luz) luz.transform.rotation = Visor.Rotacion * _rot90;
        }
    }
    private void UpdateTranquilo()
    {
        // Patrol decisions run only while the charge is zero; otherwise the bot keeps looking
        // toward PuntoDeInteres.
        if (Atencion.Carga == 0)
            DecidirCaminar();
        else
            AcomodarMirada();

        if (!visor.Vigilar() && Atencion.Carga == 0 && Visor.Direccion != direccionVisionBase)
        {
            Visor.Direccion = direccionVisionBase;
            if (luz) luz.transform.rotation = Visor.Rotacion * _rot90;
        }
    }
    private void DecidirCaminar()
    {
        // Advances by frame time until the drawn interval is reached, then plays sonidoPensar,
        // decides and draws a new interval.
        if (tiempoDecisionActual < tiempoDecisionSiguiente)
            tiempoDecisionActual += Time.deltaTime;
        else
        {
            AudioPool.Play(sonidoPensar);
            Decidir();
            TiempoDecision();
        }
    }
    private void AcomodarMirada()
    {
        var direccion = PuntoDeInteres - Visor.Origen;
        // Signed angle from the facing direction to the target, negated when flipped so that
        // positive means the same side for both facings. Example: base 0, correction 45, target 60
        // degrees off gives a clamp to 45, so Direccion is 45.
        var angulo = Vector2.SignedAngle(Flip ? -transform.right : transform.right, direccion) * (Flip ? -1 : 1);
        if (angulo < direccionVisionBase - CorreccionDireccionVision)
            angulo = direccionVisionBase - CorreccionDireccionVision;
        else if (angulo > direccionVisionBase + CorreccionDireccionVision)
            angulo = direccionVisionBase + CorreccionDireccionVision;

        Visor.Direccion = direccionVisionBase + angulo;
        if (luz) luz.transform.rotation = Visor.Rotacion * _rot90;
    }
    /// <summary>
    /// Called by the Visor's AlVerAlgo event and by Update each frame while the target is visible;
    /// the point becomes the target's current position.
    /// </summary>
    public void AlVerAlgo(Visible visible)
    {
        ObjetoDeInteres = visible;
        PuntoDeInteres = ObjetoDeInteres.transform.position;
    }
    #endregion
}
