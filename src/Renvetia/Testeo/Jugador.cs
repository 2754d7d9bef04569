using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Jugador : MonoBehaviour, ITieneEquipo {
    private ColorIndexado color = ColorIndexado.Blanco;
    public int equipo = -1;
    // El puntaje es privado, solo debe ser accedido desde código
    [SerializeField] private float puntos;

    // Lista con todos los jugadores que hay en el juego
    public static List<Jugador> Todes = new List<Jugador>();

    // Cuántos jugadores hay
    public static int Count{
        get{
            return Todes.Count;
        }
    }

    // Destruye todos los jugaddores
    public static void Clear(){
        for (int i = Todes.Count-1; i >= 0; i--)
        {
            Destroy(Todes[i].gameObject);
        }
    }

    /// <summary>
    /// ¿Pertenecen a mi mismo equipo?
    /// </summary>
    public static bool MismoEquipo(ITieneEquipo a, ITieneEquipo b)
    {
        if(a == null || b == null)
            return false;
        if(a == b)
            return true;
        if(a.Equipo == -1 || b.Equipo == -1)
            return false;
        return a.Equipo == b.Equipo;
    }
    public static bool MismoEquipo(Ataque a, ITieneEquipo b)
    {
        if(a.ReferenciaDeEquipo == null)
            return false;
        return MismoEquipo(a.ReferenciaDeEquipo, b);
    }
    public static bool MismoEquipo(ITieneEquipo a, Ataque b)
    {
        if(b.ReferenciaDeEquipo == null)
            return false;
        return MismoEquipo(a, b.ReferenciaDeEquipo);
    }
    public static bool MismoEquipo(Ataque a, Ataque b)
    {
        if(!a || !b)
            return false;
        if( a.ReferenciaDeEquipo == null || b.ReferenciaDeEquipo == null)
            return false;
        return MismoEquipo(a.ReferenciaDeEquipo, b.ReferenciaDeEquipo);
    }

    /// <summary>
    /// Color de jugador.
    /// </summary>
    public ColorIndexado Color { 
		get { 
			return color;
		} 
		set { 
			color = value; 
		} 
	}

    /// <summary>
    /// Cual es el equipo actual.
    /// </summary>
	public int Equipo {
		get {
			if(equipo == -1)
				equipo = GetHashCode();
			return equipo;
		}
		set {
			equipo = value;
		}
	}
    
    // Prefab a instanciar como ninja
    private ShadowBrawler personajePrefab;

    /// <summary>
    /// Prefab a instanciar como ninja.
    /// </summary>
    public ShadowBrawler PersonajePrefab { 
		get {
			if(!personajePrefab)
				personajePrefab = ConfiguracionShadowBrawlers.ShadowBrawlerDefault;
            return personajePrefab;
		} 
	}

    // Skin del jugador
    private Skin skin;

    /// <summary>
    /// Skin del jugador.
    /// </summary>
    public Skin Skin{
        get{
            if(skin == null)
                skin = global::Skin.Aleatorio;
            return skin;
        }
        set{
            skin = value;
        }
    }

    /// <summary>
    /// Te devuelve el color del jugador.
    /// </summary>
    public static implicit operator Color(Jugador j)
    {
        return j.Color;
    }

    /// <summary>
    /// El controlador del jugador, etc teclado, mando, cpu, etc.
    /// </summary>
    public ControlGenerico Control;
    private ShadowBrawler personaje;

    /// <summary>
    /// Posición del Personaje, en caso de no tener, toma la posición del fantasma, si ambas no existen, te retorna vector3.zero.
    /// </summary>
    public Vector3 Position{
        get{
            if(personaje)
                return personaje.Position;
            if(Fantasmin.fantasmines.ContainsKey(this))
                return Fantasmin.fantasmines[this].transform.position;
            return Vector3.zero;
        }
    }
    
    /// <summary>
    /// VFXBasico de aparición del Personaje.
    /// </summary>
    public VfxBasico TeleportIn{
        get{
            if(Skin == null)
                return null;
            return Skin.TeleportIn;
        }
    }

    /// <summary>
    /// VFXBasico de desaparición del Personaje.
    /// </summary>
    public VfxBasico TeleportOut{
        get{
            if(Skin == null)
                return null;
            return Skin.TeleportOut; 
        }
    }

    /// <summary>
    /// Cadáver de ninja, Jugador.
    /// </summary>
    public NinjaMuerto NinjaMuerto{
        get{
            return ConfiguracionShadowBrawlers.NinjaMuerto;
        }
    }

    /// <summary>
    /// VFX generado cuando alguien mata a un jugador si es que no te mata a ti.
    /// </summary>
    public VfxBasico VfxRunaKill{
        get{
            if(Skin != null ? Skin.vfxRunaKill != null : false)
                return Skin.vfxRunaKill;
            return ConfiguracionShadowBrawlers.VfxMuerteMayor;
        }
    }

    /// <summary>
    /// Puntaje que hay que rellenar para ganar.
    /// </summary>
    public float Puntos{
        get{
            return puntos;
        }
        set{
            puntos = value < 0 ? 0 : value;
        }
    }

    /// <summary>
    /// Puntaje guardado antes de reiniciar el nivel, en el caso que lo use.
    /// </summary>
    [HideInInspector]
    public float PuntosPrevios;

    /// <summary>
    /// Arma que usa al comienzo del nivel.
    /// </summary>
    public Arma armaInicial;
    
    void Awake()
    {
        if(transform.parent != null)
        {
            transform.SetParent(null);
        }
        DontDestroyOnLoad(gameObject);
        Todes.Add(this);
    }

    void OnDestroy()
    {
        Todes.Remove(this);
    }

    /// <summary>
    /// Crea al personaje luego de un tiempo.
    /// </summary>
    /// <param name="delay">tiempo en segundos</param>
    public IEnumerator Liberar(GameObject quienPide, float delay, bool posicionManual = false, Vector3 pos = default(Vector3)){
        if(delay > 0f)
            yield return new WaitForSeconds(delay);
        
        yield return Liberar(quienPide, posicionManual, pos);
    }

    /// <summary>
    /// Mueve al fantasma y crea al personaje.
    /// </summary>
    public IEnumerator Liberar(GameObject quienPide, bool posicionManual = false, Vector3 pos = default(Vector3)){

        while(!Fantasmin.fantasmines.ContainsKey(this))
        {
            yield return null;
        }

        Fantasmin f = Fantasmin.fantasmines[this];
        
        f.Control = null;
        f.Listo = true;

        {
            PosicionInicial posIni = null; 
            if(!posicionManual)
            {
                while(PosicionInicial.Count == 0)
                    yield return null;
                posIni = PosicionInicial.MasLibreDePersonajes;
                posIni.enabled = false;
                pos = posIni;
            }

            f.GotoConEstilo(pos);
            
            float timeOut = 1f;

            while (Vector3.Distance(f.transform.position, pos) <= 0.28f && timeOut > 0f)
            {
                yield return null;
                timeOut -= Time.unscaledDeltaTime;
            }

            while (Vector3.Distance(f.transform.position, pos) > 0.25f)
            {
                yield return null;

                if(!f)
                    yield break;
            }

            Crear(pos);

            if(!posicionManual)
                posIni.enabled = true;
        }
        // Desaparece al fantasma
        InstantReplay.InstantReplay.Destroy(f.gameObject, true);

        if(NinjaMuerto.cadaveres.ContainsKey(this))
            NinjaMuerto.cadaveres[this].DesaparecerCadaver();
    }

    /// <summary>
    /// Crea al ninja del jugador.
    /// </summary>
    /// <param name="posicionInicial">posición de aparición</param>
    /// <param name="conFX">Espera animación, flota al aparecer</param>
    public ShadowBrawler Crear(PosicionInicial posicionInicial, bool conFX = true){
        return Crear(posicionInicial.transform.position, conFX);
    }
    
    /// <summary>
    /// Crea al ninja del jugador.
    /// </summary>
    /// <param name="posicionInicial">posición de aparición en Vector3</param>
    /// <param name="conFX">Espera animación, flota al aparecer</param>
    public ShadowBrawler Crear(Vector3 posicionInicial, bool conFX = true){
        personaje = Instantiate(PersonajePrefab, posicionInicial, Quaternion.identity);
        if(armaInicial)
            personaje.armaInicial = armaInicial;
        personaje.Jugador = this;

        // Create teleport FX
        if(TeleportIn && conFX)
        {
            EfectoEnArea efectoArea = Instanciador.Instantiate(TeleportIn, posicionInicial, Quaternion.identity, Color).GetComponentInChildren<EfectoEnArea>();
            if(efectoArea){
                efectoArea.creador = personaje;
                efectoArea.enabled = true;
            }
        }

        // Dar escudos de spawn y asignarlos a un MivoroEstado
        if(conFX)
        {
            float powerUpSpawnTime = 0f;

            if(ConfiguracionShadowBrawlers.PowerUpSpawn != null)
            {
                PowerUp pow = Instantiate<PowerUp>(ConfiguracionShadowBrawlers.PowerUpSpawn, personaje.transform);
                pow.Agarrar(personaje);
                pow.Equipar(personaje);
                powerUpSpawnTime = pow.duracion;
            }

            MivoroEstado flotando = new MivoroEstado("Jugador: flotando por spawn", powerUpSpawnTime + ConfiguracionShadowBrawlers.TiempoExtraFlotando);

            personaje.visibleColoreado += flotando;
            personaje.animacionFlotando += flotando;
            personaje.movimientoDesactivado += flotando;
            personaje.GravedadDesactivada += flotando;
            personaje.ataqueDesactivado += flotando;
        }
        
        personaje.Control = Control;

        MivoroEstado hijoDeputa = new MivoroEstado("Recien Creado", 1f);
        personaje.visibleColoreado += hijoDeputa;
        if(!conFX)
            personaje.escudarAlSpawnear = false; 
        return personaje;
    }
}

