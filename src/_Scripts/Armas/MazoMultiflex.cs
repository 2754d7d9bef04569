/*
 * Hammer weapon with a hold-to-charge heavy attack. Atacar spawns prefabAtaqueNormal, turns it
 * left or right by flipping its x scale, and starts Cargar. Cargar locks movement and fills
 * iconoCarga while the button is held. If the charge exceeds tiempoCarga on release, Cargar swaps
 * prefabAtaque and calls base.Atacar again. In the air that spawns prefabAtaqueAire aimed down and
 * forces a dive until landing or cancel; on the ground it spawns prefabAtaqueCargado. The cargando
 * flag shared with FingirCarga allows one charge at a time and cuts off the fake fill when a new
 * charge starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.Events;

public class MazoMultiflex : ArmaMultiflex
{
    public AtaqueMazo prefabAtaqueNormal;
    public AtaqueMazo prefabAtaqueCargado;
    public AtaqueMazo prefabAtaqueAire;
    public float rangoDeStun;
    public float tiempoCarga;
    public float realentizaCaida = 0.95f;
    public float velocidadCaida = 5;
    public bool soltarAuto = true;
    public bool puedeIgnorarPisables = true;
    public bool tieneQueBajarParaIgnorarPisables = true;
    public float tiempoCargaFalsa = 0.25f;
    public VfxBasico FxCarga;

    public float retrasoVisibilidadCarga = 0.2f;

    public string animacionAtaqueEnd;
    public bool puedeCancelarEnElAire;
    public SpriteCarga iconoCarga;

    AudioSource aSrcCarga;

    bool cargando;

    void Awake()
    {
        // Replaces the prefab reference with a runtime copy under this weapon, so all later code
        // drives that instance.
        iconoCarga = Instantiate(iconoCarga, transform.position, Quaternion.identity);
        iconoCarga.Visible = false;
        iconoCarga.transform.SetParent(transform);
    }

    void Update()
    {
        if (iconoCarga && ShadowBrawler)
        {
            iconoCarga.MiraDerecha = ShadowBrawler.MiraDerecha;
        }
       
    }

    public override void Atacar(Vector3 direccion)
    {
        // The charged paths overwrite prefabAtaque, so it is reset to the normal prefab on every
        // press.
        prefabAtaque = prefabAtaqueNormal;

         
        // The base call spawns facing right, then dir and the scale flip apply the side. A zero x
        // falls back to facing: aiming straight up while facing left gives dir left and a negated
        // x scale.
        base.Atacar(Vector3.right);
        
         
        if (direccion.x == 0)
        {
            direccion.x = ShadowBrawler.MiraDerecha ? 1 : -1;
        }
        ((AtaqueMazo)ataqueActual).dir = direccion.x > 0 ? Vector2.right : Vector2.left;
        Vector3 scl = ataqueActual.transform.localScale;
        scl.x *= direccion.x > 0 ? 1 : -1;
        ataqueActual.transform.localScale = scl;
        if (!cargando)
        {            
            StartCoroutine(Cargar());
        }
    }


    /// <summary>
    /// On death, an attack with no collider or a disabled one is destroyed; one that can still hit
    /// stays and plays its impact vfx unless already interrupted.
    /// </summary>
    public override void Morir()
    {
        base.Morir();

        if (ataqueActual)
        {
            if (!ataqueActual.Collider || !ataqueActual.Collider.enabled)
            {
                InstantReplay.InstantReplay.Destroy(ataqueActual.gameObject);
            }
            else
            {
                AtaqueMazo ataqueMazo = ataqueActual as AtaqueMazo;
                if (ataqueMazo)
                {
                    if (!ataqueMazo.Interrumpido)
                    {
                        ataqueMazo.VfxGolpear();
                    }
                }
            }
        }
    }

    IEnumerator Cargar()
    {
        if (cargando)
            yield break;

        float carga = 0;

        if (!ShadowBrawler)
            yield break;
        if (!ShadowBrawler.Control)
            yield break;

        MivoroEstado estadoCargando = new MivoroEstado("Cargando Mazo");
        cargando = true;
        ShadowBrawler.visibleInvertido += estadoCargando;
        ShadowBrawler.movimientoDesactivado += estadoCargando;
        estadoCargando.VincularInterrupcion(ShadowBrawler.AlFinalizarAtaque);
        iconoCarga.Color = ShadowBrawler.Color;
        iconoCarga.Carga = 0;

        // The icon appears only after retrasoVisibilidadCarga of holding, so quick taps do not
        // flash it.
        float tiempoNoMostra = retrasoVisibilidadCarga;
        cargando = true;
       while(ShadowBrawler && !ShadowBrawler.Control.AtacarReleased)
        {
            yield return null;
            // The charge also ends if the normal attack spawned by Atacar is interrupted.
            if (estadoCargando.Interrumpido || !ShadowBrawler || !ShadowBrawler.Control || ataqueActual.Interrumpido)
                break;

            if(tiempoNoMostra > 0)
            {
                tiempoNoMostra -= Time.deltaTime;
                if(tiempoNoMostra <= 0)
                {
                    iconoCarga.Visible = true;
                }
            }

            if (carga < tiempoCarga)
            {             
               carga += Time.deltaTime;
                if (carga >= tiempoCarga)
                {
                    if (FxCarga)
                    {
                        Instanciador.Instantiate(FxCarga, transform.position, Mivoro.QuaternionRandom2D, ShadowBrawler.transform, ShadowBrawler.Color);
                    }

                }
                if(tiempoCarga > 0)
                {
                    iconoCarga.Carga = carga / tiempoCarga;
                }
            } else
            {
                // With soltarAuto set, a full charge releases by itself.
                if(soltarAuto)
                {
                    break;
                }
            }
            

            if(realentizaCaida > 0 && !ShadowBrawler.HaySuelo)
            {
                ShadowBrawler.Velocidad *= realentizaCaida;
            }
          
           
            
        }

        AtaqueMazo ataqueAire = null;
        MivoroEstado estadoAtacando = new MivoroEstado("Cayendo Mazo");
        if (ShadowBrawler)
        {

            ShadowBrawler.visibleInvertido += estadoAtacando;
            ShadowBrawler.movimientoDesactivado += estadoAtacando;
            

            if (ShadowBrawler)
            {
                ShadowBrawler.AlFinalizarAtaque.Invoke();

                // A charged attack needs carga strictly above tiempoCarga; otherwise the falling
                // state is ended at once.
                if (carga > tiempoCarga)
                {
                   
                    if (!ShadowBrawler.HaySuelo)
                    {
                        
                        //se cae y ataca desde el aire
                        Vector3 direccion = ShadowBrawler.DireccionAccion;
                        if (direccion.x == 0)
                        {
                            direccion.x = ShadowBrawler.MiraDerecha ? 1 : -1;
                        }
                        prefabAtaque = prefabAtaqueAire;
                       
                        // The air attack points down and gets Duracion 999, so the dive loop below
                        // is what ends it.
                        base.Atacar(Vector3.right);
                        ((AtaqueMazo)ataqueActual).dir = Vector2.down;
                        
                        Vector3 scl = ataqueActual.transform.localScale;
                        scl.x *= direccion.x > 0 ? 1 : -1;
                        ataqueActual.transform.localScale = scl;
                        ataqueAire = ataqueActual as AtaqueMazo;
                        ataqueAire.Duracion = 999;
                        if (puedeIgnorarPisables)
                        {
                            // The hammer passes through pisables when the player holds down, or
                            // always if holding down is not required.
                            if (ShadowBrawler.Control.Y < 0 || !tieneQueBajarParaIgnorarPisables)
                            {
                                 ShadowBrawler.IgnorarPisables = true;
                            }
                        }
                        if(iconoCarga)
                        {
                            iconoCarga.Visible = false;
                        }
                    } else
                    {
                        //ataca desde el suelo
                        Vector3 direccion = ShadowBrawler.DireccionAccion;
                        if (direccion.x == 0)
                        {
                            direccion.x = ShadowBrawler.MiraDerecha ? 1 : -1;
                        }
                        prefabAtaque = prefabAtaqueCargado;
                        
                        base.Atacar(Vector3.right);
                        ((AtaqueMazo)ataqueActual).dir = direccion.x > 0 ? Vector2.right : Vector2.left;
                        Vector3 scl = ataqueActual.transform.localScale;
                        scl.x *= direccion.x > 0 ? 1 : -1;
                        ataqueActual.transform.localScale = scl;

                    }
                }
                else
                {
                    estadoAtacando.Interrumpido = true;
                }
                

            }
          
            // While airborne and the air attack lives, velocity is pinned straight down at
            // velocidadCaida. Releasing the button ends the dive only when puedeCancelarEnElAire
            // is set.
            while(ShadowBrawler && ataqueAire != null && !ataqueAire.Interrumpido && !ShadowBrawler.HaySuelo && (!ShadowBrawler.Control.AtacarReleased || !puedeCancelarEnElAire))
            {

                if (!tieneQueBajarParaIgnorarPisables)
                {
                    ShadowBrawler.IgnorarPisables = true;
                }
                if (velocidadCaida > 0 && !ShadowBrawler.HaySuelo)
                {
                    ShadowBrawler.Velocidad = Vector2.down * velocidadCaida;
                }
                
                yield return null;
            }
            // Landing or a cancel ends the air attack, plays its impact vfx and stops the icon's
            // audio.
            if (ataqueAire != null)
            {
                ataqueAire.Interrumpido = true;
                ataqueAire.VfxGolpear();
                if (iconoCarga)
                {
                    iconoCarga.StopAudio();
                }
            }
            estadoAtacando.Interrumpido = true;
        }
        else
        {
            estadoAtacando.Interrumpido = true;
        }



        cargando = false;
        // A release before the visibility delay forces the icon on, so the check below lets even a
        // tap play the fake fill.
        if(tiempoNoMostra >0)
        {
            iconoCarga.Visible = true;
        }
        if (iconoCarga)
        {
           
            if (ShadowBrawler && iconoCarga.Visible && carga < tiempoCarga)
            {
                StartCoroutine(FingirCarga(tiempoCargaFalsa, carga));
               
            }
            else
            {
                iconoCarga.Visible = false;
            }
        }
      
    }

    private IEnumerator FingirCarga(float tiempo, float c)
    {
        if (iconoCarga)
        {
            float t = 0;
            float carga = c;

            while (t < tiempo && !cargando)
            {
                t += Time.deltaTime;
                carga += Time.deltaTime;
                iconoCarga.Carga = carga / tiempoCarga;
                yield return null;
            }

            if (!cargando)
            {
                iconoCarga.Visible = false;
                // After hiding, the coroutine waits half of tiempoCarga before stopping the icon's
                // audio, for example 0.5 s when tiempoCarga is 1.
                yield return new WaitForSeconds(tiempoCarga / 2);
                if (iconoCarga)
                {
                    iconoCarga.StopAudio();
                }   
                
            }
        }
    }
}
