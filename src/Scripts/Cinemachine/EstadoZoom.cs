/*
 * Holds one zoom request: a zoom factor, a focus (either a Transform to follow or a fixed world
 * position), timing values and the curves for the transition. The constructor overloads come in
 * Vector3/Transform pairs, with or without a factor and with optional identifier, duration, entry
 * time, speed, clock flag and curve. Each overload forwards to the full constructor, which
 * replaces negative or missing values with those in ZoomManager.Default and records the start
 * time. After that, ZoomActual gives the entry progress and Eliminar decides whether the request
 * has ended. Both measure elapsed time against tInicial, using the clock chosen by UnscaledTime.
 */
using UnityEngine;

/// <summary>
/// Lets Unity serialize the public fields when an EstadoZoom is held in a serialized field, so they
/// show in the inspector. Unity does not serialize the private factorZoom or the auto-properties,
/// because it only serializes fields.
/// </summary>
[System.Serializable]
public class EstadoZoom
{
    // Propiedades
    private float factorZoom;
    /// <summary>
    /// Length of the entry transition, in seconds of whichever clock UnscaledTime picks. ZoomActual
    /// divides the elapsed time by it to get the curve position. A value of 0 makes ZoomActual
    /// return 1 straight away instead of dividing by zero, because elapsed time is never below 0.
    /// </summary>
    public float TiempoEntrada;
    /// <summary>
    /// In this class only the constructor touches this value. A negative argument is replaced with
    /// ZoomManager.Default.advanced.velocidadMovimiento.
    /// </summary>
    public float VelocidadMovimiento;
    /// <summary>
    /// Label for the request. The constructor replaces a null or empty value with the manager's
    /// advanced default identifier, so after construction it is never null or empty unless it is
    /// reassigned.
    /// </summary>
    public string Identificador;
    /// <summary>
    /// Lifetime in seconds, measured from tInicial. Any negative value means there is no time
    /// limit, and Eliminar then only ends the request on interruption or loss of the target. A
    /// value of 0 makes Eliminar true on its first read. The constructor stores this as given and
    /// does not fall back to a manager default.
    /// </summary>
    public float Duracion;
    /// <summary>
    /// Transform to focus on. If it was non-null when the request was built and later becomes null
    /// or is destroyed, Eliminar reports the request as finished, as long as
    /// seEliminaAlPerderObjeto is set. Constructors that take a Vector3 pass null here.
    /// </summary>
    public Transform ObjetivoFoco;
    /// <summary>
    /// Fixed world point to focus on. Constructors that take a Transform set this to Vector3.zero,
    /// so it only carries meaning for position-based requests.
    /// </summary>
    public Vector3 PosicionFoco;
    /// <summary>
    /// Curve that ZoomActual samples during the entry phase, at inputs from 0 up to (but not
    /// including) 1. The constructor fills it from ZoomManager.Default when none is given.
    /// Overloads that take a single curve put that same curve here and in CurvaSalida.
    /// </summary>
    public AnimationCurve CurvaEntrada;
    /// <summary>
    /// Exit curve. The constructor fills it from ZoomManager.Default when it is null. ZoomActual
    /// does not read it.
    /// </summary>
    public AnimationCurve CurvaSalida;
    /// <summary>
    /// Defaults to true through the field initializer, and no constructor changes it. Clear it
    /// after construction if the request should keep running after its ObjetivoFoco is destroyed.
    /// </summary>
    public bool seEliminaAlPerderObjeto = true;
    /// <summary>
    /// When set, Eliminar returns true no matter how much time is left. The listener added by
    /// VincularInterrupcion sets it, and it can also be set directly. Nothing in this class clears
    /// it again.
    /// </summary>
    public bool Interrumpido;

