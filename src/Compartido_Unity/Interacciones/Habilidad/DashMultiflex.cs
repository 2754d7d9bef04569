/*
 * Runs a timed dash for the owning character and then holds the ability on cooldown. ActivarCo
 * registers one dash state on the character's flags (movement, acceleration, occupied actions and,
 * if enabled, gravity and invulnerability). It also registers a longer visibility state and
 * replaces the velocity for `duracion` seconds. After that it trims the leftover speed, may spawn
 * hyper-dash effects when the vertical speed is high enough, and fires AlFinalizarDash.
 * `enEnfriamiento` is the shared flag that keeps Disponible false from the dash start until the
 * cooldown ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using InstantReplay;

public class DashMultiflex : HabilidadMovilidad
{
    public float factorVelocidad = 3f;
    public float factorSalto = .8f;
    public float duracion = .1f;
    public float enfriamiento = .5f;
    public float duracionVisiblePostDash = 1/12f;

    public bool hyperDashCortaEnVelCero = true;
    public float umbralHyperDash = 6.75f;

    public bool invulnerable = true;
    public bool limitarVelXAlTerminar = true;

    public bool dashBloqueaAcciones = true;
    public bool dashDesactivaGravedad = true;
    public bool dashSumaSalto;
    public bool recargaEnAire;
    public bool dashIgnoraPasables = true;
    public bool dashSinInercia;

    [MascaraDeBloqueoDeAcciones]
    public uint bloquearEstasAcciones;
    [MascaraDeBloqueoDeAcciones]
    public uint chequearEstosBloqueos;
    [Header("Misc")]
    public VfxBasico hyperDashVfxTrail;
    public VfxBasico hyperDashVfxExplosion;

    private bool enEnfriamiento;

    private Vector2 velocidadPreDash;

    /// <summary>
    /// Ready only when not cooling down, the component is enabled, and none of the bits in
    /// `chequearEstosBloqueos` are set on the character.
    /// </summary>
    public override bool Disponible => !enEnfriamiento && enabled && !AccionOcupada;

    /// <summary>
    /// Bitwise AND of the occupied-action bits with the mask; with no Creador this is false.
    /// </summary>
    public bool AccionOcupada => Creador && (Creador.matrizDeAccionesOcupadas.Bits() & chequearEstosBloqueos) != 0;
    ControlGenerico Control => Creador.Control;

    protected override IEnumerator ActivarCo()
    {
        var estado = new MivoroEstado("Dash", duracion, bloquearEstasAcciones);
        // Visibility lasts past the dash, e.g. 0.1 + 1/12 ≈ 0.183 s with the defaults.
        var visibleInvertido = new MivoroEstado("Dash Visibilidad", duracion + duracionVisiblePostDash);

        Vector2 dir = Creador.DireccionAccion;

        // Holding down when the dash starts makes the character ignore pass-through platforms.
        if(Control.Y < 0) Creador.IgnorarPisables = true;
        if(invulnerable) Creador.invulnerable += estado;
        if(dashDesactivaGravedad) Creador.GravedadDesactivada += estado;

        Creador.movimientoDesactivado += estado;
        Creador.AceleracionDesactivada += estado;

        Creador.matrizDeAccionesOcupadas += estado;
        // Lets the dash speed exceed the normal maximum while the state lasts; with no inertia the
        // speed is restored afterwards anyway.
        if(!dashSinInercia) Creador.VelocidadMaximaNoLimita += estado;

        Creador.visibleInvertido += visibleInvertido;

        // Stored so LimitarInerciaDash can restore it when `dashSinInercia` is set.
        velocidadPreDash = Creador.Velocidad;
        var velocidadSalto = dir.y * Creador.FuerzaDeSalto * factorSalto;
        // Combines an upward pre-dash speed with the dash jump as a vector length, e.g. 3 and 4
        // give 5.
        if(dashSumaSalto && dir.y > 0 && velocidadPreDash.y > 0) {
            velocidadSalto = Mathf.Sqrt(velocidadPreDash.y * velocidadPreDash.y + velocidadSalto * velocidadSalto);
        }

        // Horizontal speed is a multiple of the maximum, e.g. dir.x 1, VelocidadMaxima 5, factor 3
        // gives 15.
        Creador.Velocidad = new Vector2(dir.x * Creador.VelocidadMaxima * factorVelocidad, velocidadSalto);


        enEnfriamiento = true;

        Creador.AlIniciarDash.Invoke();
        yield return new WaitForSeconds(duracion);

        LimitarInerciaDash();
        if(hyperDashVfxTrail || hyperDashVfxExplosion) {
            // A dash that leaves vertical speed at or above the threshold (6.75 by default) counts
            // as a hyper dash.
            if(Creador.Velocidad.y >= umbralHyperDash) {
                if(hyperDashVfxTrail) {
                    VfxBasico vfx = Instanciador.Instantiate(hyperDashVfxTrail, Creador.transform, Creador.Color);
                    vfx.transform.localRotation = Mivoro.QuaternionEuler(Creador.Velocidad);
                    // The predicate re-aims the trail along the velocity each time it runs. It
                    // stays true while Creador exists and rises at or above 0, or at or above the
                    // threshold when `hyperDashCortaEnVelCero` is off. The second callback
                    // destroys the trail.
                    vfx.StartCoroutine(Mivoro.EsperarFalseYEntonces(
                        () => { 
                            if(vfx && Creador) vfx.transform.localRotation = Mivoro.QuaternionEuler(Creador.Velocidad);
                            return Creador && 
                                Creador.Velocidad.y >= (hyperDashCortaEnVelCero ? 0 : umbralHyperDash); 
                        }, 
                        () => { if(vfx) Destroy(vfx.gameObject); }
                    ));
                }

                if(hyperDashVfxExplosion) Instanciador.Instantiate(hyperDashVfxExplosion, Creador.Position, Mivoro.QuaternionEuler(Creador.Velocidad), Creador.Color);
            }
        }

        Creador.AlFinalizarDash.Invoke();
        // The remaining cooldown is measured from the dash end, e.g. 0.5 − 0.1 = 0.4 s.
        if(recargaEnAire) yield return new WaitForSeconds(enfriamiento - duracion);
        else {
            // The target time is set before the ground wait, so a landing later than 0.4 s adds no
            // further delay.
            var tEsperada = Time.time + enfriamiento - duracion;
            while(!Creador.HaySuelo &&
                !Creador.ColliderAgarrado) {
                yield return null;
            }
            while(Time.time < tEsperada) {
                yield return null;
            }
        }
        enEnfriamiento = false;
    }

    /// <summary>
    /// The no-inertia reset runs first, so the horizontal clamp applies to the restored velocity,
    /// e.g. lateral 15 with maximum 5 becomes 5.
    /// </summary>
    private void LimitarInerciaDash() {
        if(dashSinInercia) {
            Creador.Velocidad = velocidadPreDash;
        }
        if(limitarVelXAlTerminar) {
            Creador.Velocidad = new Vector2(
                Mathf.Clamp(Creador.VelocidadLateralRelativa, -Creador.VelocidadMaxima, Creador.VelocidadMaxima),
                Creador.Velocidad.y);
        }
    }

    /// <summary>
    /// Trims the speed and raises the end event if the component is disabled mid-dash.
    /// </summary>
    private void OnDisable() {
        LimitarInerciaDash();
        Creador.AlFinalizarDash.Invoke();
    }
}
