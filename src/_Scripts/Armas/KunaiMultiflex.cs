/*
 * Combo weapon that also charges a thrown projectile while the attack button is held. Each Atacar
 * runs the base combo attack and then Cargando, which the cargando flag keeps to one at a time.
 * Cargando fills iconoCargaRuntime over tiempoCarga and shows iconoApunta once the charge is full.
 * On release it spawns prefabAtaqueProyectil only after a full charge. An early release hands the
 * icon to FingirCarga, which keeps filling it for tiempoCargaFalsa unless a new charge starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.Events;

public class KunaiMultiflex : ArmaMultiflexCombo
{
    public Ataque prefabAtaqueProyectil;
    public VfxBasico FxCarga;
    public float tiempoCarga = 0.6f;
    public float tiempoCargaFalsa = 0.25f;
    public SpriteCarga iconoCarga;
    [AudioString] public string sonidoCargar;
    public float ralentizaCaida;
    public ColorAgrupado iconoApunta;
    public bool haceVisible = true;
    public bool lockearseAborta = true;
    /// <summary>
    /// Latest assisted aim, updated each frame of the charge and again on release.
    /// </summary>
    private Vector2 direccion;

    private SpriteCarga iconoCargaRuntime;

    private bool cargando;

    void Awake()
    {
        if (iconoCarga)
        {
            // Runtime copy of the charge icon, parented to the weapon and hidden until a charge
            // starts.
            iconoCargaRuntime = Instantiate(iconoCarga, transform.position, Quaternion.identity);
            iconoCargaRuntime.Visible = false;
            iconoCargaRuntime.transform.SetParent(transform);
        }

        if (iconoApunta)
        {
            iconoApunta.gameObject.SetActive(false);
        }
    }

    public override void Atacar(Vector3 direccion)
    {
        base.Atacar(direccion);

        StartCoroutine(Cargando());
    }

    private IEnumerator Cargando()
    {
        // A press during a charge only runs the combo attack.
        if (cargando)
            yield break;

        float carga = 0;

        if (!ShadowBrawler)
            yield break;
        if (!ShadowBrawler.Control)
            yield break;

        cargando = true;

        AudioPool.Play(sonidoCargar);

        if (iconoCargaRuntime)
        {
            iconoCargaRuntime.Carga = 0;
            if (ShadowBrawler)
            {
                iconoCargaRuntime.Color = ShadowBrawler.Color;
            }
            iconoCargaRuntime.Visible = true;
        }


        MivoroEstado estadoCargando = new MivoroEstado("Cargando Arco");

        if (haceVisible)
        {
            ShadowBrawler.visibleInvertido += estadoCargando;
        }
        estadoCargando.VincularInterrupcion(ShadowBrawler.AlFinalizarAtaque);








        // The loop runs until release. With lockearseAborta unset, a busy action keeps it running
        // even after release; with it set, a busy action aborts the charge.
        while (!ShadowBrawler.Control.AtacarReleased || !lockearseAborta && AccionOcupada)
        {
            if(lockearseAborta && AccionOcupada)
            {
                break;
            }

            
            yield return null;
            // Checked after the yield, because the owner or its control can vanish during the
            // frame.
            if (estadoCargando.Interrumpido || !ShadowBrawler || !ShadowBrawler.Control)
                break;

            direccion = ShadowBrawler.DireccionAccion;
            AsistirAim(ref direccion);

            if (carga < tiempoCarga)
            {
                // With tiempoCarga 0.6 and frames of about 0.0167 s, the icon reaches 1 after
                // about 36 frames, and FxCarga plays once on that frame.
                carga += Time.deltaTime;
                if(iconoCargaRuntime && tiempoCarga > 0)
                {
                    iconoCargaRuntime.Carga = carga / tiempoCarga;
                }
                if (carga >= tiempoCarga)
                {
                    if (FxCarga )
                    {
                        Instanciador.Instantiate(FxCarga, transform.position, Mivoro.QuaternionRandom2D, ShadowBrawler.transform, ShadowBrawler.Color);
                    }
                    
                }
            }
            else
            {
                if (iconoApunta)
                {
                    if (!iconoApunta.gameObject.activeSelf)
                    {
                        if (ShadowBrawler)
                        {
                            iconoApunta.Color = ShadowBrawler.Color;
                        }

                        iconoApunta.gameObject.SetActive(true);
                    }
                    iconoApunta.transform.right = direccion;
                }

            }

            if(iconoCargaRuntime)
            {
                iconoCargaRuntime.MiraDerecha = direccion.x>0;
            }
               
            

            if(ralentizaCaida > 0 && !ShadowBrawler.HaySuelo)
            {
                // Applied every airborne frame; for example 0.9 leaves about 0.35 of the speed
                // after 10 frames.
                ShadowBrawler.Velocidad *= ralentizaCaida;
            }
        }

        if (ShadowBrawler)
        {
            direccion = ShadowBrawler.DireccionAccion;
            AsistirAim(ref direccion);

            // Only a full charge spawns the projectile, 0.05 units ahead of Creador;
            // AlFinalizarAtaque is raised either way.
            if (carga >= tiempoCarga) {
                ataqueActual = Instantiate(prefabAtaqueProyectil,
                                          Creador.Position + (Vector3)direccion * 0.05f,
                                          Mivoro.QuaternionEuler(direccion));
                ataqueActual.Creador = ShadowBrawler;
                ShadowBrawler.AlAtacar.Invoke();
            }
           
            ShadowBrawler.AlFinalizarAtaque.Invoke();
        }



        cargando = false;

        if (iconoApunta)
        {
            iconoApunta.gameObject.SetActive(false);
        }

        if (iconoCargaRuntime)
        {
            if (carga < tiempoCarga)
            {
                // A partial charge keeps filling from where it stopped.
                StartCoroutine(FingirCarga(tiempoCargaFalsa, carga));
            }
            else
            {
                iconoCargaRuntime.Visible = false;
            }
        }
        

    }

    private IEnumerator FingirCarga(float tiempo, float c)
    {
        if (iconoCargaRuntime)
        {
            float t = 0;
            float carga = c;

            // Ends early when a new charge begins, leaving the icon to Cargando. Released at 0.3
            // of 0.6 with 0.25 of fake time, the icon ends near 0.92.
            while(t < tiempo && !cargando)
            {
                t += Time.deltaTime;
                carga += Time.deltaTime;
                iconoCargaRuntime.Carga = carga/tiempoCarga;
                yield return null;
            }

            if(!cargando)
            {
                iconoCargaRuntime.Visible = false;
            }
        }
    }
}