// Ninja muerto
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SpriteRenderer))]
public class NinjaMuerto : MonoBehaviour
{
    // Tiempo de rebote en pared
    public float rebote = 0.5f;
    public float tiempoRebotePared = 0.075f;

    // Distancia mínima para que el cadáver deje de estar anclado a un punto
    public float distanciaReboteMin = 0.05f;

    // Ángulo máximo de una pared
    public float anguloParedRango = 10f;
    public float anguloPisoMinimo = 45f;

    // Raycast para nivelar una superficie
    public float distRaycastHor = 0.1f;
    public float distRaycastVert = 0.1f;
    public float distRaycastVertOffset = 0.1f;
    public float fuerzaEmpujeHorizontal = 1f;
    //---------------------------------------------------------

    // Para el inicio de movimiento
    public Vector2 vectorInicialDir = new Vector2(1, 1).normalized;
    public float fuerzaInicial = 1;

    // Componentes y otros
    private Animator anim;
    private SpriteRenderer sprite;
    [AnimatorVariable] public string variablePiso;
    [AnimatorStateString]public string inicioState;

    public LayerMask layersPiso;

    private bool miraDerecha = true;

    protected ContactPoint2D[] colisiones = new ContactPoint2D[5];

    /// <summary>
    /// Color de Jugador.
    /// </summary>
    public Color Tinte{
        get{
            return sprite.color;
        }
        set{
            sprite.color = value; 
        }
    }
    /// <summary>
    /// Asigna la dirección viendo a la derecha o a la izquierda.
    /// </summary>
    public bool MiraDerecha{
        get{
            return miraDerecha;
        }
        set{
            if(sprite)
                sprite.flipX = value;
            
            miraDerecha = value;
        }
    }

