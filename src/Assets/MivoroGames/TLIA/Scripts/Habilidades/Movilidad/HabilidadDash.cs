/*
 * Runs one dash as a coroutine: it holds several movement flags on the owner, sets a boosted
 * velocity in the input direction, and then restores or clamps the velocity. esperandoMovilidad
 * stays set until the cooldown has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HabilidadDash : HabilidadMovilidad
{
    public float FactorVelocidad = 3;
    public float FactorSalto = 0.8f;
    public float Duracion = 0.1f;
    public float Cooldown = 0.5f;
    public float DuracionVisiblePostDash = 0.083333336f;
    public bool Invulnerable = true;
    public bool LimitarVelXAlTerminar = true;
    public bool DashBloqueaAcciones = true;

    [Header("Misc")]
    public bool DashSumaSalto;
    public bool RecargaEnAire;
    public bool DashSinInercia;
    public bool DashDesactivaGravedad = true;
    public bool DashIgnoraPasables = true;

    ControlGenerico Control => Creador.Control;

    protected override IEnumerator ActivarCo()
    {

        // A single state lasting Duracion is added to every dash flag, while visibility gets a
        // second state lasting DuracionVisiblePostDash longer.
        MivoroEstado mivoroEstadoInvulnerabilidad = new MivoroEstado("Dash", Duracion);
        MivoroEstado mivoroEstadoVisible = new MivoroEstado("Dash Visibilidad", Duracion + DuracionVisiblePostDash);

        Vector2 inputDir = Creador.DireccionAccion;

        // Dashing with downward input sets IgnorarPisables on the owner.
        if (Control.Y < 0)
        {
            Creador.IgnorarPisables = true;
        }

        if (Invulnerable)
        {
            Creador.invulnerable += mivoroEstadoInvulnerabilidad;
        }

        if (DashDesactivaGravedad)
        {
            Creador.GravedadDesactivada += mivoroEstadoInvulnerabilidad;
        }

        Creador.movimientoDesactivado += mivoroEstadoInvulnerabilidad;
        Creador.AceleracionDesactivada += mivoroEstadoInvulnerabilidad;

        if (!DashSinInercia)
        {
            Creador.VelocidadMaximaNoLimita += mivoroEstadoInvulnerabilidad;
        }


        Creador.visibleInvertido += mivoroEstadoVisible;
        Vector2 velocidadPreDash = Creador.Velocidad;
        float velocidadSalto = inputDir.y * Creador.FuerzaDeSalto * FactorSalto;

        if (DashSumaSalto && inputDir.y > 0)
        {
            if (velocidadPreDash.y > 0)
            {
                // Upward speeds combine as a hypotenuse: a pre-dash 3 and a dash 4 give 5, not 7.
                velocidadSalto = Mathf.Sqrt(velocidadPreDash.y * velocidadPreDash.y + velocidadSalto * velocidadSalto);
            }
        }

        // Horizontal burst is the input x times VelocidadMaxima times FactorVelocidad, so a full
        // input gives three times VelocidadMaxima at the default factor.
        Creador.Velocidad = new Vector2(inputDir.x * Creador.VelocidadMaxima * FactorVelocidad, velocidadSalto);

        esperandoMovilidad = true;
        Creador.AlIniciarDash.Invoke();
        yield return new WaitForSeconds(Duracion);

        if (DashSinInercia)
        {
            Creador.Velocidad = velocidadPreDash;
        }

        // Lateral speed is clamped to plus or minus VelocidadMaxima, and vertical speed is kept.
        if (LimitarVelXAlTerminar)
        {
            Creador.Velocidad = new Vector2(Mathf.Clamp(Creador.VelocidadLateralRelativa, -Creador.VelocidadMaxima, Creador.VelocidadMaxima), Creador.Velocidad.y);
        }

        Creador.AlFinalizarDash.Invoke();


        // Cooldown counts from the dash start, hence minus Duracion: the defaults 0.5 and 0.1 wait
        // 0.4 s more.
        if (RecargaEnAire)
        {
            yield return new WaitForSeconds(Cooldown - Duracion);
        }
        else
        {
            // Without air recharge the owner must also touch ground or grab a collider; the
            // deadline is fixed now, so a landing after it adds no further wait.
            var tEsperada = Time.time + Cooldown - Duracion;
            while(!Creador.HaySuelo && !Creador.ColliderAgarrado)
            {
                yield return null;
            }

            while (Time.time < tEsperada)
            {
                yield return null;
            }
        }

        esperandoMovilidad = false;
    }
}
