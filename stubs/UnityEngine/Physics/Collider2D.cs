// Stand-in for Unity's 2D colliders: each keeps its settings and becomes an axis-aligned shape in world
// space (a box from transform position and scale, offset and size; a circle from its radius times the larger
// scale; a capsule as a box) that Physics2D queries, casts and steps against. Rotation is not modelled.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// In this stub the material carries no friction or bounciness, unlike Unity's
    /// PhysicsMaterial2D, and nothing in Physics2D.Step reads it.
    /// </summary>
    public class PhysicsMaterial2D : Object
    {
    }

    public abstract class Collider2D : Behaviour
    {
        static int siguienteSerie;
        internal readonly int serie = ++siguienteSerie;

        [SerializeField] private Vector2 desplazamiento;
        [SerializeField] private bool esTrigger;
        [SerializeField] private PhysicsMaterial2D material;
        [SerializeField] private bool usadoPorEfector;

        public Vector2 offset { get { return desplazamiento; } set { desplazamiento = value; } }
        public bool isTrigger { get { return esTrigger; } set { esTrigger = value; } }
        public PhysicsMaterial2D sharedMaterial { get { return material; } set { material = value; } }
        public bool usedByEffector { get { return usadoPorEfector; } set { usadoPorEfector = value; } }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal abstract Forma2D Forma();

        internal Vector2 Centro { get { return transform.TransformPoint(desplazamiento); } }

        // lengths of the transform's x and y axes in world space
        internal Vector2 Escala
        {
            get { return new Vector2(transform.TransformVector(Vector3.right).magnitude, transform.TransformVector(Vector3.up).magnitude); }
        }

        internal Vector2 TamMundo(Vector2 tam)
        {
            Vector3 v = transform.TransformVector(new Vector3(tam.x, tam.y, 0f));
            return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
        }

        internal bool Simulado
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Rigidbody2D rb = attachedRigidbody;
                return rb == null || rb.simulated;
            }
        }

        public Bounds bounds
        {
            get
            {
                Forma2D f = Forma();
                Vector2 min = f.Min, max = f.Max;
                return new Bounds(new Vector3(f.centro.x, f.centro.y, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return Physics2D.Guardar(Physics2D.Lanzar(Forma(), direction, distance, contactFilter, Physics2D.Propios(this)), results);
        }

        public ColliderDistance2D Distance(Collider2D collider)
        {
            return ColliderDistance2D.Entre(Forma(), collider.Forma());
        }

        public bool IsTouching(Collider2D collider)
        {
            if (collider == null || collider == this || !Simulado || !collider.Simulado || Physics2D.Ignorados(this, collider)) return false;
            // This stub measures from the shapes as they stand at the call, and a gap up to
            // Physics2D.DistanciaContacto (0.01) still counts as touching; Unity instead answers
            // from the contacts found in the last physics step.
            return Geometria2D.Separar(Forma(), collider.Forma()).d <= Physics2D.DistanciaContacto;
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            return Physics2D.Guardar(Physics2D.Solapar(Forma(), contactFilter, Physics2D.Propios(this)), results);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 tam = Vector2.one;
        [SerializeField] private float radioBorde;

        public Vector2 size { get { return tam; } set { tam = value; } }
        public float edgeRadius { get { return radioBorde; } set { radioBorde = value; } }

        internal override Forma2D Forma()
        {
            return Forma2D.Caja(Centro, TamMundo(tam) + Vector2.one * (2f * radioBorde));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float radio = 0.5f;

        public float radius { get { return radio; } set { radio = value; } }

        internal override Forma2D Forma()
        {
            Vector2 e = Escala;
            return Forma2D.Circulo(Centro, radio * Mathf.Max(e.x, e.y));
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] private Vector2 tam = new Vector2(0.5f, 1f);

        public Vector2 size { get { return tam; } set { tam = value; } }

        internal override Forma2D Forma()
        {
            return Forma2D.Caja(Centro, TamMundo(tam));
        }
    }
}
