/*
 * A shield ability that, once activated, freezes its creator, attaches a protection state to
 * movement, optional gravity and busy-action masks, and spawns a tinted shield object under the
 * creator. It scales the shield animation to last duracionBloqueo, then waits for the animation
 * and the state before FinalizarEscudo destroys the shield and starts any cooldown. Attacks that
 * strike the shield arrive through AlRecibirAtaque. It blocks the attack, interrupts the
 * protection, stuns melee attackers, and can keep gravity off until the player moves. enCooldown,
 * proteccionActiva and escudoGenerado are shared between these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InstantReplay;

public class EscudoMultiflex : HabilidadProteccion
{
    public float duracionBloqueo = 0.5f;
    public float duracion = .8f;
    public float duracionStun = .5f;
    public Atacable prefabEscudo;
    public VfxBasico vfxBloqueo;
    public VfxBasico vfxBloqueoRango;
    public VibracionControl vibracionBloquear;
    public bool desactivaGravedad = true;
    public float delayGravedadMovimiento = 0.15f;
    public bool destruirEscudoAlBloquear;
    public bool invulnerabilidadGarantizada = true;

    [MascaraDeBloqueoDeAcciones]
    public uint bloquearEstasAcciones;
    [MascaraDeBloqueoDeAcciones]
    public uint chequearEstosBloqueos;
    [AnimatorStateString(nameof(prefabEscudo))]
    public string animClipNombreParaDuracion;
        [AnimatorVariable(nameof(prefabEscudo))]
    public string fVelocidadEscudo = "velocidad";
    public float velAnimDespues = 1;
    [Range(0,1)]
    public float cooldownEstatico;

    private bool enCooldown;
    private bool procesandoCooldown;

    public Atacable escudoGenerado { get; protected set; }

    /// <summary>
    /// The shield can start only when no protection is active, the component is enabled, no checked
    /// action is busy and no cooldown is running.
    /// </summary>
    public override bool Disponible => proteccionActiva == null && enabled && !AccionOcupada && !enCooldown;
    /// <summary>
    /// Bitmask test: with chequearEstosBloqueos 0b0101 and busy bits 0b0100, the AND is nonzero, so
    /// the action counts as busy.
    /// </summary>
    public bool AccionOcupada => Creador && (Creador.matrizDeAccionesOcupadas.Bits() & chequearEstosBloqueos) != 0;
    protected override IEnumerator ActivarCo() {
        // Cooldown is set at once, so Disponible stays false for the whole life of the shield, not
        // only after it ends.
        enCooldown = true;
        proteccionActiva = new MivoroEstado("Escudo", duracion, bloquearEstasAcciones);

        Creador.Velocidad = Vector2.zero;

        if(desactivaGravedad) Creador.GravedadDesactivada += proteccionActiva;
        Creador.movimientoDesactivado += proteccionActiva;
        Creador.matrizDeAccionesOcupadas += proteccionActiva;

        escudoGenerado = InstanciarEscudo();
        escudoGenerado.AlRecibirAtaque.AddListener(AlRecibirAtaque);
        var renderer = escudoGenerado.GetComponent<SpriteRenderer>();
        if(renderer) renderer.color = Creador.Color;
        var colorAgrupado = escudoGenerado.GetComponentInChildren<ColorAgrupado>();
        if(colorAgrupado) colorAgrupado.Color = Creador.Color;

        if(invulnerabilidadGarantizada) {
            var invulnerable = new MivoroEstado("Invulnerabilidad por escudo", duracion);
            Creador.invulnerable += invulnerable;

            var colliderEscudo = escudoGenerado.GetComponentInChildren<Collider2D>();
            // The condition turns false once the shield's collider is disabled or destroyed, and
            // the callback then interrupts the invulnerability; otherwise that state lasts
            // duracion.
            StartCoroutine(Mivoro.EsperarFalseYEntonces(
                () => colliderEscudo ? colliderEscudo.enabled : false,
                () => invulnerable.Interrumpido = true
            ));
        }

        Creador.AlIniciarEscudar.Invoke();

        var anim = escudoGenerado.GetComponent<Animator>();
        if(anim) {
            // velMult becomes the clip length divided by duracionBloqueo. A 1 s clip with
            // duracionBloqueo 0.5 gives 2, so it plays in 0.5 s. If no clip matches the name, it
            // stays 0.
            float velMult = 0;
            RuntimeAnimatorController ac = anim.runtimeAnimatorController;
            for(int i = 0; i < ac.animationClips.Length; i++) {
                if(ac.animationClips[i].name == animClipNombreParaDuracion) {
                    velMult = ac.animationClips[i].length;
                    break;
                }
            }
            velMult /= duracionBloqueo;

            // A named animator float parameter takes the multiplier when set; otherwise the whole
            // animator speed is changed.
            if(!string.IsNullOrEmpty(fVelocidadEscudo)) anim.SetFloat(fVelocidadEscudo, velMult);
            else anim.speed = velMult;
        }

        // When blocking destroys the shield, only the state is awaited. Otherwise the loop first
        // waits for layer 0 to finish its animation, then for the state.
        if(destruirEscudoAlBloquear) {
            while(proteccionActiva != null &&
                    !proteccionActiva.Eliminar) yield return null;
        }
        else {
            while(anim && proteccionActiva != null &&
                anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) yield return null;
            
            while(proteccionActiva != null &&
                    !proteccionActiva.Eliminar) yield return null;
        }

        FinalizarEscudo();
    }

    public virtual Atacable InstanciarEscudo()  { 
        return Instantiate(prefabEscudo, Creador.transform); 
    }
    protected void FinalizarEscudo() {
        // The null check prevents a second finish. A block with destruirEscudoAlBloquear finishes
        // here, and the later call from ActivarCo does nothing.
        if(proteccionActiva != null) {
            Creador.AlFinalizarEscudar.Invoke();

            if(escudoGenerado) InstantReplay.InstantReplay.Destroy(escudoGenerado.gameObject, true);
            
            proteccionActiva = null;

            if(cooldownEstatico > 0) StartCoroutine(ProcesarCooldown());
            else enCooldown = false;
        }
    }
    private IEnumerator ProcesarCooldown() {
        if(!procesandoCooldown) {
            procesandoCooldown = true;
            enCooldown = true;
            // The wait is (duracion - duracionBloqueo) * cooldownEstatico: (0.8 - 0.5) * 0.5 =
            // 0.15 s. procesandoCooldown stops overlapping runs.
            yield return new WaitForSeconds((duracion - duracionBloqueo) * cooldownEstatico);
            enCooldown = false;
            procesandoCooldown = false;
        }
    }
    public virtual void AlRecibirAtaque(Ataque ataque) {
        if(Jugador.MismoEquipo(ataque, Creador)) return;
        
        if(!ataque.esDeRango) {
            if(vfxBloqueo) {
                var tr = Creador;
                // The effect sits midway between the shield owner and the attacker, or the attack
                // itself if it has no owner, and faces the attacker.
                var at = ataque.Creador ? ataque.Creador.Position : ataque.Position;
                Instanciador.Instantiate(vfxBloqueo, Vector3.Lerp(tr.Position, at, 0.5f),
                        Mivoro.QuaternionEuler(at - tr.Position), Creador.Color);
            }
        } else {
            if(vfxBloqueoRango) {
                var asd = Instanciador.Instantiate(vfxBloqueoRango, ataque.Position, Mivoro.QuaternionEuler(-ataque.Direccion));
                asd.Color = Creador.Color;
            }
        }
        ataque.SerBloqueado(this);
        // Any successful block ends the protection state, so one shield blocks a single hit.
        proteccionActiva.Interrumpido = true;

        if(vibracionBloquear) vibracionBloquear.Instanciar(Creador.Control);
        if(ataque.ShadowBrawler && !ataque.esDeRango) { 
            // The Aturdido state is attached only to the attacker's gravity, and only when
            // desactivaGravedad is set; the attacker's velocity is zeroed either way.
            MivoroEstado aturdido = new MivoroEstado("Aturdido", duracionStun);

            if(desactivaGravedad)
                ataque.ShadowBrawler.GravedadDesactivada +=aturdido;

            ataque.ShadowBrawler.Velocidad = Vector2.zero;
        }
        if(ataque.Creador && !ataque.esDeRango) {
            ataque.Creador.Aturdir(duracionStun);
        }

        if(desactivaGravedad) {
            // This state keeps the creator's gravity off for up to duracionStun, and ends early if
            // the creator attacks, dashes or jumps.
            MivoroEstado escudoActivado = new MivoroEstado("Escudo Activado", duracionStun);
            escudoActivado.VincularInterrupcion(Creador.AlAtacar);
            escudoActivado.VincularInterrupcion(Creador.AlIniciarDash);
            escudoActivado.VincularInterrupcion(Creador.AlSaltar);

            // The condition stays true for at least delayGravedadMovimiento seconds of accumulated
            // frame time. After that it stays true while the stick is centered, and gravity
            // returns once input is given or the creator or its control is gone.
            var tActiveMin = 0f;
            StartCoroutine(Mivoro.EsperarFalseYEntonces(() => {
                if(tActiveMin < delayGravedadMovimiento) {
                    tActiveMin += Time.deltaTime;
                    return true;
                }
                if(!Creador || !Creador.Control) return false;

                return Creador.Control.X == 0 && Creador.Control.Y == 0; 
            }, () => {
                if(escudoActivado != null)
                    escudoActivado.Interrumpido = true;
            }));

            Creador.GravedadDesactivada += escudoActivado;
        }

        // Without destruction, the shield keeps playing, with its speed parameter multiplied by
        // velAnimDespues. This applies only when a parameter name is set, not on the
        // animator-speed path.
        if(destruirEscudoAlBloquear) {
            FinalizarEscudo();
        } else if(escudoGenerado) {
            Animator anim = escudoGenerado.GetComponent<Animator>();
            if(anim) {
                if(!string.IsNullOrEmpty(fVelocidadEscudo))
                    anim.SetFloat(fVelocidadEscudo, anim.GetFloat(fVelocidadEscudo) * velAnimDespues);
            }
        }
    }
}
