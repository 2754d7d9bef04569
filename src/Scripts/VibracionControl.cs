using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VibracionControl : MonoBehaviour
{
    public ControlGenerico receptor;

    public AnimationCurve curvaIzq = AnimationCurve.Constant(0, 1, 1), curvaDer = AnimationCurve.Constant(0, 1, 1);
    public bool mismaCurva = true;
    public bool destruirAlFinalizar = true;
    public float duracion;
    public int repeticiones;
    public float delayEntreRepeticiones;

    List<ControlGenerico> afectados = new List<ControlGenerico>();

    public void Instanciar(ControlGenerico control = null)
    {
        Instanciar(this, control);
    }

    public static VibracionControl Instanciar(VibracionControl referencia, ControlGenerico control = null)
    {
        var vibracion = Object.Instantiate(referencia);

        vibracion.receptor = control;
        vibracion.enabled = true;

        return vibracion;
    }

    private void OnValidate()
    {
        // Keeps duracion positive because the curves are sampled at t / duracion.
        if (duracion <= 0)
        {
            duracion = 0.05f;
        }

        if (repeticiones < 1)
        {
            repeticiones = 1;
        }
    }

    private void OnEnable()
    {
        if (receptor)
        {
            afectados.Add(receptor);
        }
        else
        {
            afectados.AddRange(Controles.Todos);
        }

        foreach (var control in afectados)
        {
            StartCoroutine(Vibracion(control));
        }

    }

    IEnumerator Vibracion(ControlGenerico control)
    {
        var curvaIzq = this.curvaIzq;
        var curvaDer = this.curvaDer;

        // Each target decides separately, so with mismaCurva off, about half of them get the left
        // and right curves swapped.
        if (Random.value < 0.5f && !mismaCurva)
        {
            curvaIzq = this.curvaDer;
            curvaDer = this.curvaIzq;
        }

        float t = 0;
        int contRepeticion = 0;

        while (enabled && control)
        {
            // One cycle is duracion plus the delay. With 0.2 and 0.3, t = 1.1 adds two repetitions
            // and leaves t = 0.1, and the loop ends once the count reaches repeticiones.
            if (t > duracion + delayEntreRepeticiones)
            {
                contRepeticion += Mathf.FloorToInt(t / (duracion + delayEntreRepeticiones));
                t %= duracion + delayEntreRepeticiones;

                if (contRepeticion >= repeticiones)
                    break;
            }

            var motorIzq = curvaIzq.Evaluate(t / duracion);
            var motorDer = mismaCurva ? motorIzq : curvaDer.Evaluate(t / duracion);

            control.MotorIzquierdo = motorIzq;
            control.MotorDerecho = motorDer;

            yield return null;

            t += Time.unscaledDeltaTime;
        }


        // The first coroutine to end finishes the effect for all targets, since destroying or
        // disabling the object triggers OnDisable.
        if (destruirAlFinalizar)
        {
            Destroy(gameObject);
        }
        else
        {
            enabled = false;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        foreach (var item in afectados)
        {
            item.MotorDerecho = item.MotorIzquierdo = 0;
        }
        afectados.Clear();
    }
}
