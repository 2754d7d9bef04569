/*
 * Animates a perched bird that flies off and comes back to a perch. While it sits, Update keeps it
 * on the perch it was given by a PajaritosManager. If the bird is displaced faster than a set
 * speed, if DecisionRandom rolls for it, or if the manager's CheckOverlap finds something nearby,
 * it starts VolarCor. VolarCor rises to flight height, waits, then lands on a new perch drawn from
 * the manager. The static list todes is shared by every instance, so AlertarVecino can make nearby
 * birds take off as well.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pajarito : Criaturas
{
    /// <summary>
    /// Holds every enabled bird: OnEnable adds to it and OnDisable removes from it, so
    /// AlertarVecino reaches the whole flock.
    /// </summary>
    public static List<Pajarito> todes = new List<Pajarito>();
    /// <summary>
    /// Shared by all birds and sized 2, so each CheckOverlap call looks at no more than two
    /// colliders.
    /// </summary>
    private static Collider2D[] overlaps = new Collider2D[2];

    [Range(0f, 1f)]
    public float chanceIrseSolo = 0.1f;
    public float tiempoViaje = 5f;
    public float variacionViaje = 3f;
    public float desviacionHor = 1f;
    public float desviacionVariacion = 4f;
    /// <summary>
    /// Time.time at which DecisionRandom next acts; it starts at 0, so the first check acts at
    /// once.
    /// </summary>
    float proximaDecision;
    public float tiempoDecision = 2f;
    public float tDecisionVariacion = 1f;
    public float alturaVuelo = 5f;
    public float tiempoEsperaVolver = 2f;
    public float variacionEsperaVolver = 2f;
    public float areaDeSusto = 1f;
    public float distanciaAlertaVecino = 0.7f;
    public float tiempoAlertaVecino = 0.1f;
    [Range(0f, 1f)]
    public float chanceAlertaVecino = 0.95f;
    [Range(0f, 1f)]
    public float chanceSustoInvisible = 0.5f;
    public float velocidadPerchaSusto = 5f;
    public bool irseSoloAlertaVecinos;
    public float variacionMovimiento = 1f;
    public float frecVariacionMov = 1f;
    [Range(0f, 1f)]
    public float chanceVolverSinIrse = 0.25f;
    public LayerMask layersSusto;
    [HideInInspector]
    public PajaritosManager manager;
    [AnimatorVariable]
    public string variableVolar;
    [AnimatorVariable]
    public string variableIdleTrigger;
    [AnimatorVariable]
    public string variableIdleVariacion;
    public int variacionesIdle = 2;
    public float velocidadAnimacion = 0.75f;
    public float variacionVelocidadAnimacion = 0.5f;
    public float variacionEscala = 0.15f;
    bool adentro = true;
    Vector2 movimientoActual = Vector2.zero;
    Animator anim;
    private Animator Anim
	{
		get
		{
			if (anim == null)
			{
				anim = GetComponent<Animator> ();
			}
			return anim;
		}
	}
    private SpriteRenderer sprite = null;
    private SpriteRenderer Sprite
    {
        get
        {
            if (sprite == null)
            {
                sprite = GetComponent<SpriteRenderer>();
            }
            return sprite;
        }
    }
    public AnimationCurve curvaMovimientoOutX;
    public AnimationCurve curvaMovimientoOutY;

    public AnimationCurve curvaMovimientoInY;
    public AnimationCurve curvaMovimientoInX;
    bool volando = false;
    public bool conFisica = false;
    Rigidbody2D rb;
    Vector2 hacia;
    Vector2 haciaRot;
    bool volviendo;
    FixedJoint2D pinJoint;
    Vector2 ultimaPosicion;
    PajaritosManager.Percha haciaPercha;
    bool forzarVolver;

    protected override void OnEnable()
    {
        if (Anim)
        {
            Anim.speed = velocidadAnimacion + Random.value * variacionVelocidadAnimacion;
        }
        // Multiplies the current scale by a factor from 1 to 1 + variacionEscala, for example up
        // to 1.15 with 0.15, and does so again on every enable.
        transform.localScale *= 1 + Random.value * variacionEscala;
        todes.Add(this);
    }

    protected override void OnDisable()
    {
        todes.Remove(this);
    }

    /// <summary>
    /// Runs one full flight. When volverSinIrse is true, it skips the outward leg and the wait and
    /// flies from where it is straight to a new perch.
    /// </summary>
    IEnumerator VolarCor(bool volverSinIrse)
    {
        volviendo = false;
        Volando = true;
        // Kinematic mode and the removed joint let the scripted position writes below move the
        // body without physics or the perch pulling it back.
        if (conFisica)
        {
            rb.isKinematic = true;
        }
        if (pinJoint)
        {
            Destroy(pinJoint);
            pinJoint = null;
        }
        Vector2 desde = transform.position;

        // Target is at flight height, pushed to a random side by desviacionHor plus up to
        // desviacionVariacion; from x = 2 with 1 and 4 and a roll of 0.5, that is x = 5 or x = -1.
        hacia = new Vector2(transform.position.x, alturaVuelo);
        hacia.x += (Random.value > 0.5f ? 1 : -1) * (desviacionHor + Random.value * desviacionVariacion);
        // haciaRot starts variacionMovimiento above hacia and is turned by a random angle around
        // it, so each flight circles from a different phase.
        haciaRot = hacia + Vector2.up * variacionMovimiento;
        haciaRot = RotatePoint(haciaRot, hacia, Random.value * 360f);


        // Leg duration, for example 5 to 8 seconds with the defaults.
        float t = tiempoViaje + Random.value * variacionViaje;
        float ct = 0;
        Vector2 nueva = transform.position;
        if (!volverSinIrse)
        {
            while (ct < 1f)
            {
                yield return null;
                // ct is progress from 0 to 1; clamping it makes the last frame evaluate the curves
                // exactly at 1.
                ct += Time.deltaTime / t;
                ct = ct > 1 ? 1 : ct;
                // Turns the target frecVariacionMov times per second around hacia, so the bird's
                // path wobbles on a circle of radius variacionMovimiento.
                haciaRot = RotatePoint(haciaRot, hacia, (360 * frecVariacionMov) * Time.deltaTime);
                // LerpUnclamped lets curve values outside 0..1 overshoot past the start or the
                // target.
                nueva.x = Mathf.LerpUnclamped(desde.x, haciaRot.x, curvaMovimientoOutX.Evaluate(ct));
                nueva.y = Mathf.LerpUnclamped(desde.y, haciaRot.y, curvaMovimientoOutY.Evaluate(ct));
                transform.position = nueva;
            }
            if(conFisica)
            {
                rb.velocity = Vector2.zero;
            }
            yield return new WaitForSeconds(tiempoEsperaVolver + variacionEsperaVolver * Random.value);
        }
        t = tiempoViaje + Random.value * variacionViaje;
        if(volverSinIrse)
        {
            desde = transform.position;
        }
        else
        {
                // The return starts from a fresh random point at flight height, not from where the
                // outward leg ended.
                desde = new Vector2(transform.position.x, alturaVuelo);
                desde.x += (Random.value > 0.5f ? 1 : -1) * (desviacionHor + Random.value * desviacionVariacion);
        }
        // A new perch is drawn for every return. If the manager finds none, posMundo is the world
        // origin.
        HaciaPercha = manager.PuntoDisponibleRandom();
        ct = 0;
        nueva = transform.position;
        // Only while volviendo is true can Volar latch forzarVolver.
        volviendo = true;
        while (ct < 1f)
        {
            yield return null;
            ct += Time.deltaTime / t;
            ct = ct > 1 ? 1 : ct;

            nueva.x = Mathf.LerpUnclamped(desde.x, HaciaPercha.posMundo.x, curvaMovimientoInX.Evaluate(ct));
            nueva.y = Mathf.LerpUnclamped(desde.y, HaciaPercha.posMundo.y, curvaMovimientoInY.Evaluate(ct));
            transform.position = nueva;
            // A forced scare during the return starts a new outward flight. yield break ends this
            // coroutine so two of them never move the bird at once.
            if (forzarVolver)
            {
                forzarVolver = false;
                StartCoroutine(VolarCor(false));
                yield break;
            }
        }
        volviendo = false;
        // Snaps exactly onto the perch. Resetting ultimaPosicion stops Update from reading the
        // landing jump as movement and taking off again.
        transform.position = HaciaPercha.posMundo;
        ultimaPosicion = transform.position;
        // A FixedJoint2D ties the bird to a perch that has a rigidbody, so a moving perch carries
        // it along.
        if (conFisica && HaciaPercha.Col.attachedRigidbody)
        {
            pinJoint = gameObject.AddComponent<FixedJoint2D>();
            pinJoint.connectedBody = HaciaPercha.Col.attachedRigidbody;
            pinJoint.autoConfigureConnectedAnchor = false;
            rb.isKinematic = false;
        }
        Volando = false;
    }

    void OnDrawGizmosSelected()
    {
        if (volando)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(hacia, 0.1f);
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(haciaRot, 0.1f);
        }
    }

    /// <summary>
    /// The perch is assigned by the manager before Start runs, so MoverAPercha can place the bird
    /// right away.
    /// </summary>
    protected override void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        MoverAPercha();
        Sprite.flipX = Random.value > 0.5f;
        if (!rb)
        {
            conFisica = false;
        }
        else
        {
            if (!conFisica)
                rb.isKinematic = true;
        }
        // rb.position is set before the joint is added, so the joint holds the bird where it
        // stands.
        if (conFisica && HaciaPercha.Col.attachedRigidbody)
        {
            rb.position = transform.position;
            pinJoint = this.gameObject.AddComponent<FixedJoint2D>();
            pinJoint.connectedBody = HaciaPercha.Col.attachedRigidbody;
            pinJoint.autoConfigureConnectedAnchor = false;
            rb.isKinematic = false;
        }
        else
        {
            if (conFisica)
                rb.isKinematic = true;
        }
        // Seeding this means the first Update measures only movement made after Start.
        ultimaPosicion = transform.position;
        StartCoroutine(DecisionRandom());
    }

    protected override void Update()
    {
        // Displacement since the previous frame, whether it came from a joint or from other code.
        movimientoActual = (Vector2)transform.position - ultimaPosicion;
        if (!Volando)
        {
            // With velocidadPerchaSusto 5 and deltaTime 0.02, the limit is 0.1 units (0.01
            // squared); moving at least that far in one frame makes the bird take off.
            MoverAPercha();
            float sqr = Time.deltaTime * velocidadPerchaSusto * Time.deltaTime * velocidadPerchaSusto;
            if (Vector2.SqrMagnitude(movimientoActual) >= sqr)
            {
                Volar();
            }
        }
        else
        {
            // In flight, the sprite faces the way the bird is moving horizontally.
            Sprite.flipX = movimientoActual.x < 0;
        }
        ultimaPosicion = transform.position;
    }

    IEnumerator DecisionRandom()
    {
        // With no usable interval or no chance to leave, the bird never decides on its own.
        if ((tiempoDecision <= 0f && tDecisionVariacion <= 0) || chanceIrseSolo <= 0f)
            yield break;
        while (enabled)
        {
            if (Time.time >= proximaDecision)
            {
                if (Random.value < chanceIrseSolo)
                {
                    // A self-started flight alerts neighbours only when irseSoloAlertaVecinos is
                    // set, and sometimes returns without leaving, based on chanceVolverSinIrse.
                    Volar(irseSoloAlertaVecinos, Random.value < chanceVolverSinIrse, false);
                }
                else
                {
                    // The idle variant is chosen from 0 to variacionesIdle - 1.
                    Anim.SetInteger(variableIdleVariacion, Random.Range(0, variacionesIdle));
                    Anim.SetTrigger(variableIdleTrigger);
                }
                // The next decision comes after tiempoDecision plus up to tDecisionVariacion, for
                // example 2 to 3 seconds. It advances even if Volar did nothing because the bird
                // was already flying.
                proximaDecision = Time.time + tiempoDecision + Random.value * tDecisionVariacion;
            }
            yield return null;
        }
    }

    void MoverAPercha()
    {
        // A bird jointed to a rigidbody perch is held by the joint, so it is not repositioned
        // here.
        if (conFisica && HaciaPercha.Col.attachedRigidbody)
        {
            return;
        }
        if (HaciaPercha != null && HaciaPercha.Col != null)
        {
            transform.position = HaciaPercha.posMundo;
        }
        // Rotation is reset on every call so the bird stays upright while perched.
        transform.rotation = Quaternion.identity;
    }

    public bool Volando
	{
		get
		{
            return volando;
		}
		private set
		{
            // The animator parameter and the field are always set together.
            Anim.SetBool(variableVolar, value);
            volando = value;
		}
	}

    public PajaritosManager.Percha HaciaPercha
	{
		get
		{
            return haciaPercha;
		}
		set
		{
            haciaPercha = value;
		}
	}

    /// <summary>
    /// Alerts neighbours and, if the bird is on its way back, makes it turn and fly away again.
    /// </summary>
    public void ForzarVolar()
    {
        Volar(true, false, true);
    }

	public void Volar(bool alertar = true, bool volverAMedioCamino = false, bool _forzarVolver = false)
	{
        // The request is latched only while returning; any call made at another time clears the
        // flag. VolarCor consumes it.
        forzarVolver = (forzarVolver | _forzarVolver) && volviendo;
        // A flight already under way is never restarted here; a forced request can act only
        // through the flag.
        if (Volando)
        {
            return;
        }
        StartCoroutine(VolarCor(volverAMedioCamino));
        if(alertar)
            StartCoroutine(AlertarVecino(transform.position));
	}

    /// <summary>
    /// After tiempoAlertaVecino, each bird not already flying, within distanciaAlertaVecino of pos
    /// and passing chanceAlertaVecino, takes off. It calls Volar with defaults and so alerts its
    /// own neighbours, which lets the scare spread through the flock. Distance and chance come from
    /// the bird raising the alert.
    /// </summary>
    IEnumerator AlertarVecino(Vector3 pos)
    {
        yield return new WaitForSeconds(tiempoAlertaVecino);
        foreach (Pajarito p in todes)
        {
            if (!p.volando)
            {
                if (Random.value < chanceAlertaVecino)
                {
                    if (Vector2.SqrMagnitude(pos - p.transform.position) <= distanciaAlertaVecino * distanciaAlertaVecino)
                    {
                        p.Volar();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the first collider with a ShadowBrawler or a rigidbody is acted on; the method returns
    /// after it. Colliders with neither are passed over.
    /// </summary>
    public void CheckOverlap()
    {
        int s = Physics2D.OverlapCircleNonAlloc(transform.position, areaDeSusto, overlaps , layersSusto.value);
        for (int i = 0; i < s; i++)
        {
            ShadowBrawler sb;
            sb = overlaps[i].GetComponent<ShadowBrawler>();
            if (sb)
            {
                Visible v = overlaps[i].GetComponent<Visible>();
                if (v)
                {
                    // A visible ShadowBrawler always forces flight. One that is not visible scares
                    // the bird only while moving faster than 0.1 units per second, and only with
                    // chanceSustoInvisible.
                    if (v.TotalmenteVisible || v.ParcialmenteVisible)
                    {
                        ForzarVolar();
                        return;
                    }
                }

                if (sb.Velocidad.sqrMagnitude > 0.01f)
                {
                    if (Random.value < chanceSustoInvisible)
                    {
                        ForzarVolar();
                    }
                }
                return;
            }
            Rigidbody2D rb = overlaps[i].attachedRigidbody;
            if (rb)
            {
                // Any other rigidbody moving faster than 0.1 units per second starts an ordinary
                // flight with alerts.
                if (rb.velocity.sqrMagnitude > 0.01f)
                {
                    Volar();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Rotates p1 counterclockwise around p2 by angle degrees; (1,0) around the origin by 90 gives
    /// (0,1).
    /// </summary>
    public Vector2 RotatePoint(Vector2 p1, Vector2 p2, float angle)
    {
        float radians = ConvertToRadians(angle);
        float cos = (float)Mathf.Cos(radians);
        float sin = (float)Mathf.Sin(radians);

        p1.x -= p2.x;
        p1.y -= p2.y;

        float newX = p1.x * cos - p1.y * sin;
        float newY = p1.x * sin + p1.y * cos;

        return new Vector2(newX +  p2.x, newY + p2.y);
    }

    public float ConvertToRadians(float angle)
    {
        return (float)(Mathf.PI / 180) * angle;
    }
}