    /// <summary>
    /// Picks Time.unscaledTime over Time.time for tInicial, Eliminar and ZoomActual. Only the
    /// constructor can set it, so all three always use the same clock. With unscaled time, the zoom
    /// keeps running while Time.timeScale is 0.
    /// </summary>
    public bool UnscaledTime { get; private set; }
    /// <summary>
    /// Clock reading when the instance was constructed, on the clock picked by UnscaledTime. Both
    /// elapsed-time calculations subtract it. Because of this, the zoom's timing starts when the
    /// object is built, not when something first applies it.
    /// </summary>
    public float tInicial { get; private set; }
    /// <summary>
    /// Records whether ObjetivoFoco was a live object at construction. This lets Eliminar tell a
    /// position-based request, which never had a target, apart from a target-based one whose target
    /// has since been lost.
    /// </summary>
    private bool comenzoConObjetoFoco;

    /// <summary>
    /// Sentinel for "no entry time given". Because it is negative, the full constructor swaps in
    /// ZoomManager.Default.tiempoEntrada.
    /// </summary>
    private const float tiempoEntradaDefault = -1f;
    /// <summary>
    /// Sentinel for "no movement speed given". Because it is negative, the constructor swaps in the
    /// manager's advanced default speed.
    /// </summary>
    private const float velocidadMovimientoDefault = -1f;
    /// <summary>
    /// Clock flag used by every overload that takes no bool. Such requests run on unscaled time.
    /// </summary>
    private const bool unscaledDefault = true;
    /// <summary>
    /// Duration used by overloads that take none. The constructor keeps it as is, and since it is
    /// negative, Eliminar treats the request as having no time limit.
    /// </summary>
    private const float duracionDefault = -1f;
    /// <summary>
    /// Identifier passed by overloads that take none. The full constructor then applies its
    /// null-or-empty check to whatever arrives.
    /// </summary>
    private const string indentificadorDefault = "";
    /// <summary>
    /// Factor passed by the overloads that omit the zoom factor. Since it is negative, the
    /// constructor's raw-argument check replaces it with ZoomManager.Default.factorZoom.
    /// </summary>
    private const float factorZoomDefault = -1f;

    // Debe eliminarse?
    public bool Eliminar
    {
        // Computed on every read, with nothing cached, so the result changes as the clock advances
        // or the target is destroyed. The checks run in order: target loss, then interruption,
        // then duration. Any of the first two ends the request even when Duracion is negative. The
        // check on !ObjetivoFoco uses Unity's object comparison, so a destroyed Transform counts
        // the same as null.
        get
        {
            // Retorna verdadero si debe eliminarse al perder el objeto, comenzó con un objetivo focal y luego se eliminó
            if (seEliminaAlPerderObjeto && comenzoConObjetoFoco && !ObjetivoFoco) return true;

            // Se le dio la orden de interrumpiese
            if (Interrumpido) return true;

            // Si no tiene duracion entonces retorna falso
            if (Duracion < 0) return false;
            // Elapsed time on the chosen clock compared with Duracion, inclusive. For example,
            // tInicial 10 and Duracion 2 give false at time 11.9 and true at 12.0. A request is
            // built as unscaled by default, so pausing with timeScale 0 does not stop it from
            // expiring.
            return (UnscaledTime ? Time.unscaledTime : Time.time) - tInicial >= Duracion;
        }
    }

    /// <summary>
    /// Zoom factor, kept at 1 or above by the setter. ZoomActual does not use it. ZoomActual only
    /// reports entry progress.
    /// </summary>
    public float FactorZoom
    {
        // Returns the stored, already clamped value. It is never below 1 once the constructor has
        // run.
        get { return factorZoom; }
        // Clamps on every write. For example, 0.5 and 0 both become 1, while 3 stays 3. Because
        // the field is private and not serialized, this setter is the only way the value changes.
        set { factorZoom = Mathf.Max(1f, value); }
    }

    // Funciones
    public void VincularInterrupcion(UnityEngine.Events.UnityEvent evento)
    {
        // The variable has to be declared and set to null before the lambda is assigned. The
        // lambda captures this variable, and C# would otherwise reject its use inside its own
        // initializer. The captured variable then holds the delegate itself, so it can remove
        // itself.
        UnityEngine.Events.UnityAction accion = null;

        // Listener that marks the request as interrupted the first time the event fires. If
        // VincularInterrupcion is called several times, several listeners are added, and each
        // removes only itself.
        accion = () =>
        {
            // After this, Eliminar returns true on its next read, whatever the duration or target
            // state.
            Interrumpido = true;

            // Removes exactly the delegate that was added, so it fires only once. Afterwards the
            // event no longer holds a reference to this lambda, or through it to this instance.
            evento.RemoveListener(accion);
        };

        // Crear la referencia al evento según el evento que quieren que detenga el zoom
        evento.AddListener(accion);
    }

