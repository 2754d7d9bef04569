// Stand-in for Unity's 2D joints and effectors: they keep their settings (no joint or effector forces are
// simulated); a hinge joint with no connected body holds its body in place; a slider joint reports its limit
// state from where its two anchors stand along its axis, and one with a connected body keeps the two bodies on
// its axis and within its limits, its motor pushing along the axis with up to its maximum force.
using System;

namespace UnityEngine
{
    public enum JointLimitState2D
    {
        Inactive = 0,
        LowerLimit = 1,
        UpperLimit = 2,
        EqualLimits = 3
    }

    [Serializable]
    public struct JointMotor2D
    {
        [SerializeField] private float velocidad;
        [SerializeField] private float torqueMaximo;

        public float motorSpeed { get { return velocidad; } set { velocidad = value; } }
        public float maxMotorTorque { get { return torqueMaximo; } set { torqueMaximo = value; } }
    }

    [Serializable]
    public struct JointTranslationLimits2D
    {
        [SerializeField] private float minimo;
        [SerializeField] private float maximo;

        public float min { get { return minimo; } set { minimo = value; } }
        public float max { get { return maximo; } set { maximo = value; } }
    }

    public class Joint2D : Behaviour
    {
        [SerializeField] private Rigidbody2D cuerpoConectado;
        [SerializeField] private bool colisionHabilitada;

        public Rigidbody2D connectedBody { get { return cuerpoConectado; } set { cuerpoConectado = value; } }
        public bool enableCollision { get { return colisionHabilitada; } set { colisionHabilitada = value; } }
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] private Vector2 ancla;
        [SerializeField] private Vector2 anclaConectada;
        [SerializeField] private bool autoAnclaConectada = true;

        public Vector2 anchor { get { return ancla; } set { ancla = value; } }
        public Vector2 connectedAnchor { get { return anclaConectada; } set { anclaConectada = value; } }
        public bool autoConfigureConnectedAnchor { get { return autoAnclaConectada; } set { autoAnclaConectada = value; } }
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        [SerializeField] private float amortiguacion;
        [SerializeField] private float frecuencia;

