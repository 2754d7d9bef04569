/*
 * Swings an object back and forth around a pivot by setting the rotation of a generated kinematic
 * pivot body from an animation curve. Start creates the pivot at the anchor and attaches this
 * object to it, either by a spring joint or by parenting. FixedUpdate then sets the pivot angle on
 * each physics step. It either loops on time or steps a manual clock that OpenClose starts and
 * reverses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody2D))]
public class Rotator : MonoBehaviour
{
    public bool autoLoop = true;
    /// <summary>
    /// When true, OpenClose can reverse the motion while it is still moving; otherwise calls made
    /// during a move are ignored.
    /// </summary>
    public bool cambiarEnMedio = true;
    [Range(0, 359)]
    public float angleTop = 90.0f;
    [Range(0, 359)]
    public float angleBot = 0.0f;
    [HideInInspector]
    public Vector2 AnchorPointWorld
    {
        // anchorPoint is in this object's local space; this converts it to world space, where
        // Start places the pivot object.
        get { return transform.TransformPoint(anchorPoint); }
    }

    public UnityEvent AlAbrirCerrar = new UnityEvent();
    /// <summary>
    /// The default curve holds 0 until time 2, rises to 1 by time 4, holds there until 6, and
    /// returns to 0 at 8; its output blends between angleBot and angleTop.
    /// </summary>
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve(new Keyframe[]
    {
            new Keyframe(0.000f, 0f),
            new Keyframe(2.000f, 0f),
            new Keyframe(4.000f, 1f),
            new Keyframe(6.000f, 1f),
            new Keyframe(8.000f, 0f)
    })
    {
        postWrapMode = WrapMode.PingPong
    };
    public bool responsivo = true;
    public float dampingResorte = 0.75f;
    public float frecuenciaResorte = 5f;

    /// <summary>
    /// Time.time at Start, so the looping curve is sampled from time zero.
    /// </summary>
    private float offset;

    private Rigidbody2D rb, parentRb;

    private GameObject parentObj;
    private FixedJoint2D fixedJ;
    public Vector2 anchorPoint;
    /// <summary>
    /// Manual-mode position on the curve's time axis, kept between 0 and the last key's time.
    /// </summary>
    private float tiempoManual;

    private bool abriendo, moviendo;

    private List<Ataque> atIgnorados = new List<Ataque>();


    // Start is called before the first frame update
    void Start()
    {
        // Clamp holds the final curve value once the time passes the end; PingPong makes automatic
        // mode swing back and forth indefinitely.
        if (!autoLoop)
            curve.postWrapMode = WrapMode.Clamp;
        else
            curve.postWrapMode = WrapMode.PingPong;

        offset = Time.time;
        rb = GetComponent<Rigidbody2D>();

        rb.isKinematic = true;
        GameObject obj = new GameObject(name + " Parent");
        obj.transform.position = AnchorPointWorld;
        obj.transform.SetParent(transform.parent, true);
        // From here rb refers to the pivot's body, so FixedUpdate rotates the pivot rather than
        // this object.
        rb = obj.AddComponent<Rigidbody2D>();
        rb.isKinematic = true;
        if (responsivo)
        {
            // This object's own body becomes dynamic so the spring joint pulls it toward the
            // pivot, letting collisions push it off its path.
            GetComponent<Rigidbody2D>().isKinematic = false;
            FixedJoint2D F = gameObject.AddComponent<FixedJoint2D>();
            F.autoConfigureConnectedAnchor = false;
            F.dampingRatio = dampingResorte;
            F.frequency = frecuenciaResorte;

            F.connectedBody = rb;
            F.anchor = anchorPoint;
            F.connectedAnchor = Vector2.zero;
        }
        else
        {
            // Without the joint, parenting makes this object follow the pivot's rotation rigidly.
            transform.SetParent(obj.transform, true);
        }
    }

    void FixedUpdate()
    {
        if (autoLoop)
        {
            float angle = angleTop - angleBot;
            // With angleBot 0, angleTop 90 and a curve value of 0.5, rotation is 0 + 90 × 0.5 = 45
            // degrees.
            rb.rotation = angleBot + angle * curve.Evaluate(Time.time - offset);
        }
        else
        {
            if (moviendo)
            {
                // Opening advances the clock by one physics step and closing rewinds it.
                tiempoManual += Time.fixedDeltaTime * (abriendo ? 1 : -1);
                // Reaching either end clamps the clock and stops movement until the next accepted
                // OpenClose.
                if (abriendo && tiempoManual >= curve.keys[curve.keys.Length - 1].time)
                {
                    tiempoManual = curve.keys[curve.keys.Length - 1].time;
                    moviendo = false;
                }
                else if (!abriendo && tiempoManual <= 0)
                {
                    tiempoManual = 0;
                    moviendo = false;
                }
                float angle = angleTop - angleBot;
                rb.rotation = angleBot + angle * curve.Evaluate(tiempoManual);
            }
        }
    }

    public void OpenClose()
    {
        if (autoLoop) return;

        if (cambiarEnMedio || !moviendo)
        {
            // Each accepted call flips the direction and fires AlAbrirCerrar once.
            abriendo = !abriendo;
            moviendo = true;
            AlAbrirCerrar.Invoke();
        }
    }
    public void OpenClose(Ataque a)
    {
        if (autoLoop)
            return;

        // An attack already in the list is ignored, so a single hit toggles the motion only once
        // within its 1.5-second window.
        if (atIgnorados.Contains(a))
            return;

        OpenClose();
        IgnorarAtaque(a);
    }

    void IgnorarAtaque(Ataque a)
    {
        StartCoroutine(IgnorarAtCorut(a));
    }

    /// <summary>
    /// Keeps the attack in the ignore list for 1.5 seconds of scaled time, then removes it.
    /// </summary>
    IEnumerator IgnorarAtCorut(Ataque a)
    {
        atIgnorados.Add(a);
        yield return new WaitForSeconds(1.5f);
        atIgnorados.Remove(a);
    }
}
