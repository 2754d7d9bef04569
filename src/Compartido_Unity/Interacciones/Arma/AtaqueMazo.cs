/*
 * A hammer attack that, when it clashes with an enemy attack or hits an enemy's melee attack,
 * stuns that attack's owner and shoves it along the hammer's direction. The shove runs as a
 * coroutine on the victim and locks its movement with a state for a fixed time. Interrupting the
 * hammer destroys its collider. VfxGolpear ends the swing early with a ground-impact area effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtaqueMazo : Ataque
{
    public float velocidadEmpujeParry = 5f;
    public float tiempoEmpujeParry = 0.25f;
    public float tiempoAturdir = 0.5f;

    public Vector2 dir;

    public VfxBasico FxGolpeaPiso;
    public Vector3 offsetFxGolpear;

    public override Vector2 Direccion => dir;
    public override bool Interrumpido {
        get {
            return interrumpido;
        }
        set {
            // Destroying the collider on interruption stops any further contacts; setting the flag
            // back to false does not restore it.
            if(value && collider) Destroy(collider);

            interrumpido = value;
        }
    }

    public override void AlRecibirAtaque(Ataque ataque) {
        if(Jugador.MismoEquipo(this, ataque)) return;

        if(vibracionChoqueEspadas) {
            if(ataque.jugador) vibracionChoqueEspadas.Instanciar(ataque.jugador.Control);
            if(jugador) vibracionChoqueEspadas.Instanciar(jugador.Control);
        }
        // Sparks appear at the midpoint between the two attacks, with a random 2D rotation.
        if(chispasChoqueEspadas) Instanciador.Instantiate(chispasChoqueEspadas, Vector3.Lerp(Position, ataque.Position, 0.5f), Mivoro.QuaternionRandom2D);

        if(ataque.interrumpible) ataque.Interrumpido = true;
        // Only melee attacks that have an owner get the stun and push; ranged ones are at most
        // interrupted.
        if(ataque.ShadowBrawler && !ataque.esDeRango) {
            AturdirEmpujar(ataque.ShadowBrawler);
        }
    }
    protected override void AplicarAtaque() {
        base.AplicarAtaque();

        // atacableAhora is the target just hit; if it carries an Ataque that is not on this team,
        // the hit counts as a parry.
        Ataque att = atacableAhora.GetComponent<Ataque>();
        if(Jugador.MismoEquipo(this, att)) return;
        if(att && !att.esDeRango && att.ShadowBrawler) {
            AturdirEmpujar(att.ShadowBrawler);
        }
    }
    private void AturdirEmpujar(ShadowBrawler sb) {
        sb.Aturdir(tiempoAturdir);
        // The coroutine is started on the victim, so it keeps running if this attack's object is
        // destroyed first.
        sb.StartCoroutine(Empujar(sb));
    }
    private IEnumerator Empujar(ShadowBrawler sb) {
        var estadoMazoEmpuje = new MivoroEstado("Mazo Empuje Parry");
        sb.movimientoDesactivado += estadoMazoEmpuje;
        // Velocity is overwritten every frame for the whole window, so other movement cannot
        // override it: 0.25 s at 5 units/s moves about 1.25 units.
        var t = tiempoEmpujeParry;
        while(t > 0) {
            t -= Time.deltaTime;
            sb.Velocidad = Direccion.normalized * velocidadEmpujeParry;
            yield return null;
        }
        // Interrupting the state releases the movement lock added at the start.
        estadoMazoEmpuje.Interrumpido = true;
    }
    public void VfxGolpear() {
        if(FxGolpeaPiso) {
            // Interrupting first removes the collider before the area effect spawns and the clip
            // is finished.
            Interrumpido = true;

            var inst = Instanciador.Instantiate(FxGolpeaPiso, transform.TransformPoint(offsetFxGolpear), Mivoro.QuaternionRandom2D, Color);
            var efecto = inst.GetComponentInChildren<EfectoEnArea>();
            if(efecto) {
                efecto.creador = Creador;
                efecto.enabled = true;
            }

            FinalizarClip();
        }
    }
}
