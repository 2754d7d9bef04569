/*
 * Debug helper for a Rigidbody2D. Flashear predicts a move by Offset, requests that move through
 * MovePosition and, when IrYVolver is set, also requests a move back to the start. Predict casts
 * the body along Offset and draws the predicted hit. The collision callback draws where the body
 * actually hit, compared with the stored expected position.
 */
using UnityEngine;

public class FlashearMovePosition : MonoBehaviour {
    public Vector3 Offset;
    public bool IrYVolver = true;

    /// <summary>
    /// Target of the last Flashear, read by OnCollisionEnter2D to compare the real position with
    /// the expected one.
    /// </summary>
    Vector3 posicionEsperada;

    Rigidbody2D rigid;
    CircleCollider2D coll;

    void Awake() {
        rigid = GetComponent<Rigidbody2D>();
        coll = GetComponent<CircleCollider2D>();
    }

    public void Flashear() {
        if (!rigid) {
            rigid = GetComponent<Rigidbody2D>();
        }
        // Both public methods fetch the body lazily, so they work even if called before Awake;
        // with no Rigidbody2D they do nothing.
        if (!rigid) return;

        Vector3 posOrig = transform.position;

        Predict();

        rigid.MovePosition(posicionEsperada = transform.position + Offset);

        // The return move is requested in the same call, right after the forward one.
        if (IrYVolver) {
            rigid.MovePosition(posOrig);
        }
    }

    public void Predict() {
        if (!rigid) {
            rigid = GetComponent<Rigidbody2D>();
        }
        if (!rigid) return;
        RaycastHit2D[] hits = new RaycastHit2D[1];
        // Casts the whole body shape, not a ray, one Offset length along Offset; only the first
        // hit is kept.
        if (rigid.Cast(Offset, hits, Offset.magnitude) > 0) {
            // The transform is shifted by Offset only while measuring and drawing, and it is
            // restored afterwards.
            transform.position += Offset;

            CircleCollider2D layCoo = coll ? coll : GetComponent<CircleCollider2D>();
            Collider2D hit = hits[0].collider;
            var dist = rigid.Distance(hit);
            MivoroGizmoSpawner.DibujarLinea(dist.pointA, dist.pointB, Color.yellow, 2);
            // The drawn radius is scaled by localScale.x alone.
            MivoroGizmoSpawner.DibujarCirculo(rigid.position + dist.normal * dist.distance, layCoo.radius * transform.localScale.x, Color.yellow, 2);

            transform.position -= Offset;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        foreach (var contacto in collision.contacts) {
            MivoroGizmoSpawner.DibujarTexto("PAF!", contacto.point, Color.red, 0.75f);
            MivoroGizmoSpawner.DibujarCirculo(transform.position, coll.radius * transform.localScale.x, Color.red, 2);
            // Green means the actual and expected positions share an x or a y coordinate exactly;
            // red means they share neither.
            MivoroGizmoSpawner.DibujarLinea(transform.position, posicionEsperada, transform.position.x == posicionEsperada.x || transform.position.y == posicionEsperada.y ? Color.green : Color.red, 2);
            MivoroGizmoSpawner.DibujarTexto((transform.position - posicionEsperada).ToString(), contacto.point + Vector2.up, Color.red, 2);
        }
    }
}
