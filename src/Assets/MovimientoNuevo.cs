/*
 * Drives a Rigidbody2D character from a ControlGenerico. Update probes for ground just below the
 * body, handles jumping and ramps a lateral speed toward VelocidadMaxima times the input X.
 * FixedUpdate writes that speed, plus the x velocity of any moving ground, into the body while
 * keeping its y velocity. Collision callbacks resync the lateral speed against walls. For
 * colliders with a PlatformEffector2D, they turn collision off until the body has fully left the
 * collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovimientoNuevo : MonoBehaviour {
    public ControlGenerico Control;
    public float VelocidadMaxima = 3.3f;
    public float Aceleracion = 15;
    public float FuerzaDeSalto = 6.5f;

    public Transform Clon;

    Rigidbody2D rigid;

    /// <summary>
    /// Colliders currently ignored, so one collider never gets two Ignorar coroutines at once.
    /// </summary>
    List<Collider2D> ignorados = new List<Collider2D>();

    RaycastHit2D[] hits = new RaycastHit2D[1];

    int cantHits = 0;
    /// <summary>
    /// Lateral speed computed in Update and only pushed into the body in FixedUpdate.
    /// </summary>
    float velocidadLateralImaginaria = 0;
    float velocidadCaidaImaginaria = 0;
    private float vx;

    void Awake() {
        rigid = GetComponent<Rigidbody2D>();
    }

    void Update() {
        Collider2D hacia = null;
        vx = 0;
        // Ground is a hit within 0.03 units below whose normal is at most 45 degrees from straight
        // up; steeper surfaces do not count.
        if (rigid.Cast(Vector2.down, hits, 0.03f) > 0 && Vector2.Angle(Vector2.up, hits[0].normal) <= 45) {
            hacia = hits[0].collider;
            if (hits[0].rigidbody) {
                // Carries the character along with moving ground by sampling the ground body's
                // velocity at the contact point.
                vx = hits[0].rigidbody.GetPointVelocity(hits[0].point).x;
            }
        }


        if (Control.Saltar) {
            //Saltar
            if (hacia) {
                // Only y is replaced, so the horizontal speed carries through the jump.
                rigid.velocity = new Vector2(rigid.velocity.x, FuerzaDeSalto);
            } else {
                MivoroGizmoSpawner.DibujarTexto("Sin suelo", transform.position + Vector3.up * 0.5f, Color.green, 0.75f);
            }
        }

        //Velocidad Vertical (fisica "comun")
        if (hacia) {
            velocidadCaidaImaginaria = rigid.velocity.y;
        } else {
            // In the air the fall speed integrates gravity on its own value instead of reading the
            // body.
            velocidadCaidaImaginaria += Physics2D.gravity.y * Time.deltaTime;
        }

        //Velocidad Horizontal (mis calculos)
        velocidadLateralImaginaria = Mathf.MoveTowards(velocidadLateralImaginaria, VelocidadMaxima * Control.X, Aceleracion * Time.deltaTime);
    }
    private void FixedUpdate() {
        // vx is reset every Update, so the ground's speed is only added while ground is detected.
        // The lateral speed moves at most Aceleracion per second toward VelocidadMaxima × X, so
        // with the defaults going from 0 to 3.3 takes 3.3 / 15 = 0.22 s, and braking to 0 happens
        // at the same rate.
        rigid.velocity = new Vector2(velocidadLateralImaginaria + vx, rigid.velocity.y );
    }


    private void OnCollisionEnter2D(Collision2D collision) {
        ResolucionColision2D(collision);
    }

    

    private void OnCollisionStay2D(Collision2D collision) {
        ResolucionColision2D(collision);
    }

    private void ResolucionColision2D(Collision2D collision) {
        PlatformEffector2D effector = collision.collider.GetComponent<PlatformEffector2D>();

        foreach (var contacto in collision.contacts) {
            if (Vector2.Angle(Vector2.up, contacto.normal) > 45) {//Evitar que pada contra las paredes al superar la velocidad definida
                // Takes the body's real x speed, so speed that the wall cancelled stops building
                // up.
                velocidadLateralImaginaria = rigid.velocity.x;
            } else {//Evitar que pase por pisos si voy hacia abajo
                // Any floor-like contact cancels the effector handling, so the body lands on the
                // platform instead of passing through it.
                effector = null;
                velocidadCaidaImaginaria = rigid.velocity.y;
            }
        }

        if (effector) {
            // Reached only when every contact with the effector collider was steeper than 45
            // degrees.
            StartCoroutine(Ignorar(collision.collider));
        }
    }
    IEnumerator Ignorar(Collider2D ignorar) {
        if (ignorados.Contains(ignorar)) {
            yield break;
        }
        MivoroGizmoSpawner.DibujarTexto("Ignora", ignorar.bounds.center, Color.red, 0.5f);
        Collider2D coll = GetComponent<Collider2D>();
        Physics2D.IgnoreCollision(ignorar, coll, true);
        ignorados.Add(ignorar);
        // Stays ignored while the two colliders overlap, checked once per physics step; then
        // collision is restored.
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