    // Diccionario con cadáveres
    public static Dictionary<Jugador, NinjaMuerto> cadaveres = new Dictionary<Jugador, NinjaMuerto>();

    Animator animator;
    Jugador jugador;
    // Jugador del cadaver
    public Jugador Jugador{
        get{
            return jugador;
        }
        set{
            if(jugador == null && value == null)
                Debug.LogWarning("Cadaver: Todo Null");
            
            if(jugador)
                cadaveres.Remove(jugador);
            jugador = value;
            if(jugador){
                if(cadaveres.ContainsKey(jugador))
                    cadaveres[jugador].DesaparecerCadaver();
                cadaveres.Add(jugador, this);
                Tinte = jugador.Color;
            }
        }
    }

    /// <summary>
    /// El animador del cadáver.
    /// </summary>
    public Animator Animator{
        get{
            if(!animator)
                animator = GetComponent<Animator>();
            return animator;
        }
    }

    Rigidbody2D rigid;

    void OnEnable()
    {
        rigid = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
    }

    void OnDestroy()
    {
        RemoveFromList();
    }

    void RemoveFromList()
    {
        if(Jugador && cadaveres.ContainsKey(Jugador))
        {
            cadaveres.Remove(Jugador);
            Jugador = null;
        }
        else if(cadaveres.ContainsValue(this))
            Debug.LogWarning("Cadaver sin jugador pero con puesto en la lista");
    }

