using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpTodosVisibles : PowerUp
{
    public float velocidad = 5;

    public bool ignoraEquipos;
    bool colorearAdemasDeVfx;

    public VfxBasico vfxRevealPrefab;

    Jugador jug;

    MivoroEstado todosVisibles;

    public override void Agarrar(ShadowBrawler sb)
    {
        if (!enabled)
        {
            return;
        }
        StartCoroutine(TodosVisibles(sb));
        // Disabling does not stop the coroutine just started, but it makes later calls return
        // early.
        enabled = false;
    }

    IEnumerator VfxPerseguirJugador(Jugador jug, PowerUpTodosVisibles esteReveal, VfxBasico vfx, float velocidad)
    {
        ShadowBrawler sb = null;
        var partsys = vfx.GetComponentsInChildren<ParticleSystem>();

        while (esteReveal && jug)
        {
            while (!sb)
            {
                foreach (var s in partsys)
                {
                    if (s.isEmitting)
                    {
                        s.Stop();
                    }
                }
                foreach (var s in ShadowBrawler.Todos)
                {
                    if (s.Jugador == jug)
                    {
                        sb = s;
                    }
                }
                yield return null;
            }
            foreach (var s in partsys)
            {
                if (!s.isEmitting)
                {
                    s.Play();
                }
            }
            vfx.transform.position = Vector2.MoveTowards(vfx.transform.position, sb.Position, velocidad*Time.deltaTime);
            yield return null;
        }

        // Particles are left playing but set to destroy their object when they stop.
        foreach (var s in partsys)
        {
            if (!s.isEmitting)
            {
                s.Play();
            }
            var main = s.main;
            main.stopAction = ParticleSystemStopAction.Destroy;
        }
        vfx.enabled = false;
    }

    IEnumerator TodosVisibles(ShadowBrawler sb)
    {
        transform.parent = null;
        var luces = new List<Luz2D>(FindObjectsOfType<Luz2D>());
        jug = sb.Jugador;
        // A team of -1 switches opponent selection from team comparison to per-player comparison.
        if(sb.Equipo == -1)
        {
            ignoraEquipos = true;
        }
        todosVisibles = new MivoroEstado("Todos Visibles", duracion);
        foreach (var l in luces)
        {
            StartCoroutine(ApagarLuz(l, duracion));
        }
        if (vfxRevealPrefab)
        {
            foreach (var j in Jugador.Todes)
            {
                if (ignoraEquipos ? j != jug : j.Equipo != jug.Equipo)
                {
                    var vfxReveal = Instanciador.Instantiate(vfxRevealPrefab, sb.Position, Quaternion.identity, jug.Color);
                    // The coroutine runs on the effect, not on this object, so it keeps running
                    // after this power-up is destroyed.
                    vfxReveal.StartCoroutine(VfxPerseguirJugador(j, this, vfxReveal, velocidad));
                }
            }
        }
        if (!vfxRevealPrefab || colorearAdemasDeVfx)
        {
            foreach (var s in ShadowBrawler.Todos)
            {
                if (s != sb)
                {
                    MostrarPj(s);
                }
            }
            // Characters created during the effect are revealed as well.
            ShadowBrawler.AlReportarCreacion.AddListener(MostrarPj);
        }
        yield return new WaitForSeconds(duracion);
        ShadowBrawler.AlReportarCreacion.RemoveListener(MostrarPj);
        Destroy(gameObject);
    }

    private void MostrarPj(ShadowBrawler sb)
    {
        // With no stored player, every character gets the state.
        if (!jug || (ignoraEquipos ? jug != sb.Jugador: jug.Equipo != sb.Equipo))
        {
            sb.visibleColoreado += todosVisibles;
        }
    }

    IEnumerator ApagarLuz(Luz2D luz, float duracion)
    {
        // Lights that were already off are left alone and are not turned back on later.
        if (luz && luz.enabled)
        {
            luz.enabled = false;
            yield return new WaitForSeconds(duracion);
            if (luz)
            {
                luz.enabled = true;
            }
        }
    }
}
