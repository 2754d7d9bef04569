/*
 * A player character that turns a ControlGenerico's input into jumps, sideways movement, attacks,
 * shields, dashes and camouflage, driving the MivoroPlatformerConFisica on the same object through
 * delegates installed by the Control setter. Stackable state holders (MivoroPilaDeEstados, read as
 * booleans) gate those actions: gravity, acceleration and max-speed holders zero platformer values
 * while set, and LateUpdate puts the saved values back once they clear. An action that can't run
 * yet is kept as an intention for duracionIntencion seconds and retried each Update. Hits arrive
 * through Atacable, are checked at end of frame and may call Morir, which spawns effects, a ghost,
 * a corpse and a dropped weapon before destroying the object.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;

[DisallowMultipleComponent]
[RequireComponent (typeof(MivoroPlatformerConFisica))]
public class ShadowBrawler : PersonajeGenerico
{
    public static List<ShadowBrawler> Todos = new List<ShadowBrawler>();
    public static List<ShadowBrawler> Enabled = new List<ShadowBrawler>();
    public bool generarControlesDebug;
    public bool escudarAlSpawnear = true;
    [SerializeField] ControlGenerico control;
    /// <summary>
    /// Assigning installs three input delegates on the platformer, and they read the control field
    /// each time they are called. A null control installs delegates that give no jump and zero
    /// sideways input. A value written straight to the serialized field skips this setter, which is
    /// why Awake assigns it again.
    /// </summary>
    public ControlGenerico Control
    {
        get { return control; }
        set
        {
            control = value;
            if( control )
            {
                // Down plus jump on a floor that isn't solid gives false here, so Update can set
                // IgnorarPisables and drop through instead. On solid ground a press always jumps.
                // In the air HaySuelo is false, so a press returns true and the platformer decides
                // what happens.
                Platformer.ConfigControlSaltar(() =>
                {
                    // Si el juego está en pausa, no podés saltar
                    if( Time.timeScale == 0f )
                    {
                        return false;
                    }
                    // Si el movimiento está desactivado, no podés saltar
                    if( movimientoDesactivado )
                    {
                        return false;
                    }
                    // Controlar saltar en apoyo si apuntás para abajo
                    if( control.Saltar )
                    {
                        if( Platformer.HaySueloSolido )
                        {
                            return true;
                        }
                        else
                        {
                            if( control.Y < 0f && Platformer.HaySuelo )
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                });
                Platformer.ConfigControlSaltarReleased(() =>
                {
                    return control.SaltarReleased;
                });
                // Returns only -1, 0 or 1, so any stick tilt gives full input. The grip rules use
                // the angle from straight up: with anguloSoltarPared 20, a stick at (1,-1) is
                // 135°, past 110°, and drops the grip on a held wall; (1,0) is 90° and turns
                // gripping back on.
                Platformer.ConfigControlX(() =>
                {
                    // Si te aturdieron o mataron, no podés acelerar voluntariamente
                    if( movimientoDesactivado )
                    {
                        return 0f;
                    }
                    // This check comes before the zero-X return, so it still runs when X is 0: a
                    // stick pointing straight up (0°), or one left at rest, which Vector2.Angle
                    // reports as 0°, turns gripping back on.
                    if( !Platformer.AgarreHabilitado && Vector2.Angle(Vector2.up, new Vector2(Control.X, Control.Y)) < 90f + anguloSoltarPared )
                    {
                        Platformer.AgarreHabilitado = true;
                    }
                    if( Control.X == 0f )
                    {
                        return 0;
                    }
                    // Tengo que soltarme de la pared si es que apuntaste para el lado equivocado lo suficiente
                    if( Platformer.ColliderAgarrado && Platformer.AgarreHabilitado && Vector2.Angle(Vector2.up, new Vector2(Control.X, Control.Y)) > 90f + anguloSoltarPared )
                    {
                        Platformer.AgarreHabilitado = false;
                    }
                    if( Control.X > 0f )
                    {
                        return 1f;
                    }
                    else
                    {
                        return -1f;
                    }
                });
            }
            else
            {
                Platformer.ConfigControlSaltar(() =>
                {
                    return false;
                });
                Platformer.ConfigControlSaltarReleased(() =>
                {
                    return false;
                });
                Platformer.ConfigControlX(() =>
                {
                    return 0;
                });
            }
        }
    }
    public Jugador Jugador;
    /// <summary>
    /// Lets a ShadowBrawler be passed where a Jugador is expected, giving its linked Jugador.
    /// </summary>
    public static implicit operator Jugador(ShadowBrawler yo){ return yo.Jugador; }
    protected override ShadowBrawler ShadowBrawlerWrap{ get{return this;} }
    /// <summary>
    /// With no Jugador the team reads as -1 and writes are dropped.
    /// </summary>
    public override int Equipo
    {
        get
        {
            if( !Jugador )
            {
                return -1;
            }
            return Jugador.Equipo;
        }
        set
        {
            if( Jugador )
            {
                Jugador.Equipo = value;
            }
        }
    }
    /// <summary>
    /// With no Jugador the points read as 0 and writes are dropped.
    /// </summary>
    public float Puntos
    {
        get
        {
            if( !Jugador )
            {
                return 0f;
            }
            return Jugador.Puntos;
        }
        set
        {
            if( Jugador )
            {
                Jugador.Puntos = value;
            }
        }
    }
    public NinjaMuerto NinjaMuerto
    {
        get
        {
            if( !Jugador )
            {
                return null;
            }
            return Jugador.NinjaMuerto;
        }
    }
    Visible visible;
    /// <summary>
    /// Looked up once and cached. It stays null if the object has no Visible.
    /// </summary>
    public Visible Visible
    {
        get
        {
            if( !visible )
            {
                visible = GetComponent<Visible>();
            }
            return visible;
        }
    }
    VfxBasico vfxRunaKill;
    /// <summary>
    /// A value set on this character comes first; otherwise the Jugador's rune effect is used, or
    /// null with no Jugador.
    /// </summary>
    public VfxBasico VfxRunaKill
    {
        get
        {
            if( vfxRunaKill != null )
            {
                return vfxRunaKill;
            }
            if( !Jugador )
            {
                return null;
            }
            return Jugador.VfxRunaKill;
        }
        set { vfxRunaKill = value; }
    }
    /// <summary>
    /// Falls back to ColorIndexado.Oficialista when no Jugador is linked.
    /// </summary>
    public ColorIndexado Color
    {
        get
        {
            if( !Jugador )
            {
                return ColorIndexado.Oficialista;
            }
            return Jugador.Color;
        }
    }
    MivoroPlatformerConFisica platformer;
    /// <summary>
    /// Cached on first use; RequireComponent keeps the platformer on the object.
    /// </summary>
    MivoroPlatformerConFisica Platformer
    {
        get
        {
            if( !platformer )
            {
                platformer = GetComponent<MivoroPlatformerConFisica>();
            }
            return platformer;
        }
    }
    /// <summary>
    /// Not serialized, so these events are created in code for each instance and only get listeners
    /// added from code.
    /// </summary>
    [System.NonSerialized] public UnityEvent AlIniciarDash = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlFinalizarDash = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlActualizarAnimaciones = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlAtacar = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlFinalizarAtaque = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlIniciarEscudar = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlFinalizarEscudar = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlCaer = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlMorir = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlIniciarAturdimiento = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlFinalizarAturdimiento = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlCamuflar = new UnityEvent();
    [System.NonSerialized] public UnityEvent AlCamuflarNot = new UnityEvent();

    [Header("Acciones")]
    public bool direccionNeutraAfectadaPorFlip;
    /// <summary>
    /// When true, DireccionAccion mirrors its x while gripping a wall.
    /// </summary>
    public bool direccionAccionAntiPared;
    /// <summary>
    /// Stick magnitude that must be passed for a new action direction to be stored.
    /// </summary>
    public float umbralDireccionNeutra = 0.5f;
    /// <summary>
    /// Degrees below horizontal the stick must point before a wall grip is dropped.
    /// </summary>
    public float anguloSoltarPared = 20f;

    /// <summary>
    /// Last stick direction above the threshold, stored unnormalized; starts pointing right.
    /// </summary>
    Vector2 direccionAccion = Vector2.right;

    enum IntencionAccion { Nada, Ataque, Escudo, Movilidad }
    /// <summary>
    /// A stored intention counts only until duracionIntencion seconds after it was set: stored at
    /// t=10.0 with 0.75, it reads back until t=10.75 and then reads Nada. It also reads Nada while
    /// memoriaIntencionDeshabilitada is set, and storing while that is set clears it.
    /// </summary>
    ShadowBrawler.IntencionAccion IntencionGuardada
    {
        get
        {
            if( intencionGuardada == IntencionAccion.Nada )
            {
                return IntencionAccion.Nada;
            }
            else if( memoriaIntencionDeshabilitada )
            {
                return IntencionAccion.Nada;
            }
            else
            {
                if( Time.time <= marcaAccionIntencion + duracionIntencion )
                {
                    return intencionGuardada;
                }
                else
                {
                    return IntencionAccion.Nada;
                }
            }
        }
        set
        {
            if( memoriaIntencionDeshabilitada )
            {
                intencionGuardada = IntencionAccion.Nada;
            }
            else
            {
                intencionGuardada = value;
                marcaAccionIntencion = Time.time;
            }
        }
    }
    IntencionAccion intencionGuardada;
    float marcaAccionIntencion;
    /// <summary>
    /// The getter returns a normalized copy. While gripping with direccionAccionAntiPared, x is
    /// mirrored when its sign disagrees with the facing: facing right, (-1,0.5) becomes (1,0.5)
    /// before normalizing. The setter changes facing only for a nonzero x.
    /// </summary>
    public Vector2 DireccionAccion
    {
        get
        {
            Vector2 returnVector = direccionAccion;
            if( ColliderAgarrado && direccionAccionAntiPared && MiraDerecha == returnVector.x < 0f )
            {
                returnVector.x *= -1f;
            }
            returnVector.Normalize();
            return returnVector;
        }
        set
        {
            direccionAccion = value;
            if( value.x != 0f )
            {
                MiraDerecha = value.x > 0f;
            }
        }
    }
    /// <summary>
    /// Values put back by LateUpdate. These defaults apply only if LateUpdate runs before any
    /// setter has saved a real value.
    /// </summary>
    float gravedadPreEfecto = 1f;
    float aceleracionPreEfecto = 15;

    MivoroPilaDeEstados gravedadDesactivada = new MivoroPilaDeEstados();
    public UnityEvent AlWallJumpear { get { return Platformer.AlWallJumpear; } }
    public UnityEvent AlAterrizar { get { return Platformer.AlAterrizar; } }
    public UnityEvent AlSaltar { get { return Platformer.AlSaltar; } }
    public UnityEvent AlAgarrarse { get { return Platformer.AlAgarrarse; } }
    public UnityEvent AlSoltarse { get { return Platformer.AlSoltarse; } }
    /// <summary>
    /// Assigning through the property, compound assignment included, saves the current gravity only
    /// while the holder was inactive, so the 0 it writes is never saved as the original. Gravity
    /// stays 0 until the holder clears and LateUpdate restores it.
    /// </summary>
    public MivoroPilaDeEstados GravedadDesactivada
    {
        get { return gravedadDesactivada; }
        set
        {
            if( !gravedadDesactivada )
            {
                gravedadPreEfecto = Platformer.GravityScale;
            }
            if( gravedadDesactivada = value )
            {
                Platformer.GravityScale = 0f;
            }
        }
    }
    MivoroPilaDeEstados aceleracionDesactivada = new MivoroPilaDeEstados();
    /// <summary>
    /// Same save-then-zero pattern as GravedadDesactivada, for the platformer's acceleration.
    /// </summary>
    public MivoroPilaDeEstados AceleracionDesactivada
    {
        get { return aceleracionDesactivada; }
        set
        {
            if( !aceleracionDesactivada )
            {
                aceleracionPreEfecto = Platformer.Aceleracion;
            }
            if( aceleracionDesactivada = value )
            {
                Platformer.Aceleracion = 0f;
            }
        }
    }
    MivoroPilaDeEstados velocidadMaximaNoLimita = new MivoroPilaDeEstados();
    /// <summary>
    /// Nothing is saved here; LateUpdate turns the speed limit back on once the holder clears.
    /// </summary>
    public MivoroPilaDeEstados VelocidadMaximaNoLimita
    {
        get { return velocidadMaximaNoLimita; }
        set
        {
            if( velocidadMaximaNoLimita = value )
            {
                Platformer.VelocidadMaximaLimitante = false;
            }
        }
    }
    MivoroPilaDeEstados aturdido = new MivoroPilaDeEstados();
    /// <summary>
    /// True while any stun state from Aturdir is in the holder.
    /// </summary>
    public override bool Aturdido { get { return aturdido; } }
    /// <summary>
    /// Blocks jumping, sideways input and dashing, and makes Update take facing from the action
    /// direction.
    /// </summary>
    public MivoroPilaDeEstados movimientoDesactivado = new MivoroPilaDeEstados();
    /// <summary>
    /// While set, every incoming attack is ignored; Morir adds a "Muriendo" state to it.
    /// </summary>
    public MivoroPilaDeEstados invulnerable = new MivoroPilaDeEstados();
    public MivoroPilaDeEstados visibleInvertido = new MivoroPilaDeEstados();
    public MivoroPilaDeEstados visibleColoreado = new MivoroPilaDeEstados();
    public MivoroPilaDeEstados ataqueDesactivado = new MivoroPilaDeEstados();
    /// <summary>
    /// While set, no intention is remembered and any stored one reads as Nada.
    /// </summary>
    public MivoroPilaDeEstados memoriaIntencionDeshabilitada = new MivoroPilaDeEstados();
    public MivoroPilaDeEstados matrizDeAccionesOcupadas = new MivoroPilaDeEstados();
    /// <summary>
    /// Cleared completely when the character is stunned.
    /// </summary>
    public MivoroPilaDeEstados cargando = new MivoroPilaDeEstados();
    public MivoroPilaDeEstados animacionFlotando = new MivoroPilaDeEstados();
    Arma arma;
    /// <summary>
    /// Esto le setea esa arma y le borra el arma actual
    /// </summary>
    public Arma Arma
    {
        get { return arma; }
        set { Equipar( value, false ); }
    }
    public List<PowerUp> powerUps = new List<PowerUp>();
    /// <summary>
    /// Equipar and QuitarPowerup keep each power-up in this list at most once.
    /// </summary>
    public List<PowerUp> PowerUps { get { return powerUps; } set { powerUps = value; } }
    public Arma armaInicial;
    HabilidadProteccion habilidadDefensiva;
    /// <summary>
    /// The setter goes through Equipar, so assigning null leaves the current ability in place.
    /// </summary>
    public HabilidadProteccion HabilidadDefensiva { get { return habilidadDefensiva; } set { Equipar( value ); } }
    public HabilidadProteccion habilidadDefensivaInicial;
    HabilidadMovilidad habilidadMovilidad;
    public HabilidadMovilidad HabilidadMovilidad { get { return habilidadMovilidad; } set { Equipar( value ); } }
    public HabilidadMovilidad habilidadMovilidadInicial;
    bool blanco = true;
    /// <summary>
    /// The event fired depends on what Visible reports now, not on the new value: AlCamuflarNot if
    /// fully or partly visible, otherwise AlCamuflar.
    /// </summary>
    public bool Blanco
    {
        get
        {
            return blanco;
        }
        set
        {
            blanco = value;
            if( Visible.TotalmenteVisible || Visible.ParcialmenteVisible )
            {
                AlCamuflarNot.Invoke();
            }
            else
            {
                AlCamuflar.Invoke();
            }
        }
    }

    Atacable atacable;
    /// <summary>
    /// Added to the object if missing, so Awake's subscription always has a component to attach to.
    /// </summary>
    public Atacable Atacable
    {
        get
        {
            if( !atacable )
            {
                atacable = GetComponent<Atacable>();
                if( !atacable )
                {
                    atacable = gameObject.AddComponent<Atacable>();
                }
            }
            return atacable;
        }
    }

    [Header( "Fx" )]
    public VfxBasico VfxMorir;
    public Fantasmin FantasminPrefab;
    public override Vector2 Velocidad{ get { return Platformer.VelocidadRigid; } set { Platformer.VelocidadRigid = value; } }
    public float VelocidadLateralRelativa { get { return Platformer.VelocidadLateralRelativa; } }
    /// <summary>
    /// Set in Update from the wall, the action direction or the velocity, and by the
    /// DireccionAccion setter.
    /// </summary>
    public bool MiraDerecha { get; private set; }
    public bool HaySuelo{ get { return Platformer.HaySuelo; } }
    public bool HaySueloSolido{ get { return Platformer.HaySueloSolido; } }
    public Bounds Bounds{ get { return Platformer.Bounds; } }
    public bool HabiaSuelo{ get { return Platformer.HabiaSuelo; } }
    public float VelocidadMaxima{ get { return Platformer.VelocidadMaxima; } set { Platformer.VelocidadMaxima = value; } }
    public float FuerzaDeSalto{ get { return Platformer.FuerzaDeSalto; } set { Platformer.FuerzaDeSalto = value; } }
    public bool IgnorarPisables{ get { return Platformer.IgnorarTodosPisables; } set { Platformer.IgnorarTodosPisables = value; } }
    public Collider2D ColliderAgarrado { get { return Platformer.ColliderAgarrado; } }

    /// <summary>
    /// Seconds a stored intention stays valid.
    /// </summary>
    public float duracionIntencion = 0.75f;

    public static ShadowBrawler PrefabDefault { get { return null; } }

    /// <summary>
    /// Registers the instance, copies the layer masks into the platformer and subscribes to hits. A
    /// dash makes the current jump non-interruptible. With no serialized control and
    /// generarControlesDebug set, an InputMultiple wrapping InputTodos and ControlBot is created
    /// and assigned.
    /// </summary>
    void Awake()
    {
        Todos.Add(this);
        Platformer.LayersPasables = ConfiguracionShadowBrawlers.LayerMaskPasables;
        Platformer.LayersSolidos = ConfiguracionShadowBrawlers.LayerMaskSolidos;
        Atacable.AlRecibirAtaque.AddListener(AlRecibirAtaque);
        AlIniciarDash.AddListener(()=>
        {
            Platformer.saltoInterrumpible = false;
        });
        if( control )
        {
            Control = control;
        }
        else
        {
            if( generarControlesDebug )
            {
                var inputMultiple = gameObject.AddComponent<InputMultiple>();
                inputMultiple.entradas = new ControlGenerico[] { gameObject.AddComponent<InputTodos>() , gameObject.AddComponent<ControlBot>() };
                Control = inputMultiple;
            }
        }
    }
    /// <summary>
    /// Global hooks: creation is reported from Start, death from Morir, and non-lethal hits from
    /// the delayed hit check.
    /// </summary>
    public static UnityEventPersonaje AlReportarCreacion = new UnityEventPersonaje();
    public static UnityEventAtaquePersonaje AlReportarMuerte = new UnityEventAtaquePersonaje();
    public static UnityEventAtaquePersonaje AlReportarNoMuerte = new UnityEventAtaquePersonaje();
    void OnEnable()
    {
        if( !Enabled.Contains( this ) )
        {
            Enabled.Add( this );
        }
    }
    void OnDisable()
    {
        Enabled.Remove( this );
    }
    /// <summary>
    /// Fills any slot still empty with its initial item. The weapon copy made here is a scene
    /// object, so Equipar reparents it rather than copying it again. After reporting creation it
    /// waits one frame, then waits out any pause, then shields without storing an intention.
    /// </summary>
    IEnumerator Start()
    {
        if( !HabilidadDefensiva )
        {
            HabilidadDefensiva = habilidadDefensivaInicial;
        }
        if( !HabilidadMovilidad )
        {
            HabilidadMovilidad = habilidadMovilidadInicial;
        }
        if( !Arma )
        {
            Arma = Instantiate( armaInicial );
        }
        AlReportarCreacion.Invoke( this );
        yield return null;
        if( escudarAlSpawnear )
        {
            while( Time.timeScale == 0f)
            {
                yield return null;
            }
            Escudar( false );
        }
    }
    void OnDestroy()
    {
        Todos.Remove(this);
    }

    /// <summary>
    /// The checks run after all of this frame's updates, so an attack interrupted or
    /// invulnerability gained later in the same frame still counts.
    /// </summary>
    void AlRecibirAtaque( Ataque ataque )
    {
        StartCoroutine( AlRecibirAtaqueRetrasado( ataque ) );
    }
    IEnumerator AlRecibirAtaqueRetrasado( Ataque ataque )
    {
        // A hit is ignored if the attack is gone, the target is invulnerable, the attack was
        // interrupted, or both sides share a team.
        yield return new WaitForEndOfFrame();
        if( !ataque )
        {
            yield break;
        }
        if( invulnerable )
        {
            yield break;
        }
        if( ataque.Interrumpido )
        {
            yield break;
        }
        if( Jugador.MismoEquipo( ataque, this ) )
        {
            yield break;
        }
        if( ataque.esLetal )
        {
            Morir( ataque );
            // A ranged, interruptible attack that kills is treated as a Flecha; unless it pierces
            // it is marked interrupted, so it stops at this target.
            if( ataque.esDeRango && ataque.interrumpible )
            {
                var a = ataque as Flecha;
                if( !a.atraviesa )
                {
                    a.Interrumpido = true;
                }
            }
        }
        else
        {
            AlReportarNoMuerte.Invoke( ataque, this );
        }
    }

    /// <summary>
    /// The death is reported before anything else. The invulnerable state keeps any remaining hit
    /// checks on this character from calling Morir again. The GameObject is destroyed through
    /// InstantReplay, and AlMorir fires last.
    /// </summary>
    public void Morir( Ataque ataque )
    {
        AlReportarMuerte.Invoke( ataque, this );
        if( !ataque )
        {
            Debug.LogError( "Siempre debe haber ataque que cause muerte, aunque sea un dummy" );
        }
        if( Arma )
        {
            Arma.Morir();
        }
        invulnerable += new MivoroEstado( "Muriendo" );
        // The killer's rune effect, in the attack's color, takes precedence over this character's
        // own rune, which uses a scene palette color.
        if( ataque.jugador && ataque.jugador.VfxRunaKill )
        {
            var newVfxKill = Instanciador.Instantiate( ataque.jugador.VfxRunaKill, transform.position, Quaternion.identity, ataque.Color );
            // The Jugador is kept in a local because the closure runs after this object is
            // destroyed.
            var jugadorbuffer = Jugador;
            var flipFlopFantasma = false;
            // The predicate stays true until the player's Fantasmin has shown up in fantasmines
            // and then left it, or the player is gone. The flag keeps a ghost that isn't
            // registered yet from ending it: no ghost gives true, ghost seen sets the flag and
            // gives true, ghost removed gives false. The callback disables the effect.
            newVfxKill.StartCoroutine( Mivoro.EsperarFalseYEntonces( () =>
            {
                if( jugadorbuffer )
                {
                    if( flipFlopFantasma )
                    {
                        return Fantasmin.fantasmines.ContainsKey( jugadorbuffer );
                    }
                    else
                    {
                        if( Fantasmin.fantasmines.ContainsKey( jugadorbuffer ) )
                        {
                            flipFlopFantasma = true;
                        }
                        return true;
                    }
                }
                return false;
            }, () =>
            {
                newVfxKill.enabled = false;
            } ) );
        }
        else if( VfxRunaKill )
        {
            var newVfxKill = Instanciador.Instantiate( VfxRunaKill, transform.position, Quaternion.identity, PaletasDeColores.Escenario( 2, false ) );
            var jugadorbuffer = Jugador;
            var flipFlopFantasma = false;
            // Same ghost-tracking predicate as the killer-rune branch, applied to this character's
            // own rune.
            newVfxKill.StartCoroutine( Mivoro.EsperarFalseYEntonces( () =>
            {
                if( jugadorbuffer )
                {
                    if( flipFlopFantasma )
                    {
                        return Fantasmin.fantasmines.ContainsKey( jugadorbuffer );
                    }
                    else
                    {
                        if( Fantasmin.fantasmines.ContainsKey( jugadorbuffer ) )
                        {
                            flipFlopFantasma = true;
                        }
                        return true;
                    }
                }
                return false;
            }, () =>
            {
                newVfxKill.enabled = false;
            } ) );
        }
        if( VfxMorir )
        {
            // Rotated to the attack direction; the color is the killer's or this character's, set
            // by ConfiguracionShadowBrawlers.FxKillColorKiller.
            Instanciador.Instantiate( VfxMorir, transform.position, Mivoro.QuaternionEuler( ataque.Direccion ), ConfiguracionShadowBrawlers.FxKillColorKiller ? ataque.Color : Color );
        }
        if( FantasminPrefab )
        {
            Instantiate( FantasminPrefab, transform.position, Quaternion.identity ).Jugador = Jugador;
        }
        if( NinjaMuerto )
        {
            // The corpse faces the attack's horizontal direction and takes the animator controller
            // of the Jugador's skin.
            var ninja = Instantiate( NinjaMuerto, transform.position, Quaternion.identity );
            ninja.MiraDerecha = ataque.Direccion.x > 0f;
            ninja.Animator.runtimeAnimatorController = Jugador.Skin.Animator.runtimeAnimatorController;
            ninja.Jugador = Jugador;
        }
        // Only a weapon whose Id differs from the initial weapon's is dropped as an item, with a
        // flag taken from the attack's horizontal direction.
        if( Arma && !armaInicial.Id.Equals( Arma.Id ) )
        {
            Item.Generar( Position, Arma, ataque.Direccion.x > 0f );
        }
        InstantReplay.InstantReplay.Destroy( gameObject, true );
        AlMorir.Invoke();
    }
    public override void Aturdir( float t )
    {
        var nuevoEstado = new MivoroEstado( "Aturdido", t );
        if( !Aturdido )
        {
            StartCoroutine( TriggerAccionesAturdimiento() );
        }
        aturdido += nuevoEstado;
        movimientoDesactivado += nuevoEstado;
        visibleColoreado += nuevoEstado;
        ataqueDesactivado += nuevoEstado;
        cargando.Clear();
    }
    /// <summary>
    /// StartCoroutine runs this up to the first yield before Aturdir adds the state, so
    /// AlIniciarAturdimiento listeners still see Aturdido false. The yield makes the loop check
    /// only after the state is in place.
    /// </summary>
    IEnumerator TriggerAccionesAturdimiento()
    {
        AlIniciarAturdimiento.Invoke();
        yield return null;
        while( Aturdido )
        {
            yield return null;
        }
        AlFinalizarAturdimiento.Invoke();
    }
    /// <summary>
    /// The old weapon is destroyed only when destruir is set and it sits in a loaded scene;
    /// otherwise it just loses its Creador. A new weapon not in a loaded scene, such as a prefab
    /// asset, is instantiated as a child. A scene object is reparented with its local transform
    /// kept.
    /// </summary>
    public void Equipar( Arma arma, bool destruir = false )
    {
        if( this.arma )
        {
            if( destruir && this.arma.gameObject.scene.rootCount > 0 )
            {
                Destroy( this.arma.gameObject );
            }
            else
            {
                this.arma.Creador = null;
            }
        }
        if( arma )
        {
            if( arma.gameObject.scene.rootCount == 0 )
            {
                arma = Instantiate(arma, transform);
            }
            else
            {
                arma.transform.SetParent( transform, false );
            }
            this.arma = arma;
            this.arma.Creador = this;
            this.arma.gameObject.SetActive( true );
        }
    }
    /// <summary>
    /// Same instantiate-or-reparent rule as the weapon overload, but the previous ability is
    /// neither destroyed nor unlinked. Null is ignored.
    /// </summary>
    public void Equipar( HabilidadProteccion defensa )
    {
        if( defensa )
        {
            if( defensa.gameObject.scene.rootCount == 0 )
            {
                defensa = Instantiate( defensa, transform );
            }
            else
            {
                defensa.transform.SetParent( transform, false );
            }
            habilidadDefensiva = defensa;
            habilidadDefensiva.Creador = this;
            habilidadDefensiva.gameObject.SetActive( true );
        }
    }
    /// <summary>
    /// Same as the defensive overload, for the mobility ability.
    /// </summary>
    public void Equipar( HabilidadMovilidad movilidad )
    {
        if( movilidad )
        {
            if( movilidad.gameObject.scene.rootCount == 0 )
            {
                movilidad = Instantiate( movilidad, transform );
            }
            else
            {
                movilidad.transform.SetParent( transform, false );
            }
            habilidadMovilidad = movilidad;
            habilidadMovilidad.Creador = this;
            habilidadMovilidad.gameObject.SetActive( true );
        }
    }
    public void Equipar( PowerUp powerUp )
    {
        if( !PowerUps.Contains( powerUp ) )
        {
            PowerUps.Add( powerUp );
        }
    }
    public void QuitarPowerup( PowerUp powerUp )
    {
        if( PowerUps.Contains( powerUp ) )
        {
            PowerUps.Remove( powerUp );
        }
    }
    /// <summary>
    /// While gripping, the character faces the held wall's side, from its contact normal (normal.x
    /// &lt; 0 faces right). While movement is disabled, facing comes from the action direction.
    /// Otherwise it follows sideways velocity and is kept at 0.
    /// </summary>
    void Update()
    {
        if( ColliderAgarrado )
        {
            if( Platformer.ColliderAgarradoDistance.isOverlapped )
            {
                MiraDerecha = Platformer.ColliderAgarradoDistance.normal.x < 0f;
            }
        }
        else if( movimientoDesactivado )
        {
            MiraDerecha = DireccionAccion.x == 0f ? MiraDerecha : DireccionAccion.x > 0f;
        }
        else 
        {
            if( Platformer.VelocidadLateralRelativa != 0f )
            {
                MiraDerecha = Platformer.VelocidadLateralRelativa > 0f;
            }
        }
        // Acciones de ataque, escudo, y dash
        if( Control )
        {
            ActualizarDireccionAccion();
            // Direct presses may store an intention when the action isn't ready. The retries below
            // pass false, so a retry never refreshes the expiry time.
            if( Control.Atacar )
            {
                Atacar( true );
            }
            if( Control.Escudar && !Aturdido )
            {
                Escudar( true );
            }
            if( Control.Dashear && !Aturdido )
            {
                Dashear( true );
            }

            if( Control.Camuflar && !Aturdido )
            {
                Blanco = !Blanco;
            }

            if( IntencionGuardada != IntencionAccion.Nada )
            {
                if( IntencionGuardada == IntencionAccion.Escudo )
                {
                    Escudar( false );
                }
                else if( IntencionGuardada == IntencionAccion.Ataque )
                {
                    Atacar( false );
                }
                else if( IntencionGuardada == IntencionAccion.Movilidad )
                {
                    Dashear( false );
                }
            }
            // Drop-through: down plus jump on a floor that isn't solid starts ignoring
            // pass-through platforms (the jump delegate refuses that jump), and stops once the
            // stick's Y is no longer negative.
            if( IgnorarPisables )
            {
                if( Control.Y >= 0f )
                {
                    IgnorarPisables = false;
                }
            }
            else
            {
                if( HaySuelo && Control.Y < 0f && Control.Saltar && !HaySueloSolido )
                {
                    IgnorarPisables = true;
                }
            }
        }

        // Fires every frame, even without a control.
        AlActualizarAnimaciones.Invoke();
    }
    /// <summary>
    /// With umbralDireccionNeutra 0.5, a stick at (0.3,0.3), magnitude 0.42, keeps the previous
    /// direction and (0.6,0) replaces it. In the neutral zone, with the flip option, x keeps its
    /// size but follows facing: (-0.8,0.2) facing right becomes (0.8,0.2). Purely vertical
    /// directions are left alone.
    /// </summary>
    void ActualizarDireccionAccion()
    {
        var control = new Vector2( Control.X, Control.Y );
        if( control.magnitude > umbralDireccionNeutra )
        {
            direccionAccion = control;
        }
        else
        {
            if( direccionNeutraAfectadaPorFlip && direccionAccion.x != 0f )
            {
                direccionAccion.x = Mathf.Abs( direccionAccion.x ) * ( MiraDerecha ? 1f : -1f );
            }
        }
    }
    /// <summary>
    /// Puts back the saved gravity and acceleration and turns the speed limit back on each frame
    /// the matching holder is clear.
    /// </summary>
    void LateUpdate()
    {
        if( !GravedadDesactivada )
        {
            Platformer.GravityScale = gravedadPreEfecto;
        }
        if( !AceleracionDesactivada )
        {
            Platformer.Aceleracion = aceleracionPreEfecto;
        }
        if( !VelocidadMaximaNoLimita )
        {
            Platformer.VelocidadMaximaLimitante = true;
        }
    }

    public void Soltarse()
    {
        Platformer.Soltarse();
    }

    /// <summary>
    /// No weapon or a disabled attack returns without storing anything. A weapon that isn't ready
    /// stores the intention if asked. A pause returns without storing. A successful attack clears
    /// any stored intention.
    /// </summary>
    public void Atacar( bool guardarIntencion = true )
    {
        if( !Arma )
            return;
        if( ataqueDesactivado )
            return;
        if( !Arma.Disponible )
        {
            if( guardarIntencion )
            {
                IntencionGuardada = IntencionAccion.Ataque;
            }
            return;
        }
        if( Time.timeScale == 0f )
        {
            return;
        }
        Arma.Atacar(DireccionAccion);
        IntencionGuardada = IntencionAccion.Nada;
    }
    /// <summary>
    /// Same order as Atacar, with movimientoDesactivado as the blocking holder.
    /// </summary>
    public void Dashear( bool guardarIntencion = true )
    {
        if( !HabilidadMovilidad )
            return;
        if( movimientoDesactivado )
            return;
        if( !HabilidadMovilidad.Disponible )
        {
            if( guardarIntencion )
            {
                IntencionGuardada = IntencionAccion.Movilidad;
            }
            return;
        }
        if( Time.timeScale == 0f )
        {
            return;
        }
        HabilidadMovilidad.Activar();
        IntencionGuardada = IntencionAccion.Nada;
    }
    /// <summary>
    /// No blocking holder is checked. An intention is stored only while no protection is active, so
    /// pressing again during a shield queues nothing.
    /// </summary>
    public void Escudar( bool guardarIntencion = true )
    {
        if( !HabilidadDefensiva )
            return;
        if( !HabilidadDefensiva.Disponible )
        {
            if( guardarIntencion && HabilidadDefensiva.proteccionActiva == null )
            {
                IntencionGuardada = IntencionAccion.Escudo;
            }
            return;
        }
        if( Time.timeScale == 0f )
        {
            return;
        }
        HabilidadDefensiva.Activar();
        IntencionGuardada = IntencionAccion.Nada;
    }
}
