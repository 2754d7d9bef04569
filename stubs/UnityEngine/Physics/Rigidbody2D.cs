// Stand-in for Unity's Rigidbody2D: keeps a body's settings and velocities; Physics2D.Step integrates
// dynamic bodies (gravity, forces, drag) and moves kinematic ones, writing the result to the transform.
// Position and rotation are the transform's; casts and distances use the body's attached colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mass properties and the free hinge below are simplified, so turning and pinned bodies can
    /// behave differently from Unity's.
    /// </summary>
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D tipo = RigidbodyType2D.Dynamic;
        [SerializeField] private bool simulado = true;
        [SerializeField] private float masa = 1f;
        [SerializeField] private float arrastre;
        [SerializeField] private float arrastreAngular = 0.05f;
        [SerializeField] private float escalaGravedad = 1f;
        [SerializeField] private bool rotacionFija;
        [SerializeField] private CollisionDetectionMode2D deteccion;

        private Vector2 vel;
        private float velAngular;
        private Vector2 fuerza;
        private float torque;
        private Vector2? moverA;
        private float? rotarA;
        private Vector2? centroMasa;
        private Vector2? velMovida;   // velocity implied by the last MovePosition
        internal readonly List<ContactPoint2D> contactos = new List<ContactPoint2D>();

        public RigidbodyType2D bodyType { get { return tipo; } set { tipo = value; } }
        public bool isKinematic
        {
            get { return tipo == RigidbodyType2D.Kinematic; }
            set { tipo = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
        public bool simulated { get { return simulado; } set { simulado = value; } }
        public float mass { get { return masa; } set { masa = value; } }
        public float drag { get { return arrastre; } set { arrastre = value; } }
        public float angularDrag { get { return arrastreAngular; } set { arrastreAngular = value; } }
        public float gravityScale { get { return escalaGravedad; } set { escalaGravedad = value; } }
        public bool freezeRotation { get { return rotacionFija; } set { rotacionFija = value; } }
        public CollisionDetectionMode2D collisionDetectionMode { get { return deteccion; } set { deteccion = value; } }
        public Vector2 velocity { get { return vel; } set { vel = value; } }
        public float angularVelocity { get { return velAngular; } set { velAngular = value; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        // local centre of mass: the one set, else the middle of the attached colliders
        public Vector2 centerOfMass
        {
            get
            {
                if (centroMasa.HasValue) return centroMasa.Value;
                List<Collider2D> cols = Colliders();
                if (cols.Count == 0) return Vector2.zero;
                Vector2 suma = Vector2.zero;
                // Each collider's centre counts equally here, unlike Unity, which weights
                // colliders by their area and density.
                foreach (Collider2D c in cols) suma += c.Forma().centro;
                return (Vector2)transform.InverseTransformPoint(suma / cols.Count);
            }
            set { centroMasa = value; }
        }

        public Vector2 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public int attachedColliderCount { get { return Colliders().Count; } }

        internal List<Collider2D> Colliders()
        {
            List<Collider2D> lista = new List<Collider2D>();
            foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
                if (c.attachedRigidbody == this) lista.Add(c);
            return lista;
        }

        public int GetAttachedColliders(Collider2D[] results)
        {
            return Physics2D.Guardar(Colliders(), results);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (tipo != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) vel += force / masa;
            else fuerza += force;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
        {
            if (tipo != RigidbodyType2D.Dynamic) return;
            AddForce(force, mode);
            Vector2 r = position - worldCenterOfMass;
            float momento = r.x * force.y - r.y * force.x;
            if (mode == ForceMode2D.Impulse) velAngular += momento / Inercia() * (180f / Mathf.PI);
            else torque += momento;
        }

        // moment of inertia of the attached shapes taken as solid boxes
        float Inercia()
        {
            float i = 0f;
            List<Collider2D> cols = Colliders();
            foreach (Collider2D c in cols)
            {
                Forma2D f = c.Forma();
                Vector2 t = f.Max - f.Min;
                // Each collider is treated as a box of its bounds with an equal share of the mass,
                // and there is no term for its offset. Unity uses the real shapes and their
                // distance from the centre of mass.
                i += masa / cols.Count * (t.x * t.x + t.y * t.y) / 12f;
            }
            return i > 0f ? i : masa;
        }

        public Vector2 GetPointVelocity(Vector2 point)
        {
            Vector2 r = point - worldCenterOfMass;
            float w = velAngular * Mathf.Deg2Rad;
            return (velMovida ?? vel) + new Vector2(-w * r.y, w * r.x);
        }

        public void MovePosition(Vector2 position)
        {
            moverA = position;
        }

        public void MoveRotation(float angle)
        {
            rotarA = angle;
        }

        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            List<Collider2D> propios = Colliders();
            foreach (Collider2D c in propios)
                if (c.Simulado) hits.AddRange(Physics2D.Lanzar(c.Forma(), direction, distance, contactFilter, propios));
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return Physics2D.Guardar(hits, results);
        }

        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance)
        {
            return Cast(direction, Physics2D.FiltroConsultas(Physics2D.GetLayerCollisionMask(gameObject.layer)), results, distance);
        }

        public ColliderDistance2D Distance(Collider2D collider)
        {
            ColliderDistance2D mejor = new ColliderDistance2D();
            bool hay = false;
            foreach (Collider2D c in Colliders())
            {
                ColliderDistance2D d = c.Distance(collider);
                if (!hay || d.distance < mejor.distance) mejor = d;
                hay = true;
            }
            return mejor;
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            return Physics2D.Guardar(contactos, contacts);
        }

        // one fixed step of motion, before collisions are solved
        internal void Integrar(float dt)
        {
            Vector2 pos = position;
            if (tipo == RigidbodyType2D.Dynamic)
            {
                vel += (Physics2D.gravity * escalaGravedad + fuerza / masa) * dt;
                vel *= 1f / (1f + arrastre * dt);
                if (!rotacionFija) velAngular += torque / Inercia() * (180f / Mathf.PI) * dt;
                velAngular *= 1f / (1f + arrastreAngular * dt);
            }
            if (tipo == RigidbodyType2D.Static) { vel = Vector2.zero; velAngular = 0f; }
            fuerza = Vector2.zero;
            torque = 0f;
            velMovida = null;
            if (moverA.HasValue && dt > 0f) velMovida = (moverA.Value - pos) / dt;
            if (moverA.HasValue) position = moverA.Value;
            else if (vel != Vector2.zero) position = pos + vel * dt;
            if (rotarA.HasValue) rotation = rotarA.Value;
            else if (velAngular != 0f && !rotacionFija) rotation = rotation + velAngular * dt;
            moverA = null;
            rotarA = null;
            HingeJoint2D bisagra = GetComponent<HingeJoint2D>();
            if (bisagra != null && bisagra.enabled && bisagra.connectedBody == null)
            {
                if (!bisagra.fijado.HasValue) bisagra.fijado = position;
                // This pins the body's own position, not the joint's anchor as Unity does, so a
                // hinge with an off-centre anchor turns the body about its origin here.
                position = bisagra.fijado.Value;
                vel = Vector2.zero;
            }
            else if (bisagra != null) bisagra.fijado = null;
        }
    }
}