    Vector3 ultimoPunto;
    float ultimoAngulo;

    void Start()
    {
        if(rigid){
            Vector2 dir = vectorInicialDir.normalized;
            if(!MiraDerecha)
                dir.x = -dir.x;
            rigid.AddForce(dir * fuerzaInicial, ForceMode2D.Impulse );
        }

        if(anim)
            anim.Play(inicioState);
    }

    bool floored = false;
    void Update()
    {
        if(floored && Vector2.SqrMagnitude(ultimoPunto - transform.position) > distanciaReboteMin)
        {
            floored = false;
            anim.SetBool(variablePiso, floored);
            transform.rotation = Quaternion.identity;
        }
    }

    void FixedUpdate()
    {
        if(floored && rigid && Mathf.Abs(ultimoAngulo) <= anguloPisoMinimo)
        {
            RaycastHit2D r1 = Physics2D.Raycast(((Vector2)transform.position + Vector2.right * distRaycastHor + Vector2.up * distRaycastVertOffset), Vector2.down, distRaycastVert, layersPiso.value);
            RaycastHit2D r2 = Physics2D.Raycast(((Vector2)transform.position - Vector2.right * distRaycastHor + Vector2.up * distRaycastVertOffset), Vector2.down, distRaycastVert, layersPiso.value);

            if(!r1)
                rigid.AddForce(Vector2.right * fuerzaEmpujeHorizontal, ForceMode2D.Impulse);
            else if(!r2)
                rigid.AddForce(Vector2.left * fuerzaEmpujeHorizontal, ForceMode2D.Impulse);
            else
                transform.eulerAngles = new Vector3(0, 0, Vector2.SignedAngle(Vector2.up, (r1.point).PointTo(r2.point)) - 90f);
        }
    }

    void OnCollisionStay2D(Collision2D other)
    {
        floored = true;
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        int tocadas = collision.GetContacts(colisiones);
        
        for (int i = 0; i < tocadas; i++)
        {
            ContactPoint2D col = colisiones[i];
            
            if(col.collider)
            {
                ultimoAngulo = Vector2.SignedAngle(Vector2.up, col.normal); // invertido para piso
                
                // podes agarrarte
                if(Mathf.Abs(ultimoAngulo) <= anguloPisoMinimo)
                {
                    ultimoPunto = col.point;
                    anim.SetBool(variablePiso, true);
                    floored = true;
                    transform.eulerAngles = new Vector3(0, 0, ultimoAngulo);
                    Vector3 reflejado = Vector3.Reflect(-col.relativeVelocity, col.normal);
                    rigid.velocity = reflejado * rebote;
                }
                // acabas de chocar
                else if(!floored)
                {
                    // Es pared derecha
                    if(ultimoAngulo <= 90f + anguloParedRango && ultimoAngulo >= 90f - anguloParedRango)
                    {
                        transform.eulerAngles = new Vector3(0, 0, ultimoAngulo);
                        anim.SetBool(variablePiso, true);
                        ultimoPunto = col.point;
                        floored = true;
                        MiraDerecha = true;
                        // Rigidbody para consevar energía!!!!!!!!!!
                        Vector3 reflejado = Vector3.Reflect(-col.relativeVelocity, col.normal);
                        StartCoroutine(RebotarConTiempo(tiempoRebotePared, reflejado));
                    }
                    // Es pared izquierda
                    else if(ultimoAngulo <= -90f + anguloParedRango && ultimoAngulo >= -90f - anguloParedRango)
                    {
                        MiraDerecha = false;

                        transform.eulerAngles = new Vector3(0, 0, ultimoAngulo);
                        anim.SetBool(variablePiso, true);
                        ultimoPunto = col.point;
                        floored = true;
                        MiraDerecha = false;
                        // Rigidbody para consevar energía!!!!!!!!!!
                        Vector3 reflejado = Vector3.Reflect(-col.relativeVelocity, col.normal);
                        StartCoroutine(RebotarConTiempo(tiempoRebotePared, reflejado));
                    }
                }
            }
        }
    }

    public void DesaparecerCadaver()
    {
        RemoveFromList();
        InstantReplay.InstantReplay.Destroy(gameObject, true);
    }

    IEnumerator RebotarConTiempo(float tiempo, Vector3 v){
        rigid.isKinematic = true;
        yield return new WaitForSeconds(tiempo);
        rigid.isKinematic = false;
        rigid.velocity = v * rebote;
    }
}
