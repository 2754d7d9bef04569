/*
 * Turns an animated transform into a physics-driven one. Its children move onto a generated
 * "Child" Rigidbody2D that follows the animation either kinematically or through a fixed, spring
 * or spring-and-hinge joint to a generated kinematic "Parent" body. Awake records the joints
 * attached to this object's own body and switches that body off. Start runs Set one frame later,
 * aligns the bodies and sets initialized; until then FixedUpdate does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimacionFisica : MonoBehaviour {
    //Public
    public FisicaTipo tipo;
    public bool colisionCustom;
    public LayerMask layers;
    public Vector2 springPos;
    public Vector2 springPos2;
    public Vector2 hingePos;
    public float springFrecuencia;
    public float springDistancia;
    public bool puedeTeleportar;
    public float teleportAngulo;
    public float teleportDistancia;
    [Range(0, 1)]
    public float springDamping;
    public float mass = 1;
    public float linearDrag;
    public float angularDrag = .05f;

    //Private
    int lastPosCount = 6;
    List<Vector3> listaPos = new List<Vector3>();
    List<float> listaRot = new List<float>();

    SpringJoint2D spring;
    SpringJoint2D spring2;
    HingeJoint2D hingeJ;
    FixedJoint2D fixedJ;

    Vector2 SpringPosWorld => transform.TransformPoint(springPos);
    Vector2 SpringPos2World => transform.TransformPoint(springPos2);

    Joint2D[] allJoints;
    List<Joint2D> dependantJoints;
    Rigidbody2D parentRigid, childRigid;
    GameObject childObj;
    GameObject parentObj;

    bool initialized;
    private void Awake() {
        // Joints on active objects that hang on this object's Rigidbody2D are kept so Set can
        // reattach them to the generated child body.
        if (allJoints == null) {
            allJoints = FindObjectsOfType<Joint2D>();
        }

        dependantJoints = new List<Joint2D>();
        var myRigid = GetComponent<Rigidbody2D>();
        if (myRigid) {
            foreach (var item in allJoints) {
                if (item.connectedBody == myRigid) {
                    dependantJoints.Add(item);
                }
            }
            myRigid.simulated = false;
        }

        listaPos = new List<Vector3>();
        listaRot = new List<float>();
    }

    /// <summary>
    /// Places the new bodies on the current pose. In Kinematico there is no parent body, so only
    /// the child is placed. Rotations use the z Euler angle in degrees, which is what
    /// Rigidbody2D.rotation expects.
    /// </summary>
    IEnumerator Start() {
        yield return null;
        Set();
        if (tipo == FisicaTipo.Kinematico) {
            childRigid.position = transform.position;
            childRigid.rotation = transform.rotation.eulerAngles.z;
        } else {
            parentRigid.position = childRigid.position = transform.position;
            parentRigid.rotation = childRigid.rotation = transform.rotation.eulerAngles.z;
        }

        initialized = true;
    }

    private void FixedUpdate() {
        if (!initialized) return;
        if (tipo == FisicaTipo.Kinematico) {
            childRigid.MovePosition(transform.position);
            childRigid.MoveRotation(transform.rotation.eulerAngles.z);
            return;
        }
        listaPos.Add(transform.position);
        listaRot.Add(transform.rotation.eulerAngles.z);
        // Keeps the newest 6 poses. Velocities are first set on the 7th physics step, the first
        // time the list overflows.
        if (listaPos.Count > lastPosCount) {
            listaRot.RemoveAt(0);
            listaPos.RemoveAt(0);
            if (puedeTeleportar) {
                if (teleportDistancia > 0f) {
                    Vector2 dist = listaPos[lastPosCount - 1] - listaPos[lastPosCount - 2];
                    // If one step jumps farther than teleportDistancia, both bodies snap to the
                    // new pose and the history is filled with it, so the derived velocity is zero
                    // instead of a spike.
                    if (dist.sqrMagnitude > teleportDistancia * teleportDistancia) {
                        print("teleport");
                        parentRigid.position = childRigid.position = dist = listaPos[lastPosCount - 1];
                        Vector2 posTemp = listaPos[lastPosCount - 1];
                        listaPos = new List<Vector3>();
                        for (int i = 0; i < lastPosCount; i++) listaPos.Add(posTemp);
                    }
                }
                // DeltaAngle wraps the difference to -180..180, so a turn from 350 to 10 counts as
                // 20 degrees.
                if (teleportAngulo > 0f && Mathf.Abs(Mathf.DeltaAngle(listaRot[lastPosCount - 1], listaRot[lastPosCount - 2])) > teleportAngulo) {
                    parentRigid.rotation = childRigid.rotation = listaRot[lastPosCount - 1];
                    float rotTemp = listaRot[lastPosCount - 1];
                    listaRot = new List<float>();
                    print("rotaport");
                    for (int i = 0; i < lastPosCount; i++) listaRot.Add(rotTemp);
                }
            }
            // Average rates over the window. With fixedDeltaTime 0.02 the span is 0.1 s, so a 0.5
            // unit move gives velocity 5 and a 20 degree turn gives 200 degrees per second.
            float ang = Mathf.DeltaAngle(listaRot[0], listaRot[lastPosCount - 1]) / (Time.fixedDeltaTime * (lastPosCount - 1));
            Vector2 vel = (listaPos[lastPosCount - 1] - listaPos[0]) / (Time.fixedDeltaTime * (lastPosCount - 1));
            parentRigid.angularVelocity = ang;
            parentRigid.velocity = vel;
        }
    }

    /// <summary>
    /// Skips ancestors that carry their own AnimacionFisica and returns the first one that does
    /// not, or null at the scene root.
    /// </summary>
    Transform ParentAdecuado() {
        var p = transform.parent;
        while (p && p.gameObject.GetComponent<AnimacionFisica>()) {
            p = p.parent;
        }
        return p;
    }
    void Set() {
        var p = ParentAdecuado();
        // Each solid collider gets a PlatformEffector2D that is masked to layers and two-way, so
        // it collides only with those layers. Colliders that already have an effector are skipped.
        if (colisionCustom) {
            var cols = GetComponentsInChildren<Collider2D>();
            foreach (var col in cols) {
                if (col.isTrigger) continue;
                if (col.GetComponent<PlatformEffector2D>()) continue;
                col.usedByEffector = true;
                PlatformEffector2D platEffector = col.gameObject.AddComponent<PlatformEffector2D>();
                platEffector.useColliderMask = true;
                platEffector.colliderMask = layers.value;
                platEffector.useOneWay = false;
            }
        }
        childObj = new GameObject(name + " Child");
        childObj.transform.parent = p;
        childObj.transform.position = transform.position;
        childObj.transform.rotation = transform.rotation;
        childObj.transform.localScale = transform.localScale;
        childRigid = childObj.AddComponent<Rigidbody2D>();
        childRigid.mass = mass;
        childRigid.drag = linearDrag;
        childRigid.angularDrag = angularDrag;

        switch (tipo) {
            case FisicaTipo.Kinematico:
            childRigid.isKinematic = true;
            break;

            case FisicaTipo.NoResorte: {
                CreateParentRigid(p);
                // A zero connectedAnchor pins the child's origin to the parent's origin, where
                // both start.
                fixedJ = childObj.AddComponent<FixedJoint2D>();

                fixedJ.autoConfigureConnectedAnchor = false;
                fixedJ.connectedAnchor = Vector2.zero;
                fixedJ.connectedBody = parentRigid;
                break;
            }
            case FisicaTipo.Resorte: {
                CreateParentRigid(p);
                // Two springs at different points resist both offset and turning. Each spring uses
                // the same local point on both bodies.
                spring = childObj.AddComponent<SpringJoint2D>();
                spring.connectedBody = parentRigid;
                spring.autoConfigureConnectedAnchor = false;
                spring.autoConfigureDistance = false;
                spring.connectedAnchor = springPos;
                spring.anchor = springPos;
                spring.frequency = springFrecuencia;
                spring.dampingRatio = springDamping;
                spring.distance = springDistancia;

                spring2 = childObj.AddComponent<SpringJoint2D>();
                spring2.connectedBody = parentRigid;
                spring2.autoConfigureConnectedAnchor = false;
                spring2.autoConfigureDistance = false;
                spring2.connectedAnchor = springPos2;
                spring2.anchor = springPos2;
                spring2.frequency = springFrecuencia;
                spring2.dampingRatio = springDamping;
                spring2.distance = springDistancia;
                break;
            }
            case FisicaTipo.ResorteHinge: {
                CreateParentRigid(p);
                spring = childObj.AddComponent<SpringJoint2D>();
                spring.connectedBody = parentRigid;
                spring.autoConfigureConnectedAnchor = false;
                spring.autoConfigureDistance = false;
                spring.connectedAnchor = springPos;
                spring.anchor = springPos;
                spring.frequency = springFrecuencia;
                spring.dampingRatio = springDamping;
                spring.distance = springDistancia;
                // The hinge fixes the pivot at hingePos on both bodies; the spring pulls the
                // child's rotation back toward the parent's.
                hingeJ = childObj.AddComponent<HingeJoint2D>();
                hingeJ.connectedBody = parentRigid;
                hingeJ.autoConfigureConnectedAnchor = false;
                hingeJ.connectedAnchor = hingePos;
                hingeJ.anchor = hingePos;
                break;
            }
        }
        var myRigid = GetComponent<Rigidbody2D>();
        var allRigids = GetComponentsInChildren<Rigidbody2D>();
        // Dynamic bodies below this object move out under p and keep their world pose, so they are
        // not carried into the child object below.
        foreach (var item in allRigids) {
            if (item != myRigid && !item.isKinematic) {
                item.transform.SetParent(p, true);
            }
        }
        // Joints found in Awake now connect to the child body instead of the disabled own body.
        foreach (var item in dependantJoints) {
            item.connectedBody = childRigid;
        }

        // Counts down because each SetParent removes a child and shifts the indices of the
        // children after it.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            transform.GetChild(i).SetParent(childObj.transform, true);
        }
    }
    void CreateParentRigid(Transform p) {
        parentObj = new GameObject(name + " Parent");
        parentObj.transform.parent = p;
        parentObj.transform.position = transform.position;
        parentObj.transform.rotation = transform.rotation;
        parentObj.transform.localScale = transform.localScale;
        parentRigid = parentObj.AddComponent<Rigidbody2D>();
        // Kinematic, so only the velocities set in FixedUpdate move it.
        parentRigid.isKinematic = true;
    }

    public enum FisicaTipo { Kinematico, NoResorte, Resorte, ResorteHinge }
}
