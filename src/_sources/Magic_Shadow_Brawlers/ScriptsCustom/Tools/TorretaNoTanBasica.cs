using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Una torreta que se encarga de los estados del visor y la atencion, la direccion en que esta mirando, y sus ataques
/// </summary>
public class TorretaNoTanBasica : PersonajeGenerico
{
    /// <summary>
    /// Capas que el ataque va a ignorar
    /// </summary>
    public LayerMask layersIgnorados;

    /// <summary>
    /// Que separacion hay entre el comienzo del ataque y el comienzo del visor
    /// </summary>
    public float separacionAtaque = .225f;

    /// <summary>
    /// El prefab que va a usar para atacar
    /// </summary>
    public Ataque AtaquePrefab;

    /// <summary>
    /// El prefab a usar de Visor
    /// </summary>
    public Luz2D PrefabVision;

    public Color ColorTranquilo => ConfiguracionShadowBrawlers.ColorTranquiloEnemigos;

    public Color ColorAtento => ConfiguracionShadowBrawlers.ColorAtentoEnemigos;

    public Color ColorAlerta => ConfiguracionShadowBrawlers.ColorAlertaEnemigos;
    
    /// <summary>
    /// Ultima posicion vista de lo que le interesa; hacia ahi apunta el ataque
    /// </summary>
    public Vector3 PuntoDeInteres;

    [Tooltip("Tiempo que tarda en estar listo para atacar")]
    public float PreparacionAtaque = 0.5f;

    /// <summary>
    /// Si el icono va a estar siempre o aparece y desaparece
    /// </summary>
    public bool iconoCargaDesaparece = true;

    [Tooltip("Tiempo que tarda en recuperarse de un ataque para comenzar el siguiente")]
    public float EnfriemientoAtaque = 0.3f;

    /// <summary>
    /// Que al cargar el arco el visor haga una animacion de cierre
    /// </summary>
    public bool cierraVisorAlCargar;

    /// <summary>
    /// El prefab del icono de carga. Lo instancia
    /// </summary>
    public SpriteCarga iconoCarga;

    /// <summary>
    /// El prefab de un VFX que apunta a quien ataca mientras carga el ataque
    /// </summary>
    public VfxBasico materializacionDeArco;

    /// <summary>
    /// Sonido al pasar a estar atento
    /// </summary>
    [AudioString]
    public string audioAtento;

    /// <summary>
    /// Sonido al pasar a estar en alerta
    /// </summary>
    [AudioString]
    public string audioAlerta;

    /// <summary>
    /// El arco que se instancio
    /// </summary>
    private VfxBasico arcoMaterializado;

    /// <summary>
    /// El objetivo que esta mirando
    /// </summary>
    private Visible objetoDeInteres;

    /// <summary>
    /// El visor que busca
    /// </summary>
    private Visor visor;

    /// <summary>
    /// La atencion que cambia su estado en correlacion al visor
    /// </summary>
    private Atencion atencion;

    /// <summary>
    /// La luz que muestra el visor. Apunta hacia donde apunta este
    /// </summary>
    private Luz2D luz;

    /// <summary>
    /// El icono de carga instanciado
    /// </summary>
    private SpriteCarga iconoCargaRuntime;

    /// <summary>
    /// Si la corrutina de alerta esta corriendo
    /// </summary>
    private bool alerta;

    private float cargaAtaque;

    private Quaternion _rot90 = Quaternion.Euler(0, 0, 0);

    /// <summary>
    /// Tiempo que espera entre una direccion y la otra. Si es nulo o negativo, vuelve a la direccion original
    /// </summary>
    [Tooltip("Tiempo entre decisiones de movimiento")]
    public float tiempoDecision;

    /// <summary>
    /// Variacion positiva o negativa en las decisiones sobre cuanto tiempo mira en una direccion
    /// </summary>
    [Tooltip("Variacion del tiempo entre decisiones")]
    public float variacionTiempoDecision;

    /// <summary>
    /// Variacion sobre la direccion original para mirar durante un intervalo. En grados sexagesimales
    /// </summary>
    [Tooltip("Angulo de variacion al mirar, respecto al angulo original")]
    public float variacionMirar;

    /// <summary>
    /// Velocidad con que gira hacia la direccion en la que quiere mirar
    /// </summary>
    [Tooltip("Velocidad de rotacion al mirar")]
    public float velocidadMirar;

