// Stand-in for Unity's 2D physics result and filter types: ray/shape-cast hits, contacts, collisions,
// collider distances, and ContactFilter2D (layer mask, triggers and normal-angle filtering).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RaycastHit2D, this one has no fraction, centroid or transform, so a hit gives
    /// only its collider, body, point, normal and distance.
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D col;
        private Vector2 punto, normalHit;
        private float dist;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
        {
            col = collider;
            punto = point;
            normalHit = normal;
            dist = distance;
        }

        public Collider2D collider { get { return col; } }
        public Rigidbody2D rigidbody { get { return col != null ? col.attachedRigidbody : null; } }
        public Vector2 point { get { return punto; } }
        public Vector2 normal { get { return normalHit; } }
        public float distance { get { return dist; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.col != null;
        }
    }

    /// <summary>
    /// Unlike Unity's ContactPoint2D, this one has no otherCollider, otherRigidbody, separation or
    /// tangentImpulse.
    /// </summary>
    public struct ContactPoint2D
    {
        internal Collider2D otro;
        internal Vector2 punto, normalContacto, velocidadRelativa;
        internal float impulso;

        // the other collider of the contact and its body
        public Collider2D collider { get { return otro; } }
        public Rigidbody2D rigidbody { get { return otro != null ? otro.attachedRigidbody : null; } }
        public Vector2 point { get { return punto; } }
        public Vector2 normal { get { return normalContacto; } }
        public Vector2 relativeVelocity { get { return velocidadRelativa; } }
        public float normalImpulse { get { return impulso; } }
    }

    public class Collision2D
    {
        internal Collider2D otro;
        internal ContactPoint2D[] contactos = new ContactPoint2D[0];
        internal Vector2 velocidadRelativa;

        public Collider2D collider { get { return otro; } }
        public GameObject gameObject { get { return otro != null ? otro.gameObject : null; } }
        public Vector2 relativeVelocity { get { return velocidadRelativa; } }
        public ContactPoint2D[] contacts { get { return (ContactPoint2D[])contactos.Clone(); } }
        public int contactCount { get { return contactos.Length; } }

        public ContactPoint2D GetContact(int index)
        {
            return contactos[index];
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Math.Min(contacts.Length, contactos.Length);
            Array.Copy(contactos, contacts, n);
            return n;
        }
    }

    public struct ColliderDistance2D
    {
        private Vector2 a, b, n;
        private float d;
        private bool valida;

        public Vector2 pointA { get { return a; } set { a = value; } }
        public Vector2 pointB { get { return b; } set { b = value; } }
        // points from pointB to pointA
        public Vector2 normal { get { return n; } }
        public float distance { get { return d; } set { d = value; } }
        public bool isOverlapped { get { return d < 0f; } }
        public bool isValid { get { return valida; } set { valida = value; } }

        internal static ColliderDistance2D Entre(Forma2D fa, Forma2D fb)
        {
            Separacion2D s = Geometria2D.Separar(fa, fb);
            return new ColliderDistance2D { a = s.pa, b = s.pb, d = s.d, n = s.d < 0f ? -s.n : s.n, valida = true };
        }
    }

    /// <summary>
    /// Unlike Unity's ContactFilter2D, this one has no depth range (useDepth, minDepth, maxDepth),
    /// so it filters only by layer, trigger and normal angle.
    /// </summary>
    [Serializable]
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;
        public bool useNormalAngle;
        public bool useOutsideNormalAngle;
        public float minNormalAngle;
        public float maxNormalAngle;

        // true when the object's layer is left out by the mask
        public bool IsFilteringLayerMask(GameObject obj)
        {
            return useLayerMask && (layerMask.value & (1 << obj.layer)) == 0;
        }

        // true when the normal's angle (degrees from +x, anticlockwise) is left out by the angle range
        public bool IsFilteringNormalAngle(Vector2 normal)
        {
            if (!useNormalAngle) return false;
            float angulo = (float)(Math.Atan2(normal.y, normal.x) * 180.0 / Math.PI);
            bool dentro = false;
            for (int k = -2; k <= 2 && !dentro; k++)
            {
                float a = angulo + 360f * k;
                dentro = a >= minNormalAngle && a <= maxNormalAngle;
            }
            return useOutsideNormalAngle ? dentro : !dentro;
        }

        internal bool Deja(Collider2D c)
        {
            return !IsFilteringLayerMask(c.gameObject) && (useTriggers || !c.isTrigger);
        }
    }
}
