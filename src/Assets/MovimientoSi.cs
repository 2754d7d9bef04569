/*
 * Character controller for a Rigidbody2D that classifies each contact as floor, wall or ceiling by
 * its normal angle and builds the velocity from that state. Awake creates a disabled HingeJoint2D
 * for hanging on walls, installs an InputMultiple control and sets the ContactFilter2D angle
 * ranges. Two LateFixedUpdate coroutines refresh the contact flags: one runs after each physics
 * step and one once per frame. FixedUpdate turns those flags and the input into velocity.
 * Colliders on the pasables layers stop colliding until the body leaves them, unless a contact
 * shows the body resting on top of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MovimientoSi : MonoBehaviour {
    public ControlGenerico Control;
    public bool antidesliz = true;

    [Header("Filtros")]
    public LayerMask Pasable;
    public float VelocidadMaxima = 3.3f;
    public float Aceleracion = 15;
    public float FuerzaDeSalto = 6.5f;
    public float AmplitudAngulo = 90;

    /// <summary>
    /// Fixed buffers for the non-allocating Cast and GetContacts calls; at most 5 cast hits and 10
    /// contacts are read.
    /// </summary>
    RaycastHit2D[] castHits = new RaycastHit2D[5];
    ContactPoint2D[] contactos = new ContactPoint2D[10];

    Rigidbody2D rigid;
    HingeJoint2D agarre;


    public ContactFilter2D FiltroPiso;
    public ContactFilter2D FiltroTecho;
    public ContactFilter2D FiltroPasables;

    /// <summary>
    /// Velocity being built; its y is kept between steps while sliding down a wall.
    /// </summary>
    Vector2 velocidadRigid = Vector2.zero;
    Vector2 posicionPrevia = Vector2.zero;

    int cantCastHits = 0;
    int cantContactos = 0;

    bool hayParedes = false;
    bool haySuelo = false;
    bool hayTecho = false;

    bool habiaSuelo = false;

    /// <summary>
    /// Point velocity of a moving floor, added to the relative lateral speed so the body rides
    /// along with it.
    /// </summary>
    Vector2 velocidadHeredada = Vector2.zero;
    /// <summary>
    /// Lateral speed relative to the floor or ceiling; while airborne it is clamped to
    /// ±VelocidadMaxima so it carries over on landing.
    /// </summary>
    float velocidadLateralRelativa = 0;

    List<Collider2D> ignorados = new List<Collider2D>();

    void Awake() {
        rigid = GetComponent<Rigidbody2D>();
        agarre = gameObject.AddComponent<HingeJoint2D>();
        agarre.enabled = false;
        // Any Control assigned in the inspector is replaced here.
        Control = gameObject.AddComponent<InputMultiple>();
        (Control as InputMultiple).entradas = new ControlGenerico[] {
            gameObject.AddComponent<InputTeclado>(),
            gameObject.AddComponent<ControlBot>()
        };


        FiltroPasables.useLayerMask = FiltroPiso.useLayerMask = true;

        FiltroPasables.layerMask = ConfiguracionShadowBrawlers.LayerMaskPasables;
        FiltroTecho.layerMask = FiltroPiso.layerMask = ConfiguracionShadowBrawlers.LayerMaskSolidos;

        // FiltroPasables uses the outside range, so it accepts every normal except floor-like
        // ones.
        FiltroPasables.useOutsideNormalAngle = FiltroPiso.useNormalAngle = FiltroPasables.useNormalAngle = FiltroTecho.useNormalAngle = true;
        // With the default AmplitudAngulo of 90, the floor and pasable ranges are 45 to 135
        // degrees (90 points straight up) and the ceiling range is 225 to 315.
        FiltroTecho.minNormalAngle = 180 + (FiltroPiso.minNormalAngle = FiltroPasables.minNormalAngle = 90 - (AmplitudAngulo / 2));
        FiltroTecho.maxNormalAngle = 180 + (FiltroPiso.maxNormalAngle = FiltroPasables.maxNormalAngle = 90 + (AmplitudAngulo / 2));
    }

    private void Start() {
        velocidadRigid = rigid.velocity;
        posicionPrevia = rigid.position;

        // The true instance runs after every physics step and is the only one that applies
        // anti-slide; the false instance runs at once and then after each rendered frame.
        StartCoroutine(LateFixedUpdate(true));
        StartCoroutine(LateFixedUpdate(false));
    }

    void FixedUpdate() {
        // While hanging from a wall, x follows the body, and letting go of the horizontal input
        // releases the joint.
        if (agarre.enabled) {
            velocidadRigid.x = rigid.velocity.x;
            if (Control.X == 0) {
                agarre.enabled = false;
            }
        } else if (haySuelo || hayTecho) {
            // On a floor or under a ceiling, speed ramps relative to that surface, and the
            // surface's own speed is added on top.
            velocidadLateralRelativa = Mathf.MoveTowards(velocidadLateralRelativa, VelocidadMaxima * Control.X, Aceleracion * Time.fixedDeltaTime);
            velocidadRigid.x = velocidadLateralRelativa + velocidadHeredada.x;
        } else {
            // In the air the ramp starts from the body's real x speed, so speed changed by physics
            // is kept.
            velocidadRigid.x = Mathf.MoveTowards(rigid.velocity.x, VelocidadMaxima * Control.X, Aceleracion * Time.fixedDeltaTime);
            velocidadLateralRelativa = Mathf.Clamp(velocidadRigid.x, -VelocidadMaxima, VelocidadMaxima);
        }

        //Velocidad vertical, libre de la velocidad horizontal
        if (hayTecho && velocidadRigid.y > 0) {
            // Upward speed is cut at a ceiling.
            velocidadRigid.y = 0;
        } else if (hayParedes && !haySuelo && !agarre.enabled) {//movimiento de bajada por las paredes de costado


            // Gravity is integrated on the stored y instead of reading the body's y; with gravity
            // -9.81, scale 1 and a 0.02 s step this adds about -0.196 per step.
            velocidadRigid.y += Physics2D.gravity.y * rigid.gravityScale * Time.fixedDeltaTime;
        } else {
            velocidadRigid.y = rigid.velocity.y;
        }

        rigid.velocity = velocidadRigid;


        //Colisionar si estoy ingresSando a un objeto que ignoro
        cantCastHits = rigid.Cast(rigid.velocity, FiltroPasables, castHits, rigid.velocity.magnitude * Time.fixedDeltaTime);
        // The look-ahead cast covers one step of the current velocity against pasable layers and
        // excludes floor-like normals. Colliders approached from the side or from below stop
        // colliding before contact, while landing on top of them still collides.
        for (int i = 0; i < cantCastHits; i++) {//Entra a la condicion de colision
            StartCoroutine(Ignorar(castHits[i].collider, true));
        }
    }

    IEnumerator LateFixedUpdate(bool lateFixed) {
        // Loops until the component is destroyed.
        while (this) {
            if (lateFixed) {
                yield return new WaitForFixedUpdate();
            }

            cantContactos = rigid.GetContacts(contactos);
            // habiaSuelo keeps the floor state from the previous pass.
            habiaSuelo = haySuelo;
            hayParedes = false;
            haySuelo = false;
            hayTecho = false;
            velocidadHeredada.Set(0, 0);

            // Runs backwards, so when several floor contacts have a body, the lowest index sets
            // the inherited velocity.
            for (int i = cantContactos - 1; i >= 0; i--) {//Comportamiento por cada contacto
                if (!FiltroPiso.IsFilteringNormalAngle(contactos[i].normal)) {//Es suelo?
                    // A floor contact counts only if it carries a nonzero normal impulse, that is,
                    // it is actually pushing.
                    if (contactos[i].normalImpulse != 0) {
                        if (contactos[i].rigidbody) velocidadHeredada = contactos[i].rigidbody.GetPointVelocity(contactos[i].point);
                        haySuelo = true;
                    }
                } else if (FiltroTecho.IsFilteringNormalAngle(contactos[i].normal)) {//Es pared
                    hayParedes = true;

                    // Falling while the input pushes toward the wall (normal x and X of opposite
                    // signs) enables the hinge, attached to the wall's body.
                    if (velocidadRigid.y < 0 && contactos[i].normal.x * Control.X < 0) {
                        agarre.enabled = true;
                        agarre.connectedBody = contactos[i].rigidbody;
                    }
                } else {
                    hayTecho = true;
                }
            }

            // Anti-slide applies only after a physics step, with no walls and exactly one floor or
            // ceiling contact.
            if (lateFixed && antidesliz && !hayParedes) {
                if (haySuelo || hayTecho) {
                    if (cantContactos == 1) {
                        // Expected x displacement for the step, for example 3.3 × 0.02 = 0.066.
                        float ancho = velocidadRigid.x * Time.fixedDeltaTime;
                        if (rigid.position.x != posicionPrevia.x + ancho) {
                            // Swapping the normal's components and flipping one sign gives the
                            // surface tangent with positive x; for a floor normal (-0.6, 0.8) it
                            // is (0.8, 0.6).
                            Vector2 direccion = new Vector2(contactos[0].normal.y, contactos[0].normal.x);
                            if (direccion.x < 0) {
                                direccion.x *= -1;
                            } else {
                                direccion.y *= -1;
                            }
                            posicionPrevia.x += ancho;
                            // Puts the body where the expected x meets the surface line through
                            // its current position; on that slope, ending 0.1 further right raises
                            // y by 0.1 × 0.6 / 0.8 = 0.075.
                            posicionPrevia.y = rigid.position.y + direccion.y * (posicionPrevia.x - rigid.position.x) / direccion.x;
                            // Written through the transform, so the correction overrides where
                            // physics left the body.
                            transform.position = posicionPrevia;

                            MivoroGizmoSpawner.DibujarLinea(contactos[0].point - Vector2.right * 0.15f, contactos[0].point + Vector2.right * 0.15f, Color.yellow, 0.01f);
                        }
                    }
                }
            }

            posicionPrevia = rigid.position;
            if (!lateFixed) {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    void Update() {
        if (Control.Saltar) {
            //Saltar
            if (haySuelo && !hayTecho) {
                // Replaces the whole velocity, x included; FixedUpdate rebuilds x on its next
                // step.
                rigid.velocity = Vector2.up * FuerzaDeSalto;
                // Cleared at once, so another Update before the next contact refresh cannot jump
                // again.
                haySuelo = false;
            } else {
                MivoroGizmoSpawner.DibujarTexto("Sin suelo o con Techo", transform.position + Vector3.up * 0.5f, Color.green, 0.75f);
            }
        }

        foreach (var renderer in GetComponentsInChildren<SpriteRenderer>()) {
            // Green sprites mean floor is detected; red means it is not.
            renderer.color = haySuelo ? Color.green : Color.red;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        ResolucionColision2D(collision, true);
    }

    private void OnCollisionStay2D(Collision2D collision) {
        ResolucionColision2D(collision);
    }

    private void ResolucionColision2D(Collision2D collision, bool enter = false) {
        cantContactos = collision.GetContacts(contactos);

        // Only objects on the solid layers.
        if (!FiltroPiso.IsFilteringLayerMask(collision.gameObject)) {
            for (int i = 0; i < cantContactos; i++) {//Quito velocidad lateral si el local choca un 'canto' con otro
                // The contact is neither floor nor ceiling, and its normal opposes the relative
                // lateral speed.
                if (FiltroPiso.IsFilteringNormalAngle(contactos[i].normal) && FiltroTecho.IsFilteringNormalAngle(contactos[i].normal) && contactos[i].normal.x * velocidadLateralRelativa < 0) {
                    MivoroGizmoSpawner.DibujarLinea(contactos[i].point - Vector2.up * 0.25f, contactos[i].point + Vector2.up * 0.25f, Color.yellow, 0.01f);
                    velocidadLateralRelativa = 0;
                }
            }
        }

        // Only objects on the pasables layers: any floor-like contact keeps them solid; otherwise
        // they are ignored.
        if (!FiltroPasables.IsFilteringLayerMask(collision.gameObject)) {//Este filtro es dinamico
            for (int i = 0; i < cantContactos; i++) {//descarta normales que atraviesan suelo o techo
                if (FiltroPasables.IsFilteringNormalAngle(contactos[i].normal)) {//Es el filtro de las normales que quiero ignorar
                    cantContactos = 0;//corto el bucle
                    break;
                }
            }
            if (cantContactos > 0) {
                StartCoroutine(Ignorar(collision.collider));
            }
        }
    }
    /// <summary>
    /// With waitFixedInicial, the first overlap test waits one physics step. The cast in
    /// FixedUpdate finds colliders the body has not reached yet, so without the wait the test would
    /// end at once.
    /// </summary>
    IEnumerator Ignorar(Collider2D ignorar, bool waitFixedInicial = false) {
        if (ignorados.Contains(ignorar)) {
            yield break;
        }
        MivoroGizmoSpawner.DibujarTexto("Ignora", ignorar.bounds.center, Color.red, 0.5f);
        Collider2D coll = GetComponent<Collider2D>();
        Physics2D.IgnoreCollision(ignorar, coll, true);
        ignorados.Add(ignorar);
        if (waitFixedInicial) {
            yield return new WaitForFixedUpdate();
        }
        // Collision returns once the two colliders no longer overlap, tested after every physics
        // step.
        while (coll.Distance(ignorar).isOverlapped) {
            yield return new WaitForFixedUpdate();
        }
        ignorados.Remove(ignorar);
        Physics2D.IgnoreCollision(ignorar, coll, false);
        MivoroGizmoSpawner.DibujarTexto("Designora", ignorar.bounds.center, Color.green, 0.5f);
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        ResolverTrigger(collision);
    }

    private void OnTriggerStay2D(Collider2D collision) {
        ResolverTrigger(collision);
    }

    private void ResolverTrigger(Collider2D collision) {
    }
}