    /// <summary>
    /// Gives entry progress as the curve value while the entry phase lasts, and then exactly 1. The
    /// result does not include FactorZoom.
    /// </summary>
    public float ZoomActual()
    {
        // Branches on the same clock used to set tInicial, so the elapsed time is never mixed
        // between scaled and unscaled time.
        if (UnscaledTime)
        {
            // For example, with TiempoEntrada 0.5, an elapsed time of 0.25 samples CurvaEntrada at
            // 0.5. From an elapsed time of 0.5 onward, the method returns the constant 1 instead
            // of sampling the curve at its end.
            return (Time.unscaledTime - tInicial < TiempoEntrada) ?
            CurvaEntrada.Evaluate((Time.unscaledTime - tInicial) / TiempoEntrada) :
            1;
        }
        else
        {
            // Same calculation on Time.time. A slower timeScale stretches the entry in real time,
            // and a timeScale of 0 freezes it partway.
            return (Time.time - tInicial < TiempoEntrada) ?
            CurvaEntrada.Evaluate((Time.time - tInicial) / TiempoEntrada) :
            1;
        }
    }
    // Constructores

    // EstadoZoom(float, string, float, float, bool, float, Transform, Vector3, AnimationCurve, AnimationCurve) : el resto
    public EstadoZoom(float _factorZoom, string _identificador, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime, float _duracion,
    Transform _objetivoFoco, Vector3 _posicionFoco,
    AnimationCurve _curvaEntrada, AnimationCurve _curvaSalida)
    {
        // The setter clamps first, but the fallback tests the raw argument. So -1 ends up as the
        // manager's default factor (also clamped), while 0.5 or 0 become 1 and keep that value
        // instead of falling back.
        FactorZoom = _factorZoom; if (_factorZoom < 0) FactorZoom = ZoomManager.Default.factorZoom;
        // A null or empty identifier falls back to
        // ZoomManager.Default.advanced.indentificadorDefault. Every overload routes through this
        // line, including those that take no identifier.
        Identificador = _identificador; if (string.IsNullOrEmpty(Identificador)) Identificador = ZoomManager.Default.advanced.indentificadorDefault;
        // Only negative values fall back to ZoomManager.Default.tiempoEntrada. An explicit 0 is
        // kept and makes the entry instant in ZoomActual.
        TiempoEntrada = _tiempoEntrada; if (TiempoEntrada < 0) TiempoEntrada = ZoomManager.Default.tiempoEntrada;
        // Only negative speeds fall back to the manager's advanced default. Zero and positive
        // values are kept as given.
        VelocidadMovimiento = _velocidadMovimiento; if (VelocidadMovimiento < 0) VelocidadMovimiento = ZoomManager.Default.advanced.velocidadMovimiento;
        UnscaledTime = _unscaledTime;
        // Duracion has no fallback. A negative value stays negative and means there is no time
        // limit in Eliminar.
        Duracion = _duracion;
        // Position-based overloads pass null, so their requests never end through target loss.
        ObjetivoFoco = _objetivoFoco;
        // Unity's implicit bool conversion gives true only for a live Transform. A destroyed
        // object passed in counts as no target, just as null does.
        comenzoConObjetoFoco = ObjetivoFoco;
        // Transform-based overloads pass Vector3.zero. Position-based overloads pass the caller's
        // point.
        PosicionFoco = _posicionFoco;
        // A null entry curve falls back to ZoomManager.Default.curvaEntrada. Overloads without a
        // curve always pass null, so they always get the manager's curve.
        CurvaEntrada = _curvaEntrada; if (CurvaEntrada == null) CurvaEntrada = ZoomManager.Default.curvaEntrada;
        // A null exit curve is filled from ZoomManager.Default. Overloads with one curve argument
        // pass that same curve for both this field and CurvaEntrada.
        CurvaSalida = _curvaSalida; if (CurvaSalida == null) CurvaSalida = ZoomManager.Default.curvaEntrada;
        // Sampled last, so the start time is the moment the object is constructed. Eliminar and
        // ZoomActual measure all elapsed time from here. For example, building a request at time 5
        // with Duracion 3 makes Eliminar true from time 8 on that clock.
        tInicial = _unscaledTime ? Time.unscaledTime : Time.time;
    }
    // EstadoZoom(float, Vector3)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, float)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, float)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, float, float)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, float, float)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, float, float, float)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, float, float, float)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, float)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, float)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, float, float)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, float, float)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, float, float, float)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, float, float, float)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, bool _unscaledTime) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, bool _unscaledTime) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, float, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, float, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, float, float, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, float, float, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, float, float, float, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, float, float, float, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, float, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    bool _unscaledTime) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, float, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    bool _unscaledTime) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, float, float, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, float, float, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, string, float, float, float, bool)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(float, Transform, string, float, float, float, bool)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(float, Vector3, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, float, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, float, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, float, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, float, float, float, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, float, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, float, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Vector3, string, float, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(float, Transform, string, float, float, float, bool, AnimationCurve)
    public EstadoZoom(float _factorZoom, Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(_factorZoom, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // Constructores sin factor de zoom
    // EstadoZoom(Vector3)
    public EstadoZoom(Vector3 _posicionFoco) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform)
    public EstadoZoom(Transform _objetivoFoco) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string)
    public EstadoZoom(Transform _objetivoFoco, string _identificador) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, float)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, float)
    public EstadoZoom(Transform _objetivoFoco, float _duracion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, float, float)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, float, float)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, unscaledDefault,
    _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, float, float, float)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, float, float, float)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, float)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, float)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, float, float)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, float, float)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, float, float, float)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, float, float, float)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento, unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, bool)
    public EstadoZoom(Vector3 _posicionFoco, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime,
    duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, bool)
    public EstadoZoom(Transform _objetivoFoco, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime,
    duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, bool)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime,
    duracionDefault,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, bool)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime,
    duracionDefault,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, float, bool)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, float, bool)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, float, float, bool)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, float, float, bool)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, float, float, float, bool)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, float, float, float, bool)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, float, bool)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, float, bool)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    bool _unscaledTime) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, float, float, bool)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, float, float, bool)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, string, float, float, float, bool)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, null, null)
    { }

    // EstadoZoom(Transform, string, float, float, float, bool)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, null, null)
    { }

    // EstadoZoom(Vector3, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, float, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, float, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, float _duracion,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, float, float, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, float, float, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, float, float, float, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, float, float, float, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, float, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, float, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, float, float, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, float, float, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, float, float, float, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento,
    unscaledDefault, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, float, float, float, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento,
    unscaledDefault, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime,
    duracionDefault,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime,
    duracionDefault,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, float, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, float, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, bool _unscaledTime,
    AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, tiempoEntradaDefault, velocidadMovimientoDefault,
    _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, float, float, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime,
    _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, float, float, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime,
    _duracion, _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, float, float, float, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, float, float, float, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, float _duracion, float _tiempoEntrada,
    float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, indentificadorDefault, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, float, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, float, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, tiempoEntradaDefault, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, float, float, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, float, float, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, velocidadMovimientoDefault, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Vector3, string, float, float, float, bool, AnimationCurve)
    public EstadoZoom(Vector3 _posicionFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    null, _posicionFoco, _curvaTransicion, _curvaTransicion)
    { }

    // EstadoZoom(Transform, string, float, float, float, bool, AnimationCurve)
    public EstadoZoom(Transform _objetivoFoco, string _identificador, float _duracion,
    float _tiempoEntrada, float _velocidadMovimiento, bool _unscaledTime, AnimationCurve _curvaTransicion) :
    this(factorZoomDefault, _identificador, _tiempoEntrada, _velocidadMovimiento, _unscaledTime, _duracion,
    _objetivoFoco, Vector3.zero, _curvaTransicion, _curvaTransicion)
    { }
}
