/*
 * Drives a Rigidbody2D as a platformer character: horizontal running with acceleration, grounded
 * and wall jumps with a cut-short option, wall grabbing through a HingeJoint2D that stays disabled
 * until needed, stepping up low ledges, and passing through one-way platforms. Input comes from
 * delegates set by the Config methods. Update handles jump, jump release and grab release, while
 * FixedUpdate writes the velocity, casts ahead for pass-through colliders and then zeroes the
 * contact counts. The collision callbacks of the following physics step refill the floor, ceiling
 * and wall arrays using the normal-angle filters built in ActualizarFiltros. A coroutine resumed
 * after each fixed step applies a queued step-up or keeps the body on the slope, and per-collider
 * Ignorar coroutines switch off collision with a pass-through collider until the body no longer
 * overlaps it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The Rigidbody2D is required because every velocity write, cast and distance query in the class
/// goes through it.
/// </summary>
[DisallowMultipleComponent, RequireComponent(typeof(Rigidbody2D))]
public class MivoroPlatformerConFisica : MonoBehaviour
{
    #region Types Delegates

    /// <summary>
    /// Input sources are stored as these private delegate types, and the Config methods wrap the
    /// caller's Func in them.
    /// </summary>
    private delegate bool InputBool();
    private delegate float InputFloat();

    #endregion

    /// <summary>
    /// Each delegate may stay null, and the matching property then reads as false or 0, so the body
    /// never jumps and brakes toward zero until configured.
    /// </summary>
    private InputBool controlSaltar;
    private InputBool controlSaltarReleased;
    private InputFloat controlX;

    /// <summary>
    /// Polled every frame in Update through ControlSaltar; a true result both triggers Saltar and,
    /// while grabbing, releases the grab.
    /// </summary>
    public void ConfigControlSaltar(System.Func<bool> metodo)
    {
        controlSaltar = new InputBool(metodo);
    }

    /// <summary>
    /// Polled in Update; a true result calls InterrumpirSalto, which trims the upward speed once
    /// per jump.
    /// </summary>
    public void ConfigControlSaltarReleased(System.Func<bool> metodo)
    {
        controlSaltarReleased = new InputBool(metodo);
    }

    /// <summary>
    /// The value multiplies VelocidadMaxima to give the target speed, so 1 aims for full speed
    /// right, -1 for full speed left and 0 brakes; its sign also picks the wall side for grabs and
    /// step checks.
    /// </summary>
    public void ConfigControlX(System.Func<float> metodo)
    {
        controlX = new InputFloat(metodo);
    }

    private bool ControlSaltar
    {
        get
        {
            // Comparing with true turns a null delegate into false rather than a nullable result.
            return controlSaltar?.Invoke() == true;
        }
    }

    private bool ControlSaltarReleased
    {
        get
        {
            return controlSaltarReleased?.Invoke() == true;
        }
    }

    private float ControlX
    {
        get
        {
            // A null delegate yields 0, which FixedUpdate treats as no input and decelerates.
            return controlX?.Invoke() ?? 0;
        }
    }

    [Header("Corrida")]
    [SerializeField] private bool velocidadMaximaLimitante = true;

    public float VelocidadMaxima = 3.3f;
    /// <summary>
    /// Rate in units per second squared for MoveTowards: with 15 and a 0.02 s fixed step, the
    /// lateral speed changes by 0.3 per step.
    /// </summary>
    public float Aceleracion = 15f;
    /// <summary>
    /// Scales Aceleracion when there is no input; when the input opposes the current motion, the
    /// rate becomes Aceleracion * (1 + factor), e.g. 15 * 2 = 30.
    /// </summary>
    public float FactorDesaceleracion = 1f;

    [Header("Salto")]
    public float FuerzaDeSalto = 6.5f, FactorSaltoMinimo = 0.5f;
    /// <summary>
    /// The jump zone circle is centred at this offset in local space, and its radius is scaled by
    /// the transform's x scale; it allows jumps from nearby colliders without a current floor
    /// contact, including wall jumps.
    /// </summary>
    public Vector2 OffsetZonaSalto = Vector2.zero;
    public float RadioZonaSalto = 1f;
    public bool WallJumpHabilitado = true;
    /// <summary>
    /// A wall jump is refused while holding toward the wall if the wall is farther than
    /// RadioZonaSalto times this factor, 1 * 0.5 = 0.5 with the defaults.
    /// </summary>
    public float factorWallJumpHaciaPared = 0.5f;
    /// <summary>
    /// Scales the wall-jump velocity per component: with the defaults the launch is (±3.3, 6.5 *
    /// 0.75 = 4.875).
    /// </summary>
    public Vector2 WallJumpFactorSalto = new Vector2(1f, 0.75f);

    [Header("Misc")]
    public bool Antidesliz = true;
    public bool WallJumpHaciaParedSticky = true;
    /// <summary>
    /// Floor normals lie within this many degrees of straight up, and the same angle sets the
    /// ceiling and wall ranges. The filters read it only in ActualizarFiltros, so a runtime change
    /// takes effect once a layer setter runs.
    /// </summary>
    public float MaximoAnguloSuelo = 45f;
    /// <summary>
    /// Height of the highest ledge the body steps onto; 0 disables the step check on solid walls.
    /// It also sets the reach of the downward probes over pass-through colliders.
    /// </summary>
    public float alturaEscalon;

    /// <summary>
    /// While grabbing, pass-through contacts at any angle go through HacerMagia, so they skip the
    /// branch that releases the grab and records the contact directly.
    /// </summary>
    [SerializeField] private bool agarradoIgnoraPasables = true;
    [SerializeField] private bool agarreHabilitado = true;
    [SerializeField] private bool agarreTechoContinuo = true;

    /// <summary>
    /// The events are not serialized, so listeners must be added from code.
    /// </summary>
    [NonSerialized]
    public UnityEvent AlAterrizar = new UnityEvent();
    [NonSerialized]
    public UnityEvent AlSaltar = new UnityEvent();
    [NonSerialized]
    public UnityEvent AlWallJumpear = new UnityEvent();
    [NonSerialized]
    public UnityEvent AlAgarrarse = new UnityEvent();
    [NonSerialized]
    public UnityEvent AlSoltarse = new UnityEvent();

    #region Interno

    /// <summary>
    /// Layers of one-way platforms: contacts with them are judged by normal angle, and the collider
    /// may be ignored for a while.
    /// </summary>
    private LayerMask layersPasables;

    /// <summary>
    /// Layers of solid geometry, classified into floor, ceiling and walls that can be grabbed or
    /// wall-jumped.
    /// </summary>
    private LayerMask layersSolidos;

    /// <summary>
    /// When true, every pass-through contact is discarded, and Ignorar keeps such colliders ignored
    /// for as long as the flag stays on.
    /// </summary>
    private bool ignorarTodosPisables;

    /// <summary>
    /// Cache flags for Bounds and AttachedColliders. Update sets both every frame, so fixed steps
    /// that run between two frames reuse the same cached values.
    /// </summary>
    private bool actualizarBounds = true;
    private bool actualizarColliders = true;

    /// <summary>
    /// These filters are configured in ActualizarFiltros. Some methods switch fields on
    /// filtroPasables and filtroPiso for a single cast and then restore them, so the values between
    /// calls are the ones set there.
    /// </summary>
    [NonSerialized]
    public ContactFilter2D filtroSolidos;

    [NonSerialized]
    public ContactFilter2D filtroPiso;

    [NonSerialized]
    public ContactFilter2D filtroTecho;

    [NonSerialized]
    public ContactFilter2D filtroPasables;

    [NonSerialized]
    public ContactFilter2D filtroParedIzq;

    [NonSerialized]
    public ContactFilter2D filtroParedDer;

    /// <summary>
    /// Scratch buffer for GetContacts, so at most ten contacts per collision are examined.
    /// </summary>
    private ContactPoint2D[] contactos = new ContactPoint2D[10];

    /// <summary>
    /// Copies of the contacts classified in the last physics step. Each paired count is zeroed at
    /// the end of FixedUpdate and refilled by the collision callbacks and the post-step coroutine.
    /// </summary>
    private ContactPoint2DWrapper[] suelo = new ContactPoint2DWrapper[10];
    private ContactPoint2DWrapper[] techo = new ContactPoint2DWrapper[10];
    private ContactPoint2DWrapper[] paredDer = new ContactPoint2DWrapper[10];
    private ContactPoint2DWrapper[] paredIzq = new ContactPoint2DWrapper[10];

    /// <summary>
    /// Shared scratch results for every cast and overlap in the class, counted by cantCastHits;
    /// each use reads them right after its own query.
    /// </summary>
    private RaycastHit2D[] castHits = new RaycastHit2D[5];
    private Collider2D[] overlaps = new Collider2D[5];

    private Collider2D[] attachedColliders;

    private List<Collider2D> ignorados = new List<Collider2D>();

    private Bounds bounds;

    private Rigidbody2D rigid;

    private HingeJoint2D agarre;

    private Collider2D collidAgarrado;

    /// <summary>
    /// distDePrueba is a shared scratch field written both by Saltar and by the Ignorar coroutines.
    /// </summary>
    private ColliderDistance2D distSalto;
    private ColliderDistance2D distDePrueba;

    /// <summary>
    /// Sign of ControlX at grab time; Update releases the grab once the input stops pointing the
    /// same way.
    /// </summary>
    private float direccionDeAgarre;
    /// <summary>
    /// The velocity this component intends to apply. It persists between steps, so the wall-gravity
    /// integration in FixedUpdate accumulates on it.
    /// </summary>
    private Vector2 velocidadRigid = Vector2.zero;
    /// <summary>
    /// Point velocity of the moving contact with the largest horizontal speed this step; it is
    /// added to grounded motion and cleared in each FixedUpdate.
    /// </summary>
    private Vector2 velocidadHeredada = Vector2.zero;
    /// <summary>
    /// Body position at the start of the latest FixedUpdate, used after the physics step to predict
    /// where the body should be.
    /// </summary>
    private Vector2 posicionPrevia = Vector2.zero;

    /// <summary>
    /// Queued step-up direction, +1 right or -1 left. The wall handling sets it, and
    /// AjustesEspecialesLateFixed consumes it once.
    /// </summary>
    private int proyeccionEscalon;

    /// <summary>
    /// True when a floor contact on a solid layer carried a normal impulse this step.
    /// </summary>
    public bool HaySueloSolido { get; private set; }

    /// <summary>
    /// True only for a jump that may still be cut short. Grounded and ordinary zone jumps set it,
    /// and the first release clears it.
    /// </summary>
    [NonSerialized]
    public bool saltoInterrumpible;

    private int cantContactos;

    private int cSuelo;

    private int cTecho;

    private int cParedDer;

    private int cParedIzq;

    private int cantCastHits;

    #endregion

    #region Props

    /// <summary>
    /// Setting true turns off normal-angle filtering on filtroPasables, so casts and contacts
    /// accept pass-through colliders at any angle.
    /// </summary>
    public bool IgnorarTodosPisables
    {
        get
        {
            return ignorarTodosPisables;
        }
        set
        {
            ignorarTodosPisables = value;
            filtroPasables.useNormalAngle = !ignorarTodosPisables;
        }
    }

    public float GravityScale
    {
        get
        {
            return Rigid.gravityScale;
        }
        set
        {
            Rigid.gravityScale = value;
        }
    }

    /// <summary>
    /// Turning the limit on clamps the current relative speed immediately.
    /// </summary>
    public bool VelocidadMaximaLimitante
    {
        get => velocidadMaximaLimitante;
        set
        {
            velocidadMaximaLimitante = value;

            if (velocidadMaximaLimitante)
            {
                VelocidadLateralRelativa =
                    Mathf.Clamp(VelocidadLateralRelativa, -VelocidadMaxima, VelocidadMaxima);
            }
        }
    }

    /// <summary>
    /// Both layer setters rebuild every filter, so the masks and angle ranges stay consistent.
    /// </summary>
    public LayerMask LayersPasables
    {
        get
        {
            return layersPasables;
        }
        set
        {
            layersPasables = value;
            ActualizarFiltros();
        }
    }

    public LayerMask LayersSolidos
    {
        get
        {
            return layersSolidos;
        }
        set
        {
            layersSolidos = value;
            ActualizarFiltros();
        }
    }

    /// <summary>
    /// Disabling also drops any current grab.
    /// </summary>
    public bool AgarreHabilitado
    {
        get => agarreHabilitado;
        set
        {
            agarreHabilitado = value;

            if (agarreHabilitado == false && ColliderAgarrado)
                Soltarse();
        }
    }

    public bool AgarreTechoContinuo
    {
        get => agarreTechoContinuo;
        set => agarreTechoContinuo = value;
    }

    /// <summary>
    /// Value of HaySuelo at the previous Update, compared there so that AlAterrizar fires only once
    /// per landing.
    /// </summary>
    public bool HabiaSuelo { get; private set; }

    public bool HabiaTecho { get; private set; }

    public bool HabiaParedIzquierda { get; private set; }

    public bool HabiaParedDerecha { get; private set; }

    public bool HabiaPared
    {
        get
        {
            return HabiaParedDerecha || HabiaParedIzquierda;
        }
    }

    /// <summary>
    /// These counts come from the latest physics step's callbacks. After FixedUpdate zeroes them,
    /// they read false until the next callbacks run.
    /// </summary>
    public bool HaySuelo
    {
        get
        {
            return cSuelo > 0;
        }
    }

    public bool HayTecho
    {
        get
        {
            return cTecho > 0;
        }
    }

    public bool HayParedIzquierda
    {
        get
        {
            return cParedIzq > 0;
        }
    }

    public bool HayParedDerecha
    {
        get
        {
            return cParedDer > 0;
        }
    }

    public bool HayPared
    {
        get
        {
            return HayParedIzquierda || HayParedDerecha;
        }
    }

    /// <summary>
    /// Returns null whenever the joint is disabled, so it also tells whether a grab is active.
    /// </summary>
    public Collider2D ColliderAgarrado
    {
        get
        {
            if (!agarre)
                return null;

            if (!agarre.enabled)
                return null;

            return collidAgarrado;
        }
    }

    /// <summary>
    /// Refreshed each Update while grabbing; normal times distance gives the direction that Update
    /// tests against the floor and ceiling ranges.
    /// </summary>
    public ColliderDistance2D ColliderAgarradoDistance { get; private set; }

    /// <summary>
    /// Starts as a zero-size box at the centre of mass and grows to enclose each non-trigger
    /// attached collider, so it always contains the centre of mass.
    /// </summary>
    public Bounds Bounds
    {
        get
        {
            if (actualizarBounds)
            {
                actualizarBounds = false;
                bounds = new Bounds(Rigid.worldCenterOfMass, Vector3.zero);
                foreach (var c in AttachedColliders)
                {
                    if (!c.isTrigger)
                        bounds.Encapsulate(c.bounds);
                }
            }
            return bounds;
        }
    }

    /// <summary>
    /// The array is reallocated when the attached collider count changes, and refilled only while
    /// actualizarColliders is set.
    /// </summary>
    private Collider2D[] AttachedColliders
    {
        get
        {
            if (attachedColliders == null)
            {
                attachedColliders = new Collider2D[Rigid.attachedColliderCount];
            }
            else if (attachedColliders.Length != Rigid.attachedColliderCount)
            {
                attachedColliders = new Collider2D[Rigid.attachedColliderCount];
            }

            if (actualizarColliders)
            {
                Rigid.GetAttachedColliders(attachedColliders);
                actualizarColliders = false;
            }

            return attachedColliders;
        }
    }

    /// <summary>
    /// Horizontal run of a slope at the steepest floor angle that rises by alturaEscalon: 0.2 / tan
    /// 45° = 0.2, and at 30° it is 0.2 / 0.577 ≈ 0.35. This is the reach of the sideways probe for
    /// a step.
    /// </summary>
    private float AnchoEscalon
    {
        get
        {
            return alturaEscalon / Mathf.Tan(MaximoAnguloSuelo * Mathf.Deg2Rad);
        }
    }

    private Rigidbody2D Rigid
    {
        get
        {
            if (!rigid)
                rigid = GetComponent<Rigidbody2D>();
            return rigid;
        }
    }

    /// <summary>
    /// The setter writes the rigidbody, the intended velocity and the relative lateral speed
    /// together, so the next FixedUpdate starts from the new value.
    /// </summary>
    public Vector2 VelocidadRigid
    {
        get
        {
            if (!Rigid)
                return Vector2.zero;

            return Rigid.velocity;
        }
        set
        {
            if (Rigid)
            {
                Rigid.velocity = value;
            }
            velocidadRigid = value;
            VelocidadLateralRelativa = VelocidadMaximaLimitante
                ? Mathf.Clamp(value.x, -VelocidadMaxima, VelocidadMaxima)
                : value.x;
        }
    }

    /// <summary>
    /// Horizontal speed the input controls, without inherited platform velocity; grounded motion
    /// adds velocidadHeredada.x on top of it.
    /// </summary>
    public float VelocidadLateralRelativa { get; private set; }

    #endregion

    /// <summary>
    /// The grab joint is created once here and kept disabled; grabbing only toggles it and changes
    /// its connected body.
    /// </summary>
    private void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();

        agarre = gameObject.AddComponent<HingeJoint2D>();
        agarre.enabled = false;

        LayersPasables = ConfiguracionShadowBrawlers.LayerMaskPasables;
        LayersSolidos = ConfiguracionShadowBrawlers.LayerMaskSolidos;
        ActualizarFiltros();
    }

    /// <summary>
    /// Angles are measured counter-clockwise from +x, so straight up is 90°. With a 45° limit:
    /// floor is 45–135, ceiling 225–315, right wall 135–225 (normals pointing left), and left wall
    /// outside 45–315 (normals pointing right).
    /// </summary>
    private void ActualizarFiltros()
    {
        filtroSolidos.useLayerMask = filtroPasables.useLayerMask = filtroTecho.useLayerMask =
            filtroPiso.useLayerMask = filtroParedDer.useLayerMask = filtroParedIzq.useLayerMask = true;

        filtroPasables.layerMask = LayersPasables;
        filtroSolidos.layerMask = filtroTecho.layerMask = filtroParedDer.layerMask =
            filtroParedIzq.layerMask = LayersSolidos;

        // The floor filter accepts both layer sets because a pass-through collider can also be
        // stood on.
        filtroPiso.layerMask = LayersPasables | LayersSolidos;

        // filtroPasables uses the outside range, so it accepts only non-floor normals, such as
        // contacts from below or from the side of a one-way platform.
        filtroPasables.useOutsideNormalAngle = filtroPiso.useNormalAngle = filtroTecho.useNormalAngle =
            filtroParedDer.useNormalAngle = filtroParedIzq.useNormalAngle = true;

        filtroPiso.minNormalAngle = filtroPasables.minNormalAngle = 90f - MaximoAnguloSuelo;
        filtroPiso.maxNormalAngle = filtroPasables.maxNormalAngle = 90f + MaximoAnguloSuelo;

        filtroTecho.minNormalAngle = 270f - MaximoAnguloSuelo;
        filtroTecho.maxNormalAngle = 270f + MaximoAnguloSuelo;

        filtroParedDer.minNormalAngle = 90f + MaximoAnguloSuelo;
        filtroParedDer.maxNormalAngle = 270f - MaximoAnguloSuelo;

        filtroParedIzq.minNormalAngle = 90f - MaximoAnguloSuelo;
        filtroParedIzq.maxNormalAngle = 270f + MaximoAnguloSuelo;
        filtroParedIzq.useOutsideNormalAngle = true;

        filtroPasables.useNormalAngle = !IgnorarTodosPisables;
    }

    /// <summary>
    /// Seeds the intended velocity and previous position before the first step, then starts the
    /// post-physics coroutine that runs as long as the component exists.
    /// </summary>
    private void Start()
    {
        velocidadRigid = Rigid.velocity;
        posicionPrevia = Rigid.position;

        StartCoroutine(AjustesEspecialesLateFixed());
    }

    private void Update()
    {
        actualizarColliders = actualizarBounds = true;

        // AlAterrizar fires only when the floor count goes from zero to positive between two
        // frames.
        if (!HabiaSuelo && HaySuelo)
        {
            AlAterrizar.Invoke();
        }
        HabiaSuelo = HaySuelo;

        // Jump is tried before release, so a press and a release in the same frame give a jump
        // already capped at the minimum height.
        if (ControlSaltar)
        {
            Saltar();
        }

        if (ControlSaltarReleased)
        {
            InterrumpirSalto();
        }

        // Grab release rules checked every frame: the input no longer pushes toward the grabbed
        // side (0 counts as release), jump is pressed, grabbing is disabled, or the collider is
        // gone.
        if (agarre.enabled)
        {
            if (ControlX * direccionDeAgarre <= 0 || ControlSaltar || AgarreHabilitado == false || collidAgarrado == null)
            {
                Soltarse();

                return;
            }

            ColliderAgarradoDistance = Rigid.Distance(collidAgarrado);

            // If the direction from the collider falls in the floor range, the body has risen
            // above the collider and the grab ends. Without AgarreTechoContinuo, a ceiling-range
            // direction ends it too.
            if (!filtroPiso.IsFilteringNormalAngle(ColliderAgarradoDistance.normal * ColliderAgarradoDistance.distance))
            {
                Soltarse();

                return;
            }

            if (!AgarreTechoContinuo && !filtroTecho.IsFilteringNormalAngle(ColliderAgarradoDistance.normal * ColliderAgarradoDistance.distance))
            {
                Soltarse();

                return;
            }

        }
    }

    /// <summary>
    /// Returns true when a jump happened. A floor contact gives an ordinary jump; otherwise
    /// colliders in the jump zone are searched for a nearby jump or a wall jump.
    /// </summary>
    public bool Saltar()
    {
        if (HaySuelo)
        {
            // This only raises the vertical speed; a body already rising faster keeps its speed.
            if (velocidadRigid.y < FuerzaDeSalto)
            {
                velocidadRigid.y = FuerzaDeSalto;
            }

            Rigid.velocity = new Vector2(Rigid.velocity.x, velocidadRigid.y);
            // Pushes the first recorded floor body down with an impulse of FuerzaDeSalto * mass,
            // as the jump's reaction.
            if (suelo[0].rigidbody)
                suelo[0].rigidbody.AddForceAtPosition(-Vector2.up * FuerzaDeSalto * Rigid.mass,
                    suelo[0].point, ForceMode2D.Impulse);

            Soltarse();

            saltoInterrumpible = true;

            AlSaltar.Invoke();

            return true;
        }

        // Reuses overlaps and cantCastHits, so at most five colliders are considered.
        cantCastHits = Physics2D.OverlapCircle(transform.TransformPoint(OffsetZonaSalto),
            transform.TransformVector(Vector2.one * RadioZonaSalto).x, filtroPiso, overlaps);

        if (cantCastHits > 0)
        {
            // Starting invalid and at infinite distance lets the first acceptable candidate win;
            // the nearest qualifying one ends up in distSalto and overlaps[0].
            distSalto.isValid = false;
            distSalto.distance = Mathf.Infinity;
            for (int i = 0; i < cantCastHits; i++)
            {
                distDePrueba = Rigid.Distance(overlaps[i]);

                var cDistNormal = distDePrueba.normal * distDePrueba.distance;

                // A candidate is any pass-through collider, or a solid one that is not overlapped
                // and whose direction is not floor-like. Ceiling-like directions are then skipped,
                // and a non-floor direction also needs wall jumping enabled.
                if (filtroPasables.IsFilteringLayerMask(overlaps[i].gameObject)
                    || (!distDePrueba.isOverlapped && !filtroPiso.IsFilteringNormalAngle(cDistNormal))
                    )
                {
                    if (filtroTecho.IsFilteringNormalAngle(cDistNormal)
                        && (
                            //o si esta el walljump habilitado
                            WallJumpHabilitado
                            //o si no estoy limpiamente parado sobre una pared a mis pies
                            || !filtroPiso.IsFilteringNormalAngle(cDistNormal)
                            )
                        //y no esta lejos el borde hacia la pared
                        && distDePrueba.distance < distSalto.distance
                        )
                    {
                        // Slot 0 of overlaps is overwritten to hold the winner, which the code
                        // after the loop reads.
                        overlaps[0] = overlaps[i];
                        distSalto = distDePrueba;
                    }
                }
            }

            if (distSalto.isValid)
            {
                if (velocidadRigid.y < FuerzaDeSalto)
                {
                    velocidadRigid.y = FuerzaDeSalto;
                }
                // A non-floor direction from a solid collider makes a wall jump; any other winner
                // gives an ordinary jump from the zone.
                if (filtroPiso.IsFilteringNormalAngle(distSalto.normal * distSalto.distance)
                    && filtroSolidos.IsFilteringLayerMask(overlaps[0].gameObject) == false)
                {
                    // Refuses the jump when holding toward a wall that is farther than
                    // RadioZonaSalto * factorWallJumpHaciaPared.
                    if (distSalto.normal.x * distSalto.distance * ControlX < 0f
                        && distSalto.distance > RadioZonaSalto * factorWallJumpHaciaPared)
                    {
                        return false;
                    }

                    // Launches away from the wall at full speed, taking the sign from the
                    // wall-to-body direction; a wall jump does not set saltoInterrumpible.
                    velocidadRigid.x =
                        VelocidadMaxima * (distSalto.normal.x * distSalto.distance > 0f ? 1f : -1f);

                    velocidadRigid.Scale(WallJumpFactorSalto);
                    Rigid.velocity = velocidadRigid;

                    AlWallJumpear.Invoke();
                }
                else
                {
                    Rigid.velocity = new Vector2(Rigid.velocity.x, velocidadRigid.y);

                    saltoInterrumpible = true;

                    AlSaltar.Invoke();
                }

                // The reaction impulse uses the body's resulting vertical speed times its mass,
                // applied at pointA, the body's closest point.
                if (overlaps[0].attachedRigidbody)
                    overlaps[0].attachedRigidbody.AddForceAtPosition(-Vector2.up * Rigid.velocity.y
                        * Rigid.mass, distSalto.pointA, ForceMode2D.Impulse);


                Soltarse();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first release after an interruptible jump trims the rise, and a rise already under
    /// the cap is left as it is.
    /// </summary>
    private void InterrumpirSalto()
    {
        if (saltoInterrumpible)
        {
            saltoInterrumpible = false;
            if (Rigid.velocity.y > FuerzaDeSalto * FactorSaltoMinimo)
            {
                Rigid.velocity = new Vector2(Rigid.velocity.x, FuerzaDeSalto * FactorSaltoMinimo);
            }
        }
    }

    /// <summary>
    /// Builds the intended velocity, applies it, and casts ahead for pass-through colliders. It
    /// then zeroes the contact state so the coming physics step's callbacks rebuild it.
    /// </summary>
    private void FixedUpdate()
    {
        posicionPrevia = Rigid.position;

        // While grabbing, the joint drives the body, so the physics velocity is only read back.
        if (agarre.enabled)
        {
            velocidadRigid = Rigid.velocity;
            if (VelocidadMaximaLimitante)
                VelocidadLateralRelativa = Mathf.Clamp(velocidadRigid.x, -VelocidadMaxima, VelocidadMaxima);
            else
                VelocidadLateralRelativa = velocidadRigid.x;
        }
        else
        {

            var aceleracion = Aceleracion;

            var controlX = ControlX;

            // Without input the rate is scaled by FactorDesaceleracion, e.g. 15 * 1 = 15.
            if (controlX == 0)
            {
                aceleracion *= FactorDesaceleracion;
            }

            // On a floor or ceiling, the stored relative speed is steered and the platform
            // velocity is added on top.
            if (HaySuelo || HayTecho)
            {
                if (VelocidadLateralRelativa * controlX < 0)
                {
                    aceleracion = Aceleracion * (1 + FactorDesaceleracion);
                }

                // Example: relative speed 3.3, input -1, rate 30 and a 0.02 s step move the speed
                // 0.6 toward -3.3, to 2.7.
                VelocidadLateralRelativa = Mathf.MoveTowards(VelocidadLateralRelativa,
                    VelocidadMaxima * controlX, aceleracion * Time.fixedDeltaTime);

                velocidadRigid.x = VelocidadLateralRelativa + velocidadHeredada.x;

                if (HayTecho && velocidadRigid.y > 0)
                {
                    velocidadRigid.y = 0;
                }
            }
            else
            {
                // In the air, the current physics x velocity is steered instead, so outside
                // impulses carry over.
                if (Rigid.velocity.x * controlX < 0)
                {
                    aceleracion = Aceleracion * (1 + FactorDesaceleracion);
                }

                velocidadRigid.x = Mathf.MoveTowards(Rigid.velocity.x,
                    VelocidadMaxima * controlX, aceleracion * Time.fixedDeltaTime);

                if (VelocidadMaximaLimitante)
                    VelocidadLateralRelativa = Mathf.Clamp(velocidadRigid.x, -VelocidadMaxima, VelocidadMaxima);
                else
                    VelocidadLateralRelativa = velocidadRigid.x;
            }

            // Against a wall without a floor, gravity is integrated on the stored vertical speed
            // instead of taking the vertical speed the physics step left.
            if (HayPared && !HaySuelo)
            {
                velocidadRigid.y += Physics2D.gravity.y * Rigid.gravityScale * Time.fixedDeltaTime;
            }
            else
            {
                velocidadRigid.y = Rigid.velocity.y;
            }

        }

        Rigid.velocity = velocidadRigid;

        // Sweeps the body over this step's travel distance. With the usual filter only non-floor
        // normals are hit, such as rising into a one-way platform from below; each hit collider is
        // ignored at once, and its overlap is first checked one fixed step later.
        cantCastHits = Rigid.Cast(Rigid.velocity, filtroPasables, castHits,
            Rigid.velocity.magnitude * Time.fixedDeltaTime);

        for (int i = 0; i < cantCastHits; i++)
        {
            StartCoroutine(Ignorar(castHits[i].collider, true));
        }


        // Inherited velocity and contact state are cleared last, so the physics step that follows
        // refills them through the collision callbacks.
        velocidadHeredada.Set(0, 0);


        HaySueloSolido = false;

        cantContactos = cSuelo = cTecho = cParedIzq = cParedDer = 0;
    }

    /// <summary>
    /// Enter and stay run the same classification, so contacts are rebuilt on every physics step.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        ResolucionColision2D(collision, true);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        ResolucionColision2D(collision, false);
    }

    /// <summary>
    /// Sorts one collision's contacts into the floor, ceiling or wall arrays. Pass-through
    /// colliders keep floor-like contacts and probe the others downward; solid colliders are split
    /// by normal range, and pushing into a wall either queues a step-up or stops lateral motion and
    /// may grab.
    /// </summary>
    private void ResolucionColision2D(Collision2D collision, bool enter)
    {
        cantContactos = collision.GetContacts(contactos);

        if (!filtroPasables.IsFilteringLayerMask(collision.collider.gameObject))
        {
            // Walks backwards and decrements cantContactos for each discarded contact; if it
            // reaches zero, the whole collider is ignored below.
            for (int i = cantContactos - 1; i >= 0; i--)
            {
                if (IgnorarTodosPisables)
                {
                    cantContactos--;
                    continue;
                }

                // Non-floor contacts with a one-way platform, or any such contact while grabbing
                // with agarradoIgnoraPasables, are kept only if HacerMagia finds floor under a
                // point raised by alturaEscalon.
                if (filtroPasables.IsFilteringNormalAngle(contactos[i].normal) == false
                    || (agarre.enabled == true && agarradoIgnoraPasables == true))
                {
                    var paso1 = HacerMagia(collision, contactos[i], enter);

                    MivoroGizmoSpawner.DibujarFlecha(contactos[i].point, contactos[i].normal,
                        paso1 == true ? Color.green : Color.red, 3f);

                    if (!paso1)
                        cantContactos--;

                    continue;
                }

                if (agarre.enabled)
                    Soltarse();

                // If the count reaches the array length it is stepped back, so it never passes
                // nine and further contacts overwrite the same slot.
                suelo[cSuelo++].Copiar(contactos[i]);

                if (cSuelo >= suelo.Length)
                    cSuelo--;

                // Among moving contacts, the one with the largest horizontal point velocity sets
                // velocidadHeredada.
                if (contactos[i].rigidbody)
                {
                    Vector2 velPlatfCont = contactos[i].rigidbody.GetPointVelocity(contactos[i].point);

                    if (Mathf.Abs(velPlatfCont.x) > Mathf.Abs(velocidadHeredada.x))
                    {
                        velocidadHeredada = velPlatfCont;
                    }
                }
            }

            if (cantContactos == 0)
            {
                StartCoroutine(Ignorar(collision.collider));

                return;
            }
        }
        else if (!filtroSolidos.IsFilteringLayerMask(collision.collider.gameObject))
        {
            for (int i = 0; i < cantContactos; i++)
            {
                if (!filtroPiso.IsFilteringNormalAngle(contactos[i].normal))
                {
                    // Solid floor counts only when the contact carried a non-zero normal impulse.
                    if (contactos[i].normalImpulse != 0)
                    {
                        if (agarre.enabled)
                            Soltarse();
                        suelo[cSuelo++].Copiar(contactos[i]);
                        HaySueloSolido = true;

                        if (cSuelo >= suelo.Length)
                            cSuelo--;

                        if (contactos[i].rigidbody)
                        {
                            var velPlatfCont = contactos[i].rigidbody.GetPointVelocity(contactos[i].point);

                            if (Mathf.Abs(velPlatfCont.x) > Mathf.Abs(velocidadHeredada.x))
                            {
                                velocidadHeredada = velPlatfCont;
                            }
                        }
                    }

                    continue;
                }

                if (!filtroTecho.IsFilteringNormalAngle(contactos[i].normal))
                {
                    // A ceiling contact is recorded and ends processing of that contact.
                    techo[cTecho++].Copiar(contactos[i]);

                    if (cTecho >= techo.Length)
                        cTecho--;

                    continue;
                }

                //es sin duda pared

                if (contactos[i].normal.x < 0)
                {
                    // A normal pointing left means the wall is on the body's right.
                    paredDer[cParedDer++].Copiar(contactos[i]);
                    if (cParedDer >= paredDer.Length)
                        cParedDer--;
                }
                else
                {
                    paredIzq[cParedIzq++].Copiar(contactos[i]);
                    if (cParedIzq >= paredIzq.Length)
                        cParedIzq--;
                }

                // Only a wall the input pushes into is checked for a step, and otherwise treated
                // as blocking.
                if (contactos[i].normal.x * ControlX < 0)
                {
                    bool sigueAgarre_ifEscalon = true;

                    // The step check needs a step height and at most one wall contact recorded so
                    // far on the pushed side, this one included. The contact must also lie within
                    // alturaEscalon of the bottom of Bounds.
                    if (alturaEscalon > 0
                        && (cParedDer <= 1 || ControlX <= 0)
                        && (cParedIzq <= 1 || ControlX >= 0))
                    {
                        if (contactos[i].point.y < Bounds.min.y + alturaEscalon)
                        {
                            // A box the size of Bounds, raised by alturaEscalon, is swept
                            // AnchoEscalon toward the input. No wall hit means there is room on
                            // top, so the step is queued and this contact is removed from its wall
                            // count.
                            cantCastHits = Physics2D.BoxCast(Bounds.center + Vector3.up * alturaEscalon,
                                Bounds.size, 0f, Vector2.right * ControlX,
                                ControlX > 0 ? filtroParedDer : filtroParedIzq, castHits, AnchoEscalon);

                            MivoroGizmoSpawner.DibujarCaja(Bounds.center + new Vector3(AnchoEscalon * ControlX, alturaEscalon),
                                            Bounds.size, cantCastHits == 0 ? Color.blue : Color.red, Time.fixedDeltaTime * 3f);

                            if (cantCastHits == 0)
                            {

                                MivoroGizmoSpawner.DibujarCaja(Bounds.center + new Vector3(AnchoEscalon * ControlX, alturaEscalon),
                                            Bounds.size, Color.blue, Time.fixedDeltaTime * 3f);
                                sigueAgarre_ifEscalon = false;
                                proyeccionEscalon = ControlX > 0 ? +1 : -1;

                                if (contactos[i].normal.x < 0)
                                {
                                    cParedDer--;
                                }
                                else
                                {
                                    cParedIzq--;
                                }
                            }
                        }
                    }

                    if (sigueAgarre_ifEscalon)
                    {
                        MivoroGizmoSpawner.DibujarLinea(contactos[i].point - Vector2.up * 0.25f,
                                                        contactos[i].point + Vector2.up * 0.25f,
                                                        Color.yellow, Time.fixedDeltaTime);

                        // Blocked: any queued step is cancelled and lateral motion stops. The body
                        // grabs if it is airborne, falling, not already grabbing, and grabbing is
                        // allowed.
                        proyeccionEscalon = 0;
                        VelocidadLateralRelativa = 0f;

                        if (!HaySuelo && !agarre.enabled && Rigid.velocity.y < 0f && AgarreHabilitado == true)
                            Agarrarse(contactos[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Probes down from the contact point raised by alturaEscalon, using a circle of half the
    /// body's width and a reach of alturaEscalon. For the cast, filtroPasables is switched to its
    /// inside range so that only floor-like normals count. A hit is recorded as floor from the
    /// raycast data, and the method returns whether one was found.
    /// </summary>
    private bool HacerMagia(Collision2D collision, ContactPoint2D contacto, bool enter)
    {
        var pos = contacto.point + Vector2.up * alturaEscalon;

        filtroPasables.useOutsideNormalAngle = false;

        cantCastHits = Physics2D.CircleCast(pos, Bounds.extents.x, Vector2.down, filtroPasables, castHits, alturaEscalon);

        if (cantCastHits > 0)
        {
            suelo[cSuelo++].Copiar(castHits[0]);

            if (cSuelo >= suelo.Length)
                cSuelo--;

            MivoroGizmoSpawner.DibujarTexto("<--Magia", contacto.point, Color.blue, 2f);
        }

        // The filter must go back to the outside range because every other use of filtroPasables
        // expects it.
        filtroPasables.useOutsideNormalAngle = true;

        return cantCastHits > 0;
    }

    /// <summary>
    /// Grabs only if the input points into the contact's wall. The hinge links to the contact's
    /// rigidbody, or to the world when there is none; collision between the linked bodies is turned
    /// off only in the first case.
    /// </summary>
    private void Agarrarse(ContactPoint2D punto)
    {
        if (ControlX * punto.normal.x < 0)
        {
            direccionDeAgarre = ControlX;

            collidAgarrado = punto.collider;

            agarre.connectedBody = punto.rigidbody;

            if (agarre.connectedBody)
            {
                agarre.enableCollision = false;
            }
            else
            {
                agarre.enableCollision = true;
            }

            agarre.enabled = true;

            AlAgarrarse.Invoke();
        }
    }

    /// <summary>
    /// AlSoltarse fires only when a grab was active, so repeated calls raise no extra events.
    /// </summary>
    public void Soltarse()
    {
        if (agarre.enabled)
        {
            agarre.enabled = false;

            AlSoltarse.Invoke();
        }
    }

    /// <summary>
    /// Resumes once per fixed step after the physics update, for as long as the component exists. A
    /// queued step-up takes precedence; otherwise Antidesliz keeps the body on the slope line.
    /// </summary>
    private IEnumerator AjustesEspecialesLateFixed()
    {
        while (this)
        {
            yield return new WaitForFixedUpdate();

            if (proyeccionEscalon != 0)
            {
                filtroPiso.layerMask = LayersSolidos;

                // The box is placed at the predicted position raised by alturaEscalon and swept
                // down up to alturaEscalon against solid layers only; the floor mask is restored
                // right after.
                cantCastHits = Physics2D.BoxCast(posicionPrevia + velocidadRigid * Time.fixedDeltaTime + Vector2.up * alturaEscalon, Bounds.size, 0f, Vector2.down, filtroPiso, castHits, alturaEscalon);

                filtroPiso.layerMask |= LayersPasables;

                if (cantCastHits > 0)
                {
                    // A hit at distance 0.05 with alturaEscalon 0.2 places the body 0.15 above its
                    // predicted position. Vertical speed becomes one step of gravity without
                    // gravityScale, e.g. -9.81 * 0.02 ≈ -0.196.
                    velocidadRigid.y = Physics2D.gravity.y * Time.fixedDeltaTime;
                    rigid.velocity = velocidadRigid;
                    transform.position = posicionPrevia + velocidadRigid * Time.fixedDeltaTime + Vector2.down * castHits[0].distance + Vector2.up * alturaEscalon;

                    // The floor contacts are replaced by the cast hits, capped at the array
                    // length.
                    cSuelo = suelo.Length > cantCastHits ? cantCastHits : suelo.Length;
                    for (int i = 0; i < cSuelo; i++)
                    {
                        suelo[i].Copiar(castHits[i]);
                    }
                }

                proyeccionEscalon = 0;
            }
            else if (Antidesliz && !HayPared)
            {
                if (HaySuelo || HayTecho)
                {
                    // Predicted x comes from the intended velocity. If the physics step moved the
                    // body to another x, the body is put back there at the height of the slope
                    // line through its current position.
                    Vector2 deltaSupuesto = new Vector2(posicionPrevia.x + velocidadRigid.x * Time.fixedDeltaTime,
                        Rigid.position.y);

                    if (Rigid.position.x != deltaSupuesto.x)
                    {
                        // The contact whose normal has the largest horizontal part, the steepest
                        // surface, defines the slope.
                        ContactPoint2DWrapper puntoReferido = HaySuelo ? suelo[0] : techo[0];

                        Vector2 normalMasCercanoA90 = puntoReferido.normal;

                        for (int i = 0; i < cSuelo; i++)
                        {
                            if (Mathf.Abs(suelo[i].normal.x) > Mathf.Abs(normalMasCercanoA90.x))
                            {
                                normalMasCercanoA90 = suelo[i].normal;
                                puntoReferido = suelo[i];
                            }
                        }

                        for (int i = 0; i < cTecho; i++)
                        {
                            if (Mathf.Abs(techo[i].normal.x) > Mathf.Abs(normalMasCercanoA90.x))
                            {
                                normalMasCercanoA90 = techo[i].normal;
                                puntoReferido = techo[i];
                            }
                        }

                        if (!puntoReferido.collider)
                        {
                            Debug.LogError("puntoReferido.collider == null", gameObject);
                        }

                        // Perpendicular to the normal and flipped so that x is positive. Normal
                        // (0.6, 0.8) gives (0.8, -0.6), so moving 0.1 right lowers y by 0.075; a
                        // flat floor gives (1, 0) and leaves y unchanged.
                        Vector2 normalTangente = new Vector2(normalMasCercanoA90.y,
                            normalMasCercanoA90.x);

                        if (normalTangente.x < 0)
                            normalTangente.x *= -1;
                        else
                            normalTangente.y *= -1;

                        if (normalTangente.x == 0)
                        {
                            Debug.LogError("Tangente .x == 0f - no deberia pasar never ever");
                        }
                        else
                        {
                            //y = y1 + m(x - x1),ecuacion continua de la recta.

                            deltaSupuesto.y = Rigid.position.y
                                + normalTangente.y * (deltaSupuesto.x - Rigid.position.x) / normalTangente.x;
                        }

                        transform.position = deltaSupuesto;

                        MivoroGizmoSpawner.DibujarLinea(puntoReferido.point - Vector2.right * 0.15f,
                            puntoReferido.point + Vector2.right * 0.15f,
                            Color.yellow, Time.fixedDeltaTime);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Turns off collision between the given collider and each attached collider, waits while the
    /// body overlaps it or IgnorarTodosPisables is on, then restores collision. A call for a
    /// collider already in ignorados returns at once.
    /// </summary>
    private IEnumerator Ignorar(Collider2D ignorar, bool waitFixedInicial = false)
    {
        // Records whether all pass-through colliders were being ignored at the start; the step-up
        // probe below requires that they were not.
        var ignoradoGeneral = IgnorarTodosPisables;

        if (ignorados.Contains(ignorar))
            yield break;

        var textoIgnorar = "Ignora\n\n" + (waitFixedInicial == true ? "en fixed" : "en colision");
        MivoroGizmoSpawner.DibujarTexto(textoIgnorar, ignorar.bounds.center, Color.red, 2f);

        foreach (var c in AttachedColliders)
        {
            Physics2D.IgnoreCollision(ignorar, c, true);
        }

        ignorados.Add(ignorar);

        // When started from the FixedUpdate sweep, the body may not have reached the collider yet,
        // so overlap is first measured one fixed step later.
        if (waitFixedInicial)
            yield return new WaitForFixedUpdate();

        distDePrueba = Rigid.Distance(ignorar);

        bool esEscalon = false;
        while (distDePrueba.isOverlapped || IgnorarTodosPisables)
        {
            yield return new WaitForFixedUpdate();

            // While falling through a collider found by the sweep, a circle of half the body's
            // width is cast down from a lowest point at Rigid.position.y - extents.y +
            // alturaEscalon. If it hits this same collider within reach, the body is lifted onto
            // it and the loop ends.
            if (waitFixedInicial && !ignoradoGeneral && Rigid.velocity.y < 0)
            {
                //escalon viniendo de arriba
                var desdeDondeElEscalonPasable = new Vector2(Rigid.position.x,
                    Rigid.position.y + (alturaEscalon - Bounds.extents.y + Bounds.extents.x));

                filtroPasables.useOutsideNormalAngle = false;

                cantCastHits = Physics2D.CircleCast(desdeDondeElEscalonPasable, Bounds.extents.x,
                    Vector2.down, filtroPasables, castHits, alturaEscalon);

                filtroPasables.useOutsideNormalAngle = true;

                for (int i = 0; i < cantCastHits; i++)
                {
                    if (castHits[i].collider == ignorar && castHits[i].distance > 0)
                    {
                        Debug.DrawRay(desdeDondeElEscalonPasable, Vector2.down
                            * (alturaEscalon - castHits[i].distance), Color.blue, 2f);
                        MivoroGizmoSpawner.DibujarTexto("<--Escalon pasable", castHits[i].point,
                            Color.blue, 2f);

                        // With alturaEscalon 0.2 and a hit distance of 0.15, the body is lifted by
                        // 0.05. Vertical speed then matches the platform's point velocity, or 0
                        // for a collider without a rigidbody.
                        Rigid.MovePosition(Rigid.position + Vector2.up
                            * (alturaEscalon - castHits[i].distance));

                        Rigid.velocity = new Vector2(Rigid.velocity.x, castHits[i].rigidbody ?
                            castHits[i].rigidbody.GetPointVelocity(castHits[i].point).y : 0);

                        esEscalon = true;

                        break;
                    }
                }

                if (esEscalon)
                    break;
            }

            // The distance is refreshed only while the collider exists and not all pass-through
            // colliders are being ignored.
            if (!IgnorarTodosPisables && ignorar)
            {
                distDePrueba = Rigid.Distance(ignorar);
            }
        }


        // Collision is restored for the colliders attached at this moment.
        ignorados.Remove(ignorar);

        foreach (var c in AttachedColliders)
        {
            Physics2D.IgnoreCollision(ignorar, c, false);
        }

        if (ignorar)
        {
            var textoDesIgnorar = "\nDesignora\n" + (waitFixedInicial == true ? "en fixed" : "en colision");
            MivoroGizmoSpawner.DibujarTexto(textoDesIgnorar, ignorar.bounds.center, Color.green, 2f);
        }
    }

    private IEnumerator Ignorar_legacy(Collider2D ignorar, bool waitFixedInicial = false)
    {
        if (ignorados.Contains(ignorar))
            yield break;

        var textoIgnorar = "Ignora\n\n" + (waitFixedInicial == true ? "en fixed" : "en colision");
        MivoroGizmoSpawner.DibujarTexto(textoIgnorar, ignorar.bounds.center, Color.red, 2f);

        foreach (var c in AttachedColliders)
        {
            Physics2D.IgnoreCollision(ignorar, c, true);
        }

        ignorados.Add(ignorar);

        if (waitFixedInicial)
            yield return new WaitForFixedUpdate();

        var escDetectado = false;

        if (waitFixedInicial && !IgnorarTodosPisables)
        {
            //escalon viniendo de arriba
            var desdeDondeElEscalonPasable = new Vector2(Rigid.position.x,
                Rigid.position.y + (alturaEscalon - Bounds.extents.y + Bounds.extents.x));

            filtroPasables.useOutsideNormalAngle = false;

            cantCastHits = Physics2D.CircleCast(desdeDondeElEscalonPasable, Bounds.extents.x,
                Vector2.down, filtroPasables, castHits, alturaEscalon);

            filtroPasables.useOutsideNormalAngle = true;

            for (int i = 0; i < cantCastHits; i++)
            {
                if (castHits[i].collider == ignorar)
                {
                    Debug.DrawRay(desdeDondeElEscalonPasable, Vector2.down
                        * (alturaEscalon - castHits[i].distance), Color.blue, 2f);
                    MivoroGizmoSpawner.DibujarTexto("<--Escalon pasable", castHits[i].point,
                        Color.blue, 2f);
                    escDetectado = true;
                    Rigid.MovePosition(Rigid.position + Vector2.up
                        * (alturaEscalon - castHits[i].distance));
                    break;
                }
            }
        }

        if (escDetectado == false)
        {

            distDePrueba = Rigid.Distance(ignorar);

            while (distDePrueba.isOverlapped || IgnorarTodosPisables)
            {
                yield return new WaitForFixedUpdate();

                distDePrueba = Rigid.Distance(ignorar);
            }
        }




        ignorados.Remove(ignorar);

        foreach (var c in AttachedColliders)
        {
            Physics2D.IgnoreCollision(ignorar, c, false);
        }

        var textoDesIgnorar = "\nDesignora\n" + (waitFixedInicial == true ? "en fixed" : "en colision");
        MivoroGizmoSpawner.DibujarTexto(textoDesIgnorar, ignorar.bounds.center, Color.green, 2f);
    }

    /// <summary>
    /// Holds the parts of a contact or raycast hit that this class reads, so the floor, ceiling and
    /// wall arrays can be filled from collision callbacks and from casts alike, and read in later
    /// steps.
    /// </summary>
    private struct ContactPoint2DWrapper
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public Vector2 normal;
        public Vector2 point;

        public void Copiar(ContactPoint2D punto)
        {
            collider = punto.collider;
            rigidbody = punto.rigidbody;
            normal = punto.normal;
            point = punto.point;
        }

        public void Copiar(RaycastHit2D ray)
        {
            collider = ray.collider;
            rigidbody = ray.rigidbody;
            normal = ray.normal;
            point = ray.point;
        }
    }
}
