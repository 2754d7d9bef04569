/*
 * Launches an item with its Rigidbody2D and classifies its collisions. A contact whose normal lies
 * within 45° of up counts as a landing and invokes AlAterrizar with the current position. Steeper
 * contacts count as bounces. Each case spawns its vfx if one is assigned.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ItemRevoleado : MonoBehaviour
{
    public UnityEventVector3 AlAterrizar = new UnityEventVector3();
    Rigidbody2D rigid;
    Rigidbody2D Rigid { get { if (rigid == null) rigid = GetComponent<Rigidbody2D>(); return rigid; } }

    public float velocidadInicial = 2;

    public Vector3 offsetRevolear = Vector3.up * .2f;
    [Range(0, 90)]
    public float angulo = 45;

    public VfxBasico vfxRevolear, vfxRebotar, vfxAterrizar;
    public void Revolear(bool miraDerecha)
    {
        if (vfxRevolear)
            Instanciador.Instantiate(vfxRevolear, transform.position, Mivoro.QuaternionRandom2D);
        transform.position += offsetRevolear;
        Vector2 velocidad = Vector2.zero;
        // The angle is converted from degrees to radians and mirrored when facing left. With
        // angulo 45 and velocidadInicial 2, the velocity is about (±1.41, 1.41).
        velocidad.x = Mathf.Cos((Mathf.PI / 180) * angulo) * (miraDerecha ? 1 : -1);
        velocidad.y = Mathf.Sin((Mathf.PI / 180) * angulo);
        Rigid.velocity = velocidad * velocidadInicial;
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // Only the first contact point is examined; walls and ceilings exceed 45° and count as
        // bounces.
        if (Vector3.Angle(Vector3.up, other.GetContact(0).normal) > 45)
        {
            if (vfxRebotar)
                Instanciador.Instantiate(vfxRebotar, transform.position, Mivoro.QuaternionRandom2D);
        }
        else
        {
            AlAterrizar.Invoke(transform.position);
            if (vfxAterrizar)
                Instanciador.Instantiate(vfxAterrizar, transform.position, Quaternion.identity);
        }
    }
}
