/*
 * Implements a throw-and-recall weapon. The first attack throws a projectile from prefabAtaque,
 * and later attacks recall it from the spot where it was dropped. When the outbound attack is
 * interrupted, an AtaqueKama listener calls DropKama, which leaves a copy from kamaDropPrefab at
 * that spot. The next press destroys the copy, and KamaVolver launches prefabAtaqueVolver from it,
 * steering it each frame toward the owner's last sampled position until it is within
 * distanciaVuelta. KamaAfuera, kamaDropeada, ataqueActual and enEnfriamiento are shared across
 * these calls. KamaAfuera is cleared on a catch, when the outbound listener finds no attack, or in
 * OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.Events;
using UnityEngine.Assertions;

public class KamaMultiflex : ArmaMultiflex
{
    /// <summary>
    /// True from the first throw until the kama is caught; it decides whether Atacar throws or
    /// recalls.
    /// </summary>
    private bool KamaAfuera;
    public Flecha prefabAtaqueVolver;
    public Transform kamaDropPrefab;
    public float velocidadGiroDrop = 90;
    /// <summary>
    /// Dropped copy left where an attack was interrupted, and the starting point of a recall; it is
    /// null while nothing lies on the ground.
    /// </summary>
    private Transform kamaDropeada;
    public float distanciaVuelta = 0.3f;
    protected MivoroEstado esperandoKama;
    public bool dropKinematico;
    public VfxBasico vfxVolver;
    public VfxBasico vfxAtajar;
    public float escalaVfx = 1;
    public bool sigueDespuesDeMorir = true;
    public bool irAtraviesa;
    public LayerMask layersIgnoradosIr;
    public LayerMask layersImpasablesIr;
    public bool volverAtraviesa;
    public LayerMask layersIgnoradosVolver;
    public LayerMask layersImpasablesVolver;

    /// <summary>
    /// Owner position sampled each frame of the recall loop, so the return keeps a target even if
    /// the owner is gone.
    /// </summary>
    private Vector2 ultimaPosicionSB;

    /// <summary>
    /// While the kama is out, a press only recalls, and TraerKama needs a dropped copy, so pressing
    /// while the kama still flies outward does nothing.
    /// </summary>
    public override void Atacar(Vector3 direccion)
    {
        if (!KamaAfuera)
        {
            ArrojarKama(direccion, ShadowBrawler.Position);
            // Set after ArrojarKama so that call still takes its first-throw branch.
            KamaAfuera = true;
        }
        else
        {
            TraerKama();
        }        
    }

    private void TraerKama()
    {
        if (kamaDropeada)
        {
            // Aims from the dropped copy toward the owner and starts the recall at the copy's
            // position.
            ArrojarKama(kamaDropeada.position.PointTo(ShadowBrawler.Position), kamaDropeada.position);
        }

    }

    private void ArrojarKama(Vector3 direccion, Vector3 desde)
    {
        AsistirAim(ref direccion);

        MivoroEstado ataqueMachete = new MivoroEstado("Ataque Machete", Duracion, bloquearEstasAcciones);
        ShadowBrawler.matrizDeAccionesOcupadas += ataqueMachete;

        Quaternion rotAtaque = Mivoro.QuaternionEuler(direccion);
        // A new cooldown state is created on every throw; the interruption listeners end it, and
        // only a finished recall replaces it with one lasting enfriamiento.
        enEnfriamiento = new MivoroEstado("enfriamiento");

        //destruir la kama anterior
        if (!KamaAfuera)
        {
            // Any leftover dropped copy is removed before a fresh throw.
            if (kamaDropeada)
            {
                InstantReplay.InstantReplay.Destroy(kamaDropeada.gameObject);
            }
            kamaDropeada = null;


            // Spawn point is the prefab's local offset rotated into the throw direction, added to
            // the origin.
            ataqueActual = Instantiate(prefabAtaque,
                                       desde + rotAtaque * prefabAtaque.transform.localPosition,
                                       rotAtaque);
            // The outbound flight uses the Ir layer settings.
            if (ataqueActual is Flecha)
            {
                ((Flecha)ataqueActual).LayersIgnorados = layersIgnoradosIr;
                ((Flecha)ataqueActual).layersImpasables = layersImpasablesIr;
                ((Flecha)ataqueActual).atraviesa = irAtraviesa;
            }

            ataqueActual.ShadowBrawler = ShadowBrawler;
            ataqueActual.Duracion = Duracion;

            if (ataqueActual is AtaqueKama)
            {
                UnityAction sinKama = null;
                // The lambda reads the field ataqueActual when it fires, not the attack spawned
                // here. It clears the current attack's listeners, drops the kama at the attack if
                // one remains, or otherwise counts it as back in hand.
                sinKama = () =>
                {
                    ((AtaqueKama)ataqueActual).AlSerInterrumpido.RemoveAllListeners();
                    if (ataqueActual != null)
                    {
                        DropKama();
                    }
                    else
                    {
                        KamaAfuera = false;
                    }
                    
                    if(enEnfriamiento != null)
                    {
                        enEnfriamiento.Interrumpido = true;
                    }
                };
                ((AtaqueKama)ataqueActual).AlSerInterrumpido.AddListener(sinKama);
            }
        }
        else
        {
            // Recall path: the dropped copy becomes the start of a returning attack.
            StartCoroutine(KamaVolver(rotAtaque, desde));
        }

        if (ShadowBrawler)
        {

            ShadowBrawler.AlAtacar.Invoke();
            // The lock state also goes to visibleInvertido; the coroutine gets a condition on that
            // state and a callback that raises AlFinalizarAtaque on the captured owner, which is
            // checked again because it may be destroyed by then.
            ShadowBrawler.visibleInvertido += ataqueMachete;
            var shadow = ShadowBrawler;
            StartCoroutine(Mivoro.EsperarFalseYEntonces(
                () => !ataqueMachete.Interrumpido,
                () =>
                {
                    if (shadow)
                    {
                        shadow.AlFinalizarAtaque.Invoke();
                    }
                }));
        }
    }

    private IEnumerator EsperarAtaque()
    {
        while ( ataqueActual && !ataqueActual.Interrumpido)
            yield return null;
    }

    /// <summary>
    /// Runs one recall: places the return vfx, replaces the dropped copy with the return attack,
    /// steers it each frame, then settles KamaAfuera and the cooldown.
    /// </summary>
    private IEnumerator KamaVolver(Quaternion rotAtaque, Vector3 desde)
    {
        bool cont = true;
        

        //estableciendo visuales de llegada
        if(kamaDropeada)
        {
            Rigidbody2D rbKama = kamaDropeada.GetComponent<Rigidbody2D>();
            if (!rbKama)
            {
                rbKama = kamaDropeada.gameObject.AddComponent<Rigidbody2D>();
            }
            rbKama.isKinematic = true;
            if(vfxVolver)
            {
                // The vfx faces toward ultimaPosicionSB as the previous recall loop left it, not
                // the owner's current position.
                Vector3 direc = ultimaPosicionSB - (Vector2)kamaDropeada.position;

                if (ShadowBrawler)
                {
                    Instanciador.Instantiate(vfxVolver, kamaDropeada.position, Mivoro.QuaternionEuler(direc), vfxVolver.transform.localScale * escalaVfx, ShadowBrawler.Color);
                }
                else
                {

                    Instanciador.Instantiate(vfxVolver, kamaDropeada.position, Mivoro.QuaternionEuler(direc), vfxVolver.transform.localScale * escalaVfx);
                }
            }
        }

        if(kamaDropeada)
        {
            InstantReplay.InstantReplay.Destroy(kamaDropeada.gameObject);
        }


        ataqueActual = Instantiate(prefabAtaqueVolver,
            desde + (rotAtaque * prefabAtaqueVolver.transform.localPosition),
            rotAtaque
        );



        if (ataqueActual is Flecha)
        {
            ((Flecha)ataqueActual).LayersIgnorados = layersIgnoradosVolver;
            ((Flecha)ataqueActual).layersImpasables = layersImpasablesVolver;
            ((Flecha)ataqueActual).atraviesa = volverAtraviesa;
        }
        ataqueActual.ShadowBrawler = ShadowBrawler;
        ataqueActual.Duracion = Duracion;

        if(ataqueActual is AtaqueKama)
        {
            UnityAction volviendoSinKama = null;
            // Unlike the outbound listener, this drops the kama only if the return attack itself
            // is interrupted; KamaAfuera stays true so the next press recalls again.
            volviendoSinKama = () =>
            {
                ((AtaqueKama)ataqueActual).AlSerInterrumpido.RemoveAllListeners();
                if(ataqueActual != null && ataqueActual.Interrumpido)
                {
                    DropKama();
                }

                if (enEnfriamiento != null)
                {
                    enEnfriamiento.Interrumpido = true;
                }
            };
            ((AtaqueKama)ataqueActual).AlSerInterrumpido.AddListener(volviendoSinKama);
        }


        // Each frame chooses one case: owner gone with sigueDespuesDeMorir set, attack still owned
        // by this weapon's Creador and homing in, or attack owned by another character.
        while (cont)
        {
            if (ShadowBrawler)
                ultimaPosicionSB = ShadowBrawler.Position;

            if (!Creador && sigueDespuesDeMorir)
            {
                //la kama me abandona
                if (ataqueActual is Flecha)
                {
                    ((Flecha)ataqueActual).LayersIgnorados = layersIgnoradosVolver;
                    ((Flecha)ataqueActual).layersImpasables = layersImpasablesVolver;
                    ((Flecha)ataqueActual).atraviesa = volverAtraviesa;
                }
            } else if (ataqueActual.Creador == Creador)
            {
                //voy por mi kama
                ((Flecha)ataqueActual).Velocidad = ataqueActual.Position.PointTo(ultimaPosicionSB).normalized * ((Flecha)ataqueActual).Velocidad.magnitude;
                // Speed keeps its magnitude and only its direction turns toward the owner. With
                // distanciaVuelta 0.3, a kama at (1.2, 0) and the owner at (1, 0) are 0.2 apart,
                // so it is caught.
                if (Vector2.Distance((Vector2)ataqueActual.Position, ultimaPosicionSB) <=
                                       distanciaVuelta)
                {
                    // On a catch, break skips the check on the last line of the loop, so
                    // Interrumpido stays false and KamaAfuera is cleared below.
                    cont = false;

                    if (vfxAtajar)
                    {
                        // Catch vfx is parented to Creador when present, tinted with the attack's
                        // color, and shows icono as its sprite when one is set.
                        VfxBasico efec = Instanciador.Instantiate(vfxAtajar, ultimaPosicionSB, vfxAtajar.transform.rotation, Creador ? Creador.transform : null, ataqueActual.Color);

                        if (icono)
                        {
                            efec.Sprite = icono;
                        }

                    }

                    break;
                }

                if (ataqueActual is Flecha)
                {
                    ((Flecha)ataqueActual).LayersIgnorados = layersIgnoradosVolver;
                    ((Flecha)ataqueActual).layersImpasables = layersImpasablesVolver;
                    ((Flecha)ataqueActual).atraviesa = volverAtraviesa;
                }
            } else
            {
                // An attack owned by another character goes back to the outbound layer settings.
                if (ataqueActual is Flecha)
                {
                    //vuelvo a mi
                    ((Flecha)ataqueActual).LayersIgnorados = layersIgnoradosIr;
                    ((Flecha)ataqueActual).layersImpasables = layersImpasablesIr;
                    ((Flecha)ataqueActual).atraviesa = irAtraviesa;
                }
            }

            // The loop continues while the attack exists and is not interrupted.
            cont = ataqueActual && !ataqueActual.Interrumpido;
            yield return null;
        }

        if(ataqueActual is AtaqueKama)
        {
            ((AtaqueKama)ataqueActual).AlSerInterrumpido.RemoveAllListeners();
        }


        // Only a catch reaches here uninterrupted; after an interruption its listener has already
        // placed a new dropped copy, so the kama stays out.
        if (!ataqueActual.Interrumpido)
        {
            KamaAfuera = false;
        }

        ataqueActual.Interrumpido = true;

        if (enEnfriamiento != null)
        {
            enEnfriamiento.Interrumpido = true;
        }

        // The timed cooldown starts only when a recall ends.
        enEnfriamiento = new MivoroEstado("enfriamiento", enfriamiento);


        if (ataqueActual)
        {
            InstantReplay.InstantReplay.Destroy(ataqueActual.gameObject);
        }
    }

    /// <summary>
    /// Disabling removes the dropped copy and resets the flag, so the next attack throws fresh.
    /// </summary>
    private void OnDisable()
    {
        if (kamaDropeada)
        {
            InstantReplay.InstantReplay.Destroy(kamaDropeada.gameObject, InstantReplay.InstantReplay.Activa && InstantReplay.InstantReplay.Activa.enabled);
        }
        KamaAfuera = false;
    }

    /// <summary>
    /// Places the copy at the current attack's position and rotation, tinted with the player's
    /// color; dropKinematico decides whether physics moves it. Without an owner nothing is placed,
    /// so later presses cannot recall.
    /// </summary>
    private void DropKama()
    {
        if (ShadowBrawler)
        {
            kamaDropeada = Instantiate(kamaDropPrefab, ataqueActual.Position, ataqueActual.transform.rotation);
            ColorAgrupado cAg = kamaDropeada.GetComponent<ColorAgrupado>();
            if (cAg)
            {
                
                cAg.Color = ShadowBrawler.Jugador.Color;
            }

            Rigidbody2D rbKama = kamaDropeada.GetComponent<Rigidbody2D>();
            if (!rbKama)
            {
                rbKama = kamaDropeada.gameObject.AddComponent<Rigidbody2D>();
            }
            rbKama.isKinematic = dropKinematico;
        }
    }
}
