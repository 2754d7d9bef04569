/*
 * Test component that keeps a character from sliding sideways. FixedUpdate clears the horizontal
 * velocity every physics step. The AntiDesliz coroutine, started in Awake, undoes any x movement
 * the physics step still produced while the body rests only on floor-like contacts. The collision
 * callbacks only count events in the field cls and draw each contact's relative x velocity as text
 * near the body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestNoDesliz : MonoBehaviour
{
    public bool AntiDeslizActivo = true;
    Collider2D[] overlaps = new Collider2D[1];
    /// <summary>
    /// GetContacts fills at most these 10 slots, so any further contacts are ignored.
    /// </summary>
    ContactPoint2D[] cPoints = new ContactPoint2D[10];
    Rigidbody2D rigid;
    CapsuleCollider2D coll;
    ContactFilter2D filtro;
    int cls = 0;
    Vector2 posPrevPaCollision;

    void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();
        coll = GetComponent<CapsuleCollider2D>();
        filtro.useLayerMask = true;
        filtro.layerMask = Physics2D.GetLayerCollisionMask(gameObject.layer);

        StartCoroutine(AntiDesliz());
    }

    void FixedUpdate()
    {
        posPrevPaCollision = rigid.position;
        // Only x is zeroed, so gravity and jumps keep their y velocity.
        rigid.velocity = new Vector2(0, rigid.velocity.y);
    }

    IEnumerator AntiDesliz()
    {
        Vector2 posicionPrevia = rigid.position;
        // This local cls hides the field of the same name, so the counts made in
        // ResolverCollision2D are neither read nor changed here.
        int cls = 0;
        while(gameObject)
        {
            // While disabled, it waits frame by frame and leaves the position alone.
            while(!AntiDeslizActivo)
            {
                yield return null;
            }
            // Sampled just before the wait, so the comparison below covers exactly one physics
            // step.
            posicionPrevia = rigid.position;
            //Esperamos al próximo fixeado
            yield return new WaitForFixedUpdate();
            //Ahora esperamos que en esta última frameda se haya movido
            if(rigid.position != posicionPrevia)
            {
                cls = rigid.GetContacts(cPoints);
                if(cls > 0)
                {
                    // Scans backwards from the last contact, dropping floor-like ones (normal
                    // within 45° of up) and stopping at the first steeper one. Example: normals at
                    // 10° and 30° take cls from 2 to 0, while an 80° wall contact in the last slot
                    // stops it at 2.
                    for (int i = cls - 1; i >= 0; i--)
                    {
                        if(Vector2.Angle(Vector2.up, cPoints[i].normal) > 45)
                        {
                            break;
                        }
                        else
                        {
                            cls--;
                        }
                    }
                    
                    // The x movement is undone, through the Transform, only when every contact is
                    // floor-like; a wall or steep contact leaves the move in place.
                    if(cls <= 0)
                    {
                        //Nos movimos pero coliciona, revertimos el movimiento en x de la última iteración
                        transform.position = new Vector3(posicionPrevia.x, transform.position.y, transform.position.z);
                    }
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        ResolverCollision2D(collision, true);
    }

    //Recibimos un evento por cambiar la relativa del collider que estabamos chocando
    void OnCollisionStay2D(Collision2D collision)
    {
        ResolverCollision2D(collision, false);
    }

    void ResolverCollision2D(Collision2D collision, bool enter)
    {
        // Counts enter and stay events together in the field.
        cls++;
        Vector2 rv = collision.relativeVelocity;
        // Green marks enter and yellow marks stay. The offset (Time.fixedTime % 0.05) * 5 ranges
        // from 0 to 0.25 units, so labels from successive steps appear at different heights.
        MivoroGizmoSpawner.DibujarTexto(rv.x.ToString(), rigid.position + Vector2.up * (Time.fixedTime % 0.05f) * 5, enter ? Color.green : Color.yellow, 0.05f + Time.fixedDeltaTime);
    }
}