    /// <summary>
    /// Cuando ve algo
    /// </summary>
    [AudioString]
    public string sonidoVerAlgo;
    /// <summary>
    /// Sonido a generar cuando ataca
    /// </summary>
    [AudioString]
    public string sonidoAtacar;
    /// <summary>
    /// Cuando baja el nivel de atencion
    /// </summary>
    [AudioString]
    public string sonidoCalmarse;
    /// <summary>
    /// Cuando sube el nivel de atencion
    /// </summary>
    [AudioString]
    public string sonidoAlertarse;
    /// <summary>
    /// Cuando decide mirar hacia otra direccion
    /// </summary>
    [AudioString]
    public string sonidoMirar;


    #region animator

    private Animator anim; //se lee desde el setter y getter

    public Animator expAlertaAnim; //No tiene setter y getter
    [AnimatorVariable("expAlertaAnim")]
    public string expVariableEstado;
    [AnimatorVariable("expAlertaAnim")]
    public string expVariableCambiar;

    [AnimatorVariable]
    public string animVarEstado;

    #endregion

    /// <summary>
    /// El cuerpo de la cabeza, que rota con el visor. En caso de ser nulo no la rota
    /// </summary>
    public Rigidbody2D cabezaRB;


    /// <summary>
    /// Nivel de alerta de antes. Si es el mismo, no se reproduce de vuelta el sonido
    /// </summary>
    private int nivelAnterior;

    private bool mirando;

    private float tiempoDecisionActual;

    private float direccionActual;

    private float direccionOriginal;

    private bool ultimoObjeto;

    public Visor Visor
    {
        get
        {
            if (!visor) visor = GetComponent<Visor>();
            return visor;
        }
    }

    public Atencion Atencion
    {
        get
        {
            if (!atencion) atencion = GetComponent<Atencion>();
            return atencion;
        }
    }

    /// <summary>
    /// Lo que esta mirando; al cambiarlo avisa a la atencion
    /// </summary>
    public Visible ObjetoDeInteres
    {
        get { return objetoDeInteres; }
        set
        {
            if (value != null)//Esta viendo algo
            {
                Atencion.VerAlgo(value.Pj);
                if(!objetoDeInteres)
                    AudioPool.Play(sonidoVerAlgo);
            }
            else //Lo que ultimamente le interesaba dejó de existir o se escapó
            {
                Atencion.Desinteres();
            }
            objetoDeInteres = value;
        }

    }

    /// <summary>
    /// El Animator propio
    /// </summary>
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

    private void Awake()
    {
        visor = GetComponent<Visor>();
        visor.AlVerAlgo.AddListener(AlVerAlgo);
        direccionOriginal = DireccionVisor(visor.Direccion);
        tiempoDecisionActual = tiempoDecision + UnityEngine.Random.Range(-variacionTiempoDecision, variacionTiempoDecision);
        atencion = GetComponent<Atencion>();
        atencion.AlCambiarNivelAtencion.AddListener(AlCambiarAtencion);
        if (iconoCarga)
        {
            iconoCargaRuntime = Instantiate(iconoCarga, transform.position, Quaternion.identity, transform);
            iconoCargaRuntime.Visible = !iconoCargaDesaparece;
            iconoCargaRuntime.Color = PaletasDeColores.Oficialista;
        }
    }

    private void Start()
    {
        luz = Instantiate(PrefabVision, Visor.Origen, Visor.Rotacion * _rot90, transform);

        luz.Angulo = Visor.Apertura;
        luz.Layer = Visor.mascara.layerMask;
        luz.color = Atencion.Nivel == 2 ? ColorAlerta : Atencion.Nivel == 1 ? ColorAtento : ColorTranquilo;
        luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
        if (Visor.Distancia > 0) luz.Radio = Visor.Distancia;
    }

    private void OnDestroy()
    {
        if (visor)
            visor.AlVerAlgo.RemoveListener(AlVerAlgo);
        if (atencion)
            atencion.AlCambiarNivelAtencion.RemoveListener(AlCambiarAtencion);
    }

    /// <summary>
    /// Al ver algo lo mira y va guardando la localizacion de lo que ve
    /// </summary>
    public void AlVerAlgo(Visible visible)
	{
        ObjetoDeInteres = visible;
        PuntoDeInteres = ObjetoDeInteres.transform.position;
    }

