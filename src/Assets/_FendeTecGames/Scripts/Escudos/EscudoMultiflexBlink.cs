/*
 * Reacts to each enemy hit that reaches this shield by blocking it, stunning a melee attacker, and
 * later teleporting the creator beside every attacking brawler collected during a short window.
 * AlRecibirAtaque adds the attacker to objetivos, pushes the shared deadline tiempoASuspender
 * forward and starts ProtegerCorut. Only the coroutine started by the first block after
 * InstanciarEscudo runs the blink sequence, so later blocks in the same window only add targets
 * and lengthen the wait. CalcularPos chooses each landing point near a target using box casts
 * against layersSolidos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EscudoMultiflexBlink : EscudoMultiflex
{
    public VfxBasico vfxDesaparecer;
    public VfxBasico vfxAparecer;
    public VfxBasico vfxLlegar;
    public float tiempoAntesBlink = 0.25f;
    public float separacionInicial = 0.25f;
    public float separacionMinima = 0.05f;
    public LayerMask layersSolidos;
    public bool atacarAutomatico = false;
    public UnityEvent AlProteger = new UnityEvent();
    public bool dejarEscudoAtras = true;
    public float tiempoEsperaEntreMultiplesBlinks = 0.05f;
    /// <summary>
    /// Brawlers to blink to. The first block of a window clears it, each block may append to it,
    /// and the first coroutine walks it after the wait.
    /// </summary>
    private List<ShadowBrawler> objetivos = new List<ShadowBrawler>();
    /// <summary>
    /// True from InstanciarEscudo until the first block. It selects which coroutine performs the
    /// blinks and when the shared lists are reset.
    /// </summary>
    private bool first;
    /// <summary>
    /// Absolute Time.time deadline shared by all waiting coroutines. Blocks at 1.0 and 1.1 with
    /// tiempoAntesBlink 0.25 move it to 1.25, then to 1.35.
    /// </summary>
    private float tiempoASuspender;
    /// <summary>
    /// Players already handled in this window. It is cleared only at the end of the blink sequence.
    /// </summary>
    private List<Jugador> jugadoresIgnorados = new List<Jugador>();

    public override Atacable InstanciarEscudo()
    {
        // Re-arms the flag so the next block starts a fresh target list.
        first = true;
        if (dejarEscudoAtras)
        {
            // Spawns the shield at the creator's current position with no parent, so it stays
            // behind when the creator blinks away.
            return Instantiate(prefabEscudo, Creador.transform.position, Quaternion.identity);
        }
        return base.InstanciarEscudo();
    }

    public override void AlRecibirAtaque(Ataque ataque)
    {
        if (Jugador.MismoEquipo(ataque, Creador))
        {
            return;
        }

        if (ataque && ataque.jugador)
        {
            // A later hit from the same player in this window returns here without being blocked,
            // stunning anyone or adding a target.
            if (jugadoresIgnorados.Contains(ataque.jugador))
                return;

            jugadoresIgnorados.Add(ataque.jugador);
        }

        if (!ataque.esDeRango)
        {
            if (vfxBloqueo)
            {
                var posC = Creador.Position;
                // The melee effect sits midway between the two and faces the attacker. If the
                // attack has no creator, the attack's own position is used instead.
                var posAt = ataque.Creador ? ataque.Creador.Position : ataque.Position;
                Instanciador.Instantiate(vfxBloqueo, Vector3.Lerp(posC, posAt, 0.5f), Mivoro.QuaternionEuler(posAt - posC), Creador.Color);
            }
        }
        else
        {
            if (vfxBloqueoRango)
            {
                // The ranged effect faces back along the incoming direction.
                Instanciador.Instantiate(vfxBloqueoRango, ataque.Position, Mivoro.QuaternionEuler(-ataque.Direccion)).Color = Creador.Color;
            }
        }

        ataque.SerBloqueado(this);

        if (vibracionBloquear)
            vibracionBloquear.Instanciar(Creador.Control);

        // Only melee hits stun and stop the brawler's velocity.
        if (ataque.ShadowBrawler && !ataque.esDeRango)
        {
            MivoroEstado aturdido = new MivoroEstado("Aturdido", duracionStun);
            if (desactivaGravedad)
            {
                ataque.ShadowBrawler.GravedadDesactivada += aturdido;
            }
            ataque.ShadowBrawler.Velocidad = Vector2.zero;
        }

        if (ataque.Creador && !ataque.esDeRango)
        {
            ataque.Creador.Aturdir(duracionStun);
        }

        if(desactivaGravedad)
        {
            MivoroEstado mivoroEstadoGravedad = new MivoroEstado("Escudo Activado", duracionStun);
            // Keeps the creator's gravity off for duration of stun, with the state linked to
            // Creador.AlAtacar.
            mivoroEstadoGravedad.VincularInterrupcion(Creador.AlAtacar);
            Creador.GravedadDesactivada += mivoroEstadoGravedad;
        }


        if (first)
        {
            objetivos.Clear();
            tiempoASuspender = 0;
        }

        if (ataque.ShadowBrawler)
        {
            objetivos.Add(ataque.ShadowBrawler);
        }

        tiempoASuspender = Mathf.Max(tiempoASuspender, Time.time + tiempoAntesBlink);
        // Passes the current value of first by copy, because the next line clears the field.
        StartCoroutine(ProtegerCorut(ataque, tiempoAntesBlink, first));
        first = false;
    }

    IEnumerator ProtegerCorut(Ataque a, float tiempoSuspendido, bool first)
    {

        // A non-first block without a brawler does nothing. The first block proceeds even without
        // one, so the protection still ends and the shared state still resets.
        if (Creador && (a.ShadowBrawler || first))
        {
            Vector3 posOrig = Creador.Position;
            // sbPos is used only to aim the appear effect.
            var sbPos = a.ShadowBrawler ? CalcularPos(a.ShadowBrawler) : posOrig;
            VfxBasico vfxAp = null;

            if (vfxAparecer)
            {
                var rot = Mivoro.QuaternionEuler(posOrig.PointTo(sbPos));
                vfxAp = Instanciador.Instantiate(vfxAparecer, Creador.Position, rot, Creador.Color);
            }

            bool atacarGuardado = false;

            if (first)
            {
                if (vfxDesaparecer)
                    Instanciador.Instantiate(vfxDesaparecer, Creador.Position, Quaternion.identity, Creador.Color);
            }

            // Rereads the deadline every frame, so later blocks extend this wait. An attack press
            // at any frame of the wait is remembered in atacarGuardado.
            while (Time.time < tiempoASuspender)
            {
                yield return null;
                if (!atacarGuardado)
                {
                    if (Creador)
                    {
                        if (Creador.Control)
                        {
                            if (Creador.Control.Atacar)
                            {
                                atacarGuardado = true;
                            }
                        }
                    }
                }
            }

            // Ends the base protection. Any coroutine reaching this point sets the flag.
            if (!proteccionActiva.Interrumpido)
            {
                proteccionActiva.Interrumpido = true;
            }

            if (first)
            {
                AlProteger.Invoke();

                // Visits the targets in insertion order and pauses
                // tiempoEsperaEntreMultiplesBlinks after each one. Destroyed targets are skipped
                // with no pause.
                for (int i = 0; i < objetivos.Count; i++)
                {
                    if (objetivos[i])
                    {
                        var siguientePos = CalcularPos(objetivos[i]);
                        Creador.transform.position = siguientePos;
                        if (vfxAp)
                        {
                            vfxAp.transform.position = siguientePos;
                        }

                        // Faces the target. Landing to its right gives -1, which faces left.
                        Creador.DireccionAccion = Vector2.right * (siguientePos.x > objetivos[i].Position.x ? -1 : 1);
                        if (atacarGuardado || atacarAutomatico)
                        {
                            if (Creador && Creador.Arma is ArmaMultiflex)
                            {
                                ((ArmaMultiflex)Creador.Arma).ReiniciarEnfriamiento();
                            }

                            if (Creador)
                                Creador.Atacar();
                        }

                        if (vfxLlegar)
                        {
                            Instanciador.Instantiate(vfxLlegar, Creador.Position, Mivoro.QuaternionRandom2D, Creador.Color);
                        }

                        yield return new WaitForSeconds(tiempoEsperaEntreMultiplesBlinks);
                    }
                }


                // After the blinks, the shield either ends or has its animation speed multiplied
                // by velAnimDespues.
                if (destruirEscudoAlBloquear)
                {
                    FinalizarEscudo();
                }
                else
                {
                    if (escudoGenerado)
                    {
                        var anim = escudoGenerado.GetComponent<Animator>();
                        if (anim && !string.IsNullOrEmpty(fVelocidadEscudo))
                        {
                            anim.SetFloat(fVelocidadEscudo, anim.GetFloat(fVelocidadEscudo) * velAnimDespues);
                        }
                    }
                }

                // Lets the same players be blocked again in the next window.
                jugadoresIgnorados.Clear();
            }
        }
    }

    private Vector3 CalcularPos(ShadowBrawler sb)
    {
        Vector3 pos = sb.transform.position;
        var b = sb.Bounds;
        // Aims behind the target's facing with a slight upward tilt. A target facing right (x > 0)
        // gives a leftward direction.
        var dir = Vector3.right * (sb.DireccionAccion.x > 0 ? -1 : 1) + Vector3.up * 0.05f;
        // Casts 75% of the target's bounds so touching walls at its sides don't register at
        // distance zero.
        RaycastHit2D hit = Physics2D.BoxCast(b.center, b.size * 0.75f, 0, dir, separacionInicial, layersSolidos.value);

        if (hit) // si hay colision...
        {

            var dist = hit.distance;

            // With separacionInicial 0.25 and separacionMinima 0.05, a hit at 0.1 lands 0.1 away,
            // while a hit at 0.02 tries the opposite side.
            if (dist < separacionMinima)
            {
                hit = Physics2D.BoxCast(b.center, b.size * 0.75f, 0, -dir, separacionInicial, layersSolidos.value);
                if (hit)
                {
                    if (hit.distance < separacionMinima)
                    {
                        // si no hay manera, se va lo mas lejos posible mientras no atraviese paredes
                        pos += dir * Mathf.Max(dist, hit.distance);
                    }
                    else
                    {
                        // si hay lugar atras, se va hacia atras
                        pos = pos - dir * hit.distance;
                    }
                }
                else
                {
                    // si no hay colision hay lugar atras
                    pos = pos - dir * separacionInicial;
                }
            }
            else
            {
                // si hay lugar
                pos += dir * hit.distance;
            }
        }
        else
        {
            // si no hay colision, usamos la distancia inicial
            pos += dir * separacionInicial;
        }

        return pos;
    }
}
