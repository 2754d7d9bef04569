// Stand-in for Unity's 2D joints and effectors: they keep their settings (no joint or effector forces are
// simulated); a hinge joint with no connected body holds its body in place; a slider joint reports its limit
// state from where its two anchors stand along its axis.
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
                Vector3 desde = transform.TransformPoint(anchor);
                Vector3 hasta = connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : (Vector3)connectedAnchor;
                float rad = (transform.eulerAngles.z + angulo) * Mathf.Deg2Rad;
                float traslacion = Vector2.Dot((Vector2)(hasta - desde), new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)));
                if (traslacion <= limites.min + holgura) return JointLimitState2D.LowerLimit;
                if (traslacion >= limites.max - holgura) return JointLimitState2D.UpperLimit;
                return JointLimitState2D.Inactive;
            }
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