    /// <summary>
    /// Actualiza animaciones, sonidos y color de la luz segun el nivel de atencion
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
        }
        if (nivel == 2)
        {

            if (nivelAnterior < nivel)
            {
                AudioPool.Play(sonidoAlertarse);
            }
            if (luz)
            {
                luz.color = ColorAlerta;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
            if (!alerta)
            {
                AudioPool.Play(audioAlerta, transform.position);
                StartCoroutine(Alerta());
            }
            nivelAnterior = nivel;
            return;
        }
        else if (nivel == 1)
        {
            if (nivelAnterior > nivel)
            {
                AudioPool.Play(sonidoCalmarse);
            }
            if (nivelAnterior < nivel)
            {
                AudioPool.Play(sonidoAlertarse);
            }
            if (luz)
            {
                luz.color = ColorAtento;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }
            AudioPool.Play(audioAtento, transform.position);
            nivelAnterior = nivel;
            return;
        }
        else if (nivel == 0)
        {
            if (nivelAnterior > nivel)
            {
                AudioPool.Play(sonidoCalmarse);
            }
            if (luz)
            {
                luz.color = ColorTranquilo;
                luz.sortingOrder = PrefabVision.sortingOrder - Atencion.Nivel;
            }

            nivelAnterior = nivel;
        }

    }

    /// <summary>
    /// Si está en estado de alerta, calcula el tiempo para descargar un ataque
    /// </summary>
    private IEnumerator Alerta()
    {
        if (alerta)
        {
            yield break;
        }
        alerta = true;
        while (atencion.Nivel == 2)
        {
            if (cargaAtaque == 0 && ObjetoDeInteres)
            {
                atencion.BloquearDescarga = true;
                cargaAtaque += Time.deltaTime;
                if (materializacionDeArco)
                {
                    arcoMaterializado = Instantiate(materializacionDeArco, transform);
                    arcoMaterializado.Color = PaletasDeColores.Oficialista;
                    arcoMaterializado.transform.right = PuntoDeInteres - transform.position;
                }
                if (iconoCargaRuntime)
                {
                    iconoCargaRuntime.Carga = 0;
                    iconoCargaRuntime.Visible = true;
                }    
            }
            else if (cargaAtaque > 0)
            {
                if (cargaAtaque < PreparacionAtaque)
                {
                    cargaAtaque += Time.deltaTime;
                    if (cierraVisorAlCargar)
                    {
                        luz.Angulo = Mathf.Lerp(visor.Apertura, 0, cargaAtaque / PreparacionAtaque);
                    }
                    if (arcoMaterializado)
                    {                        
                        arcoMaterializado.transform.right = PuntoDeInteres - transform.position;
                    }
                    if (iconoCargaRuntime)
                    {
                        iconoCargaRuntime.transform.right = PuntoDeInteres - transform.position;
                        iconoCargaRuntime.Carga = cargaAtaque / PreparacionAtaque;
                    }
                    if (cargaAtaque >= PreparacionAtaque)
                    {
                        Atacar();
                        atencion.BloquearDescarga = false;
                    }
                }
                else
                {
                    if (cierraVisorAlCargar)
                    {
                        luz.transform.rotation = Visor.Rotacion * _rot90;
                        luz.Angulo = visor.Apertura;
                    }
                    cargaAtaque += Time.deltaTime;
                    if (cargaAtaque >= EnfriemientoAtaque + PreparacionAtaque)
                    {
                        cargaAtaque = 0;
                    }
                }
            }
            yield return null;
        }
        alerta = false;
    }

    /// <summary>
    /// Instancia el ataque hacia el punto de interes
    /// </summary>
    private void Atacar()
    {
        if (arcoMaterializado)
        {
            arcoMaterializado.enabled = false;
        }
        if (iconoCargaRuntime)
        {
            iconoCargaRuntime.Carga = 0;
            if (iconoCargaDesaparece)
            {
                iconoCargaRuntime.Visible = false;
            }
        }
        Vector2 separador = Vector2.zero;

        if (separacionAtaque != 0)
        {
            separador = (PuntoDeInteres - transform.position).normalized * separacionAtaque;
        }

        var ataque = Instantiate(AtaquePrefab, Visor.Origen + (Vector3)separador, Quaternion.identity, AtaquePrefab.esDeRango ? null : transform);
        AudioPool.Play(sonidoAtacar);
        ContactFilter2D filtro = ataque.FiltroAtacable;
        filtro.layerMask &= ~layersIgnorados;
        ataque.FiltroAtacable = filtro;
        ataque.transform.right = PuntoDeInteres - transform.position;

    }

    /// <summary>
    /// No está en alerta, ve si algo le llama la atencion, sino sigue haciendo alguna decision al azar
    /// </summary>
    private void Update()
    {
        // 1) Determina la dir
        if (ObjetoDeInteres)
        {
            direccionActual = Vector2.SignedAngle(transform.right, ObjetoDeInteres.transform.position - transform.position);
            //Reiniciar el período de comparacion
            tiempoDecisionActual = tiempoDecision * -variacionTiempoDecision;
            mirando = false;
            Visor.Direccion = Mathf.MoveTowardsAngle(visor.Direccion, DireccionVisor(direccionActual), velocidadMirar * Time.deltaTime);
            luz.transform.rotation = Visor.Rotacion * _rot90;            
        }
        else
        {
            if (tiempoDecision > 0 && variacionMirar > 0)
            {
                //En caso de acabar de perder un objetivo
                if (ultimoObjeto)
                {
                    tiempoDecisionActual = (tiempoDecision + variacionTiempoDecision) * 2;
                    direccionActual = DireccionVisor(Visor.Direccion);
                    mirando = false;
                }
                if (!mirando)
                {
                    tiempoDecisionActual -= Time.deltaTime;
                    if (tiempoDecisionActual <= 0)
                    {
                        AudioPool.Play(sonidoMirar);
                        tiempoDecisionActual = tiempoDecision + UnityEngine.Random.Range(-variacionTiempoDecision, variacionTiempoDecision);
                        direccionActual = direccionOriginal + UnityEngine.Random.Range(-variacionMirar, variacionMirar);
                        direccionActual = DireccionMirar(direccionActual);
                        mirando = true;
                    }
                }
                else
                {
                    Visor.Direccion = Mathf.MoveTowardsAngle(visor.Direccion, DireccionVisor(direccionActual), velocidadMirar * Time.deltaTime);
                    luz.transform.rotation = Visor.Rotacion * _rot90;
                    if (visor.Direccion == DireccionVisor(direccionActual))
                    {
                        //vuelve a decidir en el proximo frame
                        mirando = false;
                    }
                }
            }
            else if (atencion.Nivel < 2)
            {
                Visor.Direccion = Mathf.MoveTowardsAngle(visor.Direccion, DireccionVisor(direccionOriginal), velocidadMirar * Time.deltaTime);
                luz.transform.rotation = Visor.Rotacion * _rot90;
            }
        }

        ultimoObjeto = ObjetoDeInteres != null;

        #region 2) Vigilar si no hay atencion; si hay, seguir al target mientras sea visible y si no vigilar de nuevo

        if (atencion.Nivel == 0)
        {
            //Esta vigilando y si no ve sigue sin hacer nada
            Visor.Vigilar();
        }
        else
        {            
            if (ObjetoDeInteres != null)
            {
                //Está mirando a lo que le interesa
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
                //Perdió al objetivo y va a seguir vigilando
                Visor.Vigilar();
            }
        }
        #endregion

    }
    private void FixedUpdate()
    {
        if (cabezaRB)
        {
            cabezaRB.MoveRotation(Visor.Rotacion.eulerAngles.z);
        }
    }

    

    /// <summary>
    /// Inversión de la direccion en caso de flippeado
    /// </summary>
    private float DireccionVisor(float dir) => Visor && Visor.Flip ? DireccionMirar(dir * -1 + 180) : dir;


    /// <summary>
    /// Lleva la dirección al rango de -180 a 180
    /// </summary>
    private float DireccionMirar(float dir)
    {
        float resultado = dir;
        int salidaRapida = 0;
        while ((resultado > 180 || resultado < -180) && salidaRapida < 100)
        {
            salidaRapida++;
            if (resultado > 180) resultado -= 360f;
            if (resultado < -180) resultado += 360f;
        }
        if (salidaRapida >= 99) Debug.LogError("Se fue de mambo la transformacion de direccion");
        return resultado;
    }


}
