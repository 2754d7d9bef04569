/*
 * Adds 2D joints in Start that tie this Rigidbody2D to objetoConectado, or to the world when that
 * is unset. Fijo wins and excludes the others; otherwise one or two springs and a hinge can be
 * combined. Anchor positions are given in this object's local space. The connected anchor is
 * computed at the same world point, so each joint starts with no offset between its two ends.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class JointCustom : MonoBehaviour
{
    public bool Fijo = false;

    public bool Resorte = false;
    public bool Resorte2 = false;
    public float springFrecuencia = 5f;
    public float springDistancia = 0.05f;
    [Range(0,1)]
    public float springDamping = 1f;

    public bool Hinge = false;
    public Vector2 springPos;
    public Vector2 springPos2;
    public Vector2 hingePos;

    public bool colisionCustom;
    public LayerMask layers;

    public Rigidbody2D objetoConectado;

    private SpringJoint2D spring;
    private SpringJoint2D spring2;
    private HingeJoint2D hingeJ;
    private FixedJoint2D fixedJ;

    void Start()
    {
        Set();
    }

    private void Set()
    {
        if (Fijo)
        {
            fixedJ = AgregarFijo();
            // Returning here ignores the spring and hinge flags.
            return;
        }

        if (Resorte)
        {
            spring = AgregarResorte(springPos);

            // Resorte2 only takes effect together with Resorte.
            if (Resorte2)
            {
                spring2 = AgregarResorte(springPos2);
            }
        }

        if (Hinge)
        {
            hingeJ = AgregarHinge(hingePos);
        }
    }

    private SpringJoint2D AgregarResorte(Vector2 posicion)
    {
        SpringJoint2D newSpring = gameObject.AddComponent<SpringJoint2D>();
        newSpring.connectedBody = objetoConectado;
        // Auto-configuration is off so the anchor and distance values set below are not
        // overwritten.
        newSpring.autoConfigureConnectedAnchor = false;
        newSpring.autoConfigureDistance = false;

        if (objetoConectado)
        {
            // Converts the local point to world space and then into the connected body's space.
            // Example: springPos (0.5, 0) on an object at (2, 0), with an unrotated, unscaled body
            // at (1, 0), gives a connected anchor of (1.5, 0).
            newSpring.connectedAnchor = objetoConectado.transform.InverseTransformPoint(transform.TransformPoint(posicion));
        }
        else
        {
            // With no connected body, the connected anchor is read in world coordinates.
            newSpring.connectedAnchor = transform.TransformPoint(posicion);
        }
        newSpring.anchor = posicion;

        newSpring.frequency = springFrecuencia;
        newSpring.dampingRatio = springDamping;
        // The rest length is springDistancia, not the distance at creation time.
        newSpring.distance = springDistancia;

        return newSpring;
    }

    private HingeJoint2D AgregarHinge(Vector2 posicion)
    {
        HingeJoint2D newHinge = gameObject.AddComponent<HingeJoint2D>();
        newHinge.connectedBody = objetoConectado;
        newHinge.autoConfigureConnectedAnchor = false;

        if (objetoConectado)
        {
            newHinge.connectedAnchor = objetoConectado.transform.InverseTransformPoint(transform.TransformPoint(posicion));
        }
        else
        {
            newHinge.connectedAnchor = transform.TransformPoint(posicion);
        }
        newHinge.anchor = posicion;

        return newHinge;
    }

    private FixedJoint2D AgregarFijo()
    {
        FixedJoint2D newFixed = gameObject.AddComponent<FixedJoint2D>();
        newFixed.autoConfigureConnectedAnchor = false;

        if (objetoConectado)
        {
            // The anchor stays at this object's origin, so the joint locks the object where it is
            // when Start runs.
            newFixed.connectedAnchor = objetoConectado.transform.InverseTransformPoint(transform.position);
        }
        else
        {
            newFixed.connectedAnchor = transform.position;
        }

        newFixed.connectedBody = objetoConectado;

        return newFixed;
    }

    void Update()
    {

    }
}
