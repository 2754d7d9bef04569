/*
 * Fires a shuriken attack whose cooldown is spread over several charges that are used in turn.
 * Atacar spawns the attack prefab aimed along the direction and marks the brawler busy. It then
 * restarts the cooldown of the current charge and moves enEnfriamiento on to the next charge. An
 * optional delay keeps the spawned attack disabled, tinted in the brawler's color, before it acts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShurikensMultiflex : ArmaMultiflex
{
    public float tiempoPreSale = 0.1f;

    public int cantidadCargas = 2;

    private List<MivoroEstado> tiemposDisparos = new List<MivoroEstado>();

    private int indiceActual;

    void Awake()
    {
        if (cantidadCargas < 1)
            cantidadCargas = 1;
        // At least one charge is kept, so the modulo in Atacar never divides by zero. Each
        // cooldown state starts with Interrumpido set.
        for (int i = 0; i < cantidadCargas; i++)
        {
            tiemposDisparos.Add(enEnfriamiento = new MivoroEstado($"Shuriken {i}", enfriamiento));
            enEnfriamiento.Interrumpido = true;
        }
        enEnfriamiento = tiemposDisparos[indiceActual];
    }

    public override void Atacar(Vector3 direccion)
    {
        AsistirAim(ref direccion);
        MivoroEstado ataqueMachete = new MivoroEstado("Ataque Shurikens", Duracion, bloquearEstasAcciones);
        ShadowBrawler.matrizDeAccionesOcupadas += ataqueMachete;
        Quaternion cuaternion = Mivoro.QuaternionEuler(direccion);
        ataqueActual =
            Instantiate(prefabAtaque, ShadowBrawler.Position + cuaternion * prefabAtaque.transform.localPosition, cuaternion, ShadowBrawler.transform);
        ataqueActual.esLetal = esLetal;
        ataqueActual.ShadowBrawler = ShadowBrawler;
        ataqueActual.Duracion = Duracion;
        if (tiempoPreSale > 0)
            ataqueActual.StartCoroutine(Channeling(ataqueActual, tiempoPreSale));

        if (enEnfriamiento != null)
            enEnfriamiento.Resetear();
        else
        {
            enEnfriamiento = new MivoroEstado($"Shuriken {indiceActual}", enfriamiento);
            tiemposDisparos[indiceActual] = enEnfriamiento;
        }

        // The charges are used round robin: with 2 charges the index goes 0, 1, 0, so one charge
        // cools down while the other is in use.
        indiceActual =( indiceActual + 1 )% tiemposDisparos.Count;

        enEnfriamiento = tiemposDisparos[indiceActual];

        if (ShadowBrawler)
        {
            ShadowBrawler.AlAtacar.Invoke();
            ShadowBrawler.visibleInvertido += ataqueMachete;
            ShadowBrawler actual = ShadowBrawler;
            // actual holds the brawler as it was when the attack started. The callback checks that
            // this brawler still exists before invoking AlFinalizarAtaque.
            StartCoroutine(Mivoro.EsperarFalseYEntonces(() => !ataqueMachete.Interrumpido, () => { if (actual) actual.AlFinalizarAtaque.Invoke(); }));
        }
    }

    private IEnumerator Channeling(Ataque ataque, float tiempoPreSale)
    {
        // This coroutine runs on the spawned attack itself. The attack component stays disabled
        // for tiempoPreSale seconds after taking the brawler's color.
        ataque.enabled = false;
        ColorAgrupado cg = ataque.GetComponentInChildren<ColorAgrupado>();
        if (cg)
            cg.Color = ShadowBrawler.Color;
        yield return new WaitForSeconds(tiempoPreSale);
        ataque.enabled = true;
    }
}
