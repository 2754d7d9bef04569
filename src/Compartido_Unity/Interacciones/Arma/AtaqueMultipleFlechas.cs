/*
 * Fires cantidad arrows fanned evenly across anguloCono around Direccion, gives each this attack's
 * owner and interrupted flag, then destroys itself. Awake is overridden empty to skip the base
 * setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtaqueMultipleFlechas : Ataque
{
    public Flecha prefabFlecha;
    public int cantidad;
    public float anguloCono;

    protected override void Awake() { }
    public override IEnumerator Start()
    {
        for(var i = 0; i < cantidad; i++) {
            // Angles run from -half to +half the cone: for cantidad 3 and anguloCono 30 they are
            // -15, 0 and 15.
            float angle = -(anguloCono*0.5f) + i * (anguloCono / (cantidad-1));
            Flecha flecha = Instantiate(prefabFlecha, 
                Creador.Position + (Vector3)Direccion.Rotate(angle) * 0.05f, 
                Mivoro.QuaternionEuler(Direccion.Rotate(angle)));

            flecha.Creador = ShadowBrawler;
            flecha.Interrumpido = Interrumpido;
        }
        Destroy(gameObject);

        yield return null;
    }
}
