/*
 * Context-menu test that moves the object along dir until its collider rests against whatever the
 * cast finds, then records contact flags for inspection. GoForFloor casts the collider along dir.
 * If the first reported hit is already at distance zero, it treats this as overlap: a box cast
 * started from behind measures how deep the overlap reaches, and the object backs out by that
 * amount. Otherwise it moves forward to just short of the hit. The flags tocando, tocando2,
 * overlapeando and chocaAlSubir are refreshed after either move.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestCiertaCosaConColisiones : MonoBehaviour
{
    /// <summary>
    /// Points straight down by default. The overlap branch scales its move by dir itself, while the
    /// other branch uses dir.normalized.
    /// </summary>
    public Vector2 dir = -Vector2.up;
    public ContactFilter2D filtro;
    public Collider2D collid;
    public float distancia;
    public float alturaStep;
    public bool tocando, tocando2, overlapeando, chocaAlSubir;

    private void OnDrawGizmos()
    {
    }

    [ContextMenu("Probar")]
    public void GoForFloor()
    {
        if(collid)
        {
            // Holds at most 15 hits; Cast stores no more than the array's length and returns the
            // count it stored.
            RaycastHit2D[] results = new RaycastHit2D[15];
            int cuantos = collid.Cast(dir, filtro, results, distancia);

            if(cuantos > 0)
            {
                // Distance 0 means the collider already touches or overlaps that hit at its
                // starting position.
                if(results[0].distance == 0)
                {
                    List<Collider2D> colliders = new List<Collider2D>();

                    for (int i = 0; i < cuantos; i++)
                    {
                        // Only colliders hit at the starting position are kept, and the box cast
                        // below is matched against these alone.
                        if(results[i].distance <= 0)
                        {
                            colliders.Add(results[i].collider);
                        }
                    }
                    
                    // The box starts distancia behind the current centre and moves forward by
                    // distancia, so it ends at the current spot. Example: with distancia 1, a hit
                    // at 0.7 means the obstacle reaches 0.3 into the final position along dir. The
                    // box uses the collider's bounds, not its actual shape.
                    cuantos = Physics2D.BoxCast(collid.bounds.center - (Vector3)dir * distancia, (Vector2)collid.bounds.size, 0f, dir, filtro, results, distancia);

                    RaycastHit2D masCerca = new RaycastHit2D();

                    for (int i = 0; i < cuantos; i++)
                    {
                        if(colliders.Contains(results[i].collider))
                        {
                            // A default RaycastHit2D has no collider and converts to false, so the
                            // first matching hit is taken as it is.
                            if(!masCerca)
                            {
                                masCerca = results[i];
                            }
                            else
                            {
                                if(results[i].distance < masCerca.distance)
                                {
                                    masCerca = results[i];
                                }
                            }
                        }
                    }

                    // If no box hit matched, masCerca keeps distance 0 and nothing is moved or
                    // recorded.
                    if(masCerca.distance > 0)
                    {
                        // Continuing the example, the object moves back 1 - 0.7 + 0.005 = 0.305
                        // against dir, which leaves a 0.005 gap.
                        transform.Translate(-dir * (distancia - masCerca.distance + 0.005f), Space.World);
                        ColliderDistance2D dist = collid.Distance(masCerca.collider);
                        tocando = collid.IsTouching(masCerca.collider);
                        // tocando2 is true only when Distance reports exactly zero. IsTouching
                        // instead depends on the contacts found in the last physics step.
                        tocando2 = dist.distance == 0;
                        overlapeando = dist.isOverlapped;
                        // Casts the full distancia the other way to check whether the new position
                        // runs into something when moving back.
                        chocaAlSubir = collid.Cast(-dir, filtro, results, distancia) > 0;
                    }
                }
                else
                {
                    // Stops 0.005 short of the hit, so the collider ends close to it but not
                    // overlapping it.
                    transform.Translate(dir.normalized * (results[0].distance - 0.005f), Space.World);

                    ColliderDistance2D dist = collid.Distance(results[0].collider);
                    tocando = collid.IsTouching(results[0].collider);
                    tocando2 = dist.distance == 0;
                    overlapeando = dist.isOverlapped;
                    chocaAlSubir = collid.Cast(-dir, filtro, results, distancia) > 0;
                }
            }
        }
    }
}