        public float dampingRatio { get { return amortiguacion; } set { amortiguacion = value; } }
        public float frequency { get { return frecuencia; } set { frecuencia = value; } }
    }

    // Pinned to the world (no connected body), it holds its body where it was when enabled.
    public class HingeJoint2D : AnchoredJoint2D
    {
        internal Vector2? fijado;
    }

    public class SliderJoint2D : AnchoredJoint2D
    {
        [SerializeField] private float angulo;
        [SerializeField] private bool autoAngulo = true;
        [SerializeField] private JointTranslationLimits2D limites;
        [SerializeField] private JointMotor2D motorJunta;
        [SerializeField] private bool usarLimites;
        [SerializeField] private bool usarMotor;

        public float angle { get { return angulo; } set { angulo = value; } }
        public bool autoConfigureAngle { get { return autoAngulo; } set { autoAngulo = value; } }
        public JointTranslationLimits2D limits { get { return limites; } set { limites = value; } }
        public JointMotor2D motor { get { return motorJunta; } set { motorJunta = value; } }
        public bool useLimits { get { return usarLimites; } set { usarLimites = value; } }
        public bool useMotor { get { return usarMotor; } set { usarMotor = value; } }

        public JointLimitState2D limitState
        {
            get
            {
                if (!usarLimites) return JointLimitState2D.Inactive;
                const float holgura = 0.005f;
                if (Mathf.Abs(limites.max - limites.min) < 2f * holgura) return JointLimitState2D.EqualLimits;
                float traslacion = Vector2.Dot(Separacion(), Eje());
                if (traslacion <= limites.min + holgura) return JointLimitState2D.LowerLimit;
                if (traslacion >= limites.max - holgura) return JointLimitState2D.UpperLimit;
                return JointLimitState2D.Inactive;
            }
        }

        // from the anchor to the connected anchor, in the world
        Vector2 Separacion()
        {
            Vector3 desde = transform.TransformPoint(anchor);
            Vector3 hasta = connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : (Vector3)connectedAnchor;
            return hasta - desde;
        }

        Vector2 Eje()
        {
            float rad = (transform.eulerAngles.z + angulo) * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        }

        bool Activa(out Rigidbody2D a, out Rigidbody2D b)
        {
            a = GetComponent<Rigidbody2D>();
            b = connectedBody;
            if (!enabled || !gameObject.activeInHierarchy || a == null || b == null || !b.gameObject.activeInHierarchy) return false;
            // as Unity does when the joint starts: the connected anchor where the anchor stands
            if (autoConfigureConnectedAnchor)
            {
                connectedAnchor = b.transform.InverseTransformPoint(transform.TransformPoint(anchor));
                autoConfigureConnectedAnchor = false;
            }
            return true;
        }

        // Before the bodies move: the motor's force along the axis, the connected body one way and this body the other.
        internal void Empujar()
        {
            if (!usarMotor || !Activa(out Rigidbody2D a, out Rigidbody2D b)) return;
            Vector2 u = Eje();
            float falta = motorJunta.motorSpeed - Vector2.Dot(b.velocity - a.velocity, u);
            if (falta == 0f) return;
            Vector2 f = u * (Mathf.Sign(falta) * motorJunta.maxMotorTorque);
            b.AddForce(f, ForceMode2D.Force);
            a.AddForce(-f, ForceMode2D.Force);
        }

        // After they move: the bodies back on the axis and within the limits, without the velocity that left them.
        internal void Sujetar()
        {
            if (!Activa(out Rigidbody2D a, out Rigidbody2D b)) return;
            float pa = a.bodyType == RigidbodyType2D.Dynamic ? 1f / a.mass : 0f;
            float pb = b.bodyType == RigidbodyType2D.Dynamic ? 1f / b.mass : 0f;
            if (pa + pb == 0f) return;
            Vector2 u = Eje();
            Vector2 d = Separacion();
            float t = Vector2.Dot(d, u);
            float tLimitada = usarLimites ? Mathf.Clamp(t, limites.min, limites.max) : t;
            Vector2 correccion = u * tLimitada - d;
            b.position += correccion * (pb / (pa + pb));
            a.position -= correccion * (pa / (pa + pb));
            Vector2 v = b.velocity - a.velocity;
            Vector2 quitar = v - u * Vector2.Dot(v, u);
            b.velocity -= quitar * (pb / (pa + pb));
            a.velocity += quitar * (pa / (pa + pb));
            // at a limit, each body stops going further past it
            float lado = t >= limites.max ? 1f : t <= limites.min ? -1f : 0f;
            if (!usarLimites || lado == 0f) return;
            if (Vector2.Dot(b.velocity, u) * lado > 0f) b.velocity -= u * Vector2.Dot(b.velocity, u);
            if (Vector2.Dot(a.velocity, u) * lado < 0f) a.velocity -= u * Vector2.Dot(a.velocity, u);
        }
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        [SerializeField] private bool autoDistancia = true;
        [SerializeField] private float amortiguacion;
        [SerializeField] private float distancia = 1f;
        [SerializeField] private float frecuencia = 1f;

        public bool autoConfigureDistance { get { return autoDistancia; } set { autoDistancia = value; } }
        public float dampingRatio { get { return amortiguacion; } set { amortiguacion = value; } }
        public float distance { get { return distancia; } set { distancia = value; } }
        public float frequency { get { return frecuencia; } set { frecuencia = value; } }
    }

    public class Effector2D : Behaviour
    {
        [SerializeField] private bool usarMascara = true;
        [SerializeField] private int mascara = -1;

        public bool useColliderMask { get { return usarMascara; } set { usarMascara = value; } }
        public int colliderMask { get { return mascara; } set { mascara = value; } }
    }

    public class PlatformEffector2D : Effector2D
    {
        [SerializeField] private bool unSentido = true;

        public bool useOneWay { get { return unSentido; } set { unSentido = value; } }
    }
}
