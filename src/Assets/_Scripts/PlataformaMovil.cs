/*
 * Moves a 2D platform back and forth between its start position and an end point given in its own
 * local space, with the position shaped by an AnimationCurve. Set runs once, on the first
 * OnEnable, and fixes both endpoints in world space. For the Kinematico type FixedUpdate moves the
 * platform's own Rigidbody2D. For the other types Set first inserts a new parent object with its
 * own Rigidbody2D, joints the platform to it, and FixedUpdate moves that parent, so the platform
 * follows it through the joints.
 */
using UnityEngine;

public class PlataformaMovil : MonoBehaviour
{
	private Rigidbody2D rigid, parentRigid;
	private Vector3 puntoInicial, puntoFinalW;
	private float tiempoMov = 0;
	private bool configurada = false;
	/// <summary>
	/// Turns the local-space puntoFinal into world space, so it follows the platform's rotation and
	/// scale: with puntoFinal = (0,1,0) and a scale of 2, the end point is 2 units above the
	/// platform.
	/// </summary>
	public Vector3 PuntoFinalWorld
	{
		get { return transform.TransformPoint(puntoFinal); }
	}

	public float velocidad = 1;
	/// <summary>
	/// Curve value is the fraction of the way from start to end: 0 until t = 2.25, rising to 1 by
	/// 4.75, held at 1 until 7, then back to 0 by 9.75; PingPong wrapping mirrors it for larger t,
	/// so the motion keeps repeating.
	/// </summary>
	public AnimationCurve curvaVelocidad = new AnimationCurve(new Keyframe(0.000f, 0, 0, 0, 0, 0), new Keyframe(2.250f, 0, 0, 0.400f, 0.6674598f, 0), new Keyframe(4.750f, 1, 0.400f, 0, 0.3910088f, 0.3244497f), new Keyframe(7, 1, 0, -0.3636364f, 0.9490936f, 0), new Keyframe(9.750f, 0, -0.3636364f, 0, 0, 0.5221525f))
	{
		postWrapMode = WrapMode.PingPong,
		preWrapMode = WrapMode.PingPong
	};
	public Vector3 puntoFinal = Vector3.up;
	public enum TipoPlataforma { Resorte, NoResorte, Kinematico }
    public TipoPlataforma tipo = TipoPlataforma.Kinematico;
	[Header("Resorte")]
	[Tooltip("La velocidad/fuerza con la que reacciona el resorte de la plataforma")]
    public float velocidadResorte = 2;
	[Tooltip("la gomosidad o peso que tiene el resorte de la plataforma")]
    public float gomosidad = 1;

    /// <summary>
    /// The flag makes Set run only on the first enable, so disabling and re-enabling doesn't build
    /// a second parent or duplicate joints.
    /// </summary>
    private void OnEnable()
    {
        if (configurada)
            return;
        configurada = true;
        Set();
    }

    private void FixedUpdate()
    {
        // tiempoMov is the input to the curve, so velocidad scales playback speed: at velocidad 2
        // the one-way trip from 0 to 9.75 takes half as long.
        tiempoMov += Time.deltaTime * velocidad;

		if(tipo == TipoPlataforma.Kinematico)
			rigid.MovePosition(puntoInicial + (puntoFinalW - puntoInicial) * curvaVelocidad.Evaluate(tiempoMov));
		else
			parentRigid.MovePosition(puntoInicial + (puntoFinalW - puntoInicial) * curvaVelocidad.Evaluate(tiempoMov));
    }

    public void Set()
    {
        rigid = GetComponent<Rigidbody2D>();
        if (!rigid)
        {
            gameObject.AddComponent<Rigidbody2D>();
            rigid = GetComponent<Rigidbody2D>();
        }

        // Both endpoints are captured once in world space, so the path stays fixed even as the
        // platform itself moves along it.
        puntoInicial = transform.position;
        puntoFinalW = PuntoFinalWorld;

		GameObject parentObj = null;
		if(tipo != TipoPlataforma.Kinematico)
		{
			// The new parent copies the platform's pose and takes over its old parent, so the
			// platform's world placement stays the same while it becomes a child that the parent
			// body can drag.
			parentObj = new GameObject(name + " Responsivo");
			parentObj.transform.position = transform.position;
			parentObj.transform.rotation = transform.rotation;
			parentObj.transform.localScale = transform.localScale;

			parentObj.transform.parent = transform.parent;
			transform.parent = parentObj.transform;

			parentRigid = parentObj.AddComponent<Rigidbody2D>();
		}


        if (tipo == TipoPlataforma.Resorte)
        {
            SliderJoint2D JPrimaria = parentObj.AddComponent<SliderJoint2D>();
            JPrimaria.autoConfigureAngle = false;
            // The slider axis is the direction to the end point, measured from up, offset by -90
            // and by the platform's own z rotation; with the end straight above and no rotation it
            // comes out as -90.
            JPrimaria.angle = Vector2.SignedAngle(Vector2.up, (PuntoFinalWorld - transform.position)) - 90 - transform.rotation.eulerAngles.z;
            JPrimaria.autoConfigureConnectedAnchor = false;
            JPrimaria.connectedBody = rigid;

            SpringJoint2D JResorte = parentObj.AddComponent<SpringJoint2D>();
            JResorte.autoConfigureDistance = false;
            JResorte.autoConfigureConnectedAnchor = false;
            JResorte.connectedBody = rigid;

            JResorte.frequency = velocidadResorte;
            JResorte.dampingRatio = gomosidad;
            // A rest length near zero keeps the platform pulled back toward the parent's anchor
            // while still letting it bounce along the slider axis.
            JResorte.distance = 5e-3f;

			// The parent is kinematic so MovePosition drives it exactly, while the platform stays
			// dynamic and only follows through the joints.
			parentRigid.isKinematic = true;
			rigid.isKinematic = false;
            parentRigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rigid.freezeRotation = true;
        }
        else if (tipo == TipoPlataforma.NoResorte)
        {
            // A fixed joint rigidly ties the dynamic platform to the kinematic parent, so it
            // follows the parent's path without any spring.
            FixedJoint2D joint = gameObject.AddComponent<FixedJoint2D>();
            joint.connectedBody = parentRigid;
            joint.autoConfigureConnectedAnchor = false;
            parentRigid.isKinematic = true;
            rigid.isKinematic = false;
            parentRigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rigid.freezeRotation = true;
        }
        else if (tipo == TipoPlataforma.Kinematico)
        {
            rigid.freezeRotation = true;
        }
    }
}
